/*
 * Keeps the player's leaderboard friends from two sources, Facebook and Game Center, in two
 * dictionaries keyed by id, and raises static events as log-ins, friend fetches and avatar loads
 * finish. Awake subscribes handlers to the wrapper events. A successful log-in schedules a delayed
 * fetch from each logged-in source, and each fetch callback clears its busy flag. Once the other
 * side is idle, that callback either starts a merge or reports a sorted combined list through
 * EventRetrieveAllAppFriendsCompleted. The merge asks a server for Game Center to Facebook id
 * links, then drops each linked Game Center entry in favour of its Facebook entry, keeping the
 * higher score. A sorted copy of the combined list is written to a text file under
 * persistentDataPath and read back after log-outs or when there is too little live data.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using System;

/// <summary>
/// Singleton component: only the instance that TSingleton holds as its singleton subscribes to the
/// wrapper and dialog events, so any extra copy stays passive.
/// </summary>
public class FriendsManager : TSingleton<FriendsManager>
{
    /// <summary>
    /// Raised with a newly built list of both sources, sorted by score and ranked, when a fetch
    /// round ends, a log-in or fetch fails, or a fetch is asked for while offline.
    /// </summary>
    public static	event Action<List<IDGameCenterWrapper.GCFriend>>				EventRetrieveAllAppFriendsCompleted;

    /// <summary>
    /// Listeners get the internal dictionary itself rather than a copy, so a change made by a
    /// listener changes the manager's own data.
    /// </summary>
    public static	event Action<Dictionary<string, IDGameCenterWrapper.GCFriend>>	EventFbAppFriendsLoaded;
    public static	event Action<Dictionary<string, IDGameCenterWrapper.GCFriend>>	EventGCAppFriendsLoaded;
    
    /// <summary>
    /// Carries the friend id and its texture; for Game Center the texture is read back from the
    /// wrapper by id, for Facebook it is passed straight through.
    /// </summary>
    public static	event Action<string, Texture2D>									EventFriendAvatarLoaded;
    
    public static	event Action													EventStartLoggingToGC;
    public static	event Action													EventStartLoggingToFb;
    
    public static	event Action													EventLogoutFromFb;
    public static	event Action													EventLogoutFromGC;

    public static	event Action													EventLogInToFBSuccess;
    public static	event Action													EventLogInToGCSuccess;

    /// <summary>
    /// Message ids given to NetTransporter.SendData: this one stores the local player's Game Center
    /// to Facebook link, and it is sent without a reply callback.
    /// </summary>
    private const string SEND_GC_TO_FB_ID   = "send_ggs2fb";
    /// <summary>
    /// Used with a JSON array of Game Center ids; the reply, a JSON object of links, goes to
    /// EvRetrieveFBidFromGCFriendsCompleted.
    /// </summary>
    private const string GET_GC_TO_FB_ID    = "get_ggs2fb";

    public int NumAllAppFriends
    {
        // Plain sum of both dictionaries, so someone present in both counts twice until
        // ReplaceGCFriendsWithFBFriends removes the Game Center entry.
        get { return m_vAppFbFriends.Count + m_vAppGCFriends.Count; }
    }
    
    public int NumAppFbFriends
    {
        get { return m_vAppFbFriends.Count; }
    }
    
    public int NumAppGCFriends
    {
        get { return m_vAppGCFriends.Count; }
    }

    public int NumAppFriendsNoPlayer
    {
        get
        {
            // Subtracts one when the player's own id is found in either dictionary, and still only
            // one when it is in both. For example, 5 Facebook and 3 Game Center entries with the
            // player among the Facebook ones gives 7.
            int nNumAppFriends = NumAllAppFriends;
            // odejmujemy 1 bo liczymy sami siebie
            if ((MeFb != null && !string.IsNullOrEmpty(MeFb._Id) && m_vAppFbFriends.ContainsKey(MeFb._Id)) ||
                (MeGC != null && !string.IsNullOrEmpty(MeGC._Id) && m_vAppGCFriends.ContainsKey(MeGC._Id))
               )
            {
                return nNumAppFriends - 1;
            }
            return nNumAppFriends;
        }
    }

    public IDGameCenterWrapper.GCFriend MeGC
    {
        get { return m_MeGC; }
    }

    public IDGameCenterWrapper.GCFriend MeFb
    {
        get { return m_MeFb; }
    }
    
    /// <summary>
    /// Facebook alias wins over the Game Center one; the literal "Alias" is returned when neither
    /// log-in has produced a player entry.
    /// </summary>
    public string MeAlias
    {
        get
        {
            if (MeFb != null)
            {
                return MeFb._Alias;
            }
            else if (MeGC != null)
            {
                return MeGC._Alias;
            }
            return "Alias";
        }
    }

    public List<IDGameCenterWrapper.GCFriend> CachedSortedAllAppFriends
    {
        // Returns the stored list itself, so callers that change it change the cache that
        // SaveCachedAppFriends writes.
        get { return m_vCachedSortedAllAppFriends; }
    }
    
    public int NumCachedSortedAllAppFriends
    {
        get { return m_vCachedSortedAllAppFriends.Count; }
    }

    // TURNAMENT_FRIENDS
    public List<IDGameCenterWrapper.GCFriend> CachedSortedTurnamentFriends
    {
        // A copy is handed out and a copy is stored, so neither side's later list edits reach the
        // other.
        get { return new List<IDGameCenterWrapper.GCFriend>(m_vCachedSortedTurnamentFriends); }
        set { m_vCachedSortedTurnamentFriends = new List<IDGameCenterWrapper.GCFriend>(value); }
    }

    public bool IsRetrievingFriends
    {
        // True while either source is fetching or the server id lookup is pending.
        get { return m_bRetrievingID || m_bRetrievingFriendsFromGC || m_bRetrievingFriendsFromFb; }
    }

    /// <summary>
    /// Set when a Facebook log-in is started and cleared by its success or failure callback; the
    /// Game Center callbacks read it to decide whether to wait for Facebook.
    /// </summary>
    private bool m_bLoggingToFb					= false;
    private bool m_bRetrievingFriendsFromFb		= false;
    /// <summary>
    /// The Facebook player's own entry, a separate object from its dictionary entry; fetch
    /// callbacks refresh it with Init, and LogOutFromFB sets it to null.
    /// </summary>
    private IDGameCenterWrapper.GCFriend m_MeFb	= null;

    private bool m_bLoggingToGC					= false;
    private bool m_bRetrievingFriendsFromGC		= false;
    /// <summary>
    /// The Game Center player's own entry, built on log-in with no score and refreshed with Init
    /// when a fetch contains its id.
    /// </summary>
    private IDGameCenterWrapper.GCFriend m_MeGC = null;
    
    /// <summary>
    /// Set while the server id lookup runs; it blocks new fetches and log-ins until one of the
    /// lookup callbacks clears it.
    /// </summary>
    private bool m_bRetrievingID				= false;
    /// <summary>
    /// Handle of the pending delayed fetch, kept so RestartDelayedRetrieve can stop it before
    /// starting another.
    /// </summary>
    private IEnumerator m_DelayedRetrieve		= null;

    /// <summary>
    /// Game Center id to Facebook id links, filled from PlayerPrefs and from server replies; both
    /// log-outs clear it.
    /// </summary>
    private Dictionary<string, string>						m_vGCidToFbid			= new Dictionary<string, string>();
    /// <summary>
    /// Facebook entries keyed by id; each Facebook fetch replaces the whole dictionary.
    /// </summary>
    private Dictionary<string, IDGameCenterWrapper.GCFriend>m_vAppFbFriends			= new Dictionary<string, IDGameCenterWrapper.GCFriend>();
    /// <summary>
    /// Game Center entries keyed by id; fetches merge into it entry by entry, and entries with a
    /// Facebook counterpart are removed by the merge.
    /// </summary>
    private Dictionary<string, IDGameCenterWrapper.GCFriend>m_vAppGCFriends			= new Dictionary<string, IDGameCenterWrapper.GCFriend>();
    /// <summary>
    /// Sorted cache that SaveCachedAppFriends writes to disk and LoadCachedAppFriends refills; its
    /// entries are built with the GCFriend copy constructor.
    /// </summary>
    private List<IDGameCenterWrapper.GCFriend>				m_vCachedSortedAllAppFriends = new List<IDGameCenterWrapper.GCFriend>();

    // TURNAMENT_FRIENDS
    private List<IDGameCenterWrapper.GCFriend>				m_vCachedSortedTurnamentFriends = new List<IDGameCenterWrapper.GCFriend>();

    #region Unity methods
    protected override void Awake()
    {
        // The base call runs first; the singleton test that follows decides whether this instance
        // owns the event subscriptions.
        base.Awake();

        if (TSingleton<FriendsManager>.singleton == this)
        {
            IDGameCenterWrapper.EventLoadUserAvatarSuccess				 += EvGCAvatarLoaded;
            
            IDGameCenterWrapper.EventLogInSuccess						 += EvLogInToGCSuccess;
            IDGameCenterWrapper.EventLogInFailed						 += EvLogInToGCFailed;
            IDGameCenterWrapper.EventNoAppFriendsRetrieved				 += EvNoAppFriendsRetrievedFromGC;
            IDGameCenterWrapper.EventRetrieveAppFriendsSuccess			 += EvFinishedRetrieveAppGCFriends;
            IDGameCenterWrapper.EventRetrieveAppFriendsFailed			 += EvFailedRetrieveAppGCFriends;
    
            IDGameCenterWrapper.EventLogOutCompleted					 += EvLogOutFromGCCompleted;

            IDFacebookWrapper.EventLoginSuccess							 += EvLoggedToFbSuccess;
            IDFacebookWrapper.EventLogInFailed							 += EvLoggedToFbFailed;

            IDFacebookWrapper.EventLeaderboardLoadedSuccess				 += EvFinishedRetrieveAppFbFriends;
            IDFacebookWrapper.EventLeaderboardLoadedFailed				 += EvFailedRetrieveAppFbFriends;

            IDFacebookWrapper.EventAvatarLoaded							 += EvFbAvatarLoaded;

            DialogGameCenter.EventBtnLoginToGCPressed					 += EvStartLogginToGC;
        }
    }

    protected override void OnDestroy()
    {
        // Unsubscribes under the same test as Awake, so a copy that never subscribed removes
        // nothing.
        if (TSingleton<FriendsManager>.singleton == this)
        {
            IDGameCenterWrapper.EventLoadUserAvatarSuccess				 -= EvGCAvatarLoaded;
            
            IDGameCenterWrapper.EventLogInSuccess						 -= EvLogInToGCSuccess;
            IDGameCenterWrapper.EventLogInFailed						 -= EvLogInToGCFailed;
            IDGameCenterWrapper.EventNoAppFriendsRetrieved				 -= EvNoAppFriendsRetrievedFromGC;
            IDGameCenterWrapper.EventRetrieveAppFriendsSuccess			 -= EvFinishedRetrieveAppGCFriends;
            IDGameCenterWrapper.EventRetrieveAppFriendsFailed			 -= EvFailedRetrieveAppGCFriends;

            IDGameCenterWrapper.EventLogOutCompleted					 -= EvLogOutFromGCCompleted;

            IDFacebookWrapper.EventLoginSuccess							 -= EvLoggedToFbSuccess;
            IDFacebookWrapper.EventLogInFailed							 -= EvLoggedToFbFailed;

            IDFacebookWrapper.EventLeaderboardLoadedSuccess				 -= EvFinishedRetrieveAppFbFriends;
            IDFacebookWrapper.EventLeaderboardLoadedFailed				 -= EvFailedRetrieveAppFbFriends;

            IDFacebookWrapper.EventAvatarLoaded							 -= EvFbAvatarLoaded;

            DialogGameCenter.EventBtnLoginToGCPressed					 -= EvStartLogginToGC;
        }
        
        // The base call comes after the test, since the test reads the singleton that the base
        // teardown may change.
        base.OnDestroy();
    }

    private void Start()
    {

    }
    #endregion

    #region Retrieve All Friends
    /// <summary>
    /// Coroutine zwracajaca dane o Friendsach z serwera 
    /// </summary>
    private IEnumerator DelayRetrieveAllAppFriends(float fDelay, string strLeaderboardID)
    {
        // Waits the given seconds before fetching; RestartDelayedRetrieve keeps this enumerator so
        // a newer log-in can stop it.
        yield return new WaitForSeconds(fDelay);
        RetrieveAllAppFriends(strLeaderboardID);
    }

    public void RetrieveAllAppFriends(string strLeaderboardID)
    {
        // Nothing starts while the server id lookup is pending, and in that case no event is
        // raised either.
        if (!m_bRetrievingID)
        {
            if (SystemManager.IsInternetConnection)
            {
                // Each source is started only if logged in and not already fetching; both may
                // start in the same call, and their results arrive separately through the Ev
                // callbacks. Online with neither source logged in, nothing is started and no event
                // fires.
                if (!m_bRetrievingFriendsFromGC && TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
                {
                    m_bRetrievingFriendsFromGC = true;
                    TSingleton<IDGameCenterWrapper>.singleton.RetrieveAppFriends(strLeaderboardID);
                }

                if (!m_bRetrievingFriendsFromFb && IDFacebookWrapper.IsLoggedIn)
                {
                    m_bRetrievingFriendsFromFb = true;
                    TSingleton<IDFacebookWrapper>.singleton.RetrieveAppFriends(strLeaderboardID);
                }
            }
            else
            {
                // Jezeli nie mamy Internetu, to zwracamy posortowane dane z cache'a
                if (EventRetrieveAllAppFriendsCompleted != null)
                {
                    // Offline path: the in-memory entries are sorted and reported at once, without
                    // any network call.
                    EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
                }
            }
        }
    }

    /// <summary>
    /// Public form of the delayed fetch; the caller must pass the returned enumerator to
    /// StartCoroutine, and it is not tracked in m_DelayedRetrieve.
    /// </summary>
    public IEnumerator DelayedRetrieveAllAppFriends(float fDelay, string strLeaderboardID)
    {
        yield return new WaitForSeconds(fDelay);
        RetrieveAllAppFriends(strLeaderboardID);
    }

    /// <summary>
    /// Zwraca kopie slownika Friendsow z Facebooka
    /// </summary>
    public Dictionary<string, IDGameCenterWrapper.GCFriend> GetAppFbFriends()
    {
        // Only the dictionary is new; the GCFriend entries inside are the same objects the manager
        // holds.
        return new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vAppFbFriends); // Bezpieczniej jest zwrocic kopie !!!
    }

    /// <summary>
    /// Zwraca kopie slownika Friendsow z Game Center
    /// </summary>
    public Dictionary<string, IDGameCenterWrapper.GCFriend> GetAppGCFriends()
    {
        return new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vAppGCFriends); // Bezpieczniej jest zwrocic kopie !!!
    }

    /// <summary>
    /// Zwraca ilosc friendsach przypisanych z gamecenter
    /// </summary>
    public int GetAppGCFriendsNo()
    {
        // Same number as NumAppGCFriends.
        return m_vAppGCFriends.Count;
    }

    /// <summary>
    /// Zwraca liste wszystkich dostepnych Friendsow
    /// </summary>
    public List<IDGameCenterWrapper.GCFriend> GetAllAppFriends()
    {
        // Facebook entries first, then Game Center, unsorted; the list is new but its entries are
        // shared.
        List<IDGameCenterWrapper.GCFriend> vFriends = new List<IDGameCenterWrapper.GCFriend>(m_vAppFbFriends.Values);
        vFriends.AddRange(m_vAppGCFriends.Values);
        return vFriends;        // Zwracamy kopie !!!
    }
        
    /// <summary>
    /// Zwraca posortowana liste wszystkich Friendsow
    /// </summary>
    public List<IDGameCenterWrapper.GCFriend> GetSortedAllAppFriends()
    {
        List<IDGameCenterWrapper.GCFriend> vFriends = new List<IDGameCenterWrapper.GCFriend>(m_vAppFbFriends.Values);
        vFriends.AddRange(m_vAppGCFriends.Values);
        // Sorts by _Value, highest first, through SortFriends; List.Sort is not stable, so tied
        // scores may come out in either order.
        vFriends.Sort(SortFriends);

        for (int nIndex01 = 0; nIndex01 < vFriends.Count; nIndex01++)
        {
            // Ranks are written onto the shared entries, so the dictionaries' entries get the new
            // ranks too. For example, values 500, 900 and 700 sort to 900, 700, 500 and get ranks
            // 1, 2 and 3.
            vFriends[nIndex01]._Rank = nIndex01 + 1;
        }

        return vFriends;
    }

    /// <summary>
    /// Zwraca Gamecenter User-a po ID
    /// </summary>
    /// <param name="strId"></param>
    public IDGameCenterWrapper.GCFriend GetAppGCFriend(string strId)
    {
        if (!string.IsNullOrEmpty(strId) && m_vAppGCFriends.ContainsKey(strId))
        {
            // Callers get the live entry, so changing it changes the manager's data.
            return m_vAppGCFriends[strId];          // Zwracamy Oryginal !!!
        }
        return null;
    }

    /// <summary>
    /// Zwraca Facebook User-a po ID
    /// </summary>
    /// <param name="strId"></param>
    public IDGameCenterWrapper.GCFriend GetAppFbFriend(string strId)
    {
        if (!string.IsNullOrEmpty(strId) && m_vAppFbFriends.ContainsKey(strId))
        {
            return m_vAppFbFriends[strId];          // Zwracamy Oryginal !!!
        }
        return null;
    }

    /// <summary>
    /// Zwraca Facebook/GameCenter User-a po ID
    /// </summary>
    /// <param name="strId"></param>
    public IDGameCenterWrapper.GCFriend GetAppFriend(string strId)
    {
        if (!string.IsNullOrEmpty(strId))
        {
            // Game Center is checked first, so an id present in both dictionaries returns the Game
            // Center entry.
            if (m_vAppGCFriends.ContainsKey(strId))
            {
                return m_vAppGCFriends[strId];
            }
            else if (m_vAppFbFriends.ContainsKey(strId))
            {
                return m_vAppFbFriends[strId];
            }
        }
        return null;
    }

    /// <summary>
    /// Zwraca posortowana liste Friendsow do gracza wlacznie
    /// </summary>
    public List<IDGameCenterWrapper.GCFriend> GetFriendsToBeat()
    {
        // Otrzymujemy posortowana liste
        List<IDGameCenterWrapper.GCFriend> vFriends = GetSortedAllAppFriends();
        // Usuwamy od konca wszystkich ponizej gracza
        for (int nIndex = vFriends.Count - 1; nIndex >= 0; nIndex--)
        {
            // Jesli znajdziemy gracza, to konczymy
            if (vFriends[nIndex]._Id == TSingleton<IDFacebookWrapper>.singleton.PlayerID || vFriends[nIndex]._Id == TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier)
            {
                // Scanning from the bottom, everything below the player's entry is removed and the
                // rest kept. For example, five ranked entries with the player at rank 3 return
                // ranks 1 to 3.
                return vFriends;
            }
            else
            {
                // An entry matches the player if its id equals either the Facebook PlayerID or the
                // Game Center PlayerIdentifier.
                vFriends.RemoveAt(nIndex);
            }
        }
        // Reached only if no entry matched the player, in which case every entry has been removed
        // and the list is empty.
        return vFriends;
    }

    /// <summary>
    /// Keeps every entry scoring at least nHiScore. Since the list is sorted highest first, the
    /// scan from the bottom stops at the first entry that is kept. For example, values 900, 700 and
    /// 500 with 600 keep 900 and 700; a tie with nHiScore is kept.
    /// </summary>
    public List<IDGameCenterWrapper.GCFriend> GetFriendsToBeat(int nHiScore)
    {
        // Otrzymujemy posortowana liste
        List<IDGameCenterWrapper.GCFriend> vFriends = GetSortedAllAppFriends();
        // Usuwamy od konca wszystkich z wynikiem nizszym niz podany
        for (int nIndex = vFriends.Count - 1; nIndex >= 0; nIndex--)
        {
            if (vFriends[nIndex]._Value < nHiScore)
            {
                vFriends.RemoveAt(nIndex);
            }
            else
            {
                return vFriends;
            }
        }
        return vFriends;
    }

    /// <summary>
    /// Zwraca HiScore playera
    /// </summary>
    public long GetPlayerHiScore()
    {
        // Game Center is preferred. Each branch also needs its dictionary to be non-empty, so with
        // both empty the result is 0 even when a player entry exists.
        if (m_vAppGCFriends.Count > 0 && TSingleton<FriendsManager>.singleton.MeGC != null)
        {
            return TSingleton<FriendsManager>.singleton.MeGC._Value;
        }
        else if (m_vAppFbFriends.Count > 0 && TSingleton<FriendsManager>.singleton.MeFb != null)
        {
            return TSingleton<FriendsManager>.singleton.MeFb._Value;
        }
        return 0;
    }

    /// <summary>
    /// Ustawiamy nowy HiScore i przesortowywujemy liste
    /// </summary>
    /// <param name="nHiScore"></param>
    public void SetPlayerHiScore(int nHiScore)
    {
        // Becomes true when the player's entry is found in either dictionary, whether or not the
        // score was raised, and so decides whether the player is added as a new entry below.
        bool bIsSafe = false;
        if (m_vAppGCFriends.Count > 0 && TSingleton<FriendsManager>.singleton.MeGC != null && m_vAppGCFriends.ContainsKey(TSingleton<FriendsManager>.singleton.MeGC._Id))
        {
            // The score only goes up: an equal or lower nHiScore leaves both the player entry and
            // the dictionary entry as they are.
            if (m_vAppGCFriends[TSingleton<FriendsManager>.singleton.MeGC._Id]._Value < nHiScore)
            {
                // MeGC and its dictionary entry are separate objects, so both are set to keep them
                // in step.
                TSingleton<FriendsManager>.singleton.MeGC._Value = nHiScore;
                m_vAppGCFriends[TSingleton<FriendsManager>.singleton.MeGC._Id]._Value = nHiScore;

                // Sorts a copy of the Game Center entries, not the dictionary, so only the _Rank
                // fields written by the loop below change what is stored.
                List<IDGameCenterWrapper.GCFriend> vFriends = new List<IDGameCenterWrapper.GCFriend>(m_vAppGCFriends.Values);
                vFriends.Sort(SortFriends);

                int nRank = 1;
                // One pass over the sorted copy that swaps _Rank between neighbours whose ranks
                // are out of order. For example, ranks 2 and 1 at the first two places become 1
                // and 2.
                for (int nIndex01 = 0; nIndex01 < vFriends.Count - 1; nIndex01++)
                {
                    if (vFriends[nIndex01]._Rank > vFriends[nIndex01 + 1]._Rank)
                    {
                        nRank = vFriends[nIndex01]._Rank;
                        vFriends[nIndex01]._Rank = vFriends[nIndex01 + 1]._Rank;
                        vFriends[nIndex01 + 1]._Rank = nRank;
                    }
                }
            }
            bIsSafe = true;
        }

        // Runs independently of the Game Center block, so a player present in both dictionaries is
        // updated in both.
        if (m_vAppFbFriends.Count > 0 && TSingleton<FriendsManager>.singleton.MeFb != null && m_vAppFbFriends.ContainsKey(TSingleton<FriendsManager>.singleton.MeFb._Id))
        {
            if (m_vAppFbFriends[TSingleton<FriendsManager>.singleton.MeFb._Id]._Value < nHiScore)
            {
                TSingleton<FriendsManager>.singleton.MeFb._Value = nHiScore;
                m_vAppFbFriends[TSingleton<FriendsManager>.singleton.MeFb._Id]._Value = nHiScore;

                List<IDGameCenterWrapper.GCFriend> vFriends = new List<IDGameCenterWrapper.GCFriend>(m_vAppFbFriends.Values);
                vFriends.Sort(SortFriends);

                int nRank = 1;
                for (int nIndex01 = 0; nIndex01 < vFriends.Count - 1; nIndex01++)
                {
                    if (vFriends[nIndex01]._Rank > vFriends[nIndex01 + 1]._Rank)
                    {
                        nRank = vFriends[nIndex01]._Rank;
                        vFriends[nIndex01]._Rank = vFriends[nIndex01 + 1]._Rank;
                        vFriends[nIndex01 + 1]._Rank = nRank;
                    }
                }
            }
            bIsSafe = true;
        }
        // Jezeli nie znalezlismy gracza ale takowy byl zalogowany w jakims leaderboardzie, to tworzymy go jako nowy i wrzucamy do listy
        if (!bIsSafe)
        {
            // The player is in neither dictionary. Game Center is preferred, and the score is set
            // outright rather than compared, because there is no stored score to compare with.
            if (TSingleton<FriendsManager>.singleton.MeGC != null)
            {
                TSingleton<FriendsManager>.singleton.MeGC._Value = nHiScore;
                // A copy goes into the dictionary so the entry and MeGC stay separate objects. Add
                // cannot collide here: reaching this branch with MeGC set means its id was not in
                // the dictionary.
                IDGameCenterWrapper.GCFriend cMeGC = new IDGameCenterWrapper.GCFriend(TSingleton<FriendsManager>.singleton.MeGC);

                m_vAppGCFriends.Add(cMeGC._Id, cMeGC);
                List<IDGameCenterWrapper.GCFriend> vFriends = new List<IDGameCenterWrapper.GCFriend>(m_vAppGCFriends.Values);
                vFriends.Sort(SortFriends);

                int nRank = 1;
                for (int nIndex01 = 0; nIndex01 < vFriends.Count - 1; nIndex01++)
                {
                    if (vFriends[nIndex01]._Rank > vFriends[nIndex01 + 1]._Rank)
                    {
                        nRank = vFriends[nIndex01]._Rank;
                        vFriends[nIndex01]._Rank = vFriends[nIndex01 + 1]._Rank;
                        vFriends[nIndex01 + 1]._Rank = nRank;
                    }
                }
            }
            else if (TSingleton<FriendsManager>.singleton.MeFb != null)
            {
                TSingleton<FriendsManager>.singleton.MeFb._Value = nHiScore;
                // Same as the Game Center branch, for the Facebook player; its id is likewise not
                // in m_vAppFbFriends when this branch runs.
                IDGameCenterWrapper.GCFriend cMeFb = new IDGameCenterWrapper.GCFriend(TSingleton<FriendsManager>.singleton.MeFb);

                m_vAppFbFriends.Add(cMeFb._Id, cMeFb);
                List<IDGameCenterWrapper.GCFriend> vFriends = new List<IDGameCenterWrapper.GCFriend>(m_vAppFbFriends.Values);
                vFriends.Sort(SortFriends);

                int nRank = 1;
                for (int nIndex01 = 0; nIndex01 < vFriends.Count - 1; nIndex01++)
                {
                    if (vFriends[nIndex01]._Rank > vFriends[nIndex01 + 1]._Rank)
                    {
                        nRank = vFriends[nIndex01]._Rank;
                        vFriends[nIndex01]._Rank = vFriends[nIndex01 + 1]._Rank;
                        vFriends[nIndex01 + 1]._Rank = nRank;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ustawiamy nowy HiScore (tylko w cache)
    /// </summary>
    /// <param name="nHiScore"></param>
    public void SetPlayerHiScoreInCache(int nHiScore)
    {
        // Changes only the cached list: the first entry whose id is the player's gets a higher
        // score, and the list is re-sorted. Ranks and the file are not updated, and an empty cache
        // means nothing happens.
        if (m_vCachedSortedAllAppFriends.Count > 0)
        {
            int nNumCachedSortedAllAppFriends = m_vCachedSortedAllAppFriends.Count;
            for (int nIndex01 = 0; nIndex01 < nNumCachedSortedAllAppFriends; nIndex01++)
            {
                if (IsPlayerID(m_vCachedSortedAllAppFriends[nIndex01]._Id))
                {
                    if (m_vCachedSortedAllAppFriends[nIndex01]._Value < nHiScore)
                    {
                        m_vCachedSortedAllAppFriends[nIndex01]._Value = nHiScore;
                        // Sortujemy liste
                        m_vCachedSortedAllAppFriends.Sort(SortFriends);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Funkcja sortujaca dwoch Friendsow malejaco po wyniku
    /// </summary>
    /// <param name="cFr1"></param>
    /// <param name="cFr2"></param>
    private int SortFriends(IDGameCenterWrapper.GCFriend cFr1, IDGameCenterWrapper.GCFriend cFr2)
    {
        // Sorts highest score first: a lower first value returns 1, so it moves after the second;
        // equal scores return 0.
        if (cFr1._Value < cFr2._Value)
        {
            return 1;
        }
        else if (cFr1._Value > cFr2._Value)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Zapisuje rzeczy w PlayerPrefs
    /// </summary>
    private void SaveGCidToFbid()
    {
        // Writes each link to PlayerPrefs under its Game Center id as the key, which is the key
        // RetrieveFBidFromGCFriends reads back with GetString.
        Dictionary<string, string>.Enumerator cEnumerator = m_vGCidToFbid.GetEnumerator();
        while (cEnumerator.MoveNext())
        {
            PlayerPrefsWrapper.SetString(cEnumerator.Current.Key, cEnumerator.Current.Value);
        }
    }

    public bool IsPlayerID(string strID)
    {
        // && binds tighter than ||, so this is true when strID matches either player's id; a null
        // player entry simply does not match.
        return (m_MeGC != null && m_MeGC._Id == strID || m_MeFb != null && m_MeFb._Id == strID);
    }

    public bool IsPlayingGame(string strID)
    {
        // An empty or null id gives false without touching the dictionaries.
        return !string.IsNullOrEmpty(strID) && (m_vAppGCFriends.ContainsKey(strID) || m_vAppFbFriends.ContainsKey(strID));
    }
    #endregion

    #region GAME_CENTER_TO_FB_FRIENDS

    //Metoda Pobierajaca FBid z Serwera
    private void RetrieveFBidFromGCFriends()
    {
        // Runs only when both sources have entries; otherwise it does nothing, and no event is
        // raised from here.
        if (m_vAppFbFriends.Count > 0 && m_vAppGCFriends.Count > 0) 
        {
            List<string> vAliases = new List<string>();
            Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator cAppGCFriends = m_vAppGCFriends.GetEnumerator();
            string strGCidToFbid = string.Empty;
            while (cAppGCFriends.MoveNext())
            {
                // Ids already linked in memory are skipped. Ids with a link saved in PlayerPrefs
                // are added to memory, and only the remaining ids are asked from the server.
                if (!m_vGCidToFbid.ContainsKey(cAppGCFriends.Current.Value._Id))
                {
                    // Sprawdzamy czy nie mamy danego id w cache
                    strGCidToFbid = PlayerPrefsWrapper.GetString(cAppGCFriends.Current.Value._Id, string.Empty);
                    if (string.IsNullOrEmpty(strGCidToFbid))
                    {
                        vAliases.Add(cAppGCFriends.Current.Value._Id);
                    }
                    else
                    {
                        // Jezeli mamy dane id w cache, to dodajemy go dla szybszego wyszukiwania
                        m_vGCidToFbid.Add(cAppGCFriends.Current.Value._Id, strGCidToFbid);
                    };
                }
            }

            // When no ids are left to ask, the failure path still stores the player's own link,
            // runs the merge with the known links and reports the list.
            if (vAliases.Count > 0)
            {
                // Set before sending, so new fetches and log-ins are held back until a lookup
                // callback clears it.
                m_bRetrievingID = true;
                // The ids go out as a JSON array; the reply is routed through
                // EvRetrieveFBidFromGCFriendsCompleted.
                NetTransporter.SendData(GET_GC_TO_FB_ID, Prime31.Json.encode( vAliases.ToArray() ), EvRetrieveFBidFromGCFriendsCompleted);
            }
            else
            {
                // jezeli zaden Friends nie posiada GCid, wyswietlamy te ktore mamy
                EvRetrieveFBidFromGCFriendsFailed("gc_id count = 0");
            }
        }
    }

    public void CacheSortedAllAppFriends()
    {
        // With more than one live entry the cache is rebuilt and saved. Otherwise the file is read
        // back if either source is logged in; with no log-in the cache is left untouched.
        if (NumAllAppFriends > 1)
        {
            // The cache is cleared before rebuilding so entries from an older round do not stay;
            // it is then filled from a freshly sorted and ranked list.
            m_vCachedSortedAllAppFriends.Clear();
            List<IDGameCenterWrapper.GCFriend> vSortedAllAppFriends = GetSortedAllAppFriends();
            for (int nIndex01 = 0; nIndex01 < vSortedAllAppFriends.Count; nIndex01++)
            {
                m_vCachedSortedAllAppFriends.Add(new IDGameCenterWrapper.GCFriend(vSortedAllAppFriends[nIndex01]));
            }

            //Save Cache to file external
            SaveCachedAppFriends();

        }
        else if (TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn || IDFacebookWrapper.IsLoggedIn)
        {
            LoadCachedAppFriends();
        }
    }

    private void LoadCachedAppFriends()
    {
        // File format: line 0 is the Facebook player, line 1 is the Game Center player (either may
        // be empty), and each later line is one cached friend. Every line holds
        // "id;alias;value;rank", where the alias may itself hold ';'.
        string strPath = Application.persistentDataPath + "/CachedLeaderboard.txt";
        // A missing file leaves the cache and player entries unchanged; an existing file clears
        // the cache before reading.
        if (System.IO.File.Exists(strPath))
        {
            m_vCachedSortedAllAppFriends.Clear();
            try
            {
                string[] vStr = Util.ReadAllLines(strPath);
                string[] vArr;
                // A player entry is taken from the file only when none is set, so data from a live
                // log-in wins over the file.
                if (vStr.Length > 0 && MeFb == null && !string.IsNullOrEmpty(vStr[0]) && vStr[0].Length > 0)
                {
                    vArr = vStr[0].Split(';');
                    m_MeFb = CachedFriend(vArr);
                }
                if (vStr.Length > 1 && MeGC == null && !string.IsNullOrEmpty(vStr[1]) && vStr[1].Length > 0)
                {
                    vArr = vStr[1].Split(';');
                    m_MeGC = CachedFriend(vArr);
                }
                // Friend lines start at the third line. A blank or malformed line throws inside
                // CachedFriend, and the catch below logs it, keeping only the entries read before
                // that line.
                for (int nIndex01 = 2; nIndex01 < vStr.Length; nIndex01++)
                {
                    if (vStr.Length > 0)
                    {
                        vArr = vStr[nIndex01].Split(';');
                        m_vCachedSortedAllAppFriends.Add(CachedFriend(vArr));
                    }
                }
                if (m_vCachedSortedAllAppFriends.Count > 0)
                {
                    // Re-sorted by score after loading; the ranks read from the file are kept as
                    // they are.
                    m_vCachedSortedAllAppFriends.Sort(SortFriends);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Dane w pliku " + strPath + " sa nieprawidlowe -> " + ex.Message);
            }
        }
    }

    /// <summary>
    /// One cache line's fields: the id first, the value and rank last, and the alias, which may
    /// hold ';', between.
    /// </summary>
    private static IDGameCenterWrapper.GCFriend CachedFriend(string[] vArr)
    {
        // For example, "a;b;c;120;3" splits into five parts, giving id "a", alias "b;c", value 120
        // and rank 3. Three fields give an empty alias, and fewer than three make string.Join
        // throw.
        return new IDGameCenterWrapper.GCFriend(true, vArr[0], string.Join(";", vArr, 1, vArr.Length - 3), string.Empty, int.Parse(vArr[vArr.Length - 2]), int.Parse(vArr[vArr.Length - 1]));
    }

    private void SaveCachedAppFriends()
    {
        // Written only when the cache holds more than one entry, matching the threshold in
        // CacheSortedAllAppFriends; a cache of one or none never overwrites the file.
        if (m_vCachedSortedAllAppFriends.Count > 1)
        {
            string strPath = Application.persistentDataPath + "/CachedLeaderboard.txt";
            try
            {
                // Two player lines plus one line per cached entry; an empty string stands for a
                // missing player entry, which LoadCachedAppFriends skips.
                string[] vStr = new string[m_vCachedSortedAllAppFriends.Count + 2];
                if (MeFb != null)
                {
                    vStr[0] = MeFb._Id + ";" + MeFb._Alias + ";" + MeFb._Value.ToString() + ";" + MeFb._Rank;
                }
                else
                {
                    vStr[0] = string.Empty;
                }
                if (MeGC != null)
                {
                    vStr[1] = MeGC._Id + ";" + MeGC._Alias + ";" + MeGC._Value.ToString() + ";" + MeGC._Rank;
                }
                else
                {
                    vStr[1] = string.Empty;
                }
                for (int nIndex01 = 0; nIndex01 < m_vCachedSortedAllAppFriends.Count; nIndex01++)
                {
                    vStr[nIndex01 + 2] = m_vCachedSortedAllAppFriends[nIndex01]._Id + ";" + m_vCachedSortedAllAppFriends[nIndex01]._Alias + ";" + m_vCachedSortedAllAppFriends[nIndex01]._Value.ToString() + ";" + m_vCachedSortedAllAppFriends[nIndex01]._Rank;
                }
                Util.WriteAllLines(strPath, vStr);
            }
            catch (Exception ex)
            {
                Debug.LogError("Dane do zapisania w pliku " + strPath + " sa nieprawidlowe -> " + ex.Message);
            }
        }
    }
    #endregion


    #region CALLBACKS
    /// <summary>
    /// Callback wywolywany po kliknieciu na guzik w HubCenter
    /// </summary>
    private void EvStartLogginToGC()
    {
        // Same guard as LogInToGC except that a pending id lookup does not block it; it is
        // triggered by the Game Center dialog button.
        if (!TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn && !m_bLoggingToGC && !m_bRetrievingFriendsFromGC)
        {
            m_bLoggingToGC = true;
            if (EventStartLoggingToGC != null)
            {
                EventStartLoggingToGC();
            }
            TSingleton<IDGameCenterWrapper>.singleton.LogIn();
        }
    }

    /// <summary>
    /// Callback wywolywany po zalogowaniu do Game Center
    /// </summary>
    private void EvLogInToGCSuccess()
    {
        m_bLoggingToGC = false;
        // The player entry starts from the wrapper's id and alias only; its score arrives when a
        // fetch contains this id.
        m_MeGC = new IDGameCenterWrapper.GCFriend(true, TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier, TSingleton<IDGameCenterWrapper>.singleton.PlayerAlias, string.Empty);

        if (EventLogInToGCSuccess != null)
        {
            EventLogInToGCSuccess();
        }
		// The fetch runs half a second later through RestartDelayedRetrieve rather than at once.
		RestartDelayedRetrieve();
    }

    /// <summary>
    /// Starts the delayed friends fetch, stopping one still waiting, so a second log-in does not
    /// fetch twice.
    /// </summary>
    private void RestartDelayedRetrieve()
    {
		if (m_DelayedRetrieve != null)
		{
			StopCoroutine(m_DelayedRetrieve);
		}
		// Uses a 0.5 second delay and the "GlobalHS" leaderboard id, so two log-ins that finish
		// within that time lead to a single fetch.
		m_DelayedRetrieve = DelayRetrieveAllAppFriends(0.5f, "GlobalHS");
		StartCoroutine(m_DelayedRetrieve);
    }

    private void EvLogInToGCFailed(string strError)
    {
        // Clears the fetch flag as well, so a failed log-in cannot leave IsRetrievingFriends stuck
        // on true.
        m_bLoggingToGC = false;
        m_bRetrievingFriendsFromGC = false;

        // Reports the current entries only when the Facebook side and the id lookup are idle;
        // otherwise their callbacks finish the round.
        if (!m_bLoggingToFb && !m_bRetrievingFriendsFromFb && !m_bRetrievingID)
        {
            if (EventRetrieveAllAppFriendsCompleted != null)
            {
                EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
            }
        }
    }

    private void EvNoAppFriendsRetrievedFromGC()
    {
        // No friends were found: the existing Game Center entries are kept, and listeners still
        // get the event with them.
        m_bRetrievingFriendsFromGC = false;

        if (EventGCAppFriendsLoaded != null)
        {
            EventGCAppFriendsLoaded(m_vAppGCFriends);
        }

        if (!m_bLoggingToFb && !m_bRetrievingFriendsFromFb &&  !m_bRetrievingID)
        {
            if (EventRetrieveAllAppFriendsCompleted != null)
            {
                EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
            }
        }
    }

    /// <summary>
    /// Entries from a Game Center fetch are merged, not replaced.
    /// </summary>
    private void EvFinishedRetrieveAppGCFriends(string strLeaderboardID, Dictionary<string, IDGameCenterWrapper.GCFriend> vFriends)
    {
        m_bRetrievingFriendsFromGC = false;

        Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator cEnumerator = vFriends.GetEnumerator();
        while (cEnumerator.MoveNext())
        {
            // New ids are added, and known ids are updated in place with Init, so anyone holding a
            // reference to an entry sees the new data. Entries removed by an earlier merge come
            // back as new.
            if (!m_vAppGCFriends.ContainsKey(cEnumerator.Current.Value._Id))
            {
                m_vAppGCFriends.Add(cEnumerator.Current.Value._Id, cEnumerator.Current.Value);
            }
            else
            {
                m_vAppGCFriends[cEnumerator.Current.Value._Id].Init(cEnumerator.Current.Value);
            }
        }

        if (m_MeGC != null && m_vAppGCFriends.ContainsKey(m_MeGC._Id))
        {
            // Keeps the separate player entry in step with the fetched score and rank.
            m_MeGC.Init(m_vAppGCFriends[m_MeGC._Id]);
        }

        if (EventGCAppFriendsLoaded != null)
        {
            EventGCAppFriendsLoaded(m_vAppGCFriends);
        }

        // If Facebook is still logging in or fetching, nothing is reported here and the Facebook
        // callback finishes the round. Otherwise the merge starts when Facebook entries exist, and
        // the list is reported when they don't.
        if (!m_bLoggingToFb && !m_bRetrievingFriendsFromFb && !m_bRetrievingID)
        {
            if (m_vAppFbFriends.Count > 0)
            {
                RetrieveFBidFromGCFriends();
            }
            else
            {
                if (EventRetrieveAllAppFriendsCompleted != null)
                {
                    EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
                }
            }
        }
    }

    private void EvFailedRetrieveAppGCFriends(string strError)
    {
        m_bRetrievingFriendsFromGC = false;
        if (!m_bLoggingToFb && !m_bRetrievingFriendsFromFb && !m_bRetrievingID)
        {
            if (EventRetrieveAllAppFriendsCompleted != null)
            {
                EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
            }
        }
    }

    private void EvGCAvatarLoaded(string strPlayerID)
    {
        if (EventFriendAvatarLoaded != null)
        {
            // The texture is fetched from the Game Center wrapper by the id that just finished
            // loading.
            EventFriendAvatarLoaded(strPlayerID, TSingleton<IDGameCenterWrapper>.singleton.GetUserAvatar(strPlayerID));
        }
    }

    public void LoadAvatar(IDGameCenterWrapper.GCFriend gcFriend)
    {
        // A one-id wrapper around the string-array LoadAvatars.
        LoadAvatars(new string[1] { gcFriend._Id });
    }

    public void LoadAvatars(IDGameCenterWrapper.GCFriend[] gcFriends)
    {
        // An empty array does nothing; each friend's _Id is copied in order into the id array.
        if (gcFriends.Length > 0)
        {
            string[] tIDs = new string[gcFriends.Length];
            for (int nIndex01 = 0; nIndex01 < tIDs.Length; nIndex01++)
            {
                tIDs[nIndex01] = gcFriends[nIndex01]._Id;
            }
            LoadAvatars(tIDs);
        }
    }
    #endregion

    #region PUBLIC_API
    /// <summary>
    /// Load Avatars by player IDs
    /// </summary>
    /// <param name="tPlayersID"></param>
    public void LoadAvatars(string[] tPlayersID)
    {
        // Offline, nothing is requested. Ids found in neither dictionary, and null or empty ids,
        // are skipped.
        if (SystemManager.IsInternetConnection)
        {
            List<string> vGCToLoad = new List<string>();
            for (int nIndex01 = 0; nIndex01 < tPlayersID.Length; nIndex01++)
            {
                if (!string.IsNullOrEmpty(tPlayersID[nIndex01]))
                {
                    // Facebook is checked first. Facebook avatars load one by one, and only while
                    // logged in, using each entry's stored _AvatarPath.
                    if (m_vAppFbFriends.ContainsKey(tPlayersID[nIndex01]))
                    {
                        if (IDFacebookWrapper.IsLoggedIn)
                        {
                            TSingleton<IDFacebookWrapper>.singleton.LoadAvatar(tPlayersID[nIndex01], m_vAppFbFriends[tPlayersID[nIndex01]]._AvatarPath);
                        }
                    }
                    else if (m_vAppGCFriends.ContainsKey(tPlayersID[nIndex01]))
                    {
                        vGCToLoad.Add(tPlayersID[nIndex01]);
                    }
                }
            }
            if (vGCToLoad.Count > 0)
            {
                // Game Center avatars are requested as one batch; each result comes back through
                // EventLoadUserAvatarSuccess to EvGCAvatarLoaded.
                TSingleton<IDGameCenterWrapper>.singleton.RetrieveUsersData(vGCToLoad.ToArray(), true, false);
            }
        }
    }

    /// <summary>
    /// Do Log in to GameCenter
    /// </summary>
    public void LogInToGC()
    {
        // Refuses while already logged in, already logging in, fetching, or waiting on the id
        // lookup.
        if (!TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn && !m_bLoggingToGC && !m_bRetrievingFriendsFromGC && !m_bRetrievingID)
        {
            m_bLoggingToGC = true;
            if (EventStartLoggingToGC != null)
            {
                EventStartLoggingToGC();
            }
            TSingleton<IDGameCenterWrapper>.singleton.LogIn();
        }
    }

    /// <summary>
    /// Do Log in to Facebook
    /// </summary>
    public void LogInToFb()
    {
        // Same guards as LogInToGC, applied to the Facebook side; success and failure come back
        // through EvLoggedToFbSuccess and EvLoggedToFbFailed.
        if (!IDFacebookWrapper.IsLoggedIn && !m_bLoggingToFb && !m_bRetrievingFriendsFromFb && !m_bRetrievingID)
        {
            m_bLoggingToFb = true;
            if (EventStartLoggingToFb != null)
            {
                EventStartLoggingToFb();
            }
            TSingleton<IDFacebookWrapper>.singleton.Login();
        }
    }

    public void LogOutFromFB()
    {
        // The order matters. The cache is first read from the file, then stripped of the ids still
        // in m_vAppFbFriends, and only then is that dictionary cleared; clearing first would leave
        // nothing to match against.
        if (IDFacebookWrapper.IsLoggedIn)
        {
            // pobieramy ostatnie wartosci z pamieci stalej
            LoadCachedAppFriends();
            // The Facebook player goes with the log-out, so the cache saved below no longer
            // holds it either.
            m_MeFb = null;
            // The stripped cache is saved only when it held more than one entry before stripping;
            // the player entry was set to null above, so the first line of the file is written
            // empty.
            if (m_vCachedSortedAllAppFriends.Count > 1)
            {
                for (int nIndex01 = m_vCachedSortedAllAppFriends.Count - 1; nIndex01 >= 0; nIndex01--)
                {
                    if (!string.IsNullOrEmpty(m_vCachedSortedAllAppFriends[nIndex01]._Id) && m_vAppFbFriends.ContainsKey(m_vCachedSortedAllAppFriends[nIndex01]._Id))
                    {
                        m_vCachedSortedAllAppFriends.RemoveAt(nIndex01);
                    }
                }
                // zapisujemy je
                SaveCachedAppFriends();
            }
            // Links are dropped too, since they pair Game Center ids with Facebook ids that no
            // longer have entries.
            m_vGCidToFbid.Clear();
            m_vAppFbFriends.Clear();

            // EventLogoutFromFb is raised right after the wrapper log-out call, not from a
            // completion callback.
            TSingleton<IDFacebookWrapper>.singleton.Logout();
            if (EventLogoutFromFb != null)
            {
                EventLogoutFromFb();
            }
        }
    }

    public void LogOutFromGC()
    {
        // Strips the cache the same way as LogOutFromFB, but MeGC is kept and no event is raised
        // here; EvLogOutFromGCCompleted raises EventLogoutFromGC.
        if (TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
        {
            // pobieramy ostatnie wartosci z pamieci stalej
            LoadCachedAppFriends();
            if (m_vCachedSortedAllAppFriends.Count > 1)
            {
                for (int nIndex01 = m_vCachedSortedAllAppFriends.Count - 1; nIndex01 >= 0; nIndex01--)
                {
                    if (!string.IsNullOrEmpty(m_vCachedSortedAllAppFriends[nIndex01]._Id) && m_vAppGCFriends.ContainsKey(m_vCachedSortedAllAppFriends[nIndex01]._Id))
                    {
                        m_vCachedSortedAllAppFriends.RemoveAt(nIndex01);
                    }
                }
                // zapisujemy je
                SaveCachedAppFriends();
            }

            m_vGCidToFbid.Clear();
            m_vAppGCFriends.Clear();
            // Completion comes back through EventLogOutCompleted to EvLogOutFromGCCompleted.
            TSingleton<IDGameCenterWrapper>.singleton.LogOut();
        }
    }

    /// <summary>
    /// Callback wywolywany po wylogowaniu z GC
    /// </summary>
    private void EvLogOutFromGCCompleted()
    {
        // pobieramy ostatnie wartosci z pamieci stalej
        LoadCachedAppFriends();
        // Repeats the strip for log-outs that did not go through LogOutFromGC. If LogOutFromGC ran
        // first, m_vAppGCFriends is already empty here and no entries match.
        if (m_vCachedSortedAllAppFriends.Count > 1)
        {
            for (int nIndex01 = m_vCachedSortedAllAppFriends.Count - 1; nIndex01 >= 0; nIndex01--)
            {
                if (!string.IsNullOrEmpty(m_vCachedSortedAllAppFriends[nIndex01]._Id) && m_vAppGCFriends.ContainsKey(m_vCachedSortedAllAppFriends[nIndex01]._Id))
                {
                    m_vCachedSortedAllAppFriends.RemoveAt(nIndex01);
                }
            }
            // zapisujemy je
            SaveCachedAppFriends();
        }

        m_vGCidToFbid.Clear();
        m_vAppGCFriends.Clear();
        if (EventLogoutFromGC != null)
        {
            EventLogoutFromGC();
        }
    }

    /// <summary>
    /// Callback wywolywany po zalogowaniu do Facebooka
    /// </summary>
    private void EvLoggedToFbSuccess()
    {
        m_bLoggingToFb = false;
        // Built from the Facebook wrapper's local player rather than from an id and alias as on
        // the Game Center side.
        m_MeFb = new IDGameCenterWrapper.GCFriend(TSingleton<IDFacebookWrapper>.singleton.LocalPlayer);

        if (EventLogInToFBSuccess != null)
        {
            EventLogInToFBSuccess();
        }
		RestartDelayedRetrieve();
    }

    private void EvLoggedToFbFailed(string strError)
    {
        m_bLoggingToFb = false;
        m_bRetrievingFriendsFromFb = false;
        // Reports the current entries once the Game Center side is idle.
        if (!m_bLoggingToGC && !m_bRetrievingFriendsFromGC)
        {
            if (EventRetrieveAllAppFriendsCompleted != null)
            {
                EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
            }
        }
    }

    private void EvFailedRetrieveAppFbFriends(string strError)
    {
        // Clears the fetch flag and, with Game Center idle, reports whatever entries are already
        // held.
        m_bRetrievingFriendsFromFb = false; 
        if (!m_bLoggingToGC && !m_bRetrievingFriendsFromGC)
        {
            if (EventRetrieveAllAppFriendsCompleted != null)
            {
                EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
            }
        }
    }

    private void EvFinishedRetrieveAppFbFriends(Dictionary<string, IDGameCenterWrapper.GCFriend> vFriends)
	{
        m_bRetrievingFriendsFromFb = false;
		// Replaces the whole dictionary with a new one copied from the wrapper's, so later changes
		// to the wrapper's dictionary do not reach it.
		m_vAppFbFriends = new Dictionary<string, IDGameCenterWrapper.GCFriend>(vFriends);

        if (m_MeFb != null && m_vAppFbFriends.ContainsKey(m_MeFb._Id))
        {
            // Refreshes the separate player entry from its fetched counterpart.
            m_MeFb.Init(m_vAppFbFriends[m_MeFb._Id]);
        }

        if (EventFbAppFriendsLoaded != null)
        {
            EventFbAppFriendsLoaded(m_vAppFbFriends);
        }

        // Mirrors the Game Center callback: the merge runs when Game Center entries exist, and the
        // list is reported when they don't.
        if (!m_bLoggingToGC && !m_bRetrievingFriendsFromGC && !m_bRetrievingID)
        {
            if (m_vAppGCFriends.Count > 0)
            {
                RetrieveFBidFromGCFriends();
            }
            else
            {
                if (EventRetrieveAllAppFriendsCompleted != null)
                {
                    EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
                }
            }
        }
    }

    private void EvRetrieveFBidFromGCFriendsCompleted(bool bSuccess, string jSon)
    {
        // Only the flag decides the path; a successful send with an unreadable reply is handled
        // inside the success path.
        if (bSuccess)
        {
            EvRetrieveFBidFromGCFriendsSuccess(jSon);
        }
        else
        {
            EvRetrieveFBidFromGCFriendsFailed("Error!");
        }
    }

    private void EvRetrieveFBidFromGCFriendsSuccess(string jSon)
    {
        //Reset Flag
        m_bRetrievingID = false;
        
        Dictionary<string, System.Object> vAliases = null;
        try
        {
            // The reply is expected as a JSON object that maps Game Center ids to Facebook ids; a
            // parse error or a null result goes to the failure path.
            vAliases = Prime31.Json.decode<Dictionary<string, System.Object>>(jSon);
        }
        catch (Exception ex)
        {
            EvRetrieveFBidFromGCFriendsFailed("EvRetrieveFBidFromGCFriendsSuccess -> " + ex.Message);
            return;
        }

		if (vAliases == null)
		{
			EvRetrieveFBidFromGCFriendsFailed("dic_aliases = null");
			return;
		}		
		
        // check to make sure this player has their own name linked (it's normal to not have it)
        // this makes the syncing resilient to partial failures!
        if(!vAliases.ContainsKey(TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier))
        {
            // send the local db name -> app aliases
            Hashtable tCtx                                              = new Hashtable();
            tCtx["gc"]                                                  = TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier;
            tCtx["fb"]                                                  = TSingleton<IDFacebookWrapper>.singleton.PlayerID;
			
            NetTransporter.SendData(SEND_GC_TO_FB_ID, Prime31.Json.encode(tCtx), null);            
            // add our data to what we received
            vAliases.Add(TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier, TSingleton<IDFacebookWrapper>.singleton.PlayerID);
        }
        // check if our fbid is in the ctx
        else if(vAliases[TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier] as string != TSingleton<IDFacebookWrapper>.singleton.PlayerID)
        {
            vAliases[TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier]   = TSingleton<IDFacebookWrapper>.singleton.PlayerID;
            Hashtable tCtx                                              = new Hashtable();
            tCtx["gc"]                                                  = TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier;
            tCtx["fb"]                                                  = TSingleton<IDFacebookWrapper>.singleton.PlayerID;
            NetTransporter.SendData(SEND_GC_TO_FB_ID, Prime31.Json.encode(tCtx), null);
        }

        string strFbID	= string.Empty;
        string strGCID  = string.Empty;
        Dictionary<string, System.Object>.Enumerator cEnumerator = vAliases.GetEnumerator();

        while (cEnumerator.MoveNext())
        {
            // A value that is not a string becomes null here and is stored as a null link, which
            // ReplaceGCFriendsWithFBFriends skips.
            strFbID = cEnumerator.Current.Value as string;
            strGCID = cEnumerator.Current.Key;

            // Server answers overwrite links already in memory; they are not written to
            // PlayerPrefs here.
            if (!m_vGCidToFbid.ContainsKey(strGCID))
            {
                m_vGCidToFbid.Add(strGCID, strFbID);
            }
            else
            {
                m_vGCidToFbid[strGCID]= strFbID;
            }
        }

        // The merge runs before the report, so listeners see each linked person once, under the
        // Facebook entry.
        ReplaceGCFriendsWithFBFriends();

        if (EventRetrieveAllAppFriendsCompleted != null)
        {
            EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
        }
    }

    /// <summary>
    /// For every link whose two ids both have entries, the higher score is moved to the Facebook
    /// entry and the Game Center entry is removed. For example, Game Center 800 and Facebook 650
    /// leave one Facebook entry scoring 800.
    /// </summary>
    private void ReplaceGCFriendsWithFBFriends()
    {
        string strFbID = string.Empty;
        string strGCID = string.Empty;

        Dictionary<string, string>.Enumerator cEnumerator = m_vGCidToFbid.GetEnumerator();
        while (cEnumerator.MoveNext())
        {
            strFbID = cEnumerator.Current.Value;
            strGCID = cEnumerator.Current.Key;
            if (!string.IsNullOrEmpty(strGCID) && m_vAppGCFriends.ContainsKey(strGCID) && !string.IsNullOrEmpty(strFbID) && m_vAppFbFriends.ContainsKey(strFbID))
            {
                if (m_vAppGCFriends[strGCID]._Value > m_vAppFbFriends[strFbID]._Value)
                {
                    m_vAppFbFriends[strFbID]._Value = m_vAppGCFriends[strGCID]._Value;
                }
                // Removing from m_vAppGCFriends is allowed here because the loop enumerates
                // m_vGCidToFbid, a different dictionary.
                m_vAppGCFriends.Remove(strGCID);
            }
        }
    }

    private void EvRetrieveFBidFromGCFriendsFailed(string strError)
    {
        // Clears the lookup flag first, so fetches and log-ins can run again whatever happens
        // below.
        m_bRetrievingID = false;

        // While logged in to Game Center, the player's own link is stored and sent when missing or
        // changed, and the merge then runs with the links already known.
        if (TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
        {
            if (!m_vGCidToFbid.ContainsKey(TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier)) 
            {
                Hashtable tCtx          = new Hashtable();
                tCtx["gc"]              = TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier;
                tCtx["fb"]              = TSingleton<IDFacebookWrapper>.singleton.PlayerID;
                NetTransporter.SendData(SEND_GC_TO_FB_ID, Prime31.Json.encode(tCtx), null);
                m_vGCidToFbid.Add(TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier, TSingleton<IDFacebookWrapper>.singleton.PlayerID);
            }
            else if (m_vGCidToFbid[TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier] != TSingleton<IDFacebookWrapper>.singleton.PlayerID) 
            {
                m_vGCidToFbid[TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier] = TSingleton<IDFacebookWrapper>.singleton.PlayerID;
                Hashtable tCtx = new Hashtable();
                tCtx["gc"]      = TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier;
                tCtx["fb"]      = TSingleton<IDFacebookWrapper>.singleton.PlayerID;
                NetTransporter.SendData(SEND_GC_TO_FB_ID, Prime31.Json.encode(tCtx), null);
            }
            ReplaceGCFriendsWithFBFriends();
        }

        // The list is reported on every call, whether or not any links were stored or merged.
        if (EventRetrieveAllAppFriendsCompleted != null)
        {
            EventRetrieveAllAppFriendsCompleted(GetSortedAllAppFriends());
        }
    }

    private void EvFbAvatarLoaded(string strFriendID, Texture2D coTexture)
    {
        if (EventFriendAvatarLoaded != null)
        {
            // Passed straight on to the common avatar event.
            EventFriendAvatarLoaded(strFriendID, coTexture);
        }
    }

    public bool HasGCidFBid(string strGCid)
    {
        // Null or empty ids return false without a dictionary lookup.
        return !string.IsNullOrEmpty(strGCid) ? m_vGCidToFbid.ContainsKey(strGCid) : false;
    }

    public string GetGCidToFBid(string strGCid)
    {
        // An unknown id gives an empty string rather than null.
        if (HasGCidFBid(strGCid))
        {
            return m_vGCidToFbid[strGCid];
        }
        return string.Empty;
    }
    #endregion


    #region PRINT_DEBUG
    public void PrintFbFriends()
    {
        // Debug output through MonoBehaviour.print, one line per Facebook entry.
        print("Print Fb Friends !!!!!!!!!!!!!!!!!!!");
        Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator cEnumerator = m_vAppFbFriends.GetEnumerator();
        while (cEnumerator.MoveNext()) 
        {
            print("FB Friend -> id: " + cEnumerator.Current.Value._Id + " Alias: " + cEnumerator.Current.Value._Alias);
        }
    }

    public void PrintGCFriends()
    {
        print("Print GC Friends !!!!!!!!!!!!!!!!!!!");
        Dictionary<string, IDGameCenterWrapper.GCFriend>.Enumerator cEnumerator = m_vAppGCFriends.GetEnumerator();
        while (cEnumerator.MoveNext()) 
        {
            print("GC Friend -> id: " + cEnumerator.Current.Value._Id + " Alias: " + cEnumerator.Current.Value._Alias);
        }
    }

    public void PrintAllFriends()
    {
        print("Print All Friends !!!!!!!!!!!!!!!!!!!");
        // Uses the unsorted combined list, Facebook entries first.
        List<IDGameCenterWrapper.GCFriend> vFriends = GetAllAppFriends();
        for(int nIndex01 = 0; nIndex01 < vFriends.Count; nIndex01++)
        {
            print("Friend -> id: " + vFriends[nIndex01]._Id + " Alias: " + vFriends[nIndex01]._Alias); 
        }
    }

    public void PrintGCToFB()
    {
        print("Print GameCenter ID To FB ID !!!!!!!!!!!!!!!!!!!");
        // Prints every stored link as a Game Center id and its Facebook id.
        Dictionary<string, string>.Enumerator cEnumerator = m_vGCidToFbid.GetEnumerator();
        while (cEnumerator.MoveNext()) 
        {
            print("GC id: " + cEnumerator.Current.Key + " -> FB id: " + cEnumerator.Current.Value);
        }
    }
    #endregion
}
