/*
 * Shows a hint pointing at the colour-help button. InitComplete fills two localized lines and
 * InitLockDeliver places, scales and dims the hint. One second later, ActiveLockDeliver adds a
 * loop to the inherited Actions that fades the text and arrow to the active colour over
 * startTime1Duration, and the loop removes itself afterwards.
 */
using UnityEngine;

public class Tutorial_1_10 : TutorialBase 
{
	#region Lock deliver
	public GameObject lockDeliver;
	public RageSpline arrow;
	public TextMesh lockDeliverText1;
	public TextMesh lockDeliverText2;
	#endregion

	private float startTime1;
	private float startTime1Duration = 1.00f;


	public override void InitComplete()
	{
		lockDeliverText1.text = LocalizeManager.GetWord("Use this button to view");
		lockDeliverText2.text = LocalizeManager.GetWord("available color combinations");

		InitLockDeliver();
		Invoke( "ActiveLockDeliver", 1.00f );
	}
	
	private void InitLockDeliver()
	{
		// The hint takes the colour-help position but uses z -13.
		Vector3 tempVector3 = tutorialManager.colorHelp.transform.position;
		tempVector3.z = -13;
		lockDeliver.transform.position = tempVector3;
		
		
		lockDeliver.transform.localScale *= tutorialManager.settings.gridScale;
		
		
		lockDeliverText1.renderer.material.color = tutorialManager.disactiveTextColor;
		lockDeliverText2.renderer.material.color = tutorialManager.disactiveTextColor;
		
		RageSpline[] splines = arrow.GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < splines.Length; i++) 
		{
			splines[i].SetAntialiasingWidth(0.5f * tutorialManager.settings.gridScale);
			splines[i].SetOutlineColor1( tutorialManager.disactiveTextColor );
			splines[i].RefreshMesh(false, false, false );
		}
	}
	
	private void ActiveLockDeliver()
	{
		startTime1 = Time.time;
		Actions += ActiveLockDeliverUpdateLoop;
	}
	
	private void ActiveLockDeliverUpdateLoop()
	{
		// For example, 0.5 s into the 1 s fade the colour is halfway; Lerp clamps t, and the loop
		// stops on the first call past 1 s.
		Color newColor = Color.Lerp(tutorialManager.disactiveTextColor, tutorialManager.activeTextColor, (Time.time - startTime1) / startTime1Duration );
		RageSpline[] splines = arrow.GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < splines.Length; i++) 
		{
			splines[i].SetOutlineColor1( newColor );
			splines[i].RefreshMesh(false, false, false );
		}
		lockDeliverText1.renderer.material.color = newColor;
		lockDeliverText2.renderer.material.color = newColor;
		if( (Time.time - startTime1) / startTime1Duration > 1.00f )
		{
			Actions -= ActiveLockDeliverUpdateLoop;		
		}
	}
}
