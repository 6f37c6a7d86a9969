/*
 * Routes taps on a single assigned button object to one of three actions, chosen by the loaded
 * scene and the play type. Start finds the camera, player and settings by tag. OnEnable subscribes
 * the matching tap handler one second later, and OnDisable cancels that pending call and
 * unsubscribes by the same test. Each handler raycasts the tap and acts only when the hit object
 * is the assigned collider. The actions are: prepare a test run in the "Constructor" scene, return
 * to editing while testing, or otherwise load the "LevelPlay" scene.
 */
using UnityEngine;

public class ConstructorTestLevel : MonoBehaviour {
    public TapGestureRecognizer tapRecognizer;
    public GameObject collider;

    Camera gameCamera = null;
    Player player;
    Settings settings;

    void Start () {
	    gameCamera = GameObject.FindWithTag("ObjectCamera").GetComponent<Camera>();
        player = GameObject.FindWithTag("Player").GetComponent<Player>();
        settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
	}
    void OnEnable() {
        // Unity calls OnEnable before Start on the first enable, so settings is still null here;
        // the one-second delay lets Start assign it before OnE reads settings.playType.
        Invoke("OnE", 1);        
    }
    void OnE() {
        if (Application.loadedLevelName == "Constructor") {
            tapRecognizer.OnTap += TapEventTest;
        }
        else if (settings.playType == Settings.LevelPlayType.TESTING) {
            tapRecognizer.OnTap += TapEventEdit;
        }
        else {
            tapRecognizer.OnTap += TapEventPlay;
        }
    }
    void OnDisable() {
        // Cancelling keeps a pending OnE from subscribing after disable, and the branch below must
        // match the one OnE took or a handler stays attached.
        CancelInvoke("OnE");
        if (Application.loadedLevelName == "Constructor") {
            tapRecognizer.OnTap -= TapEventTest;
        }
        else if (player.settings.playType == Settings.LevelPlayType.TESTING) {
            tapRecognizer.OnTap -= TapEventEdit;
        }
        else {
            tapRecognizer.OnTap -= TapEventPlay;
        }
    }
    void TapEventTest(TapGestureRecognizer recognizer) {
        // Once the current map is completed, taps are ignored.
        if (player.map.isCurrentMapCompleted) {
            return;
        }

        GameObject pickedObj = PickObject(recognizer.Position);

        if (pickedObj == collider) {
            // Disabling the collider makes later raycasts miss the object, so a second tap cannot
            // trigger the action again.
            collider.collider.enabled = false;

            SoundManager.DefaultManager.ButtonClickSound();
            player.PrepareTestingLevel();
        }
    }
    void TapEventEdit(TapGestureRecognizer recognizer) {
        GameObject pickedObj = PickObject(recognizer.Position);

        if (pickedObj == collider) {
            SoundManager.DefaultManager.ButtonClickSound();

            collider.collider.enabled = false;
            player.BackToEditLevel();
        }
    }

    void TapEventPlay(TapGestureRecognizer recognizer) {
        if (player.map.isCurrentMapCompleted) {
            return;
        }

        GameObject pickedObj = PickObject(recognizer.Position);

        if (pickedObj == collider) {
            pickedObj.collider.enabled = false;
            
            SoundManager.DefaultManager.ButtonClickSound();
            SceneManager.DefaultManager.LoadScene("LevelPlay");
        }
    }

    public virtual GameObject PickObject(Vector2 screenPos) {
        Ray ray = gameCamera.ScreenPointToRay(screenPos);
        RaycastHit hit;
        // Casts at most 100 units and only against layers in mask 8192; a miss returns null, which
        // never equals an assigned collider.
        if (Physics.Raycast(ray, out hit, 100, (int)8192))
        {
            return hit.collider.gameObject;           
        }
        return null;
    }
}
