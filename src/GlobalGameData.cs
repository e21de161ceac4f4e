using UnityEngine;

/// <summary>
/// Game-wide tuning values (set in the scene's inspector; the initialisers hold the game's
/// values): the difficulty levels, the upgrade and charge limits, the summary bonuses, and the
/// number of stages of each type, which matches the stage select's tiles.
/// </summary>
public class GlobalGameData : TSingleton<GlobalGameData>
{
	public DifficultyLevel	difficultyNormal	= new DifficultyLevel(1f,		1f,		1f,		1f);
	public DifficultyLevel	difficultyHard		= new DifficultyLevel(1.1f,	1.5f,	1f,		1.5f);
	public DifficultyLevel	difficultyInsane	= new DifficultyLevel(1.2f,	2f,		1f,		2f);
	public DifficultyLevel	difficultyNightmare	= new DifficultyLevel(1.3f,	3f,		1f,		3f);

	/// <summary>
	/// Upgrade levels per tier of the upgrade tables (level 7 is tier 1 and 2/5 of the way to
	/// tier 2).
	/// </summary>
	public int				_MaxUpgradeVal					= 5;

	public int				_MaxNumCollectedLaser			= 5;
	public int				_MaxNumCollectedEnergyShield	= 5;
	public int				_MaxNumCollectedMegaBomb		= 3;

	/// <summary>
	/// The ship's speed multiplier range; the ship flies at the top of it.
	/// </summary>
	public Vector2			_MinMaxSpeedMultipier			= new Vector2(0.8f, 1f);

	/// <summary>
	/// How much faster an upgraded weapon fires.
	/// </summary>
	public float			_UpgradedFireRateMultipier		= 1.5f;

	public int				_BonusPointsForAllStars			= 2500;
	public int				_BonusPointsForSavedPeople		= 2500;
	public int				_BonusPointsForDestroyedObjects	= 2500;
	public int				_BonusPointsForUntouched		= 5000;

	/// <summary>
	/// Friends playing the game needed to unlock the tournament.
	/// </summary>
	public int				_NumGCFriendsToUnlock			= 3;

	private const int		NUM_NORMAL_STAGES		= 8;
	private const int		NUM_BONUS_STAGES		= 1;
	private const int		NUM_TOURNAMENT_STAGES	= 1;

	public DifficultyLevel GetDifficultyLevel(EGameDifficulty eDifficulty)
	{
		switch (eDifficulty)
		{
		case EGameDifficulty.Hard:		return difficultyHard;
		case EGameDifficulty.Insane:	return difficultyInsane;
		case EGameDifficulty.Nightmare:	return difficultyNightmare;
		}
		return difficultyNormal;
	}

	public static int GetMaxNumStages(GameSettings.EStageType eStageType)
	{
		switch (eStageType)
		{
		case GameSettings.EStageType.BONUS:			return NUM_BONUS_STAGES;
		case GameSettings.EStageType.TOURNAMENT:	return NUM_TOURNAMENT_STAGES;
		}
		return NUM_NORMAL_STAGES;
	}

	/// <summary>
	/// The sum of the best scores of every normal and bonus stage.
	/// </summary>
	public static int GlobalHiScore
	{
		get
		{
			int nHiScore = 0;

			for (int i = 1; i <= NUM_NORMAL_STAGES; i++)
			{
				nHiScore += PlayerPrefsWrapper.GetIntSecure(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.NORMAL) + i + "_HiS", 0);
			}

			for (int i = 1; i <= NUM_BONUS_STAGES; i++)
			{
				nHiScore += PlayerPrefsWrapper.GetIntSecure(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.BONUS) + i + "_HiS", 0);
			}

			return nHiScore;
		}
	}
}
