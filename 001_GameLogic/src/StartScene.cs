/*
 * Runs once at startup. It fills in any missing saved preference with a default through
 * EncryptedPlayerPrefs, where an empty string means unset. It then loads the localization
 * dictionary, starts the music after 2 seconds and loads the main menu after 2.5 seconds.
 */
using UnityEngine;

public class StartScene : MonoBehaviour
{
	void Awake ()
	{
	}

	void Start ()
	{
		CheckerPlayerPrefs();
		LocalizeManager.InitDictionary();

		// Invoke finds these methods by name string, so renaming StartMusic or LoadNext stops them
		// from being called without a compile error.
		Invoke("StartMusic", 2.0f);
		Invoke("LoadNext",2.5f);
	}
	
	void Update ()
	{
	  
	}

	void LoadNext()
	{
		SceneManager.DefaultManager.LoadScene("MainMenuScene");
	}

	void StartMusic ()
	{
		SoundManager.DefaultManager.GameStartPlay();
	}
	
	void CheckerPlayerPrefs()
	{
		string prefs = EncryptedPlayerPrefs.GetString("levelProgress");
		if(prefs == string.Empty)
			EncryptedPlayerPrefs.SetString("levelProgress", string.Format("{0}", 1));
		
		string packPrefs = EncryptedPlayerPrefs.GetString("packProgress");
		if(packPrefs == string.Empty)
			EncryptedPlayerPrefs.SetString("packProgress", string.Format("{0}", 1));
		
		string language = EncryptedPlayerPrefs.GetString("language");
		if(language == string.Empty)
		{
			string l = Application.systemLanguage.ToString();
			// Only these four system languages are kept as they are; every other language is
			// stored as English.
			if(l != "Russian" && l != "German" && l != "French" && l != "Spanish")
				EncryptedPlayerPrefs.SetString("language", "English");
			else
			{
				EncryptedPlayerPrefs.SetString("language", l);
			}
		}
		
		string hintCount = EncryptedPlayerPrefs.GetString("hintCount");
		if(hintCount == string.Empty)
			EncryptedPlayerPrefs.SetString("hintCount", string.Format("{0}", 0));
		
		string sound = EncryptedPlayerPrefs.GetString("sound");
		if(sound == string.Empty)
			EncryptedPlayerPrefs.SetString("sound", string.Format("{0}", 1));
		
		string music = EncryptedPlayerPrefs.GetString("music");
		if(music == string.Empty)
			EncryptedPlayerPrefs.SetString("music", string.Format("{0}", 1));
		
		string colorModel = EncryptedPlayerPrefs.GetString("colorModel");
		// Any stored value other than the two known strings, including empty, is overwritten with
		// lightBased and the light model is used.
		if(colorModel == "lightBased")
			GameLogic.RGBColor.colorModel = GameLogic.RGBColor.ColorModel.LIGHT_BASE;
		else if(colorModel == "pigmentBased")
			GameLogic.RGBColor.colorModel = GameLogic.RGBColor.ColorModel.PIGMENT_BASE;
		else
		{
			EncryptedPlayerPrefs.SetString("colorModel", "lightBased");
			GameLogic.RGBColor.colorModel = GameLogic.RGBColor.ColorModel.LIGHT_BASE;
		}

		string pack_number_active = EncryptedPlayerPrefs.GetString("pack_number_active");
		// A stored value is parsed with Convert.ToInt32, which throws on text that is not a
		// number.
		if(pack_number_active == string.Empty)
			GameObject.FindWithTag("Settings").GetComponent<Settings>().pack_number = 1;
		else
			GameObject.FindWithTag("Settings").GetComponent<Settings>().pack_number = System.Convert.ToInt32(pack_number_active);

		// The same variable is reused for the user-levels counter, with the same default of 1.
		pack_number_active = EncryptedPlayerPrefs.GetString("user_levels_number_active");
		if(pack_number_active == string.Empty)
			GameObject.FindWithTag("Settings").GetComponent<Settings>().user_levels_number = 1;
		else
			GameObject.FindWithTag("Settings").GetComponent<Settings>().user_levels_number = System.Convert.ToInt32(pack_number_active);
	}

}
