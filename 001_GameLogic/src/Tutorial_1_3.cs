/*
 * Shows a tips panel of five localized lines: a heading, three bulleted tips and an indented
 * continuation of the third tip. MakeDeliverVisible scales and places the panel, dims the lines,
 * waits 1 s and then adds a loop to the inherited Actions that fades the lines to the active
 * colour over 1 s. Twenty seconds after InitComplete, MakeDeliverInvisible fades them back the
 * same way. Both fades time themselves from startTime1.
 */
using UnityEngine;
using System.Collections;

public class Tutorial_1_3 : TutorialBase {

	public GameObject deliverHelp;
	public TextMesh deliverLine1;
	public TextMesh deliverLine2;
	public TextMesh deliverLine3;
	public TextMesh deliverLine4;
	public TextMesh deliverLine5;

	private float startTime1;
	private float startTime1Duration = 1.00f;


	public override void InitComplete()
	{	
		System.Text.UTF8Encoding tempEncoding = new System.Text.UTF8Encoding();
		deliverLine1.text = LocalizeManager.GetWord("Tips & tricks");

		// Encoding the bullet to UTF-8 and decoding it back yields the same bullet string, which
		// is then joined to the tip by a space.
		deliverLine2.text = tempEncoding.GetString(tempEncoding.GetBytes("•")) + " " + LocalizeManager.GetWord("Tap object to activate it");
		deliverLine3.text = tempEncoding.GetString(tempEncoding.GetBytes("•")) + " " + LocalizeManager.GetWord("Double tap object to delete it");
		deliverLine4.text = tempEncoding.GetString(tempEncoding.GetBytes("•")) + " " + LocalizeManager.GetWord("When object is active, you can move it");
		// The two leading spaces match the bullet-and-space prefix in character count, so this
		// line reads as a continuation of the tip above.
		deliverLine5.text = "  " + LocalizeManager.GetWord("with simply drag & drop");

		StartCoroutine(MakeDeliverVisible());
		Invoke( "MakeDeliverInvisible", 20.00f );
	}
	
	private IEnumerator MakeDeliverVisible()
	{
		deliverHelp.transform.localScale *= tutorialManager.settings.gridScale;

		// English text starts at map column 1 and every other language at column 0; both use row 2
		// and z 0.
		if( EncryptedPlayerPrefs.GetString("language") == "English" )
		{
			Vector3 newPosition = tutorialManager.settings.MapToPos( new Vector2( 1.0f, 2.0f ) );
			newPosition.z = 0.0f;
			deliverHelp.transform.position =  newPosition;
		}
		else
		{
			Vector3 newPosition = tutorialManager.settings.MapToPos( new Vector2( 0.0f, 2.0f ) );
			newPosition.z = 0.0f;
			deliverHelp.transform.position =  newPosition;
		}
		

		deliverLine1.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine2.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine3.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine4.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine5.renderer.material.color = tutorialManager.disactiveTextColor;
		yield return new WaitForSeconds(1.0f);
		
		startTime1 = Time.time;
		Actions += MakeDeliverVisibleUpdateLoop;
	}
	
	private void MakeDeliverVisibleUpdateLoop()
	{
		Color newColor = Color.Lerp(tutorialManager.disactiveTextColor, tutorialManager.activeTextColor, (Time.time - startTime1) / startTime1Duration );
		deliverLine1.renderer.material.color = newColor;
		deliverLine2.renderer.material.color = newColor;
		deliverLine3.renderer.material.color = newColor;
		deliverLine4.renderer.material.color = newColor;
		deliverLine5.renderer.material.color = newColor;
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
		// The same clamped lerp as the fade-in, reversed: for example, 0.25 s in, the colour is a
		// quarter of the way to inactive.
		Color newColor = Color.Lerp(tutorialManager.activeTextColor, tutorialManager.disactiveTextColor, (Time.time - startTime1) / startTime1Duration );
		deliverLine1.renderer.material.color = newColor;
		deliverLine2.renderer.material.color = newColor;
		deliverLine3.renderer.material.color = newColor;
		deliverLine4.renderer.material.color = newColor;
		deliverLine5.renderer.material.color = newColor;
		if( (Time.time - startTime1) / startTime1Duration > 1.00f )
		{
			Actions -= MakeDeliverInvisibleUpdateLoop;
		}
	}
}
