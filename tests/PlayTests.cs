/*
 * Drives the play scene the way a player would, using the PlayScene helpers to place, turn, colour
 * and remove pieces, then checks the map, the drawn pieces and beams, the saved results and the
 * scene changes. The constructor resets and boots World and registers the PlayScene builder under
 * both "LevelPlay" and "Constructor", so editor loads get the same board. Level reads a pack 1
 * resource text and Play starts it in NORMAL play. UserLevel copies level 10 into a user level and
 * opens it in the editor. Saved reads results back from the encrypted prefs, and Beams gathers the
 * drawn beams of the board.
 */
using System;
using System.IO;
using GameLogic;
using UnityEngine;
using Xunit;

// The play scene driven as the player would: pieces dragged, turned and coloured, levels completed,
// the pause, solution and result menus, the tutorials and the pack's end.
public class PlayTests {
	public PlayTests() {
		World.Reset();
		World.Boot();
		PlayScene.Register();
		PlayScene.Register("Constructor");
	}

	static string Level(int number) {
		return ((TextAsset)Resources.Load("level_for_play/pack_1/pack1_" + number, typeof(TextAsset))).text;
	}

	static PlayScene Play(int level) {
		return PlayScene.Play(level, Level(level));
	}

	/// <summary>
	/// Writes level 10's text to "mine.data" in the user-level directory, adds it to the user-level
	/// list and saves that list, so that a later UserLevelsMainData.Load sees it. EDIT play and the
	/// level data are set before Constructor loads, so that scene edits this level.
	/// </summary>
	static UserLevelData UserLevel() {
		UserLevelData level = new UserLevelData { path = Path.Combine(UserLevelsMainData.GetDirectory(), "mine.data") };
		File.WriteAllText(level.path, Level(10));
		FileManager.userLevelsData.userLevels.Add(level);
		FileManager.userLevelsData.Save();
		World.Settings.playType = Settings.LevelPlayType.EDIT;
		World.Settings.currentLevelData = level;
		SceneManager.DefaultManager.LoadScene("Constructor");
		World.Loaded();
		return level;
	}

	static string Saved(string key) {
		return EncryptedPlayerPrefs.GetString(key);
	}

	/// <summary>
	/// Keeps only line renderers whose first point lies left of Screen.width. Beams drawn for the
	/// hint view, which is one screen to the right, are therefore not counted.
	/// </summary>
	static LineRenderer[] Beams(PlayScene scene) {
		return Array.FindAll(scene.player.GetComponentsInChildren<LineRenderer>(), b => b.positions[0].x < Screen.width);
	}

	[Fact]
	public void ABuiltInLevelIsDrawnWithItsPiecesAtTheirCellsAndItsBeams() {
		// Level 17 is used because it holds a beam into a teleport, a beam out of one and a free
		// beam.
		PlayScene scene = Play(17);
		Settings settings = World.Settings;
		GameMap map = scene.player.map;
		int pieces = 0;
		foreach (ShemeComponent part in map.map) {
			if (part != null) {
				Vector3 place = scene.At((int)part.position.x, (int)part.position.y).transform.position;
				// Each piece is drawn at its cell's screen position at depth 20.
				Assert.True(new Vector3(settings.MapToPos(part.position).x, settings.MapToPos(part.position).y, 20) == place);
				pieces++;
			}
		}
		// The count of drawn pieces equals the count of occupied cells, so nothing is drawn twice
		// or left over.
		Assert.Equal(pieces, UnityEngine.Object.FindObjectsOfType(typeof(GraphicsComponent)).Length);

		// A beam into a teleport, one out of the other, and a free one.
		Assert.Contains(map.lines, l => l.endComponent is Teleport);
		Assert.Contains(map.lines, l => l.startComponent is Teleport);
		Assert.Contains(map.lines, l => l.endComponent == null);
		LineRenderer[] beams = Beams(scene);
		// Each logical line has exactly one drawn beam, matched below by its start point and
		// colour.
		Assert.Equal(map.lines.Count, beams.Length);
		foreach (LaserLineLogic line in map.lines) {
			LineRenderer beam = Array.Find(beams, b => (Vector2)b.positions[0] == settings.MapToPos(line.startPoint) && b.startColor == line.color._color);
			Vector2 end = beam.positions[1];
			if (line.endComponent != null) {
				Assert.True(end == settings.MapToPos(line.endPoint));
			}
			else {
				Assert.True(Vector2.Angle(line.direction, end - settings.MapToPos(line.startPoint)) < 0.01f);
				// On the grid's border: as far from its middle as its half width or half height.
				float halfWidth = 4 * settings.gridCellSize, halfHeight = 5 * settings.gridCellSize;
				// The grid spans 8 by 10 cells around its middle. Dividing each offset by the half
				// size gives 1 on the border. For example, an end on the right edge gives
				// dx/halfWidth = 1 while dy/halfHeight ≤ 1, so the larger ratio is 1.
				float dx = Mathf.Abs(end.x - settings.offsetGridFromLeft - halfWidth), dy = Mathf.Abs(end.y - settings.offsetGridFromDown - halfHeight);
				Assert.True(Mathf.Abs(Mathf.Max(dx / halfWidth, dy / halfHeight) - 1) < 0.0001f);
			}
		}
	}

	[Fact]
	public void AMirrorFromTheDockIsPlacedRemovedByADoubleTapAndLostOffTheGrid() {
		PlayScene scene = Play(1);
		GameMap map = scene.player.map;
		LaserLineLogic beam = map.lines[0];
		// The stock is read before the drag so that the placement and the removal can be checked
		// as −1 and back.
		int stock = map.availableComponentBalance[Mirror.Name()];
		PlayScene.Drag(World.Point(scene.mirrors.currentCollider), PlayScene.Cell(2, 3));
		World.Run(0.1f);
		Assert.IsType<Mirror>(map[2, 3]);
		Assert.Equal(stock - 1, map.availableComponentBalance[Mirror.Name()]);
		Assert.Equal((stock - 1).ToString(), scene.mirrors.balanceIndicator.text);
		GraphicsComponent mirror = scene.At(2, 3);
		Assert.True(PlayScene.Cell(2, 3) == (Vector2)mirror.transform.position);
		// The first beam now ends at the new mirror, and a drawn beam ends at that cell.
		Assert.True(beam.endComponent == map[2, 3]);
		Assert.Contains(Beams(scene), b => (Vector2)b.positions[1] == PlayScene.Cell(2, 3));

		PlayScene.DoubleTap(mirror.currentCollider);
		Assert.Null(map[2, 3]);
		// Unity's equality reports a destroyed object as null, so this checks that the double tap
		// destroyed the drawn mirror.
		Assert.True(mirror == null);
		Assert.Equal(stock, map.availableComponentBalance[Mirror.Name()]);
		Assert.Null(beam.endComponent);
		Assert.DoesNotContain(Beams(scene), b => (Vector2)b.positions[1] == PlayScene.Cell(2, 3));

		// Row 12 lies beyond the grid's ten rows, so the dropped mirror is discarded. Its stock is
		// not spent and no MirrorScript remains.
		PlayScene.Drag(World.Point(scene.mirrors.currentCollider), PlayScene.Cell(3, 12));
		Assert.Equal(stock, map.availableComponentBalance[Mirror.Name()]);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(MirrorScript)));
	}

	[Fact]
	public void PiecesTurnTakeAColourAndLockAsTheMapSays() {
		PlayScene scene = Play(10);
		GameMap map = scene.player.map;
		PlayScene.Drag(World.Point(scene.prisms.currentCollider), PlayScene.Cell(3, 5));
		Prism prism = (Prism)map[3, 5];
		// A new prism on this level has two outputs and starts locked; the padlock dock toggles
		// the lock off.
		Assert.Equal(2, prism.outputLaserLines.Count);
		Assert.True(prism.isLocked);
		World.Tap(scene.padlock.currentCollider);
		Assert.False(prism.isLocked);
		// A drag from beside an output turns it to the nearest step, and the halo snaps there.
		Vector2 from = PlayScene.Cell(3, 5) + 30 * new Vector2(1, 1).normalized;
		// The end point lies 0.17 rad (about 9.7°) above the right, so the output snaps to
		// Vector2.right.
		PlayScene.Drag(from, PlayScene.Cell(3, 5) + 30 * new Vector2(Mathf.Cos(0.17f), Mathf.Sin(0.17f)));
		Assert.Contains(prism.outputLaserLines, l => l.direction == Vector2.right);
		Assert.Equal(292.5f, scene.At(3, 5).halo.transform.eulerAngles.z, 2);

		// The green beam from the right turned up into the prism, which now mixes yellow.
		PlayScene.Drag(World.Point(scene.mirrors.currentCollider), PlayScene.Cell(3, 2));
		// Turn drags around the mirror; afterwards both the logical normal and the drawn rotation
		// match 225°.
		scene.Turn(3, 2, 225);
		Assert.True(Mirror.AngleToNormal(225) == ((Mirror)map[3, 2]).mirrorNormal);
		Assert.True(Mathf.Abs(scene.At(3, 2).transform.eulerAngles.z - 225) < 0.01f);
		Assert.True(map[3, 2].outputLaserLines[0].endComponent == prism);

		// The mixed beam keeps the turned direction until it is turned up to the target.
		Assert.False(map.isCurrentMapCompleted);
		// The prism is selected and given 0.3 s before the drag. The drag from the right back to
		// the 45° point turns the yellow output to (1, 1) and completes the level.
		World.Tap(scene.At(3, 5).currentCollider);
		World.Run(0.3f);
		PlayScene.Drag(PlayScene.Cell(3, 5) + 30 * Vector2.right, from);
		Assert.Contains(prism.outputLaserLines, l => l.direction == new Vector2(1, 1).normalized && l.color == RGBColor.YELLOW);
		Assert.True(map.isCurrentMapCompleted);

		// In the editor the laser turns and any piece takes a colour of the dock.
		UserLevel();
		// UserLevel loads a new scene, so the current scene and map are fetched again.
		scene = PlayScene.current;
		map = scene.player.map;
		Laser laser = (Laser)map[0, 5];
		World.Tap(scene.At(0, 5).currentCollider);
		World.Run(0.3f);
		// With the laser at (0, 5) selected, the drag swings from its right to directly above it,
		// so the laser and its beam point up.
		PlayScene.Drag(PlayScene.Cell(1, 5), PlayScene.Cell(1, 6), PlayScene.Cell(0, 6));
		Assert.True(Vector2.up == laser.laserDirection);
		Assert.True(laser.outputLaserLines[0].direction == Vector2.up);
		// The colour dock recolours the laser and its beam and marks the map as modified since it
		// was loaded.
		World.Tap(scene.colors.greenColorCollider);
		Assert.True(RGBColor.GREEN == laser.color);
		Assert.True(RGBColor.GREEN == laser.outputLaserLines[0].color);
		Assert.True(map.modifiedFromLastLoad);
	}

	[Fact]
	public void CompletingAPackLevelSavesProgressAndItsMenuGoesOnRetriesOrLists() {
		// With progress at 4, solving level 4 advances levelProgress to 5 and saves 3 stars, the
		// laser distance in "F" format and a score above 3000 under "pack|level" keys.
		EncryptedPlayerPrefs.SetString("levelProgress", "4");
		PlayScene scene = Play(4);
		scene.Solve();
		Assert.True(scene.player.map.isCurrentMapCompleted);
		Assert.Equal("5", Saved("levelProgress"));
		Assert.Equal("1", Saved("packProgress"));
		Assert.Equal("3", Saved("levelPlay|starRating|1|4"));
		Assert.Equal(scene.player.map.GetLaserDistance().ToString("F"), Saved("levelPlay|distance|1|4"));
		Assert.True(int.Parse(Saved("levelPlay|finalScore|1|4")) > 3000);
		World.Run(0.5f);
		Assert.True(scene.complete.Active);
		// Half a second after completion the results menu is shown with its bottom dock at y 0.
		Assert.Equal(Vector3.zero.y, scene.complete.bottomDock.transform.position.y);
		// Hiding the results after the count-up leaves the final score as it is.
		World.Run(5f);
		string score = scene.complete.onLevelPlayLine2.text;
		scene.complete.Active = false;
		World.Run(1.5f);
		Assert.Equal(score, scene.complete.onLevelPlayLine2.text);

		// Retry reloads the same level unsolved; after solving again, the menu button goes to the
		// level list.
		World.Tap(scene.complete.retryCollider);
		Assert.Equal("LevelPlay", World.Loaded());
		Assert.Equal(4, World.Settings.level_number);
		scene = PlayScene.current;
		Assert.False(scene.player.map.isCurrentMapCompleted);
		scene.Solve();
		World.Tap(scene.complete.menuMenuCollider);
		Assert.Equal("LevelPlayMenuSecond", World.Loaded());

		scene = Play(4);
		scene.Solve();
		// The button in shareMenuCollider loads the next level, 5, in NORMAL play with the pack1_5
		// resource text.
		World.Tap(scene.complete.shareMenuCollider);
		Assert.Equal("LevelPlay", World.Loaded());
		Assert.Equal(5, World.Settings.level_number);
		Assert.Equal(Settings.LevelPlayType.NORMAL, World.Settings.playType);
		Assert.Equal(((TextAsset)Resources.Load("level_for_play/pack_1/pack1_5", typeof(TextAsset))).text, World.Settings.currentLevelEncryptedData);
	}

	[Fact]
	public void PauseContinuesOrLeavesAndInTheEditorRenamesTheLevel() {
		// A single gameplay track: playing again after the menus must not hang picking the next one.
		SoundManager.DefaultManager.levelPlaySounds.RemoveAt(1);
		PlayScene scene = Play(2);
		AudioSource music = SoundManager.DefaultManager.audio;
		// Pausing stops the music and sets the back-button state. Continue closes the pause menu
		// and resumes the music.
		World.Tap(scene.pause.gameObject);
		World.Run(0.3f);
		Assert.True(scene.paused.pauseActivate);
		Assert.Equal(Settings.AndroidBackButtonState.PAUSE_ACTIVE, World.Settings.backButtonState);
		Assert.False(music.isPlaying);
		World.Tap(scene.paused.continueCollider);
		World.Run(0.3f);
		Assert.False(scene.paused.pauseActivate);
		Assert.True(music.isPlaying);

		// From the pause menu, level select goes to the level list and main menu goes to the main
		// menu.
		World.Tap(scene.pause.gameObject);
		World.Tap(scene.paused.levelSelectCollider);
		Assert.Equal("LevelPlayMenuSecond", World.Loaded());
		scene = Play(2);
		World.Tap(scene.pause.gameObject);
		World.Tap(scene.paused.mainMenuCollider);
		Assert.Equal("MainMenuScene", World.Loaded());

		UserLevelData level = UserLevel();
		scene = PlayScene.current;
		World.Tap(scene.pause.gameObject);
		// In the editor, the name button takes typed text. After the typing with true, the name is
		// in the level data and in the reloaded user-level list.
		World.Tap(scene.paused.inputLevelNameCollider);
		EngineHost.Type("Bridge", false);
		World.Run(0.1f);
		Assert.Equal("Bridge", scene.paused.inputLevelNameText.text);
		EngineHost.Type("Bridges", true);
		World.Run(0.1f);
		Assert.Equal("Bridges", level.name);
		Assert.Equal("Bridges", UserLevelsMainData.Load().userLevels[0].name);
		World.Tap(scene.paused.levelSelectCollider);
		// In the editor, level select goes to the editor's own menu instead of the level list.
		Assert.Equal("ConstructorMenu", World.Loaded());
	}

	[Fact]
	public void ASolutionShowsTheHintViewAndIsSpentOnceForTheLevel() {
		// With two solutions in stock, using one for level 3 leaves 1, owns "1|3", closes the shop
		// and moves the camera right by Screen.width + hintOffset after 1.1 s.
		EncryptedPlayerPrefs.SetString("hintCount", "2");
		PlayScene scene = Play(3);
		Camera camera = GameObject.FindWithTag("ObjectCamera").camera;
		float home = camera.transform.position.x;
		World.Tap(scene.hint.currentCollider);
		Assert.True(scene.shop.Activate);
		World.Tap(scene.shop.useSolution_Collider);
		World.Run(1.1f);
		Assert.False(scene.shop.Activate);
		Assert.Equal(home + Screen.width + World.Settings.hintOffset, camera.transform.position.x);
		Assert.Equal(1, SolutionManager.DefaultManager.GetCountAvaliableSolution());
		Assert.True(SolutionManager.DefaultManager.IsSolutionAvaliableForCode("1|3"));
		// A stored beam of the solution is drawn to its end cell.
		LaserLineLogic stored = scene.player.map.hintLines[0];
		LineRenderer beam = Array.Find(scene.player.GetComponentsInChildren<LineRenderer>(), b => (Vector2)b.positions[0] == World.Settings.HintMapToPos(stored.startPoint));
		Assert.Equal(World.Settings.HintMapToPos(stored.endPoint), (Vector2)beam.positions[1]);

		// A rightward swipe brings the camera home. Tapping the hint again on the owned level
		// skips the shop, spends nothing and returns to the hint view.
		PlayScene.Swipe(new Vector2(100, 240), new Vector2(300, 240));
		World.Run(1.1f);
		Assert.Equal(home, camera.transform.position.x);
		World.Tap(scene.hint.currentCollider);
		World.Run(1.1f);
		Assert.False(scene.shop.Activate);
		Assert.Equal(home + Screen.width + World.Settings.hintOffset, camera.transform.position.x);
		Assert.Equal(1, SolutionManager.DefaultManager.GetCountAvaliableSolution());

		// With none left the shop opens without its use button, and an unpaid purchase adds nothing.
		EncryptedPlayerPrefs.SetString("hintCount", "0");
		// The new scene has a new camera, so it is fetched again; its home position is compared
		// with the earlier one.
		scene = Play(4);
		camera = GameObject.FindWithTag("ObjectCamera").camera;
		World.Tap(scene.hint.currentCollider);
		Assert.True(scene.shop.Activate);
		Assert.False(scene.shop.useSolution_Button.gameObject.activeSelf);
		// No paid answer is set in this test. Tapping the 4-pack adds no solutions, leaves level 4
		// unowned and leaves the camera home.
		World.Tap(scene.shop.pack_4_Collider);
		World.Run(0.2f);
		Assert.Equal(0, SolutionManager.DefaultManager.GetCountAvaliableSolution());
		Assert.False(SolutionManager.DefaultManager.IsSolutionAvaliableForCode("1|4"));
		Assert.Equal(home, camera.transform.position.x);
	}

	[Fact]
	public void TheFirstLevelsTutorialShowsUntilTheLevelIsDone() {
		PlayScene scene = Play(1);
		// Two seconds let the tutorial appear with its text and hand. Solving the level destroys
		// it, which Unity's equality reports as null.
		World.Run(2);
		Tutorial_1_1 tutorial = (Tutorial_1_1)UnityEngine.Object.FindObjectOfType(typeof(Tutorial_1_1));
		Assert.Equal(LocalizeManager.GetWord("Drag & drop mirror"), tutorial.textTutorialLine1.text);
		Assert.True(tutorial.handFinger.renderer.enabled);
		scene.Solve();
		Assert.True(tutorial == null);
	}

	[Fact]
	public void ThePacksLastLevelCongratulatesAndSharingAsksForALoginThatIsRefused() {
		// Level 20 is the pack's last. Solving it sets packProgress to 2 and levelProgress back to
		// 1, and shows the pack congratulation centred on screen.
		EncryptedPlayerPrefs.SetString("levelProgress", "20");
		PlayScene scene = Play(20);
		scene.Solve();
		World.Run(1);
		Assert.Equal("2", Saved("packProgress"));
		Assert.Equal("1", Saved("levelProgress"));
		Assert.True(new Vector3(Screen.width / 2f, Screen.height / 2f, 0) == scene.congratulation.transform.position);
		Assert.Contains("First Light", scene.congratulation.congratulationsText2.text);

		int logins = 0;
		// Both share buttons fail their logins; the handlers count each failure. They are removed
		// in finally, so these static events carry nothing into other tests.
		Action<string> refused = delegate { logins++; };
		TwitterAndroidManager.loginDidFailEvent += refused;
		FacebookManager.loginFailedEvent += refused;
		try {
			World.Tap(scene.congratulation.twitterCollider);
			World.Tap(scene.congratulation.facebookCollider);
			World.Run(0.2f);
		}
		finally {
			TwitterAndroidManager.loginDidFailEvent -= refused;
			FacebookManager.loginFailedEvent -= refused;
		}
		// One refusal from each service, with no toast and no progress dialog shown.
		Assert.Equal(2, logins);
		Assert.Null(EtceteraAndroid.lastToast);
		Assert.False(EtceteraAndroid.progressDialogShown);

		// Past the last pack, Next goes back to the list.
		World.Tap(scene.complete.shareMenuCollider);
		Assert.Equal("LevelPlayMenuSecond", World.Loaded());
	}

	[Fact]
	public void AReplayKeepsTheBetterResultsAndTheProgressAhead() {
		// Seeds a 1-star rating, a distance, a score and progress 9 for level 2. The replay earns
		// 2 stars, which are saved, while the seeded distance, score and progress stay as they
		// were.
		EncryptedPlayerPrefs.SetString("levelProgress", "9");
		EncryptedPlayerPrefs.SetString("levelPlay|starRating|1|2", "1");
		EncryptedPlayerPrefs.SetString("levelPlay|distance|1|2", "0.50");
		EncryptedPlayerPrefs.SetString("levelPlay|finalScore|1|2", "99999");
		PlayScene scene = Play(2);
		// A spare mirror in a corner costs a star.
		PlayScene.Drag(World.Point(scene.mirrors.currentCollider), PlayScene.Cell(7, 0));
		scene.Solve();
		World.Run(0.5f);
		Assert.True(scene.complete.Active);
		Assert.Equal("2", Saved("levelPlay|starRating|1|2"));
		Assert.Equal("0.50", Saved("levelPlay|distance|1|2"));
		Assert.Equal("99999", Saved("levelPlay|finalScore|1|2"));
		Assert.Equal("9", Saved("levelProgress"));
	}

	[Fact]
	public void TheBackKeyPausesThenLeavesAndOnTheResultsGoesToTheList() {
		PlayScene scene = Play(5);
		// The first back key pauses and the second leaves for the level list. On the results
		// screen a single back key goes to the list without pausing.
		EngineHost.PressKey(KeyCode.Escape);
		Assert.True(scene.paused.pauseActivate);
		EngineHost.PressKey(KeyCode.Escape);
		Assert.Equal("LevelPlayMenuSecond", World.Loaded());

		scene = Play(5);
		scene.Solve();
		World.Run(0.5f);
		EngineHost.PressKey(KeyCode.Escape);
		Assert.False(scene.paused.pauseActivate);
		Assert.Equal("LevelPlayMenuSecond", World.Loaded());
	}

	[Fact]
	public void APieceIsRefusedOnATakenCellAndTheDockEmptiesWithItsStock() {
		PlayScene scene = Play(1);
		GameMap map = scene.player.map;
		Vector2 dock = World.Point(scene.mirrors.currentCollider);
		// (2, 0) is taken on level 1, so the drop is refused: the stock stays 2 and no mirror is
		// drawn.
		PlayScene.Drag(dock, PlayScene.Cell(2, 0));
		Assert.Equal(2, map.availableComponentBalance[Mirror.Name()]);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(MirrorScript)));

		// Two drops spend the whole stock. The dock shows 0 and hides its collider, so a third
		// drag places nothing.
		PlayScene.Drag(dock, PlayScene.Cell(5, 5));
		PlayScene.Drag(dock, PlayScene.Cell(6, 6));
		World.Run(0.1f);
		Assert.Equal("0", scene.mirrors.balanceIndicator.text);
		Assert.False(scene.mirrors.currentCollider.activeSelf);
		PlayScene.Drag(dock, PlayScene.Cell(4, 4));
		Assert.Null(map[4, 4]);
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(MirrorScript)).Length);

		// The selected mirror moved onto the laser is lost, and its stock given back.
		PlayScene.Drag(PlayScene.Cell(6, 6), PlayScene.Cell(2, 0));
		World.Run(0.1f);
		Assert.Null(map[6, 6]);
		Assert.Equal(1, map.availableComponentBalance[Mirror.Name()]);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(MirrorScript)));
		Assert.True(scene.mirrors.currentCollider.activeSelf);
	}

	[Fact]
	public void BoughtUnlimitedSolutionsShowEachLevelsHintWithoutTheShop() {
		InAppBilling.AnswerPaidForTest(true);
		PlayScene scene = Play(3);
		World.Tap(scene.hint.currentCollider);
		// With payment answered, the unlimited pack sets the count to -1, shown as ∞. It closes
		// the shop, turns on hint mode and owns "1|3".
		World.Tap(scene.shop.pack_Unlimited_Collider);
		World.Run(0.2f);
		Assert.Equal(-1, SolutionManager.DefaultManager.GetCountAvaliableSolution());
		Assert.Equal("You have \u221e solutions", scene.shop.youHave_Text.text);
		Assert.False(scene.shop.Activate);
		Assert.True(scene.hint.hintModeActivated);
		Assert.True(SolutionManager.DefaultManager.IsSolutionAvaliableForCode("1|3"));

		// On the next level, the hint tap skips the shop and owns "1|4" directly.
		scene = Play(4);
		World.Tap(scene.hint.currentCollider);
		Assert.False(scene.shop.Activate);
		Assert.True(scene.hint.hintModeActivated);
		Assert.True(SolutionManager.DefaultManager.IsSolutionAvaliableForCode("1|4"));
	}
}
