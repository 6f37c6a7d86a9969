/*
 * Sets up the level screen for the pack chosen in settings.pack_number. Start numbers and locks
 * the level buttons placed in the scene, scales and positions the header pieces, and fills in the
 * pack title, a coloured pack badge and the pack's saved distance. pack_number is 1-based and
 * indexes FileManager's playLevelPacks at pack_number - 1. Pressing the back button darkens it
 * until any finger lifts, and a tap on it or Escape loads the LevelPlayMenu scene.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;

public class LevelPlayMenuSecondInitializer : MonoBehaviour 
{
    public RageSpline backButton;
    public GameObject backButonCollider;

    public GameObject levelPackButonIndicator;
    public TextMesh packName;

    public TextMesh distanceText;

    private RageSpline activeSpline;

    public TapGestureRecognizer tapRecognizer;

    public GameObject parentLevelButtons;
    /// <summary>
    /// Level buttons wired in the scene in display order; position i becomes level i + 1.
    /// </summary>
    public List<LevelSelectButton> levelButtons;

    public Settings settings;

    private Camera gameCamera;

    /// <summary>
    /// Settings and the camera must be found before the Init calls, which read settings.scale and
    /// settings.pack_number.
    /// </summary>
    private void Start()
    {
        settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
        gameCamera = GameObject.FindWithTag("ObjectCamera").GetComponent<Camera>();

        InitPlayLevels();
        InitPosition();

        InitPlayLevelButtonsPosition();

        InitAntiAliasing();

        InitPackName();
        InitPackIndicator();
        InitDistanceIndicator();
    }

    void OnEnable()
    {
        FingerGestures.OnFingerDown += OnFingerDownEvent;
        FingerGestures.OnFingerUp += OnFingerpEvent;

        tapRecognizer.OnTap += OnTapEvant;
    }

    void OnDisable()
    {
        FingerGestures.OnFingerDown -= OnFingerDownEvent;
        FingerGestures.OnFingerUp -= OnFingerpEvent;

        tapRecognizer.OnTap -= OnTapEvant;
    }

    private void Update()
    {
        // GetKeyUp fires once on release.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            SceneManager.DefaultManager.LoadScene("LevelPlayMenu");
        }
    }

    private void InitPackName()
    {
        if (packName != null)
        {
            // pack_number is 1-based, so pack 1 reads element 0.
            packName.text = FileManager.DefaultManager.playLevelPacks[settings.pack_number - 1].packName;
            packName.transform.localScale *= settings.scale;
            packName.transform.position = new Vector3(Screen.width / 2.0f + 10 * settings.scale, Screen.height - 30 * settings.scale, 0.0f);
        }
    }

    private void InitPackIndicator()
    {
        if (levelPackButonIndicator != null)
        {
            // The badge is a fresh instance given this menu as its parent and tinted with the pack
            // colour.
            LevelPackButtonSecondMenu pack = (Instantiate(levelPackButonIndicator) as GameObject).GetComponent<LevelPackButtonSecondMenu>();
            pack.transform.position = new Vector3(Screen.width - 35 * settings.scale, Screen.height - 30 * settings.scale, 0.0f);
            pack.transform.localScale *= settings.scale;
            pack.parent = this;
            pack.SetColor(FileManager.DefaultManager.playLevelPacks[settings.pack_number - 1].color);
        }
    }

    private void InitDistanceIndicator()
    {
        if (distanceText != null)
        {
            distanceText.transform.position = new Vector3(Screen.width / 2.0f, 20 * settings.scale, 0.0f);
            distanceText.transform.localScale *= settings.scale;
            // The "F" format prints fixed-point with the culture's default decimal count, for
            // example 12.5 as 12.50 with two decimals.
            float distance = EncryptedPlayerPrefs.GetDistanceForPack(settings.pack_number);
            distanceText.text = LocalizeManager.GetWord("Distance") + ": " + distance.ToString("F");
        }
    }

    /// <summary>
    /// Levels lock only inside the furthest reached pack: if packProgress is past this pack every
    /// level opens, otherwise levels above levelProgress lock. With packProgress 3 and pack 2 all
    /// open; with pack 3 and levelProgress 5, levels 1 to 5 open and 6 onward lock.
    /// </summary>
    private void InitPlayLevels()
    {
        int levelProgress = System.Convert.ToInt32(EncryptedPlayerPrefs.GetString("levelProgress"));
        int packProgress = System.Convert.ToInt32(EncryptedPlayerPrefs.GetString("packProgress"));

        for (int i = 0; i < levelButtons.Count; i++)
        {
            // Setting Number also writes the button's label.
            levelButtons[i].Number = i + 1;
            if (!settings.BETA_BUILD)
            {
                if (packProgress > settings.pack_number)
                {
                    levelButtons[i].SetLocked(false);
                }
                else if (levelButtons[i].Number > levelProgress)
                {
                    levelButtons[i].SetLocked(true);
                }
                else
                {
                    levelButtons[i].SetLocked(false);
                }
            }
            else
            {
                levelButtons[i].SetLocked(false);
            }
            levelButtons[i].GetComponent<RageSpline>().SetOutlineWidth(0.5f);

            // GetComponentsInChildren includes the button's own spline, so it is rebuilt here with
            // the scaled anti-aliasing width too.
            RageSpline[] splines = levelButtons[i].GetComponentsInChildren<RageSpline>();
            for (int j = 0; j < splines.Length; j++)
            {
                splines[j].SetAntialiasingWidth(0.5f * settings.scale);
                splines[j].RefreshMesh();
            }
        }
    }

    private void InitPlayLevelButtonsPosition()
    {
        if (parentLevelButtons != null)
        {
            parentLevelButtons.transform.position = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f, 0.0f);
            parentLevelButtons.transform.localScale *= settings.scale;
        }
    }

    private void InitAntiAliasing()
    {
        backButton.SetAntialiasingWidth(0.5f * settings.scale);
        backButton.RefreshMesh();
    }

    /// <summary>
    /// Press feedback for the back button, darker fill until a finger lifts.
    /// </summary>
    private void OnFingerDownEvent(int fingerIndex, Vector2 fingerPos)
    {
        GameObject selectedObject = PickObject(fingerPos);
        if (selectedObject != null)
        {
            if (selectedObject == backButonCollider)
            {
                backButton.SetFillColor1(new Color(15.0f / 255.0f, 15.0f / 255.0f, 15.0f / 255.0f));
                backButton.SetFillColor2(new Color(30.0f / 255.0f, 30.0f / 255.0f, 30.0f / 255.0f));
                backButton.RefreshMesh();

                activeSpline = backButton;
            }
        }
    }

    /// <summary>
    /// Restores the normal colours on any finger lift and clears the pressed spline.
    /// </summary>
    private void OnFingerpEvent(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
        if (activeSpline != null)
        {
            activeSpline.SetFillColor1(new Color(50.0f / 255.0f, 50.0f / 255.0f, 50.0f / 255.0f));
            activeSpline.SetFillColor2(new Color(15.0f / 255.0f, 15.0f / 255.0f, 15.0f / 255.0f));
            activeSpline.RefreshMesh();
            activeSpline = null;
        }
    }

    private void InitPosition()
    {
        if (backButton != null)
        {
            backButton.transform.position = new Vector3(37 * settings.scale, Screen.height - 30 * settings.scale, 0.0f);
            backButton.transform.localScale *= settings.scale;
        }
    }

    private void OnTapEvant(TapGestureRecognizer recognizer)
    {
        GameObject selectedObject = PickObject(recognizer.Position);
        if (selectedObject != null)
        {
            
            if (selectedObject == backButonCollider)
            {
				// Disabling the collider before loading stops repeated taps from starting another
				// load.
				backButonCollider.collider.enabled = false;
                SoundManager.DefaultManager.ButtonClickSound();
                SceneManager.DefaultManager.LoadScene("LevelPlayMenu");
            }
        }
    }

    public GameObject PickObject(Vector2 screenPos)
    {
        return PickObject(screenPos, (LayerMask)(1 << 13));
    }

    /// <summary>
    /// Ray from the object camera, up to 100 units; returns the first hit object on the mask, or
    /// null.
    /// </summary>
    public GameObject PickObject(Vector2 screenPos, LayerMask layerMask)
    {
        Ray ray = gameCamera.ScreenPointToRay(screenPos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 100.0f, layerMask))
        {
            return hit.collider.gameObject;
        }

        return null;
    }
}
