using System;
using UnityEngine;

// The start: does the engine's part for the boot scene, runs five seconds of frames and prints what
// the game logs, the defaults it wrote, the language, the music and the scene it loads.
static class Program {
	static void Main() {
		EngineHost.Reset();
		BootScene.Create();
		GameObject sound = GameObject.Find("SoundManager");

		string scene = Application.loadedLevelName;
		bool musicShown = false;
		while (Time.time < 5f) {
			EngineHost.Frame();
			if (Application.loadedLevelName != scene) {
				scene = Application.loadedLevelName;
				Console.WriteLine("[{0:F2}s] scene loaded: {1}", Time.time, scene);
			}
			if (Time.frameCount == 1) {
				foreach (string key in new[] { "levelProgress", "packProgress", "language", "hintCount", "sound", "music", "colorModel" }) {
					Console.WriteLine("[{0:F2}s] {1} = {2}", Time.time, key, EncryptedPlayerPrefs.GetString(key));
				}
				Console.WriteLine("[{0:F2}s] \"Play\" in {1}: {2}", Time.time, EncryptedPlayerPrefs.GetString("language"), LocalizeManager.GetWord("Play"));
			}
			if (!musicShown && sound.audio.isPlaying) {
				musicShown = true;
				Console.WriteLine("[{0:F2}s] music started: {1}", Time.time, sound.audio.clip.name);
			}
		}
		foreach (string sent in Google.analytics.events) {
			Console.WriteLine("analytics: " + sent);
		}
	}
}
