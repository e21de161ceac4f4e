// Stand-in for the Prime31 Play Game Services plugin (Android), PlayGameServices: signs in one local
// player; the scores, achievements and cloud slots the game sends are kept in memory and read back
// (loadScoresForLeaderboard, unlockAchievement's "newly unlocked", loadCloudDataForKey). Friends are
// the scores the host supplies through SetFriendScores or the STUB_FRIENDS file (FriendsFile; none by
// default). Answers come through
// GPGManager's events in the frame loop, after the call; the service's own screens are logged.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common;
using Prime31;
using UnityEngine;

/// <summary>Calls into Google Play Game Services.</summary>
public static class PlayGameServices
{
	const string LOCAL_PLAYER_ID = "local-player";
	const string LOCAL_PLAYER_NAME = "Local Player";
	const string NOT_SIGNED_IN = "Not signed in to Google Play Game Services";

	internal static bool ms_bSignedIn;
	internal static readonly Dictionary<string, long> ms_vScores = new Dictionary<string, long>();
	internal static readonly List<string> ms_vAchievements = new List<string>();
	internal static readonly Dictionary<int, string> ms_vCloud = new Dictionary<int, string>();
	internal static readonly List<GPGScore> ms_vFriendScores = new List<GPGScore>();

	/// <summary>Host side: the friends' scores the social leaderboards list (each names its leaderboard and friend).</summary>
	public static void SetFriendScores(params GPGScore[] scores)
	{
		ms_vFriendScores.Clear();
		ms_vFriendScores.AddRange(scores);
	}

	/// <summary>Test hook: the achievements unlocked so far.</summary>
	public static ReadOnlyCollection<string> UnlockedAchievements
	{
		get { return ms_vAchievements.AsReadOnly(); }
	}

	public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
	{
	}

	public static bool isSignedIn()
	{
		return ms_bSignedIn;
	}

	public static void authenticate()
	{
		PluginDispatcher.Post(delegate
		{
			ms_bSignedIn = true;
			List<System.Text.Json.JsonElement> vFriends = FriendsFile.Load("playgames");
			if (vFriends != null)
			{
				ms_vFriendScores.Clear();
				foreach (System.Text.Json.JsonElement f in vFriends)
				{
					ms_vFriendScores.Add(NewScore(f.GetProperty("leaderboard").GetString(), f.GetProperty("id").GetString(), f.GetProperty("name").GetString(), string.Empty, f.GetProperty("score").GetInt64()));
				}
			}
			GPGManager.FireAuthenticationSucceeded(LOCAL_PLAYER_ID);
		});
	}

	public static void signOut()
	{
		ms_bSignedIn = false;
	}

	/// <summary>The signed-in player, or null.</summary>
	public static GPGPlayerInfo getLocalPlayerInfo()
	{
		return ms_bSignedIn ? NewPlayerInfo(LOCAL_PLAYER_ID, LOCAL_PLAYER_NAME, string.Empty) : null;
	}

	public static void loadPlayer(string playerId)
	{
		PluginDispatcher.Post(delegate
		{
			GPGPlayerInfo info = null;
			if (playerId == LOCAL_PLAYER_ID)
			{
				info = NewPlayerInfo(LOCAL_PLAYER_ID, LOCAL_PLAYER_NAME, string.Empty);
			}
			foreach (GPGScore score in ms_vFriendScores)
			{
				if (score.playerId == playerId)
				{
					info = NewPlayerInfo(score.playerId, score.displayName, score.avatarUrl);
				}
			}
			GPGManager.FireLoadPlayerCompleted(info, info == null ? "Player " + playerId + " not found" : null);
		});
	}

	/// <summary>The leaderboard's scores (the local player's and the friends'), best first.</summary>
	public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow)
	{
		PluginDispatcher.Post(delegate
		{
			if (!ms_bSignedIn)
			{
				GPGManager.FireLoadScoresFailed(leaderboardId, NOT_SIGNED_IN);
				return;
			}
			List<GPGScore> vScores = new List<GPGScore>();
			long lScore;
			if (ms_vScores.TryGetValue(leaderboardId, out lScore))
			{
				vScores.Add(NewScore(leaderboardId, LOCAL_PLAYER_ID, LOCAL_PLAYER_NAME, string.Empty, lScore));
			}
			foreach (GPGScore score in ms_vFriendScores)
			{
				if (score.leaderboardId == leaderboardId)
				{
					vScores.Add(NewScore(leaderboardId, score.playerId, score.displayName, score.avatarUrl, score.value));
				}
			}
			vScores.Sort((a, b) => b.value.CompareTo(a.value));
			for (int i = 0; i < vScores.Count; i++)
			{
				vScores[i].rank = i + 1;
			}
			GPGManager.FireLoadScoresSucceeded(vScores);
		});
	}

	/// <summary>Sends a score; the leaderboard keeps the player's best.</summary>
	public static void submitScore(string leaderboardId, long score)
	{
		PluginDispatcher.Post(delegate
		{
			if (!ms_bSignedIn)
			{
				GPGManager.FireSubmitScoreFailed(leaderboardId, NOT_SIGNED_IN);
				return;
			}
			long lBest;
			if (!ms_vScores.TryGetValue(leaderboardId, out lBest) || score > lBest)
			{
				ms_vScores[leaderboardId] = score;
			}
			Dictionary<string, object> vExtraData = new Dictionary<string, object>();
			vExtraData["score"] = score;
			GPGManager.FireSubmitScoreSucceeded(leaderboardId, vExtraData);
		});
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		PluginDispatcher.Post(delegate
		{
			if (!ms_bSignedIn)
			{
				Debug.Log("[Play Games] unlockAchievement " + achievementId + ": " + NOT_SIGNED_IN);
				return;
			}
			bool bNewlyUnlocked = !ms_vAchievements.Contains(achievementId);
			if (bNewlyUnlocked)
			{
				ms_vAchievements.Add(achievementId);
			}
			GPGManager.FireUnlockAchievementSucceeded(achievementId, bNewlyUnlocked);
		});
	}

	public static void showLeaderboards()
	{
		Debug.Log("[Play Games] leaderboards screen");
	}

	public static void showLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope)
	{
		Debug.Log("[Play Games] leaderboard screen: " + leaderboardId);
	}

	public static void showAchievements()
	{
		Debug.Log("[Play Games] achievements screen");
	}

	/// <summary>Writes the cloud slot of this key.</summary>
	public static void setStateData(string data, int key)
	{
		PluginDispatcher.Post(delegate
		{
			if (!ms_bSignedIn)
			{
				GPGManager.FireUpdateCloudDataForKeyFailed(NOT_SIGNED_IN);
				return;
			}
			ms_vCloud[key] = data;
			GPGManager.FireUpdateCloudDataForKeySucceeded(key, data);
		});
	}

	/// <summary>Reads the cloud slot of this key.</summary>
	public static void loadCloudDataForKey(int key, bool useRemoteDataForConflictResolution)
	{
		PluginDispatcher.Post(delegate
		{
			string data;
			if (!ms_bSignedIn)
			{
				GPGManager.FireLoadCloudDataForKeyFailed(NOT_SIGNED_IN);
			}
			else if (ms_vCloud.TryGetValue(key, out data))
			{
				GPGManager.FireLoadCloudDataForKeySucceeded(key, data);
			}
			else
			{
				GPGManager.FireLoadCloudDataForKeyFailed("No cloud data for key " + key);
			}
		});
	}

	static GPGPlayerInfo NewPlayerInfo(string playerId, string name, string avatarUrl)
	{
		GPGPlayerInfo info = new GPGPlayerInfo();
		info.playerId = playerId;
		info.name = name;
		info.avatarUrl = avatarUrl;
		return info;
	}

	static GPGScore NewScore(string leaderboardId, string playerId, string displayName, string avatarUrl, long value)
	{
		GPGScore score = new GPGScore();
		score.leaderboardId = leaderboardId;
		score.playerId = playerId;
		score.displayName = displayName;
		score.avatarUrl = avatarUrl;
		score.value = value;
		return score;
	}
}
