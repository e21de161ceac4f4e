// Stand-in for the Prime31 Flurry plugin (Android), FlurryAndroid: analytics and full-screen ads.
// What the game sends to analytics is recorded in Sent, for the tests to read. Ad spaces load at once
// (fetchAdsForSpace), an ad is available once its space is fetched, and a shown ad covers the game
// (it pauses and resumes) and reports its video completed; answers come through
// FlurryAndroidManager's events in the frame loop, after the call.
using System.Collections.Generic;
using Common;

/// <summary>Calls into the Flurry SDK.</summary>
public static class FlurryAndroid
{
	/// <summary>One analytics call as the game sent it.</summary>
	public class SentCall
	{
		/// <summary>"onStartSession", "logEvent", "endTimedEvent" or "setUserID".</summary>
		public string Method;
		/// <summary>The event's name (the API key for onStartSession, the user's ID for setUserID).</summary>
		public string Name;
		public Dictionary<string, string> Parameters;
		public bool Timed;
	}

	/// <summary>Test hook: the analytics calls received, oldest first.</summary>
	public static readonly List<SentCall> Sent = new List<SentCall>();

	internal static readonly List<string> ms_vFetchedSpaces = new List<string>();

	public static void onStartSession(string apiKey, bool initializeAds, bool useHttps)
	{
		Record("onStartSession", apiKey, null, false);
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		Record("logEvent", eventName, null, isTimed);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		Record("logEvent", eventName, parameters == null ? null : new Dictionary<string, string>(parameters), isTimed);
	}

	public static void endTimedEvent(string eventName)
	{
		Record("endTimedEvent", eventName, null, false);
	}

	public static void setUserID(string userId)
	{
		Record("setUserID", userId, null, false);
	}

	/// <summary>Loads an ad for the space.</summary>
	public static void fetchAdsForSpace(string adSpace, FlurryAdPlacement adSize)
	{
		PluginDispatcher.Post(delegate
		{
			if (!ms_vFetchedSpaces.Contains(adSpace))
			{
				ms_vFetchedSpaces.Add(adSpace);
			}
			FlurryAndroidManager.FireSpaceDidReceiveAd(adSpace);
		});
	}

	/// <summary>Whether the space holds a loaded ad.</summary>
	public static void checkIfAdIsAvailable(string adSpace, FlurryAdPlacement adSize, long timeout)
	{
		PluginDispatcher.Post(delegate
		{
			if (ms_vFetchedSpaces.Contains(adSpace))
			{
				FlurryAndroidManager.FireAdAvailableForSpace(adSpace);
			}
			else
			{
				FlurryAndroidManager.FireAdNotAvailableForSpace(adSpace);
			}
		});
	}

	/// <summary>Shows the space's ad over the game; its video is reported completed.</summary>
	public static void displayAd(string adSpace, FlurryAdPlacement adSize, long timeout)
	{
		PluginDispatcher.ShowFullScreen(delegate { FlurryAndroidManager.FireOnVideoCompleted(adSpace); });
	}

	static void Record(string sMethod, string sName, Dictionary<string, string> vParameters, bool bTimed)
	{
		SentCall call = new SentCall();
		call.Method = sMethod;
		call.Name = sName;
		call.Parameters = vParameters;
		call.Timed = bTimed;
		Sent.Add(call);
	}
}
