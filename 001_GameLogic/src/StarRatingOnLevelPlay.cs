/*
 * Shows a three-star rating during normal level play, recomputed every physics step from how many
 * prisms and mirrors the map has used against its reference count. When the rating changes, each
 * star whose lit state flips is flagged and an animation is chained through the Actions event.
 * RotateForward turns flagged stars to 90 degrees on Y and repaints all fills, then hands over to
 * RotateBack, which turns them back to 0 and clears the flags. Update invokes whatever handler is
 * subscribed each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarRatingOnLevelPlay : MonoBehaviour
{
	[System.Serializable]
	public class Star {
		public RageSpline starBody;
		public RageSpline starRound;
		[System.NonSerialized]
		public bool needChange = false;
		[System.NonSerialized]
		public bool active = true;
		
	}
	public List<Star> stars;
	public Player player;

	public delegate void StarRatingOnLevelPlayEventHandler();
	public event StarRatingOnLevelPlayEventHandler Actions;
	
	private float startTime;
	/// <summary>
	/// Starts at 3 to match the full fill painted in Start, so no animation runs until the rating
	/// first drops.
	/// </summary>
	private int currentRating = 3;
	
	public float duration = 0.3f;
	
	void Start ()
	{
		// Any play type other than NORMAL removes the rating display entirely.
		if (player.settings.playType != Settings.LevelPlayType.NORMAL) {
			DestroyObject(gameObject);
		} else {
			currentRating = 3;
			FillStarRating();
		}	
	}
	
	void Update ()
	{
		if (Actions != null)
			Actions();
	}
	
	void FixedUpdate()
	{
		ComputeNewRating();
	}

	private void ComputeNewRating ()
	{
		int usedPrismCount = player.map.GetPrismUsedCount();
		int usedMirrorCount = player.map.GetMirrorUsedCount();
		int prismCount = usedPrismCount + player.map.availableComponentBalance [GameLogic.Prism.Name ()];
		int mirrorCount = usedMirrorCount + player.map.availableComponentBalance [GameLogic.Mirror.Name ()];
		int needed = player.map.GetCountMirrorPrismEtalon ();
		int newRating = 1;
		int usedComps = usedPrismCount + usedMirrorCount;
		int fullComps = prismCount + mirrorCount;
		// diffFull is the spare components beyond the reference count and diffUsed is those still
		// unused. Example: 6 available and 4 needed gives diffFull 2; using 4 leaves 2 (3 stars),
		// using 5 leaves 1, which is at least 2/2 (2 stars), and using 6 leaves 0 (1 star).
		int diffFull = fullComps - needed;
		int diffUsed = fullComps - usedComps;
		if (diffUsed >= diffFull) {
			newRating = 3;
		} else if (diffUsed >= diffFull / 2) {
			newRating = 2;
		}

		if (newRating != currentRating) {
			currentRating = newRating;
			SetStarRating();
		}
	}

	void SetStarRating ()
	{	
		for (int i = 0; i < stars.Count; i++) {
			if (i + 1 <= currentRating) {
				if (!stars[i].active)
					stars[i].needChange = true;
				stars[i].active = true;
			} else {
				if (stars[i].active)
					stars[i].needChange = true;
				stars[i].active = false;
			}
		}
		
		startTime = Time.time;
		// The animation starts only after the active and needChange flags are set, because the
		// rotation handlers read them.
		Actions += RotateForward;
	}

	void FillStarRating ()
	{
		for (int i = 0; i < stars.Count; i++) {
			if (i + 1 <= currentRating) {
				stars[i].starBody.SetFillColor1(new Color(100f / 255f, 100f / 255f, 100f / 255f, 1f));
			}
			else {
				stars[i].starBody.SetFillColor1(Color.clear);
				
			}
			stars[i].starBody.RefreshMesh();
		}
	}
	
	private void RotateForward ()
	{
		float angle = Mathf.Lerp(0f, 90f, (Time.time - startTime) / duration);
		for (int i = 0; i < stars.Count; i++) {
			if (stars[i].needChange) {
				Vector3 angles = stars[i].starBody.transform.localEulerAngles;
				angles.y = angle;
				stars[i].starBody.transform.localEulerAngles = angles;

			}
		}

		// Fills are repainted only at this point, while flagged stars sit at 90 degrees, and then
		// the return rotation starts from a fresh start time.
		if ((Time.time - startTime) / duration > 1f) {
			Actions -= RotateForward;
			
			FillStarRating();
			
			startTime = Time.time;
			Actions += RotateBack;
		}
	}
	
	private void RotateBack ()
	{
		float angle = Mathf.Lerp(90f, 0f, (Time.time - startTime) / duration);
		for (int i = 0; i < stars.Count; i++) {
			if (stars[i].needChange) {
				Vector3 angles = stars[i].starBody.transform.localEulerAngles;
				angles.y = angle;
				stars[i].starBody.transform.localEulerAngles = angles;
			}
		}
		
		if ((Time.time - startTime) / duration > 1f) {
			Actions -= RotateBack;
			
			// Clearing the flags lets the next rating change flag only the stars that differ from
			// the new state.
			for (int i = 0; i < stars.Count; i++) {
				stars[i].needChange = false;
			}
		}	
	}
}
