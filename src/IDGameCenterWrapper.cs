using System;
using System.Collections.Generic;

using UnityEngine;

#if UNITY_ANDROID
using Prime31;
#endif

/// <summary>
/// Base of the platform game-service wrappers (Google Play, GameCenter): keeps the friends, scores
/// and achievements caches and raises the static events; the platform subclass talks to its plugin.
/// </summary>
public class IDGameCenterWrapper : TSingleton<IDGameCenterWrapper>
{
	/// <summary>
	/// A player of the game service: a friend, a leaderboard entry or the local player.
	/// </summary>
	public class GCFriend
	{
		public bool			_IsFriend;
		public string		_Id					= string.Empty;
		public string		_Alias				= string.Empty;
		public string		_AvatarPath			= string.Empty;
		public string		_AvartarStoragePath	= string.Empty;
		public Texture2D	_Avatar;
		public long			_Value;
		public int			_Rank;

		public GCFriend()
		{
		}

		public GCFriend(GCFriend cFriend)
		{
			Init(cFriend);
		}

		public GCFriend(bool bIsFriend, string strId, string strAlias, string strAvatarPath)
		{
			_IsFriend	= bIsFriend;
			_Id			= strId;
			_Alias		= strAlias;
			_AvatarPath	= strAvatarPath;
		}

		public GCFriend(bool bIsFriend, string strId, string strAlias, string strAvatarPath, int nValue, int nRank)
			: this(bIsFriend, strId, strAlias, strAvatarPath)
		{
			_Value	= nValue;
			_Rank	= nRank;
		}

		public void Init(GCFriend cFriend)
		{
			_IsFriend			= cFriend._IsFriend;
			_Id					= cFriend._Id;
			_Alias				= cFriend._Alias;
			_AvatarPath			= cFriend._AvatarPath;
			_AvartarStoragePath	= cFriend._AvartarStoragePath;
			_Avatar				= cFriend._Avatar;
			_Value				= cFriend._Value;
			_Rank				= cFriend._Rank;
		}

		#if UNITY_ANDROID
		public GCFriend(GPGScore cScore)
		{
			Init(cScore);
		}

		public void Init(GPGScore cScore)
		{
			_IsFriend	= true;
			_Id			= cScore.playerId;
			_Alias		= cScore.displayName;
			_AvatarPath	= cScore.avatarUrl;
			_Value		= cScore.value;
			_Rank		= cScore.rank;
		}
		#endif
	}

	public static event Action										EventLogInSuccess;
	public static event Action<string>								EventLogInFailed;
	public static event Action										EventLogOutCompleted;
	public static event Action<string>								EventLoadUserAvatarSuccess;
	public static event Action										EventNoAppFriendsRetrieved;
	public static event Action<string, Dictionary<string, GCFriend>>	EventRetrieveAppFriendsSuccess;
	public static event Action<string>								EventRetrieveAppFriendsFailed;
	public static event Action<Dictionary<string, GCFriend>>		EventRetrieveFriendsSuccess;
	public static event Action<Dictionary<string, GCFriend>>		EventRetrieveUsersDataSuccess;
	public static event Action<string>								EventReportScoreSuccess;
	public static event Action<string>								EventReportScoreFailed;

	protected bool	m_bIsLoggingIn;

	protected Dictionary<string, GCFriend>							m_vFriends				= new Dictionary<string, GCFriend>();
	protected Dictionary<string, Dictionary<string, GCFriend>>		m_vAppFriends			= new Dictionary<string, Dictionary<string, GCFriend>>();
	protected Dictionary<string, long>								m_vCashedLeaderboards	= new Dictionary<string, long>();
	protected Dictionary<string, float>								m_vCashedAchievements	= new Dictionary<string, float>();
	protected Dictionary<string, float>								m_vCompletedAchievements	= new Dictionary<string, float>();

	protected Action			m_LoginCallback;
	protected Action<string>	m_LoginCallback_string;
	protected string			m_strLoginCallback_val;

	public virtual string ServiceName		{ get { return string.Empty; } }
	public virtual string ShortServiceName	{ get { return string.Empty; } }
	public virtual string PlayerIdentifier	{ get { return string.Empty; } }
	public virtual string PlayerAlias		{ get { return string.Empty; } }
	public virtual bool IsLoggedIn			{ get { return false; } }

	public bool IsLoggingIn
	{
		get { return m_bIsLoggingIn; }
	}

	/// <summary>
	/// A panel asked for while logged out logs in first, unless a log-in is already running.
	/// </summary>
	protected bool IsServiceReady
	{
		get { return !m_bIsLoggingIn; }
	}

	public virtual void LoadProfilePhotoForLocalPlayer() {}
	public virtual void LogIn() {}
	public virtual void LogOut() {}
	public virtual void RetrieveFriends(bool bLoadProfileImages, bool bLoadLargeProfileImages) {}
	public virtual void RetrieveAppFriends(string strLeaderboardID) {}
	public virtual void RetrieveUsersData(string[] strPlayerIdArray, bool bLoadProfileImages, bool bLoadLargeProfileImages) {}
	public virtual void ReleaseAvatars() {}

	public virtual Texture2D GetUserAvatar(string strUserID)
	{
		GCFriend cFriend = GetFriend(strUserID);
		return cFriend != null ? cFriend._Avatar : null;
	}

	public virtual void ReportScore(long lScore, string strLeaderboardName, bool bReportOnFacebook)
	{
		CacheScore(lScore, strLeaderboardName);
	}

	public virtual void SubmitCachedScores() {}
	public virtual void RetrieveLocalPlayerScore(string strLeaderboardID, bool bOnlyFriends) {}
	public virtual void RetrieveUserScore(string strLeaderboardID, string strUserID) {}
	public virtual void RetrieveUsersScores(string[] strPlayerIdArray, string strLeaderboardId) {}

	public virtual void ReportAchievement(string strAchievementID)
	{
		ReportAchievement(strAchievementID, 100.0f);
	}

	public virtual void ReportAchievement(string strAchievementID, float fPercent)
	{
		CacheAchievement(strAchievementID, fPercent);
	}

	public virtual void ResetAchievements() {}
	public virtual void IssueScoreChallenge(int nScore, int nContext, string strLeaderboardId, string[] tPlayerIds, string strMessage) {}
	public virtual void ShowPanelLeaderboard() {}
	public virtual void ShowPanelLeaderboard(string strLeaderboardID) {}
	public virtual void ShowPanelAchievements() {}
	public virtual void ShowPanel() {}
	public virtual void RetrieveAliases(string[] tPlayersID) {}

	protected virtual void SubmitCachedAchievements() {}
	protected virtual void SendGCAlias() {}

	/// <summary>
	/// Sends the tournament score to the game's own leaderboard of the running tournament.
	/// </summary>
	public void ReportTournamentScore(int nScore)
	{
		if (Tournament.singleton != null)
		{
			IDLeaderboards.reportScore(nScore, "Tournament" + Tournament.singleton.LevelID(), PlayerIdentifier, EvReportTournamentScoreCompleted);
		}
	}

	private void EvReportTournamentScoreCompleted(bool bSuccess, string strResult)
	{
		if (bSuccess)
		{
			FireEventReportScoreSuccess("Tournament");
		}
		else
		{
			FireEventReportScoreFailed(strResult);
		}
	}

	/// <summary>
	/// Ends a log-in: sends what was cached while logged out and runs the action that asked for it.
	/// </summary>
	protected void EvLogInSuccess()
	{
		m_bIsLoggingIn = false;
		SubmitCachedScores();
		SubmitCachedAchievements();

		if (EventLogInSuccess != null)
		{
			EventLogInSuccess();
		}

		Action callback = m_LoginCallback;
		Action<string> callbackString = m_LoginCallback_string;
		m_LoginCallback = null;
		m_LoginCallback_string = null;
		if (callback != null)
		{
			callback();
		}
		if (callbackString != null)
		{
			callbackString(m_strLoginCallback_val);
		}
	}

	protected virtual void EvPlayerLogInFailed(string strError)
	{
		m_bIsLoggingIn = false;
		m_LoginCallback = null;
		m_LoginCallback_string = null;

		if (EventLogInFailed != null)
		{
			EventLogInFailed(strError);
		}
	}

	protected void CacheScore(long lScore, string strLeaderboardName)
	{
		long lCached;
		if (!m_vCashedLeaderboards.TryGetValue(strLeaderboardName, out lCached) || lCached < lScore)
		{
			m_vCashedLeaderboards[strLeaderboardName] = lScore;
		}
	}

	protected void CacheAchievement(string strAchievementID, float fPercent)
	{
		float fCached;
		if (!m_vCashedAchievements.TryGetValue(strAchievementID, out fCached) || fCached < fPercent)
		{
			m_vCashedAchievements[strAchievementID] = fPercent;
		}
	}

	protected GCFriend GetFriend(string strUserID)
	{
		GCFriend cFriend = null;
		if (!string.IsNullOrEmpty(strUserID))
		{
			m_vFriends.TryGetValue(strUserID, out cFriend);
		}
		return cFriend;
	}

	/// <summary>
	/// The server's answer to RetrieveAliases: a JSON object of player id to alias.
	/// </summary>
	protected void EvRetrieveAliasesCompleted(bool bSuccess, string strJson)
	{
		if (bSuccess && !string.IsNullOrEmpty(strJson))
		{
			Dictionary<string, object> vAliases = Prime31.Json.decode(strJson) as Dictionary<string, object>;
			if (vAliases != null)
			{
				foreach (KeyValuePair<string, object> item in vAliases)
				{
					GCFriend cFriend = GetFriend(item.Key);
					if (cFriend != null && item.Value != null)
					{
						cFriend._Alias = item.Value.ToString();
					}
				}
			}
		}
	}

	protected void FireEventLogOutCompleted()
	{
		if (EventLogOutCompleted != null)
		{
			EventLogOutCompleted();
		}
	}

	protected void FireEventRetrieveAppFriendsSuccess(string strLeaderboardID, Dictionary<string, GCFriend> vFriends)
	{
		if (EventRetrieveAppFriendsSuccess != null)
		{
			EventRetrieveAppFriendsSuccess(strLeaderboardID, vFriends);
		}
	}

	protected void FireEventNoAppFriendsRetrieved()
	{
		if (EventNoAppFriendsRetrieved != null)
		{
			EventNoAppFriendsRetrieved();
		}
	}

	protected void FireEventRetrieveFriendsSuccess(Dictionary<string, GCFriend> vFriends)
	{
		if (EventRetrieveFriendsSuccess != null)
		{
			EventRetrieveFriendsSuccess(vFriends);
		}
	}

	protected void FireEventRetrieveUsersDataSuccess(Dictionary<string, GCFriend> vData)
	{
		if (EventRetrieveUsersDataSuccess != null)
		{
			EventRetrieveUsersDataSuccess(vData);
		}
	}

	protected void FireEventLoadUserAvatarSuccess(string strPlayerID)
	{
		if (EventLoadUserAvatarSuccess != null)
		{
			EventLoadUserAvatarSuccess(strPlayerID);
		}
	}

	protected void FireEventReportScoreSuccess(string strLeaderboardID)
	{
		if (EventReportScoreSuccess != null)
		{
			EventReportScoreSuccess(strLeaderboardID);
		}
	}

	protected void FireEventReportScoreFailed(string strError)
	{
		if (EventReportScoreFailed != null)
		{
			EventReportScoreFailed(strError);
		}
	}
}
