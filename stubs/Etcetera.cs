// Stand-in for the EtceteraAndroid native dialogs plug-in: no dialog is drawn; the open alert, the
// progress dialog and the last toast are kept, and the host presses an alert's button, which closes it
// and raises alertButtonClickedEvent with the button's text, as the device does.
using System;

public static class EtceteraAndroid
{
	// Title, message and buttons of the alert on screen, or null.
	public static string[] alert;
	public static bool progressDialogShown;
	public static string lastToast;

	public static void showAlert(string title, string message, string positiveButton)
	{
		alert = new string[] { title, message, positiveButton };
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		alert = new string[] { title, message, positiveButton, negativeButton };
	}

	public static void showProgressDialog(string title, string message) { progressDialogShown = true; }
	public static void hideProgressDialog() { progressDialogShown = false; }
	public static void showToast(string text, bool useShortDuration) { lastToast = text; }

	public static bool PressAlertButton(string buttonText)
	{
		if (alert == null || Array.IndexOf(alert, buttonText, 2) < 0) {
			return false;
		}
		alert = null;
		EtceteraAndroidManager.ButtonClicked(buttonText);
		return true;
	}
}

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;

	internal static void ButtonClicked(string buttonText)
	{
		if (alertButtonClickedEvent != null) {
			alertButtonClickedEvent(buttonText);
		}
	}
}
