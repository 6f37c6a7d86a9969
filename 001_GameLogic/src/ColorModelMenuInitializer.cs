/*
 * Runs the options screen that switches between the light based and pigment based color models.
 * Start looks up the shared Settings and camera, then places and scales the widgets, sets
 * antialiasing, and fills the texts and colors through UpdateData. Finger down darkens whichever
 * button collider the ray hits and remembers that button in activeSpline, and finger up restores
 * its colors. A tap on the mode button flips RGBColor.colorModel, stores the choice and reruns
 * UpdateData so the labels and swatches follow. A tap on back and the Escape key both load the
 * Options scene.
 */
using UnityEngine;
using System.Collections.Generic;
using GameLogic;

public class ColorModelMenuInitializer : MonoBehaviour {
	public TapGestureRecognizer tapRecognizer;
	public RageSpline backButton;
	public GameObject backCollider;
	public RageSpline colorModelButton;
	public TextMesh colorModelText;
	public GameObject colorModelCollider;
	public GameObject colorsIndicator;
	public List<RageSpline> redSplines;
	public List<RageSpline> greenSplines;
	public List<RageSpline> blueSplines;
	public RageSpline yellowSpline;
	public RageSpline cyanSpline;
	public RageSpline magentaSpline;
	public TextMesh primaryColorsText;
	public TextMesh secondaryColorsText;
	public GameObject description;
	public TextMesh descriptionLine1;
	public TextMesh descriptionLine2;
	
	/// <summary>
	/// Button currently drawn pressed. It is set on finger down over a collider and cleared on
	/// finger up, so only that one button is restored.
	/// </summary>
	private RageSpline activeSpline;
	private Settings gameSettings;
	private Camera gameCamera;
	
	/// <summary>
	/// The lookups must run before InitPositions and InitAntiAliasing, which read
	/// gameSettings.scale, and before any touch handler calls PickObject.
	/// </summary>
	private void Start() {
		gameSettings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		gameCamera = GameObject.FindWithTag("ObjectCamera").GetComponent<Camera>();
		
		InitPositions();
		InitAntiAliasing();
		InitText();
		UpdateData();
	}
	
	/// <summary>
	/// Handlers are attached on enable and removed in OnDisable, so a disabled menu gets no static
	/// FingerGestures events.
	/// </summary>
	private void OnEnable() {
		tapRecognizer.OnTap += OnTap;		
		FingerGestures.OnFingerDown += OnFingerDown;
		FingerGestures.OnFingerUp += OnFingerUpEvent;
	}
	
	private void OnDisable() {
		tapRecognizer.OnTap -= OnTap;		
		FingerGestures.OnFingerDown -= OnFingerDown;
		FingerGestures.OnFingerUp -= OnFingerUpEvent;
	}

	private void Update() {
		if (Input.GetKeyUp(KeyCode.Escape)) {
			SceneManager.DefaultManager.LoadScene("Options");
		}
	}
	
	private void InitAntiAliasing() {
		RageSpline[] splines;
		
		splines = backButton.GetComponentsInChildren<RageSpline>();
		for (var i = 0; i < splines.Length; i++) {
			// Antialias width grows with the UI scale, so a scale of 2 gives a width of 1.
			splines[i].SetAntialiasingWidth(0.5f * gameSettings.scale);		
			splines[i].RefreshMesh(false, false, false);
		}
		
		splines = colorsIndicator.GetComponentsInChildren<RageSpline>();
		for (var i = 0; i < splines.Length; i++) {
			splines[i].SetAntialiasingWidth(0.5f * gameSettings.scale);		
			splines[i].RefreshMesh(false, false, false);
		}
	}
	
	private void InitPositions() {
		// The vertical unit is one 48th of the screen height. On a 960 pixel tall screen size is
		// 20, which puts the mode button at y 640, the indicator at y 100 and the description at y
		// 800.
		var size = Screen.height / 48.0f;
		
		if (backButton != null) {
			// The back button keeps a fixed offset from the top left corner, scaled by Settings;
			// with scale 2 it sits at x 74, 60 below the top. localScale is multiplied, not
			// assigned, so it builds on the object's own scale.
			backButton.transform.position = new Vector3(37.0f * gameSettings.scale, Screen.height - 30.0f * gameSettings.scale, 0.0f);
			backButton.transform.localScale *= gameSettings.scale;
		}
		
		if (colorModelButton != null) {
			colorModelButton.transform.position = new Vector3(Screen.width / 2.0f, 32.0f * size, 0.0f);
			colorModelButton.transform.localScale *= gameSettings.scale;
		}
		
		if (colorsIndicator != null) {
			colorsIndicator.transform.position = new Vector3(Screen.width / 2.0f, 5.0f * size, 0.0f);
			colorsIndicator.transform.localScale *= gameSettings.scale;
		}
		
		if (description != null) {
			description.transform.position = new Vector3(Screen.width / 2.0f, 40.0f * size, 0.0f);
			description.transform.localScale *= gameSettings.scale;
		}
	}
	
	private void InitText() {
		// Only the mode label and the second description line depend on the current model; the
		// headings and the first line are the same for both.
		if (RGBColor.colorModel == RGBColor.ColorModel.LIGHT_BASE) {
			colorModelText.text = LocalizeManager.GetWord("Light based");
			descriptionLine2.text = LocalizeManager.GetWord("as on your computer or TV screen");
		} else {
			colorModelText.text = LocalizeManager.GetWord("Pigment based");
			descriptionLine2.text = LocalizeManager.GetWord("as on painter's palette and as taught at school");
		}
		
		primaryColorsText.text = LocalizeManager.GetWord("Primary colors");
		secondaryColorsText.text = LocalizeManager.GetWord("Secondary colors");
		descriptionLine1.text = LocalizeManager.GetWord("Now colored light is mixed,");
	}
	
	/// <summary>
	/// Runs again after every model switch, so the swatches are refilled from the RGBColor values
	/// current at that time. RefreshMesh rebuilds each mesh so the new fill shows.
	/// </summary>
	private void InitColors() {
		for (var i = 0; i < redSplines.Count; i++) {
			redSplines[i].SetFillColor1(RGBColor.RED._color);
			redSplines[i].RefreshMesh(false, false, false);			
		}
		
		for (var i = 0; i < greenSplines.Count; i++) {
			greenSplines[i].SetFillColor1(RGBColor.GREEN._color);
			greenSplines[i].RefreshMesh(false, false, false);
		}
		
		for (var i = 0; i < blueSplines.Count; i++) {
			blueSplines[i].SetFillColor1(RGBColor.BLUE._color);
			blueSplines[i].RefreshMesh(false, false, false);
		}
		
		yellowSpline.SetFillColor1(RGBColor.YELLOW._color);
		yellowSpline.RefreshMesh(false, false, false);
		
		cyanSpline.SetFillColor1(RGBColor.CYAN._color);
		cyanSpline.RefreshMesh(false, false, false);
		
		magentaSpline.SetFillColor1(RGBColor.MAGENTA._color);
		magentaSpline.RefreshMesh(false, false, false);
	}
	
	/// <summary>
	/// Refresh path shared by Start and the mode toggle.
	/// </summary>
	private void UpdateData() {
		InitText();
		InitColors();
	}
	
	private void OnFingerDown(int fingerIndex, Vector2 fingerPos) {
		var pickedObject = PickObject(fingerPos);
		
		// The pressed look uses a darker fill pair than the 50/15 pair that OnFingerUpEvent
		// restores.
		if (pickedObject == backCollider) {
			backButton.SetFillColor1(new Color32(15, 15, 15, 255));
			backButton.SetFillColor2(new Color32(30, 30, 30, 255));
			backButton.RefreshMesh();
			activeSpline = backButton;
		}
		
		if (pickedObject == colorModelCollider) {
			colorModelButton.SetFillColor1(new Color32(15, 15, 15, 255));
			colorModelButton.SetFillColor2(new Color32(30, 30, 30, 255));
			colorModelButton.RefreshMesh();
			activeSpline = colorModelButton;
		}
	}
	
	private void OnFingerUpEvent(int fingerIndex, Vector2 fingerPos, float timeHeldDown) {
		// Restores the released colors wherever the finger lifts, so dragging off a button still
		// unpresses it.
		if (activeSpline != null) {
			activeSpline.SetFillColor1(new Color32(50, 50, 50, 255));
			activeSpline.SetFillColor2(new Color32(15, 15, 15, 255));
			activeSpline.RefreshMesh();
			activeSpline = null;
		}
	}
	
	private void OnTap(TapGestureRecognizer recognizer) {
		var pickedObject = PickObject(recognizer.Position);
		
		if (pickedObject == backCollider) {
			// Disabling the back collider keeps further taps from replaying the click and the
			// scene load while the scene changes.
			backCollider.collider.enabled = false;
			SoundManager.DefaultManager.ButtonClickSound();
			SceneManager.DefaultManager.LoadScene("Options");
		}
		
		if (pickedObject == colorModelCollider) {
			SoundManager.DefaultManager.ButtonClickSound();
			
			// The stored string and the static model change together, and UpdateData then redraws
			// the text and swatch colors.
			if (RGBColor.colorModel == RGBColor.ColorModel.LIGHT_BASE) {
				EncryptedPlayerPrefs.SetString("colorModel", "pigmentBased");
				RGBColor.colorModel = RGBColor.ColorModel.PIGMENT_BASE;
			} else {
				EncryptedPlayerPrefs.SetString("colorModel", "lightBased");
				RGBColor.colorModel = RGBColor.ColorModel.LIGHT_BASE;
			}
			
			UpdateData();
		}
	}
	
	public GameObject PickObject(Vector2 screenPos) {
		var ray = gameCamera.ScreenPointToRay(screenPos);
		RaycastHit hitInfo;
		
		// Casts out to the camera's far plane, with the mask argument 8192 limiting which layers
		// can be hit. The first collider hit decides, and a miss returns null.
		if (Physics.Raycast(ray, out hitInfo, gameCamera.far, 8192)) {
			return hitInfo.collider.gameObject;
		}
			
		return null;
	}
}
