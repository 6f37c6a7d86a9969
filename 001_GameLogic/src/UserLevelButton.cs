/*
 * One entry in the user-level list, bound to a UserLevelData. Global finger down and up events
 * darken the pressed button and restore it on release. A tap recognizer performs the action: play
 * a downloaded level, open an own level in the constructor, open the share form and move the
 * camera, or ask the parent menu to remove this entry. Buttons are hit by raycasting from the
 * object camera onto one physics layer. UpdateLevelName reads the data without a null check, so
 * the data must be assigned before Start.
 */
using UnityEngine;

public class UserLevelButton : MonoBehaviour
{
	public TapGestureRecognizer tapRecognizer;

    public RageSpline playEditButton;
	public RageSpline shareButton;

	public TextMesh editText;
	public TextMesh shareText;
	/// <summary>
	/// Holds the button darkened by the last finger-down; finger-up restores it and clears the
	/// reference.
	/// </summary>
	private RageSpline activeSpline;
	

	public RageSpline downloadIndicator;
	public RageSpline prismMesh;
	public TextMesh textIndicator;
    public TextMesh numberText;
    
	public TextMesh levelName;
	public GameObject removeCollider;
    public GameObject playEditCollider;
	public GameObject shareCollider;
    
	private UserLevelData _userLevelData;

	public ConstructMenuInitializer parentMenu;
	public int number;

	public ShareForm shareForm;

    private Settings settings;
    private Camera gameCamera;

    public UserLevelData userLevelData { 
		get { return _userLevelData; }
		set { _userLevelData = value; }
	}


	void Start ()
	{
        gameCamera = GameObject.FindWithTag("ObjectCamera").camera;
        settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		 
		UpdateButton();
     	UpdateLevelName();
		InitAntiAliasing();
	}
	public void InitAntiAliasing()
	{
		RageSpline[] allSplines = GetComponentsInChildren<RageSpline>();
		for(int i = 0; i < allSplines.Length; i++)
		{
			{
				// The antialiasing width scales with the settings scale; for example, a scale of 2
				// gives a width of 1.0.
				allSplines[i].SetAntialiasingWidth(0.5f * settings.scale);
				allSplines[i].RefreshMesh();
			}
		}
	}

	void OnEnable()
	{
		// Handlers are added on enable and removed on disable, so hidden entries do not react to
		// touches elsewhere.
		FingerGestures.OnFingerDown += OnFingerDownEvent;
		FingerGestures.OnFingerUp += OnFingerUpEvent;
		tapRecognizer.OnTap += OnTapEvent;
	}

	void OnDisable()
	{
		FingerGestures.OnFingerDown -= OnFingerDownEvent;
		FingerGestures.OnFingerUp -= OnFingerUpEvent;
		tapRecognizer.OnTap -= OnTapEvent;
	}

	void OnFingerDownEvent( int fingerIndex, Vector2 fingerPos )
	{
		GameObject pickedObject = PickObject(fingerPos);
		if(pickedObject == playEditCollider)
		{
			// The pressed fill is 50/255 grey; finger-up sets it back to the 30/255 fill that
			// UpdateButton uses.
			playEditButton.SetFillColor1(new Color(50f / 255f, 50f / 255f, 50f / 255f));
			playEditButton.RefreshMesh();
            activeSpline = playEditButton;
		}

		if(pickedObject == shareCollider)
		{
			shareButton.SetFillColor1(new Color(50f / 255f, 50f / 255f, 50f / 255f));
			shareButton.RefreshMesh();
            activeSpline = shareButton;
		}
	}


	void OnFingerUpEvent( int fingerIndex, Vector2 fingerPos, float timeHeldDown )
	{
        if(activeSpline != null)
        {
			activeSpline.SetFillColor1(new Color(30.0f / 255.0f, 30.0f / 255.0f, 30.0f / 255.0f));
            activeSpline.RefreshMesh();
            activeSpline = null;
        }
	}

	void OnTapEvent( TapGestureRecognizer recognizer )
	{
		Vector2 fingerPos = recognizer.Position;
		GameObject pickedObject = PickObject(fingerPos);
		if(pickedObject == playEditCollider)
		{
            // Disabling the collider stops repeated taps from starting the scene load again.
            playEditCollider.collider.enabled = false;
			SoundManager.DefaultManager.ButtonClickSound();
            Debug.Log(_userLevelData.path);
            settings.currentLevelData = userLevelData;
			// Downloaded levels can only be played; the user's own levels open in the constructor
			// for editing.
			if(_userLevelData.downloaded)
			{
				settings.playType = Settings.LevelPlayType.DOWNLOAD; 
				SceneManager.DefaultManager.LoadScene("LevelPlay");
			}
			else 
			{
				settings.playType = Settings.LevelPlayType.EDIT; 
				SceneManager.DefaultManager.LoadScene("Constructor");
			}
		}

		if(pickedObject == shareCollider)
		{
			SoundManager.DefaultManager.ButtonClickSound();
            settings.currentLevelData = userLevelData;
			// The camera move is invoked by name after 0.1 seconds.
			Invoke("CameraMove", 0.1f);
			Debug.Log("sharing...");
		}

		if(pickedObject == removeCollider)
		{
			// Removal is ignored while the parent menu is still animating.
			if(!parentMenu.isLerpEnabled)
			{
				SoundManager.DefaultManager.ButtonClickSound();
				parentMenu.RemoveItem(this);
			}
		}
	}

	public void CameraMove()
	{
		if(shareForm != null)
		{
			shareForm.currentUserlevelData = _userLevelData;
			shareForm.SetLevelName(_userLevelData.name);
			shareForm.child = this;
			shareForm.active = true;

		}
		 
        Vector3 position = gameCamera.transform.position;
        // The camera keeps its z and moves to 2.5 screen widths right and 1.5 screen heights down;
        // an 800x480 screen gives x 2000 and y -720.
        position.y = -Screen.height * 1.5f;
		position.x = Screen.width * 2.5f;
        gameCamera.transform.position = position;
	}
 

	public void UpdateText() 
	{
		if(_userLevelData == null)
			return; 

		if(_userLevelData.downloaded)
		{
			editText.text = LocalizeManager.GetWord("Play"); 
			prismMesh.SetFillColor1(new Color(150f / 255f, 75f / 255f, 0f));
		}
		else 
		{
			editText.text = LocalizeManager.GetWord("Edit"); 
			prismMesh.SetFillColor1(new Color(50f / 255f, 70f / 255f, 40f / 255f));
		}
		
		shareText.text = LocalizeManager.GetWord("Share");

		prismMesh.RefreshMesh();
		
	}

	public void UpdateLevelName ()
	{
		levelName.text = userLevelData.name;
	}

	public void UpdateButton()
	{
		if(_userLevelData == null)
			return; 
		// Despite its name, this holds the share label's local position, and only its z is
		// changed.
		Vector3 shareRotate = shareText.transform.localPosition;
		if(_userLevelData.shareEnable)
		{		
			// With sharing disabled, the collider is turned off so taps cannot hit it, and the
			// button is drawn with a faded outline (alpha 0.2) and fill (alpha 0.8).
			shareCollider.active = true;
			shareButton.SetFillColor1(new Color(30.0f / 255.0f, 30.0f / 255.0f, 30.0f / 255.0f));
			shareButton.SetOutlineColor1(new Color(100.0f / 255.0f, 100.0f / 255.0f, 100.0f / 255.0f));

			shareRotate.z = -0.1f;

		}
		else
		{
			shareCollider.active = false;
			shareButton.SetOutlineColor1(new Color(50.0f / 255.0f, 50.0f / 255.0f, 50.0f / 255.0f, 0.2f));
			shareButton.SetFillColor1(new Color(30.0f / 255.0f, 30.0f / 255.0f, 30.0f / 255.0f, 0.8f));

			shareRotate.z = 0.1f;
		}
		shareText.transform.localPosition = shareRotate;
		shareButton.RefreshMesh();
		
		playEditButton.SetFillColor1(new Color(30.0f / 255.0f, 30.0f / 255.0f, 30.0f / 255.0f));
		playEditButton.SetOutlineColor1(new Color(100.0f / 255.0f, 100.0f / 255.0f, 100.0f / 255.0f));
		playEditButton.RefreshMesh();
		
	}
                                       
	/// <summary>
	/// Shows the number field only once level data has been assigned.
	/// </summary>
	public void UpdateNumber()
	{
		if(_userLevelData == null) 
            return;
		
		numberText.text = number.ToString();
	}

    public GameObject PickObject( Vector2 screenPos ) 
	{
        Ray ray = gameCamera.ScreenPointToRay( screenPos );
		RaycastHit hit;
		
		// The mask 8192 is 1 << 13, so only colliders on layer 13 within 100 units are hit.
		if( Physics.Raycast(ray, out hit, 100f, 8192)) 
		{
			return hit.collider.gameObject;
		}
		
		return null;
	}
}
