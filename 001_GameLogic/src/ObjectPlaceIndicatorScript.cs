/*
 * Shows or hides its renderer per needToDraw, set by GraphicsComponent.UpdateIndicatorPlace; when
 * shown, tints green if placeIsEmpty, red otherwise, rebuilding the mesh every visible frame.
 */
using UnityEngine;

public class ObjectPlaceIndicatorScript :MonoBehaviour {
	public bool placeIsEmpty=false; 
	public bool needToDraw = false;
	void Update()
	{	
		UpdateColor();
	}
	private void UpdateColor()
	{
		if(!needToDraw)
		{
			renderer.enabled=false;	
		}
		else
		{
			renderer.enabled=true;
			RageSpline rageSpline=GetComponent<RageSpline>();
			if(this.placeIsEmpty){
				rageSpline.SetFillColor1(new Color(0,1,0, (40/255f)));
				rageSpline.SetOutlineColor1(new Color(0,1,0, 0.3f));
			}
			else
			{
				rageSpline.SetFillColor1(new Color(1,0,0, (40/255f)));
				rageSpline.SetOutlineColor1(new Color(1,0,0, 0.3f));
			}
			rageSpline.RefreshMesh();
			
		}
	}
}
