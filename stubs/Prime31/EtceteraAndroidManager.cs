// Stand-in for the Prime31 Etcetera plugin (Android), EtceteraAndroidManager: the events through
// which the native dialogs answer.
using System;

/// <summary>The Etcetera plugin's answers.</summary>
public static class EtceteraAndroidManager
{
	/// <summary>An alert was closed with the button of this text.</summary>
	public static event Action<string> alertButtonClickedEvent;

	internal static void FireAlertButtonClicked(string positiveButton)
	{
		if (alertButtonClickedEvent != null)
		{
			alertButtonClickedEvent(positiveButton);
		}
	}
}
