/*
 * Runs the user-level menu: a horizontal row of buttons, one per saved user level, plus back,
 * create and download buttons. Start spawns the row so that the stored current level sits at
 * screen centre, sizes the drag strip and lays out the buttons. After 0.1 s it can reopen the
 * share form for the level that was just shared. Dragging on the strip shifts every button by the
 * finger movement. On release, InitLerpDistance picks a slide distance and assigns lerpDistance,
 * which starts an Update-driven slide that snaps a button to the centre. ReSubmitLevelNumber then
 * stores that button's 1-based index in settings. Removing a level slides its neighbours to close
 * the gap and renumbers them.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

public class ConstructMenuInitializer : MonoBehaviour
{
	public GameObject dragCollider;
	public RageSpline backButton;
	public RageSpline createButton;
	public RageSpline downloadButton;
	public TextMesh downloadText;
	public TextMesh createText;
	
	private RageSpline activeSpline;
	
	public GameObject backButonCollider;
	public GameObject createButtonCollider;
	public GameObject downloadButtonCollider;
	public DownloadForm downloadForm;
	public DragGestureRecognizer dragRecognizer;
	public TapGestureRecognizer tapRecognizer;
	public ShareForm shareForm;
	
	/// <summary>
	/// Horizontal spacing between level buttons before it is multiplied by settings.scale.
	/// </summary>
	public float userLevelButtonStep = 170;
	public GameObject userLevelButtonPrefab;
	public bool isLerpEnabled = false;
	public float completeDuration = 0.30F;
	private float startTime;
	
	private float _lerpDistance;
	private int startLerpIndex;
	private int endLerpIndex;
	
	private bool isDirectionRight;
	
	/// <summary>
	/// Drag delta from the previous move event. It is applied on the next event, so the row trails
	/// the finger by one event.
	/// </summary>
	private Vector2 currentOffset = new Vector3(0, 0);
	private bool dragEnabled;
	
	private List<GameObject> levelButtons;
	/// <summary>
	/// Button positions recorded when a slide starts. Update adds the lerped offset to these
	/// instead of accumulating onto the current positions.
	/// </summary>
	private List<Vector3> levelButtonStartPosition;
	
	private Vector2 previousDragPosition;
	public Settings settings;
	private Camera gameCamera;

	/// <summary>
	/// Assigning this property restarts the slide clock and enables the slide. startLerpIndex and
	/// endLerpIndex must be set before the assignment.
	/// </summary>
	float lerpDistance
	{
		get
		{
			return _lerpDistance;
		}
		set
		{
			_lerpDistance = value;
			startTime = Time.time;
			isLerpEnabled = true;			
		}
	}
	
	// Use this for initialization
	void Start()
	{
		settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		gameCamera = GameObject.FindWithTag("ObjectCamera").GetComponent<Camera>();
		
		InitUserLevels();
		InitDragCollider();
		
		InitPosition();		
		InitText();
		InitAntiAliasing();
		
		// CompleteInitialization is called by name 0.1 s after Start.
		Invoke("CompleteInitialization", 0.1F);
	}
	
	void InitAntiAliasing()
	{
		backButton.SetAntialiasingWidth(0.5F*settings.scale);
		downloadButton.SetAntialiasingWidth(0.5F*settings.scale);
		createButton.SetAntialiasingWidth(0.5F*settings.scale);
		
		backButton.RefreshMesh();
		downloadButton.RefreshMesh();
		createButton.RefreshMesh();
	}
	
	void InitText()
	{
		downloadText.text = LocalizeManager.GetWord("Download");
		createText.text = LocalizeManager.GetWord("Create");
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Escape returns to the main menu only while neither the download form nor the share form
		// is active.
		if (Input.GetKeyUp(KeyCode.Escape) && !downloadForm.active && !shareForm.active)
		{
			BackToMainScene();
		}		
		
		if (isLerpEnabled)
		{
			// Only buttons in the range [startLerpIndex, endLerpIndex) move, which lets RemoveItem
			// shift just one side of the row.
			for (int i = startLerpIndex; i < levelButtons.Count && i < endLerpIndex; i++)
			{
				// Lerp clamps its factor, so each button ends exactly at its start position plus
				// lerpDistance. For example, with lerpDistance -170, each button has moved -85
				// halfway through.
				var nextPosition = levelButtonStartPosition[i] + new Vector3(Mathf.Lerp(0, lerpDistance, (Time.time - startTime)/completeDuration), 0, 0);
				levelButtons[i].transform.position = nextPosition;
			}
			
			// The last frame has already set the final positions, so ReSubmitLevelNumber can find
			// the button sitting at the centre.
			if ((Time.time - startTime)/completeDuration > 1.0F)
			{
				isLerpEnabled = false;
				ReSubmitLevelNumber();
			}
		}
	}
	
	void OnEnable()
	{
		FingerGestures.OnFingerDown += OnFingerDownEvent;
		FingerGestures.OnFingerUp += OnFingerUpEvent;
		
		dragRecognizer.OnDragBegin += OnDragBegin;
		dragRecognizer.OnDragMove += OnDragMove;
		dragRecognizer.OnDragEnd += OnDragEnd;
		
		tapRecognizer.OnTap += OnTapEvent;
	}
	
	void OnDisable()
	{
		FingerGestures.OnFingerDown -= OnFingerDownEvent;
		FingerGestures.OnFingerUp -= OnFingerUpEvent;
		
		dragRecognizer.OnDragBegin -= OnDragBegin;
		dragRecognizer.OnDragMove -= OnDragMove;
		dragRecognizer.OnDragEnd -= OnDragEnd;
		
		tapRecognizer.OnTap -= OnTapEvent;
	}
	
	void CompleteInitialization()
	{
		if (settings.constructorMenuShareMode)
		{
			// The flag is cleared first, so the share form is reopened at most once per request.
			settings.constructorMenuShareMode = false;
			GameObject sharedLevel = levelButtons.Find(current=>
			                                           {
				UserLevelButton uButton = current.GetComponent<UserLevelButton>();
				if (uButton.userLevelData == settings.currentLevelData)
					return true;
				else return false;
			});
			
			if (sharedLevel != null)
			{
				sharedLevel.GetComponent<UserLevelButton>().CameraMove();
				shareForm.active = true;
			}
		}
	}	
	
	private void ReSubmitLevelNumber()
	{
		for (int i=0; i<levelButtons.Count; i++)
		{
			// The centred button is found by comparing its x to half the screen width. If no
			// button matches, level 1 is stored.
			if (!Mathf.Approximately(levelButtons[i].transform.position.x, Screen.width/2F))
				continue;
			
			settings.user_levels_number = i+1;
			return;
		}
		settings.user_levels_number = 1;
	}
	
	void OnFingerDownEvent(int fingerIndex, Vector2 fingerPos)
	{
		GameObject pickedObject = PickObject(fingerPos);
		// Gives the touched button its pressed fill colours and remembers it in activeSpline, so
		// the finger-up handler restores it wherever the finger is lifted.
		if (pickedObject != null && pickedObject == createButtonCollider)
		{
			createButton.SetFillColor1(new Color(0.0588235294F, 0.0588235294F, 0.0588235294F));
			createButton.SetFillColor2(new Color(0.117647059F, 0.117647059F, 0.117647059F));
			createButton.RefreshMesh(false, false, false);
			activeSpline = createButton;
		}
		else
		if(pickedObject == downloadButtonCollider)
		{
			downloadButton.SetFillColor1(new Color(0.0588235294F, 0.0588235294F, 0.0588235294F));
			downloadButton.SetFillColor2(new Color(0.117647059F, 0.117647059F, 0.117647059F));
			downloadButton.RefreshMesh(false, false, false);
			activeSpline = downloadButton;
		}
		else
		if(pickedObject == backButonCollider)
		{
			backButton.SetFillColor1(new Color(0.0588235294F, 0.0588235294F, 0.0588235294F));
			backButton.SetFillColor2(new Color(0.117647059F, 0.117647059F, 0.117647059F));
			backButton.RefreshMesh(false, false, false);
			activeSpline = backButton;
		}
	}
	
	void OnFingerUpEvent (int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		if (activeSpline != null)
		{
			// Restores the normal fill colours and clears activeSpline, so a second finger-up does
			// nothing.
			activeSpline.SetFillColor1(new Color(0.196078431F, 0.196078431F, 0.196078431F));
			activeSpline.SetFillColor2(new Color(0.0588235294F, 0.0588235294F, 0.0588235294F));
			activeSpline.RefreshMesh(false, false, false);
			activeSpline = null;
		}
	}
	
	/// <summary>
	/// Builds a scaled template button holding a blank UserLevelData with the given downloaded
	/// flag. InitUserLevels clones the two templates once per level and destroys them afterwards.
	/// </summary>
	GameObject GetUserLevelButton(bool downloadedFlag)
	{
		var newButton = Instantiate(userLevelButtonPrefab) as GameObject;
		newButton.transform.localScale *= settings.scale;
		UserLevelButton buttonScript = newButton.GetComponent<UserLevelButton>();
		buttonScript.parentMenu = this;
		buttonScript.userLevelData = new UserLevelData();
		buttonScript.userLevelData.downloaded = downloadedFlag;
		buttonScript.UpdateText();
		
		return newButton;
	}
	
	public void InitUserLevels()
	{		
		Debug.Log("pre update "+Time.realtimeSinceStartup);
		
		float BUTTON_HEIGHT = Screen.height/48F;
		UserLevelsMainData levelsData = FileManager.userLevelsData;
		
		// Destroys the buttons from an earlier call, so calling InitUserLevels again does not
		// leave duplicates.
		if (levelButtons!=null)
		{
			levelButtons.ForEach(delegate(GameObject obj)
			                     {
				DestroyObject(obj);
				Debug.Log("somthing destroing");
			});
		}
		
		levelButtons = new List<GameObject>();
		GameObject downloadedButtonPrefab = GetUserLevelButton(true);
		GameObject notDownloadedButtonPrefab = GetUserLevelButton(false);
		
		Debug.Log("post update "+Time.realtimeSinceStartup);
		
		// The first button's x is chosen so that button number user_levels_number lands at the
		// centre. For example, with width 1280, scale 1 and step 170, level 3 gives a first x of
		// 640 - 2*170 = 300, then 470, then 640. The y is 16 of 48 screen-height units.
		Vector3 nextButtonPosition = new Vector3((Screen.width/2F)-((settings.user_levels_number-1)*userLevelButtonStep)*settings.scale, 16*BUTTON_HEIGHT, 0);
		
		for (int i=0; i<levelsData.userLevels.Count; i++)
		{
			GameObject currentLevelButton = null;
			if (levelsData.userLevels[i].downloaded)
			{
				currentLevelButton = Instantiate(downloadedButtonPrefab) as GameObject;
			}
			else
			{
				currentLevelButton = Instantiate(notDownloadedButtonPrefab) as GameObject;
			}
			
			currentLevelButton.transform.position = nextButtonPosition;
			// Each button gets a small random tilt between -2 and 2 degrees.
			currentLevelButton.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-2F, 2F));
			
			nextButtonPosition.x += userLevelButtonStep*settings.scale;
			UserLevelButton buttonScript = currentLevelButton.GetComponent<UserLevelButton>();
			buttonScript.number = i+1;
			// The level's real data replaces the template's blank data, and the button number is
			// 1-based.
			buttonScript.userLevelData = FileManager.userLevelsData.userLevels[i];
			buttonScript.UpdateNumber();
			
			buttonScript.shareForm = shareForm;
			
			levelButtons.Add(currentLevelButton);
			
			Debug.Log("POST "+Time.realtimeSinceStartup);
		}
		
		DestroyObject(downloadedButtonPrefab.gameObject);
		DestroyObject(notDownloadedButtonPrefab.gameObject);
	}
	
	void InitDragCollider()
	{
		// The drag strip spans the full screen width and 27/48 of the height, centred at 16/48
		// height and z = 5.
		dragCollider.transform.position = new Vector3(Screen.width/2F, 16*Screen.height/48F, 5);
		dragCollider.transform.localScale = new Vector3(Screen.width, 27*Screen.height/48F, 1);
	}
	
	void InitPosition()
	{
		float BUTTON_HEIGHT = Screen.height/48F;

		if (backButton!=null)
		{
			// The back button is anchored near the top-left corner, offset in scaled units.
			backButton.transform.position = new Vector3(37*settings.scale, Screen.height - 30*settings.scale, 0);
			backButton.transform.localScale *= settings.scale;
		}
		
		if (createButton!=null)
		{
			createButton.transform.position = new Vector3(Screen.width/2F, 38*BUTTON_HEIGHT, 0);
			createButton.transform.localScale *= settings.scale;
		}
		
		if (downloadButton!=null)
		{
			downloadButton.transform.position = new Vector3(Screen.width/2F, 33*BUTTON_HEIGHT, 0);
			downloadButton.transform.localScale *= settings.scale;
		}
	}
	
	void OnTapEvent(TapGestureRecognizer recognizer)
	{		
		GameObject dragged = PickObject(recognizer.Position);
		if (dragged != null && dragged == createButtonCollider)
		{
			// Disabling the collider means later taps can no longer pick the create button, so
			// only one level is created before the scene loads.
			createButtonCollider.collider.enabled = false;
			SoundManager.DefaultManager.ButtonClickSound();
			CreateNewUserLevel();
		}
		else
		if(dragged == downloadButtonCollider)
		{
			SoundManager.DefaultManager.ButtonClickSound();
			// Opens the levels page in a browser and also moves the camera to the download form.
			Application.OpenURL("http://lightbreeze.studio.example/levels/");
			CameraMoveToDownloadForm();
		}
		else
		if(dragged == backButonCollider)
		{
			SoundManager.DefaultManager.ButtonClickSound();
			BackToMainScene();
		}
	}
	
	void BackToMainScene()
	{
		backButonCollider.collider.enabled = false;
		SceneManager.DefaultManager.LoadScene("MainMenuScene");
	}
	
	void CameraMoveToDownloadForm()
	{
		downloadForm.active = true;
		
		//movement
		Vector3 newPos = gameCamera.transform.position;
		// Only y changes, to -1.5 screen heights; x and z stay as they were.
		newPos.y = -Screen.height*1.5F;
		gameCamera.transform.position = newPos;
		
		if (downloadForm!=null)
		{
			downloadForm.InitKeyboard();
		}
	}
	
	void OnDragBegin(DragGestureRecognizer recognizer)
	{
		// Picking uses mask 256 here, which differs from the 8192 used by taps, so drags are
		// tested only against that mask.
		GameObject dragged = PickObject(recognizer.Position, 256);
		Debug.Log("drag begin "+dragged);
		if (dragged!=null && dragged == dragCollider)
		{
			// Stops any slide in progress and clears the stale offset, so the first move event
			// applies no leftover delta.
			isLerpEnabled = false;
			dragEnabled = true;
			currentOffset = new Vector3(0, 0);
			
			previousDragPosition = recognizer.Position;
		}
	}
	
	void OnDragMove(DragGestureRecognizer recognizer)
	{
		if (dragEnabled)
		{
			levelButtons.ForEach(delegate(GameObject currentButton)
			                     {
				currentButton.transform.position += new Vector3(currentOffset.x, 0, 0);
			});
			
			currentOffset = recognizer.Position - previousDragPosition;
			previousDragPosition = recognizer.Position;
		}
	}
	
	void OnDragEnd(DragGestureRecognizer recognizer)
	{
		if (dragEnabled)
		{
			// The direction comes from the sign of the last applied delta, and zero counts as
			// right.
			if (currentOffset.x < 0)
				isDirectionRight = false;
			else
				isDirectionRight = true;
			
			levelButtons.ForEach(delegate(GameObject currentButton)
			                     {
				currentButton.transform.position += new Vector3(currentOffset.x, 0, 0);
			});
			
			currentOffset = recognizer.Position - previousDragPosition;
			previousDragPosition = recognizer.Position;
			
			dragEnabled = false;
			
			InitLerpDistance();
		}
	}
	
	/// <summary>
	/// Finds the signed gap, centre x minus button x, of the button nearest the centre. A positive
	/// gap means that button is left of the centre.
	/// </summary>
	void InitLerpDistance()
	{
		startLerpIndex = 0;
		float centerX = Screen.width/2F;
		float distance = float.MaxValue;
		levelButtonStartPosition = new List<Vector3>();
		levelButtons.ForEach(delegate(GameObject currentButton)
		                     {
			levelButtonStartPosition.Add(currentButton.transform.position);
			
			float newDistance = centerX - currentButton.transform.position.x;
			if (Mathf.Abs(newDistance)<Mathf.Abs(distance))
			{
				distance = newDistance;
			}
		});
		
		endLerpIndex = levelButtons.Count;
		
		// If the whole row is past the centre, the nearest button slides straight to the centre.
		// With no buttons, distance stays float.MaxValue, but the slide loop has nothing to move.
		if (distance > Screen.width || (levelButtons.Count > 0 && (levelButtons[0].transform.position.x > Screen.width/2F || levelButtons[levelButtons.Count-1].transform.position.x < Screen.width/2F)))
		{
			lerpDistance = distance;
			return;
		}
		
		// Otherwise the row snaps one step in the swipe direction. For example, swiping right with
		// the nearest button 30 px right of centre gives distance -30 and a lerp of -30 + 170 =
		// 140, which brings its left neighbour, at centre - 140, onto the centre.
		if (isDirectionRight)
		{
			if (distance<0)
				lerpDistance = distance+userLevelButtonStep*settings.scale;
			else
				lerpDistance = distance;
		}
		else
		{
			// Swiping left with the nearest button 30 px left of centre gives 30 - 170 = -140,
			// which moves its right neighbour, at centre + 140, onto the centre.
			if (distance>0)
				lerpDistance = distance-userLevelButtonStep*settings.scale;
			else
				lerpDistance = distance;
		}
	}
	
	void CreateNewUserLevel()
	{
		UserLevelData newLevelData = new UserLevelData();
		newLevelData.downloaded = false;
		
		// A random file name with its dot removed, plus ".data", placed in the user-level
		// directory.
		string fileName = Path.GetRandomFileName().Replace(".", string.Empty)+".data";
		newLevelData.path = Path.Combine(UserLevelsMainData.GetDirectory(), fileName);
		
		GameMapSaveLoad levelSaver = new GameMapSaveLoad();
		// The file is written at that path before the level is added to the list and the list is
		// saved.
		levelSaver.Save(newLevelData.path);
		Debug.Log(newLevelData.path);
		FileManager.userLevelsData.userLevels.Add(newLevelData);
		FileManager.userLevelsData.Save();
		
		// Prepares the constructor scene: edit mode for the new level, numbered as the last one.
		settings.playType = Settings.LevelPlayType.EDIT;
		settings.currentLevelData = newLevelData;
		settings.user_levels_number = FileManager.userLevelsData.userLevels.Count;
		
		SceneManager.DefaultManager.LoadScene("Constructor");
	}
	
	public void RemoveItem(UserLevelButton item)
	{
		// The index is read before removal and decides which buttons slide.
		int index = levelButtons.IndexOf(item.gameObject);
		Debug.Log("remove index: "+index);
		FileManager.RemoveUserLevel(item.userLevelData);
		levelButtons.Remove(item.gameObject);
		
		levelButtonStartPosition = new List<Vector3>();
		levelButtons.ForEach(delegate(GameObject currentButton)
		                     {
			levelButtonStartPosition.Add(currentButton.transform.position);
		});
		
		// If the removed button was centred and was the last one, every button slides right one
		// step so its left neighbour takes the centre. Otherwise the buttons from index on,
		// formerly to its right, slide left into the gap. If it was not centred, the buttons
		// before it slide right, and nothing moves when it was the first.
		if (Mathf.Approximately(Screen.width/2F, item.transform.position.x))
		{
			if (index >= levelButtons.Count)
			{
				startLerpIndex = 0;
				endLerpIndex = levelButtons.Count;
				
				lerpDistance = userLevelButtonStep*settings.scale;
			}
			else
			{
				endLerpIndex = levelButtons.Count;
				startLerpIndex = index;
				
				lerpDistance = -userLevelButtonStep*settings.scale;
			}
		}	
		else
		if (index != 0)
		{
			startLerpIndex = 0;
			endLerpIndex = index;
			
			lerpDistance = userLevelButtonStep*settings.scale;
		}
		
		DestroyObject(item.gameObject);
		
		// Renumbers the remaining buttons 1..Count so the labels stay consecutive after the
		// removal.
		for (int i=0; i<levelButtons.Count; i++)
		{
			UserLevelButton button = levelButtons[i].GetComponent<UserLevelButton>();
			button.number = i+1;
			button.UpdateNumber();
		}
	}
	
	public GameObject PickObject( Vector2 screenPos )
	{
		// Same ray picking as the share panel, with the default mask value 8192.
		return PickObject( screenPos, 8192 );
	}
	
	public GameObject PickObject( Vector2 screenPos, LayerMask layerMask )
	{
		Ray ray = gameCamera.ScreenPointToRay( screenPos );
		RaycastHit hit;
		if( Physics.Raycast( ray, out hit, 100, (int)layerMask ) )
			return hit.collider.gameObject;
		return null;
	}
}
