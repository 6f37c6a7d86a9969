/*
 * Drives the user-level menu, the share and download forms, the level editor and level removal
 * through a booted World whose scenes are built by delegates. Each test instance resets the World,
 * starts a LevelServer and points the default web proxy at its port, boots, and registers a
 * builder for each scene; Dispose stops the server. The ConstructorMenu builder rebuilds the menu
 * and stores it in the menu field on every load, so tests call OpenMenu before touching menu.
 * Levels are put on disk with SolvedLevel, and assertions check in-memory objects as well as lists
 * and maps reloaded from disk.
 */
using System;
using System.IO;
using System.Net;
using GameLogic;
using UnityEngine;
using Xunit;

// The user-level list: creating, sharing, downloading by code or link, removing; the level server
// stand-in is reached through the HTTP proxy setting.
public class ConstructorTests : IDisposable {
	/// <summary>
	/// One server per test instance; its Port is what the default web proxy points at, so the
	/// game's web requests go to it.
	/// </summary>
	readonly LevelServer server;
	/// <summary>
	/// Assigned by the ConstructorMenu scene builder each time that scene loads, and null until
	/// then.
	/// </summary>
	ConstructMenuInitializer menu;

	public ConstructorTests() {
		World.Reset();
		server = LevelServer.Start(0);
		// Every WebRequest that uses the default proxy now goes to the local server, which is how
		// sharing and downloading reach it.
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Port);
		World.Boot();
		// Each scene load runs the delegate stored under its name. Constructor and LevelPlay get
		// empty builders so that loading them succeeds. The editing test wraps the Constructor
		// builder to add its own button.
		EngineHost.scenes["ConstructorMenu"] = delegate { menu = Menu(); };
		EngineHost.scenes["Constructor"] = delegate { };
		EngineHost.scenes["LevelPlay"] = delegate { };
	}

	public void Dispose() {
		server.Stop();
	}

	/// <summary>
	/// Builds the menu's object graph by hand: a camera, the menu script, a drag collider on layer
	/// 8 with a BoxCollider, both forms, and a user-level button used as the prefab. Each tappable
	/// collider gets coordinates through World.Button so that World.Tap can reach it.
	/// </summary>
	static ConstructMenuInitializer Menu() {
		World.ObjectCamera();
		ConstructMenuInitializer menu = World.Script<ConstructMenuInitializer>();
		menu.dragCollider.layer = 8;
		menu.dragCollider.AddComponent<BoxCollider>();
		menu.downloadForm = World.Script<DownloadForm>();
		menu.shareForm = World.Script<ShareForm>();
		// The prefab's three colliders are placed 40 apart vertically, so a tap on one does not
		// land on another.
		UserLevelButton button = World.Script<UserLevelButton>(true);
		World.Button(button.playEditCollider, 0, 40);
		World.Button(button.shareCollider, 0, 0);
		World.Button(button.removeCollider, 0, -40);
		menu.userLevelButtonPrefab = button.gameObject;
		World.Button(menu.createButtonCollider, 100, 450);
		World.Button(menu.downloadButtonCollider, 200, 450);
		World.Button(menu.downloadForm.inputCodeCollider, 100, -700);
		World.Button(menu.downloadForm.downloadCollider, 200, -700);
		World.Button(menu.shareForm.shareCollider, 800, -700);
		return menu;
	}

	/// <summary>
	/// Loading the scene runs the menu builder, which refreshes the menu field. Returns the loaded
	/// scene's name.
	/// </summary>
	static string OpenMenu() {
		SceneManager.DefaultManager.LoadScene("ConstructorMenu");
		return World.Loaded();
	}

	// A level of the user's list, solved in a test, with a picture beside it.
	static UserLevelData SolvedLevel(string name) {
		// The map puts a red laser at (0,5) pointing right and a red target at (6,5) on the same
		// row, so the beam reaches the target and the level counts as solved. The mirror stock is
		// 1.
		UserLevelData level = new UserLevelData { name = name, shareEnable = true };
		// The picture's path is always this path with ".data" replaced by ".png"; every test here
		// finds pictures that way.
		level.path = Path.Combine(UserLevelsMainData.GetDirectory(), name + ".data");
		GameMapSaveLoad save = new GameMapSaveLoad();
		save.map.Add(new ShemeComponentXMLData { name = "l", x = 0, y = 5, color = "r", xDirection = 1 });
		save.map.Add(new ShemeComponentXMLData { name = "t", x = 6, y = 5, color = "r" });
		save.mirrorBalance = 1;
		save.Save(level.path);
		// The picture is 4 pixels wide. The download test checks for that width to tell that the
		// fetched picture is this one.
		File.WriteAllBytes(level.path.Replace(".data", ".png"), new Texture2D(4, 3).EncodeToPNG());
		// The entry is appended and the list is saved, so userLevels[0] on a reloaded list is the
		// first level created in the test.
		FileManager.userLevelsData.userLevels.Add(level);
		FileManager.userLevelsData.Save();
		return level;
	}

	/// <summary>
	/// Matches buttons to levels by reference on userLevelData. Returns null when no live button
	/// holds the level, which the removal test uses to check that a button was destroyed.
	/// </summary>
	static UserLevelButton ButtonOf(UserLevelData level) {
		foreach (UserLevelButton button in UnityEngine.Object.FindObjectsOfType(typeof(UserLevelButton))) {
			if (button.userLevelData == level) {
				return button;
			}
		}
		return null;
	}

	[Fact]
	public void CreatingALevelSavesAnEmptyLevelAndOpensTheConstructor() {
		OpenMenu();
		World.Tap(menu.createButtonCollider);
		Assert.Equal("Constructor", World.Loaded());
		// The create button made this entry, and the Constructor scene opened in EDIT mode with it
		// as the current level.
		UserLevelData level = World.Settings.currentLevelData;
		Assert.Equal(Settings.LevelPlayType.EDIT, World.Settings.playType);
		Assert.Empty(GameMapSaveLoad.Load(level.path).map);
		Assert.False(level.downloaded);
		Assert.Equal(level.path, UserLevelsMainData.Load().userLevels[0].path);
		Assert.Equal(1, World.Settings.user_levels_number);
	}

	[Fact]
	public void SharingUploadsTheLevelAndKeepsItsCode() {
		UserLevelData level = SolvedLevel("bright");
		OpenMenu();
		World.Tap(ButtonOf(level).shareCollider);
		// The short run lets the share form finish opening before its state is checked.
		World.Run(0.2f);
		Assert.True(menu.shareForm.active);
		Assert.Equal("bright", menu.shareForm.levelNameText.text);
		World.Tap(menu.shareForm.shareCollider);
		// The run gives the upload to the local server time to finish. The code then has 5
		// characters and is kept in memory, in the form and in the saved list.
		World.Run(0.3f);
		Assert.Equal(5, level.levelCode.Length);
		Assert.True(level.isShared);
		Assert.Equal(level.levelCode, menu.shareForm.levelCodeText.text);
		Assert.Equal(level.levelCode, UserLevelsMainData.Load().userLevels[0].levelCode);

		string code = level.levelCode;
		// Sharing an already shared level again leaves its code unchanged.
		World.Tap(menu.shareForm.shareCollider);
		World.Run(0.3f);
		Assert.Equal(code, level.levelCode);

		UserLevelData offline = SolvedLevel("dark");
		// With reachability set to NotReachable, sharing the second level ends in ShareManager's
		// ERROR status. The level keeps an empty code and is not marked shared, and an alert is
		// raised.
		Application.internetReachability = NetworkReachability.NotReachable;
		// The form's level is swapped directly instead of through a row's share button.
		menu.shareForm.currentUserlevelData = offline;
		World.Tap(menu.shareForm.shareCollider);
		World.Run(0.3f);
		Assert.Equal(ShareManager.DownloadStatus.ERROR, ShareManager.DefaultManager.status);
		Assert.Equal(string.Empty, offline.levelCode);
		Assert.False(offline.isShared);
		Assert.NotNull(EtceteraAndroid.alert);
	}

	[Fact]
	public void ALevelIsEditedThenTestedAndItsSolutionMakesItShareable() {
		ConstructorTestLevel tester = null;
		PlayScene.Register("Constructor");
		PlayScene.Register("LevelPlay");
		// Wraps whatever builder Constructor has at this point, so the original runs first and
		// then adds the ConstructorTestLevel button at (300,460).
		Action constructor = EngineHost.scenes["Constructor"];
		EngineHost.scenes["Constructor"] = delegate {
			constructor();
			tester = World.Script<ConstructorTestLevel>();
			World.Button(tester.collider, 300, 460);
		};
		UserLevelData level = SolvedLevel("built");
		// The start level has share disabled. Its target is dropped (map index 1), leaving only
		// the laser, and its picture is deleted, so the test can see both being rewritten.
		level.shareEnable = false;
		GameMapSaveLoad start = GameMapSaveLoad.Load(level.path);
		start.map.RemoveAt(1);
		start.Save(level.path);
		File.Delete(level.path.Replace(".data", ".png"));
		World.Settings.currentLevelData = level;
		World.Settings.playType = Settings.LevelPlayType.EDIT;
		SceneManager.DefaultManager.LoadScene("Constructor");
		World.Loaded();

		// A target dragged from the editor's dock onto the board.
		TargetMenuScript targets = PlayScene.current.Dock<TargetMenuScript>();
		EngineHost.Frame();
		// The target from the dock is dropped at cell (3,9). That cell lies above (3,5), where the
		// later mirror turns the beam upward.
		PlayScene.Drag(World.Point(targets.currentCollider), PlayScene.Cell(3, 9));
		Assert.IsType<Target>(PlayScene.current.player.map[3, 9]);
		World.Run(1);
		// Testing saves the edited map (laser and target, 2 pieces) and a new picture, then opens
		// LevelPlay in TESTING mode. Share stays disabled until the level is solved.
		World.Tap(tester.collider);
		Assert.Equal("LevelPlay", World.Loaded());
		Assert.Equal(Settings.LevelPlayType.TESTING, World.Settings.playType);
		Assert.Equal(2, GameMapSaveLoad.Load(level.path).map.Count);
		Assert.True(File.Exists(level.path.Replace(".data", ".png")));
		Assert.False(level.shareEnable);

		// A mirror at (3,5) on the laser's row sends the beam up to the target. Solving saves the
		// mirror as a hint, stores the stock values asserted below and enables sharing in the
		// saved list.
		PlayScene.Drag(World.Point(PlayScene.current.mirrors.currentCollider), PlayScene.Cell(3, 5));
		World.Run(1);
		Assert.True(PlayScene.current.player.map.isCurrentMapCompleted);
		GameMapSaveLoad solved = GameMapSaveLoad.Load(level.path);
		Assert.Contains(solved.hintMap, c => c.name == "m" && c.x == 3 && c.y == 5);
		Assert.Equal(3, solved.mirrorBalance);
		Assert.Equal(2, solved.prismBalance);
		Assert.True(UserLevelsMainData.Load().userLevels[0].shareEnable);

		// The complete screen's edit button returns to the Constructor in EDIT mode.
		World.Tap(PlayScene.current.complete.editMenuCollider);
		Assert.Equal("Constructor", World.Loaded());
		Assert.Equal(Settings.LevelPlayType.EDIT, World.Settings.playType);
	}

	/// <summary>
	/// Shares a new level through ShareManager with that level as current, waits for the upload,
	/// then removes the local copy so the download tests start with an empty list. Returns the
	/// server's code.
	/// </summary>
	string Upload(string name) {
		UserLevelData level = SolvedLevel(name);
		World.Settings.currentLevelData = level;
		ShareManager.DefaultManager.ShareLevel();
		World.Run(0.3f);
		FileManager.RemoveUserLevel(level);
		return level.levelCode;
	}

	[Fact]
	public void DownloadingByCodeFetchesThePictureAndPlaysTheLevel() {
		string code = Upload("shared");
		OpenMenu();
		World.Tap(menu.downloadButtonCollider);
		Assert.True(menu.downloadForm.active);
		// Opening the download form also records an opened URL.
		Assert.Contains("http://lightbreeze.studio.example/levels/", EngineHost.openedUrls);

		World.Tap(menu.downloadForm.inputCodeCollider);
		// Three lower-case characters are rejected at once with the "Wrong Code Entered" alert,
		// and nothing is added.
		EngineHost.Type(code.Substring(0, 3).ToLower(), false);
		EngineHost.Frame();
		World.Tap(menu.downloadForm.downloadCollider);
		Assert.Equal(LocalizeManager.GetWord("Wrong Code Entered"), EtceteraAndroid.alert[0]);
		Assert.Empty(FileManager.userLevelsData.userLevels);

		World.Tap(menu.downloadForm.inputCodeCollider);
		// A five-character code the server does not know fails after the request with the "Level
		// Download Failed" alert.
		EngineHost.Type("QQQQQ", false);
		EngineHost.Frame();
		World.Tap(menu.downloadForm.downloadCollider);
		World.Run(0.3f);
		Assert.Equal(LocalizeManager.GetWord("Level Download Failed"), EtceteraAndroid.alert[0]);
		Assert.Empty(FileManager.userLevelsData.userLevels);

		World.Tap(menu.downloadForm.inputCodeCollider);
		// Typed in lower case, the full code shows in the field exactly as the server's code.
		EngineHost.Type(code.ToLower(), false);
		EngineHost.Frame();
		Assert.Equal(code, menu.downloadForm.levelCodeText.text);
		World.Tap(menu.downloadForm.downloadCollider);
		Assert.Equal("LevelPlay", World.Loaded());
		UserLevelData level = World.Settings.currentLevelData;
		Assert.Equal(Settings.LevelPlayType.DOWNLOAD, World.Settings.playType);
		Assert.True(level.downloaded);
		Assert.Equal("shared", level.name);
		Assert.Equal(code, level.levelCode);
		Assert.Equal(2, GameMapSaveLoad.Load(level.path).map.Count);
		// The picture comes over HTTP in the background; frames run until it is saved.
		for (int i = 0; i < 400 && !File.Exists(level.path.Replace(".data", ".png")); i++) {
			EngineHost.Frame();
			System.Threading.Thread.Sleep(5);
		}
		Texture2D picture = new Texture2D(1, 1);
		Assert.True(picture.LoadImage(File.ReadAllBytes(level.path.Replace(".data", ".png"))));
		Assert.Equal(4, picture.width);

		// The same code again plays the copy already downloaded.
		OpenMenu();
		World.Tap(menu.downloadButtonCollider);
		World.Tap(menu.downloadForm.inputCodeCollider);
		EngineHost.Type(code, false);
		EngineHost.Frame();
		World.Tap(menu.downloadForm.downloadCollider);
		Assert.Equal("LevelPlay", World.Loaded());
		// A second download of the same code reuses the existing entry: the same object is played
		// and the list still holds one level.
		Assert.Same(level, World.Settings.currentLevelData);
		Assert.Single(FileManager.userLevelsData.userLevels);
	}

	[Fact]
	public void ALevelLinkDownloadsAndPlaysTheLevel() {
		string code = Upload("linked");
		URLDownloader downloader = GameObject.Find("URLDownloader").GetComponent<URLDownloader>();
		// A link that carries only two characters of the code raises an alert and adds nothing.
		downloader.HandleURL("lbreeze://d" + code.Substring(0, 2));
		Assert.NotNull(EtceteraAndroid.alert);
		Assert.Empty(FileManager.userLevelsData.userLevels);

		// A scheme in mixed case with a lower-case code is still accepted; the level is
		// downloaded, saved under its shared name and played in DOWNLOAD mode.
		downloader.HandleURL("LBreeze://d" + code.ToLower());
		Assert.Equal("LevelPlay", World.Loaded());
		Assert.Equal(Settings.LevelPlayType.DOWNLOAD, World.Settings.playType);
		Assert.Equal(code, World.Settings.currentLevelData.levelCode);
		Assert.Equal("linked", FileManager.userLevelsData.userLevels[0].name);
	}

	[Fact]
	public void ARowDraggedALittleSettlesOnTheNextLevel() {
		SolvedLevel("one");
		SolvedLevel("two");
		UserLevelData third = SolvedLevel("three");
		// The menu opens centred on the third level.
		World.Settings.user_levels_number = 3;
		OpenMenu();
		Vector2 start = World.Point(menu.dragCollider);
		// A 30-unit drag to the right in three steps, then release. After a second of settling,
		// the menu is centred on level 2, and the third level's row sits one step right of the
		// centre, 170 units past Screen.width / 2.
		menu.dragRecognizer.RaiseDragBegin(start);
		menu.dragRecognizer.RaiseDragMove(start + new Vector2(10, 0));
		menu.dragRecognizer.RaiseDragMove(start + new Vector2(20, 0));
		menu.dragRecognizer.RaiseDragEnd(start + new Vector2(30, 0));
		World.Run(1f);
		Assert.Equal(2, World.Settings.user_levels_number);
		Assert.Equal(Screen.width / 2f + 170, ButtonOf(third).transform.position.x, 2);
	}

	[Fact]
	public void RemovingALevelDeletesItsFilesAndEntry() {
		UserLevelData kept = SolvedLevel("kept");
		UserLevelData gone = SolvedLevel("gone");
		OpenMenu();
		// Removal deletes the data file, the picture and the list entry at once. The button is
		// gone after the half-second run.
		World.Tap(ButtonOf(gone).removeCollider);
		Assert.False(File.Exists(gone.path));
		Assert.False(File.Exists(gone.path.Replace(".data", ".png")));
		Assert.True(File.Exists(kept.path));
		Assert.Equal(new[] { kept.path }, UserLevelsMainData.Load().userLevels.ConvertAll(l => l.path).ToArray());
		World.Run(0.5f);
		Assert.Null(ButtonOf(gone));
		Assert.Equal(1, ButtonOf(kept).number);
	}

	[Fact]
	public void LevelEditorManagerRewritesTheStockOfAnExistingLevelFile() {
		UserLevelData level = SolvedLevel("edited");
		LevelEditorManager editor = new GameObject("LevelEditorManager").AddComponent<LevelEditorManager>();
		// The path the editor uses is folder + filePath, so filePath starts with "/".
		editor.folder = Path.GetDirectoryName(level.path);
		editor.filePath = "/missing.data";
		editor.mirrorCount = 4;
		editor.prismCount = 2;
		// Setting process makes the next frame do the rewrite. With a missing file name, no file
		// is created.
		editor.process = true;
		EngineHost.Frame();
		Assert.False(File.Exists(editor.folder + editor.filePath));

		// With an existing file, the next frame rewrites only the stock to 4 mirrors and 2 prisms
		// and leaves both pieces in place.
		editor.filePath = "/" + Path.GetFileName(level.path);
		EngineHost.Frame();
		GameMapSaveLoad save = GameMapSaveLoad.Load(level.path);
		Assert.Equal(4, save.mirrorBalance);
		Assert.Equal(2, save.prismBalance);
		Assert.Equal(2, save.map.Count);
	}
}
