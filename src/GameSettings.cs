using System;
using UnityEngine;

/// <summary>
/// Game-wide settings. The selection (stage, stage type, difficulty, ship) lives in memory for the
/// session; the volumes and the control type are kept in PlayerPrefs. The stage names derived from
/// the selection give the save keys and the level names:
/// status "Stage3Status" / "StageB1Status" (GetStageStatusPrefix), best score "S3_HiS" / "B1_HiS"
/// (GetShortStageNamePrefix), statistics and level names "Stage3" / "BonusStage1" (GetStageNamePrefix).
/// </summary>
public static class GameSettings
{
	public enum EStageType
	{
		NORMAL = 0,
		BONUS,
		TOURNAMENT
	}

	/// <summary>
	/// Same order as the control check boxes of the options (0, 1, 2).
	/// </summary>
	public enum EControlType
	{
		TOUCH = 0,
		RELATIVE_TOUCH,
		JOYSTICK
	}

	public static event Action<EControlType> EventControlTypeChanged;

	private const string	SFX_VOLUME_KEY		= "SfxVolume";
	private const string	MUSIC_VOLUME_KEY	= "MusicVolume";
	private const string	CONTROL_TYPE_KEY	= "ControlType";

	private static int				m_nSelectedStage		= 1;
	private static EStageType		m_eSelectedStageType	= EStageType.NORMAL;
	private static EGameDifficulty	m_eSelectedDifficulty	= EGameDifficulty.Default;
	private static int				m_nSelectedShip			= 0;

	// The copies of the stored values: a read takes the stored value (the copy when none is
	// stored), so SaveConfig can write them back after the save data is wiped.
	private static float			m_fSfxVolume			= 1f;
	private static float			m_fMusicVolume			= 1f;
	private static EControlType		m_eControlType			= EControlType.TOUCH;

	/// <summary>
	/// Debug switches: the ship cannot be hurt / every stage counts as unlocked.
	/// </summary>
	public static bool GodMode		= false;
	public static bool UnlockAll	= false;

	#region Selection
	/// <summary>
	/// 1-based number of the selected stage (0 is the intro).
	/// </summary>
	public static int SelectedStage
	{
		get { return m_nSelectedStage; }
		set { m_nSelectedStage = value; }
	}

	public static EStageType SelectedStageType
	{
		get { return m_eSelectedStageType; }
		set { m_eSelectedStageType = value; }
	}

	public static EGameDifficulty SelectedDifficulty
	{
		get { return m_eSelectedDifficulty; }
		set { m_eSelectedDifficulty = value; }
	}

	/// <summary>
	/// 0-based; the ship prefab loaded is "PlayerShips/PlayerShip" + (SelectedShip + 1).
	/// </summary>
	public static int SelectedShip
	{
		get { return m_nSelectedShip; }
		set { m_nSelectedShip = value; }
	}

	public static bool IsSelectedNormalStage
	{
		get { return m_eSelectedStageType == EStageType.NORMAL; }
	}

	public static bool IsSelectedBonusStage
	{
		get { return m_eSelectedStageType == EStageType.BONUS; }
	}

	public static bool IsSelectedTournamentStage
	{
		get { return m_eSelectedStageType == EStageType.TOURNAMENT; }
	}
	#endregion

	#region Stage names
	/// <summary>
	/// Long name prefix: "Stage", "BonusStage", "TournamentStage".
	/// </summary>
	public static string GetStageNamePrefix(EStageType eStageType)
	{
		switch (eStageType)
		{
		case EStageType.BONUS:		return "BonusStage";
		case EStageType.TOURNAMENT:	return "TournamentStage";
		}
		return "Stage";
	}

	/// <summary>
	/// Short prefix of the best score keys: "S", "B", "T" (e.g. "S3_HiS").
	/// </summary>
	public static string GetShortStageNamePrefix(EStageType eStageType)
	{
		switch (eStageType)
		{
		case EStageType.BONUS:		return "B";
		case EStageType.TOURNAMENT:	return "T";
		}
		return "S";
	}

	/// <summary>
	/// Prefix of the stage status keys: "Stage", "StageB", "StageT" (e.g. "Stage3Status").
	/// </summary>
	public static string GetStageStatusPrefix(EStageType eStageType)
	{
		switch (eStageType)
		{
		case EStageType.BONUS:		return "StageB";
		case EStageType.TOURNAMENT:	return "StageT";
		}
		return "Stage";
	}

	public static string StageNamePrefix
	{
		get { return GetStageNamePrefix(m_eSelectedStageType); }
	}

	/// <summary>
	/// E.g. "Stage3", "BonusStage1".
	/// </summary>
	public static string SelectedStageName
	{
		get { return StageNamePrefix + m_nSelectedStage; }
	}

	/// <summary>
	/// E.g. "S3", "B1".
	/// </summary>
	public static string ShortSelectedStageName
	{
		get { return GetShortStageNamePrefix(m_eSelectedStageType) + m_nSelectedStage; }
	}

	/// <summary>
	/// Suffix of the level names; the Android build has one set of levels, with no suffix.
	/// </summary>
	public static string FileNameExtension
	{
		get { return string.Empty; }
	}

	/// <summary>
	/// The level of the selected stage. A tournament is played on the normal stage whose number
	/// the tournament gives as SelectedStage, so it loads that stage's level.
	/// </summary>
	public static string SelectedStageFileName
	{
		get
		{
			EStageType eLevelType = m_eSelectedStageType == EStageType.TOURNAMENT ? EStageType.NORMAL : m_eSelectedStageType;
			return GetStageNamePrefix(eLevelType) + m_nSelectedStage + FileNameExtension;
		}
	}
	#endregion

	#region Config
	public static float SfxVolume
	{
		get
		{
			m_fSfxVolume = PlayerPrefs.GetFloat(SFX_VOLUME_KEY, m_fSfxVolume);
			return m_fSfxVolume;
		}
		set
		{
			m_fSfxVolume = value;
			PlayerPrefs.SetFloat(SFX_VOLUME_KEY, value);
		}
	}

	public static float MusicVolume
	{
		get
		{
			m_fMusicVolume = PlayerPrefs.GetFloat(MUSIC_VOLUME_KEY, m_fMusicVolume);
			return m_fMusicVolume;
		}
		set
		{
			m_fMusicVolume = value;
			PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, value);
		}
	}

	/// <summary>
	/// A change raises EventControlTypeChanged with the new type.
	/// </summary>
	public static EControlType ControlType
	{
		get
		{
			m_eControlType = (EControlType)PlayerPrefs.GetInt(CONTROL_TYPE_KEY, (int)m_eControlType);
			return m_eControlType;
		}
		set
		{
			bool bChanged = ControlType != value;

			m_eControlType = value;
			PlayerPrefs.SetInt(CONTROL_TYPE_KEY, (int)value);

			if (bChanged && EventControlTypeChanged != null)
			{
				EventControlTypeChanged(value);
			}
		}
	}

	/// <summary>
	/// Writes the volumes and the control type to PlayerPrefs and saves them.
	/// </summary>
	public static void SaveConfig()
	{
		PlayerPrefs.SetFloat(SFX_VOLUME_KEY, SfxVolume);
		PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, MusicVolume);
		PlayerPrefs.SetInt(CONTROL_TYPE_KEY, (int)ControlType);
		PlayerPrefs.Save();
	}
	#endregion

	#region Device
	/// <summary>
	/// The game runs in portrait.
	/// </summary>
	public static bool LandscapeMode
	{
		get { return false; }
	}

	/// <summary>
	/// The layer the enemies' colliders are on (the first user layer).
	/// </summary>
	public static int EnemyLayer
	{
		get { return 8; }
	}

	/// <summary>
	/// Amazon's Kindle Fire devices report "Amazon" as the maker in the device model.
	/// </summary>
	public static bool IsKindleDevice
	{
		get
		{
			string strModel = SystemInfo.deviceModel;
			return strModel != null && (strModel.IndexOf("Amazon", StringComparison.OrdinalIgnoreCase) >= 0 || strModel.IndexOf("Kindle", StringComparison.OrdinalIgnoreCase) >= 0);
		}
	}
	#endregion
}
