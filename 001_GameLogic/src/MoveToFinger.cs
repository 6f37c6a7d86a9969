/*
 * Moves this object to the world point under each finger press while the component is enabled.
 */
using UnityEngine;

public class MoveToFinger : MonoBehaviour {
	void OnEnable()
	{
		FingerGestures.OnFingerDown += OnFingerDown;
	}

	void OnDisable()
	{
		FingerGestures.OnFingerDown -= OnFingerDown;
	}

	void OnFingerDown( int fingerIndex, Vector2 fingerPos )
	{
		transform.position = GetWorldPos( fingerPos );
	}

	Vector3 GetWorldPos( Vector2 screenPos )
	{
		Camera cam = Camera.main;
		// Depth is the z gap to the camera, so with an unrotated camera the object's z stays the
		// same.
		return cam.ScreenToWorldPoint( new Vector3( screenPos.x, screenPos.y, Mathf.Abs( transform.position.z - cam.transform.position.z ) ) );
	}
}
