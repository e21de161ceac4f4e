// Stand-in for the Prime31 Chartboost plugin (Android), ChartboostAndroidManager: the events through
// which the interstitial calls answer; each gives the location.
using System;

/// <summary>The Chartboost plugin's answers.</summary>
public static class ChartboostAndroidManager
{
	public static event Action<string> didCacheInterstitialEvent;
	public static event Action<string> didFailToCacheInterstitialEvent;
	public static event Action<string> didShowInterstitialEvent;
	public static event Action<string> didFinishInterstitialEvent;

	internal static void FireDidCacheInterstitial(string location)
	{
		if (didCacheInterstitialEvent != null)
		{
			didCacheInterstitialEvent(location);
		}
	}

	internal static void FireDidShowInterstitial(string location)
	{
		if (didShowInterstitialEvent != null)
		{
			didShowInterstitialEvent(location);
		}
	}

	internal static void FireDidFinishInterstitial(string location)
	{
		if (didFinishInterstitialEvent != null)
		{
			didFinishInterstitialEvent(location);
		}
	}
}
