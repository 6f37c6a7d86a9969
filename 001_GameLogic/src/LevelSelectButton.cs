/*
 * Drives one numbered level button. It shows the number, a padlock when locked, up to three stars
 * from saved ratings and a solution indicator, darkens while pressed, and on tap loads the level's
 * data from Resources into Settings and opens the LevelPlay scene. The indicators are read from
 * saved preferences 0.1 s after Start, keyed by settings.pack_number and this button's number.
 * Each button listens to the global finger events and reacts only when the hit collider is its
 * own.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelSelectButton : MonoBehaviour 
{
    public TapGestureRecognizer tapRecognizer;
	public GameObject _collider;
    public GameObject padlock;
    public GameObject solutionIndicator;
    [SerializeField]
    public List<RageSpline> stars;

    public TextMesh textNumber;

    private Settings settings;

    private Camera gameCamera;

	private RageSpline activeSpline;

    /// <summary>
    /// Stays -1 until the level menu assigns a number.
    /// </summary>
    private int _number = -1;
    public int Number
    {
        get
        {
            return _number;
        }

        set
        {
            _number = value;
            textNumber.text = value.ToString();
        }
    }

    private void Start()
    {
        settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
        gameCamera = GameObject.FindWithTag("ObjectCamera").camera;

        this.GetComponent<RageSpline>().SetAntialiasingWidth(0.5f * settings.scale);
        this.GetComponent<RageSpline>().RefreshMesh();
        // The delay lets the level menu's Start assign Number before the star and solution keys
        // are built from it.
        Invoke("UpdateIndicators", 0.1f);
    }

    void OnEnable()
    {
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

    private void OnFingerDownEvent(int fingerIndex, Vector2 fingerPos)
    {
        // Every button receives every finger-down event; only the one whose own collider was hit
        // darkens.
        GameObject selectedObject = PickObject(fingerPos);
        if (selectedObject == _collider)
        {
            this.GetComponent<RageSpline>().SetFillColor1(new Color(15.0f / 255.0f, 15.0f / 255.0f, 15.0f / 255.0f));
            this.GetComponent<RageSpline>().SetFillColor2(new Color(30.0f / 255.0f, 30.0f / 255.0f, 30.0f / 255.0f));
            this.GetComponent<RageSpline>().RefreshMesh();

            activeSpline = this.GetComponent<RageSpline>();

        }
    }

    private void OnFingerUpEvent(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
        if(activeSpline != null)
        {
            activeSpline.SetFillColor1(new Color(50.0f / 255.0f, 50.0f / 255.0f, 50.0f / 255.0f));
            activeSpline.SetFillColor2(new Color(15.0f / 255.0f, 15.0f / 255.0f, 15.0f / 255.0f));
            activeSpline.RefreshMesh();
            activeSpline = null;
        }
    }
    
    private void OnTapEvent(TapGestureRecognizer recognizer)
    {
        GameObject selectedObject = PickObject(recognizer.Position);
        if (selectedObject == _collider)
        {
			// Disabling the collider first stops a repeat tap from loading the level twice.
			_collider.collider.enabled = false;
            SoundManager.DefaultManager.ButtonClickSound();
            settings.level_number = _number;

            // Pack 2, level 7 gives level_for_play/pack_2/pack2_7; the asset must exist there,
            // since Resources.Load returns null otherwise and the next line would throw.
            string path = "level_for_play/pack_" + settings.pack_number.ToString() + "/pack" + settings.pack_number.ToString() + "_" + _number.ToString();
            TextAsset txtAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
            // The level text reaches the LevelPlay scene through Settings.
            settings.currentLevelEncryptedData = txtAsset.text;
            settings.playType = Settings.LevelPlayType.NORMAL;

            SceneManager.DefaultManager.LoadScene("LevelPlay");
        }
    }

    private void UpdateIndicators()
    {
        UpdateSolution();
        UpdateStars();
    }

    /// <summary>
    /// Only the saved strings 1, 2 and 3 count; anything else, including no entry, means no stars.
    /// With count 2 and three stars, the first two turn yellow and the third grey.
    /// </summary>
    private void UpdateStars()
    {
        string code = "levelPlay|starRating|" + settings.pack_number.ToString() + "|" + _number.ToString();
        string result = EncryptedPlayerPrefs.GetString(code);

        int count = 0;
        if (result == "1")
        {
            count = 1;
        }
        else if (result == "2")
        {
            count = 2;
        }
        else if (result == "3")
        {
            count = 3;
        }

        for (int i = 0; i < stars.Count; i++)
        {
            if (i + 1 <= count)
            {
                SetStarActive(stars[i]);
            }
            else
            {
                SetStarDisactive(stars[i]);
            }
        }
    }

    private void SetStarActive(RageSpline spline)
    {
        spline.SetFillColor1(new Color(254.0f / 255.0f, 223.0f / 255.0f, 4.0f / 255.0f, 1.0f));
        spline.RefreshMesh();
    }

    private void SetStarDisactive(RageSpline spline)
    {
        spline.SetFillColor1(new Color(100.0f / 255.0f, 100.0f / 255.0f, 100.0f / 255.0f, 1.0f));
        spline.RefreshMesh();
    }

    /// <summary>
    /// The indicator is only ever hidden here, when SolutionManager has no solution for the
    /// pack|level code.
    /// </summary>
    private void UpdateSolution()
    {
        string packNumber = settings.pack_number.ToString();
        string levelNumber = _number.ToString();
        bool flag = SolutionManager.DefaultManager.IsSolutionAvaliableForCode(packNumber + "|" + levelNumber);
        if (!flag)
        {
            SetSolutionIndicatorFalse();
        }
    }

    private void SetSolutionIndicatorFalse()
    {
        solutionIndicator.SetActiveRecursively(false);
    }

    /// <summary>
    /// Locking shows the padlock, hides the number and deactivates the collider so PickObject
    /// cannot hit it. Only locking removes the fill and hides the stars; unlocking leaves them as
    /// they are.
    /// </summary>
    public void SetLocked(bool flag)
    {
        padlock.SetActiveRecursively(flag);
        textNumber.renderer.enabled = !flag;
        _collider.active = !flag;
        if (flag)
        {
            this.GetComponent<RageSpline>().SetFill(RageSpline.Fill.None);
            this.GetComponent<RageSpline>().RefreshMesh();
            stars.ForEach((RageSpline _spline) =>
            {
                _spline.gameObject.SetActiveRecursively(false);
            });
        }
    }

    /// <summary>
    /// Layer 13 only, up to 100 units from the object camera; returns null when nothing is hit.
    /// </summary>
    public GameObject PickObject(Vector2 screenPos)
    {
        Ray ray = gameCamera.ScreenPointToRay(screenPos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 100.0f, (LayerMask)(1 << 13)))
        {
            return hit.collider.gameObject;
        }

        return null;
    }
}
