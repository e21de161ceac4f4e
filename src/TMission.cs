using System;
using UnityEngine;

/// <summary>
/// One mission of a stage: destroy or rescue a share of the units or people (done as soon as the
/// share is reached), collect a share of the stars or take no damage (done when the stage is
/// completed). _Value is the share in percent; the description is the text _DescriptionID with
/// _Value put in.
/// </summary>
[Serializable]
public class TMission
{
	public enum EMissionType
	{
		DESTROY_UNITS = 0,
		COLLECT_STARS,
		RESCUE_HUMANS,
		UNTOUCHED
	}

	public EMissionType	_Type;
	public float		_Value;
	public string		_DescriptionID;
	public Material		_MaterialIconMissionCompleted;

	private bool		m_bCompleted;

	public TMission()
	{
	}

	public TMission(EMissionType eType, float fValue, string strDescriptionID)
	{
		_Type			= eType;
		_Value			= fValue;
		_DescriptionID	= strDescriptionID;
	}

	public bool Completed
	{
		get { return m_bCompleted; }
	}

	public string Description
	{
		get { return string.Format(TSingleton<LocalizationManager>.singleton.GetText(_DescriptionID), _Value); }
	}

	/// <summary>
	/// Starts the mission again, not done.
	/// </summary>
	public void Begin()
	{
		m_bCompleted = false;
	}

	/// <summary>
	/// Checks the stage's counters; bStageCompleted when the stage has just been completed.
	/// </summary>
	public void Check(Stage coStage, bool bStageCompleted)
	{
		if (m_bCompleted)
			return;

		switch (_Type)
		{
		case EMissionType.DESTROY_UNITS:
			m_bCompleted = Percent(coStage._Stats_UnitsDestroyed, coStage._Stats_UnitsTotal) >= _Value;
			break;
		case EMissionType.RESCUE_HUMANS:
			m_bCompleted = Percent(coStage._Stats_HumanRescued, coStage._Stats_HumansTotal) >= _Value;
			break;
		case EMissionType.COLLECT_STARS:
			m_bCompleted = bStageCompleted && Percent(coStage._Stats_StarsCollected, coStage._Stats_StarsTotal) >= _Value;
			break;
		case EMissionType.UNTOUCHED:
			m_bCompleted = bStageCompleted && !coStage._Stats_ShipTookDamage;
			break;
		}
	}

	/// <summary>
	/// Share of nDone in nTotal in percent; with nothing to do it is all done.
	/// </summary>
	private static float Percent(int nDone, int nTotal)
	{
		return nTotal > 0 ? 100f * nDone / nTotal : 100f;
	}
}
