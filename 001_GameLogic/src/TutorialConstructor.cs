/*
 * Shows a fading two-line hint for placing objects, only in edit play mode on a free map;
 * otherwise the object destroys itself. About half a second after start it positions the hint,
 * waits one second, then adds a per-step fade-in to Actions. Eight seconds after the check, a
 * fade-out is added the same way. Each fade removes itself once its time runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class TutorialConstructor : TutorialBase {

	public GameObject deliverHelp;
	public TextMesh deliverLine1;
	public TextMesh deliverLine2;
	public Color disactiveTextColor;
	public Color activeTextColor;
	private float startTime1;
	private float startTime1Duration = 1f;
	private Settings settings;
	public Player player;

	void Start () {
		settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		// Delays the check by half a second; InitComplete is also called whenever tutorialManager
		// is assigned.
		Invoke("InitComplete", 0.5f);
	}
	
	public override void InitComplete() {	
		if(settings.playType == Settings.LevelPlayType.EDIT && player.map.IsMapFree()) {
			StartCoroutine(MakeDeliverVisible());
			Invoke("MakeDeliverInvisible", 8f);
		}else {
			DestroyObject(this.gameObject);
		}
	}
	
	IEnumerator MakeDeliverVisible () {
		
		deliverHelp.transform.localScale *= settings.gridScale;
		// Anchors the hint at grid cell (2, 9), moved one cell left for Russian and German.
		Vector3 position = settings.MapToPos(new Vector2(2, 9));
		position.z = 0;
		if (EncryptedPlayerPrefs.GetString("language") == "Russian") {
			position.x -= settings.gridCellSize;
		}else if (EncryptedPlayerPrefs.GetString("language") == "German") {
			position.x -= settings.gridCellSize;
		}
		deliverHelp.transform.position = position;
		deliverLine1.renderer.material.color = disactiveTextColor;
		deliverLine2.renderer.material.color = disactiveTextColor;

		UTF8Encoding utf8 = new UTF8Encoding();
		deliverLine1.text = utf8.GetString(utf8.GetBytes("•")) + " " + LocalizeManager.GetWord("Drag & drop object");
		deliverLine2.text = utf8.GetString(utf8.GetBytes("•")) + " " + LocalizeManager.GetWord("Tap it to choose color");
		yield return new WaitForSeconds(1);
		startTime1 = Time.time;
		Actions += MakeDeliverVisibleUpdateLoop;
	}
	
	private void MakeDeliverVisibleUpdateLoop() {		
		// The fraction runs from 0 to 1 over startTime1Duration. For example, 0.5 seconds in gives
		// a colour halfway between the two, and the callback removes itself once the fraction
		// passes 1.
		Color newColor = Color.Lerp(disactiveTextColor, activeTextColor, (Time.time - startTime1)/startTime1Duration);
		deliverLine1.renderer.material.color = newColor;	
		deliverLine2.renderer.material.color = newColor;
		if (((Time.time - startTime1)/startTime1Duration) > 1.0f) {
			Actions -= MakeDeliverVisibleUpdateLoop;
		}
	}
	
	private void MakeDeliverInvisible () {
		startTime1 = Time.time;
		Actions += MakeDeliverInvisibleUpdateLoop;
	}
	
	private void MakeDeliverInvisibleUpdateLoop () {		
		Color newColor = Color.Lerp(activeTextColor, disactiveTextColor, (Time.time - startTime1)/startTime1Duration);
		deliverLine1.renderer.material.color = newColor;	
		deliverLine2.renderer.material.color = newColor;
		if (((Time.time - startTime1)/startTime1Duration) > 1.0f) {
			Actions -= MakeDeliverInvisibleUpdateLoop;
		}
	}
	
	/// <summary>
	/// Runs the fades only, without the base check that destroys the object when the map is
	/// completed.
	/// </summary>
	public override void FixedUpdate () {
		RunActions();
	}
}
