/*
 * Shows a form for typing a five-character level code and starting that level. Start parks the
 * form two screen heights below the origin and scales and places its buttons by settings.scale.
 * Finger down and up darken and restore the pressed button. Taps are matched by raycast hit to
 * open the keyboard, download, go back or open the preview link. Update copies the keyboard text
 * into previousString in upper case, capped at five characters, and shows it padded with '*'.
 * DownloadLevel reuses a local downloaded level with the same code, or waits on ShareManager until
 * it finishes, then stores the level in settings and loads "LevelPlay".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DownloadForm : MonoBehaviour {
    public TapGestureRecognizer tapRecognizer;
    
    public RageSpline downloadButton;
    public RageSpline backButton;
    public RageSpline inputCodeButton;

    public GameObject downloadCollider;
    public GameObject backCollider;
    public GameObject inputCodeCollider;

    public TextMesh downloadText;
    public TextMesh levelCodeText;
    public TextMesh enterLevelCodeText;
    public TextMesh previewLine1;
    public TextMesh previewLine2;
    
    public GameObject previewTextObject;

    /// <summary>
    /// Holds the upper-case code typed so far, zero to five characters; it feeds both the padded
    /// display and the code sent to DownloadLevel.
    /// </summary>
    string previousString = string.Empty;
    

    Settings settings;

    Camera gameCamera = null;

    RageSpline activeSpline;
    TouchScreenKeyboard keyboard;

    /// <summary>
    /// Escape returns the camera only while this is true; CameraBack clears it.
    /// </summary>
    public bool active = false;

	void Start () { 
        settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
        gameCamera = GameObject.FindWithTag("ObjectCamera").camera;

        // The form starts two screen heights below the origin, while CameraBack puts the camera
        // back at half the screen height.
        transform.position = new Vector3(0, -Screen.height * 2, 0);
        InitScale();
        InitChildPositions();        
        InitText();
        InitPreviewText();             
        InitAntiAliasing();

        // Five asterisks show an empty code.
        SetLevelCodeText("*****");
        Debug.Log("init child complete");
    }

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
    
    void Update() {
        if (Input.GetKeyUp(KeyCode.Escape) && active) {
            Invoke("CameraBack", 0.1f);
        }
        if (keyboard != null) {
            // A finished or dismissed keyboard is dropped so polling stops; the last accepted text
            // stays in previousString.
            if (keyboard.done || !keyboard.active) {
                keyboard = null;
            }
            else {
                // The accepted text is written back in upper case, so typing "ab" gives "AB" on
                // both sides and later frames compare equal without reprocessing.
                if (keyboard.text.ToUpper() != previousString) {
                    char[] charArray = keyboard.text.ToCharArray();
                    // A sixth character restores the last accepted text, e.g. "ABCDEF" goes back
                    // to "ABCDE".
                    if (charArray.Length > 5) {
                        keyboard.text = previousString;                        
                    }
                    else {
                        previousString = keyboard.text.ToUpper();
                        keyboard.text = previousString;
                       
                        SetLevelCodeText();
                    }                   
                }
            }
        }
    }

    void InitAntiAliasing() {
        // The edge width grows with settings.scale like the button transforms, and RefreshMesh
        // rebuilds each mesh so the new width shows.
        backButton.SetAntialiasingWidth(0.5f * settings.scale);
        downloadButton.SetAntialiasingWidth(0.5f * settings.scale);
        inputCodeButton.SetAntialiasingWidth(0.5f * settings.scale);

        backButton.RefreshMesh();
        downloadButton.RefreshMesh();
        inputCodeButton.RefreshMesh();
    }

    void InitScale() {
        if (backButton != null) {
            // localScale is multiplied rather than set, so each call compounds; Start calls this
            // once.
            backButton.transform.localScale *= settings.scale;
        }
        if (inputCodeButton != null) {
            inputCodeButton.transform.localScale *= settings.scale;
        }
        if (downloadButton != null) {
            downloadButton.transform.localScale *= settings.scale;
        }

        if (enterLevelCodeText != null) {
            enterLevelCodeText.transform.localScale *= settings.scale;
        }
    }

    void InitChildPositions() {
        if (backButton != null) {
            // Rows are placed down from the top edge by offsets scaled with settings.scale; e.g.
            // on an 800-high screen with scale 2 the input button sits at y = 800 − 250 = 550 and
            // the download button at 800 − 360 = 440.
            backButton.transform.localPosition = new Vector3(37 * settings.scale, Screen.height - 30 * settings.scale, 0);
        }

        if (enterLevelCodeText != null) {
            enterLevelCodeText.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height - 80 * settings.scale, 0);            
        }

        if (inputCodeButton != null) {
            inputCodeButton.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height - 125 * settings.scale, 0);            
        }
                
        if (downloadButton != null) {
            downloadButton.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height - 180 * settings.scale, 0);            
        }
    }

    void InitText() {
        downloadText.text = LocalizeManager.GetWord("Download");
        enterLevelCodeText.text = LocalizeManager.GetWord("Enter level code");
    }

    void InitPreviewText() {
        previewTextObject.transform.localPosition = new Vector3(Screen.width / 2f, Screen.width / 2f, 0);
        previewTextObject.transform.localScale *= settings.scale;

        previewLine1.text = LocalizeManager.GetWord("Get more codes at");
        previewLine2.text = "facebook.com/DorreVex";
    }

    /// <summary>
    /// Only the download and back buttons get a pressed look; the input-code button does not.
    /// </summary>
    void OnFingerDownEvent(int fingerIndex, Vector2 fingerPos) {
        GameObject pickedObj = PickObject(fingerPos);

        if (pickedObj == downloadCollider) {
            // The pressed fill is the darker pair 15/255 and 30/255 grey; OnFingerUpEvent restores
            // 50/255 and 15/255.
            downloadButton.SetFillColor1(new Color(15.0f / 255.0f, 15.0f / 255.0f, 15.0f / 255.0f));
            downloadButton.SetFillColor2(new Color(30.0f / 255.0f, 30.0f / 255.0f, 30.0f / 255.0f));
            downloadButton.RefreshMesh(false, false, false);
            activeSpline = downloadButton;
        }
        else if (pickedObj == backCollider) {
            backButton.SetFillColor1(new Color(15.0f / 255.0f, 15.0f / 255.0f, 15.0f / 255.0f));
            backButton.SetFillColor2(new Color(30.0f / 255.0f, 30.0f / 255.0f, 30.0f / 255.0f));
            backButton.RefreshMesh(false, false, false);
            activeSpline = backButton;
        }
    }

    void OnFingerUpEvent(int fingerIndex, Vector2 fingerPos, float timeHeldDown) {
        // Any finger lift restores the last pressed button wherever it lands; clearing
        // activeSpline makes a second lift do nothing.
        if (activeSpline != null) {
            activeSpline.SetFillColor1(new Color(50.0f / 255.0f, 50.0f / 255.0f, 50.0f / 255.0f));
            activeSpline.SetFillColor2(new Color(15.0f / 255.0f, 15.0f / 255.0f, 15.0f / 255.0f));
            activeSpline.RefreshMesh();
            activeSpline = null;
        }
    }
    void OnTapEvent(TapGestureRecognizer recognizer) {
        GameObject pickedObj = PickObject(recognizer.Position);
        if (pickedObj == downloadCollider) {
            SoundManager.DefaultManager.ButtonClickSound();

            // The keyboard is closed before the length check, so it is gone whether or not the
            // download starts.
            if (keyboard != null) {
                keyboard.active = false;
            }

            // Update caps the code at five characters, so only a code of exactly five passes; a
            // shorter one shows an alert and nothing is downloaded.
            if (previousString.Length < 5) {                
                EtceteraAndroid.showAlert(LocalizeManager.GetWord("Wrong Code Entered"), LocalizeManager.GetWord("Level code must be 5 characters long"), LocalizeManager.GetWord("OK"));
            }
            else {
                StartCoroutine(DownloadLevel());
            }
        }
        else if (pickedObj == backCollider) {
            SoundManager.DefaultManager.ButtonClickSound();            
            // Back uses the same 0.1 s delayed CameraBack as the Escape key.
            Invoke("CameraBack", 0.1f);
        }
        else if (pickedObj == inputCodeCollider) {
            InitKeyboard();
        }
        else if (pickedObj == previewTextObject) {
            // On iPhone the link opens through OpenFacebookPage; other platforms open it directly.
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                OpenFacebookPage();
            }
            else {
                Application.OpenURL("http://facebook.com/DorreVex");
            }
        }
    }

    void OpenFacebookPage() {
        float firstTick = Time.timeSinceLevelLoad;
        if (Time.timeSinceLevelLoad - firstTick <= 1) {
            Application.OpenURL("http://facebook.com/DorreVex");
        }
    }

    public void InitKeyboard() {
        // Seeds previousString from the display with the asterisks removed, so reopening continues
        // the current code: "AB***" becomes "AB".
        previousString = levelCodeText.text.Replace("*", string.Empty);
        string displayString = LocalizeManager.GetWord("Enter level code");
        // The arguments turn off autocorrection, multiline, secure entry and alert mode and set
        // the localized placeholder.
        keyboard = TouchScreenKeyboard.Open(previousString, TouchScreenKeyboardType.ASCIICapable, false, false, false, false, displayString);   
        
        SetLevelCodeText();

        Debug.Log("keyboard opened");
    }

    IEnumerator DownloadLevel() {  
       // A level already downloaded with the same code is reused without a network request.
       UserLevelData existLevel = GetDowloadedLevelExists(previousString);
       if (existLevel == null) {
            // Status and result are reset first so the loop below cannot see COMPLETE or ERROR
            // left from an earlier download.
            ShareManager.DefaultManager.status = ShareManager.DownloadStatus.NULL;
            ShareManager.DefaultManager.downloadedLevel = null;
            ShareManager.DefaultManager.DownloadLevel(previousString);

            // Waits one frame per check with no timeout, until ShareManager reports COMPLETE or
            // ERROR.
            while (ShareManager.DefaultManager.status != ShareManager.DownloadStatus.COMPLETE
                && ShareManager.DefaultManager.status != ShareManager.DownloadStatus.ERROR) {
                yield return null;
            }

            if (ShareManager.DefaultManager.status != ShareManager.DownloadStatus.ERROR) {
                settings.playType = Settings.LevelPlayType.DOWNLOAD;
                settings.currentLevelData = ShareManager.DefaultManager.downloadedLevel;

                SceneManager.DefaultManager.LoadScene("LevelPlay");
            }
            else {
                // On error the form stays open and only a log line is written.
                Debug.Log("error on download form");
            }
        }
        else {
            settings.playType = Settings.LevelPlayType.DOWNLOAD;
            settings.currentLevelData = existLevel;
            Invoke("LoadLevelPlay", 0.15f);
            SceneManager.DefaultManager.LoadScene("LevelPlay");
        }
    }

    UserLevelData GetDowloadedLevelExists(string _levelCode) {
        // A linear scan returns the first entry that is both marked downloaded and whose code
        // matches exactly, case-sensitively; otherwise it returns null.
        for (int i = 0; i < FileManager.userLevelsData.userLevels.Count; i++) {
            if (FileManager.userLevelsData.userLevels[i].downloaded && FileManager.userLevelsData.userLevels[i].levelCode == _levelCode) {
                return FileManager.userLevelsData.userLevels[i];
            }
        }

        return null;
    }

    void CameraBack() {
        active = false;
        // Only y changes, and x and z of the camera are kept.
        Vector3 newCamPos = gameCamera.transform.position;
        newCamPos.y = Screen.height / 2f;
        gameCamera.transform.position = newCamPos;
        if (keyboard != null) {
            keyboard.active = false;            
        }
        // Only the display is reset to asterisks; previousString keeps its value until
        // InitKeyboard reseeds it from this display.
        SetLevelCodeText("*****");
    }
    void SetLevelCodeText() {
        SetLevelCodeText(previousString);        
    }
    void SetLevelCodeText(string newText) {
        // Pads on the right to five characters, so "AB" becomes "AB***"; longer text is left as it
        // is.
        while (newText.ToCharArray().Length < 5) {
            newText += "*";
        }
        levelCodeText.text = newText;
    }

    public GameObject PickObject(Vector2 screenPos) {
        return PickObject(screenPos, 8192);
    }

    public GameObject PickObject(Vector2 screenPos, LayerMask layerMask) {
        Ray ray = gameCamera.ScreenPointToRay(screenPos);
        RaycastHit hit;
        // Casts at most 100 units against the given mask and returns the hit object, or null on a
        // miss.
        if (Physics.Raycast(ray, out hit, 100.0f, layerMask)) {
            return hit.collider.gameObject;
        }
        return null;
    }
}
