/*
 * Tests the puzzle model without scenes. Each level is built from ShemeComponentXMLData pieces,
 * saved to a temporary file, read back as encrypted text and parsed by GameMap.MapFromXML, so
 * every test also goes through save and load. Place copies the game's own steps: PlaceComponent,
 * then BuildMap only on success, to retrace the beams. The cases cover beam colour matching,
 * mirrors, prisms, teleports, block keys, colour mixing under both models, stock counts, dragging,
 * saving with hints, and the angle and index helpers.
 */
using System.IO;
using System.Linq;
using GameLogic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The puzzle model as the game drives it: a level read through GameMapSaveLoad and GameMap.MapFromXML,
// its lasers started, then pieces placed, turned and dragged through GameMap's own calls.
public class GameMapTests {
	public GameMapTests() {
		// Sets the light model for each test, whatever model an earlier test left behind.
		RGBColor.colorModel = RGBColor.ColorModel.LIGHT_BASE;
	}

	/// <summary>
	/// Both directions default to 0; in these tests only lasers are given a direction.
	/// </summary>
	static ShemeComponentXMLData Piece(string name, int x, int y, string color, float xDirection = 0, float yDirection = 0) {
		return new ShemeComponentXMLData { name = name, x = x, y = y, color = color, xDirection = xDirection, yDirection = yDirection };
	}

	/// <summary>
	/// The stock is 3 mirrors and 2 prisms, so after one placement the tests expect 2 mirrors or 1
	/// prism left.
	/// </summary>
	static GameMap Level(params ShemeComponentXMLData[] pieces) {
		GameMapSaveLoad level = new GameMapSaveLoad();
		level.map.AddRange(pieces);
		level.mirrorBalance = 3;
		level.prismBalance = 2;
		GameMap map = GameMap.MapFromXML(GameMapSaveLoad.LoadFromEncryptedString(Text(level)));
		map.StartLasers();
		return map;
	}

	/// <summary>
	/// Save writes the file and LoadToEncryptedString reads it back as text; the temporary file is
	/// deleted afterwards.
	/// </summary>
	static string Text(GameMapSaveLoad level) {
		string path = Path.GetTempFileName();
		level.Save(path);
		string text = GameMapSaveLoad.LoadToEncryptedString(path);
		File.Delete(path);
		return text;
	}

	/// <summary>
	/// On failure the map is left as it was and BuildMap is not called.
	/// </summary>
	static bool Place(GameMap map, int x, int y, string name) {
		bool placed = map.PlaceComponent(x, y, ShemeFactory.GenerateEmpty(name));
		if (placed) {
			map.BuildMap();
		}
		return placed;
	}

	/// <summary>
	/// The cell must hold a Target, or the cast throws.
	/// </summary>
	static bool Lit(GameMap map, int x, int y) {
		return ((Target)map[x, y]).targetComplete;
	}

	[Fact]
	public void BeamReachesTargetOfItsColourOnly() {
		// A red laser at row 5 lights the red target at (6,5) but not the one at (3,8), off its
		// row, so the map is incomplete. One red target on the row completes it. A blue beam on a
		// red target does not, and a map with no target does not either.
		GameMap map = Level(Piece("l", 0, 5, "r", 1, 0), Piece("t", 6, 5, "r"), Piece("t", 3, 8, "r"));
		Assert.True(Lit(map, 6, 5));
		Assert.False(Lit(map, 3, 8));
		Assert.False(map.isCurrentMapCompleted);

		map = Level(Piece("l", 0, 5, "r", 1, 0), Piece("t", 6, 5, "r"));
		Assert.True(map.isCurrentMapCompleted);

		map = Level(Piece("l", 0, 5, "b", 1, 0), Piece("t", 6, 5, "r"));
		Assert.False(map.isCurrentMapCompleted);

		map = Level(Piece("l", 0, 5, "r", 1, 0));
		Assert.False(map.isCurrentMapCompleted);
		// A laser not yet started has no beam to recolour.
		Assert.False(new Laser().UpdateColors());
	}

	[Fact]
	public void MirrorTurnsTheBeamAndSetMirrorNormalReaimsIt() {
		// The mirror at (3,5) sits on the beam, between a target above at (3,9) and one below at
		// (3,0). Placing it uses one of the three mirrors.
		GameMap map = Level(Piece("l", 0, 5, "r", 1, 0), Piece("t", 3, 9, "r"), Piece("t", 3, 0, "r"));
		Assert.True(Place(map, 3, 5, "mirror"));
		// The dock's mirror faces up-left: the beam from the left goes up.
		Assert.True(Lit(map, 3, 9));
		Assert.False(Lit(map, 3, 0));
		Assert.Equal(2, map.availableComponentBalance[Mirror.Name()]);

		map.SetActiveComponent(3, 5);
		// The normal from 40 degrees is the normalised (-1,-1), which sends the beam down to (3,0)
		// instead of up.
		Assert.True(map.SetMirrorNormal(Mirror.AngleToNormal(40f)));
		Assert.True(new Vector2(-1, -1).normalized == ((Mirror)map[3, 5]).mirrorNormal);
		Assert.True(Lit(map, 3, 0));
		Assert.False(Lit(map, 3, 9));

		// Turned so that the beam meets its back, the mirror sends nothing on.
		Assert.True(map.SetMirrorNormal(Mirror.AngleToNormal(180f)));
		Assert.Empty(map[3, 5].outputLaserLines);
		Assert.False(Lit(map, 3, 0));
		// The same normal again is no turn.
		Assert.False(map.SetMirrorNormal(Mirror.AngleToNormal(180f)));
	}

	[Fact]
	public void PrismSplitsAndTurningReaimsAnOutput() {
		// A yellow beam through the prism at (2,5) splits into two outputs, lighting the red
		// target above and the green target below.
		GameMap map = Level(Piece("l", 0, 5, "y", 1, 0), Piece("t", 5, 8, "r"), Piece("t", 5, 2, "g"), Piece("t", 7, 5, "r"));
		Assert.True(Place(map, 2, 5, "prism"));
		Prism prism = (Prism)map[2, 5];
		Assert.Equal(2, prism.outputLaserLines.Count);
		Assert.True(Lit(map, 5, 8));
		Assert.True(Lit(map, 5, 2));

		map.SetActiveComponent(2, 5);
		// The rotation starts from (1,1) and moves to the right. The red output now runs along row
		// 5 to (7,5), while the green one stays where it was.
		map.PrismRotationStart(new Vector2(1, 1));
		Assert.True(map.PrismRotationMove(Vector2.right));
		Assert.True(Lit(map, 7, 5));
		Assert.False(Lit(map, 5, 8));
		Assert.True(Lit(map, 5, 2));
		// Back along the input is refused.
		Assert.False(map.PrismRotationMove(-Vector2.right));
	}

	[Fact]
	public void PrismMixesTwoBeamsAndSplitsWhenLocked() {
		// A red beam from the left and a blue beam from below meet at (3,5). The unlocked prism
		// gives one magenta output, which completes the map. Locked, it gives two outputs and the
		// map is incomplete.
		GameMap map = Level(Piece("l", 0, 5, "r", 1, 0), Piece("l", 3, 0, "b", 0, 1), Piece("t", 5, 7, "m"));
		Assert.True(Place(map, 3, 5, "prism"));
		Prism prism = (Prism)map[3, 5];
		Assert.False(prism.isLocked);
		Assert.Single(prism.outputLaserLines);
		Assert.True(prism.outputLaserLines[0].color == RGBColor.MAGENTA);
		Assert.True(map.isCurrentMapCompleted);

		map.SetActiveComponent(3, 5);
		map.SetPrismLocked();
		map.BuildMap();
		Assert.True(prism.isLocked);
		Assert.Equal(2, prism.outputLaserLines.Count);
		Assert.False(map.isCurrentMapCompleted);
	}

	[Fact]
	public void TeleportsPairAndCarryTheBeam() {
		// Two teleports pair with each other. The beam entering (3,2) leaves from (1,7) and goes
		// on right to the target at (6,7). A third teleport gets no partner and leaves the
		// existing pair unchanged.
		GameMap map = Level(Piece("l", 0, 2, "r", 1, 0), Piece("te", 3, 2, "t"), Piece("te", 1, 7, "t"), Piece("t", 6, 7, "r"));
		Teleport first = (Teleport)map[3, 2];
		Teleport second = (Teleport)map[1, 7];
		Assert.Same(second, first.friendTeleport);
		Assert.Same(first, second.friendTeleport);
		Assert.True(map.isCurrentMapCompleted);

		Teleport third = new Teleport();
		Assert.True(map.PlaceComponent(5, 0, third));
		Assert.Null(third.friendTeleport);
		Assert.Same(second, first.friendTeleport);
	}

	[Fact]
	public void KeyLitInItsColourLiftsBlocksAndPutsThemBack() {
		Assert.IsType<BlockKey>(ShemeFactory.GenerateWithDirection(BlockKey.Name(), Vector2.up));
		// A green block on the red beam stops it, so the target stays unlit.
		GameMap map = Level(Piece("l", 0, 5, "r", 1, 0), Piece("b", 3, 5, "g"), Piece("t", 6, 5, "r"));
		Assert.False(map.isCurrentMapCompleted);

		// The second laser lights the red key at (3,2), which clears the red block at (3,5), so
		// the first beam reaches its target.
		map = Level(Piece("l", 0, 5, "r", 1, 0), Piece("b", 3, 5, "r"), Piece("t", 6, 5, "r"),
			Piece("l", 0, 2, "r", 1, 0), Piece("bk", 3, 2, "r"));
		Assert.Null(map[3, 5]);
		Assert.True(map.isCurrentMapCompleted);
		BlockKey key = (BlockKey)map[3, 2];
		Assert.True(key.isActive);

		// A prism stands where the block was; a mirror then takes the key's beam away.
		Assert.True(Place(map, 3, 5, "prism"));
		Assert.Equal(1, map.availableComponentBalance[Prism.Name()]);
		// A mirror at (1,2) turns the key's beam away. The block returns over the prism and the
		// prism goes back to stock, from 1 to 2.
		Assert.True(Place(map, 1, 2, "mirror"));
		Assert.False(key.isActive);
		Assert.IsType<Block>(map[3, 5]);
		Assert.Equal(2, map.availableComponentBalance[Prism.Name()]);
		Assert.False(map.isCurrentMapCompleted);

		// With unlimited stock the block's return leaves it unlimited.
		map = Level(Piece("l", 0, 2, "r", 1, 0), Piece("bk", 3, 2, "r"), Piece("b", 3, 5, "r"));
		// A stock of -1 means unlimited, as the bare GameMap at the end of the stock test also
		// shows.
		map.availableComponentBalance[Mirror.Name()] = -1;
		map.availableComponentBalance[Prism.Name()] = -1;
		Assert.True(Place(map, 3, 5, "prism"));
		Assert.True(Place(map, 1, 2, "mirror"));
		Assert.IsType<Block>(map[3, 5]);
		Assert.Equal(-1, map.availableComponentBalance[Prism.Name()]);
	}

	[Fact]
	public void ColoursMixByTheLightAndThePigmentModel() {
		Assert.True(RGBColor.MixColor(RGBColor.RED, RGBColor.GREEN) == RGBColor.YELLOW);
		Assert.True(RGBColor.MixColor(RGBColor.BLUE, RGBColor.MAGENTA) == RGBColor.VIOLET);
		Assert.True(RGBColor.MixColor(RGBColor.RED, RGBColor.CYAN) == RGBColor.WHITE);
		// Under the light model, the order of the arguments matters for the raw colour. Under the
		// pigment model the same pair gives a different colour.
		Assert.Equal(new Color(1f, 0.92f, 0.016f), RGBColor.MixColor(RGBColor.GREEN, RGBColor.RED)._color);

		RGBColor.colorModel = RGBColor.ColorModel.PIGMENT_BASE;
		Assert.Equal(new Color(255f / 255f, 127f / 255f, 0f), RGBColor.MixColor(RGBColor.GREEN, RGBColor.RED)._color);
		Assert.Equal(new Color(136f / 255f, 0f, 204f / 255f), RGBColor.MixColor(RGBColor.RED, RGBColor.BLUE)._color);

		// Every code turns into an RGBColor and back unchanged under both models. An unknown name
		// gives "t", the code the save test reads as TRANSPARENT.
		string[] codes = { "r", "o", "y", "ch", "g", "aq", "cy", "az", "b", "v", "m", "ro", "w" };
		foreach (RGBColor.ColorModel model in new[] { RGBColor.ColorModel.PIGMENT_BASE, RGBColor.ColorModel.LIGHT_BASE }) {
			RGBColor.colorModel = model;
			foreach (string code in codes) {
				Assert.Equal(code, new RGBColor(code).NameForXML());
			}
			Assert.Equal("t", new RGBColor("unknown").NameForXML());
		}
	}

	[Fact]
	public void StockIsTakenAndGivenBackAndUnlimitedStays() {
		GameMap map = Level(Piece("l", 0, 5, "r", 1, 0));
		Assert.True(Place(map, 2, 2, "mirror"));
		Assert.Equal(2, map.availableComponentBalance[Mirror.Name()]);
		// Placing on an occupied cell or on the laser's own cell fails and takes no stock.
		Assert.False(Place(map, 2, 2, "prism"));
		Assert.IsType<Mirror>(map[2, 2]);
		Assert.Equal(2, map.availableComponentBalance[Prism.Name()]);
		Assert.False(Place(map, 0, 5, "mirror"));
		Assert.Equal(2, map.availableComponentBalance[Mirror.Name()]);

		// Removing a placed mirror gives it back, raising the stock from 2 to 3.
		map.RemoveComponent(2, 2);
		Assert.Null(map[2, 2]);
		Assert.Equal(3, map.availableComponentBalance[Mirror.Name()]);

		// A bare GameMap starts with unlimited (-1) stock, and placing or removing leaves it at
		// -1.
		map = new GameMap();
		Assert.True(Place(map, 1, 1, "mirror"));
		Assert.Equal(-1, map.availableComponentBalance[Mirror.Name()]);
		map.RemoveComponent(1, 1);
		Assert.Equal(-1, map.availableComponentBalance[Mirror.Name()]);
	}

	[Fact]
	public void DraggedPieceMovesAndTheBeamsFollow() {
		GameMap map = Level(Piece("l", 0, 5, "r", 1, 0), Piece("t", 3, 9, "r"), Piece("t", 5, 9, "r"), Piece("t", 7, 5, "r"));
		Assert.True(Place(map, 3, 5, "mirror"));
		Assert.True(Lit(map, 3, 9));

		// Drag enter lifts the mirror off (3,5). Dropping it at (5,5) moves the upward beam to
		// column 5. The stock stays at 2, because a move is not a new placement.
		Assert.True(map.OnDragEnter(new Vector2(3, 5)));
		Assert.Null(map[3, 5]);
		Assert.True(map.OnDragEnd(new Vector2(5, 5)));
		Assert.IsType<Mirror>(map[5, 5]);
		Assert.True(Lit(map, 5, 9));
		Assert.False(Lit(map, 3, 9));
		Assert.Equal(2, map.availableComponentBalance[Mirror.Name()]);

		// Dropped on an occupied cell the drag is cancelled: the piece is off the board and back in stock.
		Assert.True(map.OnDragEnter(new Vector2(5, 5)));
		Assert.False(map.OnDragEnd(new Vector2(7, 5)));
		Assert.Null(map.activeComponent);
		// Four pieces are left: the laser and three targets. With the mirror gone, the beam runs
		// straight to (7,5).
		Assert.Equal(4, map.map.FindAll(c => c != null).Count);
		Assert.Equal(3, map.availableComponentBalance[Mirror.Name()]);
		Assert.True(Lit(map, 7, 5));
	}

	[Fact]
	public void SolvedBoardSavesAndLoadsBackWithItsHint() {
		// The placed prism solves the level. Saving keeps the board pieces apart from the hint map
		// and hint lines, which hold the solution.
		GameMap map = Level(Piece("l", 0, 5, "y", 1, 0), Piece("t", 5, 8, "r"), Piece("t", 5, 2, "g"), Piece("b", 6, 0, "t"));
		Assert.True(Place(map, 2, 5, "prism"));
		Assert.True(map.isCurrentMapCompleted);

		GameMapSaveLoad save = new GameMapSaveLoad();
		save.map = map.GetMapForXML();
		save.hintMap = map.GetHintMap();
		save.hintLines = map.GetHintLines();
		save.mirrorBalance = 0;
		save.prismBalance = 1;
		string path = Path.GetTempFileName();
		save.Save(path);
		// The level is read back through both paths, once from the file and once from its
		// encrypted text.
		GameMap fromFile = GameMap.MapFromXML(GameMapSaveLoad.Load(path));
		GameMap fromText = GameMap.MapFromXML(GameMapSaveLoad.LoadFromEncryptedString(GameMapSaveLoad.LoadToEncryptedString(path)));
		File.Delete(path);

		foreach (GameMap loaded in new[] { fromFile, fromText }) {
			Assert.Equal(4, loaded.map.FindAll(c => c != null).Count);
			// The solving prism is not part of the saved board. It appears only as a locked prism
			// in the hint map, so each loaded board is unsolved until the prism is placed again.
			Assert.Null(loaded[2, 5]);
			Assert.True(Vector2.right == ((Laser)loaded[0, 5]).laserDirection);
			Assert.True(loaded[0, 5].color == RGBColor.YELLOW);
			Assert.True(loaded[6, 0].color == RGBColor.TRANSPARENT);
			Assert.Equal(0, loaded.availableComponentBalance[Mirror.Name()]);
			Assert.Equal(1, loaded.availableComponentBalance[Prism.Name()]);
			Assert.Equal(29, loaded.availableComponentBalance[Laser.Name()]);
			Assert.Equal(1, loaded.GetCountMirrorPrismEtalon());
			Assert.Equal(3, loaded.hintLines.Count);
			Assert.Contains(loaded.hintMap, c => c is Prism && c.position == new Vector2(2, 5) && ((Prism)c).isLocked);

			loaded.StartLasers();
			Assert.False(loaded.isCurrentMapCompleted);
			Assert.True(Place(loaded, 2, 5, "prism"));
			Assert.True(loaded.isCurrentMapCompleted);
		}

		// An empty save reads back with no pieces and a mirror balance of -1.
		GameMapSaveLoad empty = GameMapSaveLoad.LoadFromEncryptedString(Text(new GameMapSaveLoad()));
		Assert.Empty(empty.map);
		Assert.Equal(-1, empty.mirrorBalance);
	}

	[Fact]
	public void AnglesSnapAndCellsIndexRowMajor() {
		// RoundAngle snaps to the nearest multiple of 45, so 67 rounds down to 45 and 68 rounds up
		// to 90.
		Assert.Equal(45f, GameMap.RoundAngle(67f, 45f));
		Assert.Equal(90f, GameMap.RoundAngle(68f, 45f));
		Assert.Equal(270f, GameMap.AngleInZAxis(Vector2.up, -Vector2.right), 3);
		Assert.Equal(90f, GameMap.AngleInZAxis(Vector2.up, Vector2.right), 3);
		Assert.True(Laser.AngleToNormal(100f) == -Vector2.right);
		Assert.True(Prism.AngleToNormal(200f) == -Vector2.up);

		GameMap map = new GameMap();
		// Cells are row-major, 8 wide: index 19 = 2 * 8 + 3 gives (3,2). Index 80 is past the 8 x
		// 10 board and gives (-1,-1).
		Assert.True(new Vector2(3, 2) == map.PositionFromIndex(19));
		Assert.True(new Vector2(-1, -1) == map.PositionFromIndex(80));
		// Six keys placed in row 0 get six different colours, and after that
		// GetAvalibleBlockKeyColors(true) returns none.
		for (int i = 0; i < 6; i++) {
			Assert.True(map.PlaceComponent(i, 0, new BlockKey()));
		}
		Assert.Equal(6, map.map.FindAll(c => c != null).ConvertAll(c => c.color.NameForXML()).Distinct().Count());
		Assert.Empty(map.GetAvalibleBlockKeyColors(true));
	}
}
