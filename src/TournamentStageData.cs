/*
 * Drives the tournament entry in the stage list. It unlocks only when enough app friends play and
 * the player is logged in, and it can start only while Tournament.singleton reports an active
 * tournament. Init clears the flags and calls CheckUnlocked, which recomputes unlock, visibility,
 * _Laury colours and the one-time exclamation mark, then reapplies the stored selection.
 * UpdateIsTournamentActive polls the tournament and, only when the active flag flips, recolours
 * and raises EventTournamentChangedState.
 */
using UnityEngine;

[System.Serializable]
public class TournamentStageData : StageData
{
    public GameObject _PrefabFxUnlocked;
    /// <summary>
    /// UpdateLaurColor writes elements 0 and 1, so at least two renderers are needed.
    /// </summary>
    public Renderer[] _Laury;
    public TournamentTimer _ProgressTimer;

    public Color _ColorLaurLocked = Color.white;
    public Color _ColorLaurNotActive = Color.blue;
    public Color _ColorLaurActive = Color.blue;

    private bool m_bIsTournamentActive = false;
    /// <summary>
    /// Last value given to Selected, kept so CheckUnlocked can reapply it after the unlock state
    /// changes.
    /// </summary>
    private bool m_bIsSelected = false;



    public event System.Action<TournamentStageData> EventTournamentChangedState;



    public bool HasRequiredNumFriends
    {
        get
        {
            // This stage need some friends playing the app.
            return
            (
                (TSingleton<FriendsManager>.singleton.NumAppFriendsNoPlayer) >=
                (TSingleton<GlobalGameData>.singleton._NumGCFriendsToUnlock)
            );
        }
    }

    public override bool CanStartStage
    {
        get
        {
            return m_bUnlocked && m_bIsTournamentActive;
        }
    }

    override public bool Selected
    {
        // Read from the shown marker objects rather than m_bIsSelected.
        get { return (_Marker.activeSelf || _LockedSelected.activeSelf); }
        // At most one marker is shown. Selected and unlocked shows _Marker with the fx, selected
        // and locked shows _LockedSelected, and unselected and locked shows _Locked. For example,
        // value true with Unlocked false leaves only _LockedSelected active.
        set
        {
            _Marker.SetActive(value && Unlocked);
            FxSelectedEnabled = (value && Unlocked);
            _Locked.SetActive(!value && !Unlocked);
            _LockedSelected.SetActive(value && !Unlocked);

            if (value)
                ExclamationMarkVisible = false;

            m_bIsSelected = value;
        }
    }

    public bool IsTournamentActive
    {
        get { return m_bIsTournamentActive; }
    }

    override public void Init(int nSelectedStage, DialogSelectStage coDialog, GameSettings.EStageType eStageType)
    {
        base.Init(nSelectedStage, coDialog, eStageType);

        m_bCompleted = false;
        m_bIsTournamentActive = false;

        m_bBtnHardPressed = false;
        m_bBtnInsinePressed = false;

        _Button.Enabled = true;

        // Runs after the flags are cleared, so the active flag is read again.
        CheckUnlocked();

        if (Tournament.singleton != null)
            _ProgressTimer.gameObject.SetActive(Tournament.singleton.isReady && Unlocked);
    }

    public void CheckUnlocked()
    {
        m_bUnlocked = (HasRequiredNumFriends && TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn);

        // The whole entry stays hidden unless NetConfig enables tournaments and at least three
        // stages are unlocked.
        bool bVisibleTournaments = (NetConfig.Tournaments && (m_CODialogSelectStage.NumUnlockedStages >= 3));
        _Root.gameObject.SetActive(bVisibleTournaments);

        if (Tournament.singleton)
            m_bIsTournamentActive = Tournament.singleton.getTournamentisActive();

        if (m_CODialogSelectStage)
            m_CODialogSelectStage._BtnTournamentLeaderboards.Enabled = m_bUnlocked;

        UpdateLaurColor();
        _BkgLeft.gameObject.SetActive(m_bUnlocked);

        // The key defaults to 1, so the mark appears the first time this stage number is found
        // unlocked and is then switched off for later calls.
        if (m_bUnlocked && PlayerPrefsWrapper.GetInt("ShowTExcMark_" + m_nStageNumber, 1) == 1)
        {
            CreateExclamationMark(m_CODialogSelectStage._FxStageUnlocked);
            ExclamationMarkVisible = true;

            PlayerPrefsWrapper.SetInt("ShowTExcMark_" + m_nStageNumber, 0);
        }

        _ProgressTimer.Init(this);

        Selected = m_bIsSelected;
    }

    public override void SetProgressUnlockVisible(bool bVisible, float fProgress)
    {
        _ProgressTimer.Visible = bVisible;
        _ProgressTimer.SetProgress(fProgress);
    }

    public void UpdateIsTournamentActive()
    {
        if (Tournament.singleton)
        {
            bool bIsTournamentActive = Tournament.singleton.getTournamentisActive();

            if (bIsTournamentActive != m_bIsTournamentActive)
            {
                m_bIsTournamentActive = bIsTournamentActive;

                UpdateLaurColor();

                if (EventTournamentChangedState != null)
                    EventTournamentChangedState(this);
            }
        }
    }

    void UpdateLaurColor()
    {
        // Locked takes precedence; the active and inactive colours apply only once unlocked.
        if (m_bUnlocked)
        {
            if (m_bIsTournamentActive)
            {
                Util.SetMaterialColor(_Laury[0].material, _ColorLaurActive);
                Util.SetMaterialColor(_Laury[1].material, _ColorLaurActive);
            }
            else
            {
                Util.SetMaterialColor(_Laury[0].material, _ColorLaurNotActive);
                Util.SetMaterialColor(_Laury[1].material, _ColorLaurNotActive);
            }
        }
        else
        {
            Util.SetMaterialColor(_Laury[0].material, _ColorLaurLocked);
            Util.SetMaterialColor(_Laury[1].material, _ColorLaurLocked);
        }
    }
}
