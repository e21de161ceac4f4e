using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The remote switches: which online features the server turns on. They stay off until a config
/// download succeeds; a failed download leaves them as they are and raises no event.
/// Answer of "get_config": {"IDLeaderboards": 1, "Tournaments": 1, "News": 1}.
/// </summary>
public class NetConfig : TSingleton<NetConfig>
{
	public static event Action EventRefreshedConfig;

	private static bool ms_bIDLeaderboards;
	private static bool ms_bTournaments;
	private static bool ms_bNews;

	private bool m_bDownloading;

	public static bool IDLeaderboards
	{
		get { return ms_bIDLeaderboards; }
	}

	public static bool Tournaments
	{
		get { return ms_bTournaments; }
	}

	public static bool News
	{
		get { return ms_bNews; }
	}

	void Start()
	{
		DownloadConfig();
	}

	/// <summary>
	/// A call while a download is running is ignored, so one answer serves both.
	/// </summary>
	public void DownloadConfig()
	{
		if (m_bDownloading)
		{
			return;
		}

		m_bDownloading = true;
		NetTransporter.SendData("get_config", "{}", EvDownloadConfigCompleted);
	}

	private void EvDownloadConfigCompleted(bool bSuccess, string strJson)
	{
		m_bDownloading = false;

		if (!bSuccess)
		{
			return;
		}

		Dictionary<string, object> vConfig = null;
		try
		{
			vConfig = Prime31.Json.decode<Dictionary<string, object>>(strJson);
		}
		catch (Exception)
		{
		}

		if (vConfig == null)
		{
			return;
		}

		ms_bIDLeaderboards	= GetSwitch(vConfig, "IDLeaderboards");
		ms_bTournaments		= GetSwitch(vConfig, "Tournaments");
		ms_bNews			= GetSwitch(vConfig, "News");

		if (EventRefreshedConfig != null)
		{
			EventRefreshedConfig();
		}
	}

	/// <summary>
	/// A switch is on when its value reads 1 or true.
	/// </summary>
	private static bool GetSwitch(Dictionary<string, object> vConfig, string strKey)
	{
		if (!vConfig.ContainsKey(strKey) || vConfig[strKey] == null)
		{
			return false;
		}

		string strValue = Convert.ToString(vConfig[strKey], CultureInfo.InvariantCulture).Trim().ToLowerInvariant();
		return strValue == "1" || strValue == "true";
	}
}
