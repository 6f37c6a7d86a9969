using UnityEngine;
using GameLogic;

public class LaserMenuScript : GraphicsMenuScript
{
	public RageSpline rageLine;
	
	public override string BaseName()
	{
		return Laser.Name();
	}
	
	public override void SetActive(bool flag)
	{
		if(flag)
		{
			GetComponent<RageSpline>().SetOutlineColor1(new Color(0.8627451f,0.8627451f,0.8627451f, 1f));
			GetComponent<RageSpline>().SetFillColor1(new Color(0.392156863f,0.392156863f,0.392156863f, 1f));
			rageLine.SetOutlineColor1(new Color(0.8627451f,0.8627451f,0.8627451f,1));
			rageLine.SetOutlineColor2(new Color(0.8627451f,0.8627451f,0.8627451f,0));
			currentCollider.active = true;
		}
		else
		{
			GetComponent<RageSpline>().SetOutlineColor1(new Color(0.196078431f,0.196078431f,0.196078431f, 1f));
			GetComponent<RageSpline>().SetFillColor1(new Color(0.0784313726f,0.0784313726f,0.0784313726f, 1f));
			rageLine.SetOutlineColor1 (new Color(0.0784313726f, 0.0784313726f, 0.0784313726f, 1));
			rageLine.SetOutlineColor2(new Color(0.0784313726f,0.0784313726f,0.0784313726f,0));
			currentCollider.active = false;
		}
		GetComponent<RageSpline>().RefreshMesh();
		rageLine.RefreshMesh();		
	}

}


public class TargetMenuScript : GraphicsMenuScript
{
	public override string BaseName ()
	{
		return Target.Name();
	}

	public override void Start ()
	{
		base.Start();		
	}
	
	public override void SetActive(bool flag)
	{
		if(flag)
		{

			RageSpline[] rageSplines = GetComponentsInChildren<RageSpline>();
			for(int i = 0; i < rageSplines.Length; i++)
			{
				rageSplines[i].SetOutlineColor1(new Color(0.8627451f,0.8627451f,0.8627451f, 1f));
				rageSplines[i].SetAntialiasingWidth(1f);
				rageSplines[i].RefreshMesh();
			}
			currentCollider.active = true;
		}
		else
		{
			RageSpline[] rageSplines = GetComponentsInChildren<RageSpline>();
			for(int i = 0; i < rageSplines.Length; i++)
			{
				rageSplines[i].SetOutlineColor1(new Color(0.196078431f,0.196078431f,0.196078431f, 1f));
				rageSplines[i].SetAntialiasingWidth(1f);
				rageSplines[i].RefreshMesh();
			}
			currentCollider.active = false;
		}
	}
	
}


public class TeleportMenuScript : GraphicsMenuScript
{
	public RageSpline circle1;
	public RageSpline circle2;
	public RageSpline circle3;
	
	public override string BaseName()
	{
		return Teleport.Name();
	}
	
	public override void SetActive(bool flag)
	{
		if(flag)
		{
			circle1.SetOutlineColor1(new Color(0.196078431f,0.196078431f,0.196078431f,1));
			circle2.SetOutlineColor1(new Color(0.501960814f,0.501960814f,0.501960814f,1));
			circle3.SetOutlineColor1(new Color(0.8627451f,0.8627451f,0.8627451f,1));
			currentCollider.active = true;
		}
		else
		{
			circle1.SetOutlineColor1(new Color(0.0784313726f,0.0784313726f,0.0784313726f,1));
			circle2.SetOutlineColor1(new Color(0.117647059f,0.117647059f,0.117647059f,1));
			circle3.SetOutlineColor1(new Color(0.196078431f,0.196078431f,0.196078431f,1));
			currentCollider.active = false;
		}
		circle1.SetAntialiasingWidth(1f);
		circle2.SetAntialiasingWidth (1f);
		circle3.SetAntialiasingWidth (1f);

		circle1.RefreshMesh();
		circle2.RefreshMesh();
		circle3.RefreshMesh ();
	}
}

public class HintMenuScript : GraphicsMenuScript
{
	public TapGestureRecognizer tapRecognizer;
	public SwipeGestureRecognizer swipeRecognizer;
	public GameObject swipeBackCollider;
	public SolutionManagerMenu solutionManager;
	private Camera gridCamera;
	public GameObject pauseMenu;

	public RageSpline line1;
	public RageSpline line2;
	public RageSpline line3;
	public RageSpline line4;
	public RageSpline lamp;
	
	private bool _hintModeActivated = false;
	public bool hintModeActivated {		
		get { return _hintModeActivated; }
		set { _hintModeActivated = value; startTime = Time.time; changeComplete = false; }
	}

	private float startTime;	
	public float changeDuration = 1.0f; // in seconds
	private bool changeComplete = true;
	
	private Vector3 leftObjectCameraStartPosition;
	private Vector3 leftGridCameraStartPosition;
	private Vector3 leftPauseMenuStartPosition;
	private Vector3 leftHintMenuStartPosition;
	
	private Vector3 rightObjectCameraStartPosition;
	private Vector3 rightGridCameraStartPosition;
	private Vector3 rightPauseMenuStartPosition;
	private Vector3 rightHintMenuStartPosition;
	
	private void SetStartPositions()
	{
		leftObjectCameraStartPosition = gameCamera.transform.position;
		leftGridCameraStartPosition = gridCamera.transform.position;
		leftPauseMenuStartPosition = pauseMenu.transform.position;
		leftHintMenuStartPosition = this.transform.position;
		
		rightObjectCameraStartPosition = gameCamera.transform.position + new Vector3(Screen.width + player.settings.hintOffset, 0, 0);
		rightGridCameraStartPosition = gridCamera.transform.position + new Vector3(Screen.width + player.settings.hintOffset, 0, 0);
		rightPauseMenuStartPosition = pauseMenu.transform.position + new Vector3(Screen.width + player.settings.hintOffset, 0, 0);
		rightHintMenuStartPosition = this.transform.position + new Vector3(Screen.width + player.settings.hintOffset, 0, 0);		
	}
	
	public override void Start()
	{
		gridCamera = GameObject.Find("VectorCam").camera;
		SetStartPositions();
		CompleteInitialization();
		InitSwipeBackCollider();
		
		base.Start ();
	}
	
	private void InitSwipeBackCollider()
	{
		if(player.settings.playType == Settings.LevelPlayType.NORMAL || player.settings.playType == Settings.LevelPlayType.DOWNLOAD)
		{
			swipeBackCollider.transform.position = 
				rightObjectCameraStartPosition - new Vector3(
					0,
					0,
					-25);
			swipeBackCollider.transform.localScale *= player.settings.gridScale;
		}
		else
		{
			swipeBackCollider.active = false;
		}
	}
	
	private bool CheckIfSolutionIsAlreadyUsed()
	{
		string packNumber = string.Empty;
		string levelNumber = string.Empty; 
		
		if(player.settings.playType == Settings.LevelPlayType.DOWNLOAD)
		{
			packNumber = "d";
			levelNumber = player.settings.currentLevelData.levelCode;
		}
		else if(player.settings.playType == Settings.LevelPlayType.NORMAL)
		{
			packNumber = player.settings.pack_number.ToString();
			levelNumber = player.settings.level_number.ToString();
		}
		else
		{
			return false;
		}
				
		return SolutionManager.DefaultManager.IsSolutionAvaliableForCode(packNumber + "|" + levelNumber);
	}
	
	private void Update()
	{
		if(!changeComplete)
		{
			if(hintModeActivated)
			{
				gameCamera.transform.position = Vector3.Lerp(leftObjectCameraStartPosition, rightObjectCameraStartPosition, (Time.time - startTime)/changeDuration);
				gridCamera.transform.position = Vector3.Lerp(leftGridCameraStartPosition, rightGridCameraStartPosition, (Time.time - startTime)/changeDuration);				
				pauseMenu.transform.position = Vector3.Lerp(leftPauseMenuStartPosition, rightPauseMenuStartPosition, (Time.time - startTime)/changeDuration);				
				this.transform.position = Vector3.Lerp(leftHintMenuStartPosition, rightHintMenuStartPosition, (Time.time - startTime)/changeDuration);
			}
			else
			{
				gameCamera.transform.position = Vector3.Lerp(rightObjectCameraStartPosition, leftObjectCameraStartPosition, (Time.time - startTime)/changeDuration);	
				gridCamera.transform.position = Vector3.Lerp(rightGridCameraStartPosition, leftGridCameraStartPosition, (Time.time - startTime)/changeDuration);	
				pauseMenu.transform.position = Vector3.Lerp(rightPauseMenuStartPosition, leftPauseMenuStartPosition, (Time.time - startTime)/changeDuration);	
				this.transform.position = Vector3.Lerp(rightHintMenuStartPosition, leftHintMenuStartPosition, (Time.time - startTime)/changeDuration);	
			}
		
			if((Time.time - startTime) / changeDuration > 1.0f)
			{ 
				changeComplete = true;
				currentCollider.active = true;
			}	
		}
	}
	
	public override void OnEnable()
	{
		tapRecognizer.OnTap += OnTapEvent;
		swipeRecognizer.OnSwipe += OnSwipeEvent;
	}
	
	public override void OnDisable()
	{
		tapRecognizer.OnTap -= OnTapEvent;	
		swipeRecognizer.OnSwipe -= OnSwipeEvent;	
	}
	
	void OnSwipeEvent(SwipeGestureRecognizer recognizer)
	{
		Debug.Log(recognizer.Direction + "    " + recognizer.StartPosition);
		GameObject picked = PickObject(recognizer.StartPosition);
		if(picked != null && picked == swipeBackCollider)
		{
			GoBackToPlay();
		}
	}
	
	void OnTapEvent(TapGestureRecognizer recognizer)
	{
		GameObject pickedObject = PickObject(recognizer.Position);
		if(pickedObject == currentCollider)
		{
			SoundManager.DefaultManager.ButtonClickSound();
			GoBackToPlay();			
		}
	}
	
	void GoBackToPlay()
	{
		if(hintModeActivated)
		{
			ActivateSolution();
		}
		else
		{
			if(SolutionManager.DefaultManager.GetCountAvaliableSolution() == -1)
			{				
				ActivateSolution();
				solutionManager.StartUseSolution();
			}
			else
			{
				solutionManager.Activate = true;
			}
		}	
	}
	
	public void ActivateSolution()
	{
		hintModeActivated = !hintModeActivated;
		currentCollider.active = false;
	}
	
	public void CompleteInitialization()
	{
		RageSpline[] rageSplines = GetComponentsInChildren<RageSpline>();
		for(int i = 0; i < rageSplines.Length; i++)
		{
			rageSplines[i].SetAntialiasingWidth(0.5f * player.settings.scale);
			rageSplines[i].RefreshMesh(false, false, false);
		}
		
		if(player.settings.playType == Settings.LevelPlayType.TESTING)
		{
			SetConstructorMode();
		}
		else if(player.settings.playType == Settings.LevelPlayType.NORMAL || player.settings.playType == Settings.LevelPlayType.DOWNLOAD)
		{
			if(solutionManager.CheckIfSolutionIsAlreadyUsed())
			{
				SetSolutionActive();
			}
		}
	}
	
	public void SetSolutionActive()
	{
		lamp.SetFillColor1(new Color(0.2352941f, 0.4980392f, 0.2352941f, 1));
		lamp.RefreshMesh(false, false, false);
	}
	
	private void SetConstructorMode()
	{
		currentCollider.active = false;
		line1.SetFillColor1(new Color(0.19607843f, 0.19607843f, 0.19607843f, 1));
		line2.SetOutlineColor1(new Color(0.19607843f, 0.19607843f, 0.19607843f, 1));
		line3.SetOutlineColor1(new Color(0.19607843f, 0.19607843f, 0.19607843f, 1));
		line4.SetOutlineColor1(new Color(0.19607843f, 0.19607843f, 0.19607843f, 1));
		lamp.SetOutlineColor1(new Color(0.19607843f, 0.19607843f, 0.19607843f, 1));
		lamp.SetFillColor1(new Color(0.0784313726f, 0.0784313726f, 0.0784313726f, 1));
		lamp.RefreshMesh();
		line1.RefreshMesh();
		line2.RefreshMesh();
		line3.RefreshMesh();
		line4.RefreshMesh();
	}
}


public class LockMenuScript : GraphicsMenuScript
{
	public TapGestureRecognizer tapRecognizer;
	public RageSpline padLock;
	public RageSpline line;
	
	public override void Start ()
	{
		base.Start ();
		SetMeshRender (false);
	}
	
	public override void OnEnable()
	{
		tapRecognizer.OnTap += OnTapEvent;
	}

	public override void OnDisable()
	{
		tapRecognizer.OnTap -= OnTapEvent;	
	}

	void OnTapEvent(TapGestureRecognizer recognizer)
	{
		GameObject pickedObject = PickObject(recognizer.Position);
		if(pickedObject != null && currentCollider == pickedObject)
		{
			Debug.Log("lock tap");
			SoundManager.DefaultManager.ButtonClickSound();
			player.PrismSetLock();			
		}
	}
	
	public void SetMeshRender(bool flag)
	{
		if(flag)
		{
			padLock.SetFillColor1(new Color(0.392156863f,0.392156863f,0.392156863f, 1f));
			padLock.SetOutlineColor1(new Color(0.8627451f, 0.8627451f, 0.8627451f, 1));
			line.SetOutlineColor1(new Color(0.8627451f,0.8627451f,0.8627451f, 1)); 
		}
		else
		{
			padLock.SetFillColor1(new Color(0.0784313726f,0.0784313726f,0.0784313726f, 1f));
			padLock.SetOutlineColor1(new Color(0.19607843f, 0.19607843f, 0.19607843f, 1));
			line.SetOutlineColor1(new Color(0.19607843f,0.19607843f,0.19607843f, 1)); 
		}
		padLock.RefreshMesh();
		line.RefreshMesh();
		currentCollider.active = flag;
	} 
}


public class MirrorMenuScript : GraphicsMenuScript
{
	public override void Start ()
	{
		if(player.settings.playType == Settings.LevelPlayType.EDIT || player.settings.playType == Settings.LevelPlayType.TESTING)
		{
			balanceActive = false;
			balanceIndicator.renderer.enabled = false;
		}
		base.Start ();
	}

	public override string BaseName()
	{
		return Mirror.Name();		
	}
	
	public override void SetActive(bool flag)
	{
		if(flag)
		{
			RageSpline[] rageSplines = GetComponentsInChildren<RageSpline>();
			for(int i = 0; i < rageSplines.Length; i++)
			{
				rageSplines[i].SetOutlineColor1(new Color(0.8627451f,0.8627451f,0.8627451f, 1f));
				rageSplines[i].SetFillColor1(new Color(0.392156863f, 0.392156863f, 0.392156863f, 1));
				rageSplines[i].SetAntialiasingWidth(1f);
				rageSplines[i].RefreshMesh();
			}
			currentCollider.active = true;
		}
		else
		{
			RageSpline[] rageSplines = GetComponentsInChildren<RageSpline>();
			for(int i = 0; i < rageSplines.Length; i++)
			{
				rageSplines[i].SetOutlineColor1(new Color(0.196078431f,0.196078431f,0.196078431f, 1f));
				rageSplines[i].SetFillColor1(new Color(0.117647059f, 0.117647059f, 0.117647059f, 1));
				rageSplines[i].SetAntialiasingWidth(1f);
				rageSplines[i].RefreshMesh();
			}
			currentCollider.active = false;
		}
	}
	
}


public class PauseScript : MonoBehaviour 
{
	public TapGestureRecognizer tapRecognizer;
	private Camera gameCamera;
	public PlayPausedMenu pausedMenu;

	private Settings settings;
	
	private void Start()
	{
		gameCamera = GameObject.FindWithTag("ObjectCamera").camera;
		settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
	}
	
	void Update () 
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{	//work as an Android back button
#if UNITY_ANDROID && !UNITY_EDITOR
			if(settings.backButtonState != Settings.AndroidBackButtonState.NONE
				&& settings.backButtonState != Settings.AndroidBackButtonState.PAUSE_ACTIVE)
			{
				return;
			}
#endif
			
			if(pausedMenu.pauseActivate)			
				pausedMenu.LevelSelectButtonAction();
			else
			{
				if(pausedMenu.player.shareMenu != null && pausedMenu.player.shareMenu.GetComponent<CompleteLevelMenu>().Active)
				{
					pausedMenu.player.shareMenu.GetComponent<CompleteLevelMenu>().MenuButtonAction();
					return;
				}
				pausedMenu.pauseActivate = true;
			}

		}
	}
	
	void OnEnable()
	{
		tapRecognizer.OnTap += OnTapEvent;
	}
	void OnDisable()
	{
		tapRecognizer.OnTap -= OnTapEvent;
	}
	
	void OnTapEvent(TapGestureRecognizer recognizer)
	{
		GameObject pickedObject = PickObject(recognizer.Position);
		if(pickedObject != null && pickedObject == gameObject)
		{
			if(pausedMenu != null)
			{
				SoundManager.DefaultManager.ButtonClickSound();
				pausedMenu.pauseActivate = true;
			}
			Debug.Log("Pause tapped");
		}
	}

	public GameObject PickObject(Vector2 screenPos)
	{
		Ray ray = gameCamera.ScreenPointToRay(screenPos);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit)) 
		{
			return hit.collider.gameObject;
		}
		return null;
	}
}


public class PrismMenuScript : GraphicsMenuScript
{
	public override void Start ()
	{
		if(player.settings.playType == Settings.LevelPlayType.EDIT || player.settings.playType == Settings.LevelPlayType.TESTING)
		{
			balanceIndicator.renderer.enabled = false;
			balanceActive = false;
		}
		base.Start ();
	}

	public override string BaseName()
	{
		return Prism.Name();		
	}
	
	public override void SetActive(bool flag)
	{
		if(flag)
		{
			RageSpline[] rageSplines = GetComponentsInChildren<RageSpline>();
			for(int i = 0; i < rageSplines.Length; i++)
			{
				rageSplines[i].SetOutlineColor1(new Color(0.8627451f,0.8627451f,0.8627451f, 1f));
				rageSplines[i].SetFillColor1(new Color(0.392156863f, 0.392156863f, 0.392156863f, 1));
				rageSplines[i].SetAntialiasingWidth(1f);
				rageSplines[i].RefreshMesh();
			}
			currentCollider.active = true;
		}
		else
		{
			RageSpline[] rageSplines = GetComponentsInChildren<RageSpline>();
			for(int i = 0; i < rageSplines.Length; i++)
			{
				rageSplines[i].SetOutlineColor1(new Color(0.196078431f,0.196078431f,0.196078431f, 1f));
				rageSplines[i].SetFillColor1(new Color(0.117647059f, 0.117647059f, 0.117647059f, 1));
				rageSplines[i].SetAntialiasingWidth(1f);
				rageSplines[i].RefreshMesh();
			}
			currentCollider.active = false;
		}
	}	
}
