/*
 * Builds and drives the main menu. Start looks up the shared Settings and the object camera by
 * tag, then lays out buttons, labels, the follow panel, the podium, the hint lamps and the title
 * from screen size and gameSettings.scale. Touch input arrives through FingerGestures and the tap
 * recognizer, attached in OnEnable and removed in OnDisable. A finger down over a button collider
 * darkens that button and remembers it, and finger up restores it. A tap is resolved by
 * PickObject, a raycast against layer 13, and the object hit chooses the action: set the play type
 * and load a scene, open a social page, or show the leaderboard.
 */
using System.Collections;
using GameLogic;
using UnityEngine;

public class MainMenuInitializer : MonoBehaviour {

    public TapGestureRecognizer tapRecognizer;
    public RageSpline playButton;
    public RageSpline userLevelsButton;
    public RageSpline tutorialButon;
    public RageSpline settingsButton;
    public GameObject podium;

    public TextMesh playText;
    public TextMesh userLevelText;
    public TextMesh tutorialText;
    public TextMesh settingsText;
    public TextMesh mainName;
    public TextMesh mainNameShadow;

    /// <summary>
    /// Button pressed by the last finger down over a collider; OnFingerUpEvent restores its colours
    /// and clears it, so at most one button is held in the pressed look at a time.
    /// </summary>
    private RageSpline activeSpline;

    public GameObject hintLamp1;
    public GameObject hintLamp2;

    public GameObject playCollider;
    public GameObject userLevelCollider;
    public GameObject tutorialCollider;
    public GameObject settingsCollider;
    public GameObject podiumCollider;

    public GameObject follow;
    public GameObject twitter;
    public GameObject facebook;
    public TextMesh followText;

    /// <summary>
    /// Found by tag in Start and read by every layout method for its scale, so the lookup must come
    /// before InitPositions and the other Init calls.
    /// </summary>
    private Settings gameSettings;
    private Camera gameCamera;

    void Start() {
        gameSettings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
        gameCamera = GameObject.FindWithTag("ObjectCamera").GetComponent<Camera>();

        InitPositions();
        InitText();
        InitAntialiasing();
        InitFollow();
        InitPodium();

        if (hintLamp1 != null) {
            // Lamps sit 70 scaled units in from the left and right edges and 90 below the top;
            // with scale 2 on a 1024-high screen, hintLamp1 lands at (140, 844).
            hintLamp1.transform.position = new Vector3(70 * gameSettings.scale, Screen.height - 90 * gameSettings.scale, 0);
            hintLamp1.transform.localScale *= gameSettings.scale;
        }
        if (hintLamp2 != null) {
            hintLamp2.transform.position = new Vector3(Screen.width - 70 * gameSettings.scale, Screen.height - 90 * gameSettings.scale, 0);
            hintLamp2.transform.localScale *= gameSettings.scale;
        }

        // The vertical unit is one forty-eighth of the screen height, so 27.5 units puts the title
        // a little above mid-screen; on a 960-high screen xmax is 20 and the title sits at y 550.
        float xmax = Screen.height / 48f;
        if (mainName != null) {
            mainName.transform.position = new Vector3(Screen.width / 2f, 27.5f * xmax, 0);
            mainName.transform.localScale *= gameSettings.scale;
        }
        if (mainNameShadow != null) {
            // The shadow shares the title's x and y and differs only in z, 2 instead of 0, which
            // places it at a different depth from the camera.
            mainNameShadow.transform.position = new Vector3(Screen.width / 2f, 27.5f * xmax, 2);
            mainNameShadow.transform.localScale *= gameSettings.scale;
        }
    }

    /// <summary>
    /// The same handler methods are added here and removed in OnDisable, so a disabled menu
    /// receives no touch events and enabling it again does not subscribe twice.
    /// </summary>
    void OnEnable() {
        tapRecognizer.OnTap += OnTap;
        FingerGestures.OnFingerDown += OnFingerDown;
        FingerGestures.OnFingerUp += OnFingerUpEvent;
    }

    void OnDisable() {
        tapRecognizer.OnTap -= OnTap;
        FingerGestures.OnFingerDown -= OnFingerDown;
        FingerGestures.OnFingerUp -= OnFingerUpEvent;
    }

    private void Update() {
        if (Input.GetKeyUp(KeyCode.Escape)) {
            Application.Quit();
        }
    }

    private void InitPositions() {
        // Buttons are centred horizontally and stacked at 20, 14.5 and 9 units; on a 480-high
        // screen xmax is 10, which gives y values of 200, 145 and 90.
        float xmax = Screen.height / 48f;
        if (playButton != null) {
            playButton.transform.position = new Vector3(Screen.width / 2f, 20 * xmax, 0);
            playButton.transform.localScale *= gameSettings.scale;
        }
        if (userLevelsButton != null) {
            userLevelsButton.transform.position = new Vector3(Screen.width / 2f, 14.5f * xmax, 0);
            userLevelsButton.transform.localScale *= gameSettings.scale;
        }
        if (settingsButton != null) {
            settingsButton.transform.position = new Vector3(Screen.width / 2f, 9 * xmax, 0);
            settingsButton.transform.localScale *= gameSettings.scale;
        }
    }

    private void InitAntialiasing() {
        // The edge width is 0.5 times the scale so it grows in step with the scaled buttons;
        // RefreshMesh then rebuilds each mesh with the new width.
        playButton.SetAntialiasingWidth(0.5f * gameSettings.scale);
        userLevelsButton.SetAntialiasingWidth(0.5f * gameSettings.scale);
        tutorialButon.SetAntialiasingWidth(0.5f * gameSettings.scale);
        settingsButton.SetAntialiasingWidth(0.5f * gameSettings.scale);

        playButton.RefreshMesh();
        userLevelsButton.RefreshMesh();
        tutorialButon.RefreshMesh();
        settingsButton.RefreshMesh();
    }

    private void InitText() {
        // Labels are looked up in LocalizeManager by these keys at start and are not refreshed
        // afterwards.
        playText.text = LocalizeManager.GetWord("Play");
        userLevelText.text = LocalizeManager.GetWord("User levels");
        tutorialText.text = LocalizeManager.GetWord("Tutorial");
        settingsText.text = LocalizeManager.GetWord("Options");
    }

    private void InitFollow() {
        if (follow != null) {
            // The follow panel is anchored 130 scaled units left of the right edge and 20 above
            // the bottom.
            follow.transform.position = new Vector3(Screen.width - 130 * gameSettings.scale, 20 * gameSettings.scale, 0);
            follow.transform.localScale *= gameSettings.scale;
        }
        followText.text = LocalizeManager.GetWord("follow us");
    }

    private void InitPodium() {
        // The podium is kept only on the iPhone player and the macOS editor; on any other platform
        // its object is destroyed and the method returns before positioning.
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.OSXEditor) {
            Debug.Log("podium destroed");
            GameObject.DestroyObject(podium.gameObject);
            return;
        }
        if (podium != null) {
            podium.transform.position = new Vector3(40 * gameSettings.scale, 20 * gameSettings.scale, 0);
            podium.transform.localScale *= gameSettings.scale;
        }
        // Every RageSpline under the podium gets the scaled edge width, and RefreshMesh uses the
        // same three false arguments as the press feedback.
        RageSpline[] breaks = podium.GetComponentsInChildren<RageSpline>();
        foreach (RageSpline i in breaks) {
            i.SetAntialiasingWidth(0.5f * gameSettings.scale);
            i.RefreshMesh(false, false, false);
        }
    }

    private void OnFingerDown(int fingerIndex, Vector2 fingerPos) {
        // Only the play, user levels and settings colliders give press feedback: fill colours of
        // 15/255 and 30/255 grey, darker than the 50/255 and 15/255 applied on release.
        GameObject currObj = PickObject(fingerPos);

        if (currObj == playCollider) {
            playButton.SetFillColor1(new Color(15f / 255f, 15f / 255f, 15f / 255f));
            playButton.SetFillColor2(new Color(30f / 255f, 30f / 255f, 30f / 255f));
            playButton.RefreshMesh(false, false, false);
            activeSpline = playButton;
        }
        if (currObj == userLevelCollider) {
            userLevelsButton.SetFillColor1(new Color(15f / 255f, 15f / 255f, 15f / 255f));
            userLevelsButton.SetFillColor2(new Color(30f / 255f, 30f / 255f, 30f / 255f));
            userLevelsButton.RefreshMesh(false, false, false);
            activeSpline = userLevelsButton;
        }
        if (currObj == settingsCollider) {
            settingsButton.SetFillColor1(new Color(15f / 255f, 15f / 255f, 15f / 255f));
            settingsButton.SetFillColor2(new Color(30f / 255f, 30f / 255f, 30f / 255f));
            settingsButton.RefreshMesh(false, false, false);
            activeSpline = settingsButton;
        }
    }

    private void OnFingerUpEvent(int fingerIndex, Vector2 fingerPos, float timeHeldDown) {
        // Restores whichever button was pressed no matter where the finger is lifted, then clears
        // activeSpline so a later finger up does nothing.
        if (activeSpline != null) {
            activeSpline.SetFillColor1(new Color(50f / 255f, 50f / 255f, 50f / 255f));
            activeSpline.SetFillColor2(new Color(15f / 255f, 15f / 255f, 15f / 255f));
            activeSpline.RefreshMesh(false, false, false);
            activeSpline = null;
        }
    }

    void OnTap(TapGestureRecognizer recognizer) {
        GameObject currObj = PickObject(recognizer.Position);

        // A miss in PickObject means the tap hit no menu object, so no action runs.
        if (currObj == null) {
            return;
        }

        if (currObj == playCollider) {
            // playType is stored on the shared Settings, which other components such as
            // TargetScript read: play sets NORMAL and user levels sets EDIT.
            gameSettings.playType = Settings.LevelPlayType.NORMAL;
            // The collider is disabled before the scene load starts, so further taps during the
            // load cannot hit this button again.
            playCollider.collider.enabled = false;
            SoundManager.DefaultManager.ButtonClickSound();
            SceneManager.DefaultManager.LoadScene("LevelPlayMenu");
        }

        if (currObj == userLevelCollider) {
            gameSettings.playType = Settings.LevelPlayType.EDIT;
            userLevelCollider.collider.enabled = false;
            SoundManager.DefaultManager.ButtonClickSound();
            SceneManager.DefaultManager.LoadScene("ConstructorMenu");
        }

        if (currObj == tutorialCollider) {
            // A tap on the tutorial collider only writes a log line; no scene is loaded.
            Debug.Log("tutorial");
        }

        if (currObj == settingsCollider) {
            settingsCollider.collider.enabled = false;
            SoundManager.DefaultManager.ButtonClickSound();
            SceneManager.DefaultManager.LoadScene("Options");
        }

        if (currObj == twitter) {
            // On the iPhone player the app link is tried first through OpenTwitterPage; on other
            // platforms the web page opens directly.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                OpenTwitterPage();
            else
                Application.OpenURL("http://twitter.com/#!/examplestudio");
        }

        if (currObj == facebook) {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                OpenFacebookPage();
            else
                Application.OpenURL("http://facebook.com/examplestudio");
        }

        if (currObj == podiumCollider) {
            SoundManager.DefaultManager.ButtonClickSound();
            // The leaderboard is shown from a coroutine so it appears after a short delay instead
            // of during the tap.
            StartCoroutine(ShowLeaderboard());
            Debug.Log("podium");
        }
    }

    private void OpenFacebookPage() {
        float openTime = Time.timeSinceLevelLoad;
        Application.OpenURL("fb://profile/FACEBOOK_PAGE_ID");
        // If one second or less of level time has passed since the app link was opened, the web
        // page is opened as well.
        if (Time.timeSinceLevelLoad - openTime <= 1) {
            Application.OpenURL("http://facebook.com/examplestudio");
        }
    }

    private void OpenTwitterPage() {
        float openTime = Time.timeSinceLevelLoad;
        Application.OpenURL("twitter://user?screen_name=examplestudio");
        if (Time.timeSinceLevelLoad - openTime <= 1) {
            Application.OpenURL("http://twitter.com/#!/examplestudio");
        }
    }

    /// <summary>
    /// Waits 0.05 seconds, then shows the all-time leaderboard only if the player is authenticated;
    /// otherwise nothing is shown.
    /// </summary>
    IEnumerator ShowLeaderboard() {
        yield return new WaitForSeconds(0.05f);
        if (GameCenterBinding.isPlayerAuthenticated())
            GameCenterBinding.showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope.AllTime);
    }

    public GameObject PickObject(Vector2 screenPos) {
        // The ray runs from the object camera through the screen point, in the same coordinates
        // the gesture events supply.
        Ray r = gameCamera.ScreenPointToRay(screenPos);
        RaycastHit hitInfo;
        // The mask 1 << 13 limits hits to layer 13 within the camera's far distance; the first
        // collider's object is returned, and null on a miss.
        if (Physics.Raycast(r, out hitInfo, gameCamera.far, 1 << 13)) {
            return hitInfo.collider.gameObject;
        }
        return null;
    }
}
