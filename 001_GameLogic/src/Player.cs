/*
 * Connects the GameMap model to the Unity scene. Start picks a loader from settings.playType,
 * builds the map, then instantiates a prefab for each cell and, when playing, for each hint cell.
 * Drag, tap, rotate, color and delete input from the scene objects is passed to the map. Each
 * change then ends in UpdateDraw, which hands the map's laser lines to LaserLineDrawer and, once
 * the map reports completion, shows the menus and saves progress. The selected object lives in
 * activeGameObject, with activeGameObjectBuffer holding a second tapped object until
 * DisactiveComponent promotes it.
 */
using UnityEngine;
using System.Collections;
using GameLogic;
using System;
using System.IO;

public class Player : MonoBehaviour {

	/// <summary>
	/// Playable prefabs; DrawMap and GetNewObject instantiate these, and each one must carry a
	/// GraphicsComponent because the code links it to its model component.
	/// </summary>
	public GameObject mirrorPrefab;
	public GameObject prismPrefab;
	public GameObject blockPrefab;
	public GameObject laserPrefab;
	public GameObject teleportPrefab;
	public GameObject targetPrefab;
	public GameObject blockKeyPrefab;

    /// <summary>
    /// Hint prefabs are used only by DrawHintMap and are never linked to a model component, so they
    /// only display the solution.
    /// </summary>
    public GameObject mirrorHintPrefab;
    public GameObject prismHintPrefab;
    public GameObject blockHintPrefab;
    public GameObject laserHintPrefab;
    public GameObject teleportHintPrefab;
    public GameObject targetHintPrefab;
    public GameObject blockKeyHintPrefab;
    
    public GameObject blockPlaceIndicatorHintPrefab;

    /// <summary>
    /// Its mesh is switched on only when the selected object has a PrismScript.
    /// </summary>
    public LockMenuScript lockMenuScript;
	public Settings settings;
	/// <summary>
	/// Optional: SetColorMenu does nothing when this is not assigned.
	/// </summary>
	public GameObject colorMenu;
    public GameObject shareMenu;
    public CongratulationPackComplete congratulationMenu;

	/// <summary>
	/// The level model; every placement, move, rotation and recolor is applied here first, and the
	/// scene is redrawn from its state afterwards.
	/// </summary>
	public GameMap map;
	/// <summary>
	/// The object currently selected, or the one just created by GetNewObject and not yet placed;
	/// while it is non-null, GetNewObject refuses to create another.
	/// </summary>
	public GameObject activeGameObject;
    /// <summary>
    /// Holds an object tapped while another was already active; the next DisactiveComponent call
    /// makes it the active one and clears this field.
    /// </summary>
    private GameObject activeGameObjectBuffer = null;

	// Use this for initialization
	void Awake () {
		// Done in Awake so that settings is ready before Start reads playType.
		settings = GameObject.FindWithTag ("Settings").GetComponent<Settings>();
	}
	
	/// <summary>
	/// TESTING and EDIT load a level file without hints. DOWNLOAD reads a file and NORMAL (the
	/// final else) reads an encrypted string, and both of these draw the hint map and hint lines.
	/// The map must be loaded before DrawMap and UpdateDraw read it.
	/// </summary>
	void Start () {
		if (settings.playType == Settings.LevelPlayType.TESTING) {
			LoadTestingLevel();
		}
		else if (settings.playType == Settings.LevelPlayType.EDIT) {
			LoadEditLEvel();
        }
        else if (settings.playType == Settings.LevelPlayType.DOWNLOAD) {
            LoadDowloadedLevel();
            DrawHintMap();
            GetComponent<LaserLineDrawer>().HintLineSetup(map.hintLines);
        }
        else {
			LoadPlayLevel();
            DrawHintMap();
            GetComponent<LaserLineDrawer>().HintLineSetup(map.hintLines);
        }

		if (map != null) {
			map.StartLasers();
		}
		DrawMap ();
		UpdateDraw ();
		activeGameObject = null;
	}

	void Update() {
	}

	/// <summary>
	/// Acts only when the exact runtime type is Block, because GetType equality does not match
	/// subclasses. The object is placed at the cell's world position with z = 20 and linked to its
	/// model component so later taps and drags can find it. DrawLaser, DrawTeleport, DrawTarget and
	/// DrawBlockKey follow the same pattern for their own types.
	/// </summary>
	public void DrawBlock(ShemeComponent component) {
		GameObject block = null;
		Vector2 position = settings.MapToPos (component.position);
		if (component.GetType () == typeof(Block)) {
			block = Instantiate (blockPrefab) as GameObject;
			block.GetComponent<GraphicsComponent> ().shemeComponent = component;
			block.GetComponent<GraphicsComponent> ().objectPlaced = true;
			block.transform.position = new Vector3 (position.x, position.y, 20);
		}
	}


	public void DrawLaser(ShemeComponent component) {
		GameObject laser = null;
		Vector2 position = settings.MapToPos (component.position);
		if (component.GetType () == typeof(Laser)) {
			laser = Instantiate (laserPrefab) as GameObject;
			laser.transform.position = new Vector3 (position.x, position.y, 20);
			laser.GetComponent<GraphicsComponent> ().shemeComponent = component;
			laser.GetComponent<GraphicsComponent> ().objectPlaced = true;
		}
	}

	public void DrawTeleport(ShemeComponent component) {
		GameObject teleport = null;
		Vector2 position = settings.MapToPos (component.position);
		if (component.GetType () == typeof(Teleport)) {
			teleport = Instantiate (teleportPrefab) as GameObject;
			teleport.transform.position = new Vector3 (position.x, position.y, 20);
			teleport.GetComponent<GraphicsComponent> ().shemeComponent = component;
			teleport.GetComponent<GraphicsComponent> ().objectPlaced = true;
		}
	}


	public void DrawTarget(ShemeComponent component) {
		GameObject target = null;
		Vector2 position = settings.MapToPos (component.position);
		if (component.GetType () == typeof(Target)) {
			target = Instantiate (targetPrefab) as GameObject;
			target.transform.position = new Vector3 (position.x, position.y, 20);
			// A target also copies its model color into TargetScript.
			target.GetComponent<TargetScript>().colorActive = ((Target)component).color;
			target.GetComponent<GraphicsComponent> ().shemeComponent = component;
			target.GetComponent<GraphicsComponent> ().objectPlaced = true;
		}
	}

	public void DrawBlockKey(ShemeComponent component) {
		GameObject blockKey = null;
		Vector2 position = settings.MapToPos (component.position);
		if (component.GetType () == typeof(BlockKey)) {
			blockKey = Instantiate (blockKeyPrefab) as GameObject;
			blockKey.transform.position = new Vector3 (position.x, position.y, 20);
			blockKey.GetComponent<GraphicsComponent> ().shemeComponent = component;
			blockKey.GetComponent<GraphicsComponent> ().objectPlaced = true;
		}
	}

	/// <summary>
	/// Walks every cell of map.map, skipping empty (null) ones, and dispatches on the exact type.
	/// Mirror and Prism have no branch here, so this method creates no object for them.
	/// </summary>
	public void DrawMap () {
		for (int i = 0; i < map.map.Count; i++) {
			if (map.map[i] == null) {
				continue;
			}
			if (map.map[i].GetType () == typeof(Block)) {
				DrawBlock(map.map[i]);
			}
			else if (map.map[i].GetType () == typeof(Laser)) {
				DrawLaser(map.map[i]);
			}
			else if (map.map[i].GetType () == typeof(Teleport)) {
				DrawTeleport(map.map[i]);
			}
			else if (map.map[i].GetType () == typeof(Target)) {
				DrawTarget(map.map[i]);
			}
            else if (map.map[i].GetType() == typeof(BlockKey)) {
                DrawBlockKey(map.map[i]);
            }
		}
	}

	/// <summary>
	/// Compares name with each type's Name() and instantiates the matching prefab as the new active
	/// object. It returns null both while another object is active and when no name matches. The
	/// result stays active until PlaceActiveObject or a removal clears it.
	/// </summary>
	public GameObject GetNewObject(string name) {
		if (activeGameObject != null)  {
			return null;
		}
		if (Mirror.Name () == name) {
			activeGameObject = Instantiate (mirrorPrefab) as GameObject;
		}
		if (Prism.Name () == name) {
			activeGameObject = Instantiate (prismPrefab) as GameObject;
		}
		if (Block.Name () == name) {
			activeGameObject = Instantiate (blockPrefab) as GameObject;
		}
		if (BlockKey.Name () == name) {
			activeGameObject = Instantiate (blockKeyPrefab) as GameObject;
		}
		if (Laser.Name () == name) {
			activeGameObject = Instantiate (laserPrefab) as GameObject;
		}
		if (Target.Name () == name) {
			activeGameObject = Instantiate (targetPrefab) as GameObject;
		}
		if (Teleport.Name () == name) {
			activeGameObject = Instantiate (teleportPrefab) as GameObject;
		}
		return activeGameObject;
	}

	/// <summary>
	/// Snaps the held object onto the grid cell under it and adds a fresh model component of the
	/// named type. If the drop falls outside the grid or the map rejects the cell, the object is
	/// destroyed, the selection cleared and false returned. On success the map is rebuilt before
	/// the cell is selected, so the selection sees the updated map.
	/// </summary>
	public bool PlaceActiveObject(string name) {
		if (activeGameObject == null) {
			return false;
		}
		Vector2 mapPos = settings.PosToMap (activeGameObject.transform.position);
		if (mapPos == new Vector2(-1, -1)) {//слишком далеко
			Destroy(activeGameObject);
			activeGameObject = null;
			return false;
		}
		// ShemeFactory builds an empty component from the name; map.PlaceComponent decides whether
		// the cell can take it.
		ShemeComponent component = ShemeFactory.GenerateEmpty (name);
		if (map.PlaceComponent ((int)mapPos.x, (int)mapPos.y, component)) {
			map.BuildMap();
			Vector2 pos = settings.MapToPos(mapPos);
			activeGameObject.transform.position = new Vector3(pos.x, pos.y, 20);
			activeGameObject.GetComponent<GraphicsComponent>().shemeComponent = component;
			SetActiveComponent (settings.PosToMap (pos));
			// Only mirrors and prisms stay selected after placement, because they are the ones
			// that open the color menu (and the lock menu for prisms). For other types the two
			// DisactiveComponent calls work like this: the first deselects the new object and
			// promotes any buffered object, and the second clears that promoted object too.
			// Nothing is left selected.
			if (map.activeComponent.GetType() != typeof(Prism) && map.activeComponent.GetType() != typeof(Mirror)) {
                DisactiveComponent();
                DisactiveComponent ();
			}
			else {
				activeGameObject.GetComponent<GraphicsComponent>().SetActive();
				if (activeGameObject.GetComponent<PrismScript>() != null) {
                    lockMenuScript.SetMeshRender(true);
				}
				SetColorMenu (true);
            }

			// Invoke calls by method name after 0.05 s, so renaming UpdateDraw breaks this call
			// without a compile error.
			Invoke ("UpdateDraw", 0.05f);
            SoundManager.DefaultManager.ObjectPlaceSound();
            return true;
		}
		else {
			Destroy(activeGameObject);
			activeGameObject = null;
			return false;
		}
	}

	/// <summary>
	/// Removes the model cell under the object's position before destroying the object, then clears
	/// the selection, hides both menus and redraws.
	/// </summary>
	public void RemoveComponent(GameObject component) {
        SoundManager.DefaultManager.DeleteObjectSound();
        Vector2 mapPos= settings.PosToMap (component.transform.position);
		map.RemoveComponent ((int)mapPos.x, (int)mapPos.y);
		Destroy (component);
		activeGameObject = null;
		SetColorMenu (false);
        if (lockMenuScript != null) {
            lockMenuScript.SetMeshRender(false);
        }
		UpdateDraw ();
	}


    /// <summary>
    /// Clears the previous selection first, then makes the dragged object active and tells the map
    /// which cell the drag started from.
    /// </summary>
    public void OnDragEnter(GameObject component) {
		DisactiveComponent ();
		activeGameObject = component;
		Vector2 mapPosition = settings.PosToMap (component.transform.position);
		map.OnDragEnter (mapPosition);
		UpdateDraw ();
	}

	/// <summary>
	/// A drop outside the grid destroys the object and clears both selections. If map.OnDragEnd
	/// accepts the new cell, the object snaps to its center. Assigning the Vector2 from MapToPos to
	/// transform.position sets z to 0, unlike the z = 20 used by the Draw methods. A rejected drop
	/// destroys the object.
	/// </summary>
	public void OnDragEnd(GameObject component) {
		Vector2 position = settings.PosToMap (component.transform.position);
		if (position == new Vector2(-1, -1)) {//слишком далеко
			Destroy(component);
			activeGameObject = null;
			map.activeComponent = null;
			return;
		}
		if (map.OnDragEnd (position)) {
			// activeGameObject is cleared before SetActiveComponent(component) so that call takes
			// its select branch rather than buffering the object.
			activeGameObject = null;
			component.transform.position = settings.MapToPos (position);
			SetActiveComponent (component);
            SoundManager.DefaultManager.ObjectPlaceSound();
        }
		else {
			Destroy(component);
		}
		UpdateDraw ();
	}

	/// <summary>
	/// Float map coordinates are truncated by the int casts, e.g. (2.0, 3.0) selects cell 2,3.
	/// </summary>
	public void SetActiveComponent(Vector2 position) {
		SetActiveComponent ((int)position.x, (int)position.y);
	}

	public void SetActiveComponent(int x, int y) {
		map.SetActiveComponent (x, y);
	}

	/// <summary>
	/// Always selects the sender's cell in the map. If another object is already active, the sender
	/// only goes into the buffer and is shown as selected when DisactiveComponent next runs.
	/// Otherwise it becomes active at once and opens the color menu, plus the lock menu for a
	/// prism.
	/// </summary>
	public void SetActiveComponent(GameObject sender) {
		SetActiveComponent (settings.PosToMap (sender.transform.position));
		if (activeGameObject != null) {
            activeGameObjectBuffer = sender;
        }
		else {
			activeGameObject = sender;
			sender.GetComponent<GraphicsComponent> ().SetActive ();
			if (sender.GetComponent<PrismScript>() != null) {
				lockMenuScript.SetMeshRender(true);
			}
			SetColorMenu (true);
		}
	}

	/// <summary>
	/// Clears the visual and map selection. If an object is buffered, it becomes the active object
	/// with its menus. Example: A is active and B is tapped, so B is buffered; one call deselects A
	/// and selects B, and a second call leaves nothing selected.
	/// </summary>
	public void DisactiveComponent() {
        if(activeGameObject != null) {
		    activeGameObject.GetComponent<GraphicsComponent>().Disactive();
		}
		map.DisactiveAllComponent();

        if (lockMenuScript != null) {
            lockMenuScript.SetMeshRender(false);
        }

        if (activeGameObjectBuffer != null) {
            activeGameObject = activeGameObjectBuffer;
            SetActiveComponent(settings.PosToMap(activeGameObjectBuffer.transform.position));
            activeGameObject.GetComponent<GraphicsComponent>().SetActive();
            if (activeGameObject.GetComponent<PrismScript>() != null) {
                lockMenuScript.SetMeshRender(true);
            }
            SetColorMenu(true);
            activeGameObjectBuffer = null;
        }
        else {
            activeGameObject = null;
            SetColorMenu(false);
        }
    }

	/// <summary>
	/// Sound and redraw happen only when the map reports the change with true.
	/// </summary>
	public void SetNewMirrorDirection(Vector2 newNormal) {
		if(map.SetMirrorNormal(newNormal)) {
            SoundManager.DefaultManager.RotateLaserSoud();
            UpdateDraw ();
        }
	}

	/// <summary>
	/// Records the starting direction; later PrismRotationMove calls are applied relative to the
	/// map's stored state.
	/// </summary>
	public void PrismRotationStart(Vector2 newDirection) {
		map.PrismRotationStart (newDirection);
	}

	public void PrismRotationMove(Vector2 newDirection) {
		if(map.PrismRotationMove (newDirection))
        {
            SoundManager.DefaultManager.RotateLaserSoud();
            UpdateDraw();

        }
    }

	public void LaserRotationMove(Vector2 newDirection) {
        if (map.LaserRotationMove(newDirection))
        {
            SoundManager.DefaultManager.RotateLaserSoud();
            UpdateDraw();
        }
    }

	/// <summary>
	/// Does nothing when no object is selected. map.SetColor takes no position, so it recolors
	/// whatever the map holds as its active component.
	/// </summary>
	public void SetColor(RGBColor newColor) {
		if (activeGameObject == null) {
			return;
		}

        activeGameObject.GetComponent<GraphicsComponent>().tapLocked = true;

        map.SetColor (newColor);
        SoundManager.DefaultManager.ButtonClickSound();
        UpdateDraw ();
	}

	/// <summary>
	/// Reads PrismScript from the selected object, so it belongs to the prism case where the lock
	/// menu is shown. The map is rebuilt after locking, before the redraw.
	/// </summary>
	public void PrismSetLock () {
		if (activeGameObject == null) {
			return;
		}

		map.SetPrismLocked ();
		activeGameObject.GetComponent<PrismScript>().tapLocked = true;
		map.BuildMap ();
		UpdateDraw ();
	}

	/// <summary>
	/// True only when some object other than sender is selected; false when nothing is active or
	/// sender is the active one.
	/// </summary>
	public bool IsAnyActive(GameObject sender) {
		if (activeGameObject == null || activeGameObject == sender) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Every change path ends here. Laser lines are always refreshed, and the completion block runs
	/// on each call while isCurrentMapCompleted is true.
	/// </summary>
	private void UpdateDraw() {
		GetComponent<LaserLineDrawer> ().LineSetup (map.lines);

        if (map.isCurrentMapCompleted) {
            // The two delayed calls leave nothing selected even if an object was buffered, as
            // traced at DisactiveComponent.
            Invoke("DisactiveComponent", 0.05f); // invoke used for right collider disactivation
            Invoke("DisactiveComponent", 0.06f);
            if (shareMenu != null) {
                shareMenu.GetComponent<CompleteLevelMenu>().InitBackCollider();
            }
                
            DisplayCongratilation();
            SaveProgress();
            if (settings.playType == Settings.LevelPlayType.TESTING) {
				SaveNewLevelFull();
			}
            // The share menu fills in its results 0.7 s later, after the congratulation is shown.
            Invoke("SetShareMenuMode", 0.7f);
        }
	}

	/// <summary>
	/// A selected Teleport always closes the color menu whatever flag says. The actual open or
	/// close is deferred to SetColorMenuMode at the end of the frame.
	/// </summary>
	private void SetColorMenu(bool flag) {
		if (colorMenu != null) {
			if (activeGameObject != null && activeGameObject.GetComponent<GraphicsComponent>().shemeComponent != null && activeGameObject.GetComponent<GraphicsComponent>().shemeComponent.GetType() == typeof(Teleport)) {
                colorMenu.GetComponent<DockMenuColor>().preActive = false;
            }
            else {
                colorMenu.GetComponent<DockMenuColor>().preActive = flag;
            }
			StartCoroutine(SetColorMenuMode());
		}
	}

	/// <summary>
	/// Runs at the end of the frame, so when several calls happen in one frame, the last preActive
	/// value decides the outcome. Positions are set up only when opening, and Active is written
	/// only when it differs from preActive.
	/// </summary>
	IEnumerator SetColorMenuMode() {
		yield return new WaitForEndOfFrame();
		if (colorMenu.GetComponent<DockMenuColor> ().preActive) {
			colorMenu.GetComponent<DockMenuColor>().InitPositions();
		}
		if (colorMenu.GetComponent<DockMenuColor>().Active != colorMenu.GetComponent<DockMenuColor>().preActive) {
			colorMenu.GetComponent<DockMenuColor>().Active = colorMenu.GetComponent<DockMenuColor> ().preActive;
		}
	}

    /// <summary>
    /// In TESTING the balances are passed as -1 and the reference count as 0. Otherwise each
    /// balance is the used count plus the map's availableComponentBalance entry, e.g. 2 prisms used
    /// and 1 in the balance give 3. That dictionary needs entries keyed by Prism.Name() and
    /// Mirror.Name().
    /// </summary>
    private void SetShareMenuMode() {
        if (settings.playType == Settings.LevelPlayType.TESTING) {
			shareMenu.GetComponent<CompleteLevelMenu>().SetCompleteData(
                map.GetPrismUsedCount(), -1,
                map.GetMirrorUsedCount(), -1,
                0, 
                map.GetLaserDistance());
        }
		else {
			int prismBalance = map.GetPrismUsedCount() + map.availableComponentBalance[Prism.Name ()];
			int mirrorBalance = map.GetMirrorUsedCount() + map.availableComponentBalance[Mirror.Name ()];
			shareMenu.GetComponent<CompleteLevelMenu>().SetCompleteData(map.GetPrismUsedCount(), prismBalance,
                map.GetMirrorUsedCount(), mirrorBalance,
                map.GetCountMirrorPrismEtalon(), map.GetLaserDistance());
		}
        shareMenu.GetComponent<CompleteLevelMenu>().Active = true;

    }

	/// <summary>
	/// Start calls this only in EDIT mode, so the empty-map branch is reached only from other
	/// callers. Constructor mode is enabled in both cases.
	/// </summary>
	public void LoadEditLEvel() {
		if (settings.playType == Settings.LevelPlayType.EDIT) {
			string path = settings.currentLevelData.path;
			GameMapSaveLoad save = GameMapSaveLoad.Load (path);
			map = GameMap.MapFromXML (save);
		}
		else {
			map = new GameMap ();
		}
		map.isConstructorModeEnabled = true;

	}

	public void LoadTestingLevel() {
		string path = settings.currentLevelData.path;
		GameMapSaveLoad save = GameMapSaveLoad.Load (path);
		map = GameMap.MapFromXML (save);
	}

	/// <summary>
	/// Writes the current map to the level path, switches to TESTING and updates the user level
	/// record. The screenshot is read from the current frame before the scene change is requested.
	/// </summary>
	public void PrepareTestingLevel() {
		GameMapSaveLoad save = new GameMapSaveLoad ();
		save.map = map.GetMapForXML ();
		save.Save (settings.currentLevelData.path);
		settings.playType = Settings.LevelPlayType.TESTING;
        UpdateUserLevelsData();
        Debug.Log("time0: " + Time.time);
		CommitLevelScreenshot ();
        Debug.Log("time2: " + Time.time);
		SceneManager.DefaultManager.LoadScene ("LevelPlay");
	}

	public void CommitLevelScreenshot() {
        // The texture covers the grid area: width and height are the cell counts times cell size,
        // rounded up, e.g. 6 cells of 50.5 give 303 pixels. The read rectangle starts one pixel
        // past the floored grid offsets.
        Texture2D tex = new Texture2D(Mathf.CeilToInt(settings.gridWidth * settings.gridCellSize), Mathf.CeilToInt(settings.gridHeight * settings.gridCellSize), TextureFormat.RGB24, false);
		tex.ReadPixels (new Rect (Mathf.FloorToInt (settings.offsetGridFromLeft) + 1, Mathf.FloorToInt (settings.offsetGridFromDown) + 1, Mathf.CeilToInt (settings.gridWidth * settings.gridCellSize), Mathf.CeilToInt (settings.gridHeight * settings.gridCellSize)), 0, 0, false);        

		string pathScreen = settings.currentLevelData.path;
		// The image sits next to the level file, e.g. "level1.data" becomes "level1.png"; Replace
		// changes every ".data" in the path.
		pathScreen = pathScreen.Replace (".data", ".png");
        Debug.Log("path to screenshot: " + pathScreen);
        Debug.Log("time1: " + Time.time);
        StartCoroutine (SaveTextureToFile (tex, pathScreen));
    }

	/// <summary>
	/// Waits 0.1 s, resamples to 320 by 400, and writes the PNG bytes. FileMode.Create overwrites
	/// any existing file.
	/// </summary>
	public IEnumerator SaveTextureToFile(Texture2D texture, string pathTo) {
		yield return new WaitForSeconds (0.1f);
        Texture2D scaledTexture = ScaleTexture(texture, 320, 400);
        Debug.Log(scaledTexture.width + ":" + scaledTexture.height);


        byte[] bytes = scaledTexture.EncodeToPNG();

		using (FileStream stream = new FileStream(pathTo, FileMode.Create)) {
			using (BinaryWriter binary = new BinaryWriter(stream)) {
				binary.Write(bytes);
			}
		}
        Debug.Log("saved: " + Time.time);
    }

    /// <summary>
    /// incX reduces to 1 / targetWidth. Each output pixel index is split into column px %
    /// targetWidth and row px / targetWidth (integer division), and the source is sampled
    /// bilinearly at those normalized coordinates. Example with width 320: px 645 gives column 5,
    /// row 2, so it samples (5/320, 2/400).
    /// </summary>
    private Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight) {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);
        float incX = (1.0f / (float)source.width) * ((float)source.width / targetWidth);
        float incY = (1.0f / (float)source.height) * ((float)source.height / targetHeight);
        for (int px = 0; px < rpixels.Length; px++) {
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * Mathf.Floor((float)(px / targetWidth)));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();
        return result;
    }

    public void BackToEditLevel() {
		settings.playType = Settings.LevelPlayType.EDIT;
		SceneManager.DefaultManager.LoadScene ("Constructor");
	}

	/// <summary>
	/// The file is rewritten only if the map changed since loading. The user record is then updated
	/// with the completion state as its flag.
	/// </summary>
	public void SaveLevelState(){
		if (map.modifiedFromLastLoad) {
			GameMapSaveLoad save = new GameMapSaveLoad ();
			save.map = map.GetMapForXML ();
			save.Save(settings.currentLevelData.path);
		}
		if (map.isCurrentMapCompleted) {
			UpdateUserLevelsData (true);
		}
		else {
			UpdateUserLevelsData();
		}
	}

	/// <summary>
	/// Reloads the saved level and adds the solution's hint lines and hint map. Each balance is the
	/// number of that type on the map plus 2, e.g. 3 mirrors give mirrorBalance 5. The level is
	/// then marked as shareable.
	/// </summary>
	public void SaveNewLevelFull() {
		string path = settings.currentLevelData.path;
        Debug.Log("value in player prefs: " + path);
		GameMapSaveLoad save = GameMapSaveLoad.Load (path);
		save.hintLines = map.GetHintLines ();
		save.hintMap = map.GetHintMap ();
		save.mirrorBalance = map.map.FindAll (delegate(ShemeComponent currentComponent) {
			if (currentComponent != null && currentComponent.GetType() == typeof(Mirror)) {
				return true;
			}
			return false;
		}).Count + 2;
		save.prismBalance = map.map.FindAll (delegate(ShemeComponent currentComponent) {
			if (currentComponent != null && currentComponent.GetType() == typeof(Prism)) {
				return true;
			}
			return false;
		}).Count + 2;
		save.Save (path);
		UpdateUserLevelsData(true);
	}

	/// <summary>
	/// Normal play reads the level from the encrypted string in settings rather than from a file.
	/// </summary>
	public void LoadPlayLevel() {
		GameMapSaveLoad save = GameMapSaveLoad.LoadFromEncryptedString (settings.currentLevelEncryptedData);
		map = GameMap.MapFromXML (save);
	}

    void LoadDowloadedLevel() {
        string path = settings.currentLevelData.path;
        GameMapSaveLoad save = GameMapSaveLoad.Load(path);
        map = GameMap.MapFromXML(save);
        Debug.Log(map.availableComponentBalance[Mirror.Name()]);
    }

    public void UpdateUserLevelsData() {
		UpdateUserLevelsData (false);
	}

	/// <summary>
	/// List.Find returns null when no record matches, so a record with the current level path must
	/// already exist. With flag true, any modification clears isShared and sharing is enabled. With
	/// flag false, a modification disables sharing. The records are saved in every case.
	/// </summary>
	public void UpdateUserLevelsData(bool flag) {
		UserLevelData userLevelData = FileManager.userLevelsData.userLevels.Find (
			delegate(UserLevelData currentUserLevelData) {
				if (currentUserLevelData.path == settings.currentLevelData.path) {
					return true;
				}
				return false;
		});
       
        if (flag) {
			if (map.modifiedFromLastLoad) {
				userLevelData.isShared = false;
			}
			userLevelData.shareEnable = true;
        }
		else {
			if (map.modifiedFromLastLoad) {
				userLevelData.shareEnable = false;
			}

		}
		FileManager.userLevelsData.Save ();
	}

    private void DisplayCongratilation() {
        if (congratulationMenu != null) {
            congratulationMenu.DisplayCongratulation();
        }
    }

    /// <summary>
    /// Analytics and progress apply only to NORMAL play, and progress is also skipped in beta
    /// builds. Progress changes only when the finished level is in the stored pack. Example: stored
    /// pack 2 and level 7; finishing level 7 stores 8, replaying level 5 changes nothing, and
    /// finishing level 20 stores level 1 of pack 3.
    /// </summary>
    void SaveProgress() {
        if (settings.playType == Settings.LevelPlayType.NORMAL) {
            AnaliticsLightBreeze.analitics.CompleteLevelPlayAnalitics();
        }

        if (!settings.BETA_BUILD && settings.playType == Settings.LevelPlayType.NORMAL) {
		    int curPackProgress = Convert.ToInt32(EncryptedPlayerPrefs.GetString("packProgress"));
		    int curLevelProgress = Convert.ToInt32(EncryptedPlayerPrefs.GetString("levelProgress"));

		    if (curPackProgress == settings.pack_number) {

                if (settings.level_number == 20) {
                    EncryptedPlayerPrefs.SetString("levelProgress", string.Format("{0}", 1));
                    EncryptedPlayerPrefs.SetString("packProgress", (settings.pack_number + 1).ToString());
                }
                else {

                    if (settings.level_number == curLevelProgress) {
                     EncryptedPlayerPrefs.SetString("levelProgress", (curLevelProgress + 1).ToString());
                    }
                }
		    }
        }

    }


    /// <summary>
    /// Places a hint prefab for each non-null hint cell, scaled by gridScale. Block and indicator
    /// hints get their color at alpha 0.15, and a TRANSPARENT block hint gets alpha 0.
    /// </summary>
    public void DrawHintMap() {
        for (int i = 0; i < map.hintMap.Count; i++) {
            if (map.hintMap[i] == null) {
                continue;
            }
            if (map.hintMap[i].GetType() == typeof(Block)) {
                GameObject block = Instantiate(blockHintPrefab) as GameObject;
                block.transform.position = settings.HintMapToPos(map.hintMap[i].position);
                block.transform.localScale *= settings.gridScale;
                // The fill is set on the second RageSpline found in the block hint's children, so
                // the prefab needs at least two.
                RageSpline splineMask = block.GetComponentsInChildren<RageSpline>()[1];
                Color blockColor = map.hintMap[i].color._color;
                if (map.hintMap[i].color == RGBColor.TRANSPARENT) {
                    blockColor.a = 0;
                }
                else {
                    blockColor.a = 0.15f;
                }
                
                splineMask.SetFillColor1(blockColor);
                splineMask.RefreshMesh();
            }
            else if (map.hintMap[i].GetType() == typeof(Laser)) {
                GameObject laser = Instantiate(laserHintPrefab) as GameObject;
                laser.transform.position = settings.HintMapToPos(map.hintMap[i].position);
                laser.transform.localScale *= settings.gridScale;
                // Rotates the hint from up to the laser's direction, e.g. a direction of (1,0)
                // gives a z angle of 270.
                Quaternion rotationLaser = Quaternion.FromToRotation(Vector2.up, ((Laser)(map.hintMap[i])).laserDirection);
                laser.transform.eulerAngles = rotationLaser.eulerAngles;
            }
            else if (map.hintMap[i].GetType() == typeof(Teleport)) {
                GameObject teleport = Instantiate(teleportHintPrefab) as GameObject;
                teleport.transform.position = settings.HintMapToPos(map.hintMap[i].position);
                teleport.transform.localScale *= settings.gridScale;
            }
            else if (map.hintMap[i].GetType() == typeof(Target)) {
                GameObject target = Instantiate(targetHintPrefab) as GameObject;
                target.transform.position = settings.HintMapToPos(map.hintMap[i].position);
                target.transform.localScale *= settings.gridScale;
                RageSpline[] targetSplines = target.GetComponentsInChildren<RageSpline>();
                Color targetColor = map.hintMap[i].color._color;
                for (int j = 0; j < targetSplines.Length; j++) {
                    // Only splines with an outline width under 10 take the target's color.
                    if (targetSplines[j].OutlineWidth < 10) {
                        targetSplines[j].SetOutlineColor1(targetColor);
                        targetSplines[j].RefreshMesh();
                    }
                }
            }
            else if (map.hintMap[i].GetType() == typeof(BlockKey)) {
                GameObject blockKey = Instantiate(blockKeyHintPrefab) as GameObject;
                blockKey.transform.position = settings.HintMapToPos(map.hintMap[i].position);
                blockKey.transform.localScale *= settings.gridScale;
                RageSpline bkSplineScript = blockKey.GetComponent<RageSpline>();
                bkSplineScript.SetFillColor1(map.hintMap[i].color._color);
                bkSplineScript.SetOutlineColor1(map.hintMap[i].color._color);
                Color bkAlphaColor = map.hintMap[i].color._color;
                bkAlphaColor.a = 0;
                // The second outline color is the same color with alpha 0.
                bkSplineScript.SetOutlineColor2(bkAlphaColor);
                bkSplineScript.RefreshMesh();
            }
            else if (map.hintMap[i].GetType() == typeof(Prism)) {
                GameObject prism = Instantiate(prismHintPrefab) as GameObject;
                prism.transform.position = settings.HintMapToPos(map.hintMap[i].position);
                prism.transform.localScale *= settings.gridScale;

                // A locked prism enables every child MeshRenderer of its hint.
                if (((Prism)(map.hintMap[i])).isLocked) {
	                MeshRenderer[] mr = prism.transform.GetComponentsInChildren<MeshRenderer>();
	                for (int j = 0; j < mr.Length; j++) {
	                    mr[j].renderer.enabled = true;
	                }
	            }
            }
            else if (map.hintMap[i].GetType() == typeof(Mirror)) {
                GameObject mirror = Instantiate(mirrorHintPrefab) as GameObject;
                mirror.transform.position = settings.HintMapToPos(map.hintMap[i].position);
                mirror.transform.localScale *= settings.gridScale;
                // The reference is -right, so a normal of (-1,0) leaves the mirror hint unrotated.
                Quaternion rotationMirror = Quaternion.FromToRotation(-Vector2.right, ((Mirror)(map.hintMap[i])).mirrorNormal);
                mirror.transform.eulerAngles = rotationMirror.eulerAngles;
            }
            else if (map.hintMap[i].GetType() == typeof(BlockPlaceIndicator)) {
                GameObject indicator = Instantiate(blockPlaceIndicatorHintPrefab) as GameObject;
                Vector3 pos = settings.HintMapToPos(map.hintMap[i].position);
                // The indicator is pushed to z = 25, behind the other objects.
                pos.z = 25;
                indicator.transform.position = pos;
                indicator.transform.localScale *= settings.gridScale;
                RageSpline indicatorSplineScript = indicator.GetComponentInChildren<RageSpline>();
                Color indicatorColor = map.hintMap[i].color._color;
                indicatorColor.a = 0.15f;
                indicatorSplineScript.SetFillColor1(indicatorColor);
                indicatorSplineScript.RefreshMesh();
            }
        }
    }
}
