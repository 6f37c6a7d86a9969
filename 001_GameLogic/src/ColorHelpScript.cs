/*
 * Help button that opens the ColorHelpMenu: when a tap's raycast hits this object, it plays the
 * click sound and sets the menu Active.
 */
using UnityEngine;

public class ColorHelpScript : MonoBehaviour {
	public TapGestureRecognizer tapRecognizer;
	
	public ColorHelpMenu colorMenu;
	
	private Camera gameCamera;
	private Settings settings;
	
    void Start() {
		gameCamera = GameObject.FindWithTag("ObjectCamera").camera;
		settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		
		// Only pack play of pack 1, levels 1 to 7, loses the help button. Destroying it also removes
		// its tap subscription through OnDisable.
		if (settings.playType == Settings.LevelPlayType.NORMAL && settings.pack_number==1 && settings.level_number<8) {
			Destroy(gameObject);
		}
    }
	
	void Update () {
		
	}
	
	void OnEnable()
    {
        tapRecognizer.OnTap += OnTapEvent;
    }  
     
    void OnDisable() 
    {
        tapRecognizer.OnTap -= OnTapEvent;
    }
	
	private void OnTapEvent(TapGestureRecognizer recognizer)
    {
        GameObject pickedObject = PickObject(recognizer.Position);
		if (pickedObject != null && pickedObject == gameObject && colorMenu!=null) {
			SoundManager.DefaultManager.ButtonClickSound();
			colorMenu.Active = true;
		}
    }
	
	public GameObject PickObject(Vector2 screenPos)
    {
        var ray = gameCamera.ScreenPointToRay(screenPos);
        RaycastHit hit;
        // Unlike the menu's picker, this ray has no layer mask or distance limit. The nearest
        // collider of any layer must be this object, so a tap blocked by something in front does
        // nothing.
        if (Physics.Raycast(ray,out hit)) {
            GameObject hitObject = hit.collider.gameObject;
			return hitObject;
		}
		return null;
    }
	
}
