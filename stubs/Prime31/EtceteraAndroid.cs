// Stand-in for the Prime31 Etcetera plugin (Android), EtceteraAndroid: native alerts, toasts and
// the e-mail composer. An alert is answered with its first button, through
// EtceteraAndroidManager.alertButtonClickedEvent in the frame loop; toasts and e-mails are logged.
using Common;
using UnityEngine;

/// <summary>Native Android dialogs.</summary>
public static class EtceteraAndroid
{
	/// <summary>An alert with one button.</summary>
	public static void showAlert(string title, string message, string positiveButton)
	{
		Debug.Log("[Alert] " + title + ": " + message + " [" + positiveButton + "]");
		PluginDispatcher.Post(delegate { EtceteraAndroidManager.FireAlertButtonClicked(positiveButton); });
	}

	/// <summary>An alert with two buttons.</summary>
	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		Debug.Log("[Alert] " + title + ": " + message + " [" + positiveButton + "] [" + negativeButton + "]");
		PluginDispatcher.Post(delegate { EtceteraAndroidManager.FireAlertButtonClicked(positiveButton); });
	}

	/// <summary>A short message over the game.</summary>
	public static void showToast(string text, bool useShortDuration)
	{
		Debug.Log("[Toast] " + text);
	}

	/// <summary>The e-mail composer, filled in.</summary>
	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		Debug.Log("[E-mail] to: " + toAddress + " subject: " + subject + "\n" + text);
	}
}
