/*
 * Shows the localized credits screen with a back button. Start finds Settings and the camera,
 * places and scales the back button, the credits text block and the hint lamp, sets the back
 * button's antialiasing and fills every credit label through LocalizeManager. Finger down over the
 * back collider darkens the button and finger up restores it. A tap on it, like the Escape key,
 * returns to the Options scene.
 */
using UnityEngine;

public class CreditsMenuInitializer : MonoBehaviour {
	public TapGestureRecognizer tapRecognizer;
	public GameObject textObject;
	public RageSpline backButton;
	public GameObject backCollider;
	
	/// <summary>
	/// Holds the pressed button between finger down and finger up; only the back button is ever
	/// stored here.
	/// </summary>
	private RageSpline activeSpline;
	
	public GameObject hintLamp;
	public TextMesh DAPText;
	public TextMesh DAPNameText;
	public TextMesh SSPText;
	public TextMesh SSPNameText;
	public TextMesh LText;
	public TextMesh LNameText;
	public TextMesh STText;
	public TextMesh STName1Text;
	public TextMesh STName2Text;
	public TextMesh STName3Text;
	
	private Settings gameSettings;
	private Camera gameCamera;
	
	/// <summary>
	/// Every label, names included, goes through LocalizeManager so each can have a localized form.
	/// The special thanks lines join two entries with a comma.
	/// </summary>
	private void InitText() {
		DAPText.text = LocalizeManager.GetWord("Design and programming");
		DAPNameText.text = LocalizeManager.GetWord("Alex Sample");
		
		SSPText.text = LocalizeManager.GetWord("Server side programming");
		SSPNameText.text = LocalizeManager.GetWord("Jordan Example");

		LText.text = LocalizeManager.GetWord("Localization");
		LNameText.text = LocalizeManager.GetWord("Casey Placeholder");

		STText.text = LocalizeManager.GetWord("Special thanks");
		STName1Text.text = LocalizeManager.GetWord("Robin Tester") + ", " + LocalizeManager.GetWord("Morgan Demo");
		STName2Text.text = LocalizeManager.GetWord("Taylor Mock") + ", " + LocalizeManager.GetWord("Jamie Dummy");
		STName3Text.text = LocalizeManager.GetWord("Riley Fictive");
	}
	
	private void Start() {
		gameSettings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		gameCamera = GameObject.FindWithTag("ObjectCamera").GetComponent<Camera>();
		
		InitPositions();
		
		// The lamp is centered horizontally, 90 scaled units below the top; with scale 2 on a 960
		// pixel tall screen it sits at y 780.
		if (hintLamp != null) {
			hintLamp.transform.position = new Vector3(Screen.width / 2.0f, Screen.height - 90.0f * gameSettings.scale, 0.0f);
			hintLamp.transform.localScale *= gameSettings.scale;
		}

		InitAntiAliasing();
		InitText();
	}
	
	/// <summary>
	/// Mirrors OnDisable, so the static FingerGestures events stop reaching this object once it is
	/// disabled.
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
		// Only the back button gets antialiasing tied to the scale, with a width of 0.5 times
		// scale.
		backButton.SetAntialiasingWidth(0.5f * gameSettings.scale);		
		backButton.RefreshMesh();
	}
	
	private void InitPositions() {
		if (backButton != null) {
			backButton.transform.position = new Vector3(37.0f * gameSettings.scale, Screen.height - 30.0f * gameSettings.scale, 0.0f);
			backButton.transform.localScale *= gameSettings.scale;
		}
		
		if (textObject != null) {
			// The text block is centered in x but anchored at y 0, and it is scaled by gridScale
			// rather than scale.
			textObject.transform.position = new Vector3(Screen.width / 2.0f, 0.0f, 0.0f);
			textObject.transform.localScale *= gameSettings.gridScale;
		}
	}
	
	private void OnFingerDown(int fingerIndex, Vector2 fingerPos) {
		var pickedObject = PickObject(fingerPos);
		
		if (pickedObject == backCollider) {
			backButton.SetFillColor1(new Color32(15, 15, 15, 255));
			backButton.SetFillColor2(new Color32(30, 30, 30, 255));
			backButton.RefreshMesh();
			activeSpline = backButton;
		}
	}
	
	private void OnFingerUpEvent(int fingerIndex, Vector2 fingerPos, float timeHeldDown) {
		// Restores the unpressed colors wherever the finger lifts.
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
			SoundManager.DefaultManager.ButtonClickSound();
			// The collider is disabled before the load, so a second tap cannot replay the click or
			// request the scene again.
			backCollider.collider.enabled = false;
			SceneManager.DefaultManager.LoadScene("Options");
		}		
	}
	
	public GameObject PickObject(Vector2 screenPos) {
		var ray = gameCamera.ScreenPointToRay(screenPos);
		RaycastHit hitInfo;
		
		// Casts out to the camera's far plane, with mask 8192 limiting which layers can be hit.
		// The first collider hit decides, and a miss returns null.
		if (Physics.Raycast(ray, out hitInfo, gameCamera.far, 8192)) {
			return hitInfo.collider.gameObject;
		}
			
		return null;
	}
}
