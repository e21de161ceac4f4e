using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Play statistics for the statistics server: counters raised and lowered by name (polls) and the
/// stats of each played stage. Stats whose sending failed are kept and sent again when the next
/// stage is prepared. The object stays across levels and is reached through the static singleton
/// (null when no scene holds one); the counters need no object.
/// </summary>
public class HerokuStatistics : TSceneSingleton<HerokuStatistics>
{

	private List<string> m_vPendingStats = new List<string>();

	public static void CounterInc(string strCounter)
	{
		SendCounter("counter_inc", strCounter);
	}

	public static void CounterDec(string strCounter)
	{
		SendCounter("counter_dec", strCounter);
	}

	private static void SendCounter(string strCommand, string strCounter)
	{
		Dictionary<string, object> vData = new Dictionary<string, object>();
		vData.Add("key", strCounter);
		NetTransporter.SendData(strCommand, Prime31.Json.encode(vData), null);
	}

	/// <summary>
	/// Called as a stage starts: stats left over from a failed send go out again.
	/// </summary>
	public void PrepareNextStatistics()
	{
		List<string> vPending = new List<string>(m_vPendingStats);
		m_vPendingStats.Clear();

		for (int i = 0; i < vPending.Count; i++)
		{
			SendStats(vPending[i]);
		}
	}

	/// <summary>
	/// Sends one stage's stats (a JSON object of counters).
	/// </summary>
	public void SendStats(string strJson)
	{
		NetTransporter.SendData("send_stats", strJson, delegate(bool bSuccess, string strAnswer)
		{
			if (!bSuccess)
			{
				m_vPendingStats.Add(strJson);
			}
		});
	}
}
