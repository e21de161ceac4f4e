// Stand-in for the Prime31 Flurry plugin (Android), FlurryAndroidManager: the events through which
// Flurry's ad calls answer.
using System;

/// <summary>The Flurry plugin's ad answers; each gives the ad space.</summary>
public static class FlurryAndroidManager
{
	public static event Action<string> spaceDidReceiveAdEvent;
	public static event Action<string> spaceDidFailToReceiveAdEvent;
	public static event Action<string> adAvailableForSpaceEvent;
	public static event Action<string> adNotAvailableForSpaceEvent;
	public static event Action<string> onVideoCompletedEvent;

	internal static void FireSpaceDidReceiveAd(string adSpace)
	{
		if (spaceDidReceiveAdEvent != null)
		{
			spaceDidReceiveAdEvent(adSpace);
		}
	}

	internal static void FireAdAvailableForSpace(string adSpace)
	{
		if (adAvailableForSpaceEvent != null)
		{
			adAvailableForSpaceEvent(adSpace);
		}
	}

	internal static void FireAdNotAvailableForSpace(string adSpace)
	{
		if (adNotAvailableForSpaceEvent != null)
		{
			adNotAvailableForSpaceEvent(adSpace);
		}
	}

	internal static void FireOnVideoCompleted(string adSpace)
	{
		if (onVideoCompletedEvent != null)
		{
			onVideoCompletedEvent(adSpace);
		}
	}
}
