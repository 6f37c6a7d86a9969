using UnityEngine;
using System.Collections;

public class Tutorial_1_2 : TutorialBase 
{
	/// <summary>
	/// Deliver logic....
	/// </summary>
	public GameObject deliverHelp;
	public TextMesh deliverLine1;
	public TextMesh deliverLine2;
	public TextMesh deliverLine3;
	public TextMesh deliverLine4;
	public RageSpline arrow;

	private float startTime1;
	private float startTime1Duration = 1.00f;


	public override void InitComplete()
	{
		deliverLine1.text = LocalizeManager.GetWord("This is wall");
		deliverLine2.text = LocalizeManager.GetWord("Simple barrier for the beam");


		StartCoroutine(MakeDeliverVisible());
		Invoke( "MakeDeliverInvisible", 7.00f );
	}
	
	private IEnumerator MakeDeliverVisible()
	{
		deliverHelp.transform.localScale *= tutorialManager.settings.gridScale;
		Vector3 newPosition = tutorialManager.settings.MapToPos( new Vector2( 3.0f, 9.0f ) );
		newPosition.z = -14.0f;
		deliverHelp.transform.position =  newPosition;

		RageSpline[] splines = arrow.GetComponentsInChildren<RageSpline>();

		//эта конструкция нужна толко для дойчей!!!
		if( EncryptedPlayerPrefs.GetString("language") == "German")
		{
			deliverLine1.characterSize = 2.9f;
			deliverLine2.characterSize = 2.9f;
		}

		for (int i = 0; i < splines.Length; i++) 
		{
			splines[i].SetAntialiasingWidth(0.5f * tutorialManager.settings.gridScale);
			splines[i].SetOutlineColor1( tutorialManager.disactiveTextColor );
			splines[i].RefreshMesh( false, false, false );
		}
		deliverLine1.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine2.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine3.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine4.renderer.material.color = tutorialManager.disactiveTextColor;
		yield return new WaitForSeconds(1.0f);

		startTime1 = Time.time;
		Actions += MakeDeliverVisibleUpdateLoop;
	}

	private void MakeDeliverVisibleUpdateLoop()
	{
		Color newColor = Color.Lerp(tutorialManager.disactiveTextColor, tutorialManager.activeTextColor, (Time.time - startTime1) / startTime1Duration );
		RageSpline[] splines = arrow.GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < splines.Length; i++) 
		{
			splines[i].SetOutlineColor1( newColor );
			splines[i].RefreshMesh( false, false, false );
		}
		deliverLine1.renderer.material.color = newColor;
		deliverLine2.renderer.material.color = newColor;
		if( (Time.time - startTime1) / startTime1Duration > 1.00f )
		{
			Actions -= MakeDeliverVisibleUpdateLoop;
		}
	}
	
	private void MakeDeliverInvisible()
	{
		startTime1 = Time.time;
		Actions += MakeDeliverInvisibleUpdateLoop;
	}
	
	private void MakeDeliverInvisibleUpdateLoop()
	{
		Color newColor = Color.Lerp(tutorialManager.activeTextColor, tutorialManager.disactiveTextColor, (Time.time - startTime1) / startTime1Duration );
		RageSpline[] splines = arrow.GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < splines.Length; i++) 
		{
			splines[i].SetOutlineColor1( newColor );
			splines[i].RefreshMesh( false, false, false );
		}
		deliverLine1.renderer.material.color = newColor;
		deliverLine2.renderer.material.color = newColor;
		if( (Time.time - startTime1) / startTime1Duration > 1.00f )
		{
			Actions -= MakeDeliverInvisibleUpdateLoop;
			StartCoroutine(MakeDeliverSecondVisible());
		}
	}

	private IEnumerator MakeDeliverSecondVisible()
	{
		if( EncryptedPlayerPrefs.GetString("language") == "English" )
		{
			deliverLine1.text = LocalizeManager.GetWord("Tips & tricks");

			yield return new WaitForSeconds(0.2f);
			// Scheduled after the 0.2 s wait, so the tips start fading out 15.2 s after the wall
			// hint finished fading out.
			Invoke( "MakeDeliverSecondInvisible", 15.00f );

			startTime1 = Time.time;
			Actions += MakeDeliverSecondVisibleUpdateLoop;
		}
	}

	private void MakeDeliverSecondVisibleUpdateLoop()
	{
		Color newColor = Color.Lerp(tutorialManager.disactiveTextColor, tutorialManager.activeTextColor, (Time.time - startTime1) / startTime1Duration );
		deliverLine1.renderer.material.color = newColor;
		deliverLine3.renderer.material.color = newColor;
		deliverLine4.renderer.material.color = newColor;
		if( (Time.time - startTime1) / startTime1Duration > 1.00f )
		{
			Actions -= MakeDeliverSecondVisibleUpdateLoop;
		}
	}
	
	private void MakeDeliverSecondInvisible()
	{
		startTime1 = Time.time;
		Actions += MakeDeliverSecondInvisibleUpdateLoop;
	}
	
	private void MakeDeliverSecondInvisibleUpdateLoop()
	{
		Color newColor = Color.Lerp(tutorialManager.activeTextColor, tutorialManager.disactiveTextColor, (Time.time - startTime1) / startTime1Duration );

		deliverLine1.renderer.material.color = newColor;
		deliverLine3.renderer.material.color = newColor;
		deliverLine4.renderer.material.color = newColor;
		if( (Time.time - startTime1) / startTime1Duration > 1.00f )
		{
			Actions -= MakeDeliverSecondInvisibleUpdateLoop;
		}
	}

}
