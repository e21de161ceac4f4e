using System;
using UnityEngine;

/// <summary>
/// The player's progress, kept in the secure prefs of PlayerPrefsWrapper. The upgrade levels go
/// to the cloud too (keys "UShield" ... "UMBomb", merged by IDCloudManager); a level of -1 means
/// the item is not owned yet: the shield and the single shot are owned from the start, the other
/// items are bought in the upgrade shop.
/// </summary>
public static class SaveGame
{
	/// <summary>
	/// Raised with the new count when the laser or energy-shield charges change.
	/// </summary>
	public static event Action<int> EventNumLaserChanged;
	public static event Action<int> EventNumEnergyShieldChanged;

	/// <summary>
	/// Stars collected in the running stage and not saved yet: both counts include them (the HUD
	/// shows them), and they reach the secure prefs only when the stage stores CurrentNumCollectedStars.
	/// </summary>
	private static int m_nNumStarsNotSaved = 0;

	#region Stars
	public static int CurrentNumCollectedStars
	{
		get { return PlayerPrefsWrapper.GetIntSecure("Stars", 0) + m_nNumStarsNotSaved; }
		set
		{
			PlayerPrefsWrapper.SetIntSecure("Stars", value);
			m_nNumStarsNotSaved = 0;
		}
	}

	public static int CurrentNumCollectedStarsNotSafe
	{
		get { return CurrentNumCollectedStars; }
		set { m_nNumStarsNotSaved = value - PlayerPrefsWrapper.GetIntSecure("Stars", 0); }
	}
	#endregion

	#region Upgrades
	public static int UpgradeLevelShield
	{
		get { return PlayerPrefsWrapper.GetIntSecure("UShield", 0); }
		set { PlayerPrefsWrapper.SetIntSecureCloud("UShield", value); }
	}

	public static int UpgradeLevelSingleShotFrequency
	{
		get { return PlayerPrefsWrapper.GetIntSecure("USingle", 0); }
		set { PlayerPrefsWrapper.SetIntSecureCloud("USingle", value); }
	}

	public static int UpgradeLevelDoubleShotFrequency
	{
		get { return PlayerPrefsWrapper.GetIntSecure("UDouble", -1); }
		set { PlayerPrefsWrapper.SetIntSecureCloud("UDouble", value); }
	}

	public static int UpgradeLevelMissileShotFrequency
	{
		get { return PlayerPrefsWrapper.GetIntSecure("UMissile", -1); }
		set { PlayerPrefsWrapper.SetIntSecureCloud("UMissile", value); }
	}

	public static int UpgradeLevelLaserEnergy
	{
		get { return PlayerPrefsWrapper.GetIntSecure("ULaser", -1); }
		set { PlayerPrefsWrapper.SetIntSecureCloud("ULaser", value); }
	}

	public static int UpgradeLevelEnergyShield
	{
		get { return PlayerPrefsWrapper.GetIntSecure("UEShield", -1); }
		set { PlayerPrefsWrapper.SetIntSecureCloud("UEShield", value); }
	}

	public static int UpgradeLevelMagnet
	{
		get { return PlayerPrefsWrapper.GetIntSecure("UMagnet", -1); }
		set { PlayerPrefsWrapper.SetIntSecureCloud("UMagnet", value); }
	}

	public static int UpgradeLevelMegaBomb
	{
		get { return PlayerPrefsWrapper.GetIntSecure("UMBomb", -1); }
		set { PlayerPrefsWrapper.SetIntSecureCloud("UMBomb", value); }
	}
	#endregion

	#region Collected charges
	public static int CollectedNumLaser
	{
		get { return PlayerPrefsWrapper.GetIntSecure("CollectedLaser", 0); }
		set
		{
			bool bChanged = CollectedNumLaser != value;
			PlayerPrefsWrapper.SetIntSecure("CollectedLaser", value);
			if (bChanged && EventNumLaserChanged != null)
			{
				EventNumLaserChanged(value);
			}
		}
	}

	public static int CollectedNumEnergyShield
	{
		get { return PlayerPrefsWrapper.GetIntSecure("CollectedEShield", 0); }
		set
		{
			bool bChanged = CollectedNumEnergyShield != value;
			PlayerPrefsWrapper.SetIntSecure("CollectedEShield", value);
			if (bChanged && EventNumEnergyShieldChanged != null)
			{
				EventNumEnergyShieldChanged(value);
			}
		}
	}

	public static int CollectedNumMegaBomb
	{
		get { return PlayerPrefsWrapper.GetIntSecure("CollectedMBomb", 0); }
		set { PlayerPrefsWrapper.SetIntSecure("CollectedMBomb", value); }
	}
	#endregion

	#region Progress
	/// <summary>
	/// 2: the first stage is still to be played, 1: the upgrade shop tutorial is next, 0: the
	/// tutorial is over.
	/// </summary>
	public static int ShowTutorial
	{
		get { return PlayerPrefsWrapper.GetIntSecure("ShowTutorial", 2); }
		set { PlayerPrefsWrapper.SetIntSecure("ShowTutorial", value); }
	}

	public static bool IsIntroPlayed
	{
		get { return PlayerPrefsWrapper.GetIntSecure("IntroPlayed", 0) == 1; }
		set { PlayerPrefsWrapper.SetIntSecure("IntroPlayed", value ? 1 : 0); }
	}

	/// <summary>
	/// Wipes every stored value (the callers write back what must survive: the language, the
	/// purchases, the settings) and the stars of a running stage.
	/// </summary>
	public static void ResetSave()
	{
		PlayerPrefs.DeleteAll();
		m_nNumStarsNotSaved = 0;
		PlayerPrefs.Save();
	}
	#endregion
}
