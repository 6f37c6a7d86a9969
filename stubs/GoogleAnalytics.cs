// Stand-in for the Google Analytics plug-in: nothing is sent anywhere; each page view and event is
// recorded, in order, as one line of its fields joined by '|'.
using System.Collections.Generic;

public class Google
{
	public static readonly Google analytics = new Google();
	public readonly List<string> events = new List<string>();

	public void logPageView(string page) { events.Add(page); }

	public void logEvent(string category, string action, string label, string value, int count)
	{
		events.Add(string.Join("|", new string[] { category, action, label, value, count.ToString() }));
	}

	public void logEvent(string category, string action, string label, string value, string detail, int count)
	{
		events.Add(string.Join("|", new string[] { category, action, label, value, detail, count.ToString() }));
	}
}
