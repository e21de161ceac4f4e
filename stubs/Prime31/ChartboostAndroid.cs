// Stand-in for the Prime31 Chartboost plugin (Android), ChartboostAndroid: interstitials load at once
// (cacheInterstitial) and stay cached; a shown interstitial covers the game (it pauses and resumes)
// and reports its end. Answers come through ChartboostAndroidManager's events in the frame loop,
// after the call.
using System.Collections.Generic;
using Common;

/// <summary>Calls into the Chartboost SDK.</summary>
public static class ChartboostAndroid
{
	internal static readonly List<string> ms_vCached = new List<string>();

	public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession)
	{
	}

	public static void setImpressionsUseActivities(bool impressionsUseActivities)
	{
	}

	/// <summary>Loads an interstitial for the location.</summary>
	public static void cacheInterstitial(string location)
	{
		PluginDispatcher.Post(delegate
		{
			if (!ms_vCached.Contains(location))
			{
				ms_vCached.Add(location);
			}
			ChartboostAndroidManager.FireDidCacheInterstitial(location);
		});
	}

	public static bool hasCachedInterstitial(string location)
	{
		return ms_vCached.Contains(location);
	}

	/// <summary>Shows the location's interstitial over the game.</summary>
	public static void showInterstitial(string location)
	{
		PluginDispatcher.Post(delegate { ChartboostAndroidManager.FireDidShowInterstitial(location); });
		PluginDispatcher.ShowFullScreen(delegate { ChartboostAndroidManager.FireDidFinishInterstitial(location); });
	}
}
