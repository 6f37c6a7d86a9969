using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The boot scene's persistent objects, made as the engine would load them: each object's fields are
/// set before it wakes. Blank placeholders stand for the art (splines, texts, cameras, sounds).
/// </summary>
public static class BootScene {
	static GameObject Inactive(string name) {
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static AudioClip Clip(string name) {
		return AudioClip.Create(name, 44100 * 60, 2, 44100, false, false);
	}

	public static void Create() {
		GameObject settings = Inactive("Settings");
		settings.tag = "Settings";
		settings.AddComponent<Settings>().bundleVersion = "1.0";
		settings.SetActive(true);

		GameObject sceneManager = Inactive("SceneManager");
		SceneManager fader = sceneManager.AddComponent<SceneManager>();
		fader.sceneManagerCamera = new GameObject("SceneManagerCamera").AddComponent<Camera>();
		fader.topRectangle = new GameObject("TopRectangle").AddComponent<RageSpline>();
		fader.loadingText = new GameObject("LoadingText").AddComponent<TextMesh>();
		fader.activeTextColor = Color.white;
		fader.disactiveTextColor = Color.clear;
		foreach (Component part in new Component[] { fader.sceneManagerCamera, fader.topRectangle, fader.loadingText }) {
			part.transform.parent = sceneManager.transform;
		}
		sceneManager.SetActive(true);

		// Started before the sound manager, which reads the defaults it writes.
		new GameObject("StartScene").AddComponent<StartScene>();

		GameObject sound = Inactive("SoundManager");
		sound.AddComponent<AudioSource>();
		SoundManager music = sound.AddComponent<SoundManager>();
		music.menuSound = Clip("menu");
		music.levelPlaySounds = new List<AudioClip> { Clip("level1"), Clip("level2") };
		sound.SetActive(true);

		GameObject localize = Inactive("LocalizeManager");
		localize.AddComponent<LocalizeManager>().textAsset = (TextAsset)Resources.Load("Localization", typeof(TextAsset));
		localize.SetActive(true);

		new GameObject("AnaliticsLightBreeze").AddComponent<AnaliticsLightBreeze>();
		new GameObject("ShareManager").AddComponent<ShareManager>();
		new GameObject("URLDownloader").AddComponent<URLDownloader>();

	}
}
