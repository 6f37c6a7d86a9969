/*
 * Drives a sliding colour dock that lets the player recolour the active object. Start caches the
 * player and camera, parks the dock off-screen, and scales, tints and smooths the swatch splines.
 * InitPositions is the entry point for each refresh. It enables or dims each swatch against the
 * map's available colours and the active component's own colour, lights a single halo, and lays
 * the swatches out across the screen. Taps are raycast through the object camera: a hit on a
 * swatch collider moves the halo and calls player.SetColor. Setting Active starts a timed slide
 * between the hidden and shown positions in Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class DockMenuColor : MonoBehaviour
{
	/// <summary>
	/// Swatch splines, matched by name to the colliders and halos below; the dock spline is the
	/// backdrop that InitPositionsColors centres behind them.
	/// </summary>
	public RageSpline redColor;
	public RageSpline greenColor;
	public RageSpline blueColor;
	public RageSpline cyanColor;
	public RageSpline yellowColor;
	public RageSpline magentaColor;
	public RageSpline whiteColor;
	public RageSpline dock;
	/// <summary>
	/// Tap targets for the swatches, compared by reference in OnTapEvent. A dimmed swatch has its
	/// collider GameObject deactivated, so raycasts cannot hit it and the tap selects nothing.
	/// </summary>
	public GameObject redColorCollider;
	public GameObject greenColorCollider;
	public GameObject blueColorCollider;
	public GameObject cyanColorCollider;
	public GameObject yellowColorCollider;
	public GameObject magentaColorCollider;
	public GameObject whiteColorCollider;
	/// <summary>
	/// Selection rings; ClearColorHalo and InitCurrentHalo keep at most one of them rendered.
	/// </summary>
	public RageSpline redColorHalo;
	public RageSpline greenColorHalo;
	public RageSpline blueColorHalo;
	public RageSpline cyanColorHalo;
	public RageSpline yellowColorHalo;
	public RageSpline magentaColorHalo;
	public RageSpline whiteColorHalo;
	public TapGestureRecognizer tapRecognizer;

	private Camera gameCamera;

	public bool preActive = false;
	private bool _active = false;
	/// <summary>
	/// Any assignment, even of the current value, restarts the slide from the far end, because
	/// startTime is reset and Update interpolates from the opposite position.
	/// </summary>
	public bool Active 
	{
		get
		{
			return _active;
		}
		set 
		{
			_lerpComplete = false;
			_active = value;
			startTime = Time.time;
		}
	}
	
	/// <summary>
	/// Slide time in seconds.
	/// </summary>
	public float duration = 0.2f;
	private float startTime;
	
	/// <summary>
	/// Both positions are computed once in Start from the scale setting, so changing the scale
	/// afterwards does not move them.
	/// </summary>
	private Vector3 activePosition;
	private Vector3 disactivePosition;

	/// <summary>
	/// While false, Update rewrites transform.position every frame.
	/// </summary>
	private bool _lerpComplete = true;

	GameLogic.ShemeComponent shemeComponent;
	private Player player;
	// Use this for initialization
	void Start ()
	{
		// The Player and ObjectCamera tags must exist when Start runs, or these lookups throw.
		player = GameObject.FindWithTag("Player").GetComponent<Player>();
		gameCamera = GameObject.FindWithTag("ObjectCamera").GetComponent<Camera>();
		// The hidden position is 60 scaled units below the shown one. For example, at scale 2 the
		// dock rests at y = -120 and slides up to y = 0.
		disactivePosition = new Vector3(0, -60 * player.settings.scale, -10);
		activePosition = new Vector3(0, 0 * player.settings.scale, -10);
		transform.position = disactivePosition;
		_active = false;
		_lerpComplete = true;
		// InitScales multiplies the current localScale, so it must run exactly once; a second call
		// would compound the scale.
		InitScales();
		InitColours();
		InitAntiAliasing();
	}

	/// <summary>
	/// Under the pigment colour model the fills come from the game's colour table, and otherwise
	/// the fills set in the scene are kept. CorrectColorsBlockKey later sets its own fills in both
	/// models.
	/// </summary>
	void InitColours()
	{
		if (GameLogic.RGBColor.colorModel == GameLogic.RGBColor.ColorModel.PIGMENT_BASE)
		{
			redColor.SetFillColor1(GameLogic.RGBColor.RED._color);
			greenColor.SetFillColor1(GameLogic.RGBColor.GREEN._color);
			blueColor.SetFillColor1(GameLogic.RGBColor.BLUE._color);
			cyanColor.SetFillColor1(GameLogic.RGBColor.CYAN._color);
			yellowColor.SetFillColor1(GameLogic.RGBColor.YELLOW._color);
			magentaColor.SetFillColor1(GameLogic.RGBColor.MAGENTA._color);
		}
	}

	/// <summary>
	/// The antialiasing width grows with the display scale so that edges keep the same softness;
	/// each spline needs RefreshMesh for the new width to take effect.
	/// </summary>
	void InitAntiAliasing()
	{
		this.redColor.SetAntialiasingWidth(0.5f * player.settings.scale);
		this.greenColor.SetAntialiasingWidth(0.5f * player.settings.scale);
		this.blueColor.SetAntialiasingWidth(0.5f * player.settings.scale);
		
		this.cyanColor.SetAntialiasingWidth(0.5f * player.settings.scale);
		this.yellowColor.SetAntialiasingWidth(0.5f * player.settings.scale);
		this.magentaColor.SetAntialiasingWidth(0.5f * player.settings.scale);
		this.whiteColor.SetAntialiasingWidth(0.5f * player.settings.scale);		
		this.dock.SetAntialiasingWidth(0.5f * player.settings.scale);

		this.redColor.RefreshMesh();
		this.greenColor.RefreshMesh();
		this.blueColor.RefreshMesh();

		this.cyanColor.RefreshMesh();
		this.yellowColor.RefreshMesh();
		this.magentaColor.RefreshMesh();
		this.whiteColor.RefreshMesh();
		this.dock.RefreshMesh();

	}
	
	/// <summary>
	/// Subscribing in OnEnable and removing the handler in OnDisable keeps a disabled dock from
	/// reacting to taps; delegate equality lets the new delegate instance remove the earlier one.
	/// </summary>
	void OnEnable()
	{
		tapRecognizer.OnTap += new FGComponent.EventDelegate<TapGestureRecognizer>(OnTapEvent);
	}

	void OnDisable()
	{
		tapRecognizer.OnTap -= new FGComponent.EventDelegate<TapGestureRecognizer>(OnTapEvent);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Vector3.Lerp clamps t to [0,1], so once duration has passed the dock stays at the
		// target. For example, 0.1 s into a 0.2 s slide, t = 0.5 and the dock is halfway.
		if (!_lerpComplete)
		{
			if (_active)
			{
				transform.position = Vector3.Lerp(disactivePosition, activePosition, (Time.time - startTime)/duration);
			}
			else
			{
				transform.position = Vector3.Lerp(activePosition, disactivePosition, (Time.time - startTime)/duration);
			}
		}

	}

	/// <summary>
	/// Sets the six chromatic swatches (white is handled in InitPositions) to full opacity with an
	/// active collider, or to alpha 0.1 with a disabled collider. The active GameObject must carry
	/// a GraphicsComponent with a non-null shemeComponent; InitPositions checks this before
	/// calling.
	/// </summary>
	void CorrectColorsBlockKey()
	{
		GraphicsComponent grr = player.activeGameObject.GetComponent<GraphicsComponent>();
		GameLogic.ShemeComponent shemeComp = grr.shemeComponent;
		// The list is fetched with the flag true and then replaced by the false variant whenever
		// the active component is not exactly a BlockKey, since GetType equality excludes
		// subclasses.
		List<GameLogic.RGBColor> avalibleColors = player.map.GetAvalibleBlockKeyColors(true);

		if (shemeComp.GetType() != typeof(GameLogic.BlockKey))
		{
			avalibleColors = player.map.GetAvalibleBlockKeyColors(false);
		}

		// A swatch stays enabled when its colour is the component's current colour, even if the
		// map no longer offers it, so the current choice always remains visible and tappable.
		if (avalibleColors.Contains(GameLogic.RGBColor.CYAN) || shemeComp.color == GameLogic.RGBColor.CYAN )
		{

			RageSpline cyanCSpline = cyanColor.GetComponent<RageSpline>();
			// Under the pigment model the fill comes from the colour table; otherwise it is a
			// literal colour. The same split is repeated in every branch below.
			if (GameLogic.RGBColor.colorModel == GameLogic.RGBColor.ColorModel.PIGMENT_BASE)
			{
				cyanCSpline.SetFillColor1(GameLogic.RGBColor.CYAN._color);
			}
			else
			{
				cyanCSpline.SetFillColor1(new Color(7.0f/255.0f, 200f/255.0f, 206f/255.0f));
			}
			cyanCSpline.SetOutlineColor1(new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f));
			cyanCSpline.RefreshMesh();
			cyanColorCollider.active = true;
		}
		else
		{
			RageSpline cyanCSpline = cyanColor.GetComponent<RageSpline>();
			if (GameLogic.RGBColor.colorModel == GameLogic.RGBColor.ColorModel.PIGMENT_BASE)
			{
				// Color is a struct, so changing alpha on this copy leaves the shared table entry
				// untouched.
				Color col = GameLogic.RGBColor.CYAN._color;
				col.a = 0.1f;
				cyanCSpline.SetFillColor1(col);
			}
			else
			{
				cyanCSpline.SetFillColor1(new Color(7.0f/255.0f, 200f/255.0f, 206f/255.0f, 0.1f));
			}
			
			cyanCSpline.SetOutlineColor1(new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f, 0.1f));
			cyanCSpline.RefreshMesh();
			cyanColorCollider.active = false;
		}

		if (avalibleColors.Contains(GameLogic.RGBColor.RED) || shemeComp.color == GameLogic.RGBColor.RED)
		{

			RageSpline cRedSpline = redColor.GetComponent<RageSpline>();
			if (GameLogic.RGBColor.colorModel == GameLogic.RGBColor.ColorModel.PIGMENT_BASE)
			{
				cRedSpline.SetFillColor1(GameLogic.RGBColor.RED._color);
			}
			else
			{
				cRedSpline.SetFillColor1(new Color(1, 0f, 0f));
			}
			cRedSpline.SetOutlineColor1(new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f));
			cRedSpline.RefreshMesh();
			redColorCollider.active = true;
		}
		else
		{
			RageSpline cRedSpline = redColor.GetComponent<RageSpline>();
			if (GameLogic.RGBColor.colorModel == GameLogic.RGBColor.ColorModel.PIGMENT_BASE)
			{
				Color col = GameLogic.RGBColor.RED._color;
				col.a = 0.1f;
				cRedSpline.SetFillColor1(col);
			}
			else
			{
				cRedSpline.SetFillColor1(new Color(1, 0f, 0f, 0.1f));
			}
			
			cRedSpline.SetOutlineColor1(new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f,0.1f));
			cRedSpline.RefreshMesh();
			redColorCollider.active = false;
		}

		if (avalibleColors.Contains(GameLogic.RGBColor.GREEN) || shemeComp.color == GameLogic.RGBColor.GREEN)
		{
			
			RageSpline cGreenSpline = greenColor.GetComponent<RageSpline>();
			if (GameLogic.RGBColor.colorModel == GameLogic.RGBColor.ColorModel.PIGMENT_BASE)
			{
				cGreenSpline.SetFillColor1(GameLogic.RGBColor.GREEN._color);
			}
			else
			{
				cGreenSpline.SetFillColor1( new Color(29.0f/255.0f, 183.0f/255.0f, 0f/255.0f));
			}
			cGreenSpline.SetOutlineColor1(new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f));
			cGreenSpline.RefreshMesh();
			greenColorCollider.active = true;
		}
		else
		{
			RageSpline cGreenSpline = greenColor.GetComponent<RageSpline>();
			if (GameLogic.RGBColor.colorModel == GameLogic.RGBColor.ColorModel.PIGMENT_BASE)
			{
				Color col = GameLogic.RGBColor.GREEN._color;
				col.a = 0.1f;
				cGreenSpline.SetFillColor1(col);
			}
			else
			{
				cGreenSpline.SetFillColor1(new Color(29.0f/255.0f, 183.0f/255.0f, 0f/255.0f,0.1f));
			}
			cGreenSpline.SetOutlineColor1(new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f,0.1f));
			cGreenSpline.RefreshMesh();
			greenColorCollider.active = false;
		}

		if (avalibleColors.Contains(GameLogic.RGBColor.BLUE) || shemeComp.color == GameLogic.RGBColor.BLUE)
		{
			
			RageSpline cBlueSpline = blueColor.GetComponent<RageSpline>();
			if (GameLogic.RGBColor.colorModel == GameLogic.RGBColor.ColorModel.PIGMENT_BASE)
			{
				cBlueSpline.SetFillColor1(GameLogic.RGBColor.BLUE._color);
			}
			else
			{
				cBlueSpline.SetFillColor1(new Color(22.0f/255.0f, 75.0f/255.0f, 1f));
			}
			cBlueSpline.SetOutlineColor1(new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f));
			cBlueSpline.RefreshMesh();
			blueColorCollider.active = true;
		}
		else
		{
			RageSpline cBlueSpline = blueColor.GetComponent<RageSpline>();
			if (GameLogic.RGBColor.colorModel == GameLogic.RGBColor.ColorModel.PIGMENT_BASE)
			{
				Color col = GameLogic.RGBColor.BLUE._color;
				col.a = 0.1f;
				cBlueSpline.SetFillColor1(col);
			}
			else
			{
				cBlueSpline.SetFillColor1(new Color(22.0f/255.0f, 75.0f/255.0f, 1f,0.1f));
			}
			cBlueSpline.SetOutlineColor1(new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f,0.1f));
			cBlueSpline.RefreshMesh();
			blueColorCollider.active = false;
		}

		if (avalibleColors.Contains(GameLogic.RGBColor.YELLOW) || shemeComp.color == GameLogic.RGBColor.YELLOW)
		{
			
			RageSpline cYellowSpline = yellowColor.GetComponent<RageSpline>();
			if (GameLogic.RGBColor.colorModel == GameLogic.RGBColor.ColorModel.PIGMENT_BASE)
			{
				cYellowSpline.SetFillColor1(GameLogic.RGBColor.YELLOW._color);
			}
			else
			{
				cYellowSpline.SetFillColor1(new Color(1f, 235.0f/255.0f, 4f/255.0f));
			}
			cYellowSpline.SetOutlineColor1(new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f));
			cYellowSpline.RefreshMesh();
			yellowColorCollider.active = true;
		}
		else
		{
			RageSpline cYellowSpline = yellowColor.GetComponent<RageSpline>();
			if (GameLogic.RGBColor.colorModel == GameLogic.RGBColor.ColorModel.PIGMENT_BASE)
			{
				Color col = GameLogic.RGBColor.YELLOW._color;
				col.a = 0.1f;
				cYellowSpline.SetFillColor1(col);
			}
			else
			{
				cYellowSpline.SetFillColor1(new Color(1f, 235.0f/255.0f, 4f/255.0f, 0.1f));
			}
			cYellowSpline.SetOutlineColor1(new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f,0.1f));
			cYellowSpline.RefreshMesh();
			yellowColorCollider.active = false;
		}

		if (avalibleColors.Contains(GameLogic.RGBColor.MAGENTA) || shemeComp.color == GameLogic.RGBColor.MAGENTA)
		{
			
			RageSpline cMagentaSpline = magentaColor.GetComponent<RageSpline>();
			if (GameLogic.RGBColor.colorModel == GameLogic.RGBColor.ColorModel.PIGMENT_BASE)
			{
				cMagentaSpline.SetFillColor1(GameLogic.RGBColor.MAGENTA._color);
			}
			else
			{
				cMagentaSpline.SetFillColor1(new Color(193.0f/255.0f, 39.0f/255.0f, 153.0f/255.0f));
			}
			cMagentaSpline.SetOutlineColor1(new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f));
			cMagentaSpline.RefreshMesh();
			magentaColorCollider.active = true;
		}
		else
		{
			RageSpline cMagentaSpline = magentaColor.GetComponent<RageSpline>();
			if (GameLogic.RGBColor.colorModel == GameLogic.RGBColor.ColorModel.PIGMENT_BASE)
			{
				Color col = GameLogic.RGBColor.MAGENTA._color;
				col.a = 0.1f;
				cMagentaSpline.SetFillColor1(col);
			}
			else
			{
				cMagentaSpline.SetFillColor1(new Color(193.0f/255.0f, 39.0f/255.0f, 153.0f/255.0f, 0.1f));
			}
			cMagentaSpline.SetOutlineColor1(new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f, 0.1f));
			cMagentaSpline.RefreshMesh();
			magentaColorCollider.active = false;
		}
	}
	
	/// <summary>
	/// Refresh sequence to run each time the active object changes. It dims or enables the
	/// swatches, resets the halos, marks the current colour, sets up the white swatch and lays
	/// everything out. It does nothing when the active object has no scheme component.
	/// </summary>
	public void InitPositions()
	{
		GraphicsComponent grr = player.activeGameObject.GetComponent<GraphicsComponent>();
		GameLogic.ShemeComponent shemeComp = grr.shemeComponent;
		if (shemeComp == null)
			return;
		CorrectColorsBlockKey();
		// The halos are cleared first so that InitCurrentHalo leaves exactly one lit, or none if
		// the colour matches no swatch.
		ClearColorHalo();
		InitCurrentHalo(shemeComp);

		// The white swatch can be picked only for an exact Block; for any other component it is
		// drawn almost invisible (fill alpha 0.02) and its collider is disabled.
		if (player.activeGameObject.GetComponent<GraphicsComponent>().shemeComponent.GetType() == typeof(GameLogic.Block))
		{
			RageSpline cWhiteSpline = whiteColor.GetComponent<RageSpline>();
			cWhiteSpline.SetFillColor1(new Color(1f, 1f, 1f, 1f));
			cWhiteSpline.SetOutlineColor1(new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f));
			cWhiteSpline.RefreshMesh();
			whiteColorCollider.active = true;
		}
		else
		{
			RageSpline cWhiteSpline = whiteColor.GetComponent<RageSpline>();
			cWhiteSpline.SetFillColor1(new Color(1f, 1f, 1f, 0.02f));
			cWhiteSpline.SetOutlineColor1(new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f,0.1f));
			cWhiteSpline.RefreshMesh();
			whiteColorCollider.active = false;
		}

		// Layout runs last and reads Screen.width on every call, so a refresh also adapts to a
		// changed screen width.
		InitPositionsColors();

	}
	
	/// <summary>
	/// Multiplies each swatch's current scale by the display scale. Null fields are skipped, so a
	/// swatch that is not assigned in the scene does not stop the rest.
	/// </summary>
	public void InitScales()
	{
		float scale = player.settings.scale;
		if (whiteColor != null)
			whiteColor.transform.localScale *= scale;
		
		if (cyanColor != null)
			cyanColor.transform.localScale *= scale;
		
		if (redColor != null)
			redColor.transform.localScale *= scale;
		
		if (greenColor != null)
			greenColor.transform.localScale *= scale;
		
		if (blueColor != null)
			blueColor.transform.localScale *= scale;
		
		if (yellowColor != null)
			yellowColor.transform.localScale *= scale;
		
		if (magentaColor != null)
			magentaColor.transform.localScale *= scale;
		
		if (dock != null)
			dock.transform.localScale *= scale;
	}
	
	/// <summary>
	/// Splits the screen width into 14 cells and centres each of the seven swatches on an odd cell
	/// boundary, so they are evenly spaced with one cell of margin at each edge.
	/// </summary>
	public void InitPositionsColors()
	{
		float scale = player.settings.scale;
		int cellNumber = 14;
		
		float width = Screen.width;
		// For example, with a width of 1400 px, xPos is 100, so white sits at x = 100, cyan at
		// 300, and so on up to magenta at 1300, all at y = 27 × scale.
		float xPos = width / cellNumber;
		
		if (whiteColor != null)
			whiteColor.transform.localPosition = new Vector3(1 * xPos, 27 * scale, 0);
		
		if (cyanColor != null)
			cyanColor.transform.localPosition = new Vector3(3 * xPos, 27 * scale, 0);
		
		if (redColor != null)
			redColor.transform.localPosition = new Vector3(5 * xPos, 27 * scale, 0);
		
		if (greenColor != null)
			greenColor.transform.localPosition = new Vector3(7 * xPos, 27 * scale, 0);
		
		if (blueColor != null)
			blueColor.transform.localPosition = new Vector3(9 * xPos, 27 * scale, 0);
		
		if (yellowColor != null)
			yellowColor.transform.localPosition = new Vector3(11 * xPos, 27 * scale, 0);
		
		if (magentaColor != null)
			magentaColor.transform.localPosition = new Vector3(13 * xPos, 27 * scale, 0);
		
		// The dock backdrop is centred horizontally, slightly lower, and at z = 1 so that it sits
		// behind the swatches at z = 0.
		if (dock != null)
			dock.transform.localPosition = new Vector3(Screen.width/2, 25 * scale, 1);
		
	}
	
	/// <summary>
	/// At most one branch can match, because findObject is a single object. Each matching branch
	/// clears all halos before lighting its own, so the ring always follows the last colour sent to
	/// player.SetColor.
	/// </summary>
	void OnTapEvent(TapGestureRecognizer recognizer)
	{
		// Returns null when the ray hits nothing, and then no branch runs.
		GameObject findObject = PickObject(recognizer.Position);

		if (findObject == redColorCollider)
		{
			ClearColorHalo();
			redColorHalo.renderer.enabled = true;
			player.SetColor(GameLogic.RGBColor.RED);
		}

		if (findObject == greenColorCollider)
		{
			ClearColorHalo();
			greenColorHalo.renderer.enabled = true;
			player.SetColor(GameLogic.RGBColor.GREEN);

		}

		if (findObject == blueColorCollider)
		{
			ClearColorHalo();
			blueColorHalo.renderer.enabled = true;
			player.SetColor(GameLogic.RGBColor.BLUE);
		}

		if (findObject == cyanColorCollider)
		{
			ClearColorHalo();
			cyanColorHalo.renderer.enabled = true;
			player.SetColor(GameLogic.RGBColor.CYAN);
		}

		if (findObject == yellowColorCollider)
		{
			ClearColorHalo();
			yellowColorHalo.renderer.enabled = true;
			player.SetColor(GameLogic.RGBColor.YELLOW);
		}

		if (findObject == magentaColorCollider)
		{
			ClearColorHalo();
			magentaColorHalo.renderer.enabled = true;
			player.SetColor(GameLogic.RGBColor.MAGENTA);
		}

		if (findObject == whiteColorCollider)
		{
			ClearColorHalo();
			// The white swatch means TRANSPARENT for an exact Block and WHITE for anything else,
			// which matches InitCurrentHalo lighting the white halo for either colour.
			if (player.activeGameObject.GetComponent<GraphicsComponent>().shemeComponent.GetType() == typeof(GameLogic.Block))
			{
				whiteColorHalo.renderer.enabled = true;
				player.SetColor(GameLogic.RGBColor.TRANSPARENT);
			}
			else
			{
				player.SetColor(GameLogic.RGBColor.WHITE);
				whiteColorHalo.renderer.enabled = true;
			}
		}
		
	}

	/// <summary>
	/// Hides only the rendering, leaving the halo objects active.
	/// </summary>
	void ClearColorHalo()
	{
		whiteColorHalo.renderer.enabled = false;
		cyanColorHalo.renderer.enabled = false;
		redColorHalo.renderer.enabled = false;
		greenColorHalo.renderer.enabled = false;
		blueColorHalo.renderer.enabled = false;
		yellowColorHalo.renderer.enabled = false;
		magentaColorHalo.renderer.enabled = false;
	}

	/// <summary>
	/// Lights the halo for the component's current colour and stops at the first match. A colour
	/// outside these seven leaves every halo off.
	/// </summary>
	void InitCurrentHalo(GameLogic.ShemeComponent activeComponent)
	{
		if (activeComponent.color == GameLogic.RGBColor.CYAN)
		{
			cyanColorHalo.renderer.enabled = true;
			return;
		}

		if(activeComponent.color == GameLogic.RGBColor.RED)
		{
			redColorHalo.renderer.enabled = true;
			return;
		}

		if(activeComponent.color == GameLogic.RGBColor.GREEN)
		{
			greenColorHalo.renderer.enabled = true;
			return;
		}

		if(activeComponent.color == GameLogic.RGBColor.BLUE)
		{
			blueColorHalo.renderer.enabled = true;
			return;
		}

		if(activeComponent.color == GameLogic.RGBColor.YELLOW)
		{
			yellowColorHalo.renderer.enabled = true;
			return;
		}

		if(activeComponent.color == GameLogic.RGBColor.MAGENTA)
		{
			magentaColorHalo.renderer.enabled = true;
			return;
		}

		if (activeComponent.color == GameLogic.RGBColor.WHITE || activeComponent.color == GameLogic.RGBColor.TRANSPARENT)
		{
			whiteColorHalo.renderer.enabled = true;
			return;
		}
	}
	
	/// <summary>
	/// Casts a ray from the object camera through the screen point and returns the GameObject of
	/// the nearest collider hit, or null if nothing is hit. The method is virtual so subclasses can
	/// change what counts as a hit.
	/// </summary>
	public virtual GameObject PickObject(Vector2 screenPos)
	{
		// Ray through touch position.
		Ray ray = gameCamera.ScreenPointToRay(screenPos);
		
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit))
		{
			return hit.collider.gameObject;
		}
		else
		{
			return null;
		}
	}	
}
