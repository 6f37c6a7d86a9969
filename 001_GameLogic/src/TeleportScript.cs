/*
 * Teleport view that adds only input wiring to GraphicsComponent. Tap, double tap and drag
 * handlers are attached in OnEnable and removed in OnDisable, and only when settings.playType is
 * EDIT, so in normal play a teleport ignores gestures.
 */
using UnityEngine;
using GameLogic;

public class TeleportScript : GraphicsComponent {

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
        // Same EDIT test as in OnEnable, so handlers are removed only if they were added, provided
        // playType did not change in between.
        if (settings.playType == Settings.LevelPlayType.EDIT) {
            tapRecognizer.OnTap -= new FGComponent.EventDelegate<TapGestureRecognizer>(TapEvent);
            doubleTapRecognizer.OnTap -= new FGComponent.EventDelegate<MultiTapGestureRecognizer>(DoubleTapEvent);
            dragRecognizer.OnDragBegin -= new FGComponent.EventDelegate<DragGestureRecognizer>(OnDragBeginEvent);
            dragRecognizer.OnDragMove -= new FGComponent.EventDelegate<DragGestureRecognizer>(OnDragMoveEvent);
            dragRecognizer.OnDragEnd -= new FGComponent.EventDelegate<DragGestureRecognizer>(OnDragEndEvent);
        }
    }
}
