/*
 * Teaches placing a prism by showing localized hint text and repeating an animated hand that fades
 * in at the prism menu, slides to grid cell (4, 7) and fades out. FingerGestures touch events
 * drive the state: a finger down stops and hides the hand, and a finger up turns the loop back on
 * and then checks whether that cell now holds a component. Once it does, the text fades out, is
 * replaced by instructions for rotating the output beams, and fades back in. Each animation is an
 * update method added to Actions that removes itself when its elapsed time runs past its duration.
 */
using UnityEngine;
using System.Collections;
using System.Text;
public class Tutorial_1_8 : TutorialBase {
	public GameObject deliverHelp;
	public TextMesh deliverLine1, deliverLine2, deliverLine3, deliverLine4, deliverLine5, deliverLine6;
	//----------
	public RageSpline handFinger;
	//----------
	float startTime1, startTime2;
	//----------
	Vector3 handPosition1, handPosition2;
	//----------
	bool isPrismPlaced = false;
	/// <summary>
	/// Text fades take startTime1Duration seconds and hand fades take startTime2Duration; the slide
	/// uses startTime2Duration + 1, which is 1.2 s.
	/// </summary>
	float startTime1Duration = 1.0f, startTime2Duration = 0.2f;
	/// <summary>
	/// False while a finger is down; the hand's fade-in and slide steps check it and stop, so the
	/// demonstration does not play during a real drag.
	/// </summary>
	bool needToDragDrop = true;
	/// <summary>
	/// Keeps the text swap to a single run, even though MirrorPlaced can run after every finger up.
	/// </summary>
	bool needToChangeText = true;
	//------------------------------------------------------------------------------------------------------------------------
	//------------------------------------------------------------------------------------------------------------------------
	public override void InitComplete() {
		var enc = new UTF8Encoding();
		deliverLine1.text = LocalizeManager.GetWord("Prism is used for mixing");
		deliverLine2.text = LocalizeManager.GetWord("or splitting colored beams");
		deliverLine3.text = enc.GetString(enc.GetBytes("•")) + " " + LocalizeManager.GetWord("One beam input") + " >> " + LocalizeManager.GetWord("two beams output");
		deliverLine4.text = enc.GetString(enc.GetBytes("•")) + " " + LocalizeManager.GetWord("Two beams input") + " >> " + LocalizeManager.GetWord("one beam output");
		
		InitHand(); InitDeliver();
		// The text fades in after a 1 s delay, and the hand demonstration starts 2 s after init.
		StartCoroutine(MakeDeliverVisible(1.0f));
		
		deliverLine5.text = string.Empty; deliverLine6.text = string.Empty;

		Invoke("ActiveHand", 2.0f);

		// These static handlers are removed in OnDisable; without that they would keep calling
		// into this object after it is disabled.
		FingerGestures.OnFingerDown += OnFingerDownEvent;
		FingerGestures.OnFingerUp += OnFingerUpEvent;
	}
	
	void OnDisable() { FingerGestures.OnFingerDown -= OnFingerDownEvent; FingerGestures.OnFingerUp -= OnFingerUpEvent; }
	
	void OnFingerDownEvent(int fingerIndex, Vector2 fingerPos) {
		needToDragDrop = false;
		// Cancels each pending hand step and the pending placement check so nothing restarts the
		// hand during the drag; running fade-in and slide loops see needToDragDrop as false and
		// remove themselves.
		CancelInvoke("ActiveHand"); CancelInvoke("HandMove"); CancelInvoke("DisactiveHand"); CancelInvoke("MirrorPlaced"); CancelInvoke("SetDragAndDropStateTrue");
		// Hides the hand at once instead of fading it.
		DisactiveHandStong();
	}
	void OnFingerUpEvent(int fingerIndex, Vector2 fingerPos, float timeHeldDown) {
		// The flag comes back at 0.4 s, before the 0.5 s placement check, so the ActiveHand call
		// inside MirrorPlaced is not blocked by needToDragDrop.
		Invoke("SetDragAndDropStateTrue", 0.4f);
		Invoke("MirrorPlaced", 0.5f);
	}
//------------------------------------------------------------------------------------------------------------------------
	void SetDragAndDropStateTrue() { needToDragDrop = true; }
//------------------------------------------------------------------------------------------------------------------------
	void InitDeliver() {
		deliverHelp.transform.localScale *= tutorialManager.settings.gridScale;
		// Anchors the hint at grid cell (0, 2), moved left by half a cell, at z -13.
		Vector3 pos = tutorialManager.settings.MapToPos(new Vector2(0, 2)); pos.x -= tutorialManager.settings.gridCellSize/2.0f; pos.z = -13.0f;
		deliverHelp.transform.position = pos;
		
		// With German selected, deliverLine3 and deliverLine4 are shifted one cell width to the
		// left.
		if (EncryptedPlayerPrefs.GetString("language")=="German") {
			Vector3 tempPos = deliverLine3.transform.localPosition;
			tempPos.x -= tutorialManager.settings.gridCellSize;
			deliverLine3.transform.localPosition = tempPos;
			tempPos = deliverLine4.transform.localPosition;
			tempPos.x -= tutorialManager.settings.gridCellSize;
			deliverLine4.transform.localPosition = tempPos;
		}
	}
	
	void InitHand() {
		if (handFinger!=null) {
			handFinger.transform.localScale *= tutorialManager.settings.gridScale;
			RageSpline[] splines = handFinger.GetComponentsInChildren<RageSpline>();
			// The hand's splines get grid-scaled antialiasing and stay hidden until ActiveHand
			// turns their renderers on.
			for (int i = 0; i < splines.Length; i++) { splines[i].SetAntialiasingWidth(0.5f*tutorialManager.settings.gridScale); splines[i].RefreshMesh(); splines[i].renderer.enabled = false; }
		}
	}
//------------------------------------------------------------------------------------------------------------------------
//------------------------------------------------------------------------------------------------------------------------
	void MirrorPlaced() {
		if (!isPrismPlaced) {
			// Any non-null component at map cell (4, 7) counts as placed; its type is not checked.
			GameLogic.ShemeComponent component = tutorialManager.mirrorMenu.player.map[4, 7];
			if (component!=null) {
				// Shortens the text fades to 0.618 s; this also applies to the fade-in started by
				// ChangeText.
				startTime1Duration = 0.618f;
				isPrismPlaced = true;
				if (needToChangeText) { StartCoroutine(MakeDeliverInvisible(0.2f)); needToChangeText = false; }
			}
			// If the cell is still empty this restarts the hand demonstration; if it was just
			// filled, ActiveHand returns because isPrismPlaced is now true.
			ActiveHand();
		}
	}
//------------------------------------------------------------------------------------------------------------------------
//------------------------------------------------------------------------------------------------------------------------
	IEnumerator MakeDeliverVisible(float time) {
		deliverLine1.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine2.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine3.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine4.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine5.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine6.renderer.material.color = tutorialManager.disactiveTextColor;
		
		yield return new WaitForSeconds(time);
		
		startTime1 = Time.time;
        Actions += MakeDeliverVisibleUpdateLoop;
	}
	void MakeDeliverVisibleUpdateLoop() {
		// Color.Lerp clamps the factor, so after startTime1Duration the colour holds at active;
		// with 0.618 s, a point 0.309 s in gives a factor of 0.5.
		Color lerpColor = Color.Lerp(tutorialManager.disactiveTextColor, tutorialManager.activeTextColor, (Time.time - startTime1) / startTime1Duration);
		deliverLine1.renderer.material.color = lerpColor;
		deliverLine2.renderer.material.color = lerpColor;
		deliverLine3.renderer.material.color = lerpColor;
		deliverLine4.renderer.material.color = lerpColor;
		deliverLine5.renderer.material.color = lerpColor;
		deliverLine6.renderer.material.color = lerpColor;
		if ((Time.time - startTime1) / (startTime1Duration) > 1.0f) { Actions -= MakeDeliverVisibleUpdateLoop; }
	}
//------------------------------------------------------------------------------------------------------------------------
//------------------------------------------------------------------------------------------------------------------------
	IEnumerator MakeDeliverInvisible(float time) {
		yield return new WaitForSeconds(time);
		
		startTime1 = Time.time;
        Actions += MakeDeliverInvisibleUpdateLoop;
	}
	void MakeDeliverInvisibleUpdateLoop() {
		Color lerpColor = Color.Lerp(tutorialManager.activeTextColor, tutorialManager.disactiveTextColor, (Time.time - startTime1) / startTime1Duration);
		deliverLine1.renderer.material.color = lerpColor;
		deliverLine2.renderer.material.color = lerpColor;
		deliverLine3.renderer.material.color = lerpColor;
		deliverLine4.renderer.material.color = lerpColor;
		deliverLine5.renderer.material.color = lerpColor;
		deliverLine6.renderer.material.color = lerpColor;
		// The text is swapped 0.2 s after the fade-out ends, while all lines show the inactive
		// colour.
		if ((Time.time - startTime1) / (startTime1Duration) > 1.0f) { Actions -= MakeDeliverInvisibleUpdateLoop; Invoke("ChangeText", 0.2f); }
	}

	void ChangeText() {
		deliverLine1.text = LocalizeManager.GetWord("Rotate output beams to target");
		deliverLine2.text = string.Empty;
		deliverLine3.text = string.Empty;
		deliverLine4.text = string.Empty;
		deliverLine5.text = LocalizeManager.GetWord("Prism output beam for rotation is automatically");
		deliverLine6.text = LocalizeManager.GetWord("chosen by minimum angle between it and your finger");

		// Reuses startTime1, which the finished fade-out no longer needs, to fade the new text in
		// after 0.2 s.
		StartCoroutine(MakeDeliverVisible(0.2f));
	}
//------------------------------------------------------------------------------------------------------------------------
//------------------------------------------------------------------------------------------------------------------------
	void ActiveHand() {
		// Returns while a finger is down or once the prism is placed, and isPrismPlaced never goes
		// back to false, so placement ends the hand cycle for good.
		if (!needToDragDrop) { return; }
		if (isPrismPlaced) { return; }
		// The hand starts at the prism menu and heads for cell (4, 7), the same cell MirrorPlaced
		// checks.
		handPosition1 = tutorialManager.prismMenu.transform.position; handPosition1.z = -13.0f;
		handPosition2 = tutorialManager.settings.MapToPos(new Vector2(4, 7)); handPosition2.z = -13.0f;
		
		RageSpline[] splines = handFinger.GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < splines.Length; i++) { splines[i].SetFillColor1(tutorialManager.disactiveFingerFillColor); splines[i].SetOutlineColor1(tutorialManager.disactiveFingerOutLineColor); splines[i].renderer.enabled = true; splines[i].RefreshMesh(); }

		startTime2 = Time.time;
		
		if (isPrismPlaced) {
		} else { handFinger.transform.position = handPosition1; }
		
        Actions += ActiveHandUpdateLoop;
	}
	void ActiveHandUpdateLoop() {
		// A finger down during the fade-in ends this loop; the hand has already been hidden by
		// DisactiveHandStong.
		if (!needToDragDrop) { Actions -= ActiveHandUpdateLoop; return; }
		RageSpline[] splines = handFinger.GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < splines.Length; i++) {
			Color lerpColor1 = Color.Lerp(tutorialManager.disactiveFingerFillColor, tutorialManager.activeFingerFillColor, (Time.time - startTime2) / startTime2Duration);
			Color lerpColor2 = Color.Lerp(tutorialManager.disactiveFingerOutLineColor, tutorialManager.activeFingerOutlineColor, (Time.time - startTime2) / startTime2Duration);
			splines[i].SetFillColor1(lerpColor1);
			splines[i].SetOutlineColor1(lerpColor2);
			splines[i].RefreshMesh();
		}
		
		// Once the 0.2 s fade-in completes, the slide starts 1 s later.
		if ((Time.time - startTime2) / (startTime2Duration) > 1.0f) { Actions -= ActiveHandUpdateLoop; Invoke("HandMove", 1.0f); }
	}
	
	void HandMove() {
		if (!needToDragDrop) { return; }
		startTime2 = Time.time;
        Actions += HandMoveUpdateLoop;
	}
	void HandMoveUpdateLoop() {
		if (!needToDragDrop) { Actions -= HandMoveUpdateLoop; return; }
		// The slide lasts startTime2Duration + 1 = 1.2 s, so at 0.6 s the hand is halfway, and
		// Vector3.Lerp clamps it at the target after that.
		Vector3 lerpPos = Vector3.Lerp(handPosition1, handPosition2, (Time.time - startTime2) / (startTime2Duration + 1.0f));
		lerpPos.z = -13.0f;
		handFinger.transform.position = lerpPos;

		if ((Time.time - startTime2) / (startTime2Duration + 1.0f) > 1.0f) { Actions -= HandMoveUpdateLoop; Invoke("DisactiveHand", 1.0f); }
	}
//------------------------------------------------------------------------------------------------------------------------
//------------------------------------------------------------------------------------------------------------------------
	void DisactiveHandStong() {
		RageSpline[] splines = handFinger.GetComponentsInChildren<RageSpline>();
		// Only turns the renderers off; the colours are left as they are, and ActiveHand resets
		// them on the next cycle.
		for (int i = 0; i < splines.Length; i++) { splines[i].renderer.enabled = false; }
	}
	void DisactiveHand() {
		startTime2 = Time.time;
        Actions += DisactiveHandUpdateLoop;
	}
	void DisactiveHandUpdateLoop() {
		RageSpline[] splines = handFinger.GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < splines.Length; i++) {
			Color lerpColor1 = Color.Lerp(tutorialManager.activeFingerFillColor, tutorialManager.disactiveFingerFillColor, (Time.time - startTime2) / startTime2Duration);
			Color lerpColor2 = Color.Lerp(tutorialManager.activeFingerOutlineColor, tutorialManager.disactiveFingerOutLineColor, (Time.time - startTime2) / startTime2Duration);
			splines[i].SetFillColor1(lerpColor1);
			splines[i].SetOutlineColor1(lerpColor2);
			splines[i].RefreshMesh();
		}
		// The fade-out runs to its end without checking needToDragDrop, and it schedules the next
		// cycle 2 s later only if no drag is in progress.
		if ((Time.time - startTime2) / (startTime2Duration) > 1.0f) { Actions -= DisactiveHandUpdateLoop; if (needToDragDrop) { Invoke("ActiveHand", 2.0f); } }
	}
//------------------------------------------------------------------------------------------------------------------------
}
