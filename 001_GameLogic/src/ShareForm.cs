using UnityEngine;
using System.Collections;

/// <summary>
/// The share form of the user-level list: shows the chosen level's name, uploads the level through
/// ShareManager and then shows the level code it got. It lies beside the list and is seen by moving
/// the camera to it (UserLevelButton.CameraMove); its back returns the camera to the list.
/// </summary>
public class ShareForm : MonoBehaviour {
	public TapGestureRecognizer tapRecognizer;

	public RageSpline shareButton;
	public RageSpline backButton;
	public GameObject shareCollider;
	public GameObject backCollider;

	public TextMesh shareText;
	public TextMesh levelNameText;
	public TextMesh levelCodeText;

	public bool active = false;
	public UserLevelData currentUserlevelData;
	public UserLevelButton child;

	Settings settings;
	Camera gameCamera;

	void Start() {
		settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		gameCamera = GameObject.FindWithTag("ObjectCamera").camera;

		// The camera looks here from 2.5 screen widths right and 1.5 screen heights down, so the
		// form's own origin is the bottom left corner of that view.
		transform.position = new Vector3(Screen.width * 2, -Screen.height * 2, 0);
		backButton.transform.localPosition = new Vector3(37 * settings.scale, Screen.height - 30 * settings.scale, 0);
		levelNameText.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height - 80 * settings.scale, 0);
		levelCodeText.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height - 125 * settings.scale, 0);
		shareButton.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height - 180 * settings.scale, 0);
		shareText.text = LocalizeManager.GetWord("Share");
	}

	void OnEnable() {
		tapRecognizer.OnTap += OnTapEvent;
	}

	void OnDisable() {
		tapRecognizer.OnTap -= OnTapEvent;
	}

	void Update() {
		if (Input.GetKeyUp(KeyCode.Escape) && active) {
			Invoke("CameraBack", 0.1f);
		}
	}

	/// <summary>
	/// Shows the level's name, and its code when it was shared before.
	/// </summary>
	public void SetLevelName(string levelName) {
		levelNameText.text = levelName;
		levelCodeText.text = currentUserlevelData.levelCode;
	}

	void OnTapEvent(TapGestureRecognizer recognizer) {
		GameObject pickedObj = PickObject(recognizer.Position);
		if (pickedObj == shareCollider) {
			SoundManager.DefaultManager.ButtonClickSound();
			StartCoroutine(Share());
		}
		else if (pickedObj == backCollider) {
			SoundManager.DefaultManager.ButtonClickSound();
			Invoke("CameraBack", 0.1f);
		}
	}

	/// <summary>
	/// ShareManager uploads the level that Settings.currentLevelData names and keeps the code it
	/// gets; a failed upload has already been told to the player by ShareManager.
	/// </summary>
	IEnumerator Share() {
		settings.currentLevelData = currentUserlevelData;
		ShareManager.DefaultManager.ShareLevel();
		while (ShareManager.DefaultManager.status != ShareManager.DownloadStatus.COMPLETE
			&& ShareManager.DefaultManager.status != ShareManager.DownloadStatus.ERROR) {
			yield return null;
		}
		if (ShareManager.DefaultManager.status == ShareManager.DownloadStatus.COMPLETE) {
			levelCodeText.text = currentUserlevelData.levelCode;
		}
	}

	void CameraBack() {
		active = false;
		Vector3 newCamPos = gameCamera.transform.position;
		newCamPos.x = Screen.width / 2f;
		newCamPos.y = Screen.height / 2f;
		gameCamera.transform.position = newCamPos;
	}

	public GameObject PickObject(Vector2 screenPos) {
		Ray ray = gameCamera.ScreenPointToRay(screenPos);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 100.0f, 8192)) {
			return hit.collider.gameObject;
		}
		return null;
	}
}
