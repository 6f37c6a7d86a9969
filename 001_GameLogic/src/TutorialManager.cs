/*
 * Picks the tutorial for the level being played. Start reads Settings first, because the check
 * depends on the play type and on the pack and level numbers.
 */
using UnityEngine;


public class TutorialManager : MonoBehaviour {

	public TutorialBase tutorial1_1;
	public TutorialBase tutorial1_2;
	public TutorialBase tutorial1_3;
	public TutorialBase tutorial1_6;
	public TutorialBase tutorial1_8;
	public TutorialBase tutorial1_9;
	public TutorialBase tutorial1_10;
	public TutorialBase tutorial2_1;
	public TutorialBase tutorial3_1;
	public Color activeFingerFillColor;
	public Color disactiveFingerFillColor;
	public Color activeFingerOutlineColor;
	public Color disactiveFingerOutLineColor;
	
	public Color activeTextColor;
	public Color disactiveTextColor;
	
	public MirrorMenuScript mirrorMenu;
	public PrismMenuScript prismMenu;
	public LockMenuScript lockMenu;
	public GameObject colorHelp;
	
	public Settings settings;


	void Start () {
		settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		
		// A manager with no matching tutorial destroys itself.
		if (!IfNeedTutorial()) {
			Destroy(this.gameObject);
			return;
		}
	}
	
	bool IfNeedTutorial () {
		// Only normal play gets tutorials.
		if (settings.playType != Settings.LevelPlayType.NORMAL) {
			return false;
		}
	
		// Each match instantiates its prefab and assigns this manager, and that setter runs the
		// tutorial's InitComplete. For example, pack 1 level 6 spawns tutorial1_6.
		if (settings.pack_number == 1 && settings.level_number == 1) {
			TutorialBase tut = Instantiate(tutorial1_1) as TutorialBase;
			tut.tutorialManager = this;
			return true;
		}
		
		if (settings.pack_number == 1 && settings.level_number == 2) {
			TutorialBase tut = Instantiate(tutorial1_2) as TutorialBase;
			tut.tutorialManager = this;
			return true;
		}
		
		if (settings.pack_number == 1 && settings.level_number == 3) {
			TutorialBase tut = Instantiate(tutorial1_3) as TutorialBase;
			tut.tutorialManager = this;
			return true;
		}
		
		if (settings.pack_number == 1 && settings.level_number == 6) {
			TutorialBase tut = Instantiate(tutorial1_6) as TutorialBase;
			tut.tutorialManager = this;
			return true;
		}

		
		if (settings.pack_number == 1 && settings.level_number == 8) {
			TutorialBase tut = Instantiate(tutorial1_8) as TutorialBase;
			tut.tutorialManager = this;
			return true;
		}
		
		if (settings.pack_number == 1 && settings.level_number == 9) {
			TutorialBase tut = Instantiate(tutorial1_9) as TutorialBase;
			tut.tutorialManager = this;
			return true;
		}
		
		if (settings.pack_number == 1 && settings.level_number == 10) {
			TutorialBase tut = Instantiate(tutorial1_10) as TutorialBase;
			tut.tutorialManager = this;
			return true;
		}
		
		if (settings.pack_number == 2 && settings.level_number == 1) {
			TutorialBase tut = Instantiate(tutorial2_1) as TutorialBase;
			tut.tutorialManager = this;
			return true;
		}
		
		if (settings.pack_number == 3 && settings.level_number == 1) {
			TutorialBase tut = Instantiate(tutorial3_1) as TutorialBase;
			tut.tutorialManager = this;
			return true;
		}
		
		
		// Reached for every pack and level pair not listed above, such as pack 1 level 4.
		return false;
	}
}
