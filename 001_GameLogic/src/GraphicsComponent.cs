/*
 * Base behaviour for pieces that tie a scene object to a ShemeComponent logic object. Awake looks
 * up settings, the object camera and the player by tag; Start scales the object, sets up
 * recognizers and antialiasing. Update destroys the object once its logic is marked deleted and
 * drives the place indicator while it is dragged or unplaced. Tap toggles active state through the
 * player after a short delay, double tap asks the player to remove the object, and drag moves it
 * and reports begin and end to the player. Subclasses subscribe these handlers in OnEnable.
 */
using UnityEngine;
using System.Collections;
using GameLogic;
public class GraphicsComponent: MonoBehaviour
{
	public TapGestureRecognizer tapRecognizer;
	public MultiTapGestureRecognizer doubleTapRecognizer;
	public DragGestureRecognizer dragRecognizer;
	public GameObject currentCollider;
	public GameObject halo;
	public GameObject blackHalo;
	public ShemeComponent shemeComponent;
	public bool objectPlaced;
	public GameObject placeIndicator;
	public bool tapLocked;
	protected Settings settings;
	protected Player player;
	protected Camera gameCamera;
	protected bool isDragEnabled;
	protected bool isActive;
	protected Vector3 startVector;
	protected Vector3 startEulersAngles;
	public GraphicsComponent ()
	{
	}
	void Awake ()
	{
		// Awake runs before OnEnable, so settings is set when subclass OnEnable reads
		// settings.playType.
		settings = GameObject.FindWithTag ("Settings").GetComponent<Settings> ();
		gameCamera = GameObject.FindWithTag ("ObjectCamera").GetComponent<Camera> ();
		player = GameObject.FindWithTag ("Player").GetComponent<Player> ();
	}

	virtual public void Start ()
	{
		// Multiplies, so the grid scale compounds on the prefab's own scale.
		transform.localScale *= settings.gridScale;
		InitRecognizers ();
		InitAntiAliasing ();
		if (blackHalo != null) {
			blackHalo.renderer.enabled = false;	
		}
	}
	virtual public void InitAntiAliasing ()
	{
		RageSpline[] children = GetComponentsInChildren<RageSpline> ();
		for (int i = 0; i < children.Length; i++) {
			// Width grows with settings.scale, e.g. scale 2 gives width 1.
			children [i].SetAntialiasingWidth (0.5f * player.settings.scale);
			children [i].RefreshMesh ();
		}
	}
	virtual public void FixedUpdate ()
	{
		Vector3 angles = transform.eulerAngles;
		// Children get the negated z angle, cancelling the parent's z rotation: parent at 30 gives
		// children -30 locally, 0 in the world.
		angles.z = (angles.z) * -1;
		currentCollider.transform.localEulerAngles = angles;
		placeIndicator.transform.localEulerAngles = angles;
	}
	virtual public void Update ()
	{
		if (shemeComponent != null && shemeComponent.deleted) {
			Destroy (gameObject);
		}
		// The braceless if guards the whole if/else below: the indicator is updated while dragging
		// or before the object is placed, and hidden otherwise.
		if (placeIndicator != null)
		if (isDragEnabled || !objectPlaced) {
			UpdateIndicatorPlace ();
		} else {
			placeIndicator.GetComponent<ObjectPlaceIndicatorScript> ().needToDraw = false;
		}
	}
	virtual public void InitRecognizers ()
	{
	}
	virtual public void UpdateIndicatorPlace ()
	{
		Vector2 index = settings.PosToMap (transform.position);
		// (-1,-1) is treated as off the grid, and the indicator is hidden.
		if (index == new Vector2 (-1, -1)) {
			placeIndicator.GetComponent<ObjectPlaceIndicatorScript> ().needToDraw = false;
			return;
		} else {
			placeIndicator.GetComponent<ObjectPlaceIndicatorScript> ().needToDraw = true;
		}
		Vector2 newPosition = settings.MapToPos (index);
		// Snapped to the cell's center at depth 19.
		placeIndicator.transform.position = new Vector3 (newPosition.x, newPosition.y, 19);
		if (player.map.isPlaceEmpty ((int)index.x, (int)index.y)) {
			placeIndicator.GetComponent<ObjectPlaceIndicatorScript> ().placeIsEmpty = true;
		} else {   
			placeIndicator.GetComponent<ObjectPlaceIndicatorScript> ().placeIsEmpty = false;
		}
	}

	virtual public void SetActive ()
	{
		Vector3 position = transform.position;
		// Active objects sit at z 10 with halo shown; Disactive moves them to z 20 and shows
		// blackHalo instead.
		position.z = 10;
		transform.position = position;
		isActive = true;
		if (blackHalo != null) {
			blackHalo.renderer.enabled = false;	
		}
		if (halo != null) {
			halo.renderer.enabled = true;	
		}
	}
	virtual public void Disactive ()
	{
		Vector3 position = transform.position;
		position.z = 20;
		transform.position = position;
		isActive = false;
		if (blackHalo != null) {
			blackHalo.renderer.enabled = true;	
		}
		if (halo != null) {
			halo.renderer.enabled = false;	
		}
	}
	virtual public IEnumerator TapEventMethod (bool flag)
	{
		
		// The state change is applied 0.2 s after the tap; isActive stays unchanged until then.
		yield return new WaitForSeconds (0.2f);
		if (flag) {
			SetActive ();
			player.SetActiveComponent (gameObject);
		} else {
			Disactive ();
			player.DisactiveComponent ();	
		}
	}
	virtual public void TapEvent (TapGestureRecognizer recognizer)
	{
		// tapLocked swallows exactly one tap and then clears itself.
		if (tapLocked) {
			tapLocked = false;
			return;
		}
		// When active, any tap deactivates; when inactive, only a tap whose ray hits this object's
		// own collider activates it.
		if (isActive == true) {
			StartCoroutine (TapEventMethod (false));
		} else {
			GameObject ColliderObject = PickObject (recognizer.Position);

			if (ColliderObject != null && ColliderObject == currentCollider) {
				StartCoroutine (TapEventMethod (true));
			}
		}
	}
	virtual public void DoubleTapEvent (MultiTapGestureRecognizer recognizer)
	{
		GameObject ColliderObject = PickObject (recognizer.Position);
		if (ColliderObject != null && ColliderObject == currentCollider) {
			player.RemoveComponent (gameObject);
		}
	}
	virtual public void OnDragBeginEvent (DragGestureRecognizer recognizer)
	{
		if (!objectPlaced) {
			return;
		}
		// A drag never starts while player.IsAnyActive reports true for this object.
		if (player.IsAnyActive (gameObject)) {
			return;	
		
		}
		GameObject ColliderObject = PickObject (recognizer.Position);
		if (ColliderObject != null && currentCollider == ColliderObject) {
			isDragEnabled = true;
			player.OnDragEnter (gameObject);
			transform.position = (Vector3)(recognizer.Position + settings.moveOffset);
			SoundManager.DefaultManager.PopObjectSound ();
		}
	}
	virtual public void OnDragMoveEvent (DragGestureRecognizer recognizer)
	{
		if (isDragEnabled == true) {
			// If the map completes mid-drag the object is destroyed; Unity defers destruction to
			// the end of the frame, so the position line below still runs.
			if (player.map.isCurrentMapCompleted) {
				DestroyObject (gameObject);
				Debug.Log ("destroed");
			}
			transform.position = (Vector3)(recognizer.Position + settings.moveOffset);				
		}
	}
	virtual public void OnDragEndEvent (DragGestureRecognizer recognizer)
	{
		if (isDragEnabled == true) {
			player.OnDragEnd (gameObject);
			isDragEnabled = false;
		}
	}
	virtual public GameObject PickObject (Vector2 screenPos)
	{
		Ray ray = gameCamera.ScreenPointToRay (screenPos);
		RaycastHit hit;
		// Returns the first collider hit through the object camera; callers compare it with
		// currentCollider so hits on other objects are ignored.
		if (Physics.Raycast (ray, out hit)) {
			return hit.collider.gameObject;
		}
		return null;
	}
}
