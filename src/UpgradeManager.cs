using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The production of the upgrades bought in the shop. A running production of an item is kept in
/// the secure prefs as "&lt;Name&gt;CounterEnabled" (1 while it runs), "&lt;Name&gt;CounterTimeLeft"
/// and "&lt;Name&gt;CounterCompleted" (1 once it is done); when it is done the item's upgrade level in
/// SaveGame goes up by one. It counts the game's time while it runs and, as the hangar does, the
/// time between a quit (or pause) and the next start. Names: Shield, SingleShot, DoubleShot,
/// Missile, Laser, EnergyShield, Magnet, MegaBomb. The static values are the highest upgrade level
/// of each item.
/// </summary>
public class UpgradeManager : TSingleton<UpgradeManager>
{
	public static int _MaxUpgradeShieldLvl			= 10;
	public static int _MaxUpgradeSingleShotLvl		= 10;
	public static int _MaxUpgradeDoubleShotLvl		= 10;
	public static int _MaxUpgradeMissileLvl			= 10;
	public static int _MaxUpgradeLaserLvl			= 10;
	public static int _MaxUpgradeEnergyShieldLvl	= 10;
	public static int _MaxUpgradeMagnetLvl			= 10;
	public static int _MaxUpgradeMegaBombLvl		= 10;

	private static readonly string[] UPGRADE_NAMES = { "Shield", "SingleShot", "DoubleShot", "Missile", "Laser", "EnergyShield", "Magnet", "MegaBomb" };

	/// <summary>
	/// Seconds left of each running production.
	/// </summary>
	Dictionary<string, float> m_vTimeLeft = new Dictionary<string, float>();

	protected override void Awake()
	{
		base.Awake();

		if (TSingleton<UpgradeManager>.singleton == this)
		{
			DontDestroyOnLoad(gameObject);

			for (int i = 0; i < UPGRADE_NAMES.Length; i++)
			{
				if (IsUpgrading(UPGRADE_NAMES[i]))
				{
					m_vTimeLeft[UPGRADE_NAMES[i]] = PlayerPrefsWrapper.GetFloatSecure(UPGRADE_NAMES[i] + "CounterTimeLeft", 0f);
				}
			}
			CountTimeAway();
		}
	}

	/// <summary>
	/// The time away since the last quit or pause counts toward every running production.
	/// </summary>
	void CountTimeAway()
	{
		float fTimeAway = Mathf.Max((float)Util.GetPassedTime(Util.LoadTime("UpgradeExitTime"), DateTime.Now).TotalSeconds, 0f);
		foreach (string strName in new List<string>(m_vTimeLeft.Keys))
		{
			m_vTimeLeft[strName] -= fTimeAway;
		}
	}

	/// <summary>
	/// The running productions are the ones m_vTimeLeft holds (each stop or completion removes its
	/// entry), so the frame reads no prefs.
	/// </summary>
	void Update()
	{
		foreach (string strName in new List<string>(m_vTimeLeft.Keys))
		{
			m_vTimeLeft[strName] -= Time.deltaTime;
			if (m_vTimeLeft[strName] <= 0f)
			{
				SpeedUpProduction(strName);
			}
		}
	}

	void OnApplicationPause(bool bPause)
	{
		if (bPause)
		{
			Util.SaveTime("UpgradeExitTime", DateTime.Now);
			foreach (KeyValuePair<string, float> item in m_vTimeLeft)
			{
				PlayerPrefsWrapper.SetFloatSecure(item.Key + "CounterTimeLeft", item.Value);
			}
		}
		else
		{
			CountTimeAway();
		}
	}

	void OnApplicationQuit()
	{
		OnApplicationPause(true);
	}

	/// <summary>
	/// Starts the production of the item's next level, done in nSeconds.
	/// </summary>
	public void StartUpgrade(string strUpgradeName, int nSeconds)
	{
		PlayerPrefsWrapper.SetIntSecure(strUpgradeName + "CounterEnabled", 1);
		PlayerPrefsWrapper.SetIntSecure(strUpgradeName + "CounterCompleted", 0);
		PlayerPrefsWrapper.SetFloatSecure(strUpgradeName + "CounterTimeLeft", nSeconds);
		Util.SaveTime("UpgradeExitTime", DateTime.Now);
		m_vTimeLeft[strUpgradeName] = nSeconds;
	}

	public bool IsUpgrading(string strUpgradeName)
	{
		return PlayerPrefsWrapper.GetIntSecure(strUpgradeName + "CounterEnabled", 0) == 1;
	}

	/// <summary>
	/// Seconds left of the item's running production; 0 when none runs.
	/// </summary>
	public float GetTimeLeft(string strUpgradeName)
	{
		float fTimeLeft;
		return IsUpgrading(strUpgradeName) && m_vTimeLeft.TryGetValue(strUpgradeName, out fTimeLeft) ? Mathf.Max(fTimeLeft, 0f) : 0f;
	}

	/// <summary>
	/// Stops the production of the item; nothing of it is completed.
	/// </summary>
	public void StopUpgrade(string strUpgradeName)
	{
		m_vTimeLeft.Remove(strUpgradeName);
		PlayerPrefsWrapper.SetIntSecure(strUpgradeName + "CounterEnabled", 0);
		PlayerPrefsWrapper.SetIntSecure(strUpgradeName + "CounterCompleted", 0);
	}

	/// <summary>
	/// Finishes the running production of the item at once: its level goes up by one (to the
	/// item's highest level at most).
	/// </summary>
	public void SpeedUpProduction(string strUpgradeName)
	{
		if (PlayerPrefsWrapper.GetIntSecure(strUpgradeName + "CounterEnabled", 0) == 1)
		{
			PlayerPrefsWrapper.SetIntSecure(strUpgradeName + "CounterEnabled", 0);
			PlayerPrefsWrapper.SetIntSecure(strUpgradeName + "CounterCompleted", 1);

			RaiseUpgradeLevel(strUpgradeName);
		}
	}

	/// <summary>
	/// Stops every production.
	/// </summary>
	public void Reset()
	{
		for (int i = 0; i < UPGRADE_NAMES.Length; i++)
		{
			StopUpgrade(UPGRADE_NAMES[i]);
		}
	}

	private void RaiseUpgradeLevel(string strUpgradeName)
	{
		m_vTimeLeft.Remove(strUpgradeName);
		SetUpgradeLevel(strUpgradeName, Mathf.Min(GetUpgradeLevel(strUpgradeName) + 1, GetMaxUpgradeLevel(strUpgradeName)));
		// A save with a shield upgrade has passed the tutorial, however the production ended.
		if (SaveGame.UpgradeLevelShield > 0)
		{
			SaveGame.ShowTutorial = 0;
		}
	}

	/// <summary>
	/// The item's upgrade level in SaveGame; below 0 while it is not owned.
	/// </summary>
	public static int GetUpgradeLevel(string strUpgradeName)
	{
		switch (strUpgradeName)
		{
		case "Shield":			return SaveGame.UpgradeLevelShield;
		case "SingleShot":		return SaveGame.UpgradeLevelSingleShotFrequency;
		case "DoubleShot":		return SaveGame.UpgradeLevelDoubleShotFrequency;
		case "Missile":			return SaveGame.UpgradeLevelMissileShotFrequency;
		case "Laser":			return SaveGame.UpgradeLevelLaserEnergy;
		case "EnergyShield":	return SaveGame.UpgradeLevelEnergyShield;
		case "Magnet":			return SaveGame.UpgradeLevelMagnet;
		default:				return SaveGame.UpgradeLevelMegaBomb;
		}
	}

	public static int GetMaxUpgradeLevel(string strUpgradeName)
	{
		switch (strUpgradeName)
		{
		case "Shield":			return _MaxUpgradeShieldLvl;
		case "SingleShot":		return _MaxUpgradeSingleShotLvl;
		case "DoubleShot":		return _MaxUpgradeDoubleShotLvl;
		case "Missile":			return _MaxUpgradeMissileLvl;
		case "Laser":			return _MaxUpgradeLaserLvl;
		case "EnergyShield":	return _MaxUpgradeEnergyShieldLvl;
		case "Magnet":			return _MaxUpgradeMagnetLvl;
		default:				return _MaxUpgradeMegaBombLvl;
		}
	}

	static void SetUpgradeLevel(string strUpgradeName, int nLevel)
	{
		switch (strUpgradeName)
		{
		case "Shield":			SaveGame.UpgradeLevelShield					= nLevel;	break;
		case "SingleShot":		SaveGame.UpgradeLevelSingleShotFrequency	= nLevel;	break;
		case "DoubleShot":		SaveGame.UpgradeLevelDoubleShotFrequency	= nLevel;	break;
		case "Missile":			SaveGame.UpgradeLevelMissileShotFrequency	= nLevel;	break;
		case "Laser":			SaveGame.UpgradeLevelLaserEnergy			= nLevel;	break;
		case "EnergyShield":	SaveGame.UpgradeLevelEnergyShield			= nLevel;	break;
		case "Magnet":			SaveGame.UpgradeLevelMagnet					= nLevel;	break;
		case "MegaBomb":		SaveGame.UpgradeLevelMegaBomb				= nLevel;	break;
		}
	}
}
