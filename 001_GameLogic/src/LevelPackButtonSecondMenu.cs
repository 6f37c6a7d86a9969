using UnityEngine;

/// <summary>
/// The chosen pack's badge in the corner of its level list, in the pack's colour.
/// </summary>
public class LevelPackButtonSecondMenu : MonoBehaviour {
	public LevelPlayMenuSecondInitializer parent;

	public void SetColor(Color color) {
		RageSpline[] splines = GetComponentsInChildren<RageSpline>();
		for (int i = 0; i < splines.Length; i++) {
			splines[i].SetFillColor1(color);
			splines[i].RefreshMesh();
		}
	}
}
