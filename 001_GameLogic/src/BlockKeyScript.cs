/*
 * Each frame, blocks queued on the BlockKey logic component are drawn through the player, one
 * faint marker is kept on the grid cell of each of its dependent components, and the logic color
 * is copied onto this object's spline. Edit-mode gestures go to the shared GraphicsComponent
 * handlers. Start must create the marker list before the first Update, which needs it.
 */
using UnityEngine;
using System.Collections.Generic;
using GameLogic;
public class BlockKeyScript : GraphicsComponent
{
	public GameObject blockColorPlaceIndicator;
	/// <summary>
	/// One instantiated marker per entry of dependentComponents, in the same order; the whole list
	/// is rebuilt when the counts differ.
	/// </summary>
	List<GameObject> indicators;	
	public BlockKeyScript()
	{
	}
	public override void Start ()
	{
		// Created before base.Start so the list exists when Update first calls
		// DrawBlockPlaceIndicators.
		indicators = new List<GameObject> ();
		base.Start ();
	}
	public override void Update ()
	{
		DrawNewBlocks ();
		DrawBlockPlaceIndicators ();
		UpdateColor ();
		base .Update ();
	}
	virtual  public void OnEnable ()
	{
		
		// Handlers are subscribed only in EDIT play type; OnDisable removes them under the same
		// test, and removal by a new delegate works because delegates with the same target and
		// method compare equal.
		if (settings.playType == Settings.LevelPlayType.EDIT) {
			tapRecognizer.OnTap += new FGComponent.EventDelegate<TapGestureRecognizer> (TapEvent);
			doubleTapRecognizer.OnTap += new FGComponent.EventDelegate<MultiTapGestureRecognizer> (DoubleTapEvent); 
			dragRecognizer.OnDragBegin += new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragBeginEvent); 
			dragRecognizer.OnDragMove += new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragMoveEvent); 
			dragRecognizer.OnDragEnd += new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragEndEvent); 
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
		}
	}
	public void DrawNewBlocks ()
	{
		if (shemeComponent != null && ((BlockKey)shemeComponent).needToDrawComponent.Count > 0) {
			// Walks backwards so RemoveAt(i) never shifts an entry not yet visited; each queued
			// block is drawn once, last to first, and the queue ends empty.
			for (int i = ((BlockKey)shemeComponent).needToDrawComponent.Count - 1; i >= 0; --i) {
				player.DrawBlock (((BlockKey)shemeComponent).needToDrawComponent [i]);
				((BlockKey)shemeComponent).needToDrawComponent.RemoveAt (i);	
			}
		}
	}
	public void DrawBlockPlaceIndicators ()
	{
		if (shemeComponent == null) {
			return;	
		}
		// The rebuild is triggered only by a change in count; with the same count the existing
		// markers stay where they are.
		if (indicators.Count != ((BlockKey)shemeComponent).dependentComponents.Count) {
			for (int j = indicators.Count - 1; j >= 0; --j) {
				Object.DestroyObject (indicators [j]);
				indicators.RemoveAt (j);	
			}
			BlockKey blockKey = (BlockKey)shemeComponent;
			for (int i = 0; i < blockKey.dependentComponents.Count; i++) {
				GameObject indicator = Instantiate (blockColorPlaceIndicator) as GameObject;
				indicator.transform.localScale *= player.settings.gridScale;
				Vector3 position = (Vector3)player.settings.MapToPos (blockKey.dependentComponents [i].position);
				// Fixed depth 25, apart from the 10 and 20 used by SetActive and Disactive and the
				// 19 used for the place indicator.
				position.z = 25;
				indicator.transform.position = position;
				RageSpline spline = indicator.GetComponent<RageSpline> ();
				Color color1 = shemeComponent.color._color;
				// Alpha 0.15 makes the marker a faint tint of the key's color.
				color1.a = 0.15f;
				spline.SetFillColor1 (color1);
				spline.RefreshMesh ();
				indicators.Add (indicator);
			}
		}	
	}
	public void UpdateColor ()//if color in shemecomponent was changed update
	{
		if (shemeComponent == null) {
			return;	
		}
		RageSpline rageSpline = gameObject.GetComponent<RageSpline> ();
		// Full color, alpha included, is compared, so the spline is recolored and its mesh rebuilt
		// only on frames where the color changed.
		if ((Color)shemeComponent.color._color == rageSpline.fillColor1) {
			return;
		}
		rageSpline.SetFillColor1 (((BlockKey)shemeComponent).color._color);
		rageSpline.SetOutlineColor1 (((BlockKey)shemeComponent).color._color);
		Color color2 = ((BlockKey)shemeComponent).color._color;
		// The second outline color is the key color with alpha 0.
		color2.a = 0;
		rageSpline.SetOutlineColor2 (color2);
		rageSpline.RefreshMesh ();
	}
}
