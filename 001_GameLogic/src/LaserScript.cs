/*
 * Laser piece: unless a rotation drag is in progress, Update turns the object to match the Laser
 * logic's laserDirection. In edit mode, while the piece is active, a drag rotates it: start turns
 * it toward the touch, move rotates it relative to that start, shows rotateVisualLine and sends
 * the line's angle to the player, and end hides the line and hands orientation back to
 * UpdateRotation. The base move handlers and the rotation handlers share the same drag events.
 */
using UnityEngine;
using GameLogic;
public class LaserScript : GraphicsComponent
{
	public GameObject rotateVisualLine;
	/// <summary>
	/// True from rotation drag start to end, or until Disactive, while the piece is active; it
	/// stops UpdateRotation from overwriting the user's rotation.
	/// </summary>
	bool rotationEnabled=false;
	
	
	public LaserScript ()
	{
	}

	public override void Update ()
	{
		base.Update ();	
		UpdateRotation ();	
	}
	private void UpdateRotation ()
	{
		if (shemeComponent == null) {
			return;
		}
		if (!rotationEnabled) {
			Vector3 angles = new Vector3 (0, 0, 0);
			// Vector2.Angle is unsigned, 0 to 180 degrees.
			angles.z = Vector2.Angle (Vector2.up, ((GameLogic.Laser)shemeComponent).laserDirection);
			// The sign comes from the z of cross(up, dir): dir (1,0) gives z -1 and angle -90, dir
			// (-1,0) gives +90; Mathf.Sign(0) is 1, so (0,-1) gives 180.
			angles.z *= Mathf.Sign (Vector3.Cross (new Vector3 (Vector2.up.x, Vector2.up.y, 0), new Vector3 (((GameLogic.Laser)shemeComponent).laserDirection.x, ((GameLogic.Laser)shemeComponent).laserDirection.y, 0)).z);
			transform.eulerAngles = angles;
		}
	}
	virtual public void OnEnable ()
	{

		if (settings.playType == Settings.LevelPlayType.EDIT) {
			tapRecognizer.OnTap += new FGComponent.EventDelegate<TapGestureRecognizer> (TapEvent);
			doubleTapRecognizer.OnTap += new FGComponent.EventDelegate<MultiTapGestureRecognizer> (DoubleTapEvent); 
			dragRecognizer.OnDragBegin += new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragBeginEvent); 
			dragRecognizer.OnDragMove += new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragMoveEvent); 
			dragRecognizer.OnDragEnd += new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragEndEvent); 
			dragRecognizer.OnDragBegin += new FGComponent.EventDelegate<DragGestureRecognizer> (OnRotateDragStart);
			dragRecognizer.OnDragMove += new FGComponent.EventDelegate<DragGestureRecognizer> (OnRotateDragMove); 
			dragRecognizer.OnDragEnd += new FGComponent.EventDelegate<DragGestureRecognizer> (OnRotateDragEnd);
		}
	}
	virtual public void OnDisable ()
	{
		if (settings.playType == Settings.LevelPlayType.EDIT) {
			tapRecognizer.OnTap -= new FGComponent.EventDelegate<TapGestureRecognizer> (TapEvent);
			doubleTapRecognizer.OnTap -= new FGComponent.EventDelegate<MultiTapGestureRecognizer> (DoubleTapEvent); 
			dragRecognizer.OnDragBegin -= new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragBeginEvent); 
			dragRecognizer.OnDragMove -= new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragMoveEvent);  
			dragRecognizer.OnDragEnd -= new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragEndEvent);
			dragRecognizer.OnDragBegin -= new FGComponent.EventDelegate<DragGestureRecognizer> (OnRotateDragStart);
			dragRecognizer.OnDragMove -= new FGComponent.EventDelegate<DragGestureRecognizer> (OnRotateDragMove); 
			dragRecognizer.OnDragEnd -= new FGComponent.EventDelegate<DragGestureRecognizer> (OnRotateDragEnd);
		}
	}
	void  OnRotateDragStart (DragGestureRecognizer recognizer)
	{
		if (player.map.isCurrentMapCompleted) {
			return;
		}
		if (isActive) {
			rotationEnabled = true;
			// Vector from the object to the touch point, in the object's own z plane.
			startVector = new Vector3 (recognizer.Position.x, recognizer.Position.y, transform.position.z) - transform.position;
			// The object and the guide line at once face the touch point.
			startEulersAngles = (Quaternion.FromToRotation (Vector3.up, startVector)).eulerAngles;
			rotateVisualLine.transform.eulerAngles = startEulersAngles;
			transform.eulerAngles = startEulersAngles;
		}
	}
	void  OnRotateDragMove (DragGestureRecognizer recognizer)
	{
		if (player.map.isCurrentMapCompleted) {
			return;
		}
		if (isActive) {
			rotateVisualLine.renderer.enabled = true; 
			Vector3 angles = new Vector3 (recognizer.Position.x, recognizer.Position.y, transform.position.z) - transform.position;
			Quaternion quat = Quaternion.FromToRotation (startVector, angles);   
			// Rotation from the start vector to the current one, added to the start angles.
			transform.eulerAngles = quat.eulerAngles + startEulersAngles;
			
			rotateVisualLine.transform.eulerAngles = quat.eulerAngles + new Vector3 (startEulersAngles.x, startEulersAngles.y, startEulersAngles.z);
			// The guide line's z angle goes through Laser.AngleToNormal before the player receives
			// it.
			player.LaserRotationMove (GameLogic.Laser.AngleToNormal (rotateVisualLine.transform.eulerAngles.z));
		}
	}
	void  OnRotateDragEnd (DragGestureRecognizer recognizer)
	{
		if (player.map.isCurrentMapCompleted) {
			return;
		}
		if (isActive) {
			rotateVisualLine.renderer.enabled = false;
			rotationEnabled = false;
		}
	}
	/// <summary>
	/// Clearing rotationEnabled lets UpdateRotation follow the logic direction again.
	/// </summary>
	override public void Disactive ()
	{
		
		rotateVisualLine.renderer.enabled = false;
		rotationEnabled = false;
		base.Disactive ();
	}
	override  public void SetActive ()
	{
		base.SetActive ();
	}
}
