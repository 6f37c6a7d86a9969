/*
 * Shows a two-line localized hint with two arrows, fading it in and later out by blending between
 * the manager's inactive and active text colours. InitComplete sets the text, starts the fade-in
 * coroutine and schedules the fade-out for 12 seconds later. Each fade adds an update method to
 * Actions, which works out the blend from startTime1 and removes itself once the elapsed time
 * passes startTime1Duration. Both fades share startTime1, and the fade-out resets it.
 */
using UnityEngine;
using System.Collections;
public class Tutorial_1_6 : TutorialBase {
	public GameObject deliverHelp;
	public TextMesh deliverLine1, deliverLine2;
	//----------
	public RageSpline arrow1, arrow2;
	//----------
	float startTime1, startTime1Duration = 1.0f;
	//------------------------------------------------------------------------------------------------------------------------
	//------------------------------------------------------------------------------------------------------------------------
	public override void InitComplete() {
		deliverLine1.text = LocalizeManager.GetWord("Laser beam can pass"); deliverLine2.text = LocalizeManager.GetWord("through these gaps");
		StartCoroutine(MakeDeliverVisible());
		// The fade-in waits 1 s and then blends for 1 s, so by 12 s it has normally finished and
		// removed itself, and the two loops do not write colours at the same time.
		Invoke("MakeDeliverInvisible", 12.0f);
	}
	//------------------------------------------------------------------------------------------------------------------------
	//------------------------------------------------------------------------------------------------------------------------
	IEnumerator MakeDeliverVisible() {
		
		deliverHelp.transform.localScale *= tutorialManager.settings.gridScale;
		// Height comes from grid cell (3, 7), x is replaced by the screen centre so the hint is
		// centred horizontally, and z is fixed at -14.
		Vector3 pos = tutorialManager.settings.MapToPos(new Vector2(3, 7)); pos.x = Screen.width / 2.0f; pos.z = -14.0f;
		deliverHelp.transform.position = pos;
		
		RageSpline[] splines = arrow1.GetComponentsInChildren<RageSpline>();
		// Every spline under the arrow starts at the inactive colour with antialiasing scaled to
		// the grid, and RefreshMesh rebuilds the mesh so the change shows.
		for (int i = 0; i < splines.Length; i++) { splines[i].SetAntialiasingWidth(0.5f * tutorialManager.settings.gridScale); splines[i].SetOutlineColor1(tutorialManager.disactiveTextColor); splines[i].RefreshMesh(); }

		splines = arrow2.GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < splines.Length; i++) { splines[i].SetAntialiasingWidth(0.5f * tutorialManager.settings.gridScale); splines[i].SetOutlineColor1(tutorialManager.disactiveTextColor); splines[i].RefreshMesh(); }
		
		deliverLine1.renderer.material.color = tutorialManager.disactiveTextColor;
		deliverLine2.renderer.material.color = tutorialManager.disactiveTextColor;
		
		yield return new WaitForSeconds(1.0f);
		
		// The clock starts only after the 1 s wait, so the blend begins at factor 0 rather than
		// part-way.
		startTime1 = Time.time;
        Actions += MakeDeliverVisibleUpdateLoop;
	}
	void MakeDeliverVisibleUpdateLoop() {

		// Color.Lerp clamps its factor to 0..1, so after the duration has passed the colour stays
		// at the active colour.
		Color lerpColor = Color.Lerp(tutorialManager.disactiveTextColor, tutorialManager.activeTextColor, (Time.time - startTime1) / startTime1Duration);

		RageSpline[] splines = arrow1.GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < splines.Length; i++) { splines[i].SetOutlineColor1(lerpColor); splines[i].RefreshMesh(); }
		splines = arrow2.GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < splines.Length; i++) { splines[i].SetOutlineColor1(lerpColor); splines[i].RefreshMesh(); }

		deliverLine1.renderer.material.color = lerpColor;
		deliverLine2.renderer.material.color = lerpColor;
		
		// The test is strictly greater than 1, so one last call runs with the clamped end colour
		// before the loop removes itself from Actions.
		if ((Time.time - startTime1) / (startTime1Duration) > 1.0f) { Actions -= MakeDeliverVisibleUpdateLoop; }
	}
	//------------------------------------------------------------------------------------------------------------------------
	//------------------------------------------------------------------------------------------------------------------------
	void MakeDeliverInvisible() {
		
		startTime1 = Time.time;
        Actions += MakeDeliverInvisibleUpdateLoop;
	}
	void MakeDeliverInvisibleUpdateLoop() {

		Color lerpColor = Color.Lerp(tutorialManager.activeTextColor, tutorialManager.disactiveTextColor, (Time.time - startTime1) / startTime1Duration);

		RageSpline[] splines = arrow1.GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < splines.Length; i++) { splines[i].SetOutlineColor1(lerpColor); splines[i].RefreshMesh(); }
		splines = arrow2.GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < splines.Length; i++) { splines[i].SetOutlineColor1(lerpColor); splines[i].RefreshMesh(); }

		deliverLine1.renderer.material.color = lerpColor;
		deliverLine2.renderer.material.color = lerpColor;

		if ((Time.time - startTime1) / (startTime1Duration) > 1.0f) { Actions -= MakeDeliverInvisibleUpdateLoop; }
	}
	//------------------------------------------------------------------------------------------------------------------------
}
