/*
 * These xUnit tests drive the boot scene, main menu, options, colour-model, credits and
 * colour-help screens through World and EngineHost, then check the saved EncryptedPlayerPrefs
 * values and the static game state. A test registers a scene by name in EngineHost.scenes as a
 * delegate that builds the scene's objects. The delegate keeps the new script in a local variable,
 * so later taps hit the current instance. Each scene change goes through
 * SceneManager.DefaultManager.LoadScene and only completes after World.Loaded runs the fade
 * frames. Taps are raised at the screen point where the object camera sees a collider.
 */
using GameLogic;
using UnityEngine;
using Xunit;

// The boot scene and the menus, run on the engine stand-in as the engine calls them.
public class StartAndMenusTests {
	/// <summary>
	/// xUnit makes a new instance for every fact, so this reset gives each test empty prefs, a
	/// cleared analytics log and the light colour model.
	/// </summary>
	public StartAndMenusTests() {
		World.Reset();
	}

	[Fact]
	public void StartWritesMissingDefaultsAndLoadsTheMainMenuAfterTheFade() {
		// The progress is saved before boot so the test can check that boot keeps an existing
		// value while it writes defaults for the keys that are missing.
		PlayerPrefs.SetString("levelProgress", "7");
		EngineHost.Reset();
		// Japanese is expected to fall back to "English". The German restart below keeps "German",
		// so the language default depends on the system language.
		Application.systemLanguage = SystemLanguage.Japanese;
		BootScene.Create();
		// One frame runs the boot scene's start, which writes the defaults before they are read.
		EngineHost.Frame();
		Assert.Equal("7", EncryptedPlayerPrefs.GetString("levelProgress"));
		Assert.Equal("1", EncryptedPlayerPrefs.GetString("packProgress"));
		Assert.Equal("English", EncryptedPlayerPrefs.GetString("language"));
		Assert.Equal("0", EncryptedPlayerPrefs.GetString("hintCount"));
		Assert.Equal("1", EncryptedPlayerPrefs.GetString("sound"));
		Assert.Equal("1", EncryptedPlayerPrefs.GetString("music"));
		Assert.Equal("lightBased", EncryptedPlayerPrefs.GetString("colorModel"));

		// After 3.3 s the music is already playing but no level is loaded. By 3.8 s the main menu
		// is loaded, so the fade finishes somewhere between these two times.
		World.Run(3.3f);
		Assert.Equal(string.Empty, Application.loadedLevelName);
		Assert.True(GameObject.Find("SoundManager").audio.isPlaying);
		World.Run(0.5f);
		Assert.Equal("MainMenuScene", Application.loadedLevelName);
		Assert.NotNull(GameObject.FindWithTag("Settings"));

		// Only the language key is removed, so this second boot can write the language default
		// again while the other saved keys remain.
		PlayerPrefs.DeleteKey("language");
		EngineHost.Reset();
		Application.systemLanguage = SystemLanguage.German;
		BootScene.Create();
		EngineHost.Frame();
		Assert.Equal("German", EncryptedPlayerPrefs.GetString("language"));
	}

	/// <summary>
	/// Each button gets a different height, 240, 180 and 120, at x = 160, so each tap reaches only
	/// one collider.
	/// </summary>
	static MainMenuInitializer MainMenu() {
		World.ObjectCamera();
		MainMenuInitializer menu = World.Script<MainMenuInitializer>();
		World.Button(menu.playCollider, 160, 240);
		World.Button(menu.userLevelCollider, 160, 180);
		World.Button(menu.settingsCollider, 160, 120);
		return menu;
	}

	[Fact]
	public void MainMenuButtonsLoadTheirScenesWithThePlayType() {
		MainMenuInitializer menu = null;
		World.Boot();
		// The delegate runs on every load of the main menu and replaces menu, so each tap below
		// targets the newly built scene.
		EngineHost.scenes["MainMenuScene"] = delegate { menu = MainMenu(); };
		SceneManager.DefaultManager.LoadScene("MainMenuScene");
		Assert.Equal("MainMenuScene", World.Loaded());

		World.Tap(menu.userLevelCollider);
		Assert.Equal("ConstructorMenu", World.Loaded());
		Assert.Equal(Settings.LevelPlayType.EDIT, World.Settings.playType);

		// The previous tap left the main menu, so the scene is loaded again before the next button
		// is tested.
		SceneManager.DefaultManager.LoadScene("MainMenuScene");
		World.Loaded();
		World.Tap(menu.playCollider);
		Assert.Equal("LevelPlayMenu", World.Loaded());
		Assert.Equal(Settings.LevelPlayType.NORMAL, World.Settings.playType);

		SceneManager.DefaultManager.LoadScene("MainMenuScene");
		World.Loaded();
		// The point (10, 10) lies outside every button, so the tap must leave the main menu
		// loaded.
		World.Tap(new Vector2(10, 10));
		Assert.Equal("MainMenuScene", World.Loaded());
		World.Tap(menu.settingsCollider);
		Assert.Equal("Options", World.Loaded());
	}

	static OptionsMenuInitializer Options() {
		World.ObjectCamera();
		OptionsMenuInitializer options = World.Script<OptionsMenuInitializer>();
		// Sound and music sit side by side at y = 300, at x = 100 and x = 220. The other four
		// buttons are spaced 50 apart down the screen.
		World.Button(options.soundCollider, 100, 300);
		World.Button(options.musicCollider, 220, 300);
		World.Button(options.languageCollider, 160, 250);
		World.Button(options.resetCollider, 160, 200);
		World.Button(options.creditsCollider, 160, 150);
		World.Button(options.colorModelCollider, 160, 100);
		return options;
	}

	[Fact]
	public void OptionsToggleSoundAndMusicStepTheLanguageAndResetOnlyOnYes() {
		OptionsMenuInitializer options = null;
		World.Boot();
		EngineHost.scenes["Options"] = delegate { options = Options(); };
		SceneManager.DefaultManager.LoadScene("Options");
		World.Loaded();
		SoundManager sound = SoundManager.DefaultManager;

		World.Tap(options.soundCollider);
		Assert.False(sound.enableSound);
		Assert.Equal("0", EncryptedPlayerPrefs.GetString("sound"));
		World.Tap(options.musicCollider);
		Assert.False(sound.enableMisic);
		Assert.False(sound.audio.isPlaying);
		Assert.Equal("0", EncryptedPlayerPrefs.GetString("music"));
		// A second tap on music turns it back on, which restarts the audio and saves "1". Sound
		// stays off at "0".
		World.Tap(options.musicCollider);
		Assert.True(sound.audio.isPlaying);
		Assert.Equal("1", EncryptedPlayerPrefs.GetString("music"));

		// Starting from "English", each tap steps to the next language in this order and then
		// wraps back to "English". Each step reloads Options, and "Play" keeps its English text
		// only when the language is English.
		string[] languages = { "Russian", "German", "French", "Spanish", "English" };
		foreach (string language in languages) {
			World.Tap(options.languageCollider);
			Assert.Equal("Options", World.Loaded());
			Assert.Equal(language, EncryptedPlayerPrefs.GetString("language"));
			Assert.Equal(language == "English", LocalizeManager.GetWord("Play") == "Play");
		}

		// These values are seeded so the test can see which ones the reset clears: stars for pack
		// 2 and distance for pack 1.
		EncryptedPlayerPrefs.SetString("levelProgress", "5");
		EncryptedPlayerPrefs.SetString("packProgress", "2");
		EncryptedPlayerPrefs.SetString("levelPlay|starRating|2|3", "3");
		EncryptedPlayerPrefs.SetString("levelPlay|distance|1|4", "12.5");
		World.Tap(options.resetCollider);
		// Pressing "NO" must leave progress at "5".
		Assert.True(EtceteraAndroid.PressAlertButton(LocalizeManager.GetWord("NO")));
		Assert.Equal("5", EncryptedPlayerPrefs.GetString("levelProgress"));
		World.Run(1.1f);
		World.Tap(options.resetCollider);
		// Pressing "YES" sets level and pack progress to "1" and clears the stars and distance.
		// The language and the sound setting chosen earlier in this test are kept.
		Assert.True(EtceteraAndroid.PressAlertButton(LocalizeManager.GetWord("YES")));
		Assert.Equal("1", EncryptedPlayerPrefs.GetString("levelProgress"));
		Assert.Equal("1", EncryptedPlayerPrefs.GetString("packProgress"));
		Assert.Equal(0, EncryptedPlayerPrefs.GetStarsCountForPack(2));
		Assert.Equal(0f, EncryptedPlayerPrefs.GetDistanceForPack(1));
		Assert.Equal("English", EncryptedPlayerPrefs.GetString("language"));
		Assert.Equal("0", EncryptedPlayerPrefs.GetString("sound"));
		// Dismissing the final "OK" alert must not change the reset progress.
		Assert.True(EtceteraAndroid.PressAlertButton(LocalizeManager.GetWord("OK")));
		Assert.Equal("1", EncryptedPlayerPrefs.GetString("levelProgress"));
	}

	[Fact]
	public void ColourModelSwitchPersistsAcrossARestart() {
		ColorModelMenuInitializer menu = null;
		World.Boot();
		EngineHost.scenes["ColorModelOptions"] = delegate {
			World.ObjectCamera();
			menu = World.Script<ColorModelMenuInitializer>();
			World.Button(menu.colorModelCollider, 160, 240);
		};
		SceneManager.DefaultManager.LoadScene("ColorModelOptions");
		World.Loaded();
		// World.Reset leaves the light model active, so this one tap switches it to the pigment
		// model. The tap also saves the new model and recolours the menu's yellow spline.
		World.Tap(menu.colorModelCollider);
		Assert.Equal(RGBColor.ColorModel.PIGMENT_BASE, RGBColor.colorModel);
		Assert.Equal("pigmentBased", EncryptedPlayerPrefs.GetString("colorModel"));
		Assert.True(menu.yellowSpline.fillColor1 == RGBColor.YELLOW._color);

		// The static value is set back to the light model, so only the saved "pigmentBased" value
		// can restore the pigment model on reboot.
		RGBColor.colorModel = RGBColor.ColorModel.LIGHT_BASE;
		World.Boot();
		Assert.Equal(RGBColor.ColorModel.PIGMENT_BASE, RGBColor.colorModel);
	}

	[Fact]
	public void CreditsAndColourHelpOpenAndClose() {
		OptionsMenuInitializer options = null;
		ColorHelpScript help = null;
		World.Boot();
		EngineHost.scenes["Options"] = delegate { options = Options(); };
		EngineHost.scenes["Credits"] = delegate { World.ObjectCamera(); World.Script<CreditsMenuInitializer>(); };
		EngineHost.scenes["LevelPlay"] = delegate {
			World.ObjectCamera();
			help = World.Script<ColorHelpScript>();
			help.colorMenu = World.Script<ColorHelpMenu>();
			World.Button(help.gameObject, 300, 460);
		};
		SceneManager.DefaultManager.LoadScene("Options");
		World.Loaded();
		World.Tap(options.creditsCollider);
		Assert.Equal("Credits", World.Loaded());
		EngineHost.PressKey(KeyCode.Escape);
		Assert.Equal("Options", World.Loaded());

		World.Settings.level_number = 9;
		SceneManager.DefaultManager.LoadScene("LevelPlay");
		World.Loaded();
		// The tap opens the colour menu at half the screen height. After 0.3 s the back-button
		// state becomes COLOR_HINT_ACTIVE, and Escape then closes the menu below the screen.
		World.Tap(help.gameObject);
		Assert.True(help.colorMenu.Active);
		Assert.Equal(Screen.height / 2f, help.colorMenu.transform.position.y);
		World.Run(0.3f);
		Assert.Equal(Settings.AndroidBackButtonState.COLOR_HINT_ACTIVE, World.Settings.backButtonState);
		EngineHost.PressKey(KeyCode.Escape);
		Assert.False(help.colorMenu.Active);
		Assert.True(help.colorMenu.transform.position.y < 0);

		// Pack play of pack 1 before level 8 has no help button.
		World.Settings.level_number = 3;
		SceneManager.DefaultManager.LoadScene("LevelPlay");
		World.Loaded();
		// The scene delegate assigns help again on this load. UnityEngine.Object's == is true for
		// a destroyed object, so the assertion requires the new help script to remove itself.
		Assert.True(help == null);
	}

	[Fact]
	public void SettingsMapsCellsToScreenAndBack() {
		World.Boot();
		Settings settings = World.Settings;
		// At the default resolution, cell (2, 3) maps to (100, 194), and the hint grid maps it to
		// (435, 194), shifted by 335 in x. The point (100, 40) is off the grid and maps to (-1,
		// -1). The (-1, -1) marker also passes through MapToPos unchanged.
		Assert.True(new Vector2(100, 194) == settings.MapToPos(new Vector2(2, 3)));
		Assert.True(new Vector2(2, 3) == settings.PosToMap(new Vector2(100, 194)));
		Assert.True(new Vector2(435, 194) == settings.HintMapToPos(new Vector2(2, 3)));
		Assert.True(new Vector2(-1, -1) == settings.PosToMap(new Vector2(100, 40)));
		Assert.True(new Vector2(-1, -1) == settings.MapToPos(new Vector2(-1, -1)));

		EngineHost.Reset();
		// At 640×1136 the cell size becomes 80, and every cell of the 8×10 grid must survive a
		// round trip from cell to position and back.
		Screen.SetResolution(640, 1136, true);
		BootScene.Create();
		settings = World.Settings;
		Assert.Equal(80f, settings.gridCellSize);
		for (int x = 0; x < 8; x++) {
			for (int y = 0; y < 10; y++) {
				Vector2 cell = new Vector2(x, y);
				Assert.True(cell == settings.PosToMap(settings.MapToPos(cell)));
			}
		}
		// A point 60 below cell (0, 0)'s position falls off the grid.
		Assert.True(new Vector2(-1, -1) == settings.PosToMap(settings.MapToPos(new Vector2(0, 0)) - new Vector2(0, 60)));
	}

	[Fact]
	public void InstallIsSentOnceAndLevelTimeCountsFromTheLevelsLoad() {
		World.Boot();
		// The first boot sends four "/Installing" events, and a restart sends none, so the install
		// report is sent only once across restarts.
		Assert.Equal(4, Google.analytics.events.FindAll(e => e.StartsWith("/Installing")).Count);
		World.Boot();
		Assert.Equal(4, Google.analytics.events.FindAll(e => e.StartsWith("/Installing")).Count);

		// These 20 s pass before the level loads and must not be counted. World.Loaded then runs
		// 1.5 s and this test runs 10 s more, so the reported number after the last '|' is
		// expected to be between 10 and 12.
		World.Run(20f);
		World.Settings.playType = Settings.LevelPlayType.NORMAL;
		SceneManager.DefaultManager.LoadScene("LevelPlay");
		World.Loaded();
		World.Run(10f);
		AnaliticsLightBreeze.analitics.CompleteLevelPlayAnalitics();
		string sent = Google.analytics.events[Google.analytics.events.Count - 1];
		Assert.StartsWith("/Time_In_Playing", sent);
		int seconds = int.Parse(sent.Substring(sent.LastIndexOf('|') + 1));
		Assert.InRange(seconds, 10, 12);
	}
}
