/*
 * Replaces the base class's immediate login with the Prime31 Android Facebook plugin. Login
 * subscribes handlers to the plugin's session, reauthorization and failure events and starts a
 * login with read permissions. Each handler removes itself when it runs, so one Login call gives
 * one outcome. A session-opened event waits for an access token and then requests player and
 * friend data through the base class. Leaderboard scores and score reports go through
 * IDLeaderboards, and IsLoggedIn follows the plugin session, since this class never sets the base
 * login flag.
 */
using System.Collections.Generic;
using Prime31;
using UnityEngine;

/// <summary>
/// Provides easy-to-use mechanisms for logging into Facebook and using the Facebook SDK.
/// </summary>
public class IDFacebookWrapperAndroid : IDFacebookWrapper
{
    protected override void Awake()
    {
        base.Awake();

        // Only the instance registered as the singleton starts the plugin, so duplicate wrappers
        // do not initialise it again.
        if (this == TSingleton<IDFacebookWrapper>.singleton)
        {
            FacebookAndroid.init(true);
        }
    }

    protected override void OnDestroy()
    {
        if (this == TSingleton<IDFacebookWrapper>.singleton)
        {
            // Unsubscribes here because the handlers stay attached if a login never finishes.
            FacebookManager.sessionOpenedEvent -= LoginSuccess;
            FacebookManager.reauthorizationSucceededEvent -= ReauthSuccess;
            FacebookManager.loginFailedEvent -= LoginFailed;
            FacebookManager.reauthorizationFailedEvent -= ReauthFailed;
        }
        base.OnDestroy();
    }

    private void Start()
    {
        // Resumes a session the plugin already holds, without going through Login.
        if (IsLoggedIn && CheckPermissions())
        {
            GetPlayerData();
        }
    }

    /// <summary>
    /// Logs out of facebook and clears the logged in session
    /// </summary>
    public override void Logout()
    {
        // Only ends the plugin session; IsLoggedIn reads that session, so it returns false
        // afterwards.
        FacebookAndroid.logout();
    }

    /// <summary>
    /// Reauthorizes the facebook session with read permissions.
    /// </summary>
    public void PreLoginSuccess()
    {
        string[] readPermissions = new string[] { "public_profile", "user_about_me", "user_friends" };
        // Its outcome reaches ReauthSuccess or ReauthFailed only while a Login call has those
        // handlers subscribed.
        FacebookAndroid.reauthorizeWithReadPermissions(readPermissions);
    }

    public override void Login()
    {
        // Each handler is removed before it is added, so calling Login repeatedly never subscribes
        // it twice.
        FacebookManager.sessionOpenedEvent -= LoginSuccess;
        FacebookManager.sessionOpenedEvent += LoginSuccess;
        FacebookManager.reauthorizationSucceededEvent -= ReauthSuccess;
        FacebookManager.reauthorizationSucceededEvent += ReauthSuccess;
        FacebookManager.reauthorizationFailedEvent -= ReauthFailed;
        FacebookManager.reauthorizationFailedEvent += ReauthFailed;
        FacebookManager.loginFailedEvent -= LoginFailed;
        FacebookManager.loginFailedEvent += LoginFailed;

        // Clears the best score kept from an earlier session before the new login starts.
        m_nBestScore = -1;
        string[] readPermissions = new string[] { "public_profile", "user_about_me", "user_friends" };
        FacebookAndroid.loginWithReadPermissions(readPermissions);
    }

    public override bool CheckPermissions(bool requestIfNeeded = true)
    {
        // Ignores requestIfNeeded; permissions are treated as granted whenever the plugin session
        // is valid.
        if (!IsLoggedIn)
        {
            return false;
        }

        return true;
    }

    protected override void LoginSuccess()
    {
        // Stops listening for session openings, so a later opening is handled only after Login
        // subscribes again.
        FacebookManager.sessionOpenedEvent -= LoginSuccess;
        StartCoroutine(RetrievePlayerData());
    }

    private System.Collections.IEnumerator RetrievePlayerData()
    {
        string token = FacebookAndroid.getAccessToken();

        // Checks again every frame, with no time limit, until the plugin reports a token.
        while (string.IsNullOrEmpty(token))
        {
            yield return null;
            token = FacebookAndroid.getAccessToken();
        }

        if (CheckPermissions())
        {
            GetPlayerData();
        }
    }

    protected override void LoginFailed(P31Error error)
    {
        // Both failure handlers unsubscribe only themselves; the other handlers stay attached
        // until they fire, Login runs again or the object is destroyed.
        FacebookManager.loginFailedEvent -= LoginFailed;
        FireEventLoginFailed(error.message);
    }

    protected override void ReauthFailed(P31Error error)
    {
        FacebookManager.reauthorizationFailedEvent -= ReauthFailed;
        FireEventLoginFailed("ReauthFailed -> " + error.message);
    }

    protected override void ReauthSuccess()
    {
        FacebookManager.reauthorizationSucceededEvent -= ReauthSuccess;
        if (CheckPermissions())
        {
            GetPlayerData();
        }
    }

    public override bool HasToken
    {
        get
        {
            return !string.IsNullOrEmpty(FacebookAndroid.getAccessToken());
        }
    }

    public override void RetrieveAppFriends(string strLeaderboardID)
    {
        if (IsLoggedIn)
        {
            // The ids come from the friends map, which includes the player after OnGetPlayerData,
            // so the player's own score is requested as well.
            string[] vFriendsIds = new string[m_vFriends.Count];
            int i = 0;
            Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator itr = m_vFriends.GetEnumerator();
            while (itr.MoveNext())
            {
                vFriendsIds[i] = itr.Current.Value._Id;
                ++i;
            }
            if (vFriendsIds.Length > 0)
            {
                // The ids go as a JSON array, and the result comes back through
                // EvRetrieveFBScoresCompleted to the success or failure event.
                IDLeaderboards.getScore(strLeaderboardID, Json.encode(vFriendsIds), EvRetrieveFBScoresCompleted);
            }
            else
            {
                EvRetrieveFBScoresFailed("Num Friends = 0");
            }
        }
    }

    public override void ReportScore(int nScore, string strLeaderboardID)
    {
        if (!IsLoggedIn)
        {
            return;
        }

        if (!CheckPermissions())
        {
            return;
        }

        if (nScore > BestScore)
        {
            m_nBestScore = nScore;
        }

        // Reports under the player's Facebook id; completion or failure reaches the base events
        // through EvReportScoreCompleted.
        IDLeaderboards.reportScore(nScore, strLeaderboardID, m_Player._Id, EvReportScoreCompleted);
    }
}
