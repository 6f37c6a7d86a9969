/*
 * Runs a horizontal pager of level pack buttons. There is one button per pack from FileManager
 * plus a trailing coming-soon button, laid out one screen width apart so the pack in
 * settings.pack_number starts centred. A full-screen drag collider moves all buttons together
 * while a finger drags; on release InitLerpDistance picks a target offset and Update animates
 * every button by it over completeDuration seconds. When the animation ends, three staggered
 * coroutines find the button now at screen centre and from it update settings.pack_number, the
 * pack title, the page indicator and the stars count. The back button and Escape both load the
 * main menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class LevelPlayMenuInitializer : MonoBehaviour 
{
    public GameObject dragCollider;
    public RageSpline backButton;
    public GameObject backButonCollider;
	
	/// <summary>
	/// Spline currently shown pressed; set on finger down over the back button, then restored and
	/// cleared on any finger up.
	/// </summary>
	private RageSpline activeSpline;

    public DragGestureRecognizer dragRecognizer;
    public TapGestureRecognizer tapRecognizer;

    public LevelPackButton levelButtonPrefab;

    public TextMesh packNameText;
    public TextMesh newLevelComingSoonText;
    public PageIndicator pageIndicator;

    public GameObject starsCountIndicator;
    public TextMesh starsCountText;
    public RageSpline starsCountSpline;

    private Settings settings;

    private Camera gameCamera;

    /// <summary>
    /// Pack buttons in page order; index i is pack i + 1, and the last entry is the coming-soon
    /// button added by AddComingSoonPack.
    /// </summary>
    private List<LevelPackButton> levelPasks;

    /// <summary>
    /// Seconds a snap animation lasts; Update divides elapsed time by it to get the progress
    /// fraction.
    /// </summary>
    public float completeDuration = 0.3f;
    public bool isLerpEnabled;
    private float startTime;
    private float _lerpDistance;
    /// <summary>
    /// Index range of levelPasks the snap moves; InitLerpDistance sets it to cover every button.
    /// </summary>
    private int startLerpIndex;
    private int endLerpIndex;

    /// <summary>
    /// Sign of the last drag step: true when that step was zero or moved right.
    /// </summary>
    private bool isDirectionRight;

    private bool dragEnabled;

    /// <summary>
    /// Horizontal step between the last two drag events, applied to the buttons one event later.
    /// </summary>
    private Vector2 currentOffset = new Vector3(0.0f, 0.0f);
    /// <summary>
    /// Button positions snapshotted when a snap starts; the animation adds to these, not to the
    /// current positions.
    /// </summary>
    private List<Vector3> levelButtonStartPosition;
    private Vector2 previousDragPosition;

    /// <summary>
    /// Setting this starts a snap: it stamps the start time and turns the animation on, so
    /// assigning it again restarts the animation from zero.
    /// </summary>
    private float lerpDistance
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

    /// <summary>
    /// InitPlayLevels must run before InitPlayButtonsPosition and InitAntiAliasing, which walk
    /// levelPasks; the centre-dependent texts are filled by coroutines after the buttons have been
    /// placed.
    /// </summary>
    private void Start()
    {
        settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
        gameCamera = GameObject.FindWithTag("ObjectCamera").GetComponent<Camera>();

        InitPlayLevels();
        InitDragCollider();
        InitPosition();

        // Text positions scale from a base layout by settings.scale; with scale 2 the pack name
        // sits at y = 100 and the coming-soon line at y = 180.
        packNameText.transform.position = new Vector3(Screen.width / 2.0f, 50 * settings.scale, -1.0f);
        packNameText.transform.localScale *= settings.scale;

        newLevelComingSoonText.transform.position = new Vector3(Screen.width / 2.0f, 90 * settings.scale, -1.0f);
        newLevelComingSoonText.transform.localScale *= settings.scale;

        InitPlayButtonsPosition();
        StartCoroutine(InitPackName());

        InitAntiAliasing();
        StartCoroutine(InitStarsCount());
    }

    /// <summary>
    /// Waits 0.04 s, the last of the staggered lookups, then finds the centred button; the stars
    /// indicator is hidden only when that is the last (coming-soon) button.
    /// </summary>
    private IEnumerator InitStarsCount()
    {
        yield return new WaitForSeconds(0.04f);

        for (int i = 0; i < levelPasks.Count; i++)
        {
            // Approximately is needed because positions reach centre through float arithmetic; if
            // no button is at centre, nothing changes.
            if (Mathf.Approximately(levelPasks[i].transform.position.x, Screen.width / 2.0f))
            {
                if (i + 1 == levelPasks.Count)
                {
                    starsCountIndicator.SetActiveRecursively(false);
                }
                else
                {
                    starsCountIndicator.SetActiveRecursively(true);
                }
                // The text is written for the coming-soon page too, using pack number Count, while
                // the indicator itself is hidden.
                starsCountText.text = EncryptedPlayerPrefs.GetStarsCountForPack(i + 1).ToString() + "/60";
                break;
            }
        }
    }

    /// <summary>
    /// Widths scale with settings.scale so edges stay equally soft at any resolution; RefreshMesh
    /// rebuilds each spline after the change.
    /// </summary>
    private void InitAntiAliasing()
    {
        backButton.SetAntialiasingWidth(0.5f * settings.scale);
        backButton.RefreshMesh();

        for (int i = 0; i < levelPasks.Count; i++)
        {
            levelPasks[i].InitAntialiasing(settings);
        }

        if (starsCountSpline != null)
        {
            starsCountSpline.SetAntialiasingWidth(0.5f * settings.scale);
            starsCountSpline.RefreshMesh();
        }
    }

    private void Update()
    {
        // Progress t = (Time.time - startTime) / completeDuration; Mathf.Lerp clamps t to 0..1, so
        // with lerpDistance 700 and 0.15 s of 0.3 elapsed each button sits 350 right of its
        // snapshot.
        if (isLerpEnabled)
        {
            for (int i = startLerpIndex; i < levelPasks.Count && i < endLerpIndex; i++)
            {
                Vector3 nPos = levelButtonStartPosition[i] + new Vector3(Mathf.Lerp(0.0f, lerpDistance, (Time.time - startTime) / completeDuration), 0.0f, 0.0f);
                levelPasks[i].transform.position = nPos;
            }

            // The check comes after the move, so the frame that crosses t = 1 still places buttons
            // at exactly snapshot + lerpDistance, which the Approximately tests in the coroutines
            // rely on.
            if ((Time.time - startTime) / completeDuration > 1.0f)
            {
                isLerpEnabled = false;
                // Staggered delays: ReSubmitLevelNumber after 0.02 s, InitPackName after 0.03 s,
                // InitStarsCount after 0.04 s.
                StartCoroutine(ReSubmitLevelNumber());
                StartCoroutine(InitPackName());
                StartCoroutine(InitStarsCount());
            }
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            SceneManager.DefaultManager.LoadScene("MainMenuScene");
        }
    }

    /// <summary>
    /// Paired with OnDisable so a disabled or destroyed menu stops receiving the global
    /// FingerGestures events.
    /// </summary>
    void OnEnable()
    {
        FingerGestures.OnFingerDown += OnFingerDownEvent;
        FingerGestures.OnFingerUp += OnFingerpEvent;

        dragRecognizer.OnDragBegin += OnDragBegin;
        dragRecognizer.OnDragMove += OnDragMove;
        dragRecognizer.OnDragEnd += OnDragEnd;

        tapRecognizer.OnTap += OnTapEvant;
    }

    void OnDisable()
    {
        FingerGestures.OnFingerDown -= OnFingerDownEvent;
        FingerGestures.OnFingerUp -= OnFingerpEvent;

        dragRecognizer.OnDragBegin -= OnDragBegin;
        dragRecognizer.OnDragMove -= OnDragMove;
        dragRecognizer.OnDragEnd -= OnDragEnd;

        tapRecognizer.OnTap -= OnTapEvant;
    }

    /// <summary>
    /// Darkens the back button while it is pressed; hits on anything else are ignored.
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
	/// Any finger lifting restores the pressed spline's normal colours, wherever that finger is.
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

    /// <summary>
    /// Stores the 1-based number of the centred pack; the loop stops before the last button, so on
    /// the coming-soon page pack_number keeps its previous value.
    /// </summary>
    private IEnumerator ReSubmitLevelNumber()
    {
        yield return new WaitForSeconds(0.02f);

        for (int i = 0; i < levelPasks.Count - 1; i++)
        {
            if (Mathf.Approximately(levelPasks[i].transform.position.x, Screen.width / 2.0f))
            {
                settings.pack_number = i + 1;
                break;
            }
        }
    }

    private void InitPlayLevels()
    {
        levelPasks = new List<LevelPackButton>();
        for (int i = 0; i < FileManager.DefaultManager.playLevelPacks.Count;i++ )
        {
            LevelPackButton button = Instantiate(levelButtonPrefab) as LevelPackButton;
            button.packName = FileManager.DefaultManager.playLevelPacks[i].packName;
            button.packNumber = i + 1;

            button.SetColor(FileManager.DefaultManager.playLevelPacks[i].color);            
            if (!settings.BETA_BUILD)
            {
                // Packs above the saved progress lock: with progress 2, packs 1 and 2 are open and
                // 3 onward locked. Convert.ToInt32 throws if the saved string is not an integer.
                int levelPackProgress = System.Convert.ToInt32(EncryptedPlayerPrefs.GetString("packProgress"));
                if (button.packNumber > levelPackProgress)
                {
                    button.SetLocked(true);
                }
                else
                {
                    button.SetLocked(false);
                }
            }
            else
            {
                button.SetLocked(false);
            }

            levelPasks.Add(button);
        }
        AddComingSoonPack();
        // The indicator count includes the coming-soon page.
        pageIndicator.InitIndicators(levelPasks.Count, settings.scale);
    }

    private void AddComingSoonPack()
    {
        LevelPackButton button = Instantiate(levelButtonPrefab) as LevelPackButton;
        button.SetNewLevelComingSoon();
        levelPasks.Add(button);
    }

    /// <summary>
    /// Shows the centred button's title and marks its page; only the last page, the coming-soon
    /// one, gets the localized New levels line.
    /// </summary>
    private IEnumerator InitPackName()
    {
        yield return new WaitForSeconds(0.03f);

        for (int i = 0; i < levelPasks.Count; i++)
        {
            if (Mathf.Approximately(levelPasks[i].transform.position.x, Screen.width / 2.0f))
            {
                packNameText.text = levelPasks[i].packName;
                pageIndicator.SetActive(i);
                if (i + 1 == levelPasks.Count)
                {
                    newLevelComingSoonText.text = LocalizeManager.GetWord("New levels");
                }
                else
                {
                    newLevelComingSoonText.text = String.Empty;
                }
                break;
            }
        }
    }

    private void InitPlayButtonsPosition()
    {
        // Puts button pack_number - 1 at screen centre: with width 800 and pack_number 3, buttons
        // start at x = -1200, -400, 400, 1200 and so on.
        Vector3 startPosition = new Vector3(Screen.width / 2.0f - (settings.pack_number - 1) * Screen.width, Screen.height / 2.0f, 0.0f);
        for (int i = 0; i < levelPasks.Count; i++)
        {
            levelPasks[i].transform.position = startPosition;
            levelPasks[i].transform.localScale *= settings.scale;
            startPosition.x += Screen.width;
        }
    }

    private void InitDragCollider()
    {
        // Full-screen collider pushed back to z = 5; OnDragBegin must hit it for a drag to start.
        dragCollider.transform.position = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f, 5.0f);
        dragCollider.transform.localScale = new Vector3((float)Screen.width, Screen.height, 1.0f);
    }

    private void InitPosition()
    {
        if (backButton != null)
        {
            backButton.transform.position = new Vector3(37 * settings.scale, Screen.height - 30 * settings.scale, -5.0f);
            backButton.transform.localScale *= settings.scale;
        }

        if (starsCountIndicator != null)
        {
            starsCountIndicator.transform.position = new Vector3(Screen.width - 40 * settings.scale, Screen.height - 30 * settings.scale, -5.0f);
            starsCountIndicator.transform.localScale *= settings.scale;
        }
    }

    private void OnTapEvant(TapGestureRecognizer recognizer)
    {
        GameObject selectedObject = PickObject(recognizer.Position);
        if(selectedObject != null)
        {
            if(selectedObject == backButonCollider)
            {		
				// Disabling the collider first stops a second tap from starting another scene
				// load.
				backButonCollider.collider.enabled = false;
                SoundManager.DefaultManager.ButtonClickSound();
                SceneManager.DefaultManager.LoadScene("MainMenuScene");
            }
        }
    }


    private void OnDragBegin(DragGestureRecognizer recognizer)
    {
        // Drags only start on layer 8, where the drag collider lives; presses and taps pick from
        // layer 13.
        GameObject selectedOnject = PickObject(recognizer.Position, (LayerMask)(1 << 8));
        Debug.Log("drag begin " + selectedOnject);
        if (selectedOnject != null)
        {
            if (selectedOnject == dragCollider)
            {
                // A new drag stops a snap still running from the last one.
                isLerpEnabled = false;
                dragEnabled = true;
                currentOffset = new Vector3(0.0f, 0.0f);
                previousDragPosition = recognizer.Position;
            }
        }
    }

    /// <summary>
    /// Each move applies the offset measured by the previous event, then measures the new one, so
    /// the buttons trail the finger by one event.
    /// </summary>
    private void OnDragMove(DragGestureRecognizer recognizer)
    {
        if (dragEnabled)
        {
            levelPasks.ForEach((LevelPackButton currentButton) =>
            {
                currentButton.transform.position += new Vector3(currentOffset.x, 0, 0);
            });
            currentOffset = recognizer.Position - previousDragPosition;
            previousDragPosition = recognizer.Position;
        }
    }

    private void OnDragEnd(DragGestureRecognizer recognizer)
    {
        if (dragEnabled)
        {
            // A last step of exactly zero counts as a rightward drag.
            if (currentOffset.x < 0.0f)
            {
                isDirectionRight = false;
            }
            else
            {
                isDirectionRight = true;
            }

            levelPasks.ForEach((LevelPackButton currentButton) =>
            {
                currentButton.transform.position += new Vector3(currentOffset.x, 0, 0);
            });
            // This final offset is measured but not applied; the snap starts from the positions
            // after the pending offset.
            currentOffset = recognizer.Position - previousDragPosition;
            previousDragPosition = recognizer.Position;

            dragEnabled = false;
            InitLerpDistance();
        }
    }

    /// <summary>
    /// Finds the signed distance centreX - x of the button nearest centre, then chooses the snap.
    /// Otherwise it advances one page in the drag direction: width 800, nearest at x 500 (distance
    /// -100) after a rightward drag gives 700, so the button at -300 lands at 400; nearest at 300
    /// (distance 100) gives 100, recentring it.
    /// </summary>
    private void InitLerpDistance()
    {
        startLerpIndex = 0;
        float centerX = Screen.width / 2.0f;
        float distance = float.MaxValue;


        levelButtonStartPosition = new List<Vector3>();
        levelPasks.ForEach((LevelPackButton currentButton) =>
        {
            levelButtonStartPosition.Add(currentButton.transform.position);
            float curDistance = centerX - currentButton.transform.position.x;
            // On equal distances the first button found is kept.
            if (Mathf.Abs(curDistance) < Mathf.Abs(distance))
            {
                distance = curDistance;
            }
        });

        endLerpIndex = levelPasks.Count;

        // When the nearest button is over a screen away, or the row has been dragged past either
        // end, that button is just pulled back to centre.
        if (
            (distance > Screen.width)
            ||
            (levelPasks.Count > 0 && (levelPasks[0].transform.position.x > Screen.width / 2.0f || levelPasks[levelPasks.Count -1].transform.position.x < Screen.width / 2.0f))
           )
        {
            lerpDistance = distance;
            return;
        }

        if (isDirectionRight)
        {
            if (distance < 0.0f)
            {
                lerpDistance = distance + Screen.width;
            }
            else
            {
                lerpDistance = distance;
            }
        }
        else
        {
            if (distance > 0.0f)
            {
                lerpDistance = distance - Screen.width;
            }
            else
            {
                lerpDistance = distance;
            }
        }
    }

    /// <summary>
    /// Presses and taps are matched against objects on layer 13 only.
    /// </summary>
    public GameObject PickObject(Vector2 screenPos)
    {
        return PickObject(screenPos, (LayerMask)(1 << 13));
    }

    public GameObject PickObject(Vector2 screenPos, LayerMask layerMask)
    {
        // Ray from the object camera through the screen point, up to 100 units; returns the first
        // hit object on the mask, or null.
        Ray ray = gameCamera.ScreenPointToRay(screenPos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 100.0f, layerMask))
        {
            return hit.collider.gameObject;
        }

        return null;
    }
}
