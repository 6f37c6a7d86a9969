/*
 * Colours a row of star splines for a finished level and keeps the best rating for each normal
 * level in EncryptedPlayerPrefs. The stars always show the new rating, even when the stored one is
 * higher.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarRatingCompleteLevelPlay : MonoBehaviour {
	
	[SerializeField]
	public List<RageSpline> stars; 
	
	public void SetStarRating(int currentRating, Settings settings) {
		for (int i = 0; i < this.stars.Count; i++) {
			// Star i lights when i + 1 <= rating, so a rating of 2 with three stars lights the
			// first two and greys the third.
			if (i + 1 <= currentRating) {
				SetStarActive(this.stars[i]);
			}
			else {
				SetStarDisactive(this.stars[i]);
			}
		}
		WriteStarRatingToDisk(currentRating, settings);
	}
	
	void WriteStarRatingToDisk( int newRating, Settings settings)
	{
		if (settings.playType == Settings.LevelPlayType.NORMAL) {
			string key = "levelPlay|starRating|" + settings.pack_number.ToString() + "|" + settings.level_number.ToString();
			string currentRatingResult = EncryptedPlayerPrefs.GetString(key);
			int currentRatingInt = 0;
			// Only "1" to "3" are read back; a missing or other value counts as 0.
			if (currentRatingResult == "1") {
				currentRatingInt = 1;	
			}
			else if (currentRatingResult == "2") {
				currentRatingInt = 2;	
			}
			else if (currentRatingResult == "3") {
				currentRatingInt = 3;	
			}
			
			// The stored rating only rises: with 2 stored, a new 3 writes "3" and a new 1 leaves
			// "2".
			if (currentRatingInt < newRating) {
				EncryptedPlayerPrefs.SetString(key, newRating.ToString());
			}
		}
	}
	
	void SetStarActive(RageSpline spline) {
		spline.SetFillColor1(new Color(254.0f/255.0f, 223.0f/255.0f, 4.0f/255.0f, 1));
		spline.RefreshMesh(false, false, false);
	}
	
	void SetStarDisactive(RageSpline spline) {
		spline.SetFillColor1(new Color(50.0f/255.0f, 50.0f/255.0f, 50.0f/255.0f, 1));
		spline.RefreshMesh(false, false, false);
	}
}
