using UnityEngine;
using System.Collections;

public class URLDownloader : MonoBehaviour
{
	private Settings settings;

	void Awake ()
	{
		// Keeps this handler alive when scenes change, so URLs can be received from any scene.
		DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	void Start ()
	{
		settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void HandleURL( string _message ) {
		Debug.Log( "url handled: " + _message );

		if(_message.ToLower().StartsWith("lbreeze://d"))
		{
			string levelCode = _message.ToLower().Replace("lbreeze://d", string.Empty).ToUpper();
			Debug.Log("download code: " + levelCode);
			StartDownloadLevel(levelCode);
		}
	}

	/// <summary>
	/// Starts the download level.
	/// </summary>
	/// <param name='code'>
	/// Code.
	/// </param>
	void StartDownloadLevel(string code) 
	{
		// Only a minimum length is checked; codes longer than 5 characters go on to the download.
		if(code.Length < 5)
		{
			EtceteraAndroid.showAlert(LocalizeManager.GetWord("Wrong Code Entered"), LocalizeManager.GetWord("Level code must be 5 characters long"), LocalizeManager.GetWord("OK"));
		}
		else 
		{
			StartCoroutine(DownloadLevel(code));
		}
	}

	UserLevelData GetDowloadedLevelExists(string _levelCode)
	{
		for (int i = 0; i < FileManager.userLevelsData.userLevels.Count; i++)
			if(FileManager.userLevelsData.userLevels[i].downloaded && FileManager.userLevelsData.userLevels[i].levelCode == _levelCode)
				return FileManager.userLevelsData.userLevels[i];
		return null;
	}

	IEnumerator DownloadLevel(string code)
	{
		UserLevelData existLevel = GetDowloadedLevelExists(code);
		if(existLevel == null )
		{
			// The status is reset before the request so that a COMPLETE or ERROR left from an
			// earlier download does not end the wait at once.
			ShareManager.DefaultManager.status = ShareManager.DownloadStatus.NULL;
			ShareManager.DefaultManager.downloadedLevel = null;
			
			ShareManager.DefaultManager.DownloadLevel(code);
			
			// Yields once per frame until ShareManager reports COMPLETE or ERROR.
			while(ShareManager.DefaultManager.status != ShareManager.DownloadStatus.COMPLETE && ShareManager.DefaultManager.status != ShareManager.DownloadStatus.ERROR)
			{
				yield return null;
			}
			
			if (ShareManager.DefaultManager.status != ShareManager.DownloadStatus.ERROR) {
				settings.playType = Settings.LevelPlayType.DOWNLOAD; 
				settings.currentLevelData = ShareManager.DefaultManager.downloadedLevel;
				SceneManager.DefaultManager.LoadScene("LevelPlay");
			} else {
				Debug.Log("error on download form");
			}
		}
		else 
		{
			settings.playType = Settings.LevelPlayType.DOWNLOAD; 
			settings.currentLevelData = existLevel;	
			Invoke("LoadLevelPlay", 0.15f); 
			SceneManager.DefaultManager.LoadScene("LevelPlay");
		}

	}
}
