/*
 * Shows an end-of-pack congratulation panel, but only for level 20 in normal play; in every other
 * case Start destroys the object. Start places the panel off-screen, records the scale it will
 * grow to, fills the localized text and initializes the social plugins. A call to
 * DisplayCongratulation from elsewhere waits one second, moves the panel to screen centre at
 * near-zero scale, and adds a grow step to the Actions event, which Update fires every frame. A
 * tap is ray-cast against the two share colliders, and each one starts a post. If the user is not
 * logged in, a login is opened instead, and its success handler calls the post again.
 */
using UnityEngine;
using System;

public class CongratulationPackComplete : MonoBehaviour
{
	public TapGestureRecognizer tapRecognizer;
	public GameObject twitterCollider;
	public GameObject facebookCollider;
	public TextMesh congratulationsText1;
	public TextMesh congratulationsText1_sp;
	public TextMesh congratulationsText2;
	public TextMesh socialText;
	public TextMesh socialText_sp;
	
	private Settings settings;
	private Camera gameCamera;
	/// <summary>
	/// Length of the grow animation in seconds, used to normalise elapsed time to 0..1.
	/// </summary>
	private float duration = 0.5F;
	/// <summary>
	/// One screen width left of the screen, so the panel stays out of view until it is displayed.
	/// For example, on 1280x720 this is (-1280, 360), and activePosition is (640, 360).
	/// </summary>
	private Vector3 disactivePosition;
	private Vector3 activePosition;
	private Vector3 startScale;
	private Vector3 endScale;
	private float startTime;

	public string consumerKey = "YOUR_TWITTER_CONSUMER_KEY";
	public string consumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";
	public string facebookAppID = "YOUR_FACEBOOK_APP_ID";
	
	public delegate void CongratulationPackCompleteEventHandler();
	/// <summary>
	/// Callbacks run once per frame by Update. DisplayCongratulationPrivate adds the grow step, and
	/// that step removes itself when it finishes.
	/// </summary>
	public event CongratulationPackCompleteEventHandler Actions;
	
	// Use this for initialization
	void Start ()
	{
		settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		gameCamera = GameObject.FindWithTag("ObjectCamera").camera;
		
		if (settings.playType == Settings.LevelPlayType.NORMAL && settings.level_number == 20)
		{
			InitPositions();
			InitScales();
			InitAntialiasing();
			
			InitText();
			
			InitSocial();
		}
		else
		{
			Destroy(gameObject);
			return;
		}
	}
	
	void InitSocial()
	{		
		TwitterAndroid.init(consumerKey, consumerSecret);
		FacebookAndroid.init(facebookAppID);
	}
	
	void OnEnable()
	{
		// Each subscription is matched by a removal in OnDisable, so the static manager events
		// stop calling into this component once it is disabled or destroyed.
		tapRecognizer.OnTap += OnTapEvent;
		
		
		
		TwitterAndroidManager.loginDidFailEvent += TwitterLoginFail;
		
		TwitterAndroidManager.loginDidSucceedEvent += TwitterLoginSuccess;
		
		FacebookManager.loginSucceededEvent += FacebookLoginSuccess;
		FacebookManager.loginFailedEvent += FacebooLoginFail;
	}
	
	void OnDisable()
	{
		tapRecognizer.OnTap -= OnTapEvent;
		
		TwitterAndroidManager.loginDidFailEvent -= TwitterLoginFail;
		
		TwitterAndroidManager.loginDidSucceedEvent -= TwitterLoginSuccess;
		
		FacebookManager.loginSucceededEvent -= FacebookLoginSuccess;
		FacebookManager.loginFailedEvent -= FacebooLoginFail;
	}
	
	void Update()
	{
		if (Actions!=null)
		{
			Actions();
		}
	}
	
	private void InitPositions()
	{
		disactivePosition = new Vector3(-Screen.width, Screen.height/2F, 0);
		activePosition = new Vector3(Screen.width/2F, Screen.height/2F, 0);
	}
	
	private void InitScales()
	{
		// The grid scale is applied here before endScale is captured, so the animation grows to
		// the grid-scaled size. InitPositions must run first, because the next line uses
		// disactivePosition.
		transform.localScale *= settings.gridScale;
		
		transform.position = disactivePosition;
		startScale = new Vector3(0.01F, 0.01F, 0.01F);
		endScale = transform.localScale;
		
		// German gets a smaller character size of 2.7 for the second congratulation line and the
		// social line.
		if (EncryptedPlayerPrefs.GetString("language") == "German")
		{
			congratulationsText2.characterSize = 2.7F;
			socialText.characterSize = 2.7F;
		}
		else
		{
			Debug.Log(EncryptedPlayerPrefs.GetString("language"));
		}
	}
	
	private void InitText()
	{
		congratulationsText1.text = LocalizeManager.GetWord("Congratulations!");
		// pack_number is 1-based, so pack 1 reads index 0 of playLevelPacks.
		string packName = FileManager.DefaultManager.playLevelPacks[settings.pack_number-1].packName;
		congratulationsText2.text = LocalizeManager.GetWord("You completed")+" \""+packName+"\"";
		socialText.text = LocalizeManager.GetWord("Maybe tell friends about it?");
		if (EncryptedPlayerPrefs.GetString("language") == "Spanish")
		{
			// The separate Spanish text meshes render only when the stored language is Spanish,
			// and are hidden otherwise.
			congratulationsText1_sp.renderer.enabled = true;
			socialText_sp.renderer.enabled = true;
		}
		else
		{
			congratulationsText1_sp.renderer.enabled = false;
			socialText_sp.renderer.enabled = false;
		}
	}
	
	private void InitAntialiasing()
	{
	}
	
	public void DisplayCongratulation()
	{
		// Invoke finds the method by its name string, so renaming DisplayCongratulationPrivate
		// would silently stop the display.
		Invoke("DisplayCongratulationPrivate", 1F);
	}
	
	void DisplayCongratulationPrivate()
	{
		startTime = Time.time;
		transform.localScale = startScale;
		transform.position = activePosition;
		Actions += DisplayCongratulationUpdate;
	}
	
	void DisplayCongratulationUpdate()
	{
		// t = elapsed/duration, passed through SmoothStep twice for stronger easing. For example,
		// 0.25 s into 0.5 s gives t = 0.5, and both SmoothSteps return 0.5, so the scale is
		// halfway. SmoothStep clamps t, so the scale never goes past endScale.
		Vector3 currentScale = Vector3.Lerp(startScale, endScale, Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, (Time.time-startTime)/duration)));
		transform.localScale = currentScale;
		
		// Because t is clamped, the frame that detects t > 1 has already set the exact endScale
		// before the step unsubscribes.
		if ((Time.time-startTime)/duration > 1.0F)
		{
			Actions -= DisplayCongratulationUpdate;
		}
	}
	
	void TwitterPost()
	{
		if (!ShareManager.DefaultManager.isInternetReachable())
		{
			Debug.Log("internet not reachable");
			return;
		}
		Debug.Log("internet is ok");
		// Only the first word of the pack name is kept. For example, "Forest Trail" becomes
		// "Forest Pack".
		var packName = FileManager.DefaultManager.playLevelPacks[settings.pack_number-1].packName.Split(new Char[] {' '});
		string lptext = packName[0] + " Pack";
		
		if (TwitterAndroid.isLoggedIn())
		{
			EtceteraAndroid.showProgressDialog("", LocalizeManager.GetWord("Tweeting")+"..." );
			TwitterAndroid.postUpdate("Wohoo! Completed "+lptext+" in #LightBreeze! http://bit.ly/LBMobGame #ios #android #game");
			EtceteraAndroid.hideProgressDialog();
			EtceteraAndroid.showToast(LocalizeManager.GetWord("Tweet successfully posted"), false);
		}
		else
		{
			// After a successful login, TwitterLoginSuccess calls TwitterPost again, which then
			// takes the logged-in branch.
			TwitterAndroid.showLoginDialog();
		}
	}
	
	void TwitterLoginSuccess(string name = "")
	{
		TwitterPost();
	}
	
	void TwitterLoginFail(string error)
	{
		Debug.Log("twitter login failed: " + error );
	}
	
	void TwitterPostSuccess()
	{
	}
	
	void TwitterPostFailed(string error)
	{
		Debug.Log("twitter post failed: "+error );
	}
	
	/// <summary>
	/// Completion callback for the Facebook post. It always hides the progress dialog, then logs
	/// any error. Without an error, a logged result containing "#200" shows the failure toast, and
	/// any other result shows the success toast.
	/// </summary>
	void completionHandler( string error, object result )
	{
		EtceteraAndroid.hideProgressDialog();
		
		if( error != null )
			Debug.LogError( error );
		else
		{
			var logString = ResultLoggerString.logObject( result );
			Debug.Log( logString );
			if (logString.Contains("#200"))
				FacebookPostFailed();
			else
				FacebookPostSuccess();
		}
	}

	void FacebookPost()
	{
		if (!ShareManager.DefaultManager.isInternetReachable())
		{
			Debug.Log("internet not reachable");
			return;
		}
		Debug.Log("internet is ok");
		var packName = FileManager.DefaultManager.playLevelPacks[settings.pack_number-1].packName.Split(new Char[] {' '});
		string lptext = packName[0] + " Pack";
		
		if (FacebookAndroid.isSessionValid())
		{
			EtceteraAndroid.showProgressDialog("", LocalizeManager.GetWord("Posting")+"..." );
			
			Facebook.instance.postMessageWithLink("Wohoo! Completed "+lptext+" in LightBreeze!", // text of the post
			                                      "http://studio.example/lightbreeze/download", //link to include in the post
			                                      "Light Breeze game on mobile", //title of the post
			                                      completionHandler ); //handler
		}
		else
		{
			// When this login succeeds, FacebookLoginSuccess re-enters FacebookPost with a valid
			// session.
			FacebookAndroid.loginWithRequestedPermissions( new string[] {"publish_stream"} );
		}
	}
	
	void FacebookLoginSuccess()
	{
		FacebookPost();
	}
	
	void FacebooLoginFail(string error)
	{
		Debug.Log("facebook login failed: " + error );
	}
	
	void FacebookPostSuccess()
	{
		EtceteraAndroid.hideProgressDialog();
		EtceteraAndroid.showToast(LocalizeManager.GetWord("Successfully posted to Facebook"), false);
	}
	
	void FacebookPostFailed()
	{
		EtceteraAndroid.hideProgressDialog();
		EtceteraAndroid.showToast(LocalizeManager.GetWord("Posted to Facebook failed"), false);
	}
	
	void OnTapEvent(TapGestureRecognizer recognizer)
	{
		GameObject tapped = PickObject(recognizer.Position);
		if (tapped == twitterCollider)
		{
			SoundManager.DefaultManager.ButtonClickSound();
			// The post starts 0.1 s later through Invoke by name, after the click sound has been
			// started.
			Invoke("TwitterPost", 0.1F);
			Debug.Log("twitter share tap");
		}
		else
		if (tapped == facebookCollider)
		{
			SoundManager.DefaultManager.ButtonClickSound();
			Invoke("FacebookPost", 0.1F);
			Debug.Log("facebook share tap");
		}
	}
	
	public GameObject PickObject( Vector2 screenPos )
	{
		// Uses the fixed layer mask value 8192, so only colliders matching that mask can be
		// picked.
		return PickObject( screenPos, 8192 );
	}
	
	public GameObject PickObject( Vector2 screenPos, LayerMask layerMask )
	{
		Ray ray = gameCamera.ScreenPointToRay( screenPos );
		RaycastHit hit;
		// Rays reach 100 units. A miss returns null, which matches neither share collider in
		// OnTapEvent.
		if( Physics.Raycast( ray, out hit, 100, (int)layerMask ) )
			return hit.collider.gameObject;
		return null;
	}
}
