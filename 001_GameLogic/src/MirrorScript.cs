/*
 * Mirror piece: unlike the other pieces, its gesture handlers are subscribed whatever the play
 * type, plus rotation handlers that act only while the piece is active. Drag start records the
 * touch vector and current angles, move rotates the object freely and reports the derived normal
 * to the player, and end snaps the drawn angle. All rotation steps stop once the map is completed.
 */
using UnityEngine;
using GameLogic;
public class MirrorScript : GraphicsComponent
{
	public MirrorScript ()
	{
	}
	public override void InitRecognizers ()
	{
		// Called from base Start after Awake set settings; tolerances scale with settings.scale
		// and compound if called again.
		doubleTapRecognizer.MoveTolerance *= settings.scale;
		tapRecognizer.MoveTolerance *= settings.scale;
	}
	void OnEnable ()
	{
		tapRecognizer.OnTap += new FGComponent.EventDelegate<TapGestureRecognizer> (TapEvent);
		doubleTapRecognizer.OnTap += new FGComponent.EventDelegate<MultiTapGestureRecognizer> (DoubleTapEvent); 
		dragRecognizer.OnDragBegin += new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragBeginEvent); 
		dragRecognizer.OnDragMove += new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragMoveEvent); 
		dragRecognizer.OnDragEnd += new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragEndEvent); 
		dragRecognizer.OnDragBegin += new FGComponent.EventDelegate<DragGestureRecognizer> (OnRotateDragStart);
		dragRecognizer.OnDragMove += new FGComponent.EventDelegate<DragGestureRecognizer> (OnRotateDragMove); 
		dragRecognizer.OnDragEnd += new FGComponent.EventDelegate<DragGestureRecognizer> (OnRotateDragEnd);
	}
	void OnDisable ()
	{
		tapRecognizer.OnTap -= new FGComponent.EventDelegate<TapGestureRecognizer> (TapEvent);
		doubleTapRecognizer.OnTap -= new FGComponent.EventDelegate<MultiTapGestureRecognizer> (DoubleTapEvent); 
		dragRecognizer.OnDragBegin -= new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragBeginEvent); 
		dragRecognizer.OnDragMove -= new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragMoveEvent);  
		dragRecognizer.OnDragEnd -= new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragEndEvent);
		dragRecognizer.OnDragBegin -= new FGComponent.EventDelegate<DragGestureRecognizer> (OnRotateDragStart);
		dragRecognizer.OnDragMove -= new FGComponent.EventDelegate<DragGestureRecognizer> (OnRotateDragMove); 
		dragRecognizer.OnDragEnd -= new FGComponent.EventDelegate<DragGestureRecognizer> (OnRotateDragEnd);
	}
	
	void  OnRotateDragStart (DragGestureRecognizer recognizer)
	{
		if (player.map.isCurrentMapCompleted) {
			return;
		}
		if (isActive) {
			startVector = new Vector3 (recognizer.Position.x, recognizer.Position.y, transform.position.z) - transform.position;
			// Unlike the laser, the mirror keeps its current orientation and turns only by how far
			// the drag's angle changes.
			startEulersAngles = transform.eulerAngles;	
		}
	}
	void  OnRotateDragMove (DragGestureRecognizer recognizer)
	{
		if (player.map.isCurrentMapCompleted) {
			return;
		}
		if (isActive) {
			Vector3 angles = new Vector3 (recognizer.Position.x, recognizer.Position.y, transform.position.z) - transform.position;
			Quaternion quat = Quaternion.FromToRotation (startVector, angles);       
			// Euler sums can leave the range 0 to 360.
			transform.eulerAngles = quat.eulerAngles + startEulersAngles;
			// AngleToNormal snaps the logic to 22.5 degree steps while the drag moves; the drawn
			// mirror snaps to the same step when the drag ends.
			player.SetNewMirrorDirection (GameLogic.Mirror.AngleToNormal (transform.eulerAngles.z));
		}
	}
	void  OnRotateDragEnd (DragGestureRecognizer recognizer)
	{
		if (player.map.isCurrentMapCompleted) {
			return;
		}
		if (isActive) {
			Vector3 newAngles = transform.eulerAngles;
			// Step 22.5 matches the one the logic uses during the drag, so the resting angle
			// agrees with the logic.
			newAngles.z = GameLogic.GameMap.RoundAngle (newAngles.z, 22.5f);
			transform.eulerAngles = newAngles;
		}
	}
}
