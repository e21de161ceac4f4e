/*
 * Tracks, per stage and difficulty, how often the player has died. When such a stage is completed
 * after at least one death, it sends a news record about it to each app friend. The death counts
 * ("News") and a queue of received news strings ("NewsQueue") persist as JSON through
 * PlayerPrefsWrapper. Start restores both and then requests news, whose reply is appended to the
 * queue. getNextNews hands out one random readable entry and removes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// JSON record of one news item: sender uid, type, stage, difficulty and death count.
/// </summary>
public class cNewsData
{
    public string
        uid;
    public int
        typ,
        s,
        d,
        n;
}

public class GameNews : MonoBehaviour
{
    public static GameNews
        singleton;

    /// <summary>
    /// Keys such as "S2D1D" map to death counts. The field becomes null after an unreadable stored
    /// value, which turns off all tracking for the session.
    /// </summary>
    Dictionary<string, object>
        entries = new Dictionary<string, object>();

    List<string>
        news_queue = new List<string>();

    private void Awake()
    {
        singleton = this;
    }

    private void Start()
    {
        // The queue is restored before the request goes out.
        LoadPlayerData();
        LoadQueue();
        DownloadNews();
    }
    
    private void OnEnable()
    {
        Stage.EventGameOver += EvGameOver;
        Stage.EventGameCompleted += EvGameCompleted;
    }
    
    private void OnDisable()
    {
        Stage.EventGameOver -= EvGameOver;
        Stage.EventGameCompleted -= EvGameCompleted;
    }

    private void InitEmpty()
    {
        // Covers stages 1–4 and 7–8 at difficulties 1–3; EvGameOver only counts keys that already
        // exist, so other stages are never tracked.
        entries.Add("S1D1D", 0);
        entries.Add("S1D2D", 0);
        entries.Add("S1D3D", 0);
        entries.Add("S2D1D", 0);
        entries.Add("S2D2D", 0);
        entries.Add("S2D3D", 0);
        entries.Add("S3D1D", 0);
        entries.Add("S3D2D", 0);
        entries.Add("S3D3D", 0);
        entries.Add("S4D1D", 0);
        entries.Add("S4D2D", 0);
        entries.Add("S4D3D", 0);
        entries.Add("S7D1D", 0);
        entries.Add("S7D2D", 0);
        entries.Add("S7D3D", 0);
        entries.Add("S8D1D", 0);
        entries.Add("S8D2D", 0);
        entries.Add("S8D3D", 0);
    }

    void LoadQueue()
    {
        if (PlayerPrefsWrapper.HasKey("NewsQueue"))
        {
            try
            {
                news_queue = Prime31.Json.decode<List<string>>(PlayerPrefsWrapper.GetString("NewsQueue", ""));
            }
            catch (System.Exception)
            {
            }

            // A decode failure leaves the previous queue in place. Only a decoded null clears the
            // stored key, and then the queue starts empty.
            if (news_queue == null)
            {
                PlayerPrefsWrapper.DeleteKey("NewsQueue");
                news_queue = new List<string>();
            }
            else
            {
            }
        }
    }

    void SaveQueue()
    {
        string json = Prime31.Json.encode(news_queue);
        PlayerPrefsWrapper.SetString("NewsQueue",json);
    }

    void LoadPlayerData()
    {
        if (PlayerPrefsWrapper.HasKey("News") )
        {
            string str = PlayerPrefsWrapper.GetString("News", "");
            entries = Prime31.Json.decode(str) as Dictionary<string, object>;

            // The stored key is deleted while entries stays null, so the next run starts again
            // from InitEmpty.
            if (entries == null)
            {
                PlayerPrefsWrapper.DeleteKey("News");
            }
        }
        else
        {
            InitEmpty();
        }
    }

    void SavePlayerData()
    {
        if (entries == null)
            return;

        string json = Prime31.Json.encode(entries);
        PlayerPrefsWrapper.SetString("News", json);
    }

    void EvGameOver()
    {
        int d = 0;

        // The difficulty index is shifted by one, so index 0 on stage 2 builds "S2D1D".
        d = ((int) GameSettings.SelectedDifficulty + 1);

        // Stage died statistics
        string name = string.Format("S{0}D{1}D",
                                        GameSettings.SelectedStage,
                                        d);

        if (entries == null)
            return;

        int died = 0;

        if (entries.ContainsKey(name))
        {
            // Reading through ToString and TryParse accepts both the int put in by InitEmpty and
            // the value the JSON decoder returned; an unparseable value is left as it is.
            if (int.TryParse(entries[name].ToString(),out died))
            {
                died++;
                entries[name] = died;
            }
        }

        SavePlayerData();
    }

    public void DownloadNews()
    {
        if ( NetConfig.News )
        {
            Hashtable hs = new Hashtable();

            // The reply is handled by EvGetNewsComplete.
            hs.Add("uid", IDSocial.singleton.ID());
            NetTransporter.SendData("get_news", Prime31.Json.encode(hs), EvGetNewsComplete);
        }
    }

    void EvGameCompleted()
    {
        int d = 0;

        d = ((int) GameSettings.SelectedDifficulty + 1);

        if (entries == null)
            return;

        string name = string.Format("S{0}D{1}D",
            GameSettings.SelectedStage,
            d);

        if (entries.ContainsKey(name))
        {
            int died = 0;

            if ( !int.TryParse(entries[name].ToString(), out died) )
                return;

            // send news if died more than 1st time

            List<IDGameCenterWrapper.GCFriend> f = FriendsManager.singleton.GetSortedAllAppFriends();
            // send news
            if (f == null || f.Count == 0)
                return;

            // Removing the key ends tracking for this stage and difficulty, so later deaths are
            // not counted and later completions send nothing.
            entries.Remove(name);

            if (died > 0)
            {
                Dictionary<string, string> news = new Dictionary<string, string>();

                string uid = IDSocial.singleton.ID();

                cNewsData nd = new cNewsData();
                
                nd.uid = uid;
                nd.typ = 0;
                nd.s = GameSettings.SelectedStage;
                nd.d = d;
                nd.n = died;

                string myuid = IDSocial.singleton.ID();

                // One entry per friend other than the player, keyed "news:" + friend id + ":" +
                // own id, each holding the same record.
                for (int fi = 0; fi!=f.Count; fi++)
                {
                    if ( f[fi]._Id != myuid )
                        news.Add("news:" + f[fi]._Id + ":" + (uid), Prime31.Json.encode(nd));
                }

                if ( NetConfig.News )
                {
                    NetTransporter.SendData("send_news", Prime31.Json.encode(news), null);
                }
            }
            
            // Saved even when the count is 0, so the removal persists.
            SavePlayerData();
        }
    }

    void EvGetNewsComplete(bool ok, string data)
    {
        if (!ok)
            return;
        
        if (data == "empty")
            return;
        
        // The first reply ever received only sets the flag and is discarded.
        if (!PlayerPrefsWrapper.HasKey("NewsFirstTime"))
        {
            PlayerPrefsWrapper.SetInt("NewsFirstTime",1);
            return;
        }
        
        List<string> list = null;
        
        try
        {
            list = Prime31.Json.decode<List<string>>(data);
        }
        catch (System.Exception)
        {
        }
        
        if (list == null)
            return;
        
        // Appended without any check for duplicates.
        for (int i=0; i!=list.Count; i++)
        {
            news_queue.Add(list[i]);
        }
        
        SaveQueue();
    }

    public cNewsData getNextNews()
    {
        if (news_queue != null && news_queue.Count > 0)
        {
            List<string> tmp = new List<string>();

            // Collects entries of type 0 or 1; entries of other types, or that decode to null,
            // stay queued but are never returned.
            for (int i=0; i!=news_queue.Count; i++)
            {
                cNewsData n = null;

                try
                {
                    n = Prime31.Json.decode<cNewsData>(news_queue[i]);
                }
                catch (System.Exception)
                {
                    // One entry that fails to decode stops the whole call; it is dropped from the
                    // queue, so later calls go on to the others.
                    news_queue.RemoveAt(i);
                    SaveQueue();
                    return null;
                }

                if (n != null)
                {
                    if (n.typ == 0)
                    {
                        tmp.Add(news_queue[i]);
                    }

                    if (n.typ == 1)
                    {
                        tmp.Add(news_queue[i]);
                    }
                }
            }

            if (tmp.Count == 0)
                return null;

            // Random.Range with ints excludes the upper bound, so every index in tmp can be
            // picked.
            int r = Random.Range(0,tmp.Count);
            string s = tmp[r];

            cNewsData n2 = null;

            try
            {
                n2 = Prime31.Json.decode<cNewsData>(s);
            }
            catch (System.Exception)
            {
                return null;
            }

            // Remove drops only the first equal string, so a duplicated entry is handed out once
            // per copy.
            news_queue.Remove(s);
            SaveQueue();

            if (n2 != null)
                return n2;
        }

        return null;
    }
}
