using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A stage tile of the stage select. The stage's state is saved under m_sSelectedStageName (the
/// stage type's status prefix, the stage number and "Status", e.g. "Stage3Status"): 0 locked, 1
/// unlocked, 2 completed. A difficulty opens when the one below it is completed on this stage
/// (completing the stage opens Hard; Stage saves "...HardCompleted" and "...InsaneCompleted" for
/// Insane and Nightmare). The exclamation mark of a newly unlocked stage stays until the stage is
/// selected, across runs, under "ExcMark_" plus the stage's name.
/// </summary>
[Serializable]
public class StageData
{
	public Transform	_Root;
	public TButton		_Button;
	public GameObject	_Marker;
	public GameObject	_Locked;
	public GameObject	_LockedSelected;
	public GameObject	_FxSelected;
	public Renderer		_Line;
	public Renderer		_BkgLeft;

	/// <summary>
	/// Per mission (rows) and difficulty (columns): 0 not done, 1 done, 2 just done and not yet
	/// shown.
	/// </summary>
	public int[,]		_MissionsComplete = new int[4, 4];

	protected DialogSelectStage	m_CODialogSelectStage;
	protected string			m_sSelectedStageName;
	protected string			m_sStagePrefix;
	protected int				m_nStageNumber;
	protected bool				m_bUnlocked;
	protected bool				m_bCompleted;
	protected bool				m_bBtnHardPressed;
	protected bool				m_bBtnInsinePressed;
	protected bool				m_bBtnNightmarePressed;
	protected bool				m_bSelected;
	/// <summary>
	/// The button's touch-down look, kept while a locked tile has none.
	/// </summary>
	protected GameObject		m_GOBtnOnTouchDown;

	bool						m_bJustUnlocked;
	bool						m_bExclamationMarkVisible;
	GameObject					m_GOExclamationMark;
	GameObject					m_GOFxJustUnlocked;

	const float					BLINK_TIME = 0.5f;

	public bool Unlocked
	{
		get { return m_bUnlocked; }
	}

	public bool Completed
	{
		get { return m_bCompleted; }
	}

	public bool HardUnlocked
	{
		get { return m_bCompleted; }
	}

	public bool InsineUnlocked
	{
		get { return m_bCompleted && PlayerPrefsWrapper.GetInt(m_sStagePrefix + m_nStageNumber + "HardCompleted", 0) == 1; }
	}

	public bool NightmareUnlocked
	{
		get { return InsineUnlocked && PlayerPrefsWrapper.GetInt(m_sStagePrefix + m_nStageNumber + "InsaneCompleted", 0) == 1; }
	}

	/// <summary>
	/// Unlocked in this visit to the stage select; the unlock effect has not played yet.
	/// </summary>
	public bool JustUnlocked
	{
		get { return m_bJustUnlocked; }
		set { m_bJustUnlocked = value; }
	}

	/// <summary>
	/// Saved at once. Hiding also removes the mark object; showing switches on a mark made by
	/// CreateExclamationMark.
	/// </summary>
	public bool ExclamationMarkVisible
	{
		get
		{
			return m_bExclamationMarkVisible;
		}
		set
		{
			m_bExclamationMarkVisible = value;
			PlayerPrefsWrapper.SetInt("ExcMark_" + m_sSelectedStageName, value ? 1 : 0);

			if(!value)
			{
				HideExclamationMark();
			}
			else if(m_GOExclamationMark != null)
			{
				m_GOExclamationMark.SetActive(true);
			}
		}
	}

	public bool FxSelectedEnabled
	{
		set { _FxSelected.SetActive(value); }
	}

	public virtual bool CanStartStage
	{
		get { return m_bUnlocked; }
	}

	/// <summary>
	/// An unlocked tile shows its marker and effect; a locked one swaps its two lock icons.
	/// </summary>
	public virtual bool Selected
	{
		get
		{
			return m_bSelected;
		}
		set
		{
			m_bSelected = value;

			if(m_bUnlocked)
			{
				_Marker.SetActive(value);
				FxSelectedEnabled = value;
			}
			else
			{
				_LockedSelected.SetActive(value);
				_Locked.SetActive(!value);
			}
		}
	}

	public virtual bool IconLockedVisible
	{
		get { return _Locked.activeSelf; }
		set { _Locked.SetActive(value); }
	}

	public virtual bool IsUnlockedByPoll
	{
		get { return false; }
	}

	public virtual bool SufficientNumVotes
	{
		get { return true; }
	}

	public virtual int NumMedalsToUnlock
	{
		get { return 0; }
	}

	public virtual int NumVotesToUnlock
	{
		get { return 0; }
	}

	/// <summary>
	/// Reads the common state; subclasses read the unlock state for their kind of stage.
	/// </summary>
	public virtual void Init(int nSelectedStage, DialogSelectStage coDialog, GameSettings.EStageType eStageType)
	{
		m_nStageNumber = nSelectedStage;
		m_CODialogSelectStage = coDialog;
		m_sStagePrefix = GameSettings.GetStageStatusPrefix(eStageType);
		m_sSelectedStageName = m_sStagePrefix + nSelectedStage + "Status";
		_MissionsComplete = new int[4, 4];

		// Init runs again on every show, after a locked tile may have dropped its touch-down look.
		if(m_GOBtnOnTouchDown == null)
		{
			m_GOBtnOnTouchDown = _Button._GameObjectOnTouchDown;
		}
		else
		{
			_Button._GameObjectOnTouchDown = m_GOBtnOnTouchDown;
		}

		m_bExclamationMarkVisible = PlayerPrefsWrapper.GetInt("ExcMark_" + m_sSelectedStageName, 0) == 1;
	}

	/// <summary>
	/// Unlocks the stage now (status 1 saved) and marks it for the unlock effect and the
	/// exclamation mark.
	/// </summary>
	public virtual void SetJustUnlocked()
	{
		m_bUnlocked = true;
		JustUnlocked = true;
		ExclamationMarkVisible = true;

		_Button._GameObjectOnTouchDown = m_GOBtnOnTouchDown;

		if(_Line)
		{
			Util.SetMaterialColor(_Line.material, m_CODialogSelectStage._ColorStageUnlocked);
		}

		_BkgLeft.gameObject.SetActive(true);

		PlayerPrefsWrapper.SetIntCloud(m_sSelectedStageName, 1);
	}

	/// <summary>
	/// Colours the line: vSelected for an unlocked stage, vNotSelected for a locked one.
	/// </summary>
	public virtual void SetUnlocked(bool bUnlocked, Color vNotSelected, Color vSelected)
	{
		if(_Line)
		{
			Util.SetMaterialColor(_Line.material, bUnlocked ? vSelected : vNotSelected);
		}
	}

	/// <summary>
	/// A tile without medal rows has nothing to show.
	/// </summary>
	public virtual void ShowSmallMedalsRows()
	{
	}

	/// <summary>
	/// A just-done mission (2) counts as done (1) once shown.
	/// </summary>
	public virtual void ClearJustCompleted(int nMissionIndex, EGameDifficulty eDifficulty)
	{
		if(_MissionsComplete[nMissionIndex, (int)eDifficulty] == 2)
		{
			_MissionsComplete[nMissionIndex, (int)eDifficulty] = 1;
		}
	}

	/// <summary>
	/// A tile without a poll has no progress to show.
	/// </summary>
	public virtual void SetProgressUnlockVisible(bool bVisible, float fProgress)
	{
	}

	public bool IsMissionJustCompleted(EGameDifficulty eDifficulty)
	{
		for(int nMission = 0; nMission < 4; nMission++)
		{
			if(_MissionsComplete[nMission, (int)eDifficulty] == 2)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Shows the exclamation mark made from the given prefab, or removes it.
	/// </summary>
	public void SetMarkerUnlockedVisible(bool bVisible, GameObject coFxPrefab)
	{
		if(bVisible)
		{
			CreateExclamationMark(coFxPrefab);
		}
		ExclamationMarkVisible = bVisible;
	}

	/// <summary>
	/// Places the mark on the tile, once.
	/// </summary>
	public void CreateExclamationMark(GameObject coFxPrefab)
	{
		if(m_GOExclamationMark == null)
		{
			m_GOExclamationMark = UnityEngine.Object.Instantiate(coFxPrefab, _Root.position, coFxPrefab.transform.rotation) as GameObject;
			m_GOExclamationMark.transform.parent = _Root;
		}
	}

	public void HideExclamationMark()
	{
		if(m_GOExclamationMark != null)
		{
			UnityEngine.Object.Destroy(m_GOExclamationMark);
			m_GOExclamationMark = null;
		}
	}

	/// <summary>
	/// Plays the unlock effect on the tile; evFxDestroyed is called once the effect object has
	/// gone (it removes itself when done, or HideJustUnlockedFx removes it).
	/// </summary>
	public void CreateFxJustUnlocked(GameObject coFxPrefab, Action evFxDestroyed)
	{
		HideJustUnlockedFx();
		m_GOFxJustUnlocked = UnityEngine.Object.Instantiate(coFxPrefab, _Root.position, coFxPrefab.transform.rotation) as GameObject;
		m_GOFxJustUnlocked.transform.parent = _Root;
		m_CODialogSelectStage.StartCoroutine(WaitFxJustUnlocked(m_GOFxJustUnlocked, evFxDestroyed));
	}

	IEnumerator WaitFxJustUnlocked(GameObject coFx, Action evFxDestroyed)
	{
		while(coFx != null)
		{
			yield return null;
		}

		if(evFxDestroyed != null)
		{
			evFxDestroyed();
		}
	}

	public void HideJustUnlockedFx()
	{
		if(m_GOFxJustUnlocked != null)
		{
			UnityEngine.Object.Destroy(m_GOFxJustUnlocked);
			m_GOFxJustUnlocked = null;
		}
	}

	/// <summary>
	/// Blinks the lock icon to point at a stage that can be unlocked; runs until stopped.
	/// </summary>
	public IEnumerator StartBlinking()
	{
		while(true)
		{
			_Locked.SetActive(!_Locked.activeSelf);
			yield return new WaitForSeconds(BLINK_TIME);
		}
	}

	/// <summary>
	/// Leaves the lock icon as the selection wants it.
	/// </summary>
	public void StopBlinking()
	{
		if(!m_bUnlocked)
		{
			_Locked.SetActive(!_LockedSelected.activeSelf);
		}
	}
}
