/*
 * Builds and runs the options screen. On start it scales and places the spline buttons for the
 * screen size, fills their labels from LocalizeManager, spawns a flag for the saved language and
 * colours the sound and music indicators. Touch input comes in through static gesture events,
 * which are subscribed only while the component is enabled. A finger-down darkens the button whose
 * collider is hit and stores it in activeSpline, and finger-up restores it. A tap on a collider
 * runs its action: toggle and save audio settings, cycle the language and reload, open another
 * scene, or ask through an Android alert whether to reset progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class OptionsMenuInitializer : MonoBehaviour {
	public TapGestureRecognizer tapRecognizer;
	public RageSpline languageButton;
	public RageSpline creditsButton;
	public RageSpline soundButton;
	public RageSpline musicButton;
	public RageSpline resetButton;
	public RageSpline colorModelButton;
	public RageSpline backButton;
	public RageSpline soundIndicator;
	public RageSpline musicIndicator;
	public TextMesh languageText;
	public TextMesh creditsText;
	public TextMesh soundText;
	public TextMesh musicText;
	public TextMesh resetText;
	public TextMesh colorModelText;
	public GameObject usaFlagPrefab;
	public GameObject germanianFlagPrefab;
	public GameObject francianFlagPrefab;
	public GameObject russianFlagPrefab;
	public GameObject spainFlagPrefab;
	/// <summary>
	/// The button currently drawn as pressed. OnFingerDown sets it, OnFingerUpEvent restores its
	/// colours and clears it, and it is null when no button is held.
	/// </summary>
	private RageSpline activeSpline;
	public GameObject hintLamp;
	public GameObject languageCollider;
	public GameObject creditsCollider;
	public GameObject soundCollider;
	public GameObject musicCollider;
	public GameObject resetCollider;
	public GameObject colorModelCollider;
	public GameObject backCollider;
	/// <summary>
	/// Holds the scale factor that every position, size and anti-aliasing width in this class is
	/// multiplied by.
	/// </summary>
	private Settings gameSettings;
	private Camera gameCamera;
	
	void Start(){
		
		// Both lookups run first because every Init method below reads gameSettings.scale, and
		// PickObject needs gameCamera.
		gameSettings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		gameCamera = GameObject.FindWithTag("ObjectCamera").GetComponent<Camera>();
	
		InitPositions();
		InitText();
		// InitFlag must come after InitPositions, because it places the flag relative to
		// languageButton's final position.
		InitFlag();
		InitIndicators();
		
		if (hintLamp != null) {
			// Centres the hint lamp horizontally, 90 scaled units below the top edge.
			hintLamp.transform.position = new Vector3(Screen.width/2f, Screen.height - 90*gameSettings.scale, 0);
			hintLamp.transform.localScale *= gameSettings.scale;
		}
		
		InitAntiAliasing();
	}
	
	void OnEnable() {
		// These handlers are attached to static events, so OnDisable detaches each one. Otherwise
		// they would still be invoked on this component after it is disabled or its scene is
		// unloaded.
		tapRecognizer.OnTap += OnTap;
        FingerGestures.OnFingerDown += OnFingerDown;
		FingerGestures.OnFingerUp += OnFingerUpEvent;
		EtceteraAndroidManager.alertButtonClickedEvent += ConfirmResetGame;
	}
	
	void OnDisable() {
		tapRecognizer.OnTap -= OnTap;
		FingerGestures.OnFingerDown -= OnFingerDown;
		FingerGestures.OnFingerUp -= OnFingerUpEvent;
		EtceteraAndroidManager.alertButtonClickedEvent -= ConfirmResetGame;
	}
	
	void Update() {
		// The Android back key is reported as Escape, so it goes to the main menu, the same as the
		// back button.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			SceneManager.DefaultManager.LoadScene("MainMenuScene");	
		}
	}
	
	void InitAntiAliasing() {
		// The edge width follows the scale: at scale 2 each of these buttons gets a width of 1.
		// The meshes are refreshed below after all widths are set.
		backButton.SetAntialiasingWidth(0.5f * gameSettings.scale);
		languageButton.SetAntialiasingWidth(0.5f * gameSettings.scale);
		soundButton.SetAntialiasingWidth(0.5f * gameSettings.scale);
		musicButton.SetAntialiasingWidth(0.5f * gameSettings.scale);
		creditsButton.SetAntialiasingWidth(0.5f * gameSettings.scale);
		
		backButton.RefreshMesh();
		languageButton.RefreshMesh();
		soundButton.RefreshMesh();
		musicButton.RefreshMesh();
		creditsButton.RefreshMesh();
	}
	
	void InitPositions () {
		// Splits the screen height into 48 steps, and the rows below sit at multiples of a step.
		// The vertical layout therefore follows screen height while horizontal offsets follow
		// scale. For example, a 960-pixel screen gives smallPixel 20, so the language row is at y
		// 440 and the credits row at y 110.
		float smallPixel = (Screen.height/ 48f);
		
		if (backButton != null){
			// Pins the back button near the top-left corner, 37 scaled units in and 30 down from
			// the top.
			backButton.transform.position = new Vector3(37*gameSettings.scale, Screen.height - 30*gameSettings.scale, 0);
			backButton.transform.localScale *= gameSettings.scale;
		}
		if (languageButton != null){
			languageButton.transform.position = new Vector3(Screen.width/2f, 22*smallPixel, 0);
			languageButton.transform.localScale *= gameSettings.scale;
		}
		if (soundButton != null){
			// Sound and music share the row at 27.5 steps, each 70 scaled units to one side of the
			// centre.
			soundButton.transform.position = new Vector3(Screen.width/2f - 70*gameSettings.scale, 27.5f*smallPixel, 0);
			soundButton.transform.localScale *= gameSettings.scale;
		}
		if (musicButton != null){
			musicButton.transform.position = new Vector3(Screen.width/2f + 70*gameSettings.scale, 27.5f*smallPixel, 0);
			musicButton.transform.localScale *= gameSettings.scale;
		}
		if (colorModelButton != null){
			colorModelButton.transform.position = new Vector3(Screen.width/2f, 16.5f*smallPixel, 0);
			colorModelButton.transform.localScale *= gameSettings.scale;
		}
		if (resetButton != null){
			resetButton.transform.position = new Vector3(Screen.width/2f, 11*smallPixel, 0);
			resetButton.transform.localScale *= gameSettings.scale;
		}
		if (creditsButton != null){
			creditsButton.transform.position = new Vector3(Screen.width/2f, 5.5f*smallPixel, 0);
			creditsButton.transform.localScale *= gameSettings.scale;
		}
	}
	
	void InitText () {
		// The labels are looked up by English key, so they show whatever language was active when
		// the scene loaded.
		languageText.text = LocalizeManager.GetWord("Language");
		soundText.text = LocalizeManager.GetWord("Sound");
		musicText.text = LocalizeManager.GetWord("Music");
		colorModelText.text = LocalizeManager.GetWord("Color model");
		resetText.text = LocalizeManager.GetWord("Reset game");
		creditsText.text = LocalizeManager.GetWord("Credits");
	}
	
	void InitFlag () {
		GameObject flag = null;
		// The saved language name picks one of five flag prefabs.
		if (EncryptedPlayerPrefs.GetString("language") == "English"){
			flag = Instantiate(usaFlagPrefab) as GameObject;
		}else if (EncryptedPlayerPrefs.GetString("language") == "Russian"){
			flag = Instantiate(russianFlagPrefab) as GameObject;
		}else if (EncryptedPlayerPrefs.GetString("language") == "German"){
			flag = Instantiate(germanianFlagPrefab) as GameObject;
		}else if (EncryptedPlayerPrefs.GetString("language") == "French"){
			flag = Instantiate(francianFlagPrefab) as GameObject;
		}else if (EncryptedPlayerPrefs.GetString("language") == "Spanish") {
			flag = Instantiate(spainFlagPrefab) as GameObject;
		}
		
		// Places the flag 110 scaled units left of the language button and one unit toward
		// negative z.
		flag.transform.position = languageButton.transform.position + new Vector3(-110*gameSettings.scale, 0, -1);
		flag.transform.localScale *= gameSettings.scale;
	}
	
	void InitIndicators () {
		// An enabled setting shows half-transparent green and a disabled one half-transparent red.
		// The edge width is the same either way.
		if (SoundManager.DefaultManager.enableMisic) {
			musicIndicator.SetFillColor1(new Color(0, 1, 0, 0.5f));
			musicIndicator.SetAntialiasingWidth(3*gameSettings.scale);
		}else {
			musicIndicator.SetFillColor1(new Color(1, 0, 0, 0.5f));
			musicIndicator.SetAntialiasingWidth(3*gameSettings.scale);
		}
		
		if (SoundManager.DefaultManager.enableSound) {
			soundIndicator.SetFillColor1(new Color(0, 1, 0, 0.5f));
			soundIndicator.SetAntialiasingWidth(3*gameSettings.scale);
		}else {
			soundIndicator.SetFillColor1(new Color(1, 0, 0, 0.5f));
			soundIndicator.SetAntialiasingWidth(3*gameSettings.scale);
		}
		
		// OnTap also calls this method after each toggle, so the indicators follow the new state.
		musicIndicator.RefreshMesh();
		soundIndicator.RefreshMesh();
	}
	
	void OnFingerDown (int fingerIndex, Vector2 fingerPos) {
		// Gives press feedback only; the action for the button runs in OnTap.
		GameObject touchedObject = PickObject(fingerPos);
	
		if (touchedObject == languageCollider) {
			languageButton.SetFillColor1(new Color(0.0588235294117647f, 0.0588235294117647f, 0.0588235294117647f));
			languageButton.SetFillColor2(new Color(0.117647058823529f, 0.117647058823529f, 0.117647058823529f));
			languageButton.RefreshMesh(false, false, false);
			// Stores the pressed button so that finger-up can restore it, even if the finger is
			// lifted somewhere else.
			activeSpline = languageButton;
		}
		
		if (touchedObject == soundCollider) {
			soundButton.SetFillColor1(new Color(0.0588235294117647f, 0.0588235294117647f, 0.0588235294117647f));
			soundButton.SetFillColor2(new Color(0.117647058823529f, 0.117647058823529f, 0.117647058823529f));
			soundButton.RefreshMesh(false, false, false);
			activeSpline = soundButton;
		}	
		
		if (touchedObject == musicCollider) {
			musicButton.SetFillColor1(new Color(0.0588235294117647f, 0.0588235294117647f, 0.0588235294117647f));
			musicButton.SetFillColor2(new Color(0.117647058823529f, 0.117647058823529f, 0.117647058823529f));
			musicButton.RefreshMesh(false, false, false);
			activeSpline = musicButton;
		}
		
		if (touchedObject == colorModelCollider) {
			colorModelButton.SetFillColor1(new Color(0.0588235294117647f, 0.0588235294117647f, 0.0588235294117647f));
			colorModelButton.SetFillColor2(new Color(0.117647058823529f, 0.117647058823529f, 0.117647058823529f));
			colorModelButton.RefreshMesh(false, false, false);
			activeSpline = colorModelButton;
		}
		
		if (touchedObject == resetCollider) {
			resetButton.SetFillColor1(new Color(0.0588235294117647f, 0.0588235294117647f, 0.0588235294117647f));
			resetButton.SetFillColor2(new Color(0.117647058823529f, 0.117647058823529f, 0.117647058823529f));
			resetButton.RefreshMesh(false, false, false);
			activeSpline = resetButton;
		}
		
		if (touchedObject == creditsCollider) {
			creditsButton.SetFillColor1(new Color(0.0588235294117647f, 0.0588235294117647f, 0.0588235294117647f));
			creditsButton.SetFillColor2(new Color(0.117647058823529f, 0.117647058823529f, 0.117647058823529f));
			creditsButton.RefreshMesh(false, false, false);
			activeSpline = creditsButton;
		}
		
		if (touchedObject == backCollider) {
			backButton.SetFillColor1(new Color(0.0588235294117647f, 0.0588235294117647f, 0.0588235294117647f));
			backButton.SetFillColor2(new Color(0.117647058823529f, 0.117647058823529f, 0.117647058823529f));
			backButton.RefreshMesh(false, false, false);
			activeSpline = backButton;
		}
	}
	
	void OnFingerUpEvent(int fingerIndex, Vector2 fingerPos, float timeHeldDown) {
		// Restores the idle gradient on whatever was pressed, wherever the finger lifts. The null
		// check covers touches that hit no button.
		if (activeSpline != null) {
			activeSpline.SetFillColor1(new Color(0.196078431372549f, 0.196078431372549f, 0.196078431372549f));
			activeSpline.SetFillColor2(new Color(0.0588235294117647f, 0.0588235294117647f, 0.0588235294117647f));
			activeSpline.RefreshMesh(false, false, false);
			activeSpline = null;
		}
	}
	
	void OnTap (TapGestureRecognizer recognizer) {
		// Picks again at the tap's own position, so an action runs only if that point lies on a
		// button collider.
		GameObject touchedObject= PickObject(recognizer.Position);
	
		if (touchedObject == languageCollider) {
			// The collider stays off while ChangeLanguage runs, which keeps repeated taps from
			// starting it again. The scene reload at the end of the coroutine creates a fresh
			// screen.
			languageCollider.collider.enabled = false;
			SoundManager.DefaultManager.ButtonClickSound();
			StartCoroutine(ChangeLanguage());
			Debug.Log("language");
			
		}
		if (touchedObject == soundCollider) {
			SoundManager.DefaultManager.enableSound = !SoundManager.DefaultManager.enableSound;
			InitIndicators();
			// Saves the toggled state as the string "1" or "0".
			EncryptedPlayerPrefs.SetString("sound", string.Format("{0}", SoundManager.DefaultManager.enableSound ? 1 : 0));
			SoundManager.DefaultManager.ButtonClickSound();
			Debug.Log("sound");
		}
		if (touchedObject == musicCollider) {
			SoundManager.DefaultManager.ButtonClickSound();
			SoundManager.DefaultManager.enableMisic = !SoundManager.DefaultManager.enableMisic;
			InitIndicators();
			EncryptedPlayerPrefs.SetString("music", string.Format("{0}", SoundManager.DefaultManager.enableMisic ? 1 : 0));
			Debug.Log("music");
		}
		if (touchedObject == colorModelCollider) {
			SoundManager.DefaultManager.ButtonClickSound();
			SceneManager.DefaultManager.LoadScene("ColorModelOptions");
			Debug.Log("Color model");
		}
		if (touchedObject == resetCollider) {
			SoundManager.DefaultManager.ButtonClickSound();
			// Deactivating the object takes its collider out of picking. SetActiveResetCollider
			// turns it back on after one second, so taps within that second raise no further
			// alerts.
			resetCollider.active = false;
			ResetGame();
			Invoke("SetActiveResetCollider", 1);
			Debug.Log("Reset game clicked");
		}
		if (touchedObject == creditsCollider) {
			SoundManager.DefaultManager.ButtonClickSound();
			creditsCollider.active = false;
			SceneManager.DefaultManager.LoadScene("Credits");
			Debug.Log("credits");
		}
		if (touchedObject == backCollider) {
			SoundManager.DefaultManager.ButtonClickSound();
			backCollider.collider.enabled = false;
			SceneManager.DefaultManager.LoadScene("MainMenuScene");
		}
	}
	
	IEnumerator ChangeLanguage () {
		// Waits one frame, then shows a progress dialog around the language switch. It ends by
		// reloading Options, so Start rebuilds the labels and flag in the new language.
		yield return null;
		EtceteraAndroid.showProgressDialog(string.Empty, LocalizeManager.GetWord("Loading"));
		yield return new WaitForSeconds(0.1f);
		LocalizeManager.SetNextLanguage();	
		yield return new WaitForSeconds(0.1f);
		EtceteraAndroid.hideProgressDialog();
		SceneManager.DefaultManager.LoadScene("Options");
	}
	
	void ResetGame () {
		// Only shows the question. The pressed button's text arrives later through
		// alertButtonClickedEvent, which ConfirmResetGame handles.
		EtceteraAndroid.showAlert(LocalizeManager.GetWord("Confirm"), LocalizeManager.GetWord("Do you really want to reset game progress?"), LocalizeManager.GetWord("YES"), LocalizeManager.GetWord("NO"));
	}
	
	void ConfirmResetGame (string text) {
		// Compares the pressed button's text with the localized YES, so only that button resets
		// progress and any other answer does nothing.
		if (text == LocalizeManager.GetWord("YES")) {
			EncryptedPlayerPrefs.ResetGame();
			EtceteraAndroid.showAlert(string.Empty, LocalizeManager.GetWord("Game progress was reseted successfully"), LocalizeManager.GetWord("OK"));
		}
	}
	
	void SetActiveResetCollider() {
		resetCollider.active = true;
	}
	
	public GameObject PickObject (Vector2 screenPos) {
		// Casts a ray through the screen point as far as the camera's far distance, hitting only
		// colliders on layer 13. It returns the first object hit, or null when nothing is hit.
		Ray p_PickRay = gameCamera.ScreenPointToRay(screenPos);
		RaycastHit p_PickRayHit;
		if (Physics.Raycast(p_PickRay, out p_PickRayHit, gameCamera.far, (1 << 13)))
		{
		  return p_PickRayHit.collider.gameObject;
		}
	  return null;
	} 
}
