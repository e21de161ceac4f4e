using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The tournament's server data: which level is played, whether the tournament runs now, and how
/// far the current phase (tournament or break) has gone. The object stays across levels and is
/// reached through the static singleton (null when no scene holds one).
/// Answer of "get_tournament": {"level": 2, "active": 1, "elapsed": seconds, "duration": seconds},
/// the phase's passed and total time when the server answered.
/// </summary>
public class Tournament : TSceneSingleton<Tournament>
{

	/// <summary>Raised after every server answer: true with new data, false on a failure.</summary>
	public static event Action<bool> EventServerDataCompleted;
	/// <summary>Raised when the tournament starts or ends.</summary>
	public static event Action EventTournamentStatusChanged;

	private bool m_bReady;
	private bool m_bRefreshing;
	private int m_nLevelID = 1;
	private bool m_bActive;
	private float m_fElapsedSeconds;
	private float m_fDurationSeconds;
	private float m_fReceivedTime;
	private bool m_bLastActive;

	public bool isReady
	{
		get { return m_bReady; }
	}

	void Start()
	{
		RefreshServerData();
	}

	/// <summary>
	/// Raises the status event once the phase's state changes, and asks the server for the next
	/// phase once the current one has run out.
	/// </summary>
	void Update()
	{
		if (!m_bReady)
		{
			return;
		}

		bool bActive = getTournamentisActive();
		if (bActive != m_bLastActive)
		{
			m_bLastActive = bActive;
			if (EventTournamentStatusChanged != null)
			{
				EventTournamentStatusChanged();
			}
		}

		if (PassedSeconds >= m_fDurationSeconds && !m_bRefreshing)
		{
			m_bReady = false;
			RefreshServerData();
		}
	}

	public void RefreshServerData()
	{
		if (m_bRefreshing)
		{
			return;
		}

		m_bRefreshing = true;
		NetTransporter.SendData("get_tournament", "{}", EvServerDataCompleted);
	}

	public int LevelID()
	{
		return m_nLevelID;
	}

	/// <summary>
	/// True while an active phase from the server has time left.
	/// </summary>
	public bool getTournamentisActive()
	{
		return m_bReady && m_bActive && PassedSeconds < m_fDurationSeconds;
	}

	/// <summary>
	/// Time passed in the current phase, at most its total.
	/// </summary>
	public TimeSpan getTimeSpan()
	{
		if (!m_bReady)
		{
			return TimeSpan.Zero;
		}

		return TimeSpan.FromSeconds(Mathf.Min(PassedSeconds, m_fDurationSeconds));
	}

	public TimeSpan getTotalTimeSpan()
	{
		if (!m_bReady)
		{
			return TimeSpan.Zero;
		}

		return TimeSpan.FromSeconds(m_fDurationSeconds);
	}

	private float PassedSeconds
	{
		get { return m_fElapsedSeconds + (Time.realtimeSinceStartup - m_fReceivedTime); }
	}

	private void EvServerDataCompleted(bool bSuccess, string strJson)
	{
		m_bRefreshing = false;

		Dictionary<string, object> vData = null;
		if (bSuccess)
		{
			try
			{
				vData = Prime31.Json.decode<Dictionary<string, object>>(strJson);
			}
			catch (Exception)
			{
			}
		}

		if (vData == null || !vData.ContainsKey("level") || !vData.ContainsKey("duration"))
		{
			if (EventServerDataCompleted != null)
			{
				EventServerDataCompleted(false);
			}
			return;
		}

		m_nLevelID			= (int)GetNumber(vData, "level");
		m_bActive			= GetNumber(vData, "active") != 0f;
		m_fElapsedSeconds	= GetNumber(vData, "elapsed");
		m_fDurationSeconds	= GetNumber(vData, "duration");
		m_fReceivedTime		= Time.realtimeSinceStartup;
		m_bReady			= true;

		if (EventServerDataCompleted != null)
		{
			EventServerDataCompleted(true);
		}
	}

	/// <summary>
	/// A number of the answer; true reads as 1, false and a missing key as 0.
	/// </summary>
	private static float GetNumber(Dictionary<string, object> vData, string strKey)
	{
		if (!vData.ContainsKey(strKey) || vData[strKey] == null)
		{
			return 0f;
		}

		string strValue = Convert.ToString(vData[strKey], CultureInfo.InvariantCulture).Trim().ToLowerInvariant();
		if (strValue == "true")
		{
			return 1f;
		}

		float fValue = 0f;
		float.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue);
		return fValue;
	}
}
