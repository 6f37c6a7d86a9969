/*
 * Prism view on the board, extending GraphicsComponent. Alongside the base tap, double tap and
 * drag handlers, it adds a second set of drag handlers that rotate the prism. Drag start records
 * the vector from the prism to the finger, drag move turns the halo and rotateVisualLine by the
 * rotation from that vector and reports the resulting normal to player, and drag end snaps the
 * halo to a 45 degree step offset by 22.5. All three return early once the map is completed, and
 * act only while the prism is active. Each frame DrawLock shows or hides the lock mesh from the
 * prism's isLocked flag.
 */
using UnityEngine;
using GameLogic;

public class PrismScript : GraphicsComponent {
    public GameObject rotateVisualLine;
    public GameObject lockMesh;
    public bool prismLockTap = false;

    public override void Update() {
        DrawLock();
        base.Update();
    }

    public override void InitRecognizers() {
        // Move tolerances grow with settings.scale so the finger drift allowed before a tap is
        // rejected matches the scaled layout.
        doubleTapRecognizer.MoveTolerance *= settings.scale;
        tapRecognizer.MoveTolerance *= settings.scale;
    }

    public virtual void OnEnable() {
        tapRecognizer.OnTap += new FGComponent.EventDelegate<TapGestureRecognizer>(TapEvent);
        doubleTapRecognizer.OnTap += new FGComponent.EventDelegate<MultiTapGestureRecognizer>(DoubleTapEvent);
        dragRecognizer.OnDragBegin += new FGComponent.EventDelegate<DragGestureRecognizer>(OnDragBeginEvent);
        dragRecognizer.OnDragMove += new FGComponent.EventDelegate<DragGestureRecognizer>(OnDragMoveEvent);
        dragRecognizer.OnDragEnd += new FGComponent.EventDelegate<DragGestureRecognizer>(OnDragEndEvent);
        // The base handlers and the rotate handlers share the same drag events, so each event
        // calls both, in the order they were added.
        dragRecognizer.OnDragBegin += new FGComponent.EventDelegate<DragGestureRecognizer>(OnRotateDragStart);
        dragRecognizer.OnDragMove += new FGComponent.EventDelegate<DragGestureRecognizer>(OnRotateDragMove);
        dragRecognizer.OnDragEnd += new FGComponent.EventDelegate<DragGestureRecognizer>(OnRotateDragEnd);
    }

    public virtual void OnDisable() {
        // Removal works because delegates built from the same target and method compare equal, so
        // each new delegate here matches the one added in OnEnable.
        tapRecognizer.OnTap -= new FGComponent.EventDelegate<TapGestureRecognizer>(TapEvent);
        doubleTapRecognizer.OnTap -= new FGComponent.EventDelegate<MultiTapGestureRecognizer>(DoubleTapEvent);
        dragRecognizer.OnDragBegin -= new FGComponent.EventDelegate<DragGestureRecognizer>(OnDragBeginEvent);
        dragRecognizer.OnDragMove -= new FGComponent.EventDelegate<DragGestureRecognizer>(OnDragMoveEvent);
        dragRecognizer.OnDragEnd -= new FGComponent.EventDelegate<DragGestureRecognizer>(OnDragEndEvent);
        dragRecognizer.OnDragBegin -= new FGComponent.EventDelegate<DragGestureRecognizer>(OnRotateDragStart);
        dragRecognizer.OnDragMove -= new FGComponent.EventDelegate<DragGestureRecognizer>(OnRotateDragMove);
        dragRecognizer.OnDragEnd -= new FGComponent.EventDelegate<DragGestureRecognizer>(OnRotateDragEnd);
    }

    private void OnRotateDragStart(DragGestureRecognizer recognizer) {
        if (player.map.isCurrentMapCompleted)
            return;
        if (isActive) {
            // z is copied from the prism so the vector lies in the screen plane.
            startVector = new Vector3(recognizer.Position.x, recognizer.Position.y, transform.position.z) - transform.position;
            startEulersAngles = Quaternion.FromToRotation(Vector3.up, startVector).eulerAngles;
            rotateVisualLine.transform.eulerAngles = startEulersAngles;
            // The halo is kept 22.5 degrees ahead of the line; a finger straight above the prism
            // gives line z 0 and halo z 22.5.
            startEulersAngles.z += 22.5f;
            halo.transform.eulerAngles = startEulersAngles;
            rotateVisualLine.renderer.enabled = true;
            player.PrismRotationStart(startVector);
        }
    }

    private void OnRotateDragMove(DragGestureRecognizer recognizer) {
        if (player.map.isCurrentMapCompleted)
            return;
        if (isActive) {
            Vector3 endVector = new Vector3(recognizer.Position.x, recognizer.Position.y, transform.position.z) - transform.position;
            // The rotation from the start vector to the current finger vector is added to the
            // start angles, so both visuals follow the finger relative to where the drag began.
            Quaternion rotate = Quaternion.FromToRotation(startVector, endVector);
            halo.transform.eulerAngles = rotate.eulerAngles + startEulersAngles;
            // The line subtracts the 22.5 degrees that the halo keeps, so it points at the finger
            // itself.
            rotateVisualLine.transform.eulerAngles = rotate.eulerAngles + new Vector3(startEulersAngles.x, startEulersAngles.y, startEulersAngles.z - 22.5f);

            // The line's z angle is turned into a normal by Prism.AngleToNormal and passed to
            // player during the drag.
            player.PrismRotationMove(Prism.AngleToNormal(rotateVisualLine.transform.eulerAngles.z));
        }
    }

    private void OnRotateDragEnd(DragGestureRecognizer recognizer) {
        if (player.map.isCurrentMapCompleted)
            return;
        if (isActive) {
            Vector3 endAngles = halo.transform.eulerAngles;
            // Removes the 22.5 offset, rounds with GameMap.RoundAngle at a 45 degree step, then
            // adds the offset back, so the halo settles on the stepped grid.
            endAngles.z = GameMap.RoundAngle(endAngles.z - 22.5f, 45f) + 22.5f;
            halo.transform.eulerAngles = endAngles;
            rotateVisualLine.renderer.enabled = false;
        }
    }

    public override void Disactive() {
        // The rotation line is hidden before the base deactivation so it is not left visible on an
        // inactive prism.
        rotateVisualLine.renderer.enabled = false;
        base.Disactive();
    }

    public override void SetActive() {
        base.SetActive();
    }

    public void DrawLock() {
        // Without a model component there is no lock state, so every renderer of the lock mesh is
        // hidden.
        if (shemeComponent == null) {
            Renderer[] rendeter = lockMesh.GetComponentsInChildren<Renderer>();
            foreach (Renderer rend in rendeter)
                rend.enabled = false;
            return;
        }
        // The model component is cast to Prism here, so the component attached to this view is
        // expected to be one.
        if (((Prism)shemeComponent).isLocked) {
            Renderer[] rendeters = lockMesh.GetComponentsInChildren<Renderer>();
            foreach (Renderer rend in rendeters) {
                rend.enabled = true;
            }
        }
        else {
            Renderer[] rendeteros = lockMesh.GetComponentsInChildren<Renderer>();
            foreach (Renderer rend in rendeteros) {
                rend.enabled = false;
            }
        }
    }
}
