// Stand-in for the Facebook plug-in for Android (a sign-in service, not rebuilt): no session is ever
// valid, so a login fails at once through loginFailedEvent and a post answers with an error.
using System;

public static class FacebookAndroid
{
	public static void init(string appId) { }
	public static bool isSessionValid() { return false; }
	public static void loginWithRequestedPermissions(string[] permissions) { FacebookManager.LoginFailed("not signed in"); }
}

public static class FacebookManager
{
	public static event Action loginSucceededEvent;
	public static event Action<string> loginFailedEvent;

	internal static void LoginFailed(string error)
	{
		if (loginFailedEvent != null) {
			loginFailedEvent(error);
		}
	}
}

public class Facebook
{
	public static readonly Facebook instance = new Facebook();

	public void postMessageWithLink(string message, string link, string linkName, Action<string, object> completionHandler)
	{
		completionHandler("not signed in", null);
	}
}

public static class ResultLoggerString
{
	public static string logObject(object result) { return result == null ? "null" : result.ToString(); }
}
