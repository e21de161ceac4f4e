using System;
using UnityEngine;

/// <summary>
/// The panel beside the stage map that describes the selected stage. One popup shows at a time,
/// by type: the stage's details (hi score, difficulty pages, medals), the "finish the previous
/// stage" note, coming soon, the poll, or the tournament. Show and Hide animate through the
/// popups' DialogInOut and raise EventEndShowing and EventEndHiding when done.
/// </summary>
public class PopUpStageDetails : MonoBehaviour
{
	public enum EPopUpType
	{
		NONE = 0,
		STAGE_DETAILS,
		UNLOCK_PREV_STAGE,
		COMMING_SOON,
		POLL,
		TOURNAMENT
	}

	/// <summary>
	/// The difficulty pages of the details popup: one page per difficulty, side by side along x
	/// _PageWidth apart, with only the unlocked ones reachable. The chosen page is the selected
	/// difficulty and is saved for the stage.
	/// </summary>
	[Serializable]
	public class DifficultyMover
	{
		public Transform	_Pages;
		public float		_PageWidth	= 10.0f;
		public float		_Speed		= 8.0f;

		int					m_nPage;
		int					m_nNumPages	= 1;
		int					m_nStageIndex;
		Vector3				m_vTarget;

		public int Page
		{
			get { return m_nPage; }
		}

		public void Init(int nStageIndex, int nNumPages, int nPage)
		{
			m_nStageIndex = nStageIndex;
			m_nNumPages = Mathf.Max(1, nNumPages);
			m_nPage = Mathf.Clamp(nPage, 0, m_nNumPages - 1);
			m_vTarget = GetPagePosition(m_nPage);
			_Pages.localPosition = m_vTarget;
			GameSettings.SelectedDifficulty = (EGameDifficulty)m_nPage;
		}

		Vector3 GetPagePosition(int nPage)
		{
			Vector3 vPos = _Pages.localPosition;
			vPos.x = -nPage * _PageWidth;
			return vPos;
		}

		public void MoveTo(int nPage)
		{
			m_nPage = Mathf.Clamp(nPage, 0, m_nNumPages - 1);
			m_vTarget = GetPagePosition(m_nPage);
			GameSettings.SelectedDifficulty = (EGameDifficulty)m_nPage;
			PlayerPrefsWrapper.SetInt(GameSettings.StageNamePrefix + "_SelDif" + m_nStageIndex, m_nPage);
		}

		public void MoveToNextPage()
		{
			MoveTo(m_nPage + 1);
		}

		public void MoveToPrevPage()
		{
			MoveTo(m_nPage - 1);
		}

		public void Update(float fDeltaTime)
		{
			_Pages.localPosition = Vector3.Lerp(_Pages.localPosition, m_vTarget, Mathf.Clamp01(_Speed * fDeltaTime));
		}
	}

	public event Action EventEndShowing;
	public event Action EventEndHiding;

	public DialogInOut		_StageDetails;
	public DialogInOut		_UnlockPrevStage;
	public DialogInOut		_CommingSoon;
	public DialogInOut		_Poll;
	public DialogInOut		_Tournament;
	public GameObject		_Dots;
	public TextMesh			_HiScore;
	public GameObject		_BtnDifficultyLeft;
	public GameObject		_BtnDifficultyRight;
	public AudioSource		_SfxBtnDifficulty;
	/// <summary>
	/// The medal icons per difficulty row (Default, Hard, Insane, Nightmare), 4 missions each:
	/// row r holds entries 4r to 4r + 3.
	/// </summary>
	public Renderer[]		_Medals;
	public Material[]		_MaterialMedalsOn;
	public Material[]		_MaterialMedalsOff;
	public DifficultyMover	_DifficultyMover;

	EPopUpType				m_eShown		= EPopUpType.NONE;
	DialogInOut				m_CoAnimating	= null;
	bool					m_bAnimatingIn	= false;

	DialogInOut GetPopUp(EPopUpType eType)
	{
		switch(eType)
		{
		case EPopUpType.STAGE_DETAILS:		return _StageDetails;
		case EPopUpType.UNLOCK_PREV_STAGE:	return _UnlockPrevStage;
		case EPopUpType.COMMING_SOON:		return _CommingSoon;
		case EPopUpType.POLL:				return _Poll;
		case EPopUpType.TOURNAMENT:			return _Tournament;
		}
		return null;
	}

	public bool DotsVisible
	{
		set { _Dots.SetActive(value); }
	}

	/// <summary>
	/// Shows the popup of the type at once and hides the others; NONE hides all.
	/// </summary>
	public void SetVisible(EPopUpType eType)
	{
		m_CoAnimating = null;
		m_eShown = eType;

		for(EPopUpType e = EPopUpType.STAGE_DETAILS; e <= EPopUpType.TOURNAMENT; e++)
		{
			GetPopUp(e).SetVisible(e == eType);
		}
	}

	/// <summary>
	/// The popups report the ends of their animations; only the one animating counts.
	/// </summary>
	void Awake()
	{
		for(EPopUpType e = EPopUpType.STAGE_DETAILS; e <= EPopUpType.TOURNAMENT; e++)
		{
			DialogInOut coPopUp = GetPopUp(e);
			coPopUp._EvEndShowing += delegate { EvPopUpEndShowing(coPopUp); };
			coPopUp._EvEndHiding += delegate { EvPopUpEndHiding(coPopUp); };
		}
	}

	/// <summary>
	/// Animates the popup of the type in; the others are hidden at once. A popup that is fully
	/// shown already has ended its showing.
	/// </summary>
	public void Show(StageData coStage, EPopUpType eType)
	{
		for(EPopUpType e = EPopUpType.STAGE_DETAILS; e <= EPopUpType.TOURNAMENT; e++)
		{
			if(e != eType)
			{
				GetPopUp(e).SetVisible(false);
			}
		}

		m_eShown = eType;
		m_CoAnimating = null;
		DialogInOut coPopUp = GetPopUp(eType);
		if(coPopUp == null)
		{
			return;
		}

		if(coPopUp.gameObject.activeSelf && coPopUp.IsActive)
		{
			if(EventEndShowing != null)
			{
				EventEndShowing();
			}
			return;
		}

		m_CoAnimating = coPopUp;
		m_bAnimatingIn = true;
		coPopUp.gameObject.SetActive(true);
		coPopUp.Visible = true;
	}

	/// <summary>
	/// Animates the shown popup out. With none shown, the hide has ended already.
	/// </summary>
	public void Hide()
	{
		DialogInOut coPopUp = GetPopUp(m_eShown);
		m_eShown = EPopUpType.NONE;
		m_CoAnimating = null;

		if(coPopUp == null || !coPopUp.gameObject.activeSelf || !coPopUp.Visible)
		{
			if(EventEndHiding != null)
			{
				EventEndHiding();
			}
			return;
		}

		m_CoAnimating = coPopUp;
		m_bAnimatingIn = false;
		coPopUp.Visible = false;
	}

	void EvPopUpEndShowing(DialogInOut coPopUp)
	{
		if(coPopUp == m_CoAnimating && m_bAnimatingIn)
		{
			m_CoAnimating = null;
			if(EventEndShowing != null)
			{
				EventEndShowing();
			}
		}
	}

	/// <summary>
	/// A popup that has animated out is switched off.
	/// </summary>
	void EvPopUpEndHiding(DialogInOut coPopUp)
	{
		if(coPopUp == m_CoAnimating && !m_bAnimatingIn)
		{
			m_CoAnimating = null;
			coPopUp.SetVisible(false);
			if(EventEndHiding != null)
			{
				EventEndHiding();
			}
		}
	}

	void Update()
	{
		_DifficultyMover.Update(Time.deltaTime);
	}

	/// <summary>
	/// Fills the details for a stage: its saved hi score, its difficulty pages (as many as are
	/// unlocked, on the selected difficulty) and its medal rows.
	/// </summary>
	public void UpdateDetails(StageData coStage, int nStageIndex, GameSettings.EStageType eStageType)
	{
		int nHiScore = PlayerPrefsWrapper.GetIntSecure(GameSettings.GetShortStageNamePrefix(eStageType) + (nStageIndex + 1) + "_HiS", 0);
		_HiScore.text = nHiScore.ToString();

		int nNumPages = 1;
		if(coStage.HardUnlocked)		nNumPages++;
		if(coStage.InsineUnlocked)		nNumPages++;
		if(coStage.NightmareUnlocked)	nNumPages++;
		_DifficultyMover.Init(nStageIndex, nNumPages, (int)GameSettings.SelectedDifficulty);

		UpdateMedals(coStage);
		ShowBtnDifficulty(false, coStage);
	}

	/// <summary>
	/// A medal shows lit once its mission is done; a just-done one stays unlit until
	/// ShowMedalJustCompleted.
	/// </summary>
	void UpdateMedals(StageData coStage)
	{
		for(int i = 0; i < _Medals.Length && i < 16; i++)
		{
			int nMission = i % 4;
			bool bDone = coStage._MissionsComplete[nMission, i / 4] == 1;
			_Medals[i].material = bDone ? _MaterialMedalsOn[nMission] : _MaterialMedalsOff[nMission];
		}
	}

	/// <summary>
	/// Animates the details in for the stage.
	/// </summary>
	public void ShowStageDetails(StageData coStage, int nStageIndex)
	{
		Show(coStage, EPopUpType.STAGE_DETAILS);
		DotsVisible = coStage.Unlocked;
	}

	/// <summary>
	/// Shows the difficulty arrows when the stage has more than one difficulty open; returns
	/// whether they are shown.
	/// </summary>
	public bool ShowBtnDifficulty(bool bPlaySfx, StageData coStage)
	{
		bool bShow = coStage.Unlocked && coStage.HardUnlocked;
		_BtnDifficultyLeft.SetActive(bShow);
		_BtnDifficultyRight.SetActive(bShow);

		if(bShow && bPlaySfx)
		{
			_SfxBtnDifficulty.Play();
		}
		return bShow;
	}

	/// <summary>
	/// Lights the medals of missions just done and marks them shown; returns whether there was
	/// any.
	/// </summary>
	public bool ShowMedalJustCompleted(StageData coStage, int nStageIndex)
	{
		bool bAny = false;

		for(int nDifficulty = 0; nDifficulty < 4; nDifficulty++)
		{
			for(int nMission = 0; nMission < 4; nMission++)
			{
				if(coStage._MissionsComplete[nMission, nDifficulty] == 2)
				{
					coStage.ClearJustCompleted(nMission, (EGameDifficulty)nDifficulty);
					bAny = true;
				}
			}
		}

		if(bAny)
		{
			UpdateMedals(coStage);
		}
		return bAny;
	}

	/// <summary>
	/// After the details have come in: the medals just won are shown, then the medal rows and the
	/// difficulty arrows.
	/// </summary>
	public void EvEndShowingDetails(StageData coStage)
	{
		ShowMedalJustCompleted(coStage, 0);
		coStage.ShowSmallMedalsRows();
		ShowBtnDifficulty(false, coStage);
	}
}
