using System;
using UnityEngine;

/// <summary>
/// A bonus stage tile: unlocked by its saved status (see StageData), which the stage select sets
/// once enough medals (_MedalsToUnlock) are held.
/// </summary>
[Serializable]
public class BonusStageData : StageData
{
	public int _MedalsToUnlock;

	public override int NumMedalsToUnlock
	{
		get { return _MedalsToUnlock; }
	}

	public override void Init(int nSelectedStage, DialogSelectStage coDialog, GameSettings.EStageType eStageType)
	{
		base.Init(nSelectedStage, coDialog, eStageType);

		int nStatus = PlayerPrefsWrapper.GetInt(m_sSelectedStageName, 0);
		m_bUnlocked = nStatus != 0;
		m_bCompleted = nStatus == 2;

		// As for normal stages, UnlockAll changes only what is in memory.
		if(GameSettings.UnlockAll)
		{
			m_bUnlocked = true;
			m_bCompleted = true;
		}

		if(_Line)
		{
			Util.SetMaterialColor(_Line.material, m_bUnlocked ? coDialog._ColorStageUnlocked : coDialog._ColorStageLocked);
		}

		if(!m_bUnlocked)
		{
			_Button._GameObjectOnTouchDown = null;
		}

		_Button.Enabled = true;
		_Locked.SetActive(!m_bUnlocked);
		_BkgLeft.gameObject.SetActive(m_bUnlocked);
	}
}
