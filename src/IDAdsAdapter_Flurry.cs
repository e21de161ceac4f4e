/*
 * Flurry full-screen ad adapter for Android. Init fetches ads for the location and asks whether
 * one is available, and the answer arrives through plugin events. Receiving an ad triggers another
 * availability check. A positive answer sets the flag and raises the base init event. Showing uses
 * up the flag, and a completed video raises both this class's own event and the base finish event.
 */
using System;
using UnityEngine;

public class IDAdsAdapter_Flurry : IDAdsAdapter
{
	/// <summary>
	/// Changed only by the availability events and by showing an ad. It is the whole readiness
	/// check.
	/// </summary>
	private bool							m_bIsAvailable				= false;
	private bool							m_bReceived					= false;

	public static event Action EventFlurryDidFinish;

	public override string AdapterName
	{
		get { return "Flurry"; }
	}

	protected override void Awake()
	{
		base.Awake();

		FlurryAndroidManager.onVideoCompletedEvent += EvOnVideoCompleted;
		FlurryAndroidManager.spaceDidReceiveAdEvent += EvSpaceDidReceiveAd;
		FlurryAndroidManager.spaceDidFailToReceiveAdEvent += EvSpaceDidFailToReceiveAd;
		FlurryAndroidManager.adAvailableForSpaceEvent += EvAdAvailableForSpace;
		FlurryAndroidManager.adNotAvailableForSpaceEvent += EvAdNotAvailableForSpace;
	}

	protected override void OnDestroy()
	{
		FlurryAndroidManager.onVideoCompletedEvent -= EvOnVideoCompleted;
		FlurryAndroidManager.spaceDidReceiveAdEvent -= EvSpaceDidReceiveAd;
		FlurryAndroidManager.spaceDidFailToReceiveAdEvent -= EvSpaceDidFailToReceiveAd;
		FlurryAndroidManager.adAvailableForSpaceEvent -= EvAdAvailableForSpace;
		FlurryAndroidManager.adNotAvailableForSpaceEvent -= EvAdNotAvailableForSpace;

		base.OnDestroy();
	}

	public override void Init(string location, bool bBanner)
	{
		if(!bBanner)
		{
			FlurryAndroid.fetchAdsForSpace(location, FlurryAdPlacement.FullScreen);
			FlurryAndroid.checkIfAdIsAvailable(location, FlurryAdPlacement.FullScreen, 10);
		}
	}

	public override bool IsInterstitialReady(string location = "")
	{
		return m_bIsAvailable;
	}

	public override void RequestInterstitial(string location = "")
	{
		FlurryAndroid.fetchAdsForSpace(location, FlurryAdPlacement.FullScreen);
	}

	public override bool ShowInterstitial(string location = "")
	{
		if(IsInterstitialReady(location))
		{
			// The shown ad is used up; the next one is fetched again.
			m_bIsAvailable = false;
			FlurryAndroid.displayAd(location, FlurryAdPlacement.FullScreen, 4);
			return true;
		}
		RequestInterstitial(location);

		return false;
	}

	/// <summary>
	/// Fires the class event for Flurry-specific listeners before the shared finish event.
	/// </summary>
	void EvOnVideoCompleted(string strAdSpace)
	{
		if(EventFlurryDidFinish != null)
		{
			EventFlurryDidFinish();
		}

		LaunchEventInterstitialDidFinish();
	}

	void EvSpaceDidReceiveAd(string strAdSpace)
	{
		m_bReceived = true;
		// A space that has received an ad is checked again. The answer comes back through
		// EvAdAvailableForSpace or EvAdNotAvailableForSpace.
		FlurryAndroid.checkIfAdIsAvailable(strAdSpace, FlurryAdPlacement.FullScreen, 10);
	}

	void EvSpaceDidFailToReceiveAd(string strAdSpace)
	{
		m_bReceived = false;
	}

	void EvAdAvailableForSpace(string strAdSpace)
	{
		m_bIsAvailable = true;
		LaunchEventInterstitialDidInit();
	}

	void EvAdNotAvailableForSpace(string strAdSpace)
	{
		m_bIsAvailable = false;
	}
}
