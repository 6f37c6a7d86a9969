/*
 * Runs a tutorial step that explains prisms and shows a hand repeatedly dragging from the prism
 * menu to grid cell (2,3) until a prism sits in map cell [2,3]. After that, the hint text is
 * swapped to explain locked prisms, and a lock hint is faded in. Each animation is a fade or
 * slide: a handler added to the inherited Actions delegate computes progress as elapsed time over
 * a duration and removes itself once progress passes 1. The hand stages (fade in, slide, fade out,
 * wait, repeat) are chained with Invoke. Finger events cancel or restart that chain through the
 * needToDragDrop flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class Tutorial_1_9 : TutorialBase
{
	public GameObject deliverHelp;
	public GameObject lockDeliver;
	public TextMesh deliverLine1;
	public TextMesh deliverLine2;
	public TextMesh deliverLine3;
	public TextMesh deliverLine4;
	public TextMesh deliverLine5;
	public TextMesh deliverLine6;
	public RageSpline handFinger;
	public RageSpline arrow;
	
	public TextMesh lockDeliverText;
	
	/// <summary>
	/// Fade length for the hint text. MirrorPlaced shortens it to 0.618 s before the fade-out, so
	/// the later text fades run faster.
	/// </summary>
	private float startTime1Duration = 1.0f;
	/// <summary>
	/// Fade length for the hand and the lock hint. The hand slide lasts this value plus one second,
	/// so 0.2 gives a 1.2 s slide. ChangeText raises it to 0.618.
	/// </summary>
	private float startTime2Duration = 0.2f;
	
	/// <summary>
	/// Start time for the current text fade. The fade-in and fade-out loops share it, so only one
	/// of them should run at a time.
	/// </summary>
	private float startTime1;
	
	/// <summary>
	/// Start time shared by all hand loops and the lock hint fade. Starting a new stage resets it.
	/// </summary>
	private float startTime2;
	private Vector3 handPosition1;
	private Vector3 handPosition2;
	/// <summary>
	/// Set once a component is found in map cell [2,3]. After that, ActiveHand does nothing, so the
	/// demo loop ends.
	/// </summary>
	private bool isPrismPlaced = false;
	/// <summary>
	/// Cleared while a finger is down. The hand loops check it, and while it is false they
	/// unsubscribe or skip restarting.
	/// </summary>
	private bool needToDragDrop = true;
	/// <summary>
	/// Ensures the text fade-out and swap run only once, even if MirrorPlaced runs again after
	/// later touches.
	/// </summary>
	private bool needToChangeText = true;
	public override void InitComplete ()
	{
		System.Text.Encoding utf8 = new System.Text.UTF8Encoding();
		deliverLine1.text 	= LocalizeManager.GetWord("Prism is used for mixing");
		deliverLine2.text 	= LocalizeManager.GetWord("or splitting colored beams");
		deliverLine3.text 	= utf8.GetString(utf8.GetBytes("•"))+" "+LocalizeManager.GetWord("One beam input")+" >> "+LocalizeManager.GetWord("two beams output");
		deliverLine4.text 	= utf8.GetString(utf8.GetBytes("•"))+" "+LocalizeManager.GetWord("Two beams input")+" >> "+LocalizeManager.GetWord("one beam output");
		lockDeliverText.text 	= LocalizeManager.GetWord("Tap lock to see effect");
		
		InitHand();
		InitDeliver();
		InitLockDeliver();
		// The text starts dim and begins brightening after one second. The hand demo starts at two
		// seconds.
		StartCoroutine(MakeDeliverVisible(1.0f));
		
		
		deliverLine5.text = string.Empty;
		deliverLine6.text = string.Empty;
		
		Invoke("ActiveHand", 2.0f);
		
		// These handlers are removed in OnDisable, so the same handlers are not attached again if
		// the step is enabled a second time.
		FingerGestures.OnFingerDown += OnFingerDownEvent;
		FingerGestures.OnFingerUp += OnFingerUpEvent;
	}
		
	void OnDisable()
	{
		FingerGestures.OnFingerDown -= OnFingerDownEvent;
		FingerGestures.OnFingerUp -= OnFingerUpEvent;
    }
	
	/// <summary>
	/// Any touch stops the demo at once. Pending stages are cancelled, and running loops see the
	/// cleared flag and unsubscribe. The hand is hidden without a fade.
	/// </summary>
	private void OnFingerDownEvent( int fingerIndex, Vector2 fingerPos )
	{
		needToDragDrop = false;
		
		CancelInvoke("ActiveHand");
		CancelInvoke("HandMove");
		CancelInvoke("DisactiveHand");
		CancelInvoke("MirrorPlaced");
		CancelInvoke("SetDragAndDropStateTrue");
		
		DisactiveHandStong();
	}
	
	private void OnFingerUpEvent( int fingerIndex, Vector2 fingerPos, float timeHeldDown )
	{
		// The flag is restored at 0.4 s, before the check at 0.5 s. This lets ActiveHand, called
		// from MirrorPlaced, pass its needToDragDrop test. A new touch before then cancels both
		// calls.
		Invoke("SetDragAndDropStateTrue", 0.4f);
		Invoke("MirrorPlaced", 0.5f);
	}
	
	private void SetDragAndDropStateTrue()
	{
		needToDragDrop = true;
	}
	
	private void InitDeliver()
	{
		// Places the hint panel at grid (0,9), shifted left by half a cell, with z = -13.
		deliverHelp.transform.localScale *= tutorialManager.settings.gridScale;
		Vector3 pos = tutorialManager.settings.MapToPos(new Vector2(0.0f, 9.0f));
		pos.x -= tutorialManager.settings.gridCellSize/2.0f;
		pos.z = -13.0f;
		deliverHelp.transform.position = pos;
		
		if (EncryptedPlayerPrefs.GetString("language") == "German")
		{
			Vector3 localPositionLine = deliverLine3.transform.localPosition;
			localPositionLine.x -= tutorialManager.settings.gridCellSize;
			deliverLine3.transform.localPosition = localPositionLine;
			
			localPositionLine = deliverLine4.transform.localPosition;
			localPositionLine.x -= tutorialManager.settings.gridCellSize;
			deliverLine4.transform.localPosition = localPositionLine;
		}
	}
	
	private void InitLockDeliver()
	{
		Vector3 pos = tutorialManager.lockMenu.transform.position;
		pos.z = -13.0f;
		lockDeliver.transform.position = pos;
		
		lockDeliver.transform.localScale *= tutorialManager.settings.gridScale;
		
		// The lock hint text and arrow start in the inactive color. ActiveLockDeliverUpdateLoop
		// brightens them after the text swap.
		lockDeliverText.renderer.material.color = tutorialManager.disactiveTextColor;
		
		RageSpline[] mas = arrow.GetComponentsInChildren<RageSpline>();
		for (int i=0; i<mas.Length; i++)
		{
			mas[i].SetAntialiasingWidth(0.5f * tutorialManager.settings.gridScale);
			mas[i].SetOutlineColor1(tutorialManager.disactiveTextColor);
			mas[i].RefreshMesh(false, false, false);
		}
	}
	
	private void InitHand()
	{
		if (handFinger != null)
		{
			handFinger.transform.localScale *= tutorialManager.settings.gridScale;
			
			RageSpline[] mas = handFinger.GetComponentsInChildren<RageSpline>();
			for (int i=0; i<mas.Length; i++)
			{
				mas[i].SetAntialiasingWidth(0.5f * tutorialManager.settings.gridScale);
				mas[i].RefreshMesh();
				// The hand stays hidden until ActiveHand turns its renderers on.
				mas[i].renderer.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Called half a second after each finger release. If map cell [2,3] holds a component, it
	/// marks the prism as placed and starts the one-time text fade-out. Otherwise ActiveHand
	/// restarts the drag demo.
	/// </summary>
	private void MirrorPlaced()
	{
		if (!isPrismPlaced)
		{
			GameLogic.ShemeComponent tmp = tutorialManager.mirrorMenu.player.map[2, 3];
			if (tmp != null)
			{
				startTime1Duration = 0.618f;
				isPrismPlaced = true;
				if (needToChangeText)
				{
					// The fade-out uses startTime1Duration, which is now 0.618 s. When it
					// finishes, it leads to ChangeText.
					StartCoroutine(MakeDeliverInvisible(0.2f));
					needToChangeText = false;
				}
			}
			
			ActiveHand();
		}
		
		
	}
	
	private IEnumerator MakeDeliverVisible(float time)
	{
		
		deliverLine1.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine2.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine3.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine4.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine5.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine6.renderer.material.color = tutorialManager.disactiveTextColor;
		
		yield return new WaitForSeconds(time);
		
		startTime1 = Time.time;
		Actions+= MakeDeliverVisibleUpdateLoop;
	}
	
	private void MakeDeliverVisibleUpdateLoop()
	{
		// Color.Lerp clamps the factor to [0,1]. For example, with a 1 s duration, 0.5 s after the
		// start the text is halfway between the two colors.
		Color tmp = Color.Lerp(tutorialManager.disactiveTextColor, tutorialManager.activeTextColor, (Time.time - startTime1)/startTime1Duration);
		deliverLine1.renderer.material.color = tmp;
		deliverLine2.renderer.material.color = tmp;
		deliverLine3.renderer.material.color = tmp;
		deliverLine4.renderer.material.color = tmp;
		deliverLine5.renderer.material.color = tmp;
		deliverLine6.renderer.material.color = tmp;
		
		// The loop removes itself on the first call where progress exceeds 1, after the color has
		// reached the active color.
		if ((Time.time - startTime1)/startTime1Duration > 1.0f)
		{
			Actions-= MakeDeliverVisibleUpdateLoop;
		}
	}
	
	private IEnumerator MakeDeliverInvisible(float time)
	{
		yield return new WaitForSeconds(time);
		
		startTime1 = Time.time;
		Actions+= MakeDeliverInvisibleUpdateLoop;
	}
	
	private void MakeDeliverInvisibleUpdateLoop()
	{
		Color tmp = Color.Lerp(tutorialManager.activeTextColor, tutorialManager.disactiveTextColor, (Time.time - startTime1)/startTime1Duration);
		deliverLine1.renderer.material.color = tmp;
		deliverLine2.renderer.material.color = tmp;
		deliverLine3.renderer.material.color = tmp;
		deliverLine4.renderer.material.color = tmp;
		deliverLine5.renderer.material.color = tmp;
		deliverLine6.renderer.material.color = tmp;
		
		if ((Time.time - startTime1)/startTime1Duration > 1.0f)
		{
			Actions-= MakeDeliverInvisibleUpdateLoop;
			// The text is swapped only after it is fully dim, so the change is not visible
			// mid-fade.
			Invoke("ChangeText", 0.2f);
		}
	}
	
	private void ChangeText()
	{
		deliverLine1.text = LocalizeManager.GetWord("When prism is locked");
		deliverLine2.text = LocalizeManager.GetWord("it works only for splitting one input beam");
		deliverLine3.text = string.Empty;
		deliverLine4.text = string.Empty;
		deliverLine5.text = LocalizeManager.GetWord("When prism is unlocked");
		deliverLine6.text = LocalizeManager.GetWord("its work depends on count of input beams");
		// Brings the new text back in with startTime1Duration, which MirrorPlaced shortened to
		// 0.618 s.
		StartCoroutine(MakeDeliverVisible (0.2f));
		
		// The lock hint fade also starts 0.2 s later. Since it shares startTime2, it must not
		// overlap a hand stage.
		Invoke("ActiveLockDeliver", 0.2f);
		
		startTime2Duration = 0.618f;
	}
	
	private void ActiveHand()
	{
		if (!needToDragDrop)
		{
			return;
		}
		
		// Once the prism is placed, the demo is not restarted.
		if (isPrismPlaced)
		{
			return;
		}
		
		handPosition1 = tutorialManager.prismMenu.transform.position;
		handPosition1.z = -13.0f;
		// The hand travels from the prism menu to grid position (2,3), the same coordinates
		// MirrorPlaced checks in the map.
		handPosition2 = tutorialManager.settings.MapToPos(new Vector2(2.0f, 3.0f));
		handPosition2.z = -13.0f;
		
		RageSpline[] mas = handFinger.GetComponentsInChildren<RageSpline>();
		for (int i=0; i<mas.Length; i++)
		{
			mas[i].SetFillColor1(tutorialManager.disactiveFingerFillColor);
			mas[i].SetOutlineColor1(tutorialManager.disactiveFingerOutLineColor);
			mas[i].renderer.enabled = true;
			mas[i].RefreshMesh(false, false, false);
		}
		 
		startTime2 = Time.time;
		if (!isPrismPlaced)
			handFinger.transform.position = handPosition1;
		Actions+= ActiveHandUpdateLoop;
	}
	
	private void ActiveHandUpdateLoop()
	{
		if (!needToDragDrop)
		{
			Actions-= ActiveHandUpdateLoop;
			return;
		}
		
		RageSpline[] mas = handFinger.GetComponentsInChildren<RageSpline>();
		for (int i=0; i<mas.Length; i++)
		{
			Color tmpFill = Color.Lerp(tutorialManager.disactiveFingerFillColor, tutorialManager.activeFingerFillColor, (Time.time - startTime2)/startTime2Duration);
			Color tmpOutLine = Color.Lerp(tutorialManager.disactiveFingerOutLineColor, tutorialManager.activeFingerOutlineColor, (Time.time - startTime2)/startTime2Duration);
			mas[i].SetFillColor1(tmpFill);
			mas[i].SetOutlineColor1(tmpOutLine);
			mas[i].RefreshMesh(false, false, false);
		}
		
		// Once the hand is fully visible, it holds for one second and then begins sliding.
		if ((Time.time - startTime2)/startTime2Duration > 1.0f)
		{
			Actions-= ActiveHandUpdateLoop;
			Invoke("HandMove", 1.0f);
			
			
		}
		
	}
	
	private void HandMove()
	{
		if (!needToDragDrop)
		{
			return;
		}
		
		startTime2 = Time.time;
		Actions+= HandMoveUpdateLoop;
	}
	
	private void HandMoveUpdateLoop()
	{
		if (!needToDragDrop)
		{
			Actions-= HandMoveUpdateLoop;
			return;
		}
		
		// The slide takes startTime2Duration + 1 seconds, so 1.2 s by default. Vector3.Lerp
		// clamps, so the hand stops at handPosition2.
		Vector3 tmp = Vector3.Lerp(handPosition1, handPosition2, (Time.time - startTime2)/(startTime2Duration+1.0f));
		tmp.z = -13.0f;
		handFinger.transform.position = tmp;
		
		if ((Time.time - startTime2)/(startTime2Duration+1.0f) > 1.0f)
		{
			Actions-= HandMoveUpdateLoop;
			// The hand rests at the target for one second before fading out.
			Invoke("DisactiveHand", 1.0f);
		}
	}
	
	/// <summary>
	/// Hides the hand immediately by disabling its renderers, without changing its colors.
	/// </summary>
	private void DisactiveHandStong()
	{
		RageSpline[] mas = handFinger.GetComponentsInChildren<RageSpline>();
		for (int i=0; i<mas.Length; i++)
		{
			mas[i].renderer.enabled = false;
		}
	}
	
	private void DisactiveHand()
	{
		startTime2 = Time.time;
		Actions+= DisactiveHandUpdateLoop;
	}
	
	/// <summary>
	/// This loop does not check needToDragDrop, so a fade-out that has already started runs to the
	/// end. A new cycle is scheduled only if the flag is still set.
	/// </summary>
	private void DisactiveHandUpdateLoop()
	{
		RageSpline[] mas = handFinger.GetComponentsInChildren<RageSpline>();
		for (int i=0; i<mas.Length; i++)
		{
			Color tmpFill = Color.Lerp(tutorialManager.activeFingerFillColor, tutorialManager.disactiveFingerFillColor, (Time.time - startTime2)/startTime2Duration);
			Color tmpOutLine = Color.Lerp(tutorialManager.activeFingerOutlineColor, tutorialManager.disactiveFingerOutLineColor, (Time.time - startTime2)/startTime2Duration);
			mas[i].SetFillColor1(tmpFill);
			mas[i].SetOutlineColor1(tmpOutLine);
			mas[i].RefreshMesh(false, false, false);
		}
		
		if ((Time.time - startTime2)/startTime2Duration > 1.0f)
		{
			Actions-= DisactiveHandUpdateLoop;
			
			if (needToDragDrop)
			{
				// Two seconds after fading out, the demo repeats from ActiveHand.
				Invoke("ActiveHand", 2.0f);
			}
		}
	}
	
	private void ActiveLockDeliver()
	{
		startTime2 = Time.time;
		Actions += ActiveLockDeliverUpdateLoop;
	}
	
	/// <summary>
	/// Brightens the lock arrow outline and the lock text together over startTime2Duration, which
	/// is 0.618 s after ChangeText.
	/// </summary>
	private void ActiveLockDeliverUpdateLoop()
	{
		Color tmp = Color.Lerp(tutorialManager.disactiveTextColor, tutorialManager.activeTextColor, (Time.time - startTime2)/startTime2Duration);
		
		RageSpline[] mas = arrow.GetComponentsInChildren<RageSpline>();
		for (int i=0; i<mas.Length; i++)
		{
			mas[i].SetOutlineColor1(tmp);
			mas[i].RefreshMesh(false, false, false);
		}
		
		lockDeliverText.renderer.material.color = tmp;
		
		if ((Time.time - startTime2)/startTime2Duration > 1.0f)
		{
			Actions-= ActiveLockDeliverUpdateLoop;
		}
	}
	
	
}
