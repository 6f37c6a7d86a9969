using System.Collections.Generic;
using System.Reflection;
using GameLogic;
using UnityEngine;

// The play scene as the engine loads it (LevelPlay; the editor's Constructor uses the same board),
// with blank placeholders for the art: the Player and the piece and hint prefabs it instantiates, the
// docks, the menus and the tutorials, wired as their fields say. Buttons sit in free slots of the
// screen off the grid, rows of 16 below it. Also the fingers that drive it, and the level's solution
// played with them.
class PlayScene {
	public static PlayScene current;
	public Player player;
	public MirrorMenuScript mirrors;
	public PrismMenuScript prisms;
	public LockMenuScript padlock;
	public DockMenuColor colors;
	public HintMenuScript hint;
	public SolutionManagerMenu shop;
	public PauseScript pause;
	public PlayPausedMenu paused;
	public CompleteLevelMenu complete;
	public CongratulationPackComplete congratulation;
	readonly Settings settings = World.Settings;
	int slot;

	public static void Register(string scene = "LevelPlay") {
		EngineHost.scenes[scene] = delegate { current = new PlayScene(); };
	}

	PlayScene() {
		World.ObjectCamera();
		new GameObject("VectorCam").AddComponent<Camera>();
		GameObject board = new GameObject("Player");
		board.SetActive(false);
		board.tag = "Player";
		player = board.AddComponent<Player>();
		board.AddComponent<LaserLineDrawer>();
		// A new mirror faces as its default normal does: the art turned from facing left (AngleToNormal(0)).
		player.mirrorPrefab = Piece<MirrorScript>();
		player.mirrorPrefab.transform.eulerAngles = new Vector3(0, 0, 315);
		player.prismPrefab = Piece<PrismScript>();
		player.laserPrefab = Piece<LaserScript>();
		player.targetPrefab = Piece<TargetScript>();
		player.blockPrefab = Piece<BlockScript>();
		player.teleportPrefab = Piece<TeleportScript>();
		player.blockKeyPrefab = Piece<BlockKeyScript>();
		player.blockKeyPrefab.GetComponent<BlockKeyScript>().blockColorPlaceIndicator.AddComponent<RageSpline>();
		foreach (FieldInfo f in typeof(Player).GetFields()) {
			if (f.Name.EndsWith("HintPrefab")) {
				GameObject art = new GameObject(f.Name);
				art.SetActive(false);
				art.AddComponent<RageSpline>();
				new GameObject("Fill").AddComponent<RageSpline>().transform.parent = art.transform;
				f.SetValue(player, EngineHost.Prefab(art));
			}
		}
		board.SetActive(true);

		mirrors = Dock<MirrorMenuScript>();
		prisms = Dock<PrismMenuScript>();
		padlock = Dock<LockMenuScript>();
		padlock.balanceIndicator = null;
		player.lockMenuScript = padlock;
		shop = World.Script<SolutionManagerMenu>();
		Buttons(0, shop.pack_4_Collider, shop.pack_12_Collider, shop.pack_Unlimited_Collider, shop.restore_Collider, shop.rateMe_Collider, shop.useSolution_Collider, shop.close_Collider);
		hint = Dock<HintMenuScript>();
		hint.solutionManager = shop;
		shop.hintMenu = hint;
		// The hint view, one screen to the right, is swiped back from anywhere on it.
		hint.swipeBackCollider.AddComponent<BoxCollider>().size = new Vector3(Screen.width, Screen.height, 1);
		paused = World.Script<PlayPausedMenu>();
		Buttons(0, paused.continueCollider, paused.levelSelectCollider, paused.mainMenuCollider, paused.inputLevelNameCollider);
		pause = World.Script<PauseScript>();
		pause.pausedMenu = paused;
		Buttons(0, pause.gameObject);
		hint.pauseMenu = pause.gameObject;

		colors = World.Script<DockMenuColor>();
		Buttons(0, colors.whiteColorCollider, colors.cyanColorCollider, colors.redColorCollider, colors.greenColorCollider, colors.blueColorCollider, colors.yellowColorCollider, colors.magentaColorCollider);
		player.colorMenu = colors.gameObject;

		// The result docks lie in front of the screen-wide collider that takes taps once the level is done.
		complete = World.Script<CompleteLevelMenu>();
		complete.starRating = World.Script<StarRatingCompleteLevelPlay>();
		Buttons(-13, complete.menuMenuCollider, complete.shareMenuCollider, complete.editMenuCollider, complete.retryCollider);
		player.shareMenu = complete.gameObject;
		congratulation = World.Script<CongratulationPackComplete>();
		Buttons(0, congratulation.twitterCollider, congratulation.facebookCollider);
		player.congratulationMenu = congratulation;
		StarRatingOnLevelPlay rating = World.Script<StarRatingOnLevelPlay>();
		rating.player = player;
		rating.stars = new List<StarRatingOnLevelPlay.Star>();
		for (int i = 0; i < 3; i++) {
			rating.stars.Add(new StarRatingOnLevelPlay.Star { starBody = new GameObject("Star").AddComponent<RageSpline>() });
		}

		TutorialManager tutorials = World.Script<TutorialManager>();
		tutorials.mirrorMenu = mirrors;
		tutorials.prismMenu = prisms;
		tutorials.lockMenu = padlock;
		foreach (FieldInfo f in typeof(TutorialManager).GetFields()) {
			if (f.FieldType == typeof(TutorialBase)) {
				f.SetValue(tutorials, World.Script(typeof(Player).Assembly.GetType("Tutorial_" + f.Name.Substring(8)), true));
			}
		}
	}

	// A piece prefab: its collider one grid cell, its place indicator and its own spline.
	GameObject Piece<T>() where T : GraphicsComponent {
		T piece = World.Script<T>(true);
		float cell = settings.gridCellSize / settings.gridScale;
		piece.currentCollider.AddComponent<BoxCollider>().size = new Vector3(cell, cell, 1);
		piece.placeIndicator.AddComponent<RageSpline>();
		piece.placeIndicator.AddComponent<ObjectPlaceIndicatorScript>();
		piece.gameObject.AddComponent<RageSpline>();
		return piece.gameObject;
	}

	public T Dock<T>() where T : GraphicsMenuScript {
		T item = World.Script<T>();
		item.player = player;
		item.gameCamera = GameObject.FindWithTag("ObjectCamera").camera;
		Buttons(0, item.currentCollider);
		return item;
	}

	void Buttons(float z, params GameObject[] colliders) {
		foreach (GameObject collider in colliders) {
			World.Button(collider, 10 + 20 * (slot % 16), slot < 32 ? 10 + 20 * (slot / 16) : 467, 13, z);
			slot++;
		}
	}

	// Starts a pack's level as the level list does: its text in the settings, played NORMAL.
	public static PlayScene Play(int level, string text) {
		Settings settings = World.Settings;
		settings.level_number = level;
		settings.currentLevelEncryptedData = text;
		settings.playType = Settings.LevelPlayType.NORMAL;
		SceneManager.DefaultManager.LoadScene("LevelPlay");
		World.Loaded();
		return current;
	}

	public static Vector2 Cell(int x, int y) {
		return World.Settings.MapToPos(new Vector2(x, y));
	}

	// The drawn piece of the board's component at the cell.
	public GraphicsComponent At(int x, int y) {
		foreach (GraphicsComponent piece in Object.FindObjectsOfType(typeof(GraphicsComponent))) {
			if (piece.shemeComponent != null && piece.shemeComponent == player.map[x, y]) {
				return piece;
			}
		}
		return null;
	}

	// A finger put down at the first point, moved through the others and lifted.
	public static void Drag(params Vector2[] path) {
		Object[] recognizers = Object.FindObjectsOfType(typeof(DragGestureRecognizer));
		FingerGestures.RaiseFingerDown(0, path[0]);
		foreach (DragGestureRecognizer recognizer in recognizers) {
			recognizer.RaiseDragBegin(path[0]);
		}
		for (int i = 1; i < path.Length; i++) {
			foreach (DragGestureRecognizer recognizer in recognizers) {
				recognizer.RaiseDragMove(path[i]);
			}
		}
		foreach (DragGestureRecognizer recognizer in recognizers) {
			recognizer.RaiseDragEnd(path[path.Length - 1]);
		}
		FingerGestures.RaiseFingerUp(0, path[path.Length - 1], 0.5f);
		EngineHost.Frame();
	}

	// Turns the selected mirror at the cell to the angle by a drag around it, from off it towards the grid's middle.
	public void Turn(int x, int y, float degrees) {
		float from = y < 5 ? 90 : 270, by = ((degrees - At(x, y).transform.eulerAngles.z) % 360 + 540) % 360 - 180;
		Drag(Around(x, y, from), Around(x, y, from + by / 2), Around(x, y, from + by));
	}

	static Vector2 Around(int x, int y, float degrees) {
		float radians = degrees * Mathf.Deg2Rad;
		return Cell(x, y) + 0.75f * World.Settings.gridCellSize * new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
	}

	// Plays the level's solution: each mirror and prism of the hint dragged from its dock to its cell,
	// a mirror turned to the hint's normal, a prism's lock set and its outputs aimed by a drag.
	public void Solve() {
		GameMap map = player.map;
		foreach (ShemeComponent part in map.hintMap) {
			int x = (int)part.position.x, y = (int)part.position.y;
			if (part is Mirror) {
				Drag(World.Point(mirrors.currentCollider), Cell(x, y));
				Vector2 normal = ((Mirror)part).mirrorNormal;
				Turn(x, y, Mathf.Atan2(-normal.y, -normal.x) * Mathf.Rad2Deg);
			}
			else if (part is Prism) {
				Drag(World.Point(prisms.currentCollider), Cell(x, y));
				if (((Prism)map[x, y]).isLocked != ((Prism)part).isLocked) {
					World.Tap(padlock.currentCollider);
				}
			}
		}
		foreach (LaserLineLogic line in map.hintLines) {
			int x = (int)line.startPoint.x, y = (int)line.startPoint.y;
			Vector2 direction = (line.endPoint - line.startPoint).normalized;
			if (map[x, y] is Prism && !map[x, y].outputLaserLines.Exists(o => Vector2.Angle(o.direction, direction) < 1)) {
				if (player.activeGameObject != At(x, y).gameObject) {
					World.Tap(At(x, y).currentCollider);
					World.Run(0.3f);
				}
				Vector2 point = Cell(x, y) + 0.75f * World.Settings.gridCellSize * direction;
				Drag(point, point);
			}
		}
		World.Run(1);
	}

	public static void DoubleTap(GameObject target) {
		foreach (MultiTapGestureRecognizer recognizer in Object.FindObjectsOfType(typeof(MultiTapGestureRecognizer))) {
			recognizer.RaiseTap(World.Point(target));
		}
		EngineHost.Frame();
	}

	public static void Swipe(Vector2 from, Vector2 to) {
		foreach (SwipeGestureRecognizer recognizer in Object.FindObjectsOfType(typeof(SwipeGestureRecognizer))) {
			recognizer.RaiseSwipe(from, to);
		}
		EngineHost.Frame();
	}
}
