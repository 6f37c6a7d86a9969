using UnityEngine;

/// <summary>
/// One page of the pack pager: the pack's coloured badge, a padlock while the pack is locked, or the
/// "coming soon" page after the last pack. A tap on an unlocked pack opens its level list.
/// </summary>
public class LevelPackButton : MonoBehaviour {
	public TapGestureRecognizer tapRecognizer;
	public GameObject _collider;
	public GameObject padlock;
	public RageSpline packSpline;

	public string packName = string.Empty;
	public int packNumber;

	private bool locked;
	private bool comingSoon;

	void OnEnable() {
		tapRecognizer.OnTap += OnTapEvent;
	}

	void OnDisable() {
		tapRecognizer.OnTap -= OnTapEvent;
	}

	public void SetColor(Color color) {
		packSpline.SetFillColor1(color);
		packSpline.RefreshMesh();
	}

	public void SetLocked(bool flag) {
		locked = flag;
		padlock.SetActiveRecursively(flag);
	}

	/// <summary>
	/// The page after the last pack: no badge, no padlock, nothing to open.
	/// </summary>
	public void SetNewLevelComingSoon() {
		comingSoon = true;
		packSpline.gameObject.SetActiveRecursively(false);
		padlock.SetActiveRecursively(false);
	}

	public void InitAntialiasing(Settings settings) {
		RageSpline[] splines = GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < splines.Length; i++) {
			splines[i].SetAntialiasingWidth(0.5f * settings.scale);
			splines[i].RefreshMesh();
		}
	}

	private void OnTapEvent(TapGestureRecognizer recognizer) {
		if (locked || comingSoon || PickObject(recognizer.Position) != _collider) {
			return;
		}
		// The collider is disabled first so a second tap cannot start another load.
		_collider.collider.enabled = false;
		SoundManager.DefaultManager.ButtonClickSound();
		GameObject.FindWithTag("Settings").GetComponent<Settings>().pack_number = packNumber;
		SceneManager.DefaultManager.LoadScene("LevelPlayMenuSecond");
	}

	public GameObject PickObject(Vector2 screenPos) {
		Ray ray = GameObject.FindWithTag("ObjectCamera").camera.ScreenPointToRay(screenPos);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 100.0f, (LayerMask)(1 << 13))) {
			return hit.collider.gameObject;
		}
		return null;
	}
}
