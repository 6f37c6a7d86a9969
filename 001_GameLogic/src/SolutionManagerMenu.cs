/*
 * Shows an in-game menu for buying, restoring, earning and spending level solutions, and slides
 * its root between an on-screen and an off-screen position through the Activate property. Start
 * lays out and scales the buttons once from the shared Settings. Finger-down and finger-up
 * handlers then tint whichever button a raycast hits, while a separate tap handler runs that
 * button's action. Purchase, restore and reward requests go to SolutionManager.DefaultManager; the
 * GetSolution coroutine waits for each one and then refreshes the labels through UpdateForm.
 * Spending a solution builds a pack|level code from Settings and hands it to SolutionManager and
 * the hint menu.
 */
using UnityEngine;
using System.Collections;

public class SolutionManagerMenu : MonoBehaviour {
	public TapGestureRecognizer tapRecognizer;
	public GameObject background;
	public RageSpline pack_4_Button;
	public RageSpline pack_12_Button;
	public RageSpline pack_Unlimited_Button;
	public RageSpline restore_Button;
	public RageSpline rateMe_Button;
	public RageSpline useSolution_Button;
	public RageSpline close_Button;
	/// <summary>
	/// The button currently drawn in its pressed colours; the finger-down handler sets it, and the
	/// next finger-up restores its colours and clears it.
	/// </summary>
	RageSpline activeSpline;
	
	public TextMesh pack_4_Text;
	public TextMesh pack_12_Text;
	public TextMesh pack_Unlimited_Text;
	public TextMesh restore_Text;
	public TextMesh rateMe_Text;
	public TextMesh useSolution_Text;
	public TextMesh youHave_Text;
	
	public GameObject pack_4_Collider;
	public GameObject pack_12_Collider;
	public GameObject pack_Unlimited_Collider;
	public GameObject restore_Collider;
	public GameObject rateMe_Collider;
	public GameObject useSolution_Collider;
	public GameObject close_Collider;
	
	public HintMenuScript hintMenu;
	
	Settings settings;
	Camera gameCamera;
	
	
	/// <summary>
	/// Backing field for Activate; InitPositions reads it directly to choose where to place the
	/// menu.
	/// </summary>
	bool _active_ = false;
	Vector3 activePosition;
	Vector3 disactivePosition;
	/// <summary>
	/// Opening is refused while SolutionManager reports a solution available for the current level
	/// code; the hint menu is told to activate the solution instead, and the menu stays where it
	/// is. Closing always goes through. Otherwise the state is stored, the back-button owner in
	/// Settings is updated, and the menu is moved and its labels refreshed. Start must have run
	/// first, because these steps use settings.
	/// </summary>
	public bool Activate {
		get { return _active_; }
		set {
			if (value && CheckIfSolutionIsAlreadyUsed()) {
				hintMenu.ActivateSolution();
				return;
			}
				
			_active_ = value;
			ChangeAndroidBackButtonState(value);
		
			InitPositions();
			UpdateForm();
		}
	}

	// Use this for initialization
	void Start () {
		this.settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		this.gameCamera = GameObject.FindWithTag("ObjectCamera").camera;
		
		activePosition = new Vector3(Screen.width/2.0f, Screen.height/2.0f, -14.5f);
		// The hidden spot keeps the menu centred horizontally but two screen heights down, out of
		// view; on a 640-pixel-high screen its y is -1280.
		disactivePosition = new Vector3(Screen.width/2.0f, -2.0f*Screen.height, -14.5f);
				
		InitScales();
		InitPositions();
		InitText();
		InitAntiAliasing();
			
		// For Russian and English, the rate label is nudged 15 units right in local space; other
		// languages keep its scene position.
		if (EncryptedPlayerPrefs.GetString("language") == "Russian" || EncryptedPlayerPrefs.GetString("language") == "English") {
			Vector3 rat = this.rateMe_Text.transform.localPosition;
			rat.x += 15.0f;
			this.rateMe_Text.transform.localPosition = rat;
		}

	}
	
	void Update()
    {
        // Unity reports the Android back key as Escape, so the back key closes the menu while it
        // is open.
        if( Input.GetKeyUp( KeyCode.Escape ) && Activate )
        {
			this.Activate = false;    
        }
    }
	/// <summary>
	/// Records in the shared Settings that this menu owns the back button while it is open, and
	/// sets the owner back to NONE when it closes.
	/// </summary>
	void ChangeAndroidBackButtonState(bool _value) {
		if (_value) {
			this.settings.backButtonState = Settings.AndroidBackButtonState.SOLUTION_ACTIVE;
		}	
		else {
			this.settings.backButtonState = Settings.AndroidBackButtonState.NONE;
		}	
	}
	
	/// <summary>
	/// The antialiasing width is half of settings.scale, so a scale of 2 gives a width of 1.0,
	/// matching the scale InitScales applies. Each mesh is then rebuilt so the new width is drawn.
	/// </summary>
	void InitAntiAliasing() {
				
		pack_4_Button.SetAntialiasingWidth(0.5f*settings.scale);
		pack_12_Button.SetAntialiasingWidth(0.5f*settings.scale);
		pack_Unlimited_Button.SetAntialiasingWidth(0.5f*settings.scale);
		restore_Button.SetAntialiasingWidth(0.5f*settings.scale);
		rateMe_Button.SetAntialiasingWidth(0.5f*settings.scale);
		useSolution_Button.SetAntialiasingWidth(0.5f*settings.scale);
		close_Button.SetAntialiasingWidth(0.5f*settings.scale);
		
		pack_4_Button.RefreshMesh(false, false, false);
		pack_12_Button.RefreshMesh(false, false, false);
		pack_Unlimited_Button.RefreshMesh(false, false, false);
		restore_Button.RefreshMesh(false, false, false);
		rateMe_Button.RefreshMesh(false, false, false);
		useSolution_Button.RefreshMesh(false, false, false);
		close_Button.RefreshMesh(false, false, false);
	}
	
	/// <summary>
	/// Handlers are added here and removed in OnDisable, so a disabled menu reacts to no touches;
	/// tapRecognizer must be assigned or both calls fail.
	/// </summary>
	void OnEnable() {
		FingerGestures.OnFingerDown += OnFingerDownEvent;
		FingerGestures.OnFingerUp += OnFingerUpEvent;
		this.tapRecognizer.OnTap += OnTapEvent;
	}
	
	void OnDisable() {
		FingerGestures.OnFingerDown -= OnFingerDownEvent;
		FingerGestures.OnFingerUp -= OnFingerUpEvent;
		this.tapRecognizer.OnTap -= OnTapEvent;
	}
	
	/// <summary>
	/// Darkens the button whose collider the press ray hits and remembers it in activeSpline.
	/// Colliders are compared by reference, and the background is not checked here, so a press
	/// outside the buttons leaves activeSpline unchanged.
	/// </summary>
	void OnFingerDownEvent(int fingerIndex, Vector2 fingerPos) {
		GameObject gObj = PickObject(fingerPos);
		if (gObj != null && gObj == this.pack_4_Collider) {
			this.pack_4_Button.SetFillColor1(new Color(15.0f/255, 15.0f/255, 15.0f/255));
			this.pack_4_Button.SetFillColor2(new Color(30.0f/255, 30.0f/255, 30.0f/255));
			this.pack_4_Button.RefreshMesh();
			this.activeSpline = pack_4_Button;
		}	
		if (gObj != null && gObj == this.rateMe_Collider) {
			this.rateMe_Button.SetFillColor1(new Color(15.0f/255, 15.0f/255, 15.0f/255));
			this.rateMe_Button.SetFillColor2(new Color(30.0f/255, 30.0f/255, 30.0f/255));
			this.rateMe_Button.RefreshMesh();
			this.activeSpline = rateMe_Button;
		}
		if (gObj != null && gObj == this.pack_12_Collider) {
			this.pack_12_Button.SetFillColor1(new Color(15.0f/255, 15.0f/255, 15.0f/255));
			this.pack_12_Button.SetFillColor2(new Color(30.0f/255, 30.0f/255, 30.0f/255));
			this.pack_12_Button.RefreshMesh();
			this.activeSpline = pack_12_Button;
		}
		if (gObj != null && gObj == this.pack_Unlimited_Collider) {
			this.pack_Unlimited_Button.SetFillColor1(new Color(15.0f/255, 15.0f/255, 15.0f/255));
			this.pack_Unlimited_Button.SetFillColor2(new Color(30.0f/255, 30.0f/255, 30.0f/255));
			this.pack_Unlimited_Button.RefreshMesh(false, false, false);
			this.activeSpline = pack_Unlimited_Button;
		}
		if (gObj != null && gObj == this.restore_Collider) {
			this.restore_Button.SetFillColor1(new Color(15.0f/255, 15.0f/255, 15.0f/255));
			this.restore_Button.SetFillColor2(new Color(30.0f/255, 30.0f/255, 30.0f/255));
			this.restore_Button.RefreshMesh(false, false, false);
			this.activeSpline = restore_Button;
		}
		if (gObj != null && gObj == this.useSolution_Collider) {
			this.useSolution_Button.SetFillColor1(new Color(15.0f/255, 15.0f/255, 15.0f/255));
			this.useSolution_Button.SetFillColor2(new Color(30.0f/255, 30.0f/255, 30.0f/255));
			this.useSolution_Button.RefreshMesh();
			this.activeSpline = useSolution_Button;
		}
		if (gObj != null && gObj == this.close_Collider) {
			this.close_Button.SetFillColor1(new Color(15.0f/255, 15.0f/255, 15.0f/255));
			this.close_Button.SetFillColor2(new Color(30.0f/255, 30.0f/255, 30.0f/255));
			this.close_Button.RefreshMesh();
			this.activeSpline = close_Button;
		}
	}
	
	/// <summary>
	/// Any lifted finger restores the normal fill of the pressed button, whether or not it is still
	/// over that button; the button's action comes only from the tap handler.
	/// </summary>
	void OnFingerUpEvent(int fingerIndex, Vector2 fingerPos, float timeHeldDown) {
		if (this.activeSpline != null) {
			this.activeSpline.SetFillColor1(new Color(50.0f/255, 50.0f/255, 50.0f/255));
			this.activeSpline.SetFillColor2(new Color(15.0f/255, 15.0f/255, 15.0f/255));
			this.activeSpline.RefreshMesh(false, false, false);
			this.activeSpline = null;
		}
	}
	
	/// <summary>
	/// Rebuilds the labels, then shows the rate button only until its flag is set for the current
	/// bundleVersion, so a new bundle version shows it again. The use button is hidden only at a
	/// count of zero; an unlimited count of -1 keeps it visible.
	/// </summary>
	public void UpdateForm() {
		this.InitText();
		string rate = EncryptedPlayerPrefs.GetString("rateMeButtonClicked_" + this.settings.bundleVersion);
		if (rate == "1") {
			this.rateMe_Button.gameObject.SetActiveRecursively(false);
		}
		else {
			this.rateMe_Button.gameObject.SetActiveRecursively(true);
		}
		if (SolutionManager.DefaultManager.GetCountAvaliableSolution() == 0) {
			this.useSolution_Button.gameObject.SetActiveRecursively(false);
		}
		else {
			this.useSolution_Button.gameObject.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Lays the buttons out in a column 55 units apart, times settings.scale: use at 110, rate at
	/// 55, 4-pack at 0, 12-pack at -55, unlimited at -110 and restore at -165, with the count label
	/// at 160. Scales are multiplied, not set, so this must run only once; a second call would
	/// scale every element again.
	/// </summary>
	void InitScales () {
		if (this.background != null) {
			this.background.transform.localPosition = new Vector3(0,0,0);
			// Stretches the background from the reference size in Settings to the current screen;
			// for example, a reference width of 320 on a 640-pixel screen gives an x scale of 2.
			this.background.transform.localScale = new Vector3(1.0f*Screen.width/settings.iphoneDefaultWidth, 1.0f*Screen.height/settings.iphoneDefaultHeight, 1);
		}
		if (this.pack_4_Button != null) {
			this.pack_4_Button.transform.localPosition = new Vector3(0, 0*settings.scale, -0.001f);
			this.pack_4_Button.transform.localScale *= settings.scale;
		}
		if (this.pack_12_Button != null) {
			this.pack_12_Button.transform.localPosition = new Vector3(0, -55*settings.scale, -0.001f);
			this.pack_12_Button.transform.localScale *= settings.scale;
		}
		if (this.pack_Unlimited_Button != null) {
			this.pack_Unlimited_Button.transform.localPosition = new Vector3(0, -110*settings.scale, -0.001f);
			this.pack_Unlimited_Button.transform.localScale *= settings.scale;
		}
		if (this.restore_Button != null) {
			this.restore_Button.transform.localPosition = new Vector3(0, -165*settings.scale, -0.001f);
			this.restore_Button.transform.localScale *= settings.scale;
		}
		if (this.rateMe_Button != null) {
			this.rateMe_Button.transform.localPosition = new Vector3(0, 55*settings.scale, -0.001f);
			this.rateMe_Button.transform.localScale *= settings.scale;
		}
		if (this.youHave_Text != null) {
			this.youHave_Text.transform.localPosition = new Vector3(0, 160*settings.scale, -0.001f);
			this.youHave_Text.transform.localScale *= settings.scale;
		}
		if (this.useSolution_Button != null) {
			this.useSolution_Button.transform.localPosition = new Vector3(0, 110*settings.scale, -0.001f);
			this.useSolution_Button.transform.localScale *= settings.scale;
		}
		if (this.close_Button != null) {
			// The close button sits in the top-left corner, inset 37 by 30 units times scale. On a
			// 960 by 640 screen at scale 2, x is -480 + 74 = -406 and y is 320 - 60 = 260.
			this.close_Button.transform.localPosition = new Vector3(-Screen.width/2.0f+37.0f*settings.scale, Screen.height/2.0f-30*settings.scale, -0.001f);
			this.close_Button.transform.localScale *= settings.scale;
		}
	}
	
	void InitPositions () {
		// When open, the menu follows the camera horizontally and is centred vertically on screen;
		// when closed, it moves to the hidden position set in Start.
		if (_active_) {
			transform.position = new Vector3(this.gameCamera.transform.position.x ,Screen.height/2.0f, -14.5f);
			
		}
		else {
			this.transform.position = disactivePosition;
		}
	}
	
	/// <summary>
	/// Label text is fetched from LocalizeManager on every call, so UpdateForm can show the new
	/// count after a purchase.
	/// </summary>
	void InitText() {
		pack_4_Text.text = LocalizeManager.GetWord("Get 4 solutions pack");
		pack_12_Text.text = LocalizeManager.GetWord("Get 12 solutions pack");
		pack_Unlimited_Text.text = LocalizeManager.GetWord("Get unlimited solutions");
		rateMe_Text.text = LocalizeManager.GetWord("Like me! 5 solutions");
		useSolution_Text.text = LocalizeManager.GetWord("Use solution");
		restore_Text.text = LocalizeManager.GetWord("Restore purchases");
		int avResult = SolutionManager.DefaultManager.GetCountAvaliableSolution();
		// An unlimited pack (-1) shows as the infinity sign.
		string avText = avResult == -1 ? "\u221e" : avResult.ToString();
		// The singular form is used when the count ends in 1 but is not 11: 1, 21 and 31 read
		// "solution", while 11 and 0 read "solutions". An unlimited count of -1 gives -1 % 10 = -1
		// in C#, so it takes the plural form with the infinity sign.
		if (avResult != 11 && avResult % 10 == 1) {
			youHave_Text.text = LocalizeManager.GetWord("You have") + " " + avText + " " + LocalizeManager.GetWord("solution");
		}
		else {
			youHave_Text.text = LocalizeManager.GetWord("You have") + " " + avText + " " + LocalizeManager.GetWord("solutions");
		}
		// Russian uses a third form for counts ending in 2 to 4 that lie outside 10 to 20: 2, 3
		// and 22 use it, while 12 to 14 keep the earlier choice. It also sets every label to
		// character size 4.2.
		if (EncryptedPlayerPrefs.GetString("language") == "Russian") {
			int remender = avResult%10;
			if (avResult < 10 || avResult > 20) {
				if (remender >= 2 && remender <= 4) {
					youHave_Text.text = LocalizeManager.GetWord("You have") + " " + avText + " " + LocalizeManager.GetWord("solution_to_russian_with_case");
				}
			}
			this.pack_4_Text.characterSize = 4.2f;
			this.pack_12_Text.characterSize = 4.2f;
			this.pack_Unlimited_Text.characterSize = 4.2f;
			this.rateMe_Text.characterSize = 4.2f;
			this.useSolution_Text.characterSize = 4.2f;
			this.youHave_Text.characterSize = 4.2f;
			this.restore_Text.characterSize = 4.2f;
			
		}
		// Spanish changes only the size of the unlimited-pack label.
		if (EncryptedPlayerPrefs.GetString("language") == "Spanish") {
			this.pack_Unlimited_Text.characterSize = 4.9f;
		}
	}
	
	/// <summary>
	/// Runs the action of the tapped element. The 4 and 12 packs request those counts, the
	/// unlimited pack requests -1, and restore requests -2, which GetSolution sends to
	/// RestorePurchases. Only the first matching branch runs.
	/// </summary>
	void OnTapEvent(TapGestureRecognizer recognizer) {
		GameObject gObj = PickObject(recognizer.Position);
		
		if (gObj != null && gObj == this.pack_4_Collider) {
			SoundManager.DefaultManager.ButtonClickSound();
			StartCoroutine(GetSolution(4));
		}
		else if (gObj != null && gObj == this.rateMe_Collider) {
			// The rate button's collider is switched off so the button cannot be tapped again
			// while the reward of 5 is granted. The flag saved with the bundle version then lets
			// UpdateForm hide the button. This branch plays no click sound.
			this.rateMe_Collider.collider.enabled = false;
			Debug.Log("rate me collider Tapped");
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				OpenFacebookPage();
			}
			else {
				Application.OpenURL("http://facebook.com/DorreVex");
			}
			StartCoroutine(GetSolution(5));
			EncryptedPlayerPrefs.SetString("rateMeButtonClicked_" + this.settings.bundleVersion, "1");
		}
		else if (gObj != null && gObj == this.pack_12_Collider) {
			SoundManager.DefaultManager.ButtonClickSound();
			StartCoroutine(GetSolution(12));
		}
		else if (gObj != null && gObj == this.pack_Unlimited_Collider) {
			SoundManager.DefaultManager.ButtonClickSound();
			StartCoroutine(GetSolution(-1));
		}
		else if (gObj != null && gObj == this.restore_Collider) {
			SoundManager.DefaultManager.ButtonClickSound();
			StartCoroutine(GetSolution(-2));
		}
		else if (gObj != null && (gObj == this.close_Collider || gObj == this.background)) {
			SoundManager.DefaultManager.ButtonClickSound();
			// Closing goes through Invoke by method name after 0.15 seconds, so renaming
			// SetActiveFalse would break this without a compiler error.
			this.Invoke("SetActiveFalse", 0.15f);
		}
		else if (gObj != null && gObj == this.useSolution_Collider) {
			SoundManager.DefaultManager.ButtonClickSound();
			this.Invoke("SetActiveFalse", 0.05f);
			// Using a solution closes the menu after 0.05 seconds, while the hint menu and
			// SolutionManager are told to show the solution at once.
			hintMenu.ActivateSolution();
			StartUseSolution();
		}
	}
	
	/// <summary>
	/// Called through Invoke after a purchase. It does nothing unless the count is -1, the
	/// unlimited case, and then follows the same steps as the use button.
	/// </summary>
	public void StartUseUnlimitedSolution() {
		if (SolutionManager.DefaultManager.GetCountAvaliableSolution() == -1) {
			this.Invoke("SetActiveFalse", 0.05f);
			this.hintMenu.ActivateSolution();
			StartUseSolution();
		}
	}
	
	void OpenFacebookPage(){
		float startTime = Time.timeSinceLevelLoad;
        if(Time.timeSinceLevelLoad - startTime <= 1) {
			Application.OpenURL("http://facebook.com/DorreVex");
		}
	}
	
	/// <summary>
	/// Builds the level code from Settings as pack|level: a downloaded level gives "d|" plus its
	/// level code, and a normal level gives, for example, "2|7" for pack 2, level 7. Any other play
	/// type returns before the hint menu or SolutionManager is touched.
	/// CheckIfSolutionIsAlreadyUsed builds the code the same way, and the two must stay in step.
	/// </summary>
	public void StartUseSolution() {
		string pack = string.Empty;
		string level_number = string.Empty;
		// in game logic
		if (settings.playType == Settings.LevelPlayType.DOWNLOAD) {
			pack = "d";
			level_number = settings.currentLevelData.levelCode;
		}
		// local logic
		else if (settings.playType == Settings.LevelPlayType.NORMAL) {
			pack = settings.pack_number.ToString();
			level_number = settings.level_number.ToString();
			//send analitic use solution
			AnaliticsLightBreeze.analitics.StartUseSolutionAnalitics();
		}
		else {
			return;
		}
		hintMenu.SetSolutionActive();
		SolutionManager.DefaultManager.SetSolutionForCode(pack + "|" + level_number);
	}
	
	/// <summary>
	/// Registers this menu with SolutionManager and sets PROCESSING before the request, so a
	/// COMPLETE left over from an earlier request does not end the wait at once. The loop then
	/// yields one frame at a time until the status becomes COMPLETE or ERROR.
	/// </summary>
	IEnumerator GetSolution(int count)
    {
		SolutionManager.DefaultManager.solutionManagerMenu = this;
		SolutionManager.DefaultManager.status = SolutionManager.Status.PROCESSING;
		if (count != -2) {
			SolutionManager.DefaultManager.GetSolutions(count);
		}
		else {
			SolutionManager.DefaultManager.RestorePurchases();
		}
		while (SolutionManager.DefaultManager.status != SolutionManager.Status.COMPLETE && SolutionManager.DefaultManager.status != SolutionManager.Status.ERROR) {
			yield return null;	
		}
		Debug.Log("Courtine finished");
		// After either result the labels are refreshed, and if the count is now -1,
		// StartUseUnlimitedSolution starts the solution automatically.
		this.UpdateForm();
		if (SolutionManager.DefaultManager.GetCountAvaliableSolution() == -1) {
			this.Invoke("StartUseUnlimitedSolution", 0.05f);
		}
    }
	
	/// <summary>
	/// Returns SolutionManager's answer for the current level code, or false for play types other
	/// than DOWNLOAD and NORMAL; the Activate setter uses it to skip showing the menu.
	/// </summary>
	public bool CheckIfSolutionIsAlreadyUsed() {
		string pack = string.Empty;
		string level_number = string.Empty;
		// in game logic
		if (settings.playType == Settings.LevelPlayType.DOWNLOAD) {
			pack = "d";
			level_number = settings.currentLevelData.levelCode;
		}
		// local logic
		else if (settings.playType == Settings.LevelPlayType.NORMAL) {
			pack = settings.pack_number.ToString();
			level_number = settings.level_number.ToString();
		}
		else {
			return false;
		}
		return SolutionManager.DefaultManager.IsSolutionAvaliableForCode(pack + "|" + level_number);
	}
	
	/// <summary>
	/// Target of the string-based Invoke calls; setting Activate to false slides the menu away and
	/// releases the back button.
	/// </summary>
	void SetActiveFalse() {
		this.Activate = false;
	}
	
	/// <summary>
	/// Casts a ray from the game camera through the screen point, at most 100 units long and
	/// filtered by the given layer mask. It returns the object of the first collider hit, or null
	/// when nothing is hit.
	/// </summary>
	public GameObject PickObject(Vector2 screenPos) {
		Ray ray = gameCamera.ScreenPointToRay (screenPos);
		RaycastHit hit;
 
		if (Physics.Raycast (ray, out hit, 100.0f, 8192)) {
			return hit.collider.gameObject;
		}
		return null;
	}
}
