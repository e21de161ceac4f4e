/*
 * Vungle video adapter for interstitials only. Awake and OnDestroy add and remove the SDK event
 * handlers. Init starts the SDK with the location passed as both arguments. Readiness comes from
 * the SDK. Showing sets a playing flag, which the viewed callback uses so finish events are raised
 * once for each ad this adapter displayed.
 */
using System;
using UnityEngine;

public class IDAdsAdapter_Vungle : IDAdsAdapter
{
	bool									m_bIsPlaying				= false;

	public static event Action EventVungleDidFinish;

	public override string AdapterName
	{
		get { return "Vungle"; }
	}

	protected override void Awake()
	{
		base.Awake();

		Vungle.onAdStartedEvent += EvOnAdStarted;
		Vungle.onAdEndedEvent += EvOnAdEnded;
		Vungle.onAdViewedEvent += EvOnAdViewed;
	}

	protected override void OnDestroy()
	{
		Vungle.onAdStartedEvent -= EvOnAdStarted;
		Vungle.onAdEndedEvent -= EvOnAdEnded;
		Vungle.onAdViewedEvent -= EvOnAdViewed;

		base.OnDestroy();
	}

	public override void Init(string location, bool bBanner)
	{
		if(!bBanner)
		{
			Vungle.init(location, location);
		}
	}

	public override bool IsInterstitialReady(string location = "")
	{
		return Vungle.isAdvertAvailable();
	}

	public override bool ShowInterstitial(string location = "")
	{
		if(IsInterstitialReady(location))
		{
			Vungle.displayAdvert(true);
			// The flag is set after the display call, and only EvOnAdViewed clears it.
			m_bIsPlaying = true;
			return true;
		}
		RequestInterstitial(location);

		return false;
	}

	void EvOnAdStarted()
	{
	}

	void EvOnAdEnded()
	{
	}

	void EvOnAdViewed(double fTimeWatched, double fTimeTotal)
	{
		// Acts only for an ad this adapter displayed. The flag is cleared first, so a repeated
		// callback raises nothing.
		if(m_bIsPlaying)
		{
			m_bIsPlaying = false;

			if(EventVungleDidFinish != null)
			{
				EventVungleDidFinish();
			}

			LaunchEventInterstitialDidFinish();
		}
	}

	void EvHasCachedAd()
	{
		if(IsInterstitialReady())
		{
			LaunchEventInterstitialDidInit();
		}
	}
}
