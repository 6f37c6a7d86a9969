/*
 * Sets the object camera orthographic and centred on the screen, so world positions map to pixel
 * positions, and renders it after cameras of lower depth.
 */
using UnityEngine;

public class ObjectCameraInitialization : MonoBehaviour {
	void Awake () {
		//камера игровых объектов - 2
		camera.orthographic = true;
		camera.orthographicSize = Screen.height/2f;
		camera.transform.position = new Vector3 (Screen.width/2 - 0.5f, Screen.height/2 - 0.5f, -20);
		camera.depth = 2.0f;
	}
	/// <summary>
	/// Editor-only outline of a 40-unit square.
	/// </summary>
	private void OnDrawGizmos(){
		Gizmos.color = Color.green;
		Gizmos.DrawLine(new Vector2(80,94), new Vector2(80,134));
		Gizmos.DrawLine(new Vector2(80,134), new Vector2(120,134));
		Gizmos.DrawLine(new Vector2(120,134), new Vector2(120,94));
		Gizmos.DrawLine(new Vector2(120,94), new Vector2(80,94));
	}
}
