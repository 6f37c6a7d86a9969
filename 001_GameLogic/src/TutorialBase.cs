/*
 * Base for tutorial overlays: subclasses add callbacks to Actions, which run every physics step
 * until the player's current map is completed and the object destroys itself.
 */
using UnityEngine;

public class TutorialBase : MonoBehaviour {

	public delegate void TutorialActionEventHandler ();
	public event TutorialActionEventHandler Actions ;
	public TutorialManager tutorialManager{
		set {
			_tutorialManager = value;
			InitComplete();
		}
		get {
			return _tutorialManager;
		}
	}
	
	private TutorialManager _tutorialManager;
	
	
	void Awake () {
		
	}

	public virtual void FixedUpdate () {
		RunActions();
		if (tutorialManager.mirrorMenu.player.map.isCurrentMapCompleted) {
			DestroyObject(this.gameObject);
		}
	}
	
	public void RunActions () {
		if(Actions != null){
			Actions();
		}
	}
	
	public virtual void InitComplete () {
		
	}
}
