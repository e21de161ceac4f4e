// Stand-in for the Prime31 Etcetera plugin (Android), EtceteraAndroid: native alerts, toasts, the
// e-mail composer and the rate-this-app prompt. An alert is answered with its first button, through
// EtceteraAndroidManager.alertButtonClickedEvent in the frame loop; toasts, e-mails and review
// prompts are logged (the game listens to no answer of the review prompt).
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

	/// <summary>
	/// The rate-this-app prompt, shown once the app has been launched launchesUntilPrompt times and
	/// hoursUntilFirstPrompt have passed, then again every hoursBetweenPrompts until answered.
	/// </summary>
	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore = false)
	{
		Debug.Log("[Review] " + title + ": " + message + " (after " + launchesUntilPrompt + " launches and " + hoursUntilFirstPrompt
			+ " h, then every " + hoursBetweenPrompts + " h; store: " + (isAmazonAppStore ? "Amazon" : "Google Play") + ")");
	}

	/// <summary>The rate-this-app prompt, shown at once.</summary>
	public static void askForReviewNow(string title, string message, bool isAmazonAppStore = false)
	{
		Debug.Log("[Review] " + title + ": " + message + " (store: " + (isAmazonAppStore ? "Amazon" : "Google Play") + ")");
	}
}
