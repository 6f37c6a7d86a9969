/*
 * Runs the level-complete overlay: two docks slide onto the screen, buttons react to touch, and in
 * NORMAL play a score breakdown counts up. Start reads the player's settings to hide or show parts
 * for NORMAL, DOWNLOAD or other play types and to lay buttons out on a 32-column grid.
 * SetCompleteData is called once the level ends; it fills the indicators, saves the best distance
 * and final score, and picks the star rating. Setting Active starts the dock slide in Update.
 * After the slide-in, a chain of handlers on the Actions event runs the score count-up one stage
 * per frame until the final score line fades in.
 */
using UnityEngine;

public class CompleteLevelMenu : MonoBehaviour {
	//=========================== ========================================
	public TapGestureRecognizer tapRecognizer;
	public GameObject bottomDock;
	public GameObject topDock;
	public StarRatingCompleteLevelPlay starRating;
	//======================================================================
	public RageSpline retryButton;
	public RageSpline menuMenu;
	public RageSpline shareMenu;
	public RageSpline editMenu;
	
	public GameObject indicatorsMenu;
	public GameObject dockInBottomDock;
	public GameObject dockInTopDock;
	
	public GameObject menuMenuCollider;
	public GameObject shareMenuCollider;
	public GameObject editMenuCollider;
	public BoxCollider backCollider;
	public GameObject retryCollider;
	
	public TextMesh menuText;
	public TextMesh shareText;
	public TextMesh editText;
	
	public RageSpline prism;
	public RageSpline mirror;
	public TextMesh distanceText;
	public TextMesh indicatorPrismUsedText;
	public TextMesh indicatorMirrorUsedText;
	public TextMesh indicatorDistanceText;
	public TextMesh onLevelPlayLine1Center;
	public TextMesh onLevelPlayLine1Left;
	public TextMesh onLevelPlayLine1Right;
	public TextMesh onLevelPlayLine2;
	
	public Color activeTextColor;
	public Color disactiveTextColor;
	
	//======================================================================
	
	private Camera gameCamera;
	private Player player;
	
	//===========active======================================================
	public float duration = 0.3f;
	/// <summary>
	/// True whenever the docks rest at their end positions; Update moves them only while it is
	/// false.
	/// </summary>
	private bool _lerpComplete = true;
    /// <summary>
    /// Setting this restarts the slide from the full end position of the other state, so toggling
    /// it during a slide makes the docks jump rather than reverse smoothly.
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
    private bool _active;
	/// <summary>
	/// Time.time when the current dock slide began; Update divides elapsed time by duration to get
	/// the lerp fraction.
	/// </summary>
	private float startTime;
	private Vector3 activePositionBottom;
	private Vector3 disactivePositionBottom;
	private Vector3 activePositionTop;
	private Vector3 disactivePositionTop;
	
	private RageSpline activeSpline;
	
	/// <summary>
	/// Holds the Time.time value from Start until SetCompleteData turns it into seconds spent on
	/// the level.
	/// </summary>
	private float spentTimeOnLevel;
	
	//rating bonus
	private int currentRatingInStar = 1;
	/// <summary>
	/// Running total shown on the second line; each count-up stage eases from this toward
	/// nextRatingInPoints.
	/// </summary>
	private int currentRatingInPoints;
	private int nextRatingInPoints;
	
	/// <summary>
	/// Shared start time for every count-up and fade stage; each stage resets it before adding the
	/// next handler to Actions.
	/// </summary>
	private float ratingUpdateStartTime;
	private float ratingUpdateDuration = 1.0f;
	private float colorUpdateDuration = 0.2f;
	
	private int nextRatingInStar;
	
	/// <summary>
	/// Kept so the distance stage can show and count down the distance after SetCompleteData has
	/// returned.
	/// </summary>
	private float currentDistanceOnLevel;
	
	//======================================================================
	private void Awake()
	{
		// Awake finds the player first, because Start and every later method read player.settings.
		player = GameObject.FindWithTag("Player").GetComponent<Player>();
		gameCamera = GameObject.FindWithTag("ObjectCamera").camera;
	}
	// Use this for initialization
	private void Start () {
		
		
		// Each dock hides 60 * scale units beyond its screen edge and rests on the edge when
		// active; with scale 2 the bottom dock starts at y = -120 and rises to 0.
		disactivePositionBottom = new Vector3(0,-60 * player.settings.scale,-12);
		activePositionBottom = new Vector3(0,0 * player.settings.scale,-12);
		
		disactivePositionTop = new Vector3(0,Screen.height + 60 * player.settings.scale,-12);
		activePositionTop = new Vector3(0,Screen.height + 0 * player.settings.scale,-12);
		
		bottomDock.transform.position = disactivePositionBottom;
		topDock.transform.position = disactivePositionTop;
		
		_active = false;
		_lerpComplete = true;
		
		// InitPositions must run before CompleteInitialization, which moves indicatorsMenu again
		// for play types other than NORMAL and DOWNLOAD.
		InitText();
		
		InitPositions();
		
		CompleteInitialization();
		
		backCollider.gameObject.active = false;
		
		InitAntiAliasing();
		
		// Marks when the menu started; SetCompleteData subtracts this to get the time spent on the
		// level.
		spentTimeOnLevel = Time.time;
	}
	
	/// <summary>
	/// Sets the anti-aliasing edge width to half a unit times the scale on the three menu buttons
	/// and on every spline under the star rating and retry button, then rebuilds their meshes so
	/// the new width shows.
	/// </summary>
	private void InitAntiAliasing(){
		editMenu.SetAntialiasingWidth(0.5f * player.settings.scale);
		
		shareMenu.SetAntialiasingWidth(0.5f * player.settings.scale);
		
		menuMenu.SetAntialiasingWidth(0.5f * player.settings.scale);
		
		editMenu.RefreshMesh();
		shareMenu.RefreshMesh();
		menuMenu.RefreshMesh();
		
		RageSpline[] splines = starRating.GetComponentsInChildren<RageSpline>();
		for(int i = 0 ; i < splines.Length ; i++){
			splines[i].SetAntialiasingWidth(0.5f * player.settings.scale);
			splines[i].RefreshMesh(false,false,false);
		}
		
		splines = retryButton.GetComponentsInChildren<RageSpline>();
		for(int i = 0 ; i < splines.Length ; i++){
			splines[i].SetAntialiasingWidth(0.5f * player.settings.scale);
			splines[i].RefreshMesh(false,false,false);
		}
		
	}
	
	#region FINGER_GESTURES_UNITY
	//=========================== ========================================
	void OnEnable()
	{		
		// FingerGestures events are reached through the type, so the handlers must be removed in
		// OnDisable or a disabled menu would keep getting touches.
		FingerGestures.OnFingerUp += OnFingerUpEvent;
		FingerGestures.OnFingerDown += OnFingerDownEvent;
		tapRecognizer.OnTap += OnTapEvent;
	}
	
	void OnDisable()
	{
		FingerGestures.OnFingerUp -= OnFingerUpEvent;
		FingerGestures.OnFingerDown -= OnFingerDownEvent;
		tapRecognizer.OnTap -= OnTapEvent;
	}
	
	//======================================================================
	#endregion
	
	// Update is called once per frame
	void Update () {
		// Runs whichever count-up stage is subscribed this frame; a stage that swaps itself for
		// the next one takes effect from the following frame.
		if(Actions != null)
		{
			Actions();
		}
		
		if(!_lerpComplete){
			if (_active) {
				bottomDock.transform.position = Vector3.Lerp(disactivePositionBottom,activePositionBottom,(Time.time - startTime) / duration);
				topDock.transform.position = Vector3.Lerp(disactivePositionTop,activePositionTop,(Time.time - startTime) / duration);
			}else{
				bottomDock.transform.position = Vector3.Lerp(activePositionBottom,disactivePositionBottom,(Time.time - startTime) / duration);
				topDock.transform.position = Vector3.Lerp(activePositionTop,disactivePositionTop,(Time.time - startTime) / duration);
			}
			
			// The score count-up starts only after the slide in ends, and only in NORMAL mode.
			if((Time.time - startTime) / duration > 1.0f){
				_lerpComplete = true;
				if(_active && player.settings.playType == Settings.LevelPlayType.NORMAL){
					StarBonusActivate();
				}
			}
		}
	}
	//======================================================================
	/// <summary>
	/// Initializations this instance.
	/// </summary>
	private void CompleteInitialization(){
		// NORMAL and DOWNLOAD hide the edit button. NORMAL also hides the used-object indicators
		// and keeps the bonus lines, with the centre line dimmed until the final stage. DOWNLOAD
		// hides the bonus lines. Any other play type hides the star rating, retry button and bonus
		// lines and moves the indicators to column 12.
		if(player.settings.playType == Settings.LevelPlayType.NORMAL ||
			player.settings.playType == Settings.LevelPlayType.DOWNLOAD){
			editMenu.renderer.enabled = false;
			editMenuCollider.active = false;
			editText.renderer.enabled = false;
			
			//disactive textSettings
			if(player.settings.playType == Settings.LevelPlayType.NORMAL){
				indicatorPrismUsedText.gameObject.SetActiveRecursively(false);
				indicatorMirrorUsedText.gameObject.SetActiveRecursively(false);
				indicatorDistanceText.gameObject.SetActiveRecursively(false);
				distanceText.gameObject.SetActiveRecursively(false);
				prism.gameObject.SetActiveRecursively(false);
				mirror.gameObject.SetActiveRecursively(false);
				
				onLevelPlayLine1Center.renderer.material.color = disactiveTextColor;
				onLevelPlayLine1Left.renderer.material.color = activeTextColor;
				onLevelPlayLine1Right.renderer.material.color = activeTextColor;
				onLevelPlayLine2.renderer.material.color = activeTextColor;
			}else{
				onLevelPlayLine1Center.gameObject.SetActiveRecursively(false);
				onLevelPlayLine1Left.gameObject.SetActiveRecursively(false);
				onLevelPlayLine1Right.gameObject.SetActiveRecursively(false);
				onLevelPlayLine2.gameObject.SetActiveRecursively(false);
			}
		}else{
			//disactive rating
			starRating.gameObject.SetActiveRecursively(false);
			//on level play data not avaliable
			indicatorsMenu.transform.localPosition = new Vector3(12.0f * Screen.width / 32.0f,-27 * player.settings.scale,-1);
			retryButton.gameObject.SetActiveRecursively(false);
			onLevelPlayLine1Center.gameObject.SetActiveRecursively(false);
			onLevelPlayLine1Left.gameObject.SetActiveRecursively(false);
			onLevelPlayLine1Right.gameObject.SetActiveRecursively(false);
			onLevelPlayLine2.gameObject.SetActiveRecursively(false);
		}
	}
	//======================================================================
	/// <summary>
	/// Inits the back collider.
	/// </summary>
	public void InitBackCollider(){
		// Sizes the collider to the whole screen with a thin depth, so a raycast anywhere on
		// screen hits it while it is active.
		if(backCollider){
			backCollider.gameObject.active = true;
			backCollider.size = new Vector3(Screen.width,Screen.height,0.01f);
			//corrent for bottom center pivot
			backCollider.center = new Vector3(Screen.width / 2.0f,Screen.height / 2.0f,-11);
		}
	}
	
	/// <summary>
	/// Positions use a grid of 32 columns, so on a 960-pixel-wide screen cellSize is 30: Menu sits
	/// at x 240, Retry at 480 and Share at 720. LocalScale is multiplied, not set, so each further
	/// call enlarges the elements again.
	/// </summary>
	public void InitPositions() {
		float scale = player.settings.scale;
		float cellSize = Screen.width / 32.0f;
		if(menuMenu != null){
			menuMenu.transform.localPosition = new Vector3(8.0f * cellSize,27 * scale,-1);
			menuMenu.transform.localScale *=scale;
		}
		if(shareMenu != null){
			shareMenu.transform.localPosition = new Vector3(24.0f * cellSize,27 * scale,-1);
			shareMenu.transform.localScale *=scale;
		}
		if(dockInBottomDock != null){
			dockInBottomDock.transform.localPosition = new Vector3(Screen.width / 2.0f,25 * scale,0);
			dockInBottomDock.transform.localScale *=scale;
		}
		if(editMenu != null){
			editMenu.transform.localPosition = new Vector3(24.0f * cellSize,-27.0f* scale,-1);
			editMenu.transform.localScale *=scale;
		}
		if(starRating != null){
			starRating.transform.localPosition = new Vector3(25.5f * cellSize,-27.0f* scale,-1);
			starRating.transform.localScale *=scale;
		}
		if(retryButton != null){
			retryButton.transform.localPosition = new Vector3(16f * cellSize,-27.0f * scale,-1);
			retryButton.transform.localScale *=scale;
		}
		if(indicatorsMenu != null){
			indicatorsMenu.transform.localPosition = new Vector3(10.0f * cellSize,-27 * scale,-1);
			indicatorsMenu.transform.localScale *=scale;
		}
		if(dockInTopDock != null){
			dockInTopDock.transform.localPosition = new Vector3(Screen.width / 2.0f,-27 * scale,0);
			dockInTopDock.transform.localScale *=scale;
		}
	}
	//======================================================================
	/// <summary>
	/// Inits the text.
	/// </summary>
	private void InitText(){
		// The share label reads Share for TESTING and DOWNLOAD and Next otherwise, matching the
		// branches in OnTapEvent.
		menuText.text 	= LocalizeManager.GetWord("Menu");
		if(player.settings.playType == Settings.LevelPlayType.TESTING)
		{
			shareText.text 	= LocalizeManager.GetWord("Share");
		}else if(player.settings.playType == Settings.LevelPlayType.DOWNLOAD)
		{
			shareText.text 	= LocalizeManager.GetWord("Share");
		}else{
			shareText.text 	= LocalizeManager.GetWord("Next");
		}
		editText.text 	= LocalizeManager.GetWord("Edit level");
		distanceText.text = LocalizeManager.GetWord("Distance") + ":";
	}
	//======================================================================
	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name='_prismUsed'>
	/// _prismUsed.
	/// </param>
	/// <param name='_prismAll'>
	/// _prismAll.
	/// </param>
	/// <param name='_mirrorUsed'>
	/// _mirrorUsed.
	/// </param>
	/// <param name='_mirrorAll'>
	/// _mirrorAll.
	/// </param>
	/// <param name='_distance'>
	/// _distance.
	/// </param>
	public void SetCompleteData(int _prismUsed,int _prismAll,int _mirrorUsed,int _mirrorAll,int etalonUse, float _distance){
		
		// Relies on being called once after Start; a second call would subtract an elapsed time
		// from the current time.
		spentTimeOnLevel = Time.time - spentTimeOnLevel;
		
		// If either total is -1, only the used counts are shown, without a "/total" part.
		if(_prismAll != -1 || _mirrorAll != -1){
			indicatorPrismUsedText.text = _prismUsed.ToString() + "/" + _prismAll.ToString();
			indicatorMirrorUsedText.text = _mirrorUsed.ToString() + "/" + _mirrorAll.ToString();
		}else{
			indicatorPrismUsedText.text = _prismUsed.ToString();
			indicatorMirrorUsedText.text = _mirrorUsed.ToString();
		}
		currentDistanceOnLevel = _distance;
		indicatorDistanceText.text = _distance.ToString("F");
		SaveDistanceToDisk(_distance);
		//star
		if(starRating != null){
			int allUsed = _prismUsed + _mirrorUsed;
			int allAvaliable = _prismAll + _mirrorAll;
			// The star rating is computed before WriteFinalScoreToDisk, which reads
			// currentRatingInStar to build the stored score.
			SetStarRating(allUsed, allAvaliable, etalonUse, player.settings);
			WriteFinalScoreToDisk();
		}
	}
	
	//========================rating===================================================
	private void SaveDistanceToDisk(float newDistance){
		//save distance only in "NORMAL" play mode
		if(player.settings.playType == Settings.LevelPlayType.NORMAL){
			// The key combines pack and level numbers, e.g. pack 2 level 5 gives
			// "levelPlay|distance|2|5". A stored value is replaced only by a smaller distance, and
			// the first distance is saved when the stored string is empty.
			string level_distance = "levelPlay|distance|" + player.settings.pack_number.ToString()
				+ "|" + player.settings.level_number.ToString();
			
			string oldDistance = EncryptedPlayerPrefs.GetString(level_distance);
			
			bool saveToDisk = false;
			if(oldDistance != string.Empty){
				float oldDistanceFloat = System.Convert.ToSingle(oldDistance);
				if(oldDistanceFloat > newDistance){
					saveToDisk = true;
				}
			}else{
				saveToDisk = true;
			}
			
			if(saveToDisk){
				EncryptedPlayerPrefs.SetString(level_distance,newDistance.ToString("F"));
			}
		}
	}
	/// <summary>
	/// Three stars if no more objects were used than etalonUse, two if the objects left over reach
	/// half of allAvaliable minus etalonUse (integer division), else one. With 10 available and
	/// etalonUse 4, the bar is 6: using 4 gives 3 stars, using 7 leaves 3 and gives 2 stars, using
	/// 8 leaves 2 and gives 1 star.
	/// </summary>
	public void SetStarRating(int allUsed,int allAvaliable,int etalonUse, Settings settings){
		//current user can use only one star for level
		currentRatingInStar = 1;
		
		int numberOfRemainingObjectsUsed = allAvaliable - allUsed;
		int requiredForOneStar = allAvaliable - etalonUse;
		if(numberOfRemainingObjectsUsed >= requiredForOneStar){
			currentRatingInStar = 3;
		}else{
			if(numberOfRemainingObjectsUsed >= requiredForOneStar / 2){
				currentRatingInStar = 2;
			}
		}
		
		starRating.SetStarRating(currentRatingInStar, settings);
		StarBonusFillData();
	}
	/// <summary>
	/// Shows the star bonus (stars × 1000) before the count-up starts, so the lines are filled
	/// while the docks slide in.
	/// </summary>
	void StarBonusFillData(){
		onLevelPlayLine1Left.text = LocalizeManager.GetWord("Star bonus");
		onLevelPlayLine1Right.text = (currentRatingInStar * 1000).ToString();
		onLevelPlayLine2.text = currentRatingInPoints.ToString();
	}
	/// <summary>
	/// Starts the count-up chain: the first stage moves the total toward the star bonus, e.g. 3
	/// stars target 3000.
	/// </summary>
	void StarBonusActivate(){
		ratingUpdateStartTime = Time.time;
		nextRatingInPoints = currentRatingInStar * 1000;
		Actions += StarBonusUpdate;
	}
	/// <summary>
	/// Mathf.Lerp clamps its fraction to 1, so on the frame that passes the one-second duration
	/// both numbers land on their targets. Only then is the reached total stored and the fade-out
	/// stage added.
	/// </summary>
	void StarBonusUpdate(){
		int ratingStarLerpInt = (int)Mathf.Lerp(currentRatingInStar * 1000,nextRatingInStar * 1000,
			(Time.time - ratingUpdateStartTime) / ratingUpdateDuration);
		
		int ratingPointsLerpInt = (int)Mathf.Lerp(currentRatingInPoints,nextRatingInPoints,
			(Time.time - ratingUpdateStartTime) / ratingUpdateDuration);
		
		onLevelPlayLine1Right.text = ratingStarLerpInt.ToString();
		onLevelPlayLine2.text = ratingPointsLerpInt.ToString();
		
		if ((Time.time - ratingUpdateStartTime) / ratingUpdateDuration > 1.0f) {
			Actions -= StarBonusUpdate;
			currentRatingInPoints = ratingPointsLerpInt;
			ratingUpdateStartTime = Time.time;
			Actions += StarBonusDisactive;		
		}
	}
	/// <summary>
	/// Fades the star bonus lines to the inactive colour over colorUpdateDuration. It then changes
	/// them to the time bonus, shown as minutes:seconds, e.g. 125 seconds shows "2:05".
	/// </summary>
	void StarBonusDisactive(){
		Color lerpToDisactiveColor = Color.Lerp(activeTextColor,disactiveTextColor,
			(Time.time - ratingUpdateStartTime) / colorUpdateDuration);
		
		onLevelPlayLine1Left.renderer.material.color = lerpToDisactiveColor;
		onLevelPlayLine1Right.renderer.material.color = lerpToDisactiveColor;
		
		if ((Time.time - ratingUpdateStartTime) / colorUpdateDuration > 1.0f) {
			Actions -= StarBonusDisactive;
			
			onLevelPlayLine1Left.text = LocalizeManager.GetWord("Time bonus");
			onLevelPlayLine1Right.text = ((int)spentTimeOnLevel / 60).ToString() + ":" + ((int)spentTimeOnLevel % 60).ToString("00");
			
			ratingUpdateStartTime = Time.time;
			Actions += TimeBonusActive;
		}
	}
	/// <summary>
	/// Fades the lines back in, then sets the target to the current total plus 3000 · e^(−t/300)
	/// for t seconds spent. At 300 seconds that adds 1103 points, and at 0 seconds the full 3000.
	/// </summary>
	void TimeBonusActive(){
		
		Color lerpToDisactiveColor = Color.Lerp(disactiveTextColor,activeTextColor,
			(Time.time - ratingUpdateStartTime) / colorUpdateDuration);
		
		onLevelPlayLine1Left.renderer.material.color = lerpToDisactiveColor;
		onLevelPlayLine1Right.renderer.material.color = lerpToDisactiveColor;
		
		if ((Time.time - ratingUpdateStartTime) / colorUpdateDuration > 1.0f) {
			Actions -= TimeBonusActive;
			
			float maxTimeScore = 3000.0f;
			float timeBonusLerpInt = maxTimeScore * Mathf.Exp(-spentTimeOnLevel/300.0f);
			
			nextRatingInPoints = currentRatingInPoints + (int)timeBonusLerpInt; 
			
			ratingUpdateStartTime = Time.time;
			Actions += TimeBonusUpdate;
			
		}
	}
	
	/// <summary>
	/// Counts the displayed time down to 0:00 while the total rises to the target over
	/// ratingUpdateDuration, then stores the total and starts the fade-out.
	/// </summary>
	void TimeBonusUpdate(){
		
		int ratingTimeLerpInt = (int)Mathf.Lerp(spentTimeOnLevel,0,
			(Time.time - ratingUpdateStartTime) / ratingUpdateDuration);
		
		int ratingPointsLerpInt = (int)Mathf.Lerp(currentRatingInPoints,nextRatingInPoints,
			(Time.time - ratingUpdateStartTime) / ratingUpdateDuration);
		
		onLevelPlayLine1Right.text = (ratingTimeLerpInt/60).ToString() + ":" + (ratingTimeLerpInt%60).ToString("00");
		onLevelPlayLine2.text = ratingPointsLerpInt.ToString();
		
		if ((Time.time - ratingUpdateStartTime) / ratingUpdateDuration > 1.0f) {
			Actions -= TimeBonusUpdate;
			currentRatingInPoints = ratingPointsLerpInt;
			ratingUpdateStartTime = Time.time;
			Actions += TimeBonusDisactive;		
		}
	}
	
	/// <summary>
	/// After fading out, the lines switch to the distance label and value for the next stage.
	/// </summary>
	void TimeBonusDisactive(){
		Color lerpToDisactiveColor = Color.Lerp(activeTextColor,disactiveTextColor,
			(Time.time - ratingUpdateStartTime) / colorUpdateDuration);
		
		onLevelPlayLine1Left.renderer.material.color = lerpToDisactiveColor;
		onLevelPlayLine1Right.renderer.material.color = lerpToDisactiveColor;
		
		if ((Time.time - ratingUpdateStartTime) / colorUpdateDuration > 1.0f) {
			Actions -= TimeBonusDisactive;
			
			onLevelPlayLine1Left.text = LocalizeManager.GetWord("Distance");
			onLevelPlayLine1Right.text = currentDistanceOnLevel.ToString("F");
			
			ratingUpdateStartTime = Time.time;
			Actions += DistanceBonusActive;
		}
	}
	/// <summary>
	/// Fades the distance lines in. It then adds 3000 · e^(−t/150) to the target, which adds 406
	/// points at 300 seconds spent.
	/// </summary>
	void DistanceBonusActive(){
		
		Color lerpToDisactiveColor = Color.Lerp(disactiveTextColor,activeTextColor,
			(Time.time - ratingUpdateStartTime) / colorUpdateDuration);
		
		onLevelPlayLine1Left.renderer.material.color = lerpToDisactiveColor;
		onLevelPlayLine1Right.renderer.material.color = lerpToDisactiveColor;
		
		if ((Time.time - ratingUpdateStartTime) / colorUpdateDuration > 1.0f) {
			Actions -= DistanceBonusActive;
			
			float maxTimeScore = 3000.0f;
			float distanceBonusLerpInt = maxTimeScore * Mathf.Exp(-spentTimeOnLevel/150.0f);
			
			nextRatingInPoints = currentRatingInPoints + (int)distanceBonusLerpInt; 
			
			ratingUpdateStartTime = Time.time;
			Actions += DistanceBonusUpdate;
		}
	}
	
	/// <summary>
	/// Counts the distance shown down to zero with two decimals while the total moves toward its
	/// target.
	/// </summary>
	void DistanceBonusUpdate(){
		
		float ratingDistanceLerpInt = Mathf.Lerp(currentDistanceOnLevel,0,
			(Time.time - ratingUpdateStartTime) / ratingUpdateDuration);
		
		int ratingPointsLerpInt = (int)Mathf.Lerp(currentRatingInPoints,nextRatingInPoints,
			(Time.time - ratingUpdateStartTime) / ratingUpdateDuration);
		
		onLevelPlayLine1Right.text = ratingDistanceLerpInt.ToString("F");
		onLevelPlayLine2.text = ratingPointsLerpInt.ToString();
		
		
		if ((Time.time - ratingUpdateStartTime) / ratingUpdateDuration > 1.0f) {
			Actions -= DistanceBonusUpdate;
			
			ratingUpdateStartTime = Time.time;
			Actions += DistanceBonusDisactive;		
		}
	}
	
	/// <summary>
	/// Fades the distance lines out, sets the centre line's text and hands over to the last stage.
	/// </summary>
	void DistanceBonusDisactive(){
		Color lerpToDisactiveColor = Color.Lerp(activeTextColor,disactiveTextColor,
			(Time.time - ratingUpdateStartTime) / colorUpdateDuration);
		
		onLevelPlayLine1Left.renderer.material.color = lerpToDisactiveColor;
		onLevelPlayLine1Right.renderer.material.color = lerpToDisactiveColor;
		
		if ((Time.time - ratingUpdateStartTime) / colorUpdateDuration > 1.0f) {
			Actions -= DistanceBonusDisactive;
			
			onLevelPlayLine1Center.text = LocalizeManager.GetWord("Your final score");
			
			ratingUpdateStartTime = Time.time;
			Actions += YouFinalScoreActivate;
		}
	}
	
	/// <summary>
	/// Last stage: fades the centre line in and unsubscribes, leaving Actions with no stage
	/// attached.
	/// </summary>
	void YouFinalScoreActivate(){
		
		Color lerpToDisactiveColor = Color.Lerp(disactiveTextColor,activeTextColor,
			(Time.time - ratingUpdateStartTime) / colorUpdateDuration);
		
		onLevelPlayLine1Center.renderer.material.color = lerpToDisactiveColor;
		
		if ((Time.time - ratingUpdateStartTime) / colorUpdateDuration > 1.0f) {
			Actions -= YouFinalScoreActivate;
			
		}
	}
	
	/// <summary>
	/// Builds the same total as the count-up shows: stars × 1000 plus both exponential terms of the
	/// seconds spent. For example, 2 stars at 300 seconds gives 2000 + 1103 + 406 = 3509. The
	/// stored score for the pack and level is replaced only by a higher one.
	/// </summary>
	void WriteFinalScoreToDisk(){
		
		//write final rating only in "NORMAL" play mode
		if(player.settings.playType == Settings.LevelPlayType.NORMAL){
			//current prepare for writing rating
			
			//TimeBonusCalculate
			float maxTimeScore = 3000.0f;
			int tBonusLerpInt = (int)(maxTimeScore * Mathf.Exp(-spentTimeOnLevel/300.0f));
			int dBonusLerpInt = (int)(maxTimeScore * Mathf.Exp(-spentTimeOnLevel/150.0f));
			int yourFinalScore = currentRatingInStar * 1000 + tBonusLerpInt + dBonusLerpInt;
			//get previous value from disk
			string level_finalScore = "levelPlay|finalScore|" + player.settings.pack_number.ToString()
				+ "|" + player.settings.level_number.ToString();
			
			string score = EncryptedPlayerPrefs.GetString(level_finalScore);
			
			int iScore = 0;
			if(score != string.Empty){
				iScore = System.Convert.ToInt32(score);
			}
			
			if(iScore < yourFinalScore){
				EncryptedPlayerPrefs.SetString(level_finalScore,yourFinalScore.ToString());
			}
		}
	}

	#region DELEGATES_HANDLERS
	//=========================== ========================================
	/// <summary>
	/// Raises the tap event event.
	/// </summary>
	/// <param name='recognizer'>
	/// Recognizer.
	/// </param>
	private void OnTapEvent(TapGestureRecognizer recognizer){
		// Each branch disables the tapped button's collider first, so a second tap during the
		// scene load no longer hits it.
		GameObject pickedObj = PickObject(recognizer.Position);
		
		if (pickedObj == menuMenuCollider) {
			menuMenuCollider.collider.enabled = false; 
			
			//============Sound Handler=====
			SoundManager.DefaultManager.ButtonClickSound();
			
			MenuButtonAction();
		}
		
		if(pickedObj == shareMenuCollider){
			shareMenuCollider.collider.enabled = false; 
			//============Sound Handler=====
			SoundManager.DefaultManager.ButtonClickSound();

			
			if(player.settings.playType == Settings.LevelPlayType.TESTING)
			{
				player.settings.constructorMenuShareMode = true;//load only share
				SceneManager.DefaultManager.LoadScene ("ConstructorMenu");
			}else if(player.settings.playType == Settings.LevelPlayType.DOWNLOAD)
			{
				player.settings.constructorMenuShareMode = true;
				SceneManager.DefaultManager.LoadScene ("ConstructorMenu");
			}else{
				
				// Each pack holds 20 levels: after level 20 play moves to level 1 of the next
				// pack, e.g. pack 2 level 20 leads to pack 3 level 1. When the current pack is the
				// last one in playLevelPacks, the level menu loads and the method returns.
				int next_level_number = player.settings.level_number + 1;
				if(next_level_number > 20)
				{
					next_level_number = 1;
					if(player.settings.pack_number == FileManager.DefaultManager.playLevelPacks.Count){
						SceneManager.DefaultManager.LoadScene("LevelPlayMenuSecond");
						return;
					}else{
						player.settings.pack_number++;
					}
					
				}
				player.settings.level_number = next_level_number;
				// The level data is loaded by a resource path such as
				// "level_for_play/pack_3/pack3_1" and placed in settings before LevelPlay loads.
				string levelRecourcePackage = "level_for_play/pack_"+player.settings.pack_number.ToString ()+"/pack"+player.settings.pack_number.ToString ()+"_"+player.settings.level_number.ToString ();
				TextAsset resLev = Resources.Load(levelRecourcePackage,typeof(TextAsset)) as TextAsset;
				player.settings.currentLevelEncryptedData = resLev.text;
				player.settings.playType = Settings.LevelPlayType.NORMAL;
				SceneManager.DefaultManager.LoadScene("LevelPlay");
			}
			Debug.Log("share menu tap");
			
		}
		
		if(pickedObj == editMenuCollider){
			editMenuCollider.collider.enabled = false; 
			//============Sound Handler=====
			SoundManager.DefaultManager.ButtonClickSound();
			
			player.BackToEditLevel();
			
		}
		
		if(pickedObj == retryCollider){
			retryCollider.collider.enabled = false; 
			//============Sound Handler=====
			SoundManager.DefaultManager.ButtonClickSound();
			SceneManager.DefaultManager.LoadScene ("LevelPlay");
			Debug.Log("retry button tapped");
		}
		
	}
	
	/// <summary>
	/// Every play type other than NORMAL returns to the constructor menu.
	/// </summary>
	public void MenuButtonAction(){
		if(player.settings.playType != Settings.LevelPlayType.NORMAL)
		{
			SceneManager.DefaultManager.LoadScene ("ConstructorMenu");
		}else{
			SceneManager.DefaultManager.LoadScene ("LevelPlayMenuSecond");
		}
	}
	
	/// <summary>
	/// Darkens the touched button's fill and remembers it in activeSpline, so the finger-up handler
	/// can restore it wherever the finger is lifted.
	/// </summary>
	private void OnFingerDownEvent(int fingerIndex, Vector2 fingerPos) {
		GameObject pickedObj = PickObject(fingerPos);
		
		if (pickedObj == menuMenuCollider) {
			menuMenu.SetFillColor1(new Color(15.0f/255.0f,15.0f/255.0f,15.0f/255.0f));
			menuMenu.SetFillColor2(new Color(30.0f/255.0f,30.0f/255.0f,30.0f/255.0f));
			menuMenu.RefreshMesh(false,false,false);
			
			activeSpline = menuMenu;
		}
		if(pickedObj == editMenuCollider){
			editMenu.SetFillColor1(new Color(15.0f/255.0f,15.0f/255.0f,15.0f/255.0f));
			editMenu.SetFillColor2(new Color(30.0f/255.0f,30.0f/255.0f,30.0f/255.0f));
			editMenu.RefreshMesh(false,false,false);
			activeSpline = editMenu;
		}
		
		if(pickedObj == shareMenuCollider){
			shareMenu.SetFillColor1(new Color(15.0f/255.0f,15.0f/255.0f,15.0f/255.0f));
			shareMenu.SetFillColor2(new Color(30.0f/255.0f,30.0f/255.0f,30.0f/255.0f));
			shareMenu.RefreshMesh(false,false,false);
			activeSpline = shareMenu;
		}
		
		if(pickedObj == retryCollider){
			retryButton.SetFillColor1(new Color(15.0f/255.0f,15.0f/255.0f,15.0f/255.0f));
			retryButton.SetFillColor2(new Color(30.0f/255.0f,30.0f/255.0f,30.0f/255.0f));
			retryButton.RefreshMesh(false,false,false);
			activeSpline = retryButton;
		}
	}
	
	/// <summary>
	/// Restores the normal gradient on the last pressed button only; activeSpline is cleared, so a
	/// second finger-up changes nothing.
	/// </summary>
	private void OnFingerUpEvent(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		if(activeSpline != null){
			activeSpline.SetFillColor1(new Color(50.0f/255.0f,50.0f/255.0f,50.0f/255.0f));
			activeSpline.SetFillColor2(new Color(15.0f/255.0f,15.0f/255.0f,15.0f/255.0f));
			activeSpline.RefreshMesh(false,false,false);
			activeSpline = null;
		}
	}
	//======================================================================
	/// <summary>
	/// Picks the object.
	/// </summary>
	/// <returns>
	/// The object.
	/// </returns>
	/// <param name='screenPos'>
	/// Screen position.
	/// </param>
	public virtual GameObject PickObject(Vector2 screenPos) {
		// Casts a ray from the object camera through the screen point and returns the closest
		// collider's object, or null if nothing is hit.
		Ray r = gameCamera.ScreenPointToRay(screenPos);
		RaycastHit hit;
		if (Physics.Raycast(r, out hit))
			return hit.collider.gameObject;
		
		return null;
	}
	//======================================================================
	#endregion
	
	// Add a delegate.
	public event CompleteLevelMenuEventHandler Actions;

	// Declare the delegate.
	public delegate void CompleteLevelMenuEventHandler();
}
