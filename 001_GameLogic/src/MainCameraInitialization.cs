/*
 * Makes this camera orthographic at one world unit per screen pixel, rendered before cameras of
 * higher depth.
 */
using UnityEngine;

public class MainCameraInitialization : MonoBehaviour {
	void Awake () {
		camera.orthographic = true;
		camera.orthographicSize = Screen.height / 2f;
		camera.transform.position = new Vector3(0, Screen.height * 4, -20);
		camera.depth = -1f;
	}
}
