/*
 * Keeps the player's lasting statistics and one-time milestones, stores each under a Stats_ key
 * through PlayerPrefsWrapper, and sends analytics events through FlurryWrapper. Awake loads every
 * counter and flag and notes when the session started. Setters and milestone methods write their
 * own keys at once. Stars and total play time are written only by Save, which runs on quit and on
 * pause. Flags stop milestone events from being logged again in later sessions, and several events
 * put a count into a range string before logging it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameStatistics : TSingleton<GameStatistics>
{
	public enum eShipLostAction
	{
		Wait			= 0,
		Stars			= 1,
		Ad				= 2,
	}

	/// <summary>
	/// These flags are loaded in Awake. All of them except m_bAllShipsLost only ever change from
	/// false to true, so each one guards a single logging of its event.
	/// </summary>
	static bool							m_bIntroLaunched = false;
	static bool							m_bIntroFinished = false;
	static bool							m_bStage1Finished = false;
	static bool							m_bShopVisited = false;
	static bool							m_bShopTutorialLaunched = false;
	static bool							m_bAllShipsLost = false;
	static bool							m_bLaunchAfterShipsLost = false;
	static bool							m_bAllShipsLostLogged = false;
	static bool							m_bCloudEnabled = false;

	/// <summary>
	/// Realtime clock value at which the current unsaved stretch of play began. Awake, Save, Reset
	/// and a resume from pause each move it to the present time.
	/// </summary>
	static float						m_fSessionStartTime = 0f;

#region STATS

	/// <summary>
	/// Adds the live span since the session start to the saved total, so the value keeps growing
	/// between saves. Example: saved 3600 s, start at 10 s, clock now at 70 s, giving 3660.
	/// </summary>
	public static float TotalGameTime
	{
		get { return m_fTotalGameTime + Time.realtimeSinceStartup - m_fSessionStartTime; }
	}
	static float					m_fTotalGameTime	= 0f;

	public static int StarsTotalCollected
	{
		get { return m_nStarsTotalCollected; }
		// Writes are dropped until the intro has finished. The value is stored only by Save, under
		// Stats_TotalXP.
		set { if(m_bIntroFinished) { m_nStarsTotalCollected = value; } }
	}
	static int						m_nStarsTotalCollected 			= 0;

	public static int GameSessions
	{
		get { return m_nGameSessions; }
		// The counter is stored before any event is logged, so each setting is persisted even if
		// nothing is logged.
		set
		{
			m_nGameSessions = value;
			PlayerPrefsWrapper.SetIntSecure("Stats_Sessions", m_nGameSessions);

			string strSessions = string.Empty;
			// The star bucket is logged only when the counter becomes exactly 10. Example: 300
			// stars falls through to "250-499".
			if(m_nGameSessions == 10)
			{
				if(m_nStarsTotalCollected < 100		) { strSessions = "0-99"	; }
				else if(m_nStarsTotalCollected < 250) { strSessions = "100-249"; }
				else if(m_nStarsTotalCollected < 500) { strSessions = "250-499"; }
				else if(m_nStarsTotalCollected < 1000){ strSessions = "500-999"; }
				else if(m_nStarsTotalCollected < 2000){ strSessions = "1000-1999"; }
				else								  { strSessions = "2000+"; }
			}
			if(strSessions != string.Empty)
			{
				LogEvent("Stars_Collected", "num", strSessions);
			}

			strSessions = string.Empty;
			// Launch buckets are logged only on the first value of each range. For example, 3 logs
			// "3T-5T" while 4 and 5 log nothing, and 1 also logs FirstLaunch.
			if(m_nGameSessions == 1)
			{
				strSessions = "1T";
				LogEvent("FirstLaunch");
			}
			else if(m_nGameSessions == 2)	{ strSessions = "2T"; }
			else if(m_nGameSessions == 3)	{ strSessions = "3T-5T"; }
			else if(m_nGameSessions == 6)	{ strSessions = "6T-10T"; }
			else if(m_nGameSessions == 11)	{ strSessions = "11T-20T"; }
			else if(m_nGameSessions == 21)	{ strSessions = "21T+"; }
			if(strSessions != string.Empty)
			{
				LogEvent("Stage_Started", "launches", strSessions);
			}

			// After the first loss of all ships has been logged, setting the session counter
			// reports Launch_After_ShipsLost. That method logs only once.
			if(m_bAllShipsLostLogged)
			{
				LaunchAfterShipsLost();
			}
			// Each time the counter is set while stage 1 is selected, the separate stage 1 launch
			// count rises too.
			if(GameSettings.SelectedStage == 1) { Stage1Launched ++; }
		}
	}
	static int						m_nGameSessions 				= 0;

	public static int GameSessionsAfterTutorial
	{
		get { return m_nGameSessionsAfterTutorial; }
		set
		{
			// Writes are ignored until the shop tutorial has launched. ShopTutorialLaunched zeroes
			// this counter, so it counts only sessions after the tutorial.
			if(m_bShopTutorialLaunched)
			{
				m_nGameSessionsAfterTutorial = value;
				if(m_nGameSessionsAfterTutorial == 1)
				{
					LogEvent("FirstLaunch_After_Tutorial");
				}
				PlayerPrefsWrapper.SetIntSecure("Stats_SessionsAfterTutorial", m_nGameSessionsAfterTutorial);
			}
		}
	}
	static int						m_nGameSessionsAfterTutorial	= 0;

	public static int Stage1Launched
	{
		get { return m_nStage1Launched; }
		set
		{
			m_nStage1Launched = value;
			PlayerPrefsWrapper.SetIntSecure("Stats_Stage1Launched", m_nStage1Launched);
		}
	}
	static int						m_nStage1Launched				= 0;

#endregion

#region STAGE_tRACKING

	/// <summary>
	/// Logs and stores Intro_Started only once. The flag also survives restarts through its key.
	/// </summary>
	public static void IntroLaunched()
	{
		if(!m_bIntroLaunched)
		{
			m_bIntroLaunched = true;
			LogEvent("Intro_Started");
			PlayerPrefsWrapper.SetIntSecure("Stats_IntroStarted", 1);
		}
	}
	public static void IntroFinished()
	{
		if(!m_bIntroFinished)
		{
			m_bIntroFinished = true;
			LogEvent("Intro_Finished");
			PlayerPrefsWrapper.SetIntSecure("Stats_IntroFinished", 1);
		}
	}
	/// <summary>
	/// Buckets how many times stage 1 was launched before it was first finished. Example: 7
	/// launches becomes "4-9".
	/// </summary>
	public static void Stage1Finished()
	{
		if(!m_bStage1Finished)
		{
			m_bStage1Finished = true;
			PlayerPrefsWrapper.SetIntSecure("Stats_Stage1Finished", 1);

			string strStageData = string.Empty;

			if(m_nStage1Launched <= 3)		{ strStageData = "1-3"; }
			else if(m_nStage1Launched <= 9)	{ strStageData = "4-9"; }
			else if(m_nStage1Launched <= 20){ strStageData = "10-20"; }
			else							{ strStageData = "21+"; }

			if(strStageData != string.Empty)
			{
				LogEvent("Stage1_Completed", "launches", strStageData);
			}
		}
	}
	public static void ShopVisited()
	{
		// Only counts when at least one session after the tutorial exists. Example: 4 sessions is
		// logged as "3-5".
		if(!m_bShopVisited && (m_nGameSessionsAfterTutorial > 0))
		{
			m_bShopVisited = true;
			PlayerPrefsWrapper.SetIntSecure("Stats_ShopVisited", 1);

			string strSessions = string.Empty;
			if(m_nGameSessionsAfterTutorial == 1)		{ strSessions = "1"; }
			else if(m_nGameSessionsAfterTutorial == 2)	{ strSessions = "2"; }
			else if(m_nGameSessionsAfterTutorial <= 5)	{ strSessions = "3-5"; }
			else										{ strSessions = "6+"; }

			if(strSessions != string.Empty)
			{
				LogEvent("Shop_Revisited", "launches", strSessions);
			}
		}
	}
	public static void ShopTutorialLaunched()
	{
		if(!m_bShopTutorialLaunched)
		{
			m_bShopTutorialLaunched = true;
			m_nGameSessionsAfterTutorial = 0;
			PlayerPrefsWrapper.SetIntSecure("Stats_ShopTutorialLaunched", 1);
		}
	}

	/// <summary>
	/// Has two independent parts. The very first loss logs ShipsLost with play time bucketed in
	/// hours, for example 7200 s gives "1-5". The current loss state is then stored only when it
	/// changes.
	/// </summary>
	public static void AllShipsLost(bool bLost)
	{
		if(!m_bAllShipsLostLogged && bLost)
		{
			m_bAllShipsLostLogged = true;
			PlayerPrefsWrapper.SetIntSecure("Stats_AllShipsLostLogged", 1);

			string strHoursPlayed = string.Empty;
			if(TotalGameTime <= 1*60*60.0f)			{ strHoursPlayed = "0-1"; }
			else if(TotalGameTime <= 5*60*60.0f)	{ strHoursPlayed = "1-5"; }
			else									{ strHoursPlayed = "5+"; }

			if(strHoursPlayed != string.Empty)
			{
				LogEvent("ShipsLost", "hours", strHoursPlayed);
			}
		}

		if(m_bAllShipsLost != bLost)
		{
			m_bAllShipsLost = bLost;
			PlayerPrefsWrapper.SetIntSecure("Stats_AllShipsLost", (bLost ? 1 : 0));
		}
	}
	/// <summary>
	/// Logs the player's response only while ships are currently lost. It then clears that state,
	/// so a second call for the same loss logs nothing.
	/// </summary>
	public static void ActionAfterShipsLost(eShipLostAction action)
	{
		if(m_bAllShipsLost)
		{
			LogEvent("ShipsLost_Action", "type", action.ToString());
			AllShipsLost(false);
		}
	}
	static void LaunchAfterShipsLost()
	{
		if(!m_bLaunchAfterShipsLost)
		{
			m_bLaunchAfterShipsLost = true;
			PlayerPrefsWrapper.SetIntSecure("Stats_LaunchAfterShipsLost", 1);
			LogEvent("Launch_After_ShipsLost");
		}
	}

	/// <summary>
	/// Counts completions per selected stage name and difficulty, under
	/// Stats_&lt;name&gt;_&lt;difficulty&gt;_Completed. StagesCompleted++ reads and then writes
	/// that key for the current selection, and every write logs Stage_Completed.
	/// </summary>
	public static int StagesCompleted
	{
		get
		{
			string strStagePP = "Stats_" + GameSettings.SelectedStageName + "_" + GameSettings.SelectedDifficulty.ToString() + "_Completed";
			return PlayerPrefsWrapper.GetIntSecure(strStagePP);
		}
		set
		{
			string strStageID = GameSettings.SelectedStageName + "_" + GameSettings.SelectedDifficulty.ToString() + "_Completed";
			PlayerPrefsWrapper.SetIntSecure("Stats_" + strStageID, value);

			// Normal stage 1 marks stage 1 as finished; Stage1Finished reports that only once.
			if(GameSettings.SelectedStage == 1 && !GameSettings.IsSelectedBonusStage) { Stage1Finished(); }

			// Stage numbers are padded to two digits and bonus stages get a prefix. For example,
			// stage 3 gives "03_" followed by the difficulty, or "Bonus03_" followed by the
			// difficulty.
			string strStageData = (GameSettings.IsSelectedBonusStage ? "Bonus" : string.Empty) + GameSettings.SelectedStage.ToString("D2") + "_" + GameSettings.SelectedDifficulty.ToString();
			LogEvent("Stage_Completed", "stage", strStageData);
		}
	}
	/// <summary>
	/// Keyed the same way as StagesCompleted but with _Failed. It has no milestone side effect.
	/// </summary>
	public static int StagesFailed
	{
		get
		{
			string strStagePP = "Stats_" + GameSettings.SelectedStageName + "_" + GameSettings.SelectedDifficulty.ToString() + "_Failed";
			return PlayerPrefsWrapper.GetIntSecure(strStagePP);
		}
		set
		{
			string strStageID = GameSettings.SelectedStageName + "_" + GameSettings.SelectedDifficulty.ToString() + "_Failed";
			PlayerPrefsWrapper.SetIntSecure("Stats_" + strStageID, value);

			string strStageData = (GameSettings.IsSelectedBonusStage ? "Bonus" : string.Empty) + GameSettings.SelectedStage.ToString("D2") + "_" + GameSettings.SelectedDifficulty.ToString();
			LogEvent("Stage_Failed", "stage", strStageData);
		}
	}

	public static void CloudEnabled()
	{
		if(!m_bCloudEnabled)
		{
			m_bCloudEnabled = true;
			LogEvent("CloudEnabled");
			PlayerPrefsWrapper.SetIntSecure("Stats_CloudEnabled", 1);
		}
	}

#endregion

#region MANAGEMENT
	/// <summary>
	/// Missing keys load as 0 or false, so a first launch starts from empty statistics.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		m_fSessionStartTime = Time.realtimeSinceStartup;

		m_fTotalGameTime				= PlayerPrefsWrapper.GetFloatSecure("Stats_TotalGameTime", 0f);
		m_nStarsTotalCollected			= PlayerPrefsWrapper.GetIntSecure("Stats_TotalXP", 0);
		m_nGameSessions					= PlayerPrefsWrapper.GetIntSecure("Stats_Sessions", 0);
		m_nGameSessionsAfterTutorial	= PlayerPrefsWrapper.GetIntSecure("Stats_SessionsAfterTutorial", 0);
		m_nStage1Launched				= PlayerPrefsWrapper.GetIntSecure("Stats_Stage1Launched", 0);

		m_bIntroLaunched				= PlayerPrefsWrapper.GetIntSecure("Stats_IntroStarted", 0) != 0;
		m_bIntroFinished				= PlayerPrefsWrapper.GetIntSecure("Stats_IntroFinished", 0) != 0;
		m_bStage1Finished				= PlayerPrefsWrapper.GetIntSecure("Stats_Stage1Finished", 0) != 0;
		m_bShopVisited					= PlayerPrefsWrapper.GetIntSecure("Stats_ShopVisited", 0) != 0;
		m_bShopTutorialLaunched			= PlayerPrefsWrapper.GetIntSecure("Stats_ShopTutorialLaunched", 0) != 0;
		m_bAllShipsLostLogged			= PlayerPrefsWrapper.GetIntSecure("Stats_AllShipsLostLogged", 0) != 0;
		m_bAllShipsLost					= PlayerPrefsWrapper.GetIntSecure("Stats_AllShipsLost", 0) != 0;
		m_bLaunchAfterShipsLost			= PlayerPrefsWrapper.GetIntSecure("Stats_LaunchAfterShipsLost", 0) != 0;
		m_bCloudEnabled					= PlayerPrefsWrapper.GetIntSecure("Stats_CloudEnabled", 0) != 0;

		// Once login succeeds, the analytics user ID is set to the player identifier. OnDestroy
		// removes this handler.
		IDGameCenterWrapper.EventLogInSuccess += EvPlayerAuthenticated;
	}

	protected override void OnDestroy()
	{
		IDGameCenterWrapper.EventLogInSuccess -= EvPlayerAuthenticated;
		base.OnDestroy();
	}

	private void OnApplicationQuit()
	{
		Save();
	}

	/// <summary>
	/// Pausing saves the elapsed time. Resuming moves the start time to now, so time spent paused
	/// is not counted.
	/// </summary>
	private void OnApplicationPause(bool bPause)
	{
		if(bPause) { Save(); }
		else
		{
			m_fSessionStartTime = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// Adds the elapsed span to the total and moves the start to now, so saving twice never counts
	/// the same time twice. Example: total 100, start 50, clock 80 gives total 130 and start 80.
	/// </summary>
	public static void Save()
	{
		PlayerPrefsWrapper.SetIntSecure("Stats_TotalXP", m_nStarsTotalCollected);

		float fSessionEndTime = Time.realtimeSinceStartup;
		m_fTotalGameTime = m_fTotalGameTime + (fSessionEndTime - m_fSessionStartTime);
		m_fSessionStartTime = fSessionEndTime;
		PlayerPrefsWrapper.SetFloatSecure("Stats_TotalGameTime", m_fTotalGameTime);
	}

	/// <summary>
	/// Clears only the in-memory values. Storage keeps the old values until the next Save writes
	/// the zeroes.
	/// </summary>
	public static void Reset()
	{
		m_nStarsTotalCollected = 0;
		m_fTotalGameTime = 0;
		m_fSessionStartTime = Time.realtimeSinceStartup;
	}

#endregion

#region LOG

	/// <summary>
	/// Wraps a single key and value into the dictionary form that the analytics call takes.
	/// </summary>
	static void LogEvent(string sEvent, string sKey, string sValue)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>() { {sKey, sValue} };
		LogEvent(sEvent, parameters);
	}

	static void LogEvent(string sEvent, Dictionary<string, string> parameters)
	{
		FlurryWrapper.logEvent(sEvent, parameters, false);
	}
	static void LogEvent(string sEvent)
	{
		FlurryWrapper.logEvent(sEvent, false);
	}

	void EvPlayerAuthenticated()
	{
		FlurryWrapper.SetUserID( TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier );
	}

#endregion
}
