using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

/// <summary>
/// Facebook Wrapper Class
/// </summary>
public class IDFacebookWrapper_Legacy : TSingleton<IDFacebookWrapper_Legacy> 
{
// PUBLIC MEMBERS
    public static event System.Action<IDGameCenterWrapper.GCFriend> EventAvatarLoaded;
    public static event System.Action<Dictionary<string, IDGameCenterWrapper.GCFriend>> EventAllAvatarsLoaded;
	
	public static event System.Action<Dictionary<string, IDGameCenterWrapper.GCFriend>> EventLeaderboardLoadedSuccess;
	public static event System.Action<string> EventLeaderboardLoadedFailed;
	
	public static event System.Action EventReportScoreCompleted;
	public static event System.Action<string> EventReportScoreFailed;
	
	public static event System.Action EventLoginSuccess;
	public static event System.Action<string> EventLoginFailed;
	public static event System.Action EventLoggedForTheFirstTime;
	
	public const string ICON_URL = "http://www.mygamesite.com/fbicon.png";
	
	public int	_FacebookLogInBonus	=	200;

// PRIVATE MEMBERS	
	private const string	FB_APP_ID					= "YOUR_FACEBOOK_APP_ID";
	
	/// <summary>
	/// -1 means no score is known yet. ReportScore and OnGetScoreComplete only ever raise it.
	/// </summary>
	protected int			m_nBestScore				= -1;
	
	protected bool			m_bRetrievingPlayerScore;

	protected bool			m_bPermissionIsValid;
	private IDGameCenterWrapper.GCFriend		m_Player			= new IDGameCenterWrapper.GCFriend(); 
	
	// Local members
	private Dictionary<string, IDGameCenterWrapper.GCFriend>		m_vFriends			= new Dictionary<string, IDGameCenterWrapper.GCFriend>();

	/// <summary>
	/// LoadAvatar increments leaderboardCount once per finished avatar, and EventAllAvatarsLoaded
	/// fires when it reaches leaderboardTotal.
	/// </summary>
	protected int	leaderboardTotal;
	protected int	leaderboardCount;
		
	protected List<object> currentPermissions;
	
// PUBLIC METHODS	
	public	int				BestScore{get{return m_nBestScore;}}
	public	string			PlayerID{get{return m_Player._Id;}}
	public	string			PlayerName{get{return m_Player._Alias;}}	
	public	Texture2D		PlayerFbAvatar{get{return m_Player._Avatar;}}
	public	IDGameCenterWrapper.GCFriend		LocalPlayer{get{return m_Player;}}
	
	public static bool IsLoggedIn
	{
		get{return FacebookAndroid.isSessionValid();}
	}
	
	/// <summary>
	/// Friends dictionary for friends playing this game, based on friends from database
	/// and returned loaded from GameCenter
	/// </summary>
	/// <returns>The friends dictionary</returns>
	public Dictionary<string, IDGameCenterWrapper.GCFriend> GetFriends()
	{
		// Returns a copy of the dictionary, so callers cannot add or remove entries. The GCFriend
		// objects inside are shared references, because entries are modified in place through the
		// indexer.
		return new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vFriends);
	}
	
// PRIVATE METHODS	
    #region Initialization
	/// <summary>
	/// Awake this instance.
	/// </summary>
    protected override void Awake()
    {
		base.Awake();
		
		if (TSingleton<IDFacebookWrapper_Legacy>.singleton == this)
		{
		}
    }

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
    protected override void OnDestroy()
    {
		if (TSingleton<IDFacebookWrapper_Legacy>.singleton == this)
		{
		}
		
		base.OnDestroy();
    }
	#endregion
	
	#region Facebook public methods
	protected virtual void LoginSuccess()
	{

	}
	
	/// <summary>
	/// Event Delegate Function wich listens to 'reauthorizationSucceededEvent' Event
	/// </summary>
	protected void ReauthSuccess()
	{
		Debug.Log(" *** Facebook >> ReauthSuccess ***  permissionIsValid: " + m_bPermissionIsValid);
	 
		// Passes false so that a reauthorization that still lacks permissions does not immediately
		// start another request.
		CheckPermissions(false);
		
		if (m_bPermissionIsValid == true)
		{
			GetMyScore();
		}
	}

	protected void FireEventLoginSuccess()
	{
		// "LoggedToFb" stays 0 until EvLoggedToFbForTheFirstTime stores 1, so the first-time event
		// fires before EventLoginSuccess and only while the stored flag is 0.
		if (PlayerPrefsWrapper.GetIntSecure("LoggedToFb", 0) == 0)
		{
			EvLoggedToFbForTheFirstTime();
		}
		
		if (EventLoginSuccess != null)
		{
			EventLoginSuccess();
		}
	}
	
	/// <summary>
	/// Event Delegate Function wich listens to 'loginFailedEvent' Event
	/// </summary>
	/// <param name="error">Error.</param>
	protected void EvLogginFailed(P31Error error)
	{
        if (EventLoginFailed != null)
		{
			EventLoginFailed(error.message);
		}
	}
	
	public virtual void Login()
	{
	}
	
	public virtual void Logout()
    {
    }
	
		
	/// <summary>
	/// Checks the permissions.
	/// </summary>
	public virtual bool CheckPermissions(bool requestIfNeeded = true)
	{
		return true;
	}
	
	/// <summary>
	/// Requests the permissions.
	/// </summary>
	public virtual void RequestPermissions()
	{
		Debug.Log(this.GetType() + " >> RequestPermissions");
	}
	
	#region Web Services Facebook API methods
	/// <summary>
	/// Reports the score.
	/// </summary>
	/// <param name="score">Score.</param>
	public void ReportScore(int score)
	{
		if (IsLoggedIn == false)
		{
			return;
		}
		
		// CheckPermissions may start a permission request and return false. The score is then
		// dropped, not queued.
		if (CheckPermissions() == false)
		{
			return;
		}
		
		// The local best only rises, but the score is posted to the server either way.
		if (score > BestScore)
		{
			m_nBestScore	= score;
		}
		
		var resource = "me/scores";
		var postData = new Dictionary<string, object>() { { "score", score.ToString() } };
		
		Facebook.instance.graphRequest(resource, HTTPVerb.POST, postData, EvReportScoreCompleted);
	}
	
	/// <summary>
	/// Callback from Facebook response to Post Score request.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="result">Object.</param>
	protected void EvReportScoreCompleted(string error, object result)
	{
        if (string.IsNullOrEmpty(error))
        {
			if (EventReportScoreCompleted != null)
			{
				EventReportScoreCompleted();
			}
        } else {
			// error
			if (EventReportScoreFailed != null)
			{
				EventReportScoreFailed(error);
			}
        }
	}
	
	/// <summary>
	/// Retrieves the current player score to local use (not server)
	/// </summary>
	public void GetMyScore()
	{
		// The flag blocks overlapping GET requests. It is cleared at the end of OnGetScoreComplete
		// on both the success and error paths.
		if (m_bRetrievingPlayerScore == false)
		{
			m_bRetrievingPlayerScore	= true;
		
			var resource = "me/scores";
			Facebook.instance.graphRequest(resource, HTTPVerb.GET, OnGetScoreComplete);
		}
	}

	/// <summary>
	/// Callback from Facebook response to Get Score request.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="result">Object.</param>
	protected void OnGetScoreComplete(string error, object result)
	{
        if (string.IsNullOrEmpty(error))
        {
			Dictionary<string,object> dict  = result as Dictionary<string,object>;
      
            // Expects a dictionary holding a "data" list. Only the first entry is read, and an
            // empty list still counts as a successful login.
            var data = dict["data"] as List<object>;
            if (data.Count > 0)
            {
				var value = data[0] as Dictionary<string, object>;
				var user = value["user"] as Dictionary<string, object>;
	        
	            // Unboxing requires the stored value to be exactly a long. A boxed int or double
	            // throws InvalidCastException.
	            m_Player._Value = (long)value["score"];
		       	m_Player._Id = user["id"] as string;
		       	m_Player._Alias = user["name"] as string;
		   
		   		if (m_Player._Value > BestScore)
		   		{
		   			// The narrowing cast is unchecked by default, so a score above int.MaxValue
		   			// wraps around.
		   			m_nBestScore	= (int)m_Player._Value;
		   		}		
            }
			
			// Login success is reported only after the score request returns. A request error goes
			// to EventLoginFailed instead.
			FireEventLoginSuccess();
        } else {
			// error
			if (EventLoginFailed != null)
			{
				EventLoginFailed(error);
			}
        }
		
		m_bRetrievingPlayerScore	= false;
	}
	
	/// <summary>
	///  Retrieve self and also app specific friends leaderboard scores
	/// </summary>
	public void GetLeaderBoard()
	{	        
        if (IsLoggedIn == true)
        {
			var resource = "/" + FB_APP_ID + "/scores";
            Facebook.instance.graphRequest(resource, OnLeaderboardComplete);

        }
	}

	/// <summary>
	/// Callback from Facebook response to Leaderboard request.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="result">Object.</param>
	protected void OnLeaderboardComplete(string error, object result)
	{
        if (string.IsNullOrEmpty(error))
        {
			Dictionary<string,object> dict  = result as Dictionary<string,object>;
            var data = dict["data"] as List<object>;
			
			// With an empty list the total is 0 and no avatar loads start, so
			// EventAllAvatarsLoaded does not fire for this response.
			leaderboardTotal	= data.Count;
			leaderboardCount	= 0;
			
			for (int i = 0; i < data.Count; i++)
			{
				var value = data[i] as Dictionary<string, object>;
				var user = value["user"] as Dictionary<string, object>;
				string id = user["id"] as string;
			     
				// Existing friends are updated in place, so holders of a GCFriend see the new
				// values. Every entry, new or old, reloads its avatar.
				if (m_vFriends.ContainsKey(id) == false)
				{
					IDGameCenterWrapper.GCFriend cFriend	= new IDGameCenterWrapper.GCFriend();
					
					cFriend._Value = (long)value["score"];
					cFriend._Id = id;
					cFriend._Alias = user["name"] as string;
					cFriend._AvatarPath = "http://graph.facebook.com/"+ cFriend._Id + "/picture?width=128&height=128";
					
					m_vFriends.Add(id, cFriend);
					
					StartCoroutine(LoadAvatar(cFriend));
				} else {
					m_vFriends[id]._Value	= (long)value["score"];
					m_vFriends[id]._Alias = user["name"] as string;
					m_vFriends[id]._AvatarPath = "http://graph.facebook.com/"+ m_vFriends[id]._Id + "/picture?width=128&height=128";
					
					StartCoroutine(LoadAvatar(m_vFriends[id]));
				}
			}
			
			if (EventLeaderboardLoadedSuccess != null)
			{
				// Passes the internal dictionary itself, not a copy.
				EventLeaderboardLoadedSuccess(m_vFriends);
			}
        } else {
			// error
			if (EventLeaderboardLoadedFailed != null)
			{
				EventLeaderboardLoadedFailed(error);
			}
        }
	}
	
	/// <summary>
	/// Callback from Web Load request to load texture.
	/// </summary>
	/// <returns>Enumerator.</returns>
	/// <param name="cFbFriend">Friend to load texture.</param>
	protected IEnumerator LoadAvatar(IDGameCenterWrapper.GCFriend cFbFriend)
	{
		var loader = new WWW(cFbFriend._AvatarPath);
       
		// Yielding a WWW suspends the coroutine until the download finishes, so the loop below
		// only runs if it is still not done.
		yield return (loader);
		
        // Handle when the webloader takes too long.
        float elapsedTime = 0;
        while (!loader.isDone)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= 4.0f)
            {
            	break;
            }
            yield return null;
        }
		
		cFbFriend._Avatar = loader.texture;
		
		if (EventAvatarLoaded != null)
		{
			EventAvatarLoaded(cFbFriend);
		}
       	
		// A second leaderboard response resets the count to 0 while coroutines from the earlier
		// one may still increment it.
		if (++leaderboardCount >= leaderboardTotal)
		{
			if (EventAllAvatarsLoaded != null)
			{
				EventAllAvatarsLoaded(m_vFriends);
			}
		}
	}
	
    /// <summary>
    /// Posts the score to wall.
    /// </summary>
    /// <param name="score">Score.</param>
    public virtual void PostScoreToWall(int score)
    {
    }
	
    /// <summary>
    /// Invites the player.
    /// </summary>
    public virtual void InvitePlayer()
    {
    }
	#endregion

	#region Friends and first login
	/// <summary>
	/// Get app specific friends avatars
	/// </summary>
	/// <returns>The app fase friends.</returns>
	public Dictionary<string, IDGameCenterWrapper.GCFriend> GetAppFbFriends()
	{
		return new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vFriends);
	}	

	protected void EvLoggedToFbForTheFirstTime()
	{
		// The flag is stored before the event is raised, so handlers that read it already see 1.
		PlayerPrefsWrapper.SetIntSecure("LoggedToFb", 1);
		
		if (EventLoggedForTheFirstTime != null)
		{
			EventLoggedForTheFirstTime();
		}
	}
	#endregion
	#endregion
}
