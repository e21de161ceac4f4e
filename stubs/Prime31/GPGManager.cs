// Stand-in for the Prime31 Play Game Services plugin (Android), GPGManager: the events through which
// the calls of PlayGameServices answer.
using System;
using System.Collections.Generic;
using Prime31;

/// <summary>The Play Game Services plugin's answers.</summary>
public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	/// <summary>
	/// Nothing in this class raises authenticationFailedEvent or userSignedOutEvent, so their
	/// handlers never run in this stub, unlike the plugin, which raises the first when a sign-in
	/// fails.
	/// </summary>
	public static event Action<string> authenticationFailedEvent;
	public static event Action userSignedOutEvent;
	public static event Action<List<GPGScore>> loadScoresSucceededEvent;
	public static event Action<string, string> loadScoresFailedEvent;
	public static event Action<GPGPlayerInfo, string> loadPlayerCompletedEvent;
	public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
	public static event Action<string, string> submitScoreFailedEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<int, string> loadCloudDataForKeySucceededEvent;
	public static event Action<string> loadCloudDataForKeyFailedEvent;
	public static event Action<int, string> updateCloudDataForKeySucceededEvent;
	public static event Action<string> updateCloudDataForKeyFailedEvent;

	/// <summary>
	/// The Fire methods raise the events directly from C#, whereas the plugin gets its answers as
	/// messages from its Java side.
	/// </summary>
	internal static void FireAuthenticationSucceeded(string playerId)
	{
		if (authenticationSucceededEvent != null)
		{
			authenticationSucceededEvent(playerId);
		}
	}

	internal static void FireLoadScoresSucceeded(List<GPGScore> scores)
	{
		if (loadScoresSucceededEvent != null)
		{
			loadScoresSucceededEvent(scores);
		}
	}

	internal static void FireLoadScoresFailed(string leaderboardId, string error)
	{
		if (loadScoresFailedEvent != null)
		{
			loadScoresFailedEvent(leaderboardId, error);
		}
	}

	internal static void FireLoadPlayerCompleted(GPGPlayerInfo playerInfo, string error)
	{
		if (loadPlayerCompletedEvent != null)
		{
			loadPlayerCompletedEvent(playerInfo, error);
		}
	}

	internal static void FireSubmitScoreSucceeded(string leaderboardId, Dictionary<string, object> extraData)
	{
		if (submitScoreSucceededEvent != null)
		{
			submitScoreSucceededEvent(leaderboardId, extraData);
		}
	}

	internal static void FireSubmitScoreFailed(string leaderboardId, string error)
	{
		if (submitScoreFailedEvent != null)
		{
			submitScoreFailedEvent(leaderboardId, error);
		}
	}

	internal static void FireUnlockAchievementSucceeded(string achievementId, bool newlyUnlocked)
	{
		if (unlockAchievementSucceededEvent != null)
		{
			unlockAchievementSucceededEvent(achievementId, newlyUnlocked);
		}
	}

	internal static void FireLoadCloudDataForKeySucceeded(int key, string data)
	{
		if (loadCloudDataForKeySucceededEvent != null)
		{
			loadCloudDataForKeySucceededEvent(key, data);
		}
	}

	internal static void FireLoadCloudDataForKeyFailed(string error)
	{
		if (loadCloudDataForKeyFailedEvent != null)
		{
			loadCloudDataForKeyFailedEvent(error);
		}
	}

	internal static void FireUpdateCloudDataForKeySucceeded(int key, string data)
	{
		if (updateCloudDataForKeySucceededEvent != null)
		{
			updateCloudDataForKeySucceededEvent(key, data);
		}
	}

	internal static void FireUpdateCloudDataForKeyFailed(string error)
	{
		if (updateCloudDataForKeyFailedEvent != null)
		{
			updateCloudDataForKeyFailedEvent(error);
		}
	}
}
