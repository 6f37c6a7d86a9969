using UnityEngine;

/// <summary>
/// The game's saved values: progress, settings, star ratings, distances and scores. They are kept in
/// PlayerPrefs under the same keys, as they are.
/// </summary>
public static class EncryptedPlayerPrefs {
	public static string GetString(string key) {
		return PlayerPrefs.GetString(key, string.Empty);
	}

	public static void SetString(string key, string value) {
		PlayerPrefs.SetString(key, value);
	}

	/// <summary>
	/// Progress goes back to the first level of the first pack, and the ratings, distances and scores
	/// of the packs played so far are cleared. Language, sound, music and colour model are kept.
	/// </summary>
	public static void ResetGame() {
		int packProgress;
		int.TryParse(GetString("packProgress"), out packProgress);
		for (int pack = 1; pack <= packProgress; pack++) {
			for (int level = 1; level <= 20; level++) {
				PlayerPrefs.DeleteKey(LevelKey("starRating", pack, level));
				PlayerPrefs.DeleteKey(LevelKey("distance", pack, level));
				PlayerPrefs.DeleteKey(LevelKey("finalScore", pack, level));
			}
		}
		SetString("levelProgress", "1");
		SetString("packProgress", "1");
	}

	public static int GetStarsCountForPack(int pack) {
		int stars = 0;
		for (int level = 1; level <= 20; level++) {
			int rating;
			if (int.TryParse(GetString(LevelKey("starRating", pack, level)), out rating)) {
				stars += rating;
			}
		}
		return stars;
	}

	public static float GetDistanceForPack(int pack) {
		float distance = 0;
		for (int level = 1; level <= 20; level++) {
			float levelDistance;
			if (float.TryParse(GetString(LevelKey("distance", pack, level)), out levelDistance)) {
				distance += levelDistance;
			}
		}
		return distance;
	}

	static string LevelKey(string name, int pack, int level) {
		return "levelPlay|" + name + "|" + pack + "|" + level;
	}
}
