/*
 * Chartboost adapter for interstitials only, through the Android plugin. Awake hooks four plugin
 * events and starts the SDK with the app ID and signature, and OnDestroy unhooks them. Readiness
 * is the SDK's cache state for the location. Showing uses a cached ad or asks for one to be
 * cached. The finish callback raises the base finish event.
 */
using UnityEngine;

public class IDAdsAdapter_Chartboost : IDAdsAdapter
{
	string							m_strChartboostAppIdIOS = "YOUR_CHARTBOOST_APP_ID_IOS";
	string							m_strChartboostAppSignatureIOS = "YOUR_CHARTBOOST_APP_SIGNATURE_IOS";
	string							m_strChartboostAppIdAndroid = "YOUR_CHARTBOOST_APP_ID_ANDROID";
	string							m_strChartboostAppSignatureAndroid = "YOUR_CHARTBOOST_APP_SIGNATURE_ANDROID";

	public override string AdapterName
	{
		get { return "Chartboost"; }
	}

	protected override void Awake()
	{
		base.Awake();

		// No banner support is declared, so the base banner methods are left as they are.
		m_bBannersSupported = false;
		m_bInterstitialSupported = true;
		ChartboostAndroidManager.didShowInterstitialEvent += didShowInterstitial;
		ChartboostAndroidManager.didFailToCacheInterstitialEvent += didFailToLoadInterstitial;
		ChartboostAndroidManager.didCacheInterstitialEvent += didCacheInterstitial;
		ChartboostAndroidManager.didFinishInterstitialEvent += didFinishInterstitial;
		ChartboostAndroid.init(m_strChartboostAppIdAndroid, m_strChartboostAppSignatureAndroid, true);
		ChartboostAndroid.setImpressionsUseActivities(true);
	}

	protected override void Start()
	{
		base.Start();
	}

	public override void Init(string location, bool bBanner)
	{
		// Init only starts caching for the given location.
		ChartboostAndroid.cacheInterstitial(location);
	}

	protected override void OnDestroy()
	{
		ChartboostAndroidManager.didShowInterstitialEvent -= didShowInterstitial;
		ChartboostAndroidManager.didFailToCacheInterstitialEvent -= didFailToLoadInterstitial;
		ChartboostAndroidManager.didCacheInterstitialEvent -= didCacheInterstitial;
		ChartboostAndroidManager.didFinishInterstitialEvent -= didFinishInterstitial;

		base.OnDestroy();
	}


	public override bool IsInterstitialReady(string location = "")
	{
		return ChartboostAndroid.hasCachedInterstitial(location);
	}

	public override void RequestInterstitial(string location = "")
	{
		if(!IsInterstitialReady(location))
		{
			ChartboostAndroid.cacheInterstitial(location);
		}
	}

	public override bool ShowInterstitial(string location = "")
	{
		if(IsInterstitialReady(location))
		{
			m_bInterstitialVisible = true;
			ChartboostAndroid.showInterstitial(location);
			return true;
		}
		// On a miss, caching is requested so that a later call can show an ad.
		RequestInterstitial(location);

		return false;
	}

	void didCacheInterstitial(string msg)
	{
	}

	void didFailToLoadInterstitial(string msg)
	{
	}

	void didShowInterstitial(string msg)
	{
	}

	void didFailToLoadUrl(string msg)
	{
	}

	void didFailToCacheInterstitial(string msg)
	{
	}

	/// <summary>
	/// This is the only callback here with an effect: it tells the base listeners the interstitial
	/// is done.
	/// </summary>
	void didFinishInterstitial(string msg)
	{
		LaunchEventInterstitialDidFinish();
	}
}
