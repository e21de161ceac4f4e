/*
 * Wraps Facebook login, player and friend data, score reporting, leaderboard scores and avatar
 * images behind a singleton that reports each outcome through static events. Login fills a shared
 * friends map keyed by player id, and that map also holds the local player. Leaderboard results,
 * avatar downloads and player lookups all read or update entries in this map. In this base class,
 * Login completes at once, taking the player from the device name and the friends from a file, and
 * ReportScore reports completion without a network call; the Android subclass overrides these to
 * use the plugin. Avatars are cached in memory by id and on disk as one JPEG per id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Prime31;
using UnityEngine;

public class IDFacebookWrapper : TSingleton<IDFacebookWrapper>
{
    protected const string FB_APP_ID = "YOUR_FB_APP_ID";
    public const string ICON_URL = "http://www.studio.example/fbicon.png";
    /// <summary>
    /// When true, a successful friends fetch runs RetrieveAppFriends once for the leaderboard id
    /// stored below, then clears both fields.
    /// </summary>
    protected bool m_bDownloadAppFriendsAfterLogInSuccess;
    /// <summary>
    /// Set while a getMe request is outstanding, so repeated GetPlayerData calls start only one
    /// request; OnGetPlayerData clears it whatever the outcome.
    /// </summary>
    protected bool m_bRetrievingPlayerScore;
    private string m_strAvatarsPath;

    /// <summary>
    /// The local player; OnGetPlayerData also copies it into the friends map under its own id.
    /// </summary>
    protected IDGameCenterWrapper.GCFriend m_Player = new IDGameCenterWrapper.GCFriend();
    /// <summary>
    /// Friends keyed by id, with the local player included; leaderboard scores and downloaded
    /// avatars are written into these entries.
    /// </summary>
    protected Dictionary<string, IDGameCenterWrapper.GCFriend> m_vFriends = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
    protected string m_strDownloadAppFriendsAfterLogInSuccessLeaderboard = string.Empty;
    /// <summary>
    /// In-memory avatar cache by player id, filled by DownloadAvatar and read by LoadAvatar(string,
    /// string) to skip a second download.
    /// </summary>
    protected Dictionary<string, Texture2D> m_vPlayersAvatars = new Dictionary<string, Texture2D>();
    public int _FacebookLogInBonus = 200;
    /// <summary>
    /// Starts at -1 so that the first reported score, even 0, is stored as the best.
    /// </summary>
    protected int m_nBestScore = -1;

    public static event Action<string> EventRetrievePlayersDataFailed;
    public static event Action<Dictionary<string, IDGameCenterWrapper.GCFriend>> EventRetrievePlayersDataSuccess;
    public static event Action<string, Texture2D> EventAvatarLoaded;
    public static event Action<Dictionary<string, IDGameCenterWrapper.GCFriend>> EventLeaderboardLoadedSuccess;
    public static event Action<string> EventLeaderboardLoadedFailed;
    public static event Action EventReportScoreCompleted;
    public static event Action<string> EventReportScoreFailed;
    public static event Action EventLoginSuccess;
    public static event Action<string> EventLogInFailed;
    public static event Action EventLoggedForTheFirstTime;

    /// <summary>
    /// Uses the same secure pref key as FireEventLoginSuccess, so setting this to true beforehand
    /// stops the first-login bonus from being granted.
    /// </summary>
    public static bool HasLoggedToFB
    {
        get { return PlayerPrefsWrapper.GetIntSecure("LoggedToFb", 0) > 0; }
        set { PlayerPrefsWrapper.SetIntSecure("LoggedToFb", value ? 1 : 0); }
    }

    /// <summary>
    /// Static, so the flag outlives the instance and is shared by every wrapper subclass.
    /// </summary>
    private static bool m_bLoggedIn = false;

    public int BestScore
    {
        get { return m_nBestScore; }
    }

    public string PlayerID
    {
        get { return m_Player != null ? m_Player._Id : string.Empty; }
    }

    public string PlayerName
    {
        get { return m_Player != null ? m_Player._Alias : string.Empty; }
    }

    public Texture2D PlayerFbAvatar
    {
        get { return m_Player != null ? m_Player._Avatar : null; }
    }

    public IDGameCenterWrapper.GCFriend LocalPlayer
    {
        get { return m_Player; }
    }

    public static bool IsLoggedIn
    {
        // The base class's own login counts, and so does the Android plugin session, which the
        // Android subclass logs in to.
        get { return m_bLoggedIn || FacebookAndroid.isSessionValid(); }
    }

    public int NumFriends
    {
        get { return m_vFriends.Count; }
    }

    /// <summary>
    /// Copies only the dictionary; the GCFriend objects stay shared with the wrapper, so edits to
    /// an entry show up in the wrapper's map too.
    /// </summary>
    public Dictionary<string, IDGameCenterWrapper.GCFriend> GetFriends()
    {
        return new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vFriends);
    }

    protected override void Awake()
    {
        base.Awake();

        // One file per player id is written here by DownloadAvatar and read back when a download
        // fails.
        m_strAvatarsPath = Application.persistentDataPath + "/Avatars";

        try
        {
            if (!Directory.Exists(m_strAvatarsPath))
            {
                Directory.CreateDirectory(m_strAvatarsPath);
            }
        }
        catch (Exception e)
        {
            // A failure here only logs; later avatar writes then throw and are caught inside
            // DownloadAvatar.
            Debug.LogWarning("Nie udalo sie utworzyc katalogu " + m_strAvatarsPath + "\n" + e.Message);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Base login with no network: it replaces the friends map with the file contents, builds the
    /// player from the device name and fires success.
    /// </summary>
    protected virtual void LoginSuccess()
    {
        m_bLoggedIn = true;
        // The map is rebuilt from scratch, so friends loaded earlier, along with their scores and
        // avatars, are dropped.
        m_vFriends = new Dictionary<string, IDGameCenterWrapper.GCFriend>(LoadUsersFromFile("FacebookLeaderboard.txt"));
        m_Player._Id = "FB_ID_" + SystemInfo.deviceName;
        m_Player._Alias = SystemInfo.deviceName;
        // The avatar URL follows the same id-based pattern used for every friend, so
        // DownloadAvatar can fetch it like any other.
        m_Player._AvatarPath = "http://graph.facebook.com/" + m_Player._Id + "/picture?width=128&height=128";
        FireEventLoginSuccess();
    }

    protected virtual void LoginFailed(P31Error error)
    {
    }

    protected virtual void ReauthSuccess()
    {
        Debug.Log(" *** Facebook >> ReauthSuccess ***  permissionIsValid: ");
        // Player data is fetched again only when permissions still hold after reauthorization.
        if (CheckPermissions(false))
        {
            GetPlayerData();
        }
    }

    protected virtual void ReauthFailed(P31Error error)
    {
        Debug.Log(" *** Facebook >> ReauthFailed ***  permissionIsValid: ");
        FireEventLoginFailed("ReauthFailed");
    }

    /// <summary>
    /// The first-login handling runs before EventLoginSuccess, so listeners for the first-login
    /// event see the bonus before the success listeners run.
    /// </summary>
    protected void FireEventLoginSuccess()
    {
        if (PlayerPrefsWrapper.GetIntSecure("LoggedToFb", 0) == 0)
        {
            EvLoggedToFbForTheFirstTime();
        }

        if (EventLoginSuccess != null)
        {
            EventLoginSuccess();
        }
    }

    protected void FireEventLoginFailed(string strError)
    {
        if (EventLogInFailed != null)
        {
            EventLogInFailed(strError);
        }
    }

    protected void EvLogInFailed(P31Error error)
    {
        FireEventLoginFailed(error.message);
    }

    public virtual void Login()
    {
        //disable user login
        LoginSuccess();
    }

    public virtual void Logout()
    {
        // Clears only the static flag; IsLoggedIn still returns true while the Android plugin
        // session is valid.
        m_bLoggedIn = false;
    }

    public virtual bool CheckPermissions(bool requestIfNeeded = true)
    {
        return true;
    }

    public virtual void ReportScore(int nScore, string strLeaderboardID)
    {
        if (!IsLoggedIn)
        {
            return;
        }

        if (!CheckPermissions())
        {
            return;
        }

        // Keeps the maximum: with a best of 150, reporting 120 leaves 150 and reporting 200 sets
        // 200. The score is reported either way.
        if (nScore > BestScore)
        {
            m_nBestScore = nScore;
        }
        EvReportScoreCompleted(true, "Editor");
    }

    protected void EvReportScoreCompleted(bool bResult, string strData)
    {
        if (bResult)
        {
            if (EventReportScoreCompleted != null)
            {
                EventReportScoreCompleted();
            }
        }
        else
        {
            if (EventReportScoreFailed != null)
            {
                EventReportScoreFailed("Facebook >> EventReportScoreFailed");
            }
        }
    }

    public virtual void GetPlayerData()
    {
        if (!m_bRetrievingPlayerScore)
        {
            m_bRetrievingPlayerScore = true;
            // getMe answers through OnGetPlayerData, which chains into getFriends and then
            // OnGetPlayerFriends.
            Facebook.instance.getMe(OnGetPlayerData);
        }
    }

    protected void OnGetPlayerData(string error, FacebookMeResult result)
    {
        if (string.IsNullOrEmpty(error))
        {
            if (result != null)
            {
                m_Player._Id = result.id;
                m_Player._Alias = result.name;
                m_Player._AvatarPath = "http://graph.facebook.com/" + m_Player._Id + "/picture?width=128&height=128";

                // The player goes into the friends map, so leaderboard requests and avatar
                // downloads cover the player too.
                if (!m_vFriends.ContainsKey(m_Player._Id))
                {
                    m_vFriends.Add(m_Player._Id, new IDGameCenterWrapper.GCFriend(m_Player));
                }
                else
                {
                    // An existing entry is refreshed in place through Init, so references already
                    // handed out stay valid.
                    m_vFriends[m_Player._Id].Init(m_Player);
                }

                Facebook.instance.getFriends(OnGetPlayerFriends);
            }
            else
            {
                FireEventLoginFailed("OnGetPlayerData -> Failed -> Empty Data");
            }
        }
        else
        {
            FireEventLoginFailed("OnGetPlayerData -> Failed -> " + error);
        }

        // Reached on every path, so a failed request does not block the next GetPlayerData call.
        m_bRetrievingPlayerScore = false;
    }

    protected void OnGetPlayerFriends(string error, FacebookFriendsResult result)
    {
        if (string.IsNullOrEmpty(error))
        {
            // Only read when no error was given; each friend is added once per id, and a repeat
            // only updates the name and avatar URL.
            List<FacebookFriend> vFriends = result.data;
            if (vFriends != null)
            {
                for (int i = 0; i < vFriends.Count; i++)
                {
                    if (!m_vFriends.ContainsKey(vFriends[i].id))
                    {
                        IDGameCenterWrapper.GCFriend cNewFriend = new IDGameCenterWrapper.GCFriend();
                        cNewFriend._Id = vFriends[i].id;
                        cNewFriend._Alias = vFriends[i].name;
                        cNewFriend._AvatarPath = "http://graph.facebook.com/" + cNewFriend._Id + "/picture?width=128&height=128";
                        m_vFriends.Add(cNewFriend._Id, cNewFriend);
                    }
                    else
                    {
                        m_vFriends[vFriends[i].id]._Alias = vFriends[i].name;
                        m_vFriends[vFriends[i].id]._AvatarPath = "http://graph.facebook.com/" + vFriends[i].id + "/picture?width=128&height=128";
                    }
                }
            }
        }

        // Success depends on the map, not on this request. On the path from OnGetPlayerData the
        // player is already in the map, so the count is at least one even when the friends request
        // returned an error.
        if (m_vFriends.Count > 0)
        {
            FireEventLoginSuccess();

            if (m_bDownloadAppFriendsAfterLogInSuccess)
            {
                // Runs after the success event, so listeners are told about the login before the
                // leaderboard request starts.
                RetrieveAppFriends(m_strDownloadAppFriendsAfterLogInSuccessLeaderboard);

                m_bDownloadAppFriendsAfterLogInSuccess = false;
                m_strDownloadAppFriendsAfterLogInSuccessLeaderboard = string.Empty;
            }
        }
        else
        {
            FireEventLoginFailed("OnGetPlayerFriends -> Failed");
        }
    }

    public virtual void RetrieveAppFriends(string strLeaderboardID)
    {
        //disable user login
        if (IsLoggedIn)
        {
            if (EventLeaderboardLoadedSuccess != null)
            {
                EventLeaderboardLoadedSuccess(new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vFriends));
            }
        }
    }

    /// <summary>
    /// The string holds JSON on success and an error text otherwise, and goes to the matching
    /// handler.
    /// </summary>
    protected void EvRetrieveFBScoresCompleted(bool bSuccess, string jSon)
    {
        if (bSuccess)
        {
            EvRetrieveFBScoreSuccess(jSon);
        }
        else
        {
            EvRetrieveFBScoresFailed(jSon);
        }
    }

    protected void EvRetrieveFBScoreSuccess(string jSon)
    {
        JsonArray l_vJson = null;

        try
        {
            // Expects a JSON array of objects with "id" and "val". If decoding fails, neither the
            // success nor the failed event fires.
            l_vJson = (JsonArray)Json.decode(jSon);
        }
        catch (Exception e)
        {
            l_vJson = null;
            Debug.LogError("DialogTurnamentFriendsToBeat -> EvRetrieveTournamentScoreSuccess -> jsonDecode -> Failed " + e.Message);
        }

        if (l_vJson == null)
        {
            return;
        }

        Dictionary<string, IDGameCenterWrapper.GCFriend> vUpdatedScorePlayers = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

        foreach (object obj in (List<object>)l_vJson)
        {
            JsonObject l_jsonObject = null;

            try
            {
                // Each element is turned back into text and decoded again as an object.
                l_jsonObject = (JsonObject)Json.decode(obj.ToString());
            }
            catch (Exception e)
            {
                l_jsonObject = null;
                Debug.LogError("DialogTurnamentFriendsToBeat -> EvRetrieveTournamentScoreSuccess -> jsonDecode -> Failed " + e.Message);
            }

            if (l_jsonObject != null)
            {
                string strPlayerId = l_jsonObject["id"].ToString();
                int nScore;

                bool bIDNonEmpty = !string.IsNullOrEmpty(strPlayerId);
                bool bParseCorrect = int.TryParse(l_jsonObject["val"].ToString(), out nScore);

                // Entries are applied only for known friends with an integer val. For example,
                // {"id":"7","val":"300"} sets friend 7's value to 300, while "val":"3.5" or an
                // unknown id is skipped.
                if (bIDNonEmpty && bParseCorrect && m_vFriends.ContainsKey(strPlayerId))
                {
                    m_vFriends[strPlayerId]._Value = nScore;
                    vUpdatedScorePlayers.Add(strPlayerId, m_vFriends[strPlayerId]);
                }
            }
        }

        if (EventLeaderboardLoadedSuccess != null)
        {
            // Fires even when no entry matched, with an empty map.
            EventLeaderboardLoadedSuccess(vUpdatedScorePlayers);
        }
    }

    protected void EvRetrieveFBScoresFailed(string strError)
    {
        if (EventLeaderboardLoadedFailed != null)
        {
            EventLeaderboardLoadedFailed("EvRetrieveFBScoresFailed");
        }
    }

    /// <summary>
    /// Precache specified avatar texture.
    /// </summary>
    public void Precache(IDGameCenterWrapper.GCFriend cFbFriend)
    {
        // Unlike LoadAvatar(string, string), this overload and the next skip the in-memory cache
        // check and always start a download.
        StartCoroutine(DownloadAvatar(cFbFriend._Id, cFbFriend._AvatarPath));
    }

    /// <summary>
    /// Precache specified avatar texture.
    /// </summary>
    public void LoadAvatar(IDGameCenterWrapper.GCFriend cFbFriend)
    {
        StartCoroutine(DownloadAvatar(cFbFriend._Id, cFbFriend._AvatarPath));
    }

    /// <summary>
    /// Precache specified avatar textures.
    /// </summary>
    public void LoadAvatar(IDGameCenterWrapper.GCFriend[] cFbFriends)
    {
        for (int i = 0; i < cFbFriends.Length; i++)
        {
            // Each friend goes through the cache-checking overload, so cached avatars are reported
            // at once through EventAvatarLoaded.
            LoadAvatar(cFbFriends[i]._Id, cFbFriends[i]._AvatarPath);
        }
    }

    /// <summary>
    /// Precache specified avatar texture.
    /// </summary>
    public void LoadAvatar(string strPlayerID, string strAvatarPath)
    {
        // Missing id or URL ends the call without any event.
        if (string.IsNullOrEmpty(strAvatarPath) || string.IsNullOrEmpty(strPlayerID))
        {
            return;
        }

        if (!m_vPlayersAvatars.ContainsKey(strPlayerID))
        {
            StartCoroutine(DownloadAvatar(strPlayerID, strAvatarPath));
        }
        else
        {
            FireEventLoadUserAvatarSuccess(strPlayerID, m_vPlayersAvatars[strPlayerID]);
        }
    }

    public Texture2D LoadUserAvatar(string strImagePath)
    {
        Texture2D avatar = null;

        // Returns null for an empty path, a missing file or a read or decode exception.
        if (!string.IsNullOrEmpty(strImagePath) && File.Exists(strImagePath))
        {
            try
            {
                byte[] data = File.ReadAllBytes(strImagePath);
                if (data != null)
                {
                    avatar = new Texture2D(128, 128, TextureFormat.ARGB32, false);
                    // LoadImage replaces the 128x128 size with the size of the decoded image, so
                    // the width check below sees the real image width.
                    avatar.LoadImage(data);
                }

                //128x128 -> 64x64 przy lowRes, 128x128 392dpi, 152x152 512dpi + , zwykla pusta ikona ma 50x50
                if (avatar != null && avatar.width < 64)
                {
                    // Images narrower than 64 pixels are destroyed and null is returned, so
                    // callers treat them like a missing file.
                    Destroy(avatar);
                    avatar = null;
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Nie udalo sie zaladowac zdjecie gracza " + strImagePath + "\n" + e.Message);
                return null;
            }
        }

        return avatar;
    }

    /// <summary>
    /// Downloads the avatar.
    /// </summary>
    /// <returns>The user avatar coroutine.</returns>
    /// <param name="strPlayerID">Avatar identifier.</param>
    /// <param name="strAvatarPath">Avatar URL.</param>
    protected System.Collections.IEnumerator DownloadAvatar(string strPlayerID, string strAvatarPath)
    {
        WWW www = new WWW(strAvatarPath);
        yield return www;

        // Polls for at most 4 seconds of frame time before giving up on the request.
        float elapsedTime = 0.0f;
        Texture2D tex = null;

        while (!www.isDone)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= 4.0f)
                break;
            yield return null;
        }

        // Only players in the friends map get an avatar; downloads for unknown ids neither fire an
        // event nor use the disk cache. Each read of www.texture makes a new texture, so it is read
        // once, for a known id.
        if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(strPlayerID) && m_vFriends.ContainsKey(strPlayerID) && (tex = www.texture))
        {
            m_vFriends[strPlayerID]._Avatar = tex;
            // Saved as <id>.jpg in the avatars folder, the same name the fallback branch below
            // reads.
            string strImagePath = m_strAvatarsPath + "/" + strPlayerID + ".jpg";
            try
            {
                m_vFriends[strPlayerID]._AvartarStoragePath = strImagePath;
                File.WriteAllBytes(strImagePath, www.bytes);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Nie udalo sie zapisac zdjecie gracza " + strImagePath + "\n" + e.Message);
            }
        }
        else if (!string.IsNullOrEmpty(strPlayerID) && m_vFriends.ContainsKey(strPlayerID))
        {
            // On a failed download a known friend falls back to the copy saved on disk. This path
            // fills only the cache map and not the friend's _Avatar field.
            tex = LoadUserAvatar(m_strAvatarsPath + "/" + strPlayerID + ".jpg");
        }
        // The texture and the saved bytes no longer need the download.
        www.Dispose();

        if (tex != null)
        {
            // A new texture replaces any cached one for this id; the older texture is not
            // destroyed.
            if (!m_vPlayersAvatars.ContainsKey(strPlayerID))
            {
                m_vPlayersAvatars.Add(strPlayerID, tex);
            }
            else
            {
                m_vPlayersAvatars[strPlayerID] = tex;
            }

            FireEventLoadUserAvatarSuccess(strPlayerID, tex);
        }
    }

    private void FireEventLoadUserAvatarSuccess(string strPlayerID, Texture2D avatarTexture)
    {
        if (EventAvatarLoaded != null)
        {
            EventAvatarLoaded(strPlayerID, avatarTexture);
        }
    }

    /// <summary>
    /// Same copy as GetFriends: a new dictionary over shared GCFriend objects.
    /// </summary>
    public Dictionary<string, IDGameCenterWrapper.GCFriend> GetAppFbFriends()
    {
        return new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vFriends);
    }

    protected void EvLoggedToFbForTheFirstTime()
    {
        // The first login adds 250 stars and sets the pref, so FireEventLoginSuccess takes this
        // branch only once per stored pref.
        SaveGame.CurrentNumCollectedStars += 250; //+250 gwiazdek
        PlayerPrefsWrapper.SetIntSecure("LoggedToFb", 1);
        if (EventLoggedForTheFirstTime != null)
        {
            EventLoggedForTheFirstTime();
        }
    }

    /// <summary>
    /// Clears the local avatars.
    /// </summary>
    public void ClearAvatars()
    {
        // Drops the cache entries without destroying them, then destroys each friend's _Avatar;
        // these are often the same textures that downloads put in both places.
        m_vPlayersAvatars.Clear();
        Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator itr = m_vFriends.GetEnumerator();
        while (itr.MoveNext())
        {
            // Unity's Object truth test is false for null and for already destroyed textures, so
            // those are skipped.
            if (itr.Current.Value._Avatar)
            {
                Destroy(itr.Current.Value._Avatar);
                itr.Current.Value._Avatar = null;
            }
        }
    }

    /// <summary>
    /// Retrieves the players data.
    /// </summary>
    /// <param name="tPlayersId">T players identifier.</param>
    public void RetrievePlayersData(string[] tPlayersId)
    {
        var graphPaths = new Dictionary<string, object>();
        // Ids are joined with commas, for example { "1", "2" } becomes "1,2", and the empty graph
        // path sends them as one "ids" query.
        graphPaths.Add("ids", string.Join(",", tPlayersId));
        Facebook.instance.graphRequest(string.Empty, HTTPVerb.GET, graphPaths, delegate (string error, object data)
        {
            // Only a null result counts as failure; the error string is not examined.
            if (data != null)
            {
                try
                {
                    var json = Json.decode<JsonObject>(data.ToString());
                    var vServerPlayersData = new Dictionary<string, IDGameCenterWrapper.GCFriend>();
                    foreach (var entry in json)
                    {
                        // The response is one JSON object with an entry per requested id, and each
                        // value holds that player's "id" and "name".
                        var values = (Dictionary<string, object>)entry.Value;
                        var strPlayerId = values["id"].ToString();
                        if (!string.IsNullOrEmpty(strPlayerId) && !vServerPlayersData.ContainsKey(strPlayerId))
                        {
                            // The first argument records whether the id is already in the friends
                            // map; a repeated id keeps its first entry.
                            vServerPlayersData.Add(strPlayerId, new IDGameCenterWrapper.GCFriend(m_vFriends.ContainsKey(strPlayerId), strPlayerId, values["name"].ToString(), string.Empty));
                        }
                    }
                    if (EventRetrievePlayersDataSuccess != null)
                    {
                        EventRetrievePlayersDataSuccess(vServerPlayersData);
                    }
                }
                catch (Exception)
                {
                    if (EventRetrievePlayersDataFailed != null)
                    {
                        EventRetrievePlayersDataFailed("RetrievePlayerDataFailed");
                    }
                }
            }
            else
            {
                if (EventRetrievePlayersDataFailed != null)
                {
                    EventRetrievePlayersDataFailed("RetrievePlayerDataFailed");
                }
            }
        });
    }

    private Dictionary<string, IDGameCenterWrapper.GCFriend> LoadUsersFromFile(string strFileName)
    {
        Dictionary<string, IDGameCenterWrapper.GCFriend> dUsers = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

        // Reads a file under the DebugStuff folder of Application.dataPath, one user per line.
        string[] users = Util.ReadAllLines(Application.dataPath + "/DebugStuff/" + strFileName);

        for (int i = 0; i < users.Length; i++)
        {
            if (users.Length > 0)
            {
                string[] line = users[i].Split(';');
                // Fields are separated by ';': a line such as "42;Name;10;3" yields id "42", name
                // "Name" and the integers 10 and 3 as the last two constructor arguments.
                dUsers.Add(line[0], new IDGameCenterWrapper.GCFriend(true, line[0], line[1], string.Empty, int.Parse(line[2]), int.Parse(line[3])));
            }
        }

        return dUsers;
    }

    public virtual bool HasToken
    {
        get
        {
            // The base class has no access token; the Android subclass reads one from the plugin.
            return false;
        }
    }
}
