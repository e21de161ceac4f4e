using System;
using UnityEngine;

/// <summary>
/// The four missions of the stage being played. StartAllMissions starts them with the stage; a
/// mission done in the run is saved for the stage and difficulty under GetNameForMission
/// (PlayerPrefs int: 2 = just completed, which the stage select shows and turns into 1 = done)
/// when the stage ends. Each mission done adds one to the summary's multiplier.
/// </summary>
public class MissionsManager : TSingleton<MissionsManager>
{
	public const int NUM_MISSIONS = 4;

	/// <summary>
	/// Missions 1 and 3 can only be done by completing the stage.
	/// </summary>
	[NonSerialized]
	public TMission[] _Missions = new TMission[]
	{
		new TMission(TMission.EMissionType.DESTROY_UNITS,	70f,	"ID_MISSION_DESTROY"),
		new TMission(TMission.EMissionType.COLLECT_STARS,	100f,	"ID_MISSION_STARS"),
		new TMission(TMission.EMissionType.RESCUE_HUMANS,	100f,	"ID_MISSION_HUMANS"),
		new TMission(TMission.EMissionType.UNTOUCHED,		0f,		"ID_MISSION_UNTOUCHED"),
	};

	/// <summary>
	/// The medal icon of a mission done.
	/// </summary>
	public Material _MaterialIconMissionCompleted;

	private bool m_bMissionsRunning;

	#region Component
	protected override void Awake()
	{
		base.Awake();

		if (TSingleton<MissionsManager>.singleton == this)
		{
			for (int i = 0; i < _Missions.Length; i++)
			{
				_Missions[i]._MaterialIconMissionCompleted = _MaterialIconMissionCompleted;
			}

			Stage.EventGameCompleted	+= EvGameCompleted;
			Stage.EventGameOver			+= EvGameOver;
		}
	}

	protected override void OnDestroy()
	{
		if (TSingleton<MissionsManager>.singleton == this)
		{
			Stage.EventGameCompleted	-= EvGameCompleted;
			Stage.EventGameOver			-= EvGameOver;
		}

		base.OnDestroy();
	}

	private void Update()
	{
		if (m_bMissionsRunning && Stage.singleton)
		{
			CheckMissions(false);
		}
	}
	#endregion

	#region Missions
	public void StartAllMissions()
	{
		for (int i = 0; i < _Missions.Length; i++)
		{
			_Missions[i].Begin();
		}
		m_bMissionsRunning = true;
	}

	public bool AllMissionCompleted
	{
		get
		{
			for (int i = 0; i < _Missions.Length; i++)
			{
				if (!_Missions[i].Completed)
					return false;
			}
			return true;
		}
	}

	/// <summary>
	/// One for each mission done in this run.
	/// </summary>
	public int GetMultiplier()
	{
		int nMultiplier = 0;
		for (int i = 0; i < _Missions.Length; i++)
		{
			if (_Missions[i].Completed)
				nMultiplier++;
		}
		return nMultiplier;
	}

	/// <summary>
	/// The medals won so far: the missions done on every normal and bonus stage in every
	/// difficulty.
	/// </summary>
	public int GetMissionsCompletedNum()
	{
		return CountCompleted(GameSettings.EStageType.NORMAL) + CountCompleted(GameSettings.EStageType.BONUS);
	}

	/// <summary>
	/// The save key of a mission, e.g. "Stage3_Mission1_Hard" or "StageB1_Mission0_Default".
	/// </summary>
	public static string GetNameForMission(int nStage, int nMission, EGameDifficulty eDifficulty, GameSettings.EStageType eStageType)
	{
		return GameSettings.GetStageStatusPrefix(eStageType) + nStage + "_Mission" + nMission + "_" + eDifficulty.ToString();
	}

	private int CountCompleted(GameSettings.EStageType eStageType)
	{
		int nCompleted = 0;
		int nNumStages = GlobalGameData.GetMaxNumStages(eStageType);

		for (int nStage = 1; nStage <= nNumStages; nStage++)
		{
			for (int nMission = 0; nMission < NUM_MISSIONS; nMission++)
			{
				for (int nDifficulty = 0; nDifficulty <= (int)EGameDifficulty.Nightmare; nDifficulty++)
				{
					if (PlayerPrefsWrapper.GetInt(GetNameForMission(nStage, nMission, (EGameDifficulty)nDifficulty, eStageType), 0) > 0)
						nCompleted++;
				}
			}
		}
		return nCompleted;
	}

	private void CheckMissions(bool bStageCompleted)
	{
		for (int i = 0; i < _Missions.Length; i++)
		{
			_Missions[i].Check(Stage.singleton, bStageCompleted);
		}
	}

	/// <summary>
	/// Saves the missions done that were not done before; a tournament has no medals.
	/// </summary>
	private void SaveMissions()
	{
		m_bMissionsRunning = false;

		if (GameSettings.IsSelectedTournamentStage)
			return;

		for (int i = 0; i < _Missions.Length; i++)
		{
			if (_Missions[i].Completed)
			{
				string strKey = GetNameForMission(GameSettings.SelectedStage, i, GameSettings.SelectedDifficulty, GameSettings.SelectedStageType);
				if (PlayerPrefsWrapper.GetInt(strKey, 0) == 0)
				{
					PlayerPrefsWrapper.SetIntCloud(strKey, 2);
				}
			}
		}
	}

	private void EvGameCompleted()
	{
		if (m_bMissionsRunning && Stage.singleton)
		{
			CheckMissions(true);
			SaveMissions();
		}
	}

	private void EvGameOver()
	{
		if (m_bMissionsRunning && Stage.singleton)
		{
			CheckMissions(false);
			SaveMissions();
		}
	}
	#endregion
}
