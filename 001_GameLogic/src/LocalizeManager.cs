/*
 * Loads a CSV text asset into a static key-to-text table for the language saved in player prefs,
 * and answers lookups from it. Awake copies the inspector asset into the static field that the
 * static methods read, so it must run before InitDictionary. SetNextLanguage advances the saved
 * language and rebuilds the table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Com.StellmanGreene.CSVReader;

public class LocalizeManager : MonoBehaviour {
	private static LocalizeManager _instance = null;
	
	public static LocalizeManager defaultManager {
		get {
			return _instance;
		}
	}

	public TextAsset textAsset;
	private static TextAsset dictionaryAsset;

	/// <summary>
	/// A language's position in this list is the CSV column read for it. Column 0 holds the keys,
	/// so English returns each key unchanged.
	/// </summary>
	private static List<string> languages = new List<string> () {
		"English",
		"Russian",
		"German",
		"French",
		"Spanish",
	};

	void Awake ()  {
		_instance = this;
		dictionaryAsset = textAsset;
		GameObject.DontDestroyOnLoad(dictionaryAsset);
		GameObject.DontDestroyOnLoad(gameObject);
	}

	private static Hashtable dictionary;	

	public static void InitDictionary () {
		string languageCode = EncryptedPlayerPrefs.GetString("language");
		int index = languages.IndexOf(languageCode);
		dictionary = new Hashtable ();

		byte[] data = dictionaryAsset.bytes;
		MemoryStream stream = new MemoryStream(data);
		TextReader reader = new StreamReader(stream);
		
		//Skip out the first line
		reader.ReadLine ();
		
		CSVReader csvReader = new CSVReader (reader.ReadToEnd());
		
		List<object> row = null;
		while ((row = csvReader.ReadRow()) != null)
		{
			if (row[0].ToString() == string.Empty) continue;
			// Short rows and empty cells fall back to the key itself. Hashtable.Add throws if a
			// key repeats in the file.
			if( row.Count <= index || row [index] == (object)string.Empty ) {
				dictionary.Add(row[0].ToString().Trim(), row[0].ToString().Trim());
			}			
			else {
				dictionary.Add(row[0].ToString().Trim(), row[index].ToString().Trim());
			}
		}

		SceneManager.DefaultManager.InitLoadingText ();
	}

	public static string GetWord (string key) {
		string word = (string)dictionary[key];
		if (word == null) return key;
		else return word;
	}

	public static void SetNextLanguage () {
		string languageCode = EncryptedPlayerPrefs.GetString("language");
		int index = languages.IndexOf(languageCode);
		index++;
		// The modulo wraps the list: Spanish at 4 becomes 5 % 5 = 0, English. An unknown saved
		// language gives -1 + 1 = 0, also English.
		EncryptedPlayerPrefs.SetString("language", languages[index % languages.Count]);
		InitDictionary ();
	}
}
