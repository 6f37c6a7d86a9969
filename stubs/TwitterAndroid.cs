// Stand-in for the Twitter plug-in for Android (a sign-in service, not rebuilt): nobody is ever
// signed in, so the login dialog fails at once through loginDidFailEvent and nothing is posted.
using System;

public static class TwitterAndroid
{
	public static void init(string consumerKey, string consumerSecret) { }
	public static bool isLoggedIn() { return false; }
	public static void showLoginDialog() { TwitterAndroidManager.LoginFailed("not signed in"); }
	public static void postUpdate(string status) { }
}

public static class TwitterAndroidManager
{
	public static event Action<string> loginDidSucceedEvent;
	public static event Action<string> loginDidFailEvent;

	internal static void LoginFailed(string error)
	{
		if (loginDidFailEvent != null) {
			loginDidFailEvent(error);
		}
	}
}
