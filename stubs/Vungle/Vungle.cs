// Stand-in for the Vungle video ads plugin, Vungle: after init an ad is at hand (loaded in the frame
// loop); displayAdvert plays it over the game (the game pauses and resumes) and reports it watched
// to the end: onAdStartedEvent, then onAdViewedEvent(watched, length) with both the same, then
// onAdEndedEvent, in the frame loop after the call. The ad stays at hand for the next show.
using System;
using Common;

/// <summary>Calls into the Vungle SDK, and its answers.</summary>
public static class Vungle
{
	/// <summary>Length in seconds of the video ad.</summary>
	const double VIDEO_LENGTH = 15.0;

	internal static bool ms_bAdAvailable;

	public static event Action onAdStartedEvent;
	public static event Action onAdEndedEvent;
	public static event Action<double, double> onAdViewedEvent;

	public static void init(string androidAppId, string iosAppId)
	{
		PluginDispatcher.Post(delegate { ms_bAdAvailable = true; });
	}

	public static bool isAdvertAvailable()
	{
		return ms_bAdAvailable;
	}

	public static void displayAdvert(bool showCloseButtonOnIncentivized)
	{
		if (!ms_bAdAvailable)
		{
			return;
		}
		PluginDispatcher.Post(delegate
		{
			if (onAdStartedEvent != null)
			{
				onAdStartedEvent();
			}
		});
		PluginDispatcher.ShowFullScreen(delegate
		{
			if (onAdViewedEvent != null)
			{
				onAdViewedEvent(VIDEO_LENGTH, VIDEO_LENGTH);
			}
			if (onAdEndedEvent != null)
			{
				onAdEndedEvent();
			}
		});
	}
}
