/*
 * Uploads the level open in Settings to a remote level service, and downloads shared levels by
 * code and saves them as new user levels. ShareLevel and DownloadLevel set status, show a progress
 * dialog, and then use Invoke to run a private worker a tenth of a second later. That delay lets
 * the dialog appear before the blocking service call. Each worker checks connectivity, calls the
 * service, turns error replies into localized alerts, and on its normal paths ends with status at
 * COMPLETE or ERROR. The instance registered in Start is reached through DefaultManager and
 * survives scene loads.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

using LightBreezeService;

using System.Collections.Generic;

public class ShareManager : MonoBehaviour {
	/// <summary>
	/// Set to UPLOADING or DOWNLOADING when a job starts, and to COMPLETE or ERROR by the worker's
	/// outcome, so callers can poll it for progress.
	/// </summary>
	public DownloadStatus status;
	/// <summary>
	/// Set to the newly created user level after a successful download; failed downloads leave it
	/// unchanged.
	/// </summary>
	public UserLevelData downloadedLevel;

	public enum DownloadStatus {
		NULL,
		DOWNLOADING,
		UPLOADING,
		COMPLETE,
		ERROR,
	}

	/// <summary>
	/// Assigned in Start, so DefaultManager returns null until this component has started.
	/// </summary>
	private static ShareManager _instance;
	public static ShareManager DefaultManager	{
		get {
			return _instance;
		}
	}

	void Start () {
		_instance = this;
		// UploadLevelToDB later reads the level to share from this Settings component's
		// currentLevelData.
		settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Returns true unless Unity reports no reachability. When offline, it also hides the progress
	/// dialog and shows an alert whose title depends on status, so the workers only set ERROR and
	/// return in that case.
	/// </summary>
	public bool isInternetReachable() {
		bool isConnected = false;
		if (Application.internetReachability != NetworkReachability.NotReachable) isConnected = true;
		if (!isConnected) {
			if (status == DownloadStatus.UPLOADING) {
				EtceteraAndroid.hideProgressDialog();
				EtceteraAndroid.showAlert(LocalizeManager.GetWord("Level Upload Failed"), LocalizeManager.GetWord("Make sure your connection is ok and try again"), "OK");
			}
			else if (status == DownloadStatus.DOWNLOADING) {
				EtceteraAndroid.hideProgressDialog();
				EtceteraAndroid.showAlert(LocalizeManager.GetWord("Level Download Failed"), LocalizeManager.GetWord("Make sure your connection is ok and try again"), "OK");
			}
			else {
				EtceteraAndroid.hideProgressDialog();
				EtceteraAndroid.showAlert(LocalizeManager.GetWord("Internet not reachable"), LocalizeManager.GetWord("Make sure your connection is ok and try again"), "OK");
			}
		}
		return isConnected;
	}

	public void ShareLevel() {
		status = DownloadStatus.UPLOADING;
		string title = LocalizeManager.GetWord("Uploading")+"...";
		EtceteraAndroid.showProgressDialog(title, "Wait just a second");
		// Invoke takes the method name as a string, so renaming PrivateShareLevel would stop this
		// call from finding it.
		Invoke("PrivateShareLevel", 0.1f);
	}

	/*
	 * Upload the level to the server
	 * Post new level OR update old level
	 */
	private void PrivateShareLevel() {
		if (!isInternetReachable()) {
			Debug.Log("internet not connected");
			status = DownloadStatus.ERROR;
			return;
		}
		// UploadLevelToDB shows its own alerts and sets status; the dialog is hidden here on every
		// path it returns from.
		UploadLevelToDB();
		EtceteraAndroid.hideProgressDialog();
	}

	public void DownloadLevel(string levelCode) {
		status = DownloadStatus.DOWNLOADING;
		// Stored in code for PrivateDownloadLevel, which sends it to the service and records it on
		// the new level.
		code = levelCode.ToUpper();
		string title = LocalizeManager.GetWord("Loading")+"...";
		EtceteraAndroid.showProgressDialog(title, "Wait just a second");
		Invoke("PrivateDownloadLevel", 0.1f);
	}

	/*
	 * Download the level with the entered code and save it as a user level
	 */
	public void PrivateDownloadLevel() {
		if (!isInternetReachable()) {
			Debug.Log("internet not connected");
			status = DownloadStatus.ERROR;
			return;
		}
		LightBreezeService.LightBreezeService lbService;
		try {
			lbService = new LightBreezeService.LightBreezeService();
		} catch (Exception e) {
			Debug.Log(e.ToString());
			EtceteraAndroid.showAlert(LocalizeManager.GetWord("Level Download Failed"), LocalizeManager.GetWord("Something went wrong"), LocalizeManager.GetWord("OK"));
			EtceteraAndroid.hideProgressDialog();
			status = DownloadStatus.ERROR;
			return;
		}
		string result = string.Empty;
		try {
			// Any exception from the service call, such as a network failure, is reported as a
			// failed download.
			result = lbService.DownloadLevel(code);
		} catch (Exception e) {
			Debug.Log(e.ToString());
			EtceteraAndroid.hideProgressDialog();
			EtceteraAndroid.showAlert(LocalizeManager.GetWord("Level Download Failed"), LocalizeManager.GetWord("Make sure your connection is ok and try again"), "OK");
			status = DownloadStatus.ERROR;
			return;
		}
		Debug.Log("level code to download: " + code);
		// Known error replies are alerted and marked ERROR inside IfErrorsPresent.
		if (IfErrorsPresent(result)) {
			return;
		}
		//* Parse */
		string levelName = result.Substring(0, 20);
		// A successful reply starts with a 20-character name field, trimmed below, and the rest is
		// the level data. For example, "Castle" followed by 14 spaces gives the name "Castle".
		string levelData = result.Remove(0, 20);
		Debug.Log("downloaded success");

		/* Create a new userlevel */
		UserLevelData data = new UserLevelData();
		data.downloaded = true;
		data.levelCode = code;
		data.name = levelName.Trim();
		data.shareEnable = true;
		data.isShared = true;
		// GetRandomFileName returns a name with a dot, such as "ab3cd9ef.x1z". Removing the dot
		// and appending .data gives "ab3cd9efx1z.data" inside the user levels directory.
		string newPath = Path.GetRandomFileName().Replace(".", string.Empty) + ".data";
		data.path = Path.Combine(UserLevelsMainData.GetDirectory(), newPath);
		// The image is fetched by a coroutine that finishes after this method returns, and it is
		// saved beside the data file with .png in place of .data.
		StartCoroutine( DownloadLevelImage(code, data.path) );
		/* Save it to a the path */
		using (StreamWriter sw = new StreamWriter(data.path)) {
			sw.Write(levelData);
		}
		Debug.Log(data.path);
		// Adding the level to the user level list and saving the list registers it as a user
		// level.
		FileManager.userLevelsData.userLevels.Add(data);
		FileManager.userLevelsData.Save();
		downloadedLevel = data;
		status = DownloadStatus.COMPLETE;
		AnaliticsLightBreeze.analitics.DownloadedLevelAnalitics(code);
		EtceteraAndroid.hideProgressDialog();
	}

	/// <summary>
	/// Requests the image stored under the upper-cased code. The texture is handed to
	/// SaveTextureToFile only when the request reports no error, so a failed fetch leaves the level
	/// without an image file.
	/// </summary>
	IEnumerator DownloadLevelImage(string levelCode, string pathToData) {
		string url = "http://s3.amazonaws.com/LightBreezeLevels/" + levelCode.ToUpper();
		Debug.Log("URL: " + url);
		WWW www = new WWW(url);
		yield return www;
		string pathToSave = pathToData.Replace(".data", ".png");
		Debug.Log("IMAGE PATH: " + pathToSave);
		if (www.error == null)
			StartCoroutine( SaveTextureToFile(www.texture, pathToSave) );
	}

	/// <summary>
	/// After a 0.1 second wait, encodes the texture as PNG and writes it to pathTo; FileMode.Create
	/// replaces any existing file.
	/// </summary>
	public IEnumerator SaveTextureToFile(Texture2D texture, string pathTo) {
		yield return new WaitForSeconds(0.1f);
		byte[] bytes = texture.EncodeToPNG();
		using (FileStream stream = new FileStream(pathTo,FileMode.Create)) {
			using (BinaryWriter binary = new BinaryWriter(stream)) {
				binary.Write(bytes);
			}
		}
	}

	/// <summary>
	/// Checks the reply against the service's known error strings. On a match it shows a matching
	/// alert, hides the dialog, sets ERROR and returns true. Any other string counts as level data.
	/// </summary>
	bool IfErrorsPresent(string responceResult) {
		if (responceResult == "EMPTY_LEVEL_ID") {
			Debug.Log("responce result: " + responceResult);
			EtceteraAndroid.showAlert(LocalizeManager.GetWord("Wrong Code Entered"), LocalizeManager.GetWord("Level code must be 5 characters long"), LocalizeManager.GetWord("OK"));
			EtceteraAndroid.hideProgressDialog();
			status = DownloadStatus.ERROR;
			return true;
		}
		else if (responceResult == "NO_ITEM_WAS_FOUND") {
			Debug.Log("responce result: " + responceResult);
			EtceteraAndroid.showAlert(LocalizeManager.GetWord("Level Download Failed"), LocalizeManager.GetWord("Please") + ", " + LocalizeManager.GetWord("check the code and try again"), LocalizeManager.GetWord("OK"));
			EtceteraAndroid.hideProgressDialog();
			status = DownloadStatus.ERROR;
			return true;
		}
		else if (responceResult == "ERROR" || responceResult == string.Empty) {
			Debug.Log("responce result: " + responceResult);
			EtceteraAndroid.showAlert(LocalizeManager.GetWord("Level Download Failed"), LocalizeManager.GetWord("Something went wrong") + ", " + LocalizeManager.GetWord("try again later"), LocalizeManager.GetWord("OK"));
			EtceteraAndroid.hideProgressDialog();
			status = DownloadStatus.ERROR;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sends the current level's encrypted data, its name, the device id, a player name and its
	/// PNG, if one exists. An empty levelCode means the level has no code yet, so "POST_NEW_LEVEL"
	/// requests a new one; otherwise the existing code is sent with the upload.
	/// </summary>
	void UploadLevelToDB() {
		/* Load the data from the file */
		LightBreezeService.LightBreezeService lbService;
		try {
			lbService = new LightBreezeService.LightBreezeService();
		} catch (Exception e) {
			Debug.Log(e.ToString());
			EtceteraAndroid.showAlert(LocalizeManager.GetWord("Level Upload Failed"), LocalizeManager.GetWord("Something went wrong") + ", " + LocalizeManager.GetWord("try again later"), LocalizeManager.GetWord("OK"));
			EtceteraAndroid.hideProgressDialog();
			status = DownloadStatus.ERROR;
			return;
		}
		string levelData = GameMapSaveLoad.LoadToEncryptedString(settings.currentLevelData.path);
		string imagePath = settings.currentLevelData.path.Replace(".data", ".png");
		byte[] byteArrayImage = null;
		// A missing or unreadable image is ignored, and byteArrayImage is then sent as null.
		try {
			byteArrayImage = System.IO.File.ReadAllBytes(imagePath);
		} catch (Exception) {}
		string responceResult = string.Empty;
		try {
			if (settings.currentLevelData.levelCode == string.Empty) {
				responceResult = lbService.UploadLevel(levelData, settings.currentLevelData.name, "POST_NEW_LEVEL", SystemInfo.deviceUniqueIdentifier, GetUserNameOnGameCenter(), byteArrayImage);
			}
			else {
				responceResult = lbService.UploadLevel(levelData, settings.currentLevelData.name, settings.currentLevelData.levelCode, SystemInfo.deviceUniqueIdentifier, GetUserNameOnGameCenter(), byteArrayImage);
			}
		} catch (Exception e) {
			Debug.Log(e.ToString());
			EtceteraAndroid.hideProgressDialog();
			EtceteraAndroid.showAlert(LocalizeManager.GetWord("Level Upload Failed"), LocalizeManager.GetWord("Make sure your connection is ok and try again"), "OK");
			status = DownloadStatus.ERROR;
			return;
		}
		// Only a five-character reply counts as success, and that reply is the level's code, for
		// example "AB12C".
		if (responceResult == "ERROR" || responceResult == string.Empty || responceResult == "OK" || responceResult.Length != 5) {
			Debug.Log("Upload ERROR:   " + responceResult.ToString());
			EtceteraAndroid.showAlert(LocalizeManager.GetWord("Level Upload Failed"), LocalizeManager.GetWord("Something went wrong") + ", " + LocalizeManager.GetWord("try again later"), LocalizeManager.GetWord("OK"));
			EtceteraAndroid.hideProgressDialog();
			status = DownloadStatus.ERROR;
			return;
		}
		// Only a first upload stores the returned code and saves the level list; a level that
		// already had a code keeps it.
		settings.currentLevelData.isShared = true;
		//update the level code
		if (settings.currentLevelData.levelCode == string.Empty) {
			settings.currentLevelData.levelCode = responceResult;
			FileManager.userLevelsData.Save();
		}
		status = DownloadStatus.COMPLETE;
		Debug.Log("uploaded success: " + responceResult);
	}

	/// <summary>
	/// Returns the fixed name "Android_player", which is sent with every upload.
	/// </summary>
	string GetUserNameOnGameCenter() {
		string  p_UserName = "default_player";
		p_UserName = "Android_player";
		return p_UserName;
	}

	private Settings settings;

	/// <summary>
	/// Upper-cased level code passed from DownloadLevel to PrivateDownloadLevel.
	/// </summary>
	private string code;
}
