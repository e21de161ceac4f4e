using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The game's own leaderboards on its server: the scores of a list of players and the reporting of
/// the player's score. The answers go to the callback as (success, answer text).
/// </summary>
public static class IDLeaderboards
{
	/// <summary>
	/// jsonIds is the JSON list of player IDs whose scores are wanted.
	/// </summary>
	public static void getScore(string strLeaderboardID, string jsonIds, Action<bool, string> onDone)
	{
		Dictionary<string, object> vData = new Dictionary<string, object>();
		vData.Add("lb", strLeaderboardID);
		vData.Add("ids", jsonIds);
		NetTransporter.SendData("get_score", Prime31.Json.encode(vData), onDone);
	}

	public static void reportScore(int nScore, string strLeaderboardID, string strPlayerID, Action<bool, string> onDone)
	{
		Dictionary<string, object> vData = new Dictionary<string, object>();
		vData.Add("lb", strLeaderboardID);
		vData.Add("id", strPlayerID);
		vData.Add("score", nScore);
		NetTransporter.SendData("report_score", Prime31.Json.encode(vData), onDone);
	}
}
