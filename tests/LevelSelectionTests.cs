/*
 * Drives the pack pager and the level list through scene loads, drags, taps and the back key. It
 * checks that every shipped pack 1 level is completed by its hint, and it exercises the solution
 * counter. Each scene test registers a builder in EngineHost.scenes, so that LoadScene creates the
 * menu from placeholder parts. World.Loaded then reports which scene ended up loaded. Progress,
 * ratings and solution stock are seeded through EncryptedPlayerPrefs keys such as
 * "levelPlay|starRating|pack|level", so each menu reads them when it is built.
 */
using System.Collections.Generic;
using GameLogic;
using UnityEngine;
using Xunit;

// The pack pager, the level list, the shipped levels and the solutions the player can spend.
public class LevelSelectionTests {
	/// <summary>
	/// xUnit builds a new instance for each Fact, so every test starts from a reset and booted
	/// World, and nothing from an earlier test reaches Boot.
	/// </summary>
	public LevelSelectionTests() {
		World.Reset();
		World.Boot();
	}

	/// <summary>
	/// Builds the pack pager from placeholder parts and returns it so the test can read its texts.
	/// The prefab button's collider is registered as a tappable button.
	/// </summary>
	static LevelPlayMenuInitializer PackMenu() {
		World.ObjectCamera();
		LevelPlayMenuInitializer menu = World.Script<LevelPlayMenuInitializer>();
		menu.pageIndicator = World.Script<PageIndicator>();
		menu.dragCollider.layer = 8;
		menu.dragCollider.AddComponent<BoxCollider>();
		menu.levelButtonPrefab = World.Script<LevelPackButton>(true);
		World.Button(menu.levelButtonPrefab._collider, 0, 0);
		return menu;
	}

	/// <summary>
	/// Searches every loaded LevelPackButton for the given pack number and returns null when no
	/// page has it.
	/// </summary>
	static LevelPackButton Page(int packNumber) {
		foreach (LevelPackButton page in Object.FindObjectsOfType(typeof(LevelPackButton))) {
			if (page.packNumber == packNumber) {
				return page;
			}
		}
		return null;
	}

	[Fact]
	public void PacksPastTheProgressAreLockedAndAnUnlockedOneOpensItsLevels() {
		LevelPlayMenuInitializer menu = null;
		// LoadScene runs this builder, which captures the menu in the local so later asserts can
		// reach it.
		EngineHost.scenes["LevelPlayMenu"] = delegate { menu = PackMenu(); };
		// Adds a second pack to the shared pack list. The finally removes index 1, which is this
		// pack as long as the list held exactly one pack before.
		FileManager.DefaultManager.playLevelPacks.Add(new PlayLevelPack { packName = "Second Pack", color = Color.green });
		try {
			// Pack 1 gets 3 stars for level 1 and 2 for level 7, so its counter reads 3 + 2 = 5.
			EncryptedPlayerPrefs.SetString("levelPlay|starRating|1|1", "3");
			EncryptedPlayerPrefs.SetString("levelPlay|starRating|1|7", "2");
			SceneManager.DefaultManager.LoadScene("LevelPlayMenu");
			World.Loaded();
			Assert.Equal("First Light", menu.packNameText.text);
			Assert.Equal("5/60", menu.starsCountText.text);
			// No pack progress is seeded, so the first pack is open and the second is padlocked.
			Assert.False(Page(1).padlock.activeSelf);
			Assert.True(Page(2).padlock.activeSelf);

			// A swipe to the left brings the second pack to the centre; it is locked.
			menu.dragRecognizer.RaiseDragBegin(new Vector2(250, 240));
			menu.dragRecognizer.RaiseDragMove(new Vector2(200, 240));
			menu.dragRecognizer.RaiseDragMove(new Vector2(100, 240));
			menu.dragRecognizer.RaiseDragEnd(new Vector2(90, 240));
			// Half a second lets the pager settle before pack_number and the texts are read.
			World.Run(0.5f);
			Assert.Equal(2, World.Settings.pack_number);
			Assert.Equal("Second Pack", menu.packNameText.text);
			Assert.Equal("0/60", menu.starsCountText.text);
			// A tap on the centred locked pack leaves the pack menu loaded.
			World.Tap(new Vector2(160, 240));
			Assert.Equal("LevelPlayMenu", World.Loaded());

			// BETA_BUILD opens every pack. It is cleared right after the check so that later loads
			// see normal locking.
			World.Settings.BETA_BUILD = true;
			SceneManager.DefaultManager.LoadScene("LevelPlayMenu");
			World.Loaded();
			Assert.False(Page(2).padlock.activeSelf);
			World.Settings.BETA_BUILD = false;

			// pack_number is set back so the reload centres the open first pack; its tap opens the
			// level list and keeps the pack number.
			World.Settings.pack_number = 1;
			SceneManager.DefaultManager.LoadScene("LevelPlayMenu");
			World.Loaded();
			World.Tap(new Vector2(160, 240));
			Assert.Equal("LevelPlayMenuSecond", World.Loaded());
			Assert.Equal(1, World.Settings.pack_number);

			SceneManager.DefaultManager.LoadScene("LevelPlayMenu");
			World.Loaded();
			// On the pack menu the back key returns to the main menu.
			EngineHost.PressKey(KeyCode.Escape);
			Assert.Equal("MainMenuScene", World.Loaded());
		}
		finally {
			FileManager.DefaultManager.playLevelPacks.RemoveAt(1);
		}
	}

	/// <summary>
	/// Creates twenty level buttons, five to a row at a 60-pixel pitch. Button i sits at (40 +
	/// 60·(i % 5), 100 + 60·(i / 5)), so button 7 is at (160, 160).
	/// </summary>
	static LevelPlayMenuSecondInitializer LevelMenu() {
		World.ObjectCamera();
		LevelPlayMenuSecondInitializer menu = World.Script<LevelPlayMenuSecondInitializer>();
		menu.levelPackButonIndicator = World.Script<LevelPackButtonSecondMenu>(true).gameObject;
		menu.levelButtons = new List<LevelSelectButton>();
		for (int i = 0; i < 20; i++) {
			LevelSelectButton button = World.Script<LevelSelectButton>();
			button.gameObject.AddComponent<RageSpline>();
			World.Button(button._collider, 40 + 60 * (i % 5), 100 + 60 * (i / 5));
			menu.levelButtons.Add(button);
		}
		return menu;
	}

	[Fact]
	public void LevelsUpToTheProgressAreOpenAndATapLoadsTheLevel() {
		LevelPlayMenuSecondInitializer menu = null;
		EngineHost.scenes["LevelPlayMenuSecond"] = delegate { menu = LevelMenu(); };
		// levelProgress 3 opens buttons 0 to 2 (levels 1 to 3) and leaves button 3 locked. Level 2
		// gets 2 stars, a distance, and a bought solution under its code "1|2".
		EncryptedPlayerPrefs.SetString("levelProgress", "3");
		EncryptedPlayerPrefs.SetString("levelPlay|starRating|1|2", "2");
		EncryptedPlayerPrefs.SetString("levelPlay|distance|1|2", "12.5");
		SolutionManager.DefaultManager.SetSolutionForCode("1|2");
		SceneManager.DefaultManager.LoadScene("LevelPlayMenuSecond");
		World.Loaded();
		LevelSelectButton second = menu.levelButtons[1];
		Assert.Equal("First Light", menu.packName.text);
		// The expected text is built from the same word lookup and "F" format, so it holds
		// whatever the language.
		Assert.Equal(LocalizeManager.GetWord("Distance") + ": " + 12.5f.ToString("F"), menu.distanceText.text);
		Assert.False(menu.levelButtons[2].padlock.activeSelf);
		Assert.True(menu.levelButtons[3].padlock.activeSelf);
		// Level 2's rated first star is filled differently from that of level 1, which has no
		// rating.
		Assert.True(second.stars[0].fillColor1 != menu.levelButtons[0].stars[0].fillColor1);
		Assert.True(second.solutionIndicator.activeSelf);
		Assert.False(menu.levelButtons[0].solutionIndicator.activeSelf);

		// A tap on the locked level 4 loads nothing new.
		World.Tap(menu.levelButtons[3]._collider);
		Assert.Equal("LevelPlayMenuSecond", World.Loaded());
		World.Tap(second._collider);
		Assert.Equal("LevelPlay", World.Loaded());
		Assert.Equal(2, World.Settings.level_number);
		Assert.Equal(Settings.LevelPlayType.NORMAL, World.Settings.playType);
		// The tap puts the level number, NORMAL play and the resource text of pack1_2 into the
		// settings before LevelPlay loads.
		Assert.Equal(((TextAsset)Resources.Load("level_for_play/pack_1/pack1_2", typeof(TextAsset))).text, World.Settings.currentLevelEncryptedData);

		// Every level of a pack before the pack progress is open.
		EncryptedPlayerPrefs.SetString("packProgress", "2");
		// With packProgress 2, pack 1 lies behind the progress, so even button 19 opens although
		// levelProgress is still 3.
		SceneManager.DefaultManager.LoadScene("LevelPlayMenuSecond");
		World.Loaded();
		Assert.False(menu.levelButtons[19].padlock.activeSelf);
	}

	[Fact]
	public void EveryShippedLevelIsCompletedByItsHint() {
		// For each of the twenty pack 1 levels, places the hint's mirrors and prisms through the
		// map's own calls, then aims the prism outputs. The map must start incomplete and end
		// completed.
		for (int level = 1; level <= 20; level++) {
			TextAsset text = (TextAsset)Resources.Load("level_for_play/pack_1/pack1_" + level, typeof(TextAsset));
			GameMapSaveLoad save = GameMapSaveLoad.LoadFromEncryptedString(text.text);
			GameMap map = GameMap.MapFromXML(save);
			map.StartLasers();
			Assert.False(map.isCurrentMapCompleted);
			foreach (ShemeComponent hint in map.hintMap) {
				// Only mirrors and prisms are placed; all other hint parts are skipped.
				if (!(hint is Mirror) && !(hint is Prism)) {
					continue;
				}
				int x = (int)hint.position.x, y = (int)hint.position.y;
				// Places a default piece of the hint's kind, and BuildMap refreshes the stock. The
				// stock must not go negative, so each level supplies enough pieces for its hint.
				Assert.True(map.PlaceComponent(x, y, ShemeFactory.GenerateEmpty(hint.GetName())));
				map.BuildMap();
				Assert.True(map.availableComponentBalance[hint.GetName()] >= 0, "stock of level " + level);
				// The set calls act on the active component, so the placed cell is selected first.
				map.SetActiveComponent(x, y);
				if (hint is Mirror) {
					map.SetMirrorNormal(((Mirror)hint).mirrorNormal);
				}
				else if (((Prism)map[x, y]).isLocked != ((Prism)hint).isLocked) {
					map.SetPrismLocked();
					map.BuildMap();
				}
			}
			// Outputs are aimed only after every piece is placed, so the beams reaching each prism
			// are already in the map.
			foreach (ShemeComponent hint in map.hintMap) {
				if (!(hint is Prism)) {
					continue;
				}
				foreach (LaserLineLogic line in map.hintLines) {
					Vector2 direction = (line.endPoint - line.startPoint).normalized;
					// A hint line starting at the prism counts as met when an output lies within 1
					// degree of it. Otherwise the prism is selected and an output is rotated onto
					// that direction.
					if (line.startPoint == hint.position && !map[(int)hint.position.x, (int)hint.position.y].outputLaserLines.Exists(o => Vector2.Angle(o.direction, direction) < 1f)) {
						map.SetActiveComponent((int)hint.position.x, (int)hint.position.y);
						map.PrismRotationStart(direction);
						map.PrismRotationMove(direction);
					}
				}
			}
			Assert.True(map.isCurrentMapCompleted, "level " + level);
		}
	}

	[Fact]
	public void SolutionsAreSpentRewardedAndBoughtOnlyWhenPaid() {
		SolutionManager solutions = SolutionManager.DefaultManager;
		// With one solution in stock, setting level 3's code spends it (1 − 1 = 0) and leaves
		// level 4 unbought. A further code with none left keeps the count at 0.
		EncryptedPlayerPrefs.SetString("hintCount", "1");
		solutions.SetSolutionForCode("1|3");
		Assert.True(solutions.IsSolutionAvaliableForCode("1|3"));
		Assert.False(solutions.IsSolutionAvaliableForCode("1|4"));
		Assert.Equal(0, solutions.GetCountAvaliableSolution());
		solutions.SetSolutionForCode("d|ABCDE");
		Assert.Equal(0, solutions.GetCountAvaliableSolution());

		// Getting 5 completes and raises the count from 0 to 5. Setting the already bought code
		// "1|3" again costs nothing.
		solutions.GetSolutions(5);
		Assert.Equal(SolutionManager.Status.COMPLETE, solutions.status);
		Assert.Equal(5, solutions.GetCountAvaliableSolution());
		solutions.SetSolutionForCode("1|3");
		Assert.Equal(5, solutions.GetCountAvaliableSolution());

		// A request for 4 ends in ERROR and adds nothing. Restoring then completes without
		// changing the count.
		solutions.GetSolutions(4);
		Assert.Equal(SolutionManager.Status.ERROR, solutions.status);
		Assert.Equal(5, solutions.GetCountAvaliableSolution());
		solutions.RestorePurchases();
		Assert.Equal(SolutionManager.Status.COMPLETE, solutions.status);
		Assert.Equal(5, solutions.GetCountAvaliableSolution());

		// Once payment is answered, 12 more gives 5 + 12 = 17, and a restore does not add them a
		// second time.
		InAppBilling.AnswerPaidForTest(true);
		solutions.GetSolutions(12);
		Assert.Equal(17, solutions.GetCountAvaliableSolution());
		solutions.RestorePurchases();
		Assert.Equal(17, solutions.GetCountAvaliableSolution());
		// After GetSolutions(-1) the count reads -1. Spending a solution does not change it, and
		// neither does reseeding hintCount to 2 and restoring.
		solutions.GetSolutions(-1);
		Assert.Equal(-1, solutions.GetCountAvaliableSolution());
		solutions.SetSolutionForCode("1|9");
		Assert.Equal(-1, solutions.GetCountAvaliableSolution());

		EncryptedPlayerPrefs.SetString("hintCount", "2");
		solutions.RestorePurchases();
		Assert.Equal(-1, solutions.GetCountAvaliableSolution());
	}
}
