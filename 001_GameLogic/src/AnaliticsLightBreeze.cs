using UnityEngine;
using System;
using System.Collections;

public class AnaliticsLightBreeze : MonoBehaviour {
	static AnaliticsLightBreeze _instace;
	
	void Awake()
	{
		// The last instance to wake becomes the one returned by analitics.
		_instace = this;
	}
	
	public static AnaliticsLightBreeze analitics
	{
		get { return _instace; }
	}

	//время, сколько юзер находится на уровне (время, сколько юзер находится на остальных сценах)
	float sessionConstructorTime = -1;
	float sessionTestingTime = -1;
	float sessionLevelPlayTime = -1;

	/// <summary>
	/// A start time of -1 means that timer is not running.
	/// </summary>
	void Start(){
		sessionSpentTime = Time.time;
		// Both calls wait 2 seconds after Start.
		Invoke( "SubmitFirstInstall", 2);
		settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		Invoke( "StartInvoked", 2);
		// Kept across scene loads so OnLevelWasLoaded restarts timers on every load.
		DontDestroyOnLoad(this);
	}

	void StartInvoked(){
		string time = EncryptedPlayerPrefs.GetString("session_time");
		if(time != string.Empty){
			// Shift the start back by the seconds saved on pause. For example, saved "40" at
			// Time.time 2 gives -38, so the next report comes 110 seconds later and counts about
			// 150.
			sessionSpentTime = Time.time - 1.0f * Convert.ToInt32(time);
		}
	}
	
	float sessionSpentTime;
	void Update(){
		//Игра всё ещё запущена - каждые 150 секунд сохраняем информацию о том сколько мы играем
		if( ( Time.time - sessionSpentTime ) > 150){
			Google.analytics.logEvent("/Total_Time_In_Game", "Total time in game", Application.platform.ToString(), GetGUID(), Convert.ToInt32(Time.time - sessionSpentTime));
			sessionSpentTime = Time.time;
		}
	}
	
	void OnApplicationPause(bool paused){
		RestartAllAnalitics();

		if(paused){
			// Save the unreported seconds so StartInvoked can add them on the next launch.
			EncryptedPlayerPrefs.SetString("session_time", Convert.ToInt32(Time.time - sessionSpentTime).ToString());
		}
	}
	
    IEnumerator OnLevelWasLoaded(){
		yield return new WaitForSeconds(0.1f);

		RestartAllAnalitics();
		StartLevelPlayAnalitics();
	}
	
	/// <summary>
	/// Stop must run before Start, or the old start time is overwritten and that session is lost.
	/// Level play timing is not touched here.
	/// </summary>
	void RestartAllAnalitics(){
		StopConstructorAnalitics();
		StopTestingsAnalitics();
		
		StartTestingsAnalitics();
		StartConstructorAnalitics();
	}
	
	void SubmitFirstInstall(){	
		// Throws if no object is tagged "Settings".
		Settings settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		
		string str_installing = EncryptedPlayerPrefs.GetString("installing");
		//если при установке данный параметр не был задан, то это новая установка
		if( str_installing == string.Empty){
			string revision = Application.platform.ToString();
			Google.analytics.logPageView("/Installing/" + revision + "/total");
			
			Google.analytics.logEvent("/Installing", revision, SystemInfo.deviceModel, SystemInfo.operatingSystem, 1);
			
			EncryptedPlayerPrefs.SetString("installing", "1");
		}
		
		// A second key per bundle version, so each version counts its own installs.
		str_installing = EncryptedPlayerPrefs.GetString("installing|" + settings.bundleVersion);
		//если при установке данный параметр не был задан, то это новая установка - собираем информацию о скачивании для конкретной версии
		if( str_installing == string.Empty){
			string revision = Application.platform.ToString();
			Google.analytics.logPageView("/Installing/" + revision + "/" + settings.bundleVersion);
			
			Google.analytics.logEvent("/Installing/" + settings.bundleVersion, revision, SystemInfo.deviceModel, SystemInfo.operatingSystem, 1);

			EncryptedPlayerPrefs.SetString("installing|" + settings.bundleVersion, "1");
		}
	}
	
	string GetGUID(){
		// Groups every event by device.
		return SystemInfo.deviceUniqueIdentifier;
	}
	
	public void StartConstructorAnalitics(){
		//если мы начали аналитику о сохранении конструктора
		if(Application.loadedLevelName == "Constructor"){
			//запоминаем, когда (какое время) мы начали аналитику
			sessionConstructorTime = Time.time;
		}else{
			sessionConstructorTime = -1;
		}
	}
	
	public void StopConstructorAnalitics(){
		//если ещё не начинали аналитику заново
		
		if(sessionConstructorTime < 0){
			return;
		}
		
		//то рассчитаем время, которое юзер просидел на уровне
		sessionConstructorTime = Time.time - sessionConstructorTime;
		
		//если это время - больше чем 5 секунд. если меньше - то пользователь случайно зашёл на уровень и тут же вышел
		if(sessionConstructorTime > 5){
			Google.analytics.logEvent("/Time_In_Constructor", "Time in constructor", Application.platform.ToString(), GetGUID(), Convert.ToInt32(sessionConstructorTime ));
		}

		sessionConstructorTime = -1;
	}
	

	public void StartTestingsAnalitics(){
		//если мы начали аналитику о сохранении тестирования
		if(Application.loadedLevelName == "LevelPlay" && settings.playType == Settings.LevelPlayType.TESTING){
			//запоминаем, когда (какое время) мы начали аналитику
			sessionTestingTime = Time.time;
		}else{
			sessionTestingTime = -1;
		}
	}
	
	public void StopTestingsAnalitics(){
		//если ещё не начинали аналитику заново
		
		if(sessionTestingTime < 0){
			return;
		}
		
		//то рассчитаем время, которое юзер просидел на уровне
		sessionTestingTime = Time.time - sessionTestingTime;
		
		//если это время - больше чем 5 секунд. если меньше - то пользователь случайно зашёл на уровень и тут же вышел
		if(sessionTestingTime > 5){
			Google.analytics.logEvent("/Time_In_Testing", "Time in testing", Application.platform.ToString(), GetGUID(), Convert.ToInt32(sessionTestingTime ));
		}
		
		sessionTestingTime = -1;
	}

	public void StartLevelPlayAnalitics(){
		//если мы начали аналитику о прохождении уровня
		if(Application.loadedLevelName == "LevelPlay" && settings.playType == Settings.LevelPlayType.NORMAL){
			//запоминаем, когда (какое время) мы начали аналитику
			sessionLevelPlayTime = Time.time;
		}else{
			sessionLevelPlayTime = -1;
		}
	}


	/// <summary>
	/// Drops the timer without reporting it.
	/// </summary>
	public void StopLevelPlayAnalitics(){
		//если мы выходим с сцены игры, когда не сдали уровень, то валим эту аналитику
		sessionLevelPlayTime = -1;
		return;
	}

	string levelNumberToString(){
		// Twenty levels per pack, packs counted from 1. Pack 2, level 3 gives 23, and pack 1,
		// level 5 gives "05".
		int levelNumber = (settings.pack_number - 1) * 20 + settings.level_number;
		if(levelNumber / 10 == 0){
			return "0" + levelNumber.ToString();
		}
		return levelNumber.ToString();
	}

	/// <summary>
	/// Expects StartLevelPlayAnalitics to have stored the start time.
	/// </summary>
	public void CompleteLevelPlayAnalitics(){
		//то рассчитаем время, которое юзер просидел в этом уровне
		sessionLevelPlayTime = Time.time - sessionLevelPlayTime;

		//и отправляем результат
		Google.analytics.logEvent("/Time_In_Playing", "Time in playing: " + Application.platform.ToString(), "Time in playing", "Level " + levelNumberToString(), GetGUID(), Convert.ToInt32(sessionLevelPlayTime ));
	}
	
	public void StartUseSolutionAnalitics(){
		//и отправляем результат
		Google.analytics.logEvent("/Solutions", "Solutions use: " + Application.platform.ToString(), "Solutions use", "Level " + ((settings.pack_number - 1) * 20 + settings.level_number).ToString(), GetGUID(), 1);
	}

	public void BuySolutionsAnalitics(int count){
		// 5 is logged as the free pack and -1 as unlimited. Any other count logs nothing.
		if(count == 5){
			Google.analytics.logEvent("/Solutions", "Solutions buy: " + Application.platform.ToString(), "Solutions buy", "Free pack", GetGUID(), 1);
		}else if(count == 4){
			Google.analytics.logEvent("/Solutions", "Solutions buy: " + Application.platform.ToString(), "Solutions buy", "4 pack", GetGUID(), 1);
		}else if(count == 12){
			Google.analytics.logEvent("/Solutions", "Solutions buy: " + Application.platform.ToString(), "Solutions buy", "12 pack", GetGUID(), 1);
		}else if(count == -1){
			Google.analytics.logEvent("/Solutions", "Solutions buy: " + Application.platform.ToString(), "Solutions buy", "Unlimited",GetGUID(), 1);
		}
	}

	public void DownloadedLevelAnalitics(string code){
		Google.analytics.logEvent("/Downloaded_level", "Downloaded level: " + Application.platform.ToString(), code, GetGUID(), 1);
	}

	public void ShareLevelAnalitics(string levelCode, string shareType){
		// The match is exact and case-sensitive. Any other share type logs nothing.
		if(shareType == "twitter"){
			Google.analytics.logEvent("/ShareLevel", "Shared on: " + Application.platform.ToString(), "Twitter", levelCode, GetGUID(), 1);
		}else if(shareType == "email"){
			Google.analytics.logEvent("/ShareLevel", "Shared on: " + Application.platform.ToString(), "Email", levelCode, GetGUID(), 1);
		}else if(shareType == "facebook"){
			Google.analytics.logEvent("/ShareLevel", "Shared on: " + Application.platform.ToString(), "Facebook", levelCode, GetGUID(), 1);
		}
	}

    Settings settings;
}
