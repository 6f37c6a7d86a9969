/*
 * Target view on the board. Gesture handlers for moving and editing it are attached only in the
 * EDIT play type, so in normal play a target takes no input. Each frame it copies the target's
 * colour to its outline, its line splines and its particles when the colour differs. Outside EDIT,
 * a completed target spins and emits particles, while an incomplete one stops emitting.
 */
using UnityEngine;
using GameLogic;

public class TargetScript : GraphicsComponent {
    public RGBColor colorActive;
    public RageSpline[] lines;

    public float angleSpeed;
    public ParticleSystem particleSystem;

    public override void Start() {
        // Particle size and speed follow settings.gridScale, applied before base Start runs.
        particleSystem.startSize *= settings.gridScale;
        particleSystem.startSpeed *= settings.gridScale;
        base.Start();
    }

    public virtual void OnEnable() {
        if (settings.playType == Settings.LevelPlayType.EDIT) {
            tapRecognizer.OnTap += new FGComponent.EventDelegate<TapGestureRecognizer>(TapEvent);
            doubleTapRecognizer.OnTap += new FGComponent.EventDelegate<MultiTapGestureRecognizer>(DoubleTapEvent);
            dragRecognizer.OnDragBegin += new FGComponent.EventDelegate<DragGestureRecognizer>(OnDragBeginEvent);
            dragRecognizer.OnDragMove += new FGComponent.EventDelegate<DragGestureRecognizer>(OnDragMoveEvent);
            dragRecognizer.OnDragEnd += new FGComponent.EventDelegate<DragGestureRecognizer>(OnDragEndEvent);
        }
    }

    public virtual void OnDisable() {
        // The condition mirrors OnEnable, so handlers are removed only if they were added, as long
        // as playType does not change between the two calls.
        if (settings.playType == Settings.LevelPlayType.EDIT) {
            tapRecognizer.OnTap -= new FGComponent.EventDelegate<TapGestureRecognizer>(TapEvent);
            doubleTapRecognizer.OnTap -= new FGComponent.EventDelegate<MultiTapGestureRecognizer>(DoubleTapEvent);
            dragRecognizer.OnDragBegin -= new FGComponent.EventDelegate<DragGestureRecognizer>(OnDragBeginEvent);
            dragRecognizer.OnDragMove -= new FGComponent.EventDelegate<DragGestureRecognizer>(OnDragMoveEvent);
            dragRecognizer.OnDragEnd -= new FGComponent.EventDelegate<DragGestureRecognizer>(OnDragEndEvent);
        }
    }

    public override void Update() {
        if (shemeComponent == null) {
            base.Update();
            return;
        }
        UpdateColor();
        if (settings.playType != Settings.LevelPlayType.EDIT) {
            if(((Target)shemeComponent).targetComplete){
                transform.RotateAround(Vector3.forward, angleSpeed * Time.deltaTime);
                particleSystem.enableEmission = true;
                // The particle object turns by the same angle in the opposite direction from the
                // target.
                particleSystem.transform.RotateAround(Vector3.forward, -angleSpeed * Time.deltaTime);
            }else
                particleSystem.enableEmission = false;
        }
        base.Update();
    }

    private void UpdateColor() {
        if (shemeComponent == null)
            return;
        RageSpline spl = GetComponent<RageSpline>();
        // The outline colour is compared first so the splines are rebuilt only when the colour
        // changes, not on every frame.
        if (shemeComponent.color._color == spl.outlineColor1)
            return;
        GetComponent<RageSpline>().SetOutlineColor1(((Target)shemeComponent).color._color);
        foreach (RageSpline line in lines) {
            line.SetOutlineColor1(((Target)shemeComponent).color._color);
            line.RefreshMesh();
        }
        GetComponent<RageSpline>().RefreshMesh();
        particleSystem.startColor = shemeComponent.color._color;
    }
}
