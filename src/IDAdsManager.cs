/*
 * Manages ads per named location. Each location holds a list of adapter nodes and picks one either
 * at random, weighted by normalized priority, or from a queue sorted by priority. Awake builds the
 * locations, either from the inspector or from a config saved earlier in secure prefs. It then
 * creates adapter components and registers each location by name. Start downloads a JSON config
 * and saves it to prefs, so it only takes effect on the next launch. InitAds initializes locations
 * and subscribes to adapter events. The static entry points look up a location by name and forward
 * to instance methods. Per-location state (active adapters, last show time, display count) is
 * shared by those methods and the event handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class IDAdsManager : TSingleton<IDAdsManager>
{
	#region Class definition
	/// <summary>
	/// One adapter entry of a location. _Adapter names the provider type, _AdID is passed to it,
	/// and _Priority in [0,1] drives both the weighted draw and the queue order.
	/// </summary>
	[System.Serializable]
	public class AdsNode
	{
		public eAdsAdapterType _Adapter;
		public string _AdID;
		[Range(0.0f, 1f)]
		public float _Priority;

		/// <summary>
		/// Fraction of the location's priority sum, filled by NormalizePriorities. For example,
		/// priorities 0.2 and 0.6 give 0.25 and 0.75.
		/// </summary>
		[System.NonSerialized]
		public float _NormalizedPriority;

		private IDAdsAdapter m_Adapter;

		/// <summary>
		/// Bound in InitializeLocation to the m_AdaptersDict entry keyed by the enum name, or null
		/// when no such entry exists; every selection path skips null adapters.
		/// </summary>
		public IDAdsAdapter Adapter
		{
			get {return m_Adapter;}
			set {m_Adapter = value;}
		}

		public string GetAdID()
		{
			return _AdID;
		}
	}

	/// <summary>
	/// Configuration and runtime state of one named ad placement, shared by the request, show,
	/// availability and event-handler paths.
	/// </summary>
	[System.Serializable]
	public class AdsLocation
	{
		public string _LocationName;
		public bool _RandomAdapter = true;
		/// <summary>
		/// Filled at runtime: Awake copies _AdaptersAndroid here, and LoadLocations assigns it
		/// directly.
		/// </summary>
		[HideInInspector]
		public AdsNode[] _Adapters;

		public AdsNode[] _AdaptersIPhone;
		public AdsNode[] _AdaptersIPad;
		public AdsNode[] _AdaptersAndroid;
		public AdsNode[] _AdaptersAmazon;

		/// <summary>
		/// Minimum seconds between shows, compared against Time.realtimeSinceStartup - _AdShowTime.
		/// </summary>
		public float _RefreshTime;
		public float _FirstAdDelay;

		/// <summary>
		/// Number of upcoming real show calls to swallow; ShowAd decrements it, and request-only
		/// calls never consume it.
		/// </summary>
		public int _SkipAds;
		public bool _Banner;
		public bool _ManualInitialization;
		/// <summary>
		/// A value of 0 or less means no cap. _HoursToRestoreAds is how long after the last count
		/// change CheckForAds resets the count.
		/// </summary>
		public int _AdsLimit;
		public int _HoursToRestoreAds;

		/// <summary>
		/// Set when a banner is requested or shown, and cleared by RequestAd on refresh or by
		/// DestroyAd; while set, ShowAd(location) refuses to pick a new adapter.
		/// </summary>
		[System.NonSerialized]
		public IDAdsAdapter _ActiveBannerAdapter;
		[System.NonSerialized]
		public string _ActiveBannerAdID;

		/// <summary>
		/// Chosen by SelectAdapter or SelectAdapterFromQueue, and cleared after an interstitial
		/// finishes or fails to show.
		/// </summary>
		[System.NonSerialized]
		public IDAdsAdapter _ActiveInterstitialAdapter;
		[System.NonSerialized]
		public string _ActiveInterstitialAdID;

		/// <summary>
		/// Realtime of the last show. Setting it to now minus _RefreshTime makes the next show
		/// eligible at once.
		/// </summary>
		[System.NonSerialized]
		public float _AdShowTime;
		[System.NonSerialized]
		public bool _Initialized;

		private int m_nAdsDisplayed;
		/// <summary>
		/// Minute precision, enough for CheckForAds's minute arithmetic.
		/// </summary>
		private string m_sTimeFormat = "yyyy/MM/dd/HH/mm";

		/// <summary>
		/// The setter clamps to [0, _AdsLimit] and persists the count plus a timestamp only when
		/// the value changes. With limit 3 and count 3, ++ clamps back to 3 and nothing is written.
		/// With _AdsLimit 0 the count always stays 0.
		/// </summary>
		public int AdsDisplayed
		{
			get { return m_nAdsDisplayed; }
			set
			{
				value = Mathf.Clamp(value, 0, _AdsLimit);
				if(m_nAdsDisplayed != value)
				{
					m_nAdsDisplayed = value;
					Debug.Log("m_nAdsDisplayed: " + m_nAdsDisplayed);
					PlayerPrefsWrapper.SetIntSecure(_LocationName + "_AdsDisplayed", m_nAdsDisplayed);
					string sDateTime = DateTime.Now.ToString(m_sTimeFormat);
					PlayerPrefsWrapper.SetStringSecure(_LocationName + "_AdsDisplayTime", sDateTime);
					Debug.Log(_LocationName + "_AdsDisplayTime: " + sDateTime);
				}
			}
		}

		/// <summary>
		/// Restores the persisted count and resets it when the saved time is missing or
		/// unparseable, falls in another year, or is at least _HoursToRestoreAds hours old.
		/// </summary>
		public void CheckForAds()
		{
			m_nAdsDisplayed = PlayerPrefsWrapper.GetIntSecure(_LocationName + "_AdsDisplayed", 0);
			// Caps the restored count in case _AdsLimit was lowered since it was saved.
			m_nAdsDisplayed = Mathf.Min(m_nAdsDisplayed, _AdsLimit);
			DateTime curTime = DateTime.Now;
			string sSavedTime = PlayerPrefsWrapper.GetStringSecure(_LocationName + "_AdsDisplayTime", string.Empty);
			DateTime savedTime;
			if(DateTime.TryParseExact(sSavedTime, m_sTimeFormat, null, System.Globalization.DateTimeStyles.None, out savedTime))
			{
				// Any year change resets, so Dec 31 23:59 to Jan 1 00:01 resets regardless of
				// _HoursToRestoreAds.
				if(curTime.Year != savedTime.Year)
				{
					AdsDisplayed = 0;
				}
				else
				{
					// Both times become minutes since the start of the year. For example, saved
					// day 10 at 23:30 and now day 11 at 01:00 differ by 90 minutes, and with 1
					// restore hour 90 >= 60 resets.
					int curHours = (curTime.DayOfYear * 24) + curTime.Hour;
					curHours = (curHours * 60) + curTime.Minute;
					int savedHours = (savedTime.DayOfYear * 24)+ savedTime.Hour;
					savedHours = (savedHours * 60) + savedTime.Minute;
					int hoursDiff = curHours - savedHours;
					if(hoursDiff >= _HoursToRestoreAds * 60)
						AdsDisplayed = 0;
				}
			}
			else
			{
				// First run or a corrupt timestamp: start from zero. No write happens if the
				// loaded count was already 0.
				AdsDisplayed = 0;
			}
		}
	}

	/// <summary>
	/// Names double as string keys: they are matched against m_AdaptersDict keys and adapter
	/// AdapterName, and config adapter names must be one of them.
	/// </summary>
	public enum eAdsAdapterType
	{
		None = 0,
		iAds = 1,
		AdMob = 2,
		Chartboost = 3,
		Vungle = 4,
		Supersonic = 5,
		Flurry = 6,
		Amazon = 7,
		Offline = 100
	}
	#endregion

	#region Fields
	public string _AdsConfigURL_Android;
	public string _AdsConfigURL_Amazon;
	public string _AdsConfigURL_iPad;
	public string _AdsConfigURL_iPhone;

	public AdsLocation[] _AdsLocations = null;
	public AnimationCurve _BannerSlideAnimIn;
	public AnimationCurve _BannerSlideAnimOut;
	public float _BannerAnimTime;

	/// <summary>
	/// Reads true only when enabled and not removed. The setter can only switch ads on, only when
	/// they are not removed, and persists that; assigning false does nothing.
	/// </summary>
	public static bool AdsEnabled
	{
		get { return m_bAdsEnabled && !m_bNoAds; }
		set
		{
			if(m_bAdsEnabled == false && m_bNoAds == false && value == true)
			{
				m_bAdsEnabled = true;
				PlayerPrefsWrapper.SetIntSecure("AdsEnabled", 1);
			}
		}
	}

	/// <summary>
	/// Keyed by each component's AdapterName but looked up by eAdsAdapterType.ToString(), so the
	/// two must match.
	/// </summary>
	private Dictionary<string, IDAdsAdapter> m_AdaptersDict = new Dictionary<string, IDAdsAdapter>();	// Ads adapters
	/// <summary>
	/// Keyed by _LocationName; Awake's Add throws on duplicate names.
	/// </summary>
	private Dictionary<string, AdsLocation> m_LocationsDict = new Dictionary<string, AdsLocation>();	// Ads locations
	/// <summary>
	/// Location whose interstitial is on screen: set in ShowAd on success and consumed by
	/// EvInterstitialDidFinish.
	/// </summary>
	private AdsLocation m_CurrentInterstitialLocation = null;

	/// <summary>
	/// Saved config is loaded only when the stored "AdsVersion" equals this, and UpdateAdsProviders
	/// writes it after a complete parse.
	/// </summary>
	private int m_nAdsVersion = 3;		// Have to increment when changes in config will be incompatible to previous version

	/// <summary>
	/// Static so the static entry points can read it before checking for the singleton.
	/// </summary>
	private static bool m_bAdsEnabled = false;	// Is ads can be shown
	private static bool m_bNoAds = false;	// Is ads removed?
	private bool m_bInitialized = false;

	/// <summary>
	/// Enum names; downloaded adapters whose Name is not among them are dropped.
	/// </summary>
	private List<string> m_SupportedAdapters;	// Which ads providers supported
	#endregion

	#region MonoBehaviour implementation
	/// <summary>
	/// The order matters. Android lists are bound first, so inspector locations have _Adapters even
	/// if no saved config replaces them. Adapters exist before locations are registered.
	/// NormalizePriorities runs last because it iterates m_LocationsDict.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad(gameObject);

		m_SupportedAdapters = new List<string>(Enum.GetNames(typeof(eAdsAdapterType)));

		// Binding adapters
		for(int i=0; i<_AdsLocations.Length; ++i)
		{
			_AdsLocations[i]._Adapters = _AdsLocations[i]._AdaptersAndroid;
		}

		if(PlayerPrefsWrapper.GetIntSecure("AdsVersion", 0) == m_nAdsVersion)	// Ads config is up to date?
		{
			AdsLocation[] locations = LoadLocations();
			if(locations != null)
				_AdsLocations = locations;
		}

		// NoAds is read first so a removed-ads flag overrides the stored enabled flag.
		m_bNoAds = PlayerPrefsWrapper.GetIntSecure("NoAds", 0) == 0 ? false : true;
		m_bAdsEnabled = !m_bNoAds && PlayerPrefsWrapper.GetIntSecure("AdsEnabled", 0) != 0;

		// Each call adds a component to this object. Nodes of a type with no component here keep a
		// null Adapter.
		CreateAdapter<IDAdsAdapter_AdMob>();
		CreateAdapter<IDAdsAdapter_iAds>();
		CreateAdapter<IDAdsAdapter_Chartboost>();
		CreateAdapter<IDAdsAdapter_Vungle>();
		CreateAdapter<IDAdsAdapter_Flurry>();
		CreateAdapter<IDAdsAdapter_Offline>();

		if(_AdsLocations != null)
		{
			for(int i=0; i<_AdsLocations.Length; ++i)
			{
				m_LocationsDict.Add(_AdsLocations[i]._LocationName, _AdsLocations[i]);

				// Backdates the last show by one refresh period so the first request is eligible
				// immediately.
				_AdsLocations[i]._AdShowTime = Time.realtimeSinceStartup - _AdsLocations[i]._RefreshTime;

				// Only capped locations restore and age their persisted display counts.
				if(_AdsLocations[i]._AdsLimit > 0)
				{
					_AdsLocations[i].CheckForAds();
				}
			}
		}

		NormalizePriorities();
	}

	/// <summary>
	/// Runs once, returning true only on that first call with locations present. It initializes
	/// every non-manual location, then subscribes to adapter events, which OnDestroy removes.
	/// </summary>
	public bool InitAds()
	{
		bool bInit = false;
		if(!m_bInitialized && _AdsLocations != null)
		{
			m_bInitialized = true;
			bInit = true;

			for(int i=0; i<_AdsLocations.Length; ++i)
				if(!_AdsLocations[i]._ManualInitialization)
					InitializeLocation(_AdsLocations[i]);

			IDAdsAdapter.EventInterstitialDidFinish += EvInterstitialDidFinish;
			IDAdsAdapter.EventInterstitialDidInit += EvInterstitialDidInit;
		}
		return bInit;
	}

	/// <summary>
	/// Entry point for locations with _ManualInitialization. The call is silently ignored when ads
	/// are disabled, there is no singleton, or the name is unknown.
	/// </summary>
	public static void InitializeLocation(string sLocationName)
	{
		if(AdsEnabled && TSingleton<IDAdsManager>.singleton != null)
		{
			if(TSingleton<IDAdsManager>.singleton.m_LocationsDict.ContainsKey(sLocationName))
			{
				AdsLocation location = TSingleton<IDAdsManager>.singleton.m_LocationsDict[sLocationName];
				TSingleton<IDAdsManager>.singleton.InitializeLocation(location);
			}
			
		}
	}

	/// <summary>
	/// Initializes a location once. Non-manual, non-banner locations get an extra 30 s wait. For
	/// example, refresh 60 at t=100 gives _AdShowTime 70, so the first show is eligible at t=130.
	/// Banner or manual locations get 40 and are eligible at once.
	/// </summary>
	private void InitializeLocation(AdsLocation location)
	{
		if(location != null && !location._Initialized)
		{
			location._Initialized = true;
			float delay = Time.realtimeSinceStartup - location._RefreshTime;
			if(!location._ManualInitialization)
				delay += location._Banner ? 0 : 30;
			location._AdShowTime = delay;

			// Init adapters
			AdsNode[] adapters = location._Adapters;
			for(int j=0; j<adapters.Length; ++j)
			{
				string sAdapterType = adapters[j]._Adapter.ToString();
				IDAdsAdapter ad = null;
				if(m_AdaptersDict.ContainsKey(sAdapterType))
					ad = m_AdaptersDict[sAdapterType];
				
				// With ads removed, Init is skipped but the node still gets its adapter bound
				// below.
				if(ad != null && !m_bNoAds)
				{
					ad.Init(adapters[j].GetAdID(), location._Banner);
				}
				
				adapters[j].Adapter = ad;
			}
		}
		// Runs on every call, including repeats for an already initialized location.
		if(location._AdsLimit > 0 )
		{
			location.CheckForAds();
		}
	}

	protected override void OnDestroy()
	{
		IDAdsAdapter.EventInterstitialDidFinish -= EvInterstitialDidFinish;
		IDAdsAdapter.EventInterstitialDidInit -= EvInterstitialDidInit;
		base.OnDestroy();
	}

	/// <summary>
	/// Adds a component of type T and registers it under its AdapterName; a duplicate name throws
	/// from Dictionary.Add.
	/// </summary>
	private void CreateAdapter<T>()
	{
		string name = typeof(T).Name.Replace("IDAdsAdapter_", string.Empty);
		IDAdsAdapter adapter = (IDAdsAdapter)gameObject.AddComponent(typeof(T));
		m_AdaptersDict.Add(adapter.AdapterName, adapter);
	}

	private void Start()
	{
		StartCoroutine(UpdateAdsProviders());
	}

	/// <summary>
	/// In random mode, priorities are scaled to sum to 1. In queue mode, nodes are sorted
	/// descending so index 0 has the highest priority. Locations with a single adapter are left as
	/// they are.
	/// </summary>
	private void NormalizePriorities()
	{
		var it = m_LocationsDict.GetEnumerator();
		while(it.MoveNext())
		{
			AdsLocation location = it.Current.Value;
			if(location._Adapters.Length > 1)
			{
				if(location._RandomAdapter)
				{
					float fSumPrio = 0;
					for(int i=0; i<location._Adapters.Length; ++i)
						fSumPrio += location._Adapters[i]._Priority;
					// All-zero priorities fall back to equal weights; three adapters get 1/3 each.
					if(fSumPrio <= 0.01f)
					{
						for(int i=0; i<location._Adapters.Length; ++i)
							location._Adapters[i]._NormalizedPriority = 1f / location._Adapters.Length;
					}
					else
					{
						// For example, 0.2, 0.2 and 0.4 (sum 0.8) become 0.25, 0.25 and 0.5.
						for(int i=0; i<location._Adapters.Length; ++i)
							location._Adapters[i]._NormalizedPriority = location._Adapters[i]._Priority / fSumPrio;
					}
				}
				else
				{
					// Sort by priority, descending
					for(int i=0; i<location._Adapters.Length; ++i)
					{
						for(int j=i+1; j<location._Adapters.Length; ++j)
						{
							// Exchange sort: any later node with a higher priority is swapped
							// forward into slot i.
							if(location._Adapters[i]._Priority < location._Adapters[j]._Priority)
							{
								AdsNode swap = location._Adapters[i];
								location._Adapters[i] = location._Adapters[j];
								location._Adapters[j] = swap;
							}
						}
					}
				}
			}
		}
	}
	#endregion

	#region Requesting ad
	/// <summary>
	/// Request the ad
	/// </summary>
	/// <param name="sLocationName">Ad location</param>
	public static void RequestAd(string sLocationName, float fDelay = 0.0f)
	{
		// If a banner is active, the request either replaces it once _RefreshTime has passed
		// (destroy and clear) or is dropped. Request-only mode affects only banners and the skip
		// counter; an interstitial location is still shown through ShowAd.
		if(AdsEnabled && TSingleton<IDAdsManager>.singleton != null)
		{
			AdsLocation location = null;
			if(TSingleton<IDAdsManager>.singleton.m_LocationsDict.ContainsKey(sLocationName))
			{
				location = TSingleton<IDAdsManager>.singleton.m_LocationsDict[sLocationName];
				if(location._ActiveBannerAdapter != null)
				{
					if(Time.realtimeSinceStartup - location._AdShowTime > location._RefreshTime)
					{
						location._ActiveBannerAdapter.DestroyBanner();
						location._ActiveBannerAdapter = null;
						location._ActiveBannerAdID = string.Empty;
					}
					else
					{
						location = null;
					}
				}
			}
			if(location != null)
			{
				// Any positive delay defers through a coroutine. AdsEnabled is not checked again
				// after the wait.
				if(fDelay > float.Epsilon)
				{
					TSingleton<IDAdsManager>.singleton.DelayedRequest(location, fDelay);
				}
				else
				{
					TSingleton<IDAdsManager>.singleton.ShowAd(location, true);
				}
			}
		}
	}

	public void DelayedRequest(AdsLocation location, float fDelay)
	{
		StartCoroutine(DelayedRequestC(location, fDelay));
	}

	private IEnumerator DelayedRequestC(AdsLocation location, float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		TSingleton<IDAdsManager>.singleton.ShowAd(location, true);
	}
	#endregion

	#region Showing ad
	/// <summary>
	/// Re-shows an active banner with its stored id, or else selects and shows. With ads removed on
	/// a capped location, nothing is shown but the display is still counted, so the limit is
	/// consumed.
	/// </summary>
	public static void ShowAd(string sLocationName)
	{
		if(TSingleton<IDAdsManager>.singleton != null && TSingleton<IDAdsManager>.singleton.m_LocationsDict.ContainsKey(sLocationName))
		{
			AdsLocation location = TSingleton<IDAdsManager>.singleton.m_LocationsDict[sLocationName];
			if(AdsEnabled)
			{
				if(location._ActiveBannerAdapter)
				{
					location._ActiveBannerAdapter.ShowBanner(location._ActiveBannerAdID);
				}
				else
				{
					TSingleton<IDAdsManager>.singleton.ShowAd(location, false);
				}
			}
			else if(m_bNoAds && location._AdsLimit > 0)
			{
				++location.AdsDisplayed;
			}
		}
	}

	/// <summary>
	/// Replaces the pending skip count rather than adding to it.
	/// </summary>
	public static void SkipAds(string sLocationName, int nSkip = 1)
	{
		if(AdsEnabled && TSingleton<IDAdsManager>.singleton != null && TSingleton<IDAdsManager>.singleton.m_LocationsDict.ContainsKey(sLocationName))
		{
			AdsLocation location = TSingleton<IDAdsManager>.singleton.m_LocationsDict[sLocationName];
			location._SkipAds = nSkip;
		}
	}

	/// <summary>
	/// Banners use the first queue node or a random pick. Interstitials in queue mode use only the
	/// adapter preselected by IsAdvertAvailable, SelectAdapterFromQueue or EvInterstitialDidInit.
	/// Nothing is shown when _RefreshTime has not passed or a skip is consumed.
	/// </summary>
	private void ShowAd(AdsLocation location, bool bRequestOnly = false)
	{
		bool bInterstitialLoaded = false;
		if(location != null && location._ActiveBannerAdapter == null && location._Adapters.Length > 0)
		{
			string currentAdID = string.Empty;
			IDAdsAdapter currentAdapter = null;
			if(location._RandomAdapter)
			{
				currentAdapter = SelectAdapter(location, ref currentAdID);
			}
			else
			{
				// In queue mode a banner comes from the queue's first adapter; an interstitial only
				// from the adapter already chosen by SelectAdapterFromQueue or IsAdvertAvailable.
				currentAdapter = location._Banner ? location._Adapters[0].Adapter : location._ActiveInterstitialAdapter;
				currentAdID = location._Banner ? location._Adapters[0].GetAdID() : location._ActiveInterstitialAdID;
			}
			if(currentAdapter != null)
			{
				float dt = Time.realtimeSinceStartup - location._AdShowTime;
				bool bSkipAds = false;
				if(!bRequestOnly && location._SkipAds > 0)
				{
					bSkipAds = true;
					--location._SkipAds;
				}

				if(dt >= location._RefreshTime && !bSkipAds)
				{
					location._AdShowTime = Time.realtimeSinceStartup;
					if(location._Banner)
					{
						location._ActiveBannerAdapter = currentAdapter;
						location._ActiveBannerAdID = currentAdID;
						if(bRequestOnly)
							currentAdapter.RequestBanner(currentAdID);
						else
							currentAdapter.ShowBanner(currentAdID);
					}
					else
					{
						// The adapter's return value decides success. The count and
						// m_CurrentInterstitialLocation are updated before any finish event
						// arrives.
						bInterstitialLoaded = currentAdapter.ShowInterstitial(currentAdID);
						if(bInterstitialLoaded)
						{
							// Let's assume interstitial ad shows
							// There will be no error
							++location.AdsDisplayed;
							m_CurrentInterstitialLocation = location;
						}
						else
						{
							// Sometimes we can have situation when
							// adapter claim it's initialized, but actually
							// really NEVER initialized up to the moment
							location._AdShowTime = Time.realtimeSinceStartup - location._RefreshTime;
							location._ActiveInterstitialAdapter = null;
							location._ActiveInterstitialAdID = null;
							m_CurrentInterstitialLocation = null;
						}
					}
				}
			}
		}
		// So, interstitial ad wasn't loaded
		// no need to wait, the game can continue now
		if(!bInterstitialLoaded && EventInterstitialDidFinish != null)
		{
			EventInterstitialDidFinish();
		}
	}

	/// <summary>
	/// Picks the highest-priority node whose interstitial is ready. If none is ready, the previous
	/// selection is left unchanged.
	/// </summary>
	private void SelectAdapterFromQueue(AdsLocation location)
	{
		for(int i=0; i<location._Adapters.Length; ++i)
		{
			AdsNode adNode = location._Adapters[i];
			IDAdsAdapter ad = location._Adapters[i].Adapter;
			if(ad != null && ad.IsInterstitialReady(adNode.GetAdID()) == true)
			{
				location._ActiveInterstitialAdapter = ad;
				location._ActiveInterstitialAdID = adNode.GetAdID();
				break;
			}
		}
	}

	/// <summary>
	/// Roulette draw over _NormalizedPriority. For example, with weights 0.25 and 0.75 a draw of
	/// 0.6 passes 0.25 and stops at 1.0, choosing index 1. If rounding leaves the draw above the
	/// final sum, index 0 is kept.
	/// </summary>
	private IDAdsAdapter SelectAdapter(AdsLocation location, ref string ad_id)
	{
		// Select adapter
		int nAdapter = 0;
		if(location._Adapters.Length > 1)
		{
			float fPrio = UnityEngine.Random.Range(0.0f, 1.0f);
			float fBottomBound = 0.0f;
			for(int j=0; j<location._Adapters.Length; ++j)
			{
				fBottomBound += location._Adapters[j]._NormalizedPriority;
				if(fPrio <= fBottomBound)
				{
					nAdapter = j;
					break;
				}
			}
		}
		IDAdsAdapter ad = location._Adapters[nAdapter].Adapter;
		if(ad != null)
			ad_id = location._Adapters[nAdapter].GetAdID();
		if(!location._Banner)
		{
			// The chosen adapter is asked to load and the first ready node in array order replaces
			// it. If none is ready, the unready choice is still stored.
			if(ad != null && !ad.IsInterstitialReady(ad_id))
			{
				// It seems that adapter we've just selected is not initialized or
				// not loaded or failed to load (countryless network)
				// So, check others
				ad.RequestInterstitial(ad_id);
				for(int i=0; i<location._Adapters.Length; ++i)
				{
					if(location._Adapters[i].Adapter != null && location._Adapters[i].Adapter.IsInterstitialReady(location._Adapters[i].GetAdID()))
					{
						ad = location._Adapters[i].Adapter;
						ad_id = location._Adapters[i].GetAdID();
						break;
					}
				}
			}
			location._ActiveInterstitialAdapter = ad;
			location._ActiveInterstitialAdID = ad_id;
		}
		
		return ad;
	}

	/// <summary>
	/// Respects _AdsLimit. With ads removed, a capped location reports available while under its
	/// limit, pairing with the counting in static ShowAd.
	/// </summary>
	public static bool IsAdvertAvailable(string sLocationName)
	{
		bool bIsAvailable = false;
		if(TSingleton<IDAdsManager>.singleton && TSingleton<IDAdsManager>.singleton.m_LocationsDict.ContainsKey(sLocationName))
		{
			AdsLocation location = TSingleton<IDAdsManager>.singleton.m_LocationsDict[sLocationName];
			if(AdsEnabled)
			{
				if(location._AdsLimit <= 0 || location.AdsDisplayed < location._AdsLimit)
				{
					bIsAvailable = TSingleton<IDAdsManager>.singleton.IsAdvertAvailable(location);
				}
			}
			else if(m_bNoAds && location._AdsLimit > 0 && location.AdsDisplayed < location._AdsLimit)
			{
				bIsAvailable = true;
			}
		}
		return bIsAvailable;
	}

	/// <summary>
	/// Has a side effect: when no interstitial is selected it selects one, which queue-mode ShowAd
	/// then relies on.
	/// </summary>
	private bool IsAdvertAvailable(AdsLocation location)
	{
		bool bRes = false;
		if(location != null)
		{
			if(location._ActiveBannerAdapter)
			{
				bRes = 
					location._ActiveBannerAdapter.IsInterstitialReady(location._ActiveBannerAdID);
			}
			else
			{
				if(!location._ActiveInterstitialAdapter)
				{
					string ad = string.Empty;
					if(location._RandomAdapter)
						SelectAdapter(location, ref ad);
					else
						SelectAdapterFromQueue(location);
				}
				if(location._ActiveInterstitialAdapter)
				{
					bRes = location._ActiveInterstitialAdapter.IsInterstitialReady(location._ActiveInterstitialAdID);
				}
			}
		}
		return bRes;
	}
	#endregion
	#region BannerControl
	/// <summary>
	/// WaitForSeconds uses scaled time. The follow-up RequestAd only replaces the banner if
	/// _RefreshTime has passed; otherwise the request is dropped and the banner stays hidden.
	/// </summary>
	private IEnumerator HideAndRefreshC(string sLocationName)
	{
		HideAd(sLocationName);
		yield return new WaitForSeconds(0.5f);
		RequestAd(sLocationName);
	}

	public static void HideAndRefresh(string sLocationName)
	{
		if(AdsEnabled && TSingleton<IDAdsManager>.singleton)
		{
			TSingleton<IDAdsManager>.singleton.StartCoroutine(TSingleton<IDAdsManager>.singleton.HideAndRefreshC(sLocationName));
		}
	}

	/// <summary>
	/// Hide advert from the screen
	/// </summary>
	/// <param name="sLocationName">Ad location</param>
	public static void HideAd(string sLocationName)
	{
		if(AdsEnabled && TSingleton<IDAdsManager>.singleton && TSingleton<IDAdsManager>.singleton.m_LocationsDict.ContainsKey(sLocationName))
		{
			AdsLocation location = TSingleton<IDAdsManager>.singleton.m_LocationsDict[sLocationName];
			TSingleton<IDAdsManager>.singleton.HideAd(location);
		}
	}

	/// <summary>
	/// Destroy advert with manual initialization.
	/// </summary>
	/// <param name="sLocationName">S location name.</param>
	public static void DestroyAd(string sLocationName)
	{
		if(AdsEnabled && TSingleton<IDAdsManager>.singleton && TSingleton<IDAdsManager>.singleton.m_LocationsDict.ContainsKey(sLocationName))
		{
			AdsLocation location = TSingleton<IDAdsManager>.singleton.m_LocationsDict[sLocationName];
			TSingleton<IDAdsManager>.singleton.DestroyAd(location);
		}
	}

	/// <summary>
	/// The banner stays active, so static ShowAd re-shows it rather than selecting a new one.
	/// </summary>
	private void HideAd(AdsLocation location)
	{
		if(location != null && location._ActiveBannerAdapter != null)
		{
			location._ActiveBannerAdapter.HideBanner(string.Empty);
		}
	}

	private void DestroyAd(AdsLocation location)
	{
		if(location != null && location._ActiveBannerAdapter != null)
		{
			// Zero makes dt equal the time since startup, so a new banner is eligible once the app
			// has run _RefreshTime seconds.
			location._AdShowTime = 0f;
			location._ActiveBannerAdapter.DestroyBanner();
			location._ActiveBannerAdapter = null;
		}
	}
	#endregion

	#region Privacy
	/// <summary>
	/// Persists the flag. AdsEnabled reflects it at once without touching m_bAdsEnabled.
	/// </summary>
	public static void RemoveAds(bool bRemove)
	{
		m_bNoAds = bRemove;
		PlayerPrefsWrapper.SetIntSecure("NoAds", bRemove ? 1 : 0);
	}
	#endregion

	#region Loading config
	/// <summary>
	/// Copies one JSON value into secure prefs according to its runtime type. Ints and longs go
	/// through int.Parse, which throws if the value is outside int range. A missing or null key
	/// writes nothing, so an older saved value stays.
	/// </summary>
	private void SaveObject(JsonObject location, string sKey, string sSaveName)
	{
		object ob = null;
		if(location.ContainsKey(sKey))
			ob = location[sKey];
		if(ob != null)
		{
			if(ob.GetType() == typeof(int) || ob.GetType() == typeof(long) || ob.GetType() == typeof(int))
			{
				PlayerPrefsWrapper.SetIntSecure(sSaveName, int.Parse(ob.ToString()));
			}
			else if(ob.GetType() == typeof(string))
			{
				PlayerPrefsWrapper.SetStringSecure(sSaveName, ob.ToString());
			}
			else if(ob.GetType() == typeof(bool))
			{
				PlayerPrefsWrapper.SetIntSecure(sSaveName, bool.Parse(ob.ToString()) ? 1 : 0);
			}
			else if(ob.GetType() == typeof(float) || ob.GetType() == typeof(double))
			{
				PlayerPrefsWrapper.SetFloatSecure(sSaveName, float.Parse(ob.ToString()));
			}
		}
	}

	/// <summary>
	/// Only the Android URL is requested. Per-location keys are written as "AdsLoc{i}_…", and
	/// "AdsVersion" is written last, so a partial parse is never marked current.
	/// </summary>
	private IEnumerator UpdateAdsProviders()
	{
		string config_path = _AdsConfigURL_Android;
        WWW www =  new WWW(config_path);
        yield return www;
        if (www.error == null && !string.IsNullOrEmpty(www.text))
        {
			try
			{
				JsonObject data = (JsonObject)Json.decode(www.text);
				JsonArray locations = (JsonArray)data["Locations"];
				PlayerPrefsWrapper.SetIntSecure("AdsLocations", locations.Count);

				for(int i=0; i<locations.Count; ++i)
				{
					string loc_id = "AdsLoc" + i + "_";
					JsonObject location = Json.decode<JsonObject>(locations[i].ToString());
					SaveObject(location, "Name", loc_id + "Name");
					SaveObject(location, "RefreshTime", loc_id + "RefreshTime");
					SaveObject(location, "Banner", loc_id + "Banner");
					SaveObject(location, "ManualInit", loc_id + "ManualInit");
					SaveObject(location, "RandomAdapter", loc_id + "RandomAdapter");
					SaveObject(location, "AdsLimit", loc_id + "AdsLimit");
					SaveObject(location, "HoursToRestoreAds", loc_id + "HoursToRestoreAds");

					JsonArray adapters = (JsonArray)location["Adapters"];
					int idx = 0;
					// Unsupported adapters are skipped and idx compacts the saved slots. For
					// example, AdMob, Foo, Vungle are saved as Adapter0 = AdMob and Adapter1 =
					// Vungle, with AdaptersNum 2.
					for(int j=0; j<adapters.Count; ++j)
					{
						string node_id = loc_id + "Adapter" + idx;
						JsonObject adapter = Json.decode<JsonObject>(adapters[j].ToString());
						if(adapter.ContainsKey("Name") &&
							m_SupportedAdapters.Contains(adapter["Name"].ToString()))
						{
							SaveObject(adapter, "Name", node_id);
							SaveObject(adapter, "Id", node_id + "Id");
							SaveObject(adapter, "Prio", node_id + "Prio");
							++idx;
						}
					}
					PlayerPrefsWrapper.SetIntSecure(loc_id + "AdaptersNum", idx);
				}

				PlayerPrefsWrapper.SetIntSecure("AdsVersion", m_nAdsVersion);
			}
			catch(Exception)
			{
				// Deleting the count makes LoadLocations return null, so the inspector locations
				// are used.
				PlayerPrefsWrapper.DeleteKeySecure("AdsLocations");
			}
        }
	}

	/// <summary>
	/// Rebuilds locations from the keys UpdateAdsProviders wrote, returning null when none are
	/// saved. An empty or unknown adapter name makes Enum.Parse throw, and the catch discards the
	/// whole saved config. Missing values default to 0 or false, so a location without
	/// RandomAdapter loads in queue mode.
	/// </summary>
	private AdsLocation[] LoadLocations()
	{
		AdsLocation[] locs = null;
		int nLocations = PlayerPrefsWrapper.GetIntSecure("AdsLocations", 0);
		try
		{
			if(nLocations > 0)
			{
				locs = new AdsLocation[nLocations];
				for(int i=0; i<nLocations; ++i)
				{
					AdsLocation loc = new AdsLocation();
					string sPath = "AdsLoc" + i + "_";
					loc._LocationName = PlayerPrefsWrapper.GetStringSecure(sPath + "Name", string.Empty);

					int nAdaptersNum = PlayerPrefsWrapper.GetIntSecure(sPath + "AdaptersNum", 0);
					List<AdsNode> adapters = new List<AdsNode>();
					for(int j=0; j<nAdaptersNum; ++j)
					{
						string node_path = sPath + "Adapter" + j;
						eAdsAdapterType adapter = (eAdsAdapterType)System.Enum.Parse(typeof(eAdsAdapterType), 
							PlayerPrefsWrapper.GetStringSecure(node_path, string.Empty));
						string ad_id = PlayerPrefsWrapper.GetStringSecure(node_path + "Id", string.Empty);
						bool bValid = true;
						if(bValid)
						{
							AdsNode node = new AdsNode();
							node._Priority = PlayerPrefsWrapper.GetFloatSecure(node_path + "Prio", 0f);
							node._Adapter = adapter;
							node._AdID = ad_id;
							adapters.Add(node);
						}
					}
					loc._Adapters = adapters.ToArray();

					loc._RefreshTime = PlayerPrefsWrapper.GetFloatSecure(sPath + "RefreshTime", 0);
					loc._Banner = PlayerPrefsWrapper.GetIntSecure(sPath + "Banner", 0) == 0 ? false : true;
					loc._ManualInitialization = PlayerPrefsWrapper.GetIntSecure(sPath + "ManualInit", 0) == 0 ? false : true;
					loc._RandomAdapter = PlayerPrefsWrapper.GetIntSecure(sPath + "RandomAdapter", 0) == 0 ? false : true;

					loc._AdsLimit = PlayerPrefsWrapper.GetIntSecure(sPath + "AdsLimit", 0);
					loc._HoursToRestoreAds = PlayerPrefsWrapper.GetIntSecure(sPath + "HoursToRestoreAds", 0);

					locs[i] = loc;
				}
			}
		}
		catch(Exception)
		{
			locs = null;
			PlayerPrefsWrapper.DeleteKeySecure("AdsLocations");
		}
		return locs;
	}

	/// <summary>
	/// Try-get helpers: each returns false, with the out value at 0, 0f, empty or false, when the
	/// key is missing or its text does not parse.
	/// </summary>
	private bool JsonGetInt(JsonObject ob, string sKey, out int nValue)
	{
		bool bHas = false;
		nValue = 0;
		if(ob.ContainsKey(sKey))
		{
			if(int.TryParse(ob[sKey].ToString(), out nValue))
				bHas = true;
		}
		return bHas;
	}

	private bool JsonGetFloat(JsonObject ob, string sKey, out float fValue)
	{
		bool bHas = false;
		fValue = 0f;
		if(ob.ContainsKey(sKey))
		{
			if(float.TryParse(ob[sKey].ToString(), out fValue))
				bHas = true;
		}
		return bHas;
	}

	private bool JsonGetString(JsonObject ob, string sKey, out string sValue)
	{
		bool bHas = false;
		sValue = string.Empty;
		if(ob.ContainsKey(sKey))
		{
			sValue = ob[sKey].ToString();
			bHas = true;
		}
		return bHas;
	}

	private bool JsonGetBool(JsonObject ob, string sKey, out bool bValue)
	{
		bool bHas = false;
		bValue = false;
		if(ob.ContainsKey(sKey))
		{
			if(bool.TryParse(ob[sKey].ToString(), out bValue))
				bHas = true;
		}
		return bHas;
	}
	#endregion

	#region Events
	/// <summary>
	/// Handler for the adapter's own finish event, re-raised as this class's static
	/// EventInterstitialDidFinish. It restarts the refresh timer from now, clears the selection,
	/// and asks the finishing adapter to load again with the old id.
	/// </summary>
	private void EvInterstitialDidFinish(IDAdsAdapter adapter)
	{
		if(EventInterstitialDidFinish != null)
			EventInterstitialDidFinish();
		
		if(m_CurrentInterstitialLocation != null)
		{
			string adLocation = m_CurrentInterstitialLocation._ActiveInterstitialAdID;
			m_CurrentInterstitialLocation._AdShowTime = Time.realtimeSinceStartup;
			m_CurrentInterstitialLocation._ActiveInterstitialAdapter = null;
			m_CurrentInterstitialLocation._ActiveInterstitialAdID = null;
			adapter.RequestInterstitial(adLocation);
			m_CurrentInterstitialLocation = null;
		}
	}

	/// <summary>
	/// When an adapter reports initialization, reselects the queue for every queue-mode location
	/// that lists that adapter type, so ShowAd has a ready adapter.
	/// </summary>
	private void EvInterstitialDidInit(IDAdsAdapter coAdapter)
	{
		for(int i=0; i<_AdsLocations.Length; ++i)
		{
			AdsLocation location = _AdsLocations[i];
			if(!location._RandomAdapter)
			{
				bool bFound = false;
				for(int j=0; j<location._Adapters.Length; ++j)
				{
					if(coAdapter.AdapterName == location._Adapters[j]._Adapter.ToString())
					{
						bFound = true;
						break;
					}
				}
				if(bFound)
				{
					SelectAdapterFromQueue(location);
				}
			}
		}
	}

	/// <summary>
	/// Reset displayed ads counters, optionally disabling ads for the session
	/// </summary>
	public void Reset(bool bDeactivate = false)
	{
		if(_AdsLocations != null)
		{
			for(int i=0; i<_AdsLocations.Length; ++i)
			{
				_AdsLocations[i].AdsDisplayed = 0;
			}
		}
		if(bDeactivate)
			m_bAdsEnabled = false;
	}
	#endregion

	#region Other utils
	/// <summary>
	/// Calls are removed at compile time unless ENABLE_LOGS is defined.
	/// </summary>
	[System.Diagnostics.Conditional("ENABLE_LOGS")]
	private static void Log(string log)
	{
		Debug.Log("AdsManager: " + log);
	}

	public static bool _IsTablet = false;

	/// <summary>
	/// Raised when an interstitial finishes, and also whenever a show call ends without starting
	/// one.
	/// </summary>
	public static event System.Action EventInterstitialDidFinish;

	#endregion
}
