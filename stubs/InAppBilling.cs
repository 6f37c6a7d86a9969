// Stand-in for the device's in-app billing service (a billing service, not rebuilt): nothing can be
// bought here. Every purchase answers unpaid and a restore reports nothing bought, unless a test's
// own call to AnswerPaidForTest has made it answer paid.
using System;
using System.Collections.Generic;

public static class InAppBilling
{
	static bool paid;
	static readonly List<string> bought = new List<string>();

	public static void AnswerPaidForTest(bool answerPaid)
	{
		paid = answerPaid;
		bought.Clear();
	}

	public static void Purchase(string productId, Action<bool> finished)
	{
		if (paid) {
			bought.Add(productId);
		}
		finished(paid);
	}

	public static void RestorePurchases(Action<List<string>> finished)
	{
		finished(new List<string>(bought));
	}
}
