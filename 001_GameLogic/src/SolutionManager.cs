using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The solutions the player can spend to see a level's solution. Their count is kept under
/// "hintCount" (-1 is unlimited); a level whose solution was bought stays unlocked under
/// "solution|" + its code ("pack|level", or "d|" + the code of a downloaded level).
/// </summary>
public class SolutionManager {
	public enum Status {
		PROCESSING,
		COMPLETE,
		ERROR
	}

	const string UNLIMITED_PRODUCT = "solutions_unlimited";

	/// <summary>
	/// Store products by the count of solutions they give.
	/// </summary>
	static Dictionary<int, string> products = new Dictionary<int, string> {
		{4, "solutions_4"},
		{12, "solutions_12"},
		{-1, UNLIMITED_PRODUCT}
	};

	static SolutionManager instance;

	public Status status = Status.COMPLETE;
	public SolutionManagerMenu solutionManagerMenu;

	public static SolutionManager DefaultManager {
		get {
			if (instance == null) {
				instance = new SolutionManager();
			}
			return instance;
		}
	}

	public int GetCountAvaliableSolution() {
		int count;
		int.TryParse(EncryptedPlayerPrefs.GetString("hintCount"), out count);
		return count;
	}

	public bool IsSolutionAvaliableForCode(string code) {
		return EncryptedPlayerPrefs.GetString("solution|" + code) == "1";
	}

	/// <summary>
	/// Unlocks the level's solution and spends one; a level already unlocked costs nothing again.
	/// </summary>
	public void SetSolutionForCode(string code) {
		if (IsSolutionAvaliableForCode(code)) {
			return;
		}
		EncryptedPlayerPrefs.SetString("solution|" + code, "1");
		int count = GetCountAvaliableSolution();
		if (count > 0) {
			EncryptedPlayerPrefs.SetString("hintCount", (count - 1).ToString());
		}
	}

	/// <summary>
	/// 5 is the free reward for rating the game; 4, 12 and -1 (unlimited) are bought from the store.
	/// The status ends in COMPLETE, or ERROR when the store did not sell.
	/// </summary>
	public void GetSolutions(int count) {
		status = Status.PROCESSING;
		if (count == 5) {
			AddSolutions(count);
			return;
		}
		InAppBilling.Purchase(products[count], delegate(bool paid) {
			if (paid) {
				AddSolutions(count);
			}
			else {
				status = Status.ERROR;
			}
		});
	}

	/// <summary>
	/// Only the unlimited solutions stay bought; the packs of 4 and 12 are spent and never restored.
	/// </summary>
	public void RestorePurchases() {
		status = Status.PROCESSING;
		InAppBilling.RestorePurchases(delegate(List<string> bought) {
			if (bought.Contains(UNLIMITED_PRODUCT)) {
				EncryptedPlayerPrefs.SetString("hintCount", "-1");
			}
			status = Status.COMPLETE;
		});
	}

	void AddSolutions(int count) {
		int current = GetCountAvaliableSolution();
		if (current != -1) {
			EncryptedPlayerPrefs.SetString("hintCount", (count == -1 ? -1 : current + count).ToString());
		}
		AnaliticsLightBreeze.analitics.BuySolutionsAnalitics(count);
		status = Status.COMPLETE;
	}
}
