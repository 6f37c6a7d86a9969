/*
 * Tints this block's spline with its logic component's color whenever that color changes: faint at
 * alpha 0.15, or fully transparent for RGBColor.TRANSPARENT. Edit-mode gestures are wired to the
 * shared base handlers.
 */
using UnityEngine;
using GameLogic;
public class BlockScript :GraphicsComponent
{
	public RageSpline blockColor;
	public BlockScript ()
	{
	}
	virtual public  void OnEnable ()
	{
		if (settings.playType == Settings.LevelPlayType.EDIT) {
			tapRecognizer.OnTap += new FGComponent.EventDelegate<TapGestureRecognizer> (TapEvent);
			doubleTapRecognizer.OnTap += new FGComponent.EventDelegate<MultiTapGestureRecognizer> (DoubleTapEvent); 
			dragRecognizer.OnDragBegin += new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragBeginEvent); 
			dragRecognizer.OnDragMove += new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragMoveEvent); 
			dragRecognizer.OnDragEnd += new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragEndEvent); 
		}
	}
	virtual public  void OnDisable ()
	{
		if (settings.playType == Settings.LevelPlayType.EDIT) {
			tapRecognizer.OnTap -= new FGComponent.EventDelegate<TapGestureRecognizer> (TapEvent);
			doubleTapRecognizer.OnTap -= new FGComponent.EventDelegate<MultiTapGestureRecognizer> (DoubleTapEvent); 
			dragRecognizer.OnDragBegin -= new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragBeginEvent); 
			dragRecognizer.OnDragMove -= new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragMoveEvent); 
			dragRecognizer.OnDragEnd -= new FGComponent.EventDelegate<DragGestureRecognizer> (OnDragEndEvent);
		}
	}
	public override void Update()
	{
		UpdateColor();
		base.Update ();
	}
	private void UpdateColor()//if color in shemecomponent was changed update
	{
		if(shemeComponent==null)
		{
			return;	
		}
		// Both alphas are forced to 1 so only RGB is compared, since the stored fill alpha is 0.15
		// or 0 and would never match; e.g. logic (1,0,0,1) and fill (1,0,0,0.15) both become
		// (1,0,0,1) and the method returns.
		Color color=blockColor.fillColor1;
		color.a=1;
		Color color2=shemeComponent.color._color;
		color2.a=1;
		if(color2==color)
		{
			return;	
		}
		color=shemeComponent.color._color;
		// TRANSPARENT gets alpha 0 so the block is not visible; every other color gets the faint
		// 0.15 tint.
		if(shemeComponent.color==RGBColor.TRANSPARENT)
		{
			color.a=0;
		}
		else
		{
			color.a=0.15f;
		}
		blockColor.SetFillColor1(color);
		blockColor.RefreshMesh (false, false, false);
	}
}
