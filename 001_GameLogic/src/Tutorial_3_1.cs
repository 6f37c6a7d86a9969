/*
 * Shows a two-line teleport hint with one arrow near grid (0,0). The panel is shifted for some
 * languages. After setup and a one-second wait, the hint brightens over one second, and it dims
 * again from ten seconds on. The fade-in and fade-out are handlers on the inherited Actions
 * delegate. They share startTime1 and remove themselves once progress passes 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class Tutorial_3_1 : TutorialBase
{
	public GameObject deliverHelp;
	public TextMesh deliverLine1;
	public TextMesh deliverLine2;
	public RageSpline arrow1;
	/// <summary>
	/// Length in seconds of both fades.
	/// </summary>
	private float startTime1Duration = 1.0f;
	
	private float startTime1;
	
	public override void InitComplete ()
	{
		deliverLine1.text = LocalizeManager.GetWord("Use teleport");
		deliverLine2.text = LocalizeManager.GetWord("to transit beams");
		StartCoroutine(MakeDeliverVisible());
		// The fade-out is scheduled ten seconds after setup, long after the fade-in ends at about
		// two seconds.
		Invoke("MakeDeliverInvisible", 10.0f);
	}
		
	private IEnumerator MakeDeliverVisible()
	{
		deliverHelp.transform.localScale *= tutorialManager.settings.gridScale;
		Vector3 position = tutorialManager.settings.MapToPos(new Vector2(0.0f, 0.0f));
		// The position is kept in a local variable and adjusted per language before it is
		// assigned, so only one move is applied.
		position.z = 0.0f;
		
		// German, Spanish and French move the whole panel right by half a grid cell. German also
		// moves each line right by a further quarter cell. Other languages use the unshifted
		// position.
		if (EncryptedPlayerPrefs.GetString("language") == "German")
		{
			position.x += tutorialManager.settings.gridCellSize/2.0f;
			Vector3 localPositionLine = deliverLine1.transform.localPosition;
			localPositionLine.x += tutorialManager.settings.gridCellSize/4.0f;
			deliverLine1.transform.localPosition = localPositionLine;
			
			localPositionLine = deliverLine2.transform.localPosition;
			localPositionLine.x += tutorialManager.settings.gridCellSize/4.0f;
			deliverLine2.transform.localPosition = localPositionLine;
		}
		else if (EncryptedPlayerPrefs.GetString("language") == "Spanish")
		{
			position.x += tutorialManager.settings.gridCellSize/2.0f;
		}
		else if (EncryptedPlayerPrefs.GetString("language") == "French")
		{
			position.x += tutorialManager.settings.gridCellSize/2.0f;
		}

		deliverHelp.transform.position = position;
		
		// The hint starts in the inactive color and stays that way through the one-second wait.
		deliverLine1.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine2.renderer.material.color = tutorialManager.disactiveTextColor;
		
		RageSpline[] splines = arrow1.GetComponentsInChildren<RageSpline>();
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
		// Color.Lerp clamps the factor to [0,1], so late frames keep the active color.
		Color tmp = Color.Lerp(tutorialManager.disactiveTextColor, tutorialManager.activeTextColor, (Time.time - startTime1)/startTime1Duration);
		deliverLine1.renderer.material.color = tmp;
		deliverLine2.renderer.material.color = tmp;
		
		RageSpline[] splines1 = arrow1.GetComponentsInChildren<RageSpline>();
		for (int i=0; i<splines1.Length; i++)
		{
			splines1[i].SetOutlineColor1(tmp);
			splines1[i].RefreshMesh(false, false, false);
		}
		
		// The handler unsubscribes on the first call after the one-second fade completes.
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
		// This runs the fade-in in reverse, from the active color back to the inactive color,
		// using the same timing.
		Color tmp = Color.Lerp(tutorialManager.activeTextColor, tutorialManager.disactiveTextColor, (Time.time - startTime1)/startTime1Duration);
		deliverLine1.renderer.material.color = tmp;
		deliverLine2.renderer.material.color = tmp;
		
		RageSpline[] splines1 = arrow1.GetComponentsInChildren<RageSpline>();
		for (int i=0; i<splines1.Length; i++)
		{
			splines1[i].SetOutlineColor1(tmp);
			splines1[i].RefreshMesh(false, false, false);
		}
		
		if ((Time.time - startTime1)/startTime1Duration > 1.0f)
		{
			Actions-= MakeDeliverInvisibleUpdateLoop;
		}
	}
}
