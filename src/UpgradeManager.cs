using UnityEngine;

/// <summary>
/// The production of the upgrades bought in the shop. A running production of an item is kept in
/// the secure prefs as "&lt;Name&gt;CounterEnabled" (1 while it runs) and
/// "&lt;Name&gt;CounterCompleted" (1 once it is done); when it is done the item's upgrade level in
/// SaveGame goes up by one. Names: Shield, SingleShot, DoubleShot, Missile, Laser, EnergyShield,
/// Magnet, MegaBomb. The static values are the highest upgrade level of each item.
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
	/// Stops the production of the item; nothing of it is completed.
	/// </summary>
	public void StopUpgrade(string strUpgradeName)
	{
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
		switch (strUpgradeName)
		{
		case "Shield":			SaveGame.UpgradeLevelShield					= Mathf.Min(SaveGame.UpgradeLevelShield + 1, _MaxUpgradeShieldLvl);					break;
		case "SingleShot":		SaveGame.UpgradeLevelSingleShotFrequency	= Mathf.Min(SaveGame.UpgradeLevelSingleShotFrequency + 1, _MaxUpgradeSingleShotLvl);	break;
		case "DoubleShot":		SaveGame.UpgradeLevelDoubleShotFrequency	= Mathf.Min(SaveGame.UpgradeLevelDoubleShotFrequency + 1, _MaxUpgradeDoubleShotLvl);	break;
		case "Missile":			SaveGame.UpgradeLevelMissileShotFrequency	= Mathf.Min(SaveGame.UpgradeLevelMissileShotFrequency + 1, _MaxUpgradeMissileLvl);	break;
		case "Laser":			SaveGame.UpgradeLevelLaserEnergy			= Mathf.Min(SaveGame.UpgradeLevelLaserEnergy + 1, _MaxUpgradeLaserLvl);				break;
		case "EnergyShield":	SaveGame.UpgradeLevelEnergyShield			= Mathf.Min(SaveGame.UpgradeLevelEnergyShield + 1, _MaxUpgradeEnergyShieldLvl);		break;
		case "Magnet":			SaveGame.UpgradeLevelMagnet					= Mathf.Min(SaveGame.UpgradeLevelMagnet + 1, _MaxUpgradeMagnetLvl);					break;
		case "MegaBomb":		SaveGame.UpgradeLevelMegaBomb				= Mathf.Min(SaveGame.UpgradeLevelMegaBomb + 1, _MaxUpgradeMegaBombLvl);				break;
		}
	}
}
