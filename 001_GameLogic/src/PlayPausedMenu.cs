/*
 * Runs the in-game pause panel, a tap-driven menu that resumes play, leaves for a menu scene, or
 * renames the edited level through the on-screen keyboard. Setting pauseActivate moves the panel
 * into or out of view, pauses or restarts the music and sets the Android back-button state. Taps
 * are resolved by a raycast from the object camera; finger down darkens a button and finger up
 * restores whichever one was darkened. While the keyboard is open, Update caps its text at 20
 * characters and mirrors it into the name label. When the keyboard is done, it stores and saves
 * the name.
 */
using UnityEngine;

public class PlayPausedMenu : MonoBehaviour {
	public TapGestureRecognizer tapRecognizer;
	public GameObject background;
	public RageSpline continueButton;
	public RageSpline levelSelectButton;
	public RageSpline mainMenuButton;
	RageSpline activeSpline;
	public TextMesh continueText;
	public TextMesh levelSelectText;
	public TextMesh mainMenuText;
	public TextMesh levelIndicatorText;
	public GameObject continueCollider;
	public GameObject levelSelectCollider;
	public GameObject mainMenuCollider;
	public RageSpline inputLevelNameButton;
	public TextMesh inputLevelNameText;
	public GameObject inputLevelNameCollider;
	
	Settings settings;
	Camera gameCamera;
	public Player player;
	private TouchScreenKeyboard keyboard;
	
	private bool _active_ = false;
	private Vector3 activePosition;
	private Vector3 disactivePosition;
	
	/// <summary>
	/// The flag is set before InitPositions runs, because InitPositions reads it to decide where to
	/// place the panel.
	/// </summary>
	public bool pauseActivate {
		get { return _active_; }
		set { 
			_active_ = value; 
			ChangeAndroidBackButtonState(value);
			StopMusic(value);
			InitPositions();
		}
	}
	


	/// <summary>
	/// Last accepted keyboard text; this is the value that gets saved as the level name.
	/// </summary>
	string previousString = string.Empty;
	
	/// <summary>
	/// settings and gameCamera are looked up first because the Init steps below read them.
	/// </summary>
	void Start () {
		settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		gameCamera = GameObject.FindWithTag("ObjectCamera").camera;
		player = GameObject.FindWithTag("Player").GetComponent<Player>();
		
		activePosition = new Vector3(Screen.width/2f, Screen.height/2f, -14.5f);
		// Parks the panel two screen heights below the screen while it is hidden.
		disactivePosition = new Vector3(Screen.width/2f, -2f* Screen.height, -14.5f);
		
		InitScales();
		InitPositions();
		InitText();
		InitInputNameField();
		InitLevelIndicator();
		InitAntiAliasing();
	}
	void InitAntiAliasing(){
		continueButton.SetAntialiasingWidth(0.5f*settings.scale);
		levelSelectButton.SetAntialiasingWidth(0.5f*settings.scale);
		mainMenuButton.SetAntialiasingWidth(0.5f*settings.scale);
		inputLevelNameButton.SetAntialiasingWidth(0.5f*settings.scale);
		
		continueButton.RefreshMesh();
		levelSelectButton.RefreshMesh();
		mainMenuButton.RefreshMesh();
		inputLevelNameButton.RefreshMesh();
	}
	
	/// <summary>
	/// These subscriptions are paired with the removals in OnDisable, so a disabled menu stops
	/// receiving gestures.
	/// </summary>
	void OnEnable() {
		FingerGestures.OnFingerDown += OnFingerDownEvent;
		FingerGestures.OnFingerUp += OnFingerUpEvent;
		tapRecognizer.OnTap += OnTapEvent;
	}
	void OnDisable() {
		FingerGestures.OnFingerDown -= OnFingerDownEvent;
		FingerGestures.OnFingerUp -= OnFingerUpEvent;
		tapRecognizer.OnTap -= OnTapEvent;
	}
	void StopMusic(bool _value){
        if (_value)
            SoundManager.DefaultManager.PauseBackgroundMusic();
        else
            SoundManager.DefaultManager.StartBackgroundMisic();
	}
	void ChangeAndroidBackButtonState(bool _value){
		if (_value) settings.backButtonState = Settings.AndroidBackButtonState.PAUSE_ACTIVE;
		else settings.backButtonState = Settings.AndroidBackButtonState.NONE;
	}
	/// <summary>
	/// Darkens the pressed button's fill and remembers that button so OnFingerUpEvent can restore
	/// it. Presses outside the three buttons change nothing.
	/// </summary>
	void OnFingerDownEvent(int fingerIndex, Vector2 fingerPos) {
		GameObject pressedButton = PickObject (fingerPos);
		if (pressedButton != null && pressedButton == continueCollider) {
			continueButton.SetFillColor1(new Color(15/(float)255,15/(float)255,15/(float)255));
			continueButton.SetFillColor2(new Color(30/(float)255,30/(float)255,30/(float)255));
			
			continueButton.RefreshMesh(false, false, false);
			activeSpline = continueButton;
		}
		if (pressedButton != null && pressedButton == mainMenuCollider) {
			mainMenuButton.SetFillColor1(new Color(15/(float)255,15/(float)255,15/(float)255));
			mainMenuButton.SetFillColor2(new Color(30/(float)255,30/(float)255,30/(float)255));
			
			mainMenuButton.RefreshMesh(false, false, false);
			activeSpline = mainMenuButton;
		}
		if (pressedButton != null && pressedButton == levelSelectCollider) {
			levelSelectButton.SetFillColor1(new Color(15/(float)255,15/(float)255,15/(float)255));
			levelSelectButton.SetFillColor2(new Color(30/(float)255,30/(float)255,30/(float)255));
			
			levelSelectButton.RefreshMesh(false, false, false);
			activeSpline = levelSelectButton;
		}
	}
	
	/// <summary>
	/// Restores the normal fill on any finger lift, wherever the finger ends up.
	/// </summary>
	void OnFingerUpEvent(int fingerIndex, Vector2 fingerPos, float timeHeldDown) {
		if (activeSpline != null) {
			activeSpline.SetFillColor1(new Color(50/(float)255,50/(float)255,50/(float)255));
			activeSpline.SetFillColor2(new Color(15/(float)255,15/(float)255,15/(float)255));
			activeSpline.RefreshMesh(false, false, false);
			activeSpline = null;
		}
	}
	
	void Update () {
		if (keyboard != null) {
			if (keyboard.text != previousString) {
				// A 21st character restores the previous 20-character text, and the early return
				// skips the done check for that frame.
				if( keyboard.text.ToCharArray().Length > 20 ) {
					keyboard.text = previousString;
					return;
				}
				else {
					previousString = keyboard.text;
				}
			}
			// Finishing clears the keyboard, writes the name into the current level data and saves
			// the user levels. An empty name shows the placeholder prompt instead of blank text.
			if (keyboard.done) {
				keyboard = null;
				settings.currentLevelData.name = previousString;
				FileManager.userLevelsData.Save();
				if (previousString == string.Empty) {
					SetLevelCodeText("*"+LocalizeManager.GetWord("Enter level name")+"*");
					return;
				}
			}
			// Runs every frame the keyboard is open, and once more on the frame it finishes.
			SetLevelCodeText();
		}
	}
	void InitScales(){
		if (background != null) {
			background.transform.localPosition = new Vector3(0, 0, 0);
			// Stretches the background in each axis by the ratio of the screen size to the default
			// size in settings.
			background.transform.localScale = new Vector3((float)Screen.width / settings.iphoneDefaultWidth * 1,
				(float)Screen.height / settings.iphoneDefaultHeight * 1, 1);
		}
		if (continueButton != null) {
			continueButton.transform.localPosition = new Vector3(0, 0, -0.001f);
			continueButton.transform.localScale *= settings.scale;
		}
		if (levelSelectButton != null) {
			// Buttons stack downward in steps of 55 scaled units, with the name field 170 units
			// above.
			levelSelectButton.transform.localPosition = new Vector3(0, -55*settings.scale, -0.001f);
			levelSelectButton.transform.localScale *= settings.scale;
		}
		if (mainMenuButton != null) {
			mainMenuButton.transform.localPosition = new Vector3(0, -110*settings.scale, -0.001f);
			mainMenuButton.transform.localScale *= settings.scale;
		}
		if (inputLevelNameButton != null) {
			inputLevelNameButton.transform.localPosition = new Vector3(0, 170*settings.scale, -0.001f);
			inputLevelNameButton.transform.localScale *= settings.scale;
		}
	}
	void InitInputNameField(){
		// The name field exists only in EDIT and TESTING. Deactivating its collider also keeps
		// taps from hitting it.
		if (settings.playType == Settings.LevelPlayType.EDIT || settings.playType == Settings.LevelPlayType.TESTING) {
			inputLevelNameText.renderer.enabled = true;
			inputLevelNameCollider.active = true;
			inputLevelNameButton.renderer.enabled = true;
		
			if (settings.currentLevelData.name == string.Empty)
				inputLevelNameText.text = "*"+LocalizeManager.GetWord("Enter level name")+"*";
			else
				inputLevelNameText.text = settings.currentLevelData.name;
		}
		else {
			inputLevelNameText.renderer.enabled = false;
			inputLevelNameCollider.active = false;
			inputLevelNameButton.renderer.enabled = false;	
		}
	}
	
	void InitLevelIndicator() {
		// Outside NORMAL play the level number label is destroyed, not just hidden.
		if (settings.playType != Settings.LevelPlayType.NORMAL) {
			DestroyObject(levelIndicatorText.gameObject);
			return;
		}
		levelIndicatorText.transform.localPosition = new Vector3(0, 170*settings.scale, -0.01f);
		levelIndicatorText.transform.localScale *= settings.scale;
		
		// For pack 2, level 5 this shows the translated word, two spaces and then 2-5.
		levelIndicatorText.text = LocalizeManager.GetWord("Level")+"  "+settings.pack_number.ToString()+"-"+settings.level_number.ToString();
	}
	
	void InitPositions () {
		if (_active_) {
            // Uses the game camera's current x so the panel appears over whatever part of the
            // level is in view.
            transform.position = new Vector3(gameCamera.transform.position.x, Screen.height / 2f, -14.5f);
        }
		else {
            transform.position = disactivePosition;
        }
	}
	void InitText () {
		continueText.text = LocalizeManager.GetWord("Continue");
		// Outside NORMAL play the second button leads to the constructor menu, so its label
		// differs.
		if (settings.playType != Settings.LevelPlayType.NORMAL) {
			levelSelectText.text = LocalizeManager.GetWord("User levels");
		}
		else {
			levelSelectText.text = LocalizeManager.GetWord("Level select");
		}
		mainMenuText.text =	LocalizeManager.GetWord("Main menu");
	}
	void OnTapEvent (TapGestureRecognizer recognizer){
		GameObject pressedButton = PickObject (recognizer.Position);
		if (pressedButton != null){
			// Tapping continue or the background closes the menu. The 0.1 second Invoke refers to
			// SetActiveFalse by name, so renaming that method stops the close.
			if (pressedButton == continueCollider || pressedButton == background){
				if (keyboard != null) keyboard.active = false;
				SoundManager.DefaultManager.ButtonClickSound();
				Invoke("SetActiveFalse", 0.1f);
				return;
			}
		}
		if (pressedButton != null && pressedButton == mainMenuCollider) {
			// Disabling the collider means later raycasts miss it, so the scene load is requested
			// only once.
			mainMenuCollider.collider.enabled = false;
			SoundManager.DefaultManager.ButtonClickSound();
			// Only EDIT saves here, while LevelSelectButtonAction saves for every mode other than
			// NORMAL.
			if (settings.playType == Settings.LevelPlayType.EDIT) {
				player.SaveLevelState ();
			}
			SceneManager.DefaultManager.LoadScene("MainMenuScene");
		}
		else if (pressedButton != null && pressedButton == levelSelectCollider) {
			levelSelectCollider.collider.enabled = false;
			SoundManager.DefaultManager.ButtonClickSound();
			LevelSelectButtonAction();
		}
		if (pressedButton == inputLevelNameCollider) {
			
			if (settings.currentLevelData.name == string.Empty)
				previousString = string.Empty;
			else
				previousString = settings.currentLevelData.name;

			string keyboardComment = LocalizeManager.GetWord("Enter level name");
			// Opens the keyboard prefilled with the current name and uses the prompt text as its
			// placeholder.
			keyboard = TouchScreenKeyboard.Open(previousString, TouchScreenKeyboardType.ASCIICapable, false, false, false, false,keyboardComment);
			SetLevelCodeText();
			Debug.Log("keyboard opened");
		}
	}
	void SetActiveFalse(){
        pauseActivate = false;
	}
	public void LevelSelectButtonAction () {
		if (settings.playType != Settings.LevelPlayType.NORMAL) {
			player.SaveLevelState();
			SceneManager.DefaultManager.LoadScene("ConstructorMenu");
		}
		else {
			SceneManager.DefaultManager.LoadScene("LevelPlayMenuSecond");
		}
	}
	
	void SetLevelCodeText() {
		SetLevelCodeText(previousString);
	}
	void SetLevelCodeText(string newText) {	
		inputLevelNameText.text =newText;
	}
	public GameObject PickObject(Vector2 screenPos) {
		Ray ray = gameCamera.ScreenPointToRay(screenPos);
		RaycastHit hit;
		// Only colliders on layer 13 within 100 units of the object camera count as buttons.
		if(Physics.Raycast(ray, out hit, 100.0f, 1 << 13)) {
			return hit.collider.gameObject;
		}
		return null;
	}
}
