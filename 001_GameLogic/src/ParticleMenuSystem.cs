/*
 * Scales the particle system's start speed and size by the settings scale, moves it three screen
 * widths left, then plays it.
 */
using UnityEngine;

public class ParticleMenuSystem : MonoBehaviour
{
	public Camera particleCamera;
	void Start () {
		Settings settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		particleSystem.startSpeed *= settings.scale;
		particleSystem.startSize *= settings.scale;
		transform.position = new Vector3(Screen.width *(-3),0,0);
		particleSystem.Play();
	}
}
