/*
 * Keeps the purchased in-app flags and the star threshold for unlocking, stores them in secure
 * player prefs, and reacts to purchase and revocation notifications from IDInAppManager. Awake
 * subscribes to those notifications and loads the saved values. Start then marks the manager
 * initialized, requests product data and starts a download that may override the star threshold.
 * Successful purchases and revocations both go through SetPurchase, which updates the matching
 * flag and raises its static event. Only a successful stars pack purchase also adds stars.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Common;
using System;

/// <summary>
/// Manager obsługujący płatności.
/// </summary>
public class BillingManager : TSingleton<BillingManager>
{
    /// <summary>
    /// Takes no flag because a revocation never raises it.
    /// </summary>
    public static event System.Action EventStarsPack1Purchased;
    public static event System.Action<bool> EventRemoveAdsPurchased;
    public static event System.Action<bool> EventHangarUpgradePurchased;
    public static event System.Action<bool> EventStarsMultiplierPurchased;

    /// <summary>
    /// 500 is only a fallback: Awake replaces it with the stored value, and a downloaded config can
    /// replace that.
    /// </summary>
    static private int m_nStarsRequiredToUnlock = 500;
    static public int StarsRequiredToUnlock
    {
        get { return m_nStarsRequiredToUnlock;}
        set
        {
            // Prefs are written only when the value changes, so assigning the same value again
            // does nothing.
            if (m_nStarsRequiredToUnlock != value)
            {
                m_nStarsRequiredToUnlock = value;
                PlayerPrefsWrapper.SetIntSecure("IAP_StarsRequiredToUnlock", m_nStarsRequiredToUnlock);
            }
        }
    }
    /// <summary>
    /// Each purchase flag is stored as 1 or 0 under its own IAP_ key, with the same write-on-change
    /// setter.
    /// </summary>
    static private bool m_bIAPRemoveAds;
    static public bool IAPRemoveAds
    {
        get{ return m_bIAPRemoveAds;} 
        set
        {
            if (m_bIAPRemoveAds != value)
            {
                m_bIAPRemoveAds = value;
                PlayerPrefsWrapper.SetIntSecure("IAP_RemoveAds", value ? 1 : 0);
            }
        } 
    }

    static private bool m_bIAPHangarUpgrade;
    static public bool IAPHangarUpgrade
    {
        get { return m_bIAPHangarUpgrade; }
        set
        {
            if (m_bIAPHangarUpgrade != value)
            {
                m_bIAPHangarUpgrade = value;
                PlayerPrefsWrapper.SetIntSecure("IAP_HangarUpgrade", value ? 1 : 0);
            }
        }
    }

    static private bool m_bIAPStarsMultiplier;
    static public bool IAPStarsMultiplier
    {
        get { return m_bIAPStarsMultiplier; }
        set
        {
            if (m_bIAPStarsMultiplier != value)
            {
                m_bIAPStarsMultiplier = value;
                PlayerPrefsWrapper.SetIntSecure("IAP_StarsMultiplier", value ? 1 : 0);
            }
        }
    }

    /// <summary>
    /// Static and set in Start, so a resume event that arrives before Start requests no product
    /// data.
    /// </summary>
    static bool m_bInitialized = false;

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);

        // These handlers are removed in OnDestroy, so a destroyed manager no longer receives
        // notifications from the static events.
        IDInAppManager.EventPurchaseSuccesfull += EvPurchaseSuccesfull;
        IDInAppManager.EventPurchaseRevoked += EvPurchaseRevoked;

        // Loading sets the backing fields rather than the properties, so nothing is written back.
        // Any stored value other than 0 counts as true.
        m_bIAPRemoveAds = (PlayerPrefsWrapper.GetIntSecure("IAP_RemoveAds", 0) == 0 ? false : true);
        m_bIAPHangarUpgrade = (PlayerPrefsWrapper.GetIntSecure("IAP_HangarUpgrade", 0) == 0 ? false : true);
        m_bIAPStarsMultiplier = (PlayerPrefsWrapper.GetIntSecure("IAP_StarsMultiplier", 0) == 0 ? false : true);
        // The current value is the default, so 500 stays if nothing has been stored.
        m_nStarsRequiredToUnlock = PlayerPrefsWrapper.GetIntSecure("IAP_StarsRequiredToUnlock", m_nStarsRequiredToUnlock);
    }

        /// <summary>
    /// Called on the frame when a script is enabled just before any of the Update methods is called the first time.
    /// </summary>
    void Start()
    {
        m_bInitialized = true;
        RequestProductsData();
        StartCoroutine(DownloadConfig());
    }

    protected override void OnDestroy()
    {
        IDInAppManager.EventPurchaseSuccesfull -= EvPurchaseSuccesfull;
        IDInAppManager.EventPurchaseRevoked -= EvPurchaseRevoked;
        base.OnDestroy();
    }

    void OnApplicationPause(bool bPause)
    {
        if (!bPause && m_bInitialized)
        {
            RequestProductsData();
        }
    }

    /// <summary>
    /// Requests the products data.
    /// </summary>
    void RequestProductsData()
    {
    }

    /// <summary>
    /// Initializes this instance. Wykonuje inicjacje
    /// oraz wszelakie czynności przed pierwszym użyciem.
    /// </summary>
    public void Init()
    {
        string base64EncodedPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
        GoogleIAB.init(base64EncodedPublicKey);
    }

    /// <summary>
    /// Evs the purchase succesfull.
    /// </summary>
    private void EvPurchaseSuccesfull(string strProductId)
    {
        SetPurchase(strProductId, true);

        // Matching is by substring, and stars are granted here only, never on revocation, so each
        // success adds 5000.
        if (strProductId.Contains("stars.pack1"))
        {
            SaveGame.CurrentNumCollectedStars += 5000;

            if (EventStarsPack1Purchased != null)
                EventStarsPack1Purchased();
        }
    }

    private void EvPurchaseRevoked(string strProductId)
    {
        SetPurchase(strProductId, false);
    }

    private void SetPurchase(string strProductId, bool bValue)
    {
        // Branches are tested in order and the first match wins. An id containing both "removeads"
        // and "hangar.upgrade" changes only the ads flag. An id matching none of them changes
        // nothing.
        if (strProductId.Contains("removeads"))
        {
            IAPRemoveAds = bValue;
            // The ads manager gets the same value, so a revocation turns ads back on.
            IDAdsManager.RemoveAds(bValue);

            if (EventRemoveAdsPurchased != null)
                EventRemoveAdsPurchased(bValue);
        }
        else if (strProductId.Contains("hangar.upgrade"))
        {
            IAPHangarUpgrade = bValue;

            if (EventHangarUpgradePurchased != null)
                EventHangarUpgradePurchased(bValue);
        }
        else if (strProductId.Contains("stars.multiplier"))
        {
            IAPStarsMultiplier = bValue;

            if (EventStarsMultiplierPurchased != null)
                EventStarsMultiplierPurchased(bValue);
        }
    }

    /// <summary>
    /// Writes all four values every time, unlike the property setters.
    /// </summary>
    public static void SaveConfig()
    {
        PlayerPrefsWrapper.SetIntSecure("IAP_RemoveAds", m_bIAPRemoveAds ? 1 : 0);
        PlayerPrefsWrapper.SetIntSecure("IAP_HangarUpgrade", m_bIAPHangarUpgrade ? 1 : 0);
        PlayerPrefsWrapper.SetIntSecure("IAP_StarsMultiplier", m_bIAPStarsMultiplier ? 1 : 0);
        PlayerPrefsWrapper.SetIntSecure("IAP_StarsRequiredToUnlock", m_nStarsRequiredToUnlock);
    }

    private IEnumerator DownloadConfig()
    {
        string config_path = "http://server.example/news/iaps_sky_force.json";
        
        var www = new WWW(config_path);
        // The coroutine pauses here until the request finishes.
        yield return www;
        
        // A network error or an empty body leaves the threshold unchanged.
        if (www.error == null && !string.IsNullOrEmpty(www.text))
        {
            try
            {
                Prime31.JsonObject data = Prime31.Json.decode<Prime31.JsonObject>(www.text);
                
                if (data != null)
                {
                    string skey = "StarsRequiredToUnlockIAP";
                    
                    if (data.ContainsKey(skey))
                    {
                        var temp = 0;
                        
                        // The value is converted to a string before parsing, so both 750 and "750"
                        // set the threshold to 750. Text that is not a number is ignored. The
                        // property setter stores the new value.
                        if (int.TryParse(data[skey].ToString(), out temp))
                            StarsRequiredToUnlock = temp;
                    }
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Calls to Log are removed at compile time unless ENABLE_LOGS is defined.
    /// </summary>
    [System.Diagnostics.Conditional("ENABLE_LOGS")]
    void Log(string msg)
    {
        Debug.Log("<BillingManager>: " + msg);
    }

    /// <summary>
    /// Uses the same handlers as real notifications, so true with a stars pack id also adds 5000
    /// stars.
    /// </summary>
    public void DebugIAP(string strProductId, bool bValue)
    {
        if (bValue)
        {
            EvPurchaseSuccesfull(strProductId);
        }
        else
        {
            EvPurchaseRevoked(strProductId);
        }
    }
};
