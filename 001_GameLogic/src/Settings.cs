/*
 * Holds shared game state and the screen geometry of the board, scaled from a 320x480 reference.
 * Awake computes the scale factors, then the cell size and grid offsets, then the touch move
 * offset. This order matters because each step reads values set by the one before it. MapToPos and
 * HintMapToPos turn cell indices into pixel centres, and PosToMap turns pixels back into cells,
 * with (-1,-1) meaning outside the grid. Setting the pack or user level number also stores it in
 * encrypted prefs as a decimal string.
 */
using UnityEngine;
using System.Collections;

public class Settings : MonoBehaviour {
	public bool BETA_BUILD = false;
	public string bundleVersion;
	
	public enum LevelPlayType {
		NORMAL, 
		TESTING, 
		DOWNLOAD, 
		EDIT
	}
	
	public float iphoneDefaultWidth = 320;
	public float iphoneDefaultHeight = 480;
	
	private bool initComplete = false;
	public LevelPlayType playType;
	public UserLevelData currentLevelData; 
	public string currentLevelEncryptedData;
	
	public bool constructorMenuShareMode; // for time when we create level for sharing
	
	private int _pack_number=1;
	
	public int pack_number{
		get{
			return _pack_number;
		}
		set{
			_pack_number = value;
			EncryptedPlayerPrefs.SetString("pack_number_active", string.Format("{0}", value));
		}
	}
	
	private int _user_levels_number=1;
	
	public int user_levels_number{
		get{
			return _user_levels_number;
		}
		set{
			_user_levels_number = value;
			EncryptedPlayerPrefs.SetString("user_levels_number_active", string.Format("{0}", value));
		}
	}

	public int level_number;
	public int gridWidth=8;
	public int gridHeight=10;
	public float offsetGridFromLeft;
	public float offsetGridFromDown=54;
	public float gridCellSize=40;
	public float hintOffset=15;
	public float scale=1;
	public float gridScale=1;
	public Vector2 moveOffset = new Vector2(0, 55);
	
	public bool touchInputDenied;
	
	public enum AndroidBackButtonState{
		NONE,
		PAUSE_ACTIVE,
		COLOR_HINT_ACTIVE,
		SOLUTION_ACTIVE
	}
	
	private AndroidBackButtonState _backButtonState=AndroidBackButtonState.NONE;
	
	public AndroidBackButtonState backButtonState{
		get{
			return _backButtonState;
		}
		set{
			// The setter does not change the value at once. It starts a coroutine, so the getter
			// keeps returning the old state for 0.2 seconds.
			StartCoroutine(ChangeAndroidBackButtonState(value));
		}
	}
	
	void Awake () {
		Application.targetFrameRate=60;
		
		InitScale();
		InitGridValue();
		InitMoveOffset();

		initComplete = true;
		DontDestroyOnLoad(this);
	}

	void InitScale(){
		scale=1.0f*Screen.height/iphoneDefaultHeight;
		gridScale=1.0f*Screen.height/iphoneDefaultHeight;
	}

	void InitGridValue(){
		// This must run before gridCellSize is scaled, because it measures the gap in reference
		// units. With the defaults the gap is 480 - 54 - 10*40 = 26.
		float betweenGametopAndThingsTop=iphoneDefaultHeight-offsetGridFromDown-gridHeight*gridCellSize;
		gridCellSize*=scale;

		if(gridCellSize*gridWidth>Screen.width){
			gridScale=1.0f*Screen.width/iphoneDefaultWidth;
			// Integer division truncates, so a 540-pixel-wide screen gives cells of 67.
			gridCellSize=Screen.width/gridWidth;
		}

		// This centres the grid vertically between the scaled bottom margin and the scaled top
		// gap. On a 600x1200 screen, scale is 2.5 and the width check forces 75-pixel cells. The
		// result is (1200 - 135 - 750 - 65)/2 + 135 = 260.
		offsetGridFromDown=(Screen.height-offsetGridFromDown*scale-gridCellSize*gridHeight-betweenGametopAndThingsTop*scale)/2+offsetGridFromDown*scale;
		offsetGridFromLeft=(Screen.width-gridWidth*gridCellSize)/2;
	}
	
	void InitMoveOffset(){
		// Only mobile players use the scaled touch offset. Every other platform uses no offset.
		if(Application.platform == RuntimePlatform.Android ||
			Application.platform == RuntimePlatform.IPhonePlayer){
			
			moveOffset*=scale;
		}else{
			moveOffset=new Vector2(0.0f, 0.0f);
		}
	}

	public Vector2 MapToPos(Vector2 mapCoordinat){
		// (-1,-1) is the out-of-grid marker returned by PosToMap, and it passes through unchanged.
		if(mapCoordinat==new Vector2(-1, -1)){
			return mapCoordinat;
		}
		
		Vector2 graphicsCoordinat=new Vector2();

		graphicsCoordinat.x=mapCoordinat.x*gridCellSize+offsetGridFromLeft+gridCellSize/2;
		graphicsCoordinat.y=mapCoordinat.y*gridCellSize+offsetGridFromDown+gridCellSize/2;
		
		return graphicsCoordinat;
	}
	
	public Vector2 HintMapToPos(Vector2 mapCoordinat){
		if(mapCoordinat==new Vector2(-1, -1)){
			return mapCoordinat;
		}
		
		Vector2 graphicsCoordinat=new Vector2();
		
		// Adding Screen.width places hint positions one screen width to the right of the board,
		// shifted a further hintOffset.
		graphicsCoordinat.x=mapCoordinat.x*gridCellSize+offsetGridFromLeft+gridCellSize/2+hintOffset + Screen.width;
		graphicsCoordinat.y=mapCoordinat.y*gridCellSize+offsetGridFromDown+gridCellSize/2;
		
		return graphicsCoordinat;
	}
	
	public Vector2 PosToMap(Vector2 graphicsCoordinat){
		Vector2 mapCoordinat=new Vector2(-1,-1);
		
		// The upper bounds subtract 1, so a pixel exactly width*gridCellSize from the left edge
		// already counts as outside.
		if(graphicsCoordinat.x<offsetGridFromLeft ||
				graphicsCoordinat.x>offsetGridFromLeft+gridWidth*gridCellSize-1 ||
				graphicsCoordinat.y<offsetGridFromDown ||
				graphicsCoordinat.y>offsetGridFromDown+gridHeight*gridCellSize-1
				){
			return mapCoordinat;
		}
		
		mapCoordinat.x=Mathf.FloorToInt((graphicsCoordinat.x-offsetGridFromLeft)/gridCellSize);
		mapCoordinat.y=Mathf.FloorToInt((graphicsCoordinat.y-offsetGridFromDown)/gridCellSize);
		
		return mapCoordinat;
	}

	public bool GetInitComplete(){
		return initComplete;
	}
	
	IEnumerator ChangeAndroidBackButtonState(AndroidBackButtonState _newState){
		yield return new WaitForSeconds(0.2f);
		
		_backButtonState=_newState;
	}
}
