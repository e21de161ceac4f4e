/*
 * Drives one stage button on the stage-select dialog from saved progress. Init reads the stage
 * flag, the per-difficulty button flags and a 4×4 grid of mission results, works out unlock and
 * completion from missions and high scores, and saves what it derives through SetIntCloud. It then
 * sets the medals, line colour, lock icon and name. SetJustUnlocked, ClearJustCompleted,
 * ShowSmallMedalsRows and SetProgressUnlockVisible later change the same objects in place, so they
 * rely on Init having run. A stage with a progress root can also be unlocked by poll votes, shown
 * as a ring and percentage in place of the lock.
 */
using UnityEngine;

[System.Serializable]
public class NormalStageData : StageData 
{
	public int 					_MedalsToUnlock;
	public TextMesh				_StageName;
	public GameObject 			_MedalsDefaultRoot;
	public Renderer[] 			_MedalsDefault;
	public GameObject			_MedalsHardRoot;
	public Renderer[]			_MedalsHard;
	public GameObject			_MedalsInsineRoot;
	public Renderer[]			_MedalsInsine;
	public GameObject			_MedalsNightmareRoot;
	public Renderer[]			_MedalsNightmare;
	public int 					_NumVotesToUnlock;
	public GameObject			_ProgressRoot;
	public Renderer				_ProgressRing;
	public TextMesh				_ProgressPercent;
	public GameObject			_MarkerProgress;
	public Color				_ProgressTextSelectedColor = Color.white;
	public Color				_ProgressTextNotSelectedColor = Color.white;
	public bool					_CommingSoon;

	/// <summary>
	/// The getter is true when either the marker or the locked-selected object is active. The
	/// setter picks by state: unlocked stages toggle the marker and selection FX. Locked stages
	/// with a visible progress root only recolour the percentage and toggle the progress marker if
	/// one is set. Other locked stages swap the lock icon for its selected form.
	/// </summary>
	public override bool Selected 
	{
		get
		{
			return _Marker.activeSelf || _LockedSelected.activeSelf;
		}
		set
		{
			if(Unlocked)
			{
				_Marker.SetActive(value);
				FxSelectedEnabled = value;
			}
			else
			{
				if(_ProgressRoot != null && _ProgressRoot.activeSelf)
				{
					if(_MarkerProgress)
					{
						_MarkerProgress.SetActive(value);
						_ProgressPercent.color = value ? _ProgressTextSelectedColor : _ProgressTextNotSelectedColor;
					}
					else
						_ProgressPercent.color = value ? _ProgressTextSelectedColor : _ProgressTextNotSelectedColor;
				}
				else
				{
					_LockedSelected.SetActive(value);
					_Locked.SetActive(!value);
				}
			}
		}
	}

	public override bool IconLockedVisible
	{
		set
		{
			base.IconLockedVisible = value; 
			// The stage name is shown exactly when the lock icon is hidden.
			_StageName.gameObject.SetActive(!value);
		}

		get{ return base.IconLockedVisible; }
	}

	public override bool IsUnlockedByPoll
	{
		// A stage counts as poll-unlockable just by having a progress root assigned.
		get{ return _ProgressRoot != null; }
	}

	public override int NumMedalsToUnlock
	{
		get{ return _MedalsToUnlock; }
	}

	public override int NumVotesToUnlock
	{
		get{ return _NumVotesToUnlock; }
	}

	public override bool SufficientNumVotes
	{
		// Reads the vote count stored as a string under "poll_level" plus the stage number,
		// defaulting to "1"; an unparsable value leaves nNumVotes at 0. E.g. a stored "3" with
		// _NumVotesToUnlock 5 gives false.
		get{ int nNumVotes = 0; int.TryParse(PlayerPrefsWrapper.GetString("poll_level"+m_nStageNumber, "1"), out nNumVotes); return nNumVotes >= NumVotesToUnlock; }
	}

	public override void Init (int nSelectedStage, DialogSelectStage coDialog, GameSettings.EStageType eStageType)
	{
		base.Init (nSelectedStage, coDialog, eStageType);

		// As these two reads treat it, the stage flag is 0 when locked, nonzero when unlocked and
		// 2 when completed.
		m_bCompleted 		= PlayerPrefsWrapper.GetInt(m_sSelectedStageName,0) ==2;
		m_bUnlocked 		= PlayerPrefsWrapper.GetInt(m_sSelectedStageName,0) != 0;	
		m_bBtnHardPressed 	= PlayerPrefsWrapper.GetInt("Btn_Hard_St"+m_sSelectedStageName,0) == 1;	
		m_bBtnInsinePressed = PlayerPrefsWrapper.GetInt("Btn_Insine_St"+m_sSelectedStageName,0) == 1;	
		m_bBtnNightmarePressed = PlayerPrefsWrapper.GetInt("Btn_Nightmare_St"+m_sSelectedStageName,0) == 1;	
		
		// Columns of _MissionsComplete run Default, Hard, Insane, Nightmare, the same order as the
		// (EGameDifficulty) cast below and in ClearJustCompleted. Only a value of 1 lights a
		// medal; 0 and 2 both get the off material.
		for(int nMission=0;nMission<4;nMission++)
		{
			_MissionsComplete[nMission,0] = PlayerPrefsWrapper.GetInt(MissionsManager.GetNameForMission(nSelectedStage, nMission, EGameDifficulty.Default, eStageType),0);
			_MissionsComplete[nMission,1] = PlayerPrefsWrapper.GetInt(MissionsManager.GetNameForMission(nSelectedStage, nMission, EGameDifficulty.Hard, eStageType),0);
			_MissionsComplete[nMission,2] = PlayerPrefsWrapper.GetInt(MissionsManager.GetNameForMission(nSelectedStage, nMission, EGameDifficulty.Insane, eStageType),0);
			_MissionsComplete[nMission,3] = PlayerPrefsWrapper.GetInt(MissionsManager.GetNameForMission(nSelectedStage, nMission, EGameDifficulty.Nightmare, eStageType),0);
			_MedalsDefault[nMission].material = _MissionsComplete[nMission,0] == 1? coDialog._MaterialMedalsOn[nMission] : coDialog._MaterialMedalsOff[nMission];
			_MedalsHard[nMission].material = _MissionsComplete[nMission,1] == 1? coDialog._MaterialMedalsOn[nMission] : coDialog._MaterialMedalsOff[nMission];
			_MedalsInsine[nMission].material = _MissionsComplete[nMission,2] == 1? coDialog._MaterialMedalsOn[nMission] : coDialog._MaterialMedalsOff[nMission];
			_MedalsNightmare[nMission].material = _MissionsComplete[nMission,3] == 1? coDialog._MaterialMedalsOn[nMission] : coDialog._MaterialMedalsOff[nMission];

			for(int nDifficulty=0;nDifficulty<4;nDifficulty++)
			{
				// A just-completed value of 2 is saved as 1, but the array keeps 2 for this
				// session, so the medal stays off until ClearJustCompleted turns it on.
				if(_MissionsComplete[nMission,nDifficulty] == 2)
				   PlayerPrefsWrapper.SetIntCloud(MissionsManager.GetNameForMission(m_nStageNumber, nMission, (EGameDifficulty)nDifficulty, eStageType), 1);			
			}
		}

		if(!m_bUnlocked)
		{
			// Any Default-difficulty mission result above zero unlocks a stage whose flag says
			// locked, and the unlock is saved.
			for(int nMission=0;nMission<4;nMission++)
			{
				if(_MissionsComplete[nMission,0] > 0)
				{
					PlayerPrefsWrapper.SetIntCloud(m_sSelectedStageName,1);
					m_bUnlocked = true;
					break;
				}
			}
		}

		if(m_bUnlocked && !m_bCompleted)
		{
			// Only missions 1 and 3 on Default mark the stage completed; missions 0 and 2 alone do
			// not.
			if(_MissionsComplete[1,0] > 0 || _MissionsComplete[3,0] > 0)
			{
				PlayerPrefsWrapper.SetIntCloud(m_sSelectedStageName,2);
				m_bCompleted = true;
			}		
		}

		// A saved high score for this stage unlocks it, and one for the next stage marks it
		// completed. For stage 4 the NORMAL-prefixed keys ending in 4_HiS and 5_HiS are checked.
		if(!m_bUnlocked && PlayerPrefsWrapper.GetIntSecure(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.NORMAL) + nSelectedStage + "_HiS", 0) > 0)
		{
			PlayerPrefsWrapper.SetIntCloud(m_sSelectedStageName, 1);
			m_bUnlocked = true;
		}

		if(m_bUnlocked && !m_bCompleted && PlayerPrefsWrapper.GetIntSecure(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.NORMAL) + (nSelectedStage+1) + "_HiS", 0) > 0)
		{
			PlayerPrefsWrapper.SetIntCloud(m_sSelectedStageName, 2);
			m_bCompleted = true;		
		}

		_MedalsDefaultRoot.SetActive(true);
		// A harder medal row shows only when its difficulty is unlocked and IsMissionJustCompleted
		// is false for the next-easier difficulty. ShowSmallMedalsRows later shows the rows
		// without that condition.
		_MedalsHardRoot.SetActive(HardUnlocked && !IsMissionJustCompleted(EGameDifficulty.Default));
		_MedalsInsineRoot.SetActive(InsineUnlocked && !IsMissionJustCompleted(EGameDifficulty.Hard));
		_MedalsNightmareRoot.SetActive(NightmareUnlocked && !IsMissionJustCompleted(EGameDifficulty.Insane));

		// UnlockAll overrides the flags after every save above, so it changes the display but is
		// never stored; the medal rows were already decided.
		if(GameSettings.UnlockAll)
		{
			m_bUnlocked = true;
			m_bCompleted = true;
		}
		
		if(m_bUnlocked)
		{
			if(_Line)
			{
				Color color = coDialog._ColorStageUnlocked;
				Util.SetMaterialColor(_Line.material, color);
			}
		}
		else
		{
			_MedalsDefaultRoot.SetActive(false);
			
			if(_Line)
				Util.SetMaterialColor(_Line.material, coDialog._ColorStageLocked);
				
			// A locked stage loses its touch-down target while the button stays enabled;
			// SetJustUnlocked restores it from m_GOBtnOnTouchDown.
			_Button._GameObjectOnTouchDown = null;
		}
		
		_Button.Enabled = true;
		
		if(_ProgressRoot)
		{
			_ProgressRoot.SetActive(false);	
		}
		
		_Locked.SetActive(!m_bUnlocked);	
		_BkgLeft.gameObject.SetActive(m_bUnlocked);
		_StageName.gameObject.SetActive(m_bUnlocked);
	}
	
	public override void SetJustUnlocked ()
	{
		// Marks the stage unlocked, shows the exclamation mark and saves flag 1. The stage name
		// stays hidden, and _Locked stays active unless a progress root is showing.
		m_bUnlocked = true;
		JustUnlocked = true;
		ExclamationMarkVisible = true;
		
		_MedalsDefaultRoot.SetActive(true);
		
		_Button._GameObjectOnTouchDown = m_GOBtnOnTouchDown;
		
		if(_Line)
		{
			Color color = m_CODialogSelectStage._ColorStageUnlocked;
			Util.SetMaterialColor(_Line.material, color);
		}
		
		if(!_ProgressRoot)
			_Locked.SetActive(true);
		else
			_Locked.SetActive(!_ProgressRoot.activeSelf);

		_BkgLeft.gameObject.SetActive(m_bUnlocked);
		_StageName.gameObject.SetActive(false);
		
		PlayerPrefsWrapper.SetIntCloud(m_sSelectedStageName,1);
	}

	public override void SetUnlocked(bool bUnlocked, Color vNotSelected, Color vSelected)
	{
		base.SetUnlocked(bUnlocked, vNotSelected, vSelected);
		
		if(bUnlocked)
			_StageName.color = vSelected;
		else
			_StageName.color = vNotSelected;
	}
	
	public override void ShowSmallMedalsRows ()
	{
		_MedalsHardRoot.SetActive(HardUnlocked);
		_MedalsInsineRoot.SetActive(InsineUnlocked);
		_MedalsNightmareRoot.SetActive(NightmareUnlocked);
	}

	public override void ClearJustCompleted(int nMissionIndex, EGameDifficulty eDifficulty)
	{
		// Only a just-completed entry (2) is changed, to 1, and its medal in the row for
		// eDifficulty is shown with the on material. Entries of 0 or 1 are left alone, so repeated
		// calls do nothing.
		if(_MissionsComplete[nMissionIndex,(int)eDifficulty] == 2)
		{
			_MissionsComplete[nMissionIndex,(int)eDifficulty] = 1;
			switch(eDifficulty)
			{
			case EGameDifficulty.Default:
				_MedalsDefault[nMissionIndex].gameObject.SetActive(true);			
				_MedalsDefault[nMissionIndex].material = m_CODialogSelectStage._MaterialMedalsOn[nMissionIndex];
				break;
			case EGameDifficulty.Hard:
				_MedalsHard[nMissionIndex].gameObject.SetActive(true);			
				_MedalsHard[nMissionIndex].material = m_CODialogSelectStage._MaterialMedalsOn[nMissionIndex];
				break;			
			case EGameDifficulty.Insane:
				_MedalsInsine[nMissionIndex].gameObject.SetActive(true);			
				_MedalsInsine[nMissionIndex].material = m_CODialogSelectStage._MaterialMedalsOn[nMissionIndex];
				break;			
			case EGameDifficulty.Nightmare:
				_MedalsNightmare[nMissionIndex].gameObject.SetActive(true);			
				_MedalsNightmare[nMissionIndex].material = m_CODialogSelectStage._MaterialMedalsOn[nMissionIndex];
				break;			
			}
		}
	}

	public override void SetProgressUnlockVisible(bool bVisible, float fProgress)
	{
		if(_ProgressRoot)
			_ProgressRoot.SetActive(bVisible);
		
		if(bVisible)
		{
			_Locked.SetActive(false);	
			_LockedSelected.SetActive(false);
		
			if(_ProgressRing)
				_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + fProgress, 0f));
		
			if(_ProgressPercent)
				_ProgressPercent.text = Mathf.FloorToInt(fProgress*100).ToString() + "%";
		}
		else
			Selected = m_bSelected;
	}
}
