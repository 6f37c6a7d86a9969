/*
 * Color-mixing help panel: Start fills each swatch spline with its RGBColor, localizes the labels,
 * scales the background, grid and button to the screen, then parks the panel below the screen.
 * Setting Active moves the panel on or off screen and writes the matching state into the shared
 * Settings back-button field. Escape in Update, or a tap on the background after a 0.2 s delay,
 * closes it. A tap on the reveal collider swaps the button for line3, and each reopening swaps
 * them back. Taps are resolved by a raycast limited to layer 13.
 */
using UnityEngine;
using System.Collections.Generic;
using GameLogic;

public class ColorHelpMenu : MonoBehaviour {
	public TapGestureRecognizer tapRecognizer;

	public GameObject background;
	public GameObject linesAll;
	public GameObject line3;
	public RageSpline showOtherButton;
	public TextMesh showOtherText;
	public GameObject showOtherCollider;
	public TextMesh primaryColorsText;
	public TextMesh secondaryColorsText;
	public TextMesh tertiaryColorsText;
	
	public List<RageSpline> redSplines;
	public List<RageSpline> greenSplines;
	public List<RageSpline> blueSplines;
	public List<RageSpline> yellowSplines;
	public List<RageSpline> cyanSplines;
	public List<RageSpline> magentaSplines;
	public RageSpline orangeSpline;
	public RageSpline chartreuseSpline;
	public RageSpline aquamarineSpline;
	public RageSpline azureSpline;
	public RageSpline violetSpline;
	public RageSpline roseSpline;

	private bool _active = false;
	private Vector3 disactivePosition, activePosition;
	private Settings settings;
	private Camera gameCamera;
	
	/// <summary>
	/// The setter needs Start to have run, because it reads settings and the stored positions. It
	/// reapplies the back-button state and position even when the value is unchanged.
	/// </summary>
	public bool Active {
		get{return _active;}
		set {
			_active = value;
			ChangeAndroidBackButtonState(value);
			InitPositions();
		}
	}
	
	void Start() {
		settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		gameCamera = GameObject.FindWithTag("ObjectCamera").camera;
		// Both positions are screen-pixel points computed once here, so a later resolution change
		// does not move them; e.g. a 960x640 screen gives active (480, 320, -14.2) and closed
		// (480, -1280, -14.2), two screen heights below the bottom.
		activePosition = new Vector3 (Screen.width / 2.0f, Screen.height / 2.0f, -14.2f);
		disactivePosition = new Vector3 (Screen.width / 2.0f, -2.0f * Screen.height, -14.2f);

		InitColors();
		InitText();
		InitScales();
		
		showOtherButton.gameObject.SetActiveRecursively(true);
		line3.SetActiveRecursively(false);
		Active = false;
	}

	/// <summary>
	/// Subscribing in OnEnable and removing in OnDisable keeps taps handled only while this
	/// component is enabled and avoids a double subscription on re-enable.
	/// </summary>
	void OnEnable()
    {
        tapRecognizer.OnTap += OnTapEvent;
    }  
     
    void OnDisable() 
    {
        tapRecognizer.OnTap -= OnTapEvent;
    }
	
	void Update () {
		// Escape is acted on only while the panel is open, so a closed panel leaves the key alone.
		if (Input.GetKeyUp (KeyCode.Escape)&& Active) {
				Active = false;
		}
	}
	
	private void ChangeAndroidBackButtonState(bool _value){
		if (_value) {
			settings.backButtonState = Settings.AndroidBackButtonState.COLOR_HINT_ACTIVE;
		}else{
			settings.backButtonState = Settings.AndroidBackButtonState.NONE;
		}
	}
	
	private void InitScales(){
		if (background != null) {
			background.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
			// Each axis is the ratio of screen size to the reference size; e.g. with a 640-wide
			// reference, a 1280-wide screen gives x scale 2.
			background.transform.localScale = new Vector3 (1.0f*Screen.width / settings.iphoneDefaultWidth, 1.0f*Screen.height / settings.iphoneDefaultHeight, 1.0f);
		}
		if (linesAll != null) {
			// The existing scale is multiplied rather than replaced, so this must run once; it is
			// called only from Start. The antialiasing width grows with gridScale so edges keep
			// their softness, and each spline is rebuilt to apply it.
			linesAll.transform.localScale *= settings.gridScale;
			RageSpline[] splines = linesAll.GetComponentsInChildren<RageSpline>();
			for (int i=0; i<splines.Length; i++) {
				splines[i].SetAntialiasingWidth(0.5f * settings.gridScale);
				splines[i].RefreshMesh(false, false, false);
			}
		}
		
		if (showOtherButton != null) {
			showOtherButton.transform.localScale *= settings.scale;
				showOtherButton.SetAntialiasingWidth(0.5f*settings.scale);
				showOtherButton.RefreshMesh(false, false, false);
		}
	}
	
	private void InitPositions() {
		if (_active) {
			// Every opening restores the reveal button and hides line3, so the tertiary row starts
			// hidden each time.
			line3.SetActiveRecursively(false);
			showOtherButton.gameObject.SetActiveRecursively(true);
			transform.position = activePosition;
			linesAll.transform.position = new Vector3 (Screen.width / 2.0f, Screen.height / 2.0f, -14.5f);
			// The button sits 130 scaled units below centre; e.g. settings.scale 2 puts it 260 px
			// lower.
			showOtherButton.transform.position = new Vector3 (Screen.width / 2.0f, Screen.height / 2.0f - 130.0f * settings.scale, -14.5f);
		}
		else {
			transform.position = disactivePosition;
		}
	}
	
	private void OnTapEvent(TapGestureRecognizer recognizer)
    {
        GameObject pickedObject = PickObject(recognizer.Position);
		if (pickedObject != null && pickedObject == background) {
			SoundManager.DefaultManager.ButtonClickSound();
			// Invoke finds the method by its name string, so renaming SetActiveFalse would
			// silently stop the panel from closing.
			Invoke ("SetActiveFalse", 0.2f);
		}
		
		if (pickedObject == showOtherCollider) {
			SoundManager.DefaultManager.ButtonClickSound();
			showOtherButton.gameObject.SetActiveRecursively(false);
			line3.SetActiveRecursively(true);
		}
    }

	 
	private void SetActiveFalse() {
		Active = false;
	}
	
	private void InitText() {
		showOtherText.text = LocalizeManager.GetWord("Show tertiary colors");
		primaryColorsText.text = LocalizeManager.GetWord("Primary colors");
		secondaryColorsText.text = LocalizeManager.GetWord("Secondary colors");
		tertiaryColorsText.text = LocalizeManager.GetWord("Tertiary colors");
	}
	
	
	private void InitColors() {
		// Empty lists are simply skipped, but each single spline below must be assigned or a
		// NullReferenceException stops the rest. RefreshMesh rebuilds the mesh so the new fill
		// shows.
		for ( int i=0; i<redSplines.Count; i++) {
			redSplines[i].SetFillColor1(RGBColor.RED._color);
				redSplines[i].RefreshMesh(false, false, false);
		}
		
		for ( int i=0; i<greenSplines.Count; i++) {
			greenSplines[i].SetFillColor1(RGBColor.GREEN._color);
				greenSplines[i].RefreshMesh(false, false, false);
		}
		
		for ( int i=0; i<blueSplines.Count; i++) {
			blueSplines[i].SetFillColor1(RGBColor.BLUE._color);
				blueSplines[i].RefreshMesh(false, false, false);
		}
		
		for ( int i=0; i<yellowSplines.Count; i++) {
			yellowSplines[i].SetFillColor1(RGBColor.YELLOW._color);
				yellowSplines[i].RefreshMesh(false, false, false);
		}
		
		for ( int i=0; i<cyanSplines.Count; i++) {
			cyanSplines[i].SetFillColor1(RGBColor.CYAN._color);
				cyanSplines[i].RefreshMesh(false, false, false);
		}
		
		for ( int i=0; i<magentaSplines.Count; i++) {
			magentaSplines[i].SetFillColor1(RGBColor.MAGENTA._color);
				magentaSplines[i].RefreshMesh(false, false, false);
		}
		
		orangeSpline.SetFillColor1(RGBColor.ORANGE._color);
				orangeSpline.RefreshMesh(false, false, false);
		
		chartreuseSpline.SetFillColor1(RGBColor.CHARTREUSE._color);
				chartreuseSpline.RefreshMesh(false, false, false);
		
		aquamarineSpline.SetFillColor1(RGBColor.AQUAMARINE._color);
				aquamarineSpline.RefreshMesh(false, false, false);
		
		azureSpline.SetFillColor1(RGBColor.AZURE._color);
				azureSpline.RefreshMesh(false, false, false);
		
		violetSpline.SetFillColor1(RGBColor.VIOLET._color);
				violetSpline.RefreshMesh(false, false, false);
		
		roseSpline.SetFillColor1(RGBColor.ROSE._color);
				roseSpline.RefreshMesh(false, false, false);
	}
	
	public GameObject PickObject(Vector2 screenPos)
    {
        var ray = gameCamera.ScreenPointToRay(screenPos);
        RaycastHit hit;
        // Only colliders on layer 13 within 100 units count; the nearest such hit is returned,
        // else null.
        if (Physics.Raycast(ray,out hit,100.0f,(1 << 13))) {
            GameObject hitObject = hit.collider.gameObject;
			return hitObject;
		}
		return null;
    }
	
}
