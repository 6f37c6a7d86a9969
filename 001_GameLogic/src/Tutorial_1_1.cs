/*
 * Runs the first tutorial's hints. A drag-and-drop caption and a deliver-the-beam hint with an
 * arrow fade in. An animated hand repeatedly shows the drag from the mirror menu to map cell (2,3)
 * and, once a mirror sits there, a quarter turn around cell (2,4). Each animation stores a start
 * time and adds an update-loop method to the inherited Actions, and each of these loops removes
 * itself once elapsed time over its duration passes 1. The needToDragDrop flag gates the hand: it
 * is cleared on finger down and set again 0.4 s after finger up, and hand loops that find it false
 * unsubscribe.
 */
using UnityEngine;
using System.Collections;

public class Tutorial_1_1 : TutorialBase 
{
	/// <summary>
	/// Deliver logic....
	/// </summary>
	public GameObject deliverHelp;
	public TextMesh deliverLine1;
	public TextMesh deliverLine2;
	/// <summary>
	/// Text logic
	/// </summary>
	public TextMesh textTutorialLine1;
	public TextMesh textTutorialLine2;
	/// <summary>
	/// Hand logic
	/// </summary>
	public RageSpline handFinger;
	public RageSpline arrow;
	/// <summary>
	/// Fade length for the captions and the deliver hint. It is 1 s at first and becomes 0.618 s in
	/// MirrorPlaced, so every later fade that reads it runs faster.
	/// </summary>
	private float startTime1Duration = 1.00f;
	/// <summary>
	/// Fade length of the hand; the move and rotate animations use this plus 1 s, so they last 1.2
	/// s.
	/// </summary>
	private float startTime2Duration = 0.2f;
	/// <summary>
	/// Start time shared by the caption fades and the deliver fade; MakeTextVisible sets it and the
	/// deliver loop reads it.
	/// </summary>
	private float startTime1;
	private float startTime3;

	private Vector3 handPosition1;
	private Vector3 handPosition2;
	private Vector3 handPosition3;
	private Vector3 handPosition4;
	
	/// <summary>
	/// Start time of the current hand phase (fade in, move or rotate, fade out); only one phase
	/// runs at a time, so they share it.
	/// </summary>
	private float startTime2;

	/// <summary>
	/// Set once a component is found on cell (2,3); it switches the hand from the drag demo to the
	/// rotate demo.
	/// </summary>
	private bool isMirrorPlaced = false;
	private bool isLevelComleted = false;

	/// <summary>
	/// Centre and start point of the rotate demo, taken from cells (2,4) and (4,2).
	/// </summary>
	private Vector2 centerRotation;
	private Vector2 startPointRotation;
	private float radius;

	private bool needToDragDrop = true;
	
	void Start()
	{


	}
	
	public override void InitComplete()
	{


		InitTextPosition();
		InitHand();

		textTutorialLine1.text = LocalizeManager.GetWord("Drag & drop mirror");
		deliverLine1.text = LocalizeManager.GetWord("Deliver laser beam");
		deliverLine2.text = LocalizeManager.GetWord("to target");

		// The caption starts its fade at 1.00 s and the deliver hint at 1.01 s, so by the time the
		// deliver loop runs it reads a startTime1 already set by MakeTextVisible.
		StartCoroutine(MakeTextVisible(1.00f));
		StartCoroutine(MakeDeliverVisible());
		Invoke("ActiveHand", 2.00f);




		centerRotation = tutorialManager.mirrorMenu.player.settings.MapToPos( new Vector2(2, 4) );
		startPointRotation = tutorialManager.mirrorMenu.player.settings.MapToPos( new Vector2( 4, 2 ) );
		radius = Vector2.Distance(centerRotation, startPointRotation);

		FingerGestures.OnFingerDown += OnFingerDownEvent;
		FingerGestures.OnFingerUp += OnFingerUpEvent;
	}

	private void OnDisable()
	{
		FingerGestures.OnFingerDown -= OnFingerDownEvent;
		FingerGestures.OnFingerUp -= OnFingerUpEvent;
	}
	
	/// <summary>
	/// A touch stops the demo: every pending hand step, the delayed re-enable and the mirror check
	/// are cancelled. Running hand loops see the cleared flag and unsubscribe, and the hand hides
	/// at once without fading.
	/// </summary>
	private void OnFingerDownEvent( int fingerIndex, Vector2 fingerPos)
	{
		needToDragDrop = false;
		CancelInvoke( "ActiveHand" );
		CancelInvoke( "HandMove" );
		CancelInvoke( "DisactiveHand" );
		CancelInvoke( "HandRotate" );
		CancelInvoke( "MirrorPlaced" );
		CancelInvoke( "SetDragAndDropStateTrue" );
		DisactiveHandStong();
	}

	private void OnFingerUpEvent( int fingerIndex, Vector2 fingerPos, float timeHeldDown )
	{
		// The flag returns at 0.4 s, so MirrorPlaced at 0.5 s finds it true and its ActiveHand
		// call is not skipped.
		Invoke( "SetDragAndDropStateTrue", 0.4f );
		Invoke( "MirrorPlaced", 0.5f );//Ждем пока анимация создания зеркала врежется в стену
	}

	private void SetDragAndDropStateTrue()
	{
		needToDragDrop = true;
	}

	#region Text logic
	/// <summary>
	/// Centres each caption at half the screen width, takes its height from map rows 8 and 7, and
	/// scales it by the grid scale; a missing line is skipped.
	/// </summary>
	private void InitTextPosition()
	{
		if( textTutorialLine1 != null)
		{
			float yLine1 = tutorialManager.settings.MapToPos( new Vector2( 0.0f, 8) ).y;
			textTutorialLine1.transform.position = new Vector3(Screen.width/2f, yLine1 , 0);
			textTutorialLine1.transform.localScale *= tutorialManager.settings.gridScale;
		}

		if( textTutorialLine2 != null)
		{
			float yLine2 = tutorialManager.settings.MapToPos( new Vector2( 0.0f, 7) ).y;
			textTutorialLine2.transform.position = new Vector3(Screen.width/2f, yLine2 , 0);
			textTutorialLine2.transform.localScale *= tutorialManager.settings.gridScale;
		}
	}
	
	/// <summary>
	/// Reading renderer.material gives the renderer its own material copy, so the loop's later
	/// sharedMaterial writes change only this text. The renderer's enabled state copies this
	/// component's enabled flag.
	/// </summary>
	private IEnumerator MakeTextVisible( float time )
	{
		textTutorialLine1.renderer.material.color = tutorialManager.disactiveTextColor;
		textTutorialLine1.renderer.enabled = enabled;
		yield return new WaitForSeconds(time);
		startTime1 = Time.time;
		textTutorialLine1.renderer.material.color = tutorialManager.disactiveTextColor;
		textTutorialLine1.renderer.enabled = enabled;
		Actions += MakeTextVisibleUpdateLoop;
	}
	
	private void MakeTextVisibleUpdateLoop()
	{
		// Color.Lerp clamps t to 0..1: with a 1 s duration, 0.5 s in gives the midpoint colour,
		// and the loop ends on the first call after 1 s.
		textTutorialLine1.renderer.sharedMaterial.color = Color.Lerp(tutorialManager.disactiveTextColor, tutorialManager.activeTextColor, (Time.time - startTime1) / startTime1Duration );
		if( (Time.time - startTime1) / startTime1Duration > 1.00f )
		{
			Actions -= MakeTextVisibleUpdateLoop;
		}
	}

	private IEnumerator MakeText2Visible( float time )
	{
		yield return new WaitForSeconds(time);
		startTime3 = Time.time;
		textTutorialLine2.renderer.material.color = tutorialManager.disactiveTextColor;

		textTutorialLine2.text = LocalizeManager.GetWord("Rotate mirror to manipulate laser beam");
		
		textTutorialLine2.renderer.enabled = enabled;
		Actions += MakeText2VisibleUpdateLoop;
	}

	private void MakeText2VisibleUpdateLoop()
	{
		textTutorialLine2.renderer.sharedMaterial.color = Color.Lerp(tutorialManager.disactiveTextColor, tutorialManager.activeTextColor, (Time.time - startTime3) / startTime1Duration );
		if( (Time.time - startTime3) / startTime1Duration > 1.00f )
		{
			Actions -= MakeText2VisibleUpdateLoop;
		}
	}

	private IEnumerator MakeTextInvisible()
	{
		yield return null;
		
		startTime1 = Time.time;
		Actions += MakeTextInvisibleUpdateLoop;
	}
	
	private void MakeTextInvisibleUpdateLoop()
	{
		textTutorialLine1.renderer.sharedMaterial.color = Color.Lerp(tutorialManager.activeTextColor, tutorialManager.disactiveTextColor, (Time.time - startTime1) / startTime1Duration );
		if( (Time.time - startTime1) / startTime1Duration > 1.00f )
		{
			Actions -= MakeTextInvisibleUpdateLoop;
		}
	}
	#endregion

	

	#region Hand logic
	/// <summary>
	/// Gives each spline of the hand an antialiasing width of half the grid scale, then hides them
	/// all so the hand appears only through ActiveHand.
	/// </summary>
	private void InitHand()
	{
		if( handFinger != null)
		{
			handFinger.transform.localScale *= tutorialManager.settings.gridScale;

			RageSpline[] splines = handFinger.GetComponentsInChildren<RageSpline>();
			foreach( RageSpline spline in splines)
			{
				spline.SetAntialiasingWidth(0.5f * tutorialManager.settings.gridScale);
				spline.RefreshMesh();
				spline.renderer.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Runs 0.5 s after each finger up. Before placement, a component at cell (2,3) counts as the
	/// mirror: fades shorten, caption 1 fades out, caption 2 fades in and the hand restarts in
	/// rotate mode. With no component there, the drag demo restarts. After placement, a completed
	/// map sets isLevelComleted and leaves the hand hidden; otherwise the rotate demo restarts.
	/// </summary>
	private void MirrorPlaced()
	{	
		if(isMirrorPlaced)
		{
			if(tutorialManager.mirrorMenu.player.map.isCurrentMapCompleted)
			{
				isLevelComleted = true;
			}
			else
			{
				ActiveHand();
			}
		}
		else
		{
			var comp = tutorialManager.mirrorMenu.player.map[2, 3];

			if( comp != null  )
			{
				startTime1Duration = 0.618f;
				StartCoroutine(MakeTextInvisible());
				StartCoroutine(MakeText2Visible( 0.3f));
				isMirrorPlaced = true;
			}
			ActiveHand();
		}
	}

	/// <summary>
	/// One hand cycle fades in over 0.2 s, waits 1 s, moves or rotates for 1.2 s, waits 1 s, fades
	/// out over 0.2 s and calls ActiveHand again 2 s later if the flag is still set.
	/// </summary>
	private void ActiveHand()
	{
		if( !needToDragDrop )
		{	return;	}

		handPosition1 = tutorialManager.mirrorMenu.transform.position;
		// 13 - 26 places the hand at z -13, the same depth used for the deliver hint.
		handPosition1.z = 13 - 26;
		
		handPosition2 = tutorialManager.settings.MapToPos( new Vector2(2.0f, 3.0f) );
		handPosition2.z = 13 - 26 ;
		
		RageSpline[] splines = handFinger.GetComponentsInChildren<RageSpline>();
		foreach( RageSpline spline in splines)
		{
			spline.SetFillColor1(tutorialManager.disactiveFingerFillColor);
			spline.SetOutlineColor1(tutorialManager.disactiveFingerOutLineColor);
			spline.renderer.enabled = true;
			spline.RefreshMesh( false, false, false );
		}
		
		startTime2 = Time.time;

		if( isMirrorPlaced )
		{
			
			handFinger.transform.position = new Vector3( startPointRotation.x, startPointRotation.y, 13 - 26 );
		}
		else
		{
			handFinger.transform.position = handPosition1;
		}
				

		Actions += ActiveHandUpdateLoop;

	}


	private void ActiveHandUpdateLoop()
	{
		if( !needToDragDrop )
		{	
			Actions -= ActiveHandUpdateLoop;
			return;
		}

		RageSpline[] splines = handFinger.GetComponentsInChildren<RageSpline>();
		foreach( RageSpline spline in splines)
		{
			// Both colours use the same clamped fraction; for example, 0.1 s in gives t = 0.5.
			Color newColorFill = Color.Lerp(tutorialManager.disactiveFingerFillColor, tutorialManager.activeFingerFillColor, (Time.time - startTime2) / startTime2Duration );
			Color newColorOutline = Color.Lerp(tutorialManager.disactiveFingerOutLineColor, tutorialManager.activeFingerOutlineColor, (Time.time - startTime2) / startTime2Duration );
			spline.SetFillColor1(newColorFill);
			spline.SetOutlineColor1(newColorOutline);
			spline.RefreshMesh( false, false, false );
		}
		
		// After the fade-in, isMirrorPlaced picks the next step, which starts after a 1 s pause.
		if( (Time.time - startTime2) / startTime2Duration > 1.00f )
		{
			Actions -= ActiveHandUpdateLoop;
			if(isMirrorPlaced)
			{
				Invoke( "HandRotate", 1.00f  );	
			}
			else
			{
				Invoke( "HandMove", 1.00f  );
			}
			

		}
	}
	
	private void HandMove()
	{
		if( !needToDragDrop )
		{	return;	}

		startTime2 = Time.time;
		Actions += HandMoveUpdateLoop;
	}
	

	private void HandMoveUpdateLoop()
	{
		if( !needToDragDrop )
		{	
			Actions -= HandMoveUpdateLoop;
			return;	
		}

		// The drag lasts 0.2 + 1 = 1.2 s. At 0.6 s the hand is halfway from the menu to cell
		// (2,3), and the clamped Lerp holds it on the cell at the end.
		Vector3 newPosition = Vector3.Lerp(handPosition1, handPosition2, (Time.time - startTime2) / ( startTime2Duration + 1.0f ) );
		newPosition.z = 13 - 26;

		handFinger.transform.position = newPosition;
		
		if( (Time.time - startTime2) / ( startTime2Duration + 1.0f )  > 1.00f )
		{
			Actions -= HandMoveUpdateLoop;
			Invoke( "DisactiveHand", 1.00f  );
		}
	
	
	}

	private void DisactiveHandStong()
	{
		RageSpline[] splines = handFinger.GetComponentsInChildren<RageSpline>();
		foreach( RageSpline spline in splines)
		{
			spline.renderer.enabled = false;
		}
	}
	
	private void DisactiveHand()
	{
		startTime2 = Time.time;
		Actions += DisactiveHandUpdateLoop;
	}
	
	/// <summary>
	/// This loop does not check the flag while fading. It only schedules the next ActiveHand when
	/// the flag is still true, which is what ends the cycle after a touch.
	/// </summary>
	private void DisactiveHandUpdateLoop()
	{
		RageSpline[] splines = handFinger.GetComponentsInChildren<RageSpline>();
		foreach( RageSpline spline in splines)
		{
			Color newColorFill = Color.Lerp(tutorialManager.activeFingerFillColor, tutorialManager.disactiveFingerFillColor, (Time.time - startTime2) / startTime2Duration );
			Color newColorOutline = Color.Lerp(tutorialManager.activeFingerOutlineColor, tutorialManager.disactiveFingerOutLineColor, (Time.time - startTime2) / startTime2Duration );
			spline.SetFillColor1(newColorFill);
			spline.SetOutlineColor1(newColorOutline);
			spline.RefreshMesh( false, false, false );
		}
		
		if( (Time.time - startTime2) / startTime2Duration > 1.00f )
		{
			Actions -= DisactiveHandUpdateLoop;

			if( needToDragDrop )
			{
				Invoke( "ActiveHand", 2.00f  );
			}
		}
	}
	
	private void HandRotate()
	{
		if( !needToDragDrop )
		{	return;	}

		startTime2 = Time.time;
		Actions += HandRotateUpdateLoop;
	}
	
	private void HandRotateUpdateLoop()
	{
		if( !needToDragDrop )
		{	
			Actions -= HandRotateUpdateLoop;
			return;	
		}

		// The angle runs from 0 to -90 degrees over 1.2 s, for example -45 at 0.6 s. It is not
		// clamped, so the last frame may pass -90 slightly.
		float angle =   -90.0f * (Time.time - startTime2) / ( startTime2Duration + 1.0f ) ;
		
		float diffX = startPointRotation.x - centerRotation.x;
		float diffY = startPointRotation.y - centerRotation.y;
		
		// 0.01745329238 converts degrees to radians. The next lines rotate the offset (dx, dy)
		// about centerRotation, so at -90 degrees the hand reaches the centre plus (dy, -dx).
		float costheta = Mathf.Cos(0.01745329238f * angle);
		float sintheta = Mathf.Sin(0.01745329238f * angle);
		float newX = centerRotation.x + diffX * costheta - diffY * sintheta;
		float newY = centerRotation.y + diffX * sintheta + diffY * costheta;
		
		Vector3 newPosition = new Vector3( newX, newY, 13 - 26);
		handFinger.transform.position = newPosition;
		
		if( (Time.time - startTime2) / ( startTime2Duration + 1.0f )  > 1.00f )
		{
			Actions -= HandRotateUpdateLoop;
			Invoke( "DisactiveHand", 1.00f  );
		}
	}
	#endregion
	
	/// <summary>
	/// Places the deliver hint at cell (5,4) on z -13, scaled by the grid scale, and dims the arrow
	/// and both lines before the 1.01 s wait.
	/// </summary>
	private IEnumerator MakeDeliverVisible()
	{
		deliverHelp.transform.localScale *= tutorialManager.settings.gridScale;
		Vector3 newPosition = tutorialManager.settings.MapToPos( new Vector2( 5.0f, 4.0f ) );
		newPosition.z = -13.0f;
		deliverHelp.transform.position =  newPosition;
		
		RageSpline[] splines = arrow.GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < splines.Length; i++) 
		{
			splines[i].SetAntialiasingWidth(0.5f * tutorialManager.settings.gridScale);
			splines[i].SetOutlineColor1( tutorialManager.disactiveTextColor );
			splines[i].RefreshMesh( false, false, false );
		}
		deliverLine1.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine2.renderer.material.color = tutorialManager.disactiveTextColor;
		
		yield return new WaitForSeconds(1.01f);
		
		Actions += MakeDeliverVisibleUpdateLoop;
	}
	
	private void MakeDeliverVisibleUpdateLoop()
	{
		// Shares startTime1 and startTime1Duration with the caption fades, so changing either
		// while this runs changes this fade too.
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
}
