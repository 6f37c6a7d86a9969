/*
 * Palette item that drags out block-key objects (named through BlockKey.Name()) and restyles
 * itself whenever the base class sees its balance reach or leave zero.
 */
using UnityEngine;
using GameLogic;

public class BlockKeyMenuScript : GraphicsMenuScript
{
	public RageSpline outlineCircle;

	public override string BaseName()
	{
		return BlockKey.Name();
	}

	/// <summary>
	/// The base UpdateActive calls this only on transitions: true sets light fills (220/255) and
	/// enables the collider, and false sets dark fills (50/255) and disables the collider, so
	/// OnDragBeginEvent can no longer match it.
	/// </summary>
	public override void SetActive (bool flag)
	{
		if (flag == true)
		{
			GetComponent<RageSpline>().SetOutlineColor1(new Color(220.0f/255.0f, 220.0f/255.0f, 220.0f/255.0f,1));
			GetComponent<RageSpline>().SetOutlineColor2(new Color(220.0f/255.0f, 220.0f/255.0f, 220.0f/255.0f,0));
			GetComponent<RageSpline>().SetFillColor1(new Color(220.0f/255.0f, 220.0f/255.0f, 220.0f/255.0f,1));			
			outlineCircle.SetOutlineColor1(new Color(100.0f/255.0f, 100.0f/255.0f, 100.0f/255.0f,1));
			currentCollider.active = true;
		}
		else
		{
			GetComponent<RageSpline>().SetOutlineColor1(new Color(50.0f/255.0f, 50.0f/255.0f, 50.0f/255.0f,1));
			GetComponent<RageSpline>().SetOutlineColor2(new Color(50.0f/255.0f, 50.0f/255.0f, 50.0f/255.0f,0));
			GetComponent<RageSpline>().SetFillColor1(new Color(50.0f/255.0f, 50.0f/255.0f, 50.0f/255.0f,1));			
			outlineCircle.SetOutlineColor1(new Color(20.0f/255.0f, 20.0f/255.0f, 20.0f/255.0f,1));
			currentCollider.active = false;
		}
		// Both splines must rebuild their meshes before the new colours show.
		GetComponent<RageSpline>().RefreshMesh();
		outlineCircle.RefreshMesh();
	}
}
