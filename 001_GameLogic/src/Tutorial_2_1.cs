/*
 * Shows a two-line key/door hint with two arrows at grid (0,0). InitComplete sets the text and
 * starts the fade-in. After a one-second setup wait, the hint brightens over one second; at ten
 * seconds it dims again. Both fades are handlers on the inherited Actions delegate. They share
 * startTime1 and remove themselves once progress passes 1. The fade-in ends near two seconds, so
 * the two fades do not overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class Tutorial_2_1 : TutorialBase
{
	public GameObject deliverHelp;
	public TextMesh deliverLine1;
	public TextMesh deliverLine2;
	public RageSpline arrow1;
	public RageSpline arrow2;
	/// <summary>
	/// Length in seconds of both the fade-in and the fade-out.
	/// </summary>
	private float startTime1Duration = 1.0f;
	
	private float startTime1;
	
	public override void InitComplete ()
	{
		deliverLine1.text = LocalizeManager.GetWord("Use key to open the door");
		deliverLine2.text = LocalizeManager.GetWord("Door");
		StartCoroutine(MakeDeliverVisible());
		// Scheduled from InitComplete, so the fade-out starts ten seconds after setup, well after
		// the fade-in has finished.
		Invoke("MakeDeliverInvisible", 10.0f);
	}
		
	private IEnumerator MakeDeliverVisible()
	{
		// The panel is scaled and positioned here, then dimmed, before the one-second wait, so it
		// first appears in the inactive color.
		deliverHelp.transform.localScale *= tutorialManager.settings.gridScale;
		Vector3 position = tutorialManager.settings.MapToPos(new Vector2(0.0f, 0.0f));
		position.z = 0.0f;
		deliverHelp.transform.position = position;
		
		// For German, only the first line is moved right by half a grid cell.
		if (EncryptedPlayerPrefs.GetString("language") == "German")
		{
			Vector3 localPositionLine = deliverLine1.transform.localPosition;
			localPositionLine.x += tutorialManager.settings.gridCellSize/2.0f;
			deliverLine1.transform.localPosition = localPositionLine;
		}
		
		deliverLine1.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine2.renderer.material.color = tutorialManager.disactiveTextColor;
		
		RageSpline[] splines = arrow1.GetComponentsInChildren<RageSpline>();
		for (int i=0; i<splines.Length; i++)
		{
			splines[i].SetAntialiasingWidth(0.5f * tutorialManager.settings.gridScale);
			splines[i].SetOutlineColor1(tutorialManager.disactiveTextColor);
			splines[i].RefreshMesh(false, false, false);
		}
		
		splines = arrow2.GetComponentsInChildren<RageSpline>();
		for (int i=0; i<splines.Length; i++)
		{
			splines[i].SetAntialiasingWidth(0.5f * tutorialManager.settings.gridScale);
			splines[i].SetOutlineColor1(tutorialManager.disactiveTextColor);
			splines[i].RefreshMesh(false, false, false);
		}
		
		yield return new WaitForSeconds(1.0f);
		
		startTime1 = Time.time;
		Actions+= MakeDeliverVisibleUpdateLoop;
	}
	
	private void MakeDeliverVisibleUpdateLoop()
	{
		// Color.Lerp clamps the factor. For example, 0.25 s into the one-second fade, the text and
		// arrows are a quarter of the way to the active color.
		Color tmp = Color.Lerp(tutorialManager.disactiveTextColor, tutorialManager.activeTextColor, (Time.time - startTime1)/startTime1Duration);
		deliverLine1.renderer.material.color = tmp;
		deliverLine2.renderer.material.color = tmp;
		
		RageSpline[] splines1 = arrow1.GetComponentsInChildren<RageSpline>();
		for (int i=0; i<splines1.Length; i++)
		{
			splines1[i].SetOutlineColor1(tmp);
			splines1[i].RefreshMesh(false, false, false);
		}
		
		RageSpline[] splines2 = arrow2.GetComponentsInChildren<RageSpline>();
		for (int i=0; i<splines2.Length; i++)
		{
			splines2[i].SetOutlineColor1(tmp);
			splines2[i].RefreshMesh(false, false, false);
		}
		
		// Progress above 1 means the final color is already set, so the handler unsubscribes.
		if ((Time.time - startTime1)/startTime1Duration > 1.0f)
		{
			Actions-= MakeDeliverVisibleUpdateLoop;
		}
	}
	
	private void MakeDeliverInvisible()
	{
		startTime1 = Time.time;
		Actions+= MakeDeliverInvisibleUpdateLoop;
	}
	
	private void MakeDeliverInvisibleUpdateLoop()
	{
		// This reverses the fade-in using the same shared start time and duration.
		Color tmp = Color.Lerp(tutorialManager.activeTextColor, tutorialManager.disactiveTextColor, (Time.time - startTime1)/startTime1Duration);
		deliverLine1.renderer.material.color = tmp;
		deliverLine2.renderer.material.color = tmp;
		
		RageSpline[] splines1 = arrow1.GetComponentsInChildren<RageSpline>();
		for (int i=0; i<splines1.Length; i++)
		{
			splines1[i].SetOutlineColor1(tmp);
			splines1[i].RefreshMesh(false, false, false);
		}
		
		RageSpline[] splines2 = arrow2.GetComponentsInChildren<RageSpline>();
		for (int i=0; i<splines2.Length; i++)
		{
			splines2[i].SetOutlineColor1(tmp);
			splines2[i].RefreshMesh(false, false, false);
		}
		
		if ((Time.time - startTime1)/startTime1Duration > 1.0f)
		{
			Actions-= MakeDeliverInvisibleUpdateLoop;
		}
	}
}
