/*
 * Fades a black overlay in before a level load and out after it, using one persistent object with
 * its own camera. LoadScene records the level name and subscribes CloseSceneUpdate to the Actions
 * event, which Update raises every frame. When the fade has run for the full duration, that step
 * unsubscribes itself and schedules LoadLevel. After Unity reports the new level, a delayed
 * StartOpenScene subscribes OpenScene, which starts the reverse fade in OpenSceneUpdate.
 * DefaultManager exposes the last instance to run Awake.
 */
using UnityEngine;

public class SceneManager : MonoBehaviour {
	
	public delegate void SceneManagerEventHandler();
	/// <summary>
	/// Per-frame steps raised by Update. A transition is active only while its step is subscribed
	/// here, and each step removes itself when it is done.
	/// </summary>
	public event SceneManagerEventHandler Actions;
	public float duration=1.0f;
	
	public Camera sceneManagerCamera;
	public RageSpline topRectangle;
	public TextMesh loadingText;
	public Color activeTextColor;
	public Color disactiveTextColor;
	
	private static SceneManager instance=null;
	private string levelName;
	private bool needToProcess;
	private bool startLoading=true;

	private float startTime;
	
	public static SceneManager DefaultManager{
		get{
			return instance;
		}
	}
	
	void Awake(){
		instance=this;
		
		// Camera and overlay sit at four times the screen size on both axes, well away from the
		// origin.
		transform.position=new Vector3(Screen.width*4, Screen.height*4, 0);
		
		InitCamera();
		
		topRectangle.SetFillColor1(new Color(0, 0, 0, 1));
		topRectangle.RefreshMesh();
		
		// Scale is relative to a 320x480 base plus a 10% margin, so a 640x960 screen gives 2.2 on
		// both axes.
		topRectangle.transform.localScale=new Vector3(1.1f*Screen.width/320, 1.1f*Screen.height/480, 1);
		
		InitLoadingTextPosition();
		
		DontDestroyOnLoad(gameObject);
	}
	
	void InitCamera(){
		sceneManagerCamera.orthographic=true;
		// Half the screen height as the orthographic size makes one world unit equal one screen
		// pixel.
		sceneManagerCamera.orthographicSize=Screen.height/2f;
		
		sceneManagerCamera.transform.position=new Vector3(Screen.width*4, Screen.height*4, -20);
		
		// A depth of 3 makes this camera render after cameras with a lower depth, so the overlay
		// draws over them.
		sceneManagerCamera.depth=3;
	}
	
	void InitLoadingTextPosition(){
		float scale=1.0f*Screen.height/480;
		
		loadingText.transform.localScale*=scale;
		
		loadingText.renderer.material.color=activeTextColor;
	}

	public void InitLoadingText(){
		loadingText.text=LocalizeManager.GetWord("Loading")+"...";
	}

	void Update(){
		if(Actions!=null){
			Actions();
		}
	}
	
	public void LoadScene(string name){
		levelName=name;
		needToProcess=true;
		
		CloseScene();
	}
	
	void OnLevelWasLoaded(int numberScene){
	
		// need a pause for tablet devices
		Invoke("StartOpenScene", 0.2f);
	}

	void StartOpenScene(){
		Actions+=OpenScene;
	}

	void CloseScene(){
		startTime=Time.time;
		
		Actions+=CloseSceneUpdate;
	}
	
	void CloseSceneUpdate(){
		// needed if loading start faster than we get transition effect
		if(!startLoading){
			topRectangle.SetFillColor1(Color.Lerp(new Color(0.0f, 0.0f, 0.0f, 0.0f), new Color(0.0f, 0.0f, 0.0f, 1.0f), (Time.time-startTime)/duration));
			topRectangle.RefreshMesh();
			
			loadingText.renderer.material.color=Color.Lerp(disactiveTextColor, activeTextColor, (Time.time-startTime)/duration);
		}
		
		// Progress is (Time.time - startTime) / duration. With duration 1, the step ends on the
		// first frame that comes more than one second after CloseScene.
		if((Time.time-startTime)/duration>1.0f){
			Actions-=CloseSceneUpdate;
			
			startLoading=false;
			
			// need a pause for tablet devices
			Invoke("LoadLevel", 0.05f);
		}
	}
	
	void OpenScene(){
		Actions-=OpenScene;
		
		if(needToProcess=false){
			return;
		}
		
		startTime=Time.time;
		
		Actions+=OpenSceneUpdate;
	}
	
	void OpenSceneUpdate(){
		// Alpha goes from 1 to 0 over duration, the reverse of the closing fade. Color.Lerp clamps
		// t, so frames past the end hold full transparency.
		topRectangle.SetFillColor1(Color.Lerp(new Color(0.0f, 0.0f, 0.0f, 1.0f), new Color(0.0f, 0.0f, 0.0f, 0.0f), (Time.time-startTime)/duration));
		topRectangle.RefreshMesh();
		
		loadingText.renderer.material.color=Color.Lerp(activeTextColor, disactiveTextColor, (Time.time-startTime)/duration);

		if((Time.time-startTime)/duration>1.0f){
			Actions-=OpenSceneUpdate;
			needToProcess=false;
		}
	}
	
	void LoadLevel(){
		Application.LoadLevel(levelName);
	}
}
