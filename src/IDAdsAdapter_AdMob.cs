/*
 * Google Mobile Ads adapter with a top smart banner and a single interstitial. Awake builds the
 * shared AdRequest, and Start works out the banner height as a fraction of the screen height.
 * Banners move by slide animations: ShowBanner and HideBanner take curves from the IDAdsManager
 * singleton, Update advances the timer, and UpdateBannerOffset moves the view until the curve
 * ends. The native view is hidden after a slide-out. The interstitial is created in Init, loaded
 * on request while the network is reachable, and reported as finished when the app resumes after
 * showing it.
 */
using System.Collections.Generic;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using UnityEngine;

public class IDAdsAdapter_AdMob : IDAdsAdapter
{
	/// <summary>
	/// Set only when Init receives a non-empty interstitial location. Every interstitial method
	/// checks it, so m_Interstitial is never used before Init creates it.
	/// </summary>
	bool									m_bShowInterstitial			= false;
	bool									m_bInitialized				= false;

	Dictionary<string, string>				m_Location2MediationDictionary = new Dictionary<string, string>();

	AnimationCurve							m_BannerSlideAnim;
	float									m_fBannerAnimTimer = 0f;
	/// <summary>
	/// Offset in pixels. It starts below -1 so that a banner loading for the first time counts as
	/// off screen and slides in.
	/// </summary>
	float									m_fBannerOffset = -100f;
	float									m_fBannerHeight;
	/// <summary>
	/// Records the wanted state, which EvAdLoaded applies once the banner arrives.
	/// </summary>
	bool									m_bBannerHidden = true;
	bool									m_bBannerLoaded = false;

	BannerView								m_BannerView;
	InterstitialAd							m_Interstitial;
	AdRequest								m_AdRequest;

	public override string AdapterName
	{
		get { return "AdMob"; }
	}

	protected override void Awake()
	{
		base.Awake();

		m_bBannersSupported = true;
		m_bInterstitialSupported = true;

		m_AdRequest = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
	}

	protected override void Start()
	{
		base.Start();
		float fHeight = (IDAdsManager._IsTablet ? 90 : 50);
		float fWidth = (IDAdsManager._IsTablet ? 800 : 360);
		// Example: on a phone 1080 by 1920, 50 * 1080 / 360 = 150 px, and 150 / 1920 gives about
		// 0.078 of the screen height.
		m_fBannerHeight = Mathf.Round((fHeight * Screen.width / fWidth)) / Screen.height;
	}

	private void OnApplicationPause(bool isPaused)
	{
		// On resume after ShowInterstitial set the visible flag, the flag is cleared and the
		// finish event is raised once.
		if(!isPaused)
		{
			if(m_bInterstitialVisible)
			{
				m_bInterstitialVisible = false;
				LaunchEventInterstitialDidFinish();
			}
		}
	}

	public override void Init(string location, bool bBanner)
	{
		if(bBanner)
		{
		}
		else
		{
			if(m_Interstitial == null)
			{
				m_Interstitial = new InterstitialAd(location);

				m_Interstitial.AdLoaded += EvInterstitialAdLoaded;
				m_Interstitial.AdFailedToLoad += EvInterstitialAdFailedToLoad;
			}
		}

		// Only a non-empty interstitial location enables interstitials and starts the first load.
		if(!bBanner && location != string.Empty && location.Length > 0)
		{
			m_bShowInterstitial = true;
			RequestInterstitial(location);
		}
	}

	void Update()
	{
		if(m_BannerSlideAnim != null)
		{
			m_fBannerAnimTimer += Time.deltaTime;
			UpdateBannerOffset();
		}
	}

	void UpdateBannerOffset()
	{
		// The timer is turned into a 0 to 1 fraction of the manager's animation time. The curve
		// value minus 1 gives the offset in banner heights. For example, a curve value of 0.5
		// places the banner half a height above its rest position.
		float fTimeAdjusted = Mathf.Clamp01(m_fBannerAnimTimer / TSingleton<IDAdsManager>.singleton._BannerAnimTime);
		float offset = m_BannerSlideAnim.Evaluate(fTimeAdjusted) - 1.0f;
		SetBannerOffset(offset * m_fBannerHeight);
		
		// At the end, a slide-out hides the native view and parks it one height up. Clearing the
		// curve stops Update from driving the offset.
		if(m_fBannerAnimTimer >= TSingleton<IDAdsManager>.singleton._BannerAnimTime)
		{
			if(m_BannerSlideAnim == TSingleton<IDAdsManager>.singleton._BannerSlideAnimOut)
			{
				m_bBannerHidden = true;
				Hide(true);
			}

			m_BannerSlideAnim = null;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if(m_BannerView != null)
		{
			m_BannerView.AdLoaded -= EvAdLoaded;
			m_BannerView.AdFailedToLoad -= EvAdFailedToLoad;
			m_BannerView.Destroy();
		}

		if(m_Interstitial != null)
		{
			m_Interstitial.AdLoaded -= EvInterstitialAdLoaded;
			m_Interstitial.AdFailedToLoad -= EvInterstitialAdFailedToLoad;
			m_Interstitial.Destroy();
		}
	}

	public override bool IsInterstitialReady(string location = "")
	{
		if(m_bShowInterstitial)
		{
			return m_Interstitial.IsLoaded();
		}
		return false;
	}

	public override void RequestInterstitial(string location = "")
	{
		// Loads only when the network is reachable and no ad is already loaded.
		if(Application.internetReachability != NetworkReachability.NotReachable && m_bShowInterstitial)
		{
			if(!IsInterstitialReady())
			{
				m_Interstitial.LoadAd(m_AdRequest);
			}
		}
	}

	public override bool ShowInterstitial(string location = "")
	{
		if(m_bShowInterstitial)
		{
			if(IsInterstitialReady())
			{
				m_bInterstitialVisible = true;
				m_Interstitial.Show();
				return true;
			}
			else
			{
				RequestInterstitial(location);
			}
		}
		return false;
	}

	public override void RequestBanner(string location = "")
	{
		// A requested banner stays hidden, so EvAdLoaded keeps it hidden when it arrives.
		m_bBannerHidden = true;
		if(m_BannerView == null)
		{
			CreateBanner(location);
		}
		else
		{
			m_BannerView.LoadAd(m_AdRequest);
		}
	}

	void SetBannerOffset(float offset)
	{
		// Converts a fraction of the screen height to pixels. Example: -0.078 on a 1920 px screen
		// is about -150 px.
		m_fBannerOffset = offset * Screen.height;
		m_BannerView.SetTranslationY(m_fBannerOffset);
	}

	public override void ShowBanner(string location = "")
	{
		base.ShowBanner(location);

		// A loaded, hidden banner is shown and slides in. In every other case, including a banner
		// already showing, the view is recreated and loaded, and EvAdLoaded slides it in later.
		if(m_bBannerLoaded && m_bBannerHidden)
		{
			Hide(false);
			AnimSlideIn();
		}
		else
		{
			CreateBanner(location);
		}
		
		m_bBannerHidden = false;
	}

	public override void HideBanner(string location = "")
	{
		base.HideBanner(location);

		// Starts a slide-out unless one is already running. The native view is hidden only when
		// the slide-out ends.
		if(m_BannerView != null && m_BannerSlideAnim != TSingleton<IDAdsManager>.singleton._BannerSlideAnimOut)
		{
			m_fBannerAnimTimer = 0f;
			m_BannerSlideAnim = TSingleton<IDAdsManager>.singleton._BannerSlideAnimOut;
			UpdateBannerOffset();
		}
		
		m_bBannerHidden = true;
	}

	void Hide(bool hide)
	{
		if(hide)
		{
			m_BannerView.Hide();
		}
		else
		{
			m_BannerView.Show();
		}

		if(hide)
		{
			SetBannerOffset(-m_fBannerHeight);
		}
	}

	public override void DestroyBanner()
	{
		// Nulling the view makes the next ShowBanner build a new banner.
		if(m_BannerView != null)
		{
			m_BannerView.AdLoaded -= EvAdLoaded;
			m_BannerView.AdFailedToLoad -= EvAdFailedToLoad;
			m_BannerView.Destroy();
			m_BannerView = null;
		}

		m_bBannerLoaded = false;
		m_bBannerHidden = true;
	}

	void AnimSlideIn()
	{
		// A running slide-out gives way to the slide-in, which starts from its beginning, so the
		// banner ends shown.
		if(m_BannerSlideAnim != TSingleton<IDAdsManager>.singleton._BannerSlideAnimIn)
		{
			m_fBannerAnimTimer = 0f;
			m_BannerSlideAnim = TSingleton<IDAdsManager>.singleton._BannerSlideAnimIn;
			UpdateBannerOffset();
		}
	}

	void CreateBanner(string location)
	{
		// The old view's handlers are removed before it is destroyed, so only the new view's
		// callbacks reach this adapter.
		if(m_BannerView != null)
		{
			m_BannerView.AdLoaded -= EvAdLoaded;
			m_BannerView.AdFailedToLoad -= EvAdFailedToLoad;
			m_BannerView.Destroy();
		}

		m_BannerView = new BannerView(location, AdSize.SmartBanner, AdPosition.Top);
		m_BannerView.AdLoaded += EvAdLoaded;
		m_BannerView.AdFailedToLoad += EvAdFailedToLoad;
		m_BannerView.LoadAd(m_AdRequest);
	}

	void EvAdLoaded(object sender, System.EventArgs args)
	{
		m_bBannerLoaded = true;
		// A banner that should be visible and is still more than 1 px above its rest position
		// slides in. Hide then shows or hides the native view to match the wanted state.
		if(!m_bBannerHidden && m_fBannerOffset < -1.0f)
		{
			AnimSlideIn();
		}
		Hide(m_bBannerHidden);
	}

	void EvFailedToReceiveAd(string error)
	{
		m_bBannerLoaded = false;
	}

	void EvInterstitialReceivedAd()
	{
	}

	void EvInterstitialFailedToReceiveAd(string error)
	{
	}

	void EvInterstitialPresentingScreen()
	{
	}

	void EvInterstitialLeavingApplication()
	{
	}

	void EvInterstitialDismissingScreen()
	{
	}

	void EvAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
	}

	void EvInterstitialAdLoaded(object sender, System.EventArgs args)
	{
	}

	void EvInterstitialAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
	}
}
