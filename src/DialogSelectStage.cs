/*
 * Drives the stage-selection screen: it rebuilds lock, unlock and poll state for normal, bonus and
 * tournament stages from saved prefs and the completed-mission count, and tracks which stage is
 * selected. A selection hides the details popup, and that popup's end-of-hiding event shows it
 * again, so every switch runs as a hide-then-show chain. Update keeps the hangar plane counter and
 * the start button current. The ad-for-plane, quit, cloud-sync and nightmare popups set
 * m_bLockShowingMissionDetails, which stops details from reappearing while they are open. Leaving
 * for a stage, the shop, the main menu, the bestiary or leaderboards goes through one-shot
 * FadeScreen handlers. Awake reads prefs and wires events, Start decides which dialog shows first,
 * and setting Visible to true runs Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DialogSelectStage : TDialog
{
	public Color _ColorStageLocked;

	public Color _ColorStageUnlocked;

	public Material[] _MaterialMedalsOn;

	public Material[] _MaterialMedalsOff;

	/// <summary>
	/// Localization ID of the prefix placed before a normal stage's two-digit number; for example,
	/// index 2 becomes "&lt;text&gt; 03" in GetStageName and in the coming-soon title.
	/// </summary>
	public string _StageLocalizationID;

	/// <summary>
	/// Same prefix for bonus stages, used only by GetStageName when the type is BONUS.
	/// </summary>
	public string _BonusStageLocalizationID;

	/// <summary>
	/// Text shown in the timer field when the hangar is full or the remaining time has rounded down
	/// to zero.
	/// </summary>
	public string _MaxNumPlanesID;

	public TextMesh _DetailsStageName;

	public TextMesh _DetailsStageScore;

	public PopUpStageDetails _PopUpStageDetails;

	public GameObject _NewItemExclamationMark;

	public TextMesh _TimeToNextPlane;

	public TextMesh _Ships;

	public ProgressRingOffset _ProductionRing;

	public GameObject _HangarInfo;

	public TButton _BtnUpgradeShop;

	public ButtonStartGame _BtnStartStage;

	public TButton _BtnOptions;

	public TButton _BtnSpeedUpHangar;

	public TButton _BtnLeaderboards;

	public TButton _BtnTournamentLeaderboards;

	public TButton _BtnShowAds;

	public TButton _BtnBestiary;

	public DialogAnimInOutNormalized _DialogQuitGame;

	public DialogAnimInOutNormalized _DialogFullScreenAds;

	public DialogAnimInOutNormalized _DialogCloudSync;

	public DialogAnimInOutNormalized _DialogAnimPoll;

	public DialogAnimInOutNormalized _DialogNightmareUnlocked;

	public GameObject _FullScreenAdsNoInternet;

	public GameObject _FullScreenAdsNA;

	public GameObject _FullScreenAdsWatch;

	public GameObject _FullScreenAdsThanks;

	public TextMesh _BonusStageLockedText;

	public TextMesh _BonusStageLockedName;

	public TextMesh _DialogCommingSonneStageName;

	public DialogInOut _NavigationButtons;

	public DialogSelectStageAnimation _DialogSelectStageAnimation;

	public GameObject _FxTutorialPressBtn;

	public GameObject _FxStageUnlocked;

	public GameObject _FxStageJustUnlocked;

	public GameObject _FxPressBtnAds;

	public AudioSource _SfxDetailsFadeIn;

	public GameObject _SfxMissionBegins;

	/// <summary>
	/// Normal stages. The array index is the stage number minus one, because InitStages passes i +
	/// 1 to each Init.
	/// </summary>
	public NormalStageData[] _Stages;

	public BonusStageData[] _BonusStages;

	/// <summary>
	/// Tournament stages; SelectTournament only ever selects index 0.
	/// </summary>
	public TournamentStageData[] _TournamentStages;

	/// <summary>
	/// One marker per normal stage. InitVIPs activates at most the marker that matches the
	/// promotion's 1-based stage.
	/// </summary>
	public GameObject[] m_Vips;

	/// <summary>
	/// Poll progress bar, scaled on Y by InitPollBar; the poll result text is placed at its right
	/// edge.
	/// </summary>
	public GameObject m_PollBar;

	public TextMesh m_PollSectorText;

	public TextMesh m_PollResultText;

	public TextMesh m_PollToGoText;

	public TextMesh m_PollPilotsText;

	public GameObject _TournamentButton;

	public StagesMover _StagesMover;

	public TextMesh _TextAnimPopUpStageJustUnlocked;

	public Animation _AnimPopUpStageJustUnlocked;

	/// <summary>
	/// Fade duration that DelayStartStage hands to FadeScreen before it fades in.
	/// </summary>
	public float _FadeTimeToStage = 0.2f;

	public GamePadDifficultySwitcher _GamePadDiffSwitcher;

	public GamePadStageSwitcher _GamePadStageSwitcher;

	/// <summary>
	/// When true, Init and the fade-end handler show stage details at once instead of waiting for
	/// the intro animation calls. It is set after the first details show, on return from the shop,
	/// by leaderboards and by tournament selection. It is cleared before leaving for a stage, the
	/// shop, the menu or the bestiary.
	/// </summary>
	private bool m_bBackFromUpgradeShop;

	/// <summary>
	/// Loaded from the ShowStageSelector pref in Awake; Start uses it to show either this dialog or
	/// the news dialog first.
	/// </summary>
	private bool m_bFromMainMenu;

	/// <summary>
	/// Set once an ad for a plane has been launched; the next application resume clears it and
	/// fades the menu music back in.
	/// </summary>
	private bool m_bFullScreenAdsLaunched;

	/// <summary>
	/// True only after a press on an accessible stage since the last ButtonPressed call; it gates
	/// the details fade-in sound. Init clears it so that restoring the selection plays no sound.
	/// </summary>
	private bool m_bStagePressed;

	/// <summary>
	/// Set while a modal popup is open. EvEndHidingDetails then skips reshowing details, Update
	/// leaves the start button alone, and SetStartStageButtonState forces NOT_AVAILABLE when planes
	/// remain.
	/// </summary>
	private bool m_bLockShowingMissionDetails;

	/// <summary>
	/// Start guard: once set, later GO presses are ignored and touching the start button no longer
	/// spends a plane. This class only ever sets it to true.
	/// </summary>
	private bool m_bStartMission;

	/// <summary>
	/// Copy of SaveGame.ShowTutorial taken in InitTutorialComponents: 0 shows the full UI, 1 shows
	/// only the shop button, 2 shows only the start-related controls.
	/// </summary>
	private int m_nShowTutorial = 2;

	/// <summary>
	/// Zero-based index into the array chosen by GameSettings.SelectedStageType;
	/// GameSettings.SelectedStage holds the matching 1-based number.
	/// </summary>
	private int m_nSelectedStageIndex;

	/// <summary>
	/// Completed-mission count used as the player's medal total in every unlock check; Init
	/// refreshes it before InitStages reads it.
	/// </summary>
	private int m_nTotalMedals;

	/// <summary>
	/// Number of unlocked normal stages, including any that InitStages unlocks in the same pass. It
	/// also serves as the 1-based fallback SelectedStage when the current selection is locked.
	/// </summary>
	private int m_nUnlockedStages;

	private int m_nUnlockedBonusStages;

	/// <summary>
	/// 1-based stage number of the poll bar shown last; the vote handler reads it to know which
	/// stage receives the vote.
	/// </summary>
	private int m_nPollSelectedStage;

	/// <summary>
	/// Localization IDs captured in Awake before any formatting, so InitPollBar always formats from
	/// the original templates.
	/// </summary>
	private string m_orgToGoText;

	private string m_orgPilotsText;

	private string m_orgPollSectorText;

	/// <summary>
	/// Pending locked-stage message. Select*Stage writes it, and EvEndHidingDetails copies it to
	/// the popup once and then clears it.
	/// </summary>
	private string m_strTextNotAvailable = string.Empty;

	/// <summary>
	/// Handle of the single stage-blinking coroutine, kept so a new blink or a visit to that stage
	/// can stop the old one.
	/// </summary>
	private IEnumerator m_eEnumeratorBlinking;

	private GameObject m_GOTutorialFxPressBtn;

	private GameObject m_GOBestaryFxPressBtn;

	/// <summary>
	/// Holds the scene object _FxPressBtnAds itself, not a copy; setting it to null only drops the
	/// reference.
	/// </summary>
	private GameObject m_GOAdsFxPressBtn;

	/// <summary>
	/// Speed-up cost labels, including inactive children, so each cost variant shows the same
	/// number.
	/// </summary>
	private TextMesh[] m_tCostSpeedUpHangar;

	private DialogNews m_CODialogNews;

	private DialogUpgradeShop m_CODialogUpgradeShop;

	/// <summary>
	/// Static copy of the AskForReview pref, loaded in Awake and written back through
	/// AskForReviewActivated.
	/// </summary>
	private static int m_nAskForReviewActivated;

	public int NumUnlockedStages
	{
		get
		{
			return m_nUnlockedStages;
		}
	}

	public int NumUnlockedBonusStages
	{
		get
		{
			return m_nUnlockedBonusStages;
		}
	}

	public int NumTotalMedals
	{
		get
		{
			return m_nTotalMedals;
		}
	}

	/// <summary>
	/// Value 2 makes DelayedAskForReview show the prompt; any positive value is then lowered to 1.
	/// The setter writes the pref only when the value actually changes.
	/// </summary>
	public static int AskForReviewActivated
	{
		get
		{
			return m_nAskForReviewActivated;
		}
		set
		{
			if (m_nAskForReviewActivated != value)
			{
				m_nAskForReviewActivated = value;
				PlayerPrefsWrapper.SetInt("AskForReview", value);
			}
		}
	}

	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			// Each handler is removed before it is added, so showing the dialog again never
			// subscribes twice. The fade end-hiding handler removes itself when it fires, so it is
			// added again on every show. On hide, the ad and cloud handlers are removed, but a
			// pending fade handler stays until it fires.
			base.Visible = value;
			if (value)
			{
				IDAdsAdapter_Vungle.EventVungleDidFinish -= EvNewPlaneFromAd;
				IDAdsAdapter_Vungle.EventVungleDidFinish += EvNewPlaneFromAd;
				IDAdsAdapter_Flurry.EventFlurryDidFinish -= EvNewPlaneFromAd;
				IDAdsAdapter_Flurry.EventFlurryDidFinish += EvNewPlaneFromAd;
				FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
				FadeScreen.EventEndHiding += EvFadeScreenEndHiding;
				// Init runs after the fade subscription and before the cloud subscription, so a
				// cloud change cannot run InitStages while Init is still part way through.
				Init();
				IDCloudManager.EventCloudKeysChanged -= EvCloudKeysChanged;
				IDCloudManager.EventCloudKeysChanged += EvCloudKeysChanged;
			}
			else
			{
				IDAdsAdapter_Vungle.EventVungleDidFinish -= EvNewPlaneFromAd;
				IDAdsAdapter_Flurry.EventFlurryDidFinish -= EvNewPlaneFromAd;
				IDCloudManager.EventCloudKeysChanged -= EvCloudKeysChanged;
			}
		}
	}

	/// <summary>
	/// Static notifications for other components; each raise in this class first checks for null
	/// subscribers.
	/// </summary>
	public static event Action EventStageSelected;

	public static event Action EventStartStage;

	public static event Action EventDialogActivated;

	public static event Action EventBtnStartStagePressed;

	public static event Action EventBtnMainMenuPressed;

	public static event Action EventBtnUpgradeShopPressed;

	public static event Action EventBtnGameCenterPressed;

	public static event Action EventBtnShowAdsPressed;

	public static event Action EventNewPlaneFromAd;

	public static event Action<DialogSelectStage> EventAnimationAwardMedalsCompleted;

	public override void Awake()
	{
		base.Awake();
		// Reads the persisted review level straight into the field, bypassing the setter so
		// nothing is written back.
		m_nAskForReviewActivated = PlayerPrefsWrapper.GetInt("AskForReview", 0);
		// Stage 1 gets status 1 when its key is missing or 0, through the cloud-syncing setter.
		// Status 2 is the value TryUnlockStage requires of the previous stage.
		if (PlayerPrefsWrapper.GetInt("Stage1Status", 0) == 0)
		{
			PlayerPrefsWrapper.SetIntCloud("Stage1Status", 1);
		}
		// The selector-first flag defaults to 1 when the key is missing and is cleared right away,
		// so later loads open on the news dialog unless EvEndFadingReinit sets it back to 1.
		m_bFromMainMenu = PlayerPrefsWrapper.GetInt("ShowStageSelector", 1) == 1;
		PlayerPrefsWrapper.SetInt("ShowStageSelector", 0);
		m_tCostSpeedUpHangar = _BtnSpeedUpHangar.GetComponentsInChildren<TextMesh>(true);
		_PopUpStageDetails.EventEndShowing += EvEndShowingDetails;
		_PopUpStageDetails.EventEndHiding += EvEndHidingDetails;
		_BtnStartStage.EventTouchDown += EvBtnStartGameDown;
		_BtnStartStage.EventTouchUp += EvBtnStartGameUp;
		// Template IDs must be captured here, before InitPollBar overwrites the text meshes.
		m_orgPollSectorText = m_PollSectorText.GetComponent<LocalizationTextMesh>()._TextID;
		m_orgToGoText = m_PollToGoText.GetComponent<LocalizationTextMesh>()._TextID;
		m_orgPilotsText = m_PollPilotsText.GetComponent<LocalizationTextMesh>()._TextID;
		_GamePadDiffSwitcher.EventSwitchDifficulty += EvGamePadDifficultySwitch;
		_GamePadDiffSwitcher.EvSelectNextComponent += GamePadSetFocus;
		_GamePadStageSwitcher.EventSwitchToStage += EvGamePadStageSwitch;
		_GamePadStageSwitcher.EvSelectNextComponent += GamePadSetFocus;
	}

	/// <summary>
	/// Static events keep a reference to this component, so every static handler is removed before
	/// destruction.
	/// </summary>
	public override void OnDestroy()
	{
		FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
		DialogUpgradeShop.EventEndHidingToStage -= EvDialogUpgradeShopEndHiding;
		IDAdsAdapter_Vungle.EventVungleDidFinish -= EvNewPlaneFromAd;
		IDAdsAdapter_Flurry.EventFlurryDidFinish -= EvNewPlaneFromAd;
		Tournament.EventServerDataCompleted -= EvTournamentServerDataCompleted;
		FriendsManager.EventRetrieveAllAppFriendsCompleted -= EvRefreshTournamentUnlocked;
		IDCloudManager.EventCloudKeysChanged -= EvCloudKeysChanged;
		base.OnDestroy();
	}

	private void OnApplicationPause(bool bPause)
	{
		// Runs only on resume (bPause false). Music fades back in only if a plane ad was launched
		// before the pause.
		if (!bPause)
		{
			if (m_bFullScreenAdsLaunched)
			{
				m_bFullScreenAdsLaunched = false;
				if ((bool)TSingleton<MainMenuMusicManager>.singleton)
				{
					TSingleton<MainMenuMusicManager>.singleton.FadeIn();
				}
			}
			// Promotions and the shop's new-item mark are refreshed on every resume, one frame
			// later.
			StartCoroutine(UpdatePromotions());
		}
	}

	private IEnumerator UpdatePromotions()
	{
		// Waits one frame so promotion data can update after the resume before the VIP markers and
		// shop mark are rebuilt.
		yield return null;
		InitVIPs();
		if ((bool)m_CODialogUpgradeShop)
		{
			_NewItemExclamationMark.SetActive(m_CODialogUpgradeShop.IsNewThingToBuy(SaveGame.CurrentNumCollectedStars) || (bool)Promocje.singleton && Promocje.singleton.IsAnyDiscountAvailable);
		}
	}

	protected override void Start()
	{
		base.Start();
		// These dialogs must be fetched before Visible is set below, because Init, run by the
		// Visible setter, reads m_CODialogUpgradeShop.
		m_CODialogNews = TSingleton<DialogManager>.singleton.GetDialog("DialogNews") as DialogNews;
		m_CODialogUpgradeShop = TSingleton<DialogManager>.singleton.GetDialog("DialogUpgradeShop") as DialogUpgradeShop;
		if (m_bFromMainMenu)
		{
			TSingleton<GUICamera>.singleton._Vignette.SetActive(false);
			Visible = true;
			m_CODialogNews.Visible = false;
		}
		else
		{
			// Coming back from a stage: the fade is cleared, this dialog stays hidden, and the
			// news dialog shows with its next button enabled.
			TSingleton<FadeScreen>.singleton.SetVisble(false);
			Visible = false;
			m_CODialogNews._BtnNext.SetActive(true);
			TSingleton<DialogManager>.singleton.ShowDialog("DialogNews");
			GameInput.IsActive = true;
		}
		// The upgrade-shop ad is requested only when the ad manager exists and InitAds succeeds.
		if ((bool)TSingleton<IDAdsManager>.singleton && TSingleton<IDAdsManager>.singleton.InitAds())
		{
			IDAdsManager.RequestAd("UpgradeShop");
		}
		// The plane-ad location is set up only while the hangar holds 3 planes or fewer.
		if ((bool)TSingleton<IDAdsManager>.singleton && TSingleton<Hangar>.singleton.NumPlanesInHangar <= 3)
		{
			IDAdsManager.InitializeLocation("AdsForShip");
		}
	}

	private void Init()
	{
		// Medals must be counted before InitStages, which compares them with each stage's unlock
		// threshold.
		m_nTotalMedals = TSingleton<MissionsManager>.singleton.GetMissionsCompletedNum();
		InitVIPs();
		InitStages();
		_PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.NONE);
		// Restores the saved selection: SelectedStage 3 with type NORMAL gives index 2. Indexes
		// below 0 are raised to 0.
		EvBtnStagePressed(Mathf.Clamp(GameSettings.SelectedStage - 1, 0, GlobalGameData.GetMaxNumStages(GameSettings.SelectedStageType)), GameSettings.SelectedStageType);
		// Runs after the select call so it uses the restored index; SetFocus places the stage view
		// on that stage.
		_StagesMover.SetFocus(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType)._Root.localPosition);
		// Clears the flag that the select call may have set, so the restored selection plays no
		// fade-in sound.
		m_bStagePressed = false;
		UpdateDetails(m_nSelectedStageIndex);
		_NewItemExclamationMark.SetActive(m_CODialogUpgradeShop.IsNewThingToBuy(SaveGame.CurrentNumCollectedStars) || (bool)Promocje.singleton && Promocje.singleton.IsAnyDiscountAvailable);
		TSingleton<Hangar>.singleton.EnableCounter = true;
		// With a tournament selected, details and navigation buttons show at once, as on a return
		// from the shop.
		if (GameSettings.IsSelectedTournamentStage)
		{
			m_bBackFromUpgradeShop = true;
		}
		_NavigationButtons.SetVisible(m_bBackFromUpgradeShop);
		InitTutorialComponents();
		if (m_bBackFromUpgradeShop)
		{
			ShowStageDetailsNow();
		}
		// Re-enables Update, which disables itself once the hangar is full.
		base.enabled = true;
	}

	private void InitTutorialComponents()
	{
		m_nShowTutorial = SaveGame.ShowTutorial;
		// The tutorial step decides which buttons are visible. Case 1 also turns input off until
		// the navigation buttons finish appearing.
		switch (m_nShowTutorial)
		{
		case 0:
			_BtnOptions.Visible = true;
			_BtnBestiary.Visible = TSingleton<CardsManager>.singleton.HasCollectedAnyCard;
			_NavigationButtons._EvEndShowing -= EvEndShowingNavigationButtons;
			_NavigationButtons._EvEndShowing += EvEndShowingNavigationButtons;
			// Normal and bonus stages show the regular leaderboards button, tournaments show the
			// tournament one, and the line after this one keeps the two exclusive.
			_BtnLeaderboards.Visible = ((GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT) ? false : true);
			_BtnStartStage.Visible = true;
			_HangarInfo.SetActive(true);
			_BtnUpgradeShop.Visible = true;
			_BtnTournamentLeaderboards.Visible = !_BtnLeaderboards.Visible;
			// The speed-up button is shown only while the hangar is below its maximum plane count.
			_BtnSpeedUpHangar.Visible = !TSingleton<Hangar>.singleton.IsMaxPlanesInHangar;
			break;
		case 1:
			_BtnOptions.Visible = false;
			_BtnBestiary.Visible = false;
			_BtnLeaderboards.Visible = false;
			_BtnStartStage.Visible = false;
			_HangarInfo.SetActive(false);
			_BtnUpgradeShop.Visible = true;
			_BtnTournamentLeaderboards.Visible = false;
			_BtnSpeedUpHangar.Visible = false;
			GameInput.IsActive = false;
			// Tutorial step 1 waits for the navigation buttons to finish showing, then re-enables
			// input and points a hint effect at the shop.
			_NavigationButtons._EvEndShowing -= EvTutorialEndShowingNavigationButtons;
			_NavigationButtons._EvEndShowing += EvTutorialEndShowingNavigationButtons;
			break;
		case 2:
			_BtnOptions.Visible = false;
			_BtnBestiary.Visible = false;
			_BtnLeaderboards.Visible = false;
			_BtnUpgradeShop.Visible = false;
			_BtnStartStage.Visible = true;
			_HangarInfo.SetActive(true);
			_BtnSpeedUpHangar.Visible = !TSingleton<Hangar>.singleton.IsMaxPlanesInHangar;
			_BtnTournamentLeaderboards.Visible = false;
			break;
		}
		// Gamepad focus goes to the start button when it can be used, otherwise to the shop
		// button.
		GamePadSetFocus((_BtnStartStage.Enabled && _BtnStartStage.Visible) ? _BtnStartStage : _BtnUpgradeShop);
	}

	private void Update()
	{
		// While planes are still being produced, the timer, counter, ring and speed-up cost
		// refresh every frame.
		if (!TSingleton<Hangar>.singleton.IsMaxPlanesInHangar)
		{
			// Remaining seconds are rounded up: 3725.2 becomes 3726, shown as "01:02:06".
			TimeSpan timeSpan = new TimeSpan(0, 0, Mathf.CeilToInt(TSingleton<Hangar>.singleton.GetTimeLeft()));
			if (timeSpan.TotalSeconds > 0.0)
			{
				_TimeToNextPlane.text = timeSpan.Hours.ToString("D2") + ":" + timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");
				// Only the current count is zero-padded: 3 of 10 shows "03/10".
				_Ships.text = TSingleton<Hangar>.singleton.NumPlanesInHangar.ToString("D2") + "/" + TSingleton<Hangar>.singleton.MaxNumPlanesInHangar;
			}
			else
			{
				// The timer reached zero but the hangar is not yet full, so the max text and a
				// full counter are shown.
				_TimeToNextPlane.text = TSingleton<LocalizationManager>.singleton.GetText(_MaxNumPlanesID);
				_Ships.text = TSingleton<Hangar>.singleton.MaxNumPlanesInHangar.ToString("D2") + "/" + TSingleton<Hangar>.singleton.MaxNumPlanesInHangar;
			}
			_ProductionRing.Fill(TSingleton<Hangar>.singleton.GetTimeLeft01());
			int speedUpCost = TSingleton<Hangar>.singleton.SpeedUpCost;
			for (int i = 0; i < m_tCostSpeedUpHangar.Length; i++)
			{
				m_tCostSpeedUpHangar[i].text = speedUpCost.ToString();
			}
			// The button state is touched only when the selected stage can start, the button is
			// not held and no popup has locked details.
			if (GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).CanStartStage && !_BtnStartStage.IsPressed && !m_bLockShowingMissionDetails)
			{
				_BtnSpeedUpHangar.Enabled = SaveGame.CurrentNumCollectedStars >= speedUpCost;
				// State value 1 is used when the hangar is empty and value 0 otherwise; the same
				// cast appears wherever the button follows the plane count.
				SetStartStageButtonState((ButtonStartGame.EState)((TSingleton<Hangar>.singleton.NumPlanesInHangar <= 0) ? 1 : 0));
			}
		}
		else
		{
			_TimeToNextPlane.text = TSingleton<LocalizationManager>.singleton.GetText(_MaxNumPlanesID);
			_Ships.text = TSingleton<Hangar>.singleton.NumPlanesInHangar.ToString("D2") + "/" + TSingleton<Hangar>.singleton.MaxNumPlanesInHangar;
			_ProductionRing.Fill(1f);
			// The full branch stops the hangar counter and hides speed-up, because there is
			// nothing left to speed up.
			TSingleton<Hangar>.singleton.EnableCounter = false;
			_BtnSpeedUpHangar.Visible = false;
			if (GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).CanStartStage && !_BtnStartStage.IsPressed)
			{
				SetStartStageButtonState(ButtonStartGame.EState.ACTIVE);
			}
		}
		// Update stops itself once the hangar is full; Init turns it back on.
		base.enabled = !TSingleton<Hangar>.singleton.IsMaxPlanesInHangar;
	}

	private void UpdateDetails(int nStageIndex)
	{
		// Difficulty is restored per stage index from GameSettings.StageNamePrefix + "_SelDif" +
		// index; a missing key gives difficulty 0.
		GameSettings.SelectedDifficulty = (EGameDifficulty)PlayerPrefsWrapper.GetInt(GameSettings.StageNamePrefix + "_SelDif" + nStageIndex, 0);
		_PopUpStageDetails.UpdateDetails(GetStage(nStageIndex, GameSettings.SelectedStageType), nStageIndex, GameSettings.SelectedStageType);
	}

	public override void EvKeyESCPressed()
	{
		// Back closes the topmost popup in a fixed priority order: cloud sync, ads, quit,
		// nightmare. With none open it asks to quit.
		if (_DialogCloudSync.Visible)
		{
			EvCloudSyncCancel();
		}
		else if (_DialogFullScreenAds.Visible)
		{
			EvBtnFullscreenAdsBack();
		}
		else if (_DialogQuitGame.Visible)
		{
			EvQuitGameCancel();
		}
		else if (_DialogNightmareUnlocked.Visible)
		{
			EvBtnNightmarePressed();
		}
		else
		{
			EvQuitGamePressed();
		}
	}

	public override void EvKeyNextPressed()
	{
		// Next confirms the quit dialog, but for cloud sync it cancels; it does nothing when no
		// popup is open.
		if (_DialogCloudSync.Visible)
		{
			EvCloudSyncCancel();
		}
		else if (_DialogFullScreenAds.Visible)
		{
			EvBtnFullscreenAdsBack();
		}
		else if (_DialogQuitGame.Visible)
		{
			EvQuitGameOk();
		}
		else if (_DialogNightmareUnlocked.Visible)
		{
			EvBtnNightmarePressed();
		}
	}

	private void EvQuitGamePressed()
	{
		// The quit prompt opens only while the navigation buttons are visible. It locks details
		// and disables the start button and the hint effects.
		if (_NavigationButtons.Visible)
		{
			_DialogQuitGame.Visible = true;
			EnableNavigationButtons(false);
			m_bLockShowingMissionDetails = true;
			HideStageDetails();
			_BtnShowAds.Visible = false;
			_BtnStartStage.State = ButtonStartGame.EState.NOT_AVAILABLE;
			FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
			FXManager.SetFxEnabled(false, m_GOBestaryFxPressBtn);
		}
	}

	private void EvQuitGameCancel()
	{
		_DialogQuitGame.Visible = false;
		m_bLockShowingMissionDetails = false;
		EnableNavigationButtons(true);
		_NewItemExclamationMark.SetActive(m_CODialogUpgradeShop.IsNewThingToBuy(SaveGame.CurrentNumCollectedStars));
		// Reselecting the current stage runs the hide-then-show chain, so details reappear through
		// EvEndHidingDetails after the lock is lifted.
		EvBtnStagePressed(m_nSelectedStageIndex, GameSettings.SelectedStageType);
		ShowStageDetails();
		FXManager.SetFxEnabled(true, m_GOAdsFxPressBtn);
		FXManager.SetFxEnabled(true, m_GOBestaryFxPressBtn);
	}

	private void EvQuitGameOk()
	{
		Application.Quit();
	}

	private void HideCloudSyncPopup()
	{
		_DialogCloudSync.Visible = false;
		m_bLockShowingMissionDetails = false;
		EnableNavigationButtons(true);
		_NewItemExclamationMark.SetActive(m_CODialogUpgradeShop.IsNewThingToBuy(SaveGame.CurrentNumCollectedStars));
		EvBtnStagePressed(m_nSelectedStageIndex, GameSettings.SelectedStageType);
		ShowStageDetails();
	}

	private void EvCloudSyncCancel()
	{
		// Declining cloud sync disables the cloud before the popup closes.
		TSingleton<IDCloudManager>.singleton.DisableCloud();
		HideCloudSyncPopup();
	}

	private void EvCloudSyncOk()
	{
		// Enabling the cloud and pushing local prefs must come before the scene reload started
		// below.
		TSingleton<IDCloudManager>.singleton.EnableCloud();
		TSingleton<IDCloudManager>.singleton.FlushPlayerPrefsToiCloud();
		// A shield upgrade level above 0 means the tutorial is skipped after the reload.
		if (SaveGame.UpgradeLevelShield > 0)
		{
			SaveGame.ShowTutorial = 0;
		}
		// Ads are re-enabled when stage 1's saved status is 2.
		if (PlayerPrefsWrapper.GetInt("Stage1Status", 0) == 2)
		{
			IDAdsManager.AdsEnabled = true;
		}
		_DialogCloudSync.Visible = false;
		// One-shot handler: EvEndFadingReinit removes itself and reloads the selector once the
		// fade covers the screen.
		FadeScreen.EventEndShowing += EvEndFadingReinit;
		TSingleton<FadeScreen>.singleton.Visible = true;
		TSingleton<Hangar>.singleton.EnableCounter = false;
		base.enabled = false;
	}

	public void AnimationShowStageDetails()
	{
		// Skipped when details were already shown directly because m_bBackFromUpgradeShop was set.
		if (!m_bBackFromUpgradeShop)
		{
			_PopUpStageDetails.ShowStageDetails(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), m_nSelectedStageIndex);
		}
	}

	public void AnimationComletedMedals()
	{
		// Shows the selected stage's small medal rows, then tells subscribers that the medal
		// animation finished.
		GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).ShowSmallMedalsRows();
		if (DialogSelectStage.EventAnimationAwardMedalsCompleted != null)
		{
			DialogSelectStage.EventAnimationAwardMedalsCompleted(this);
		}
	}

	public bool AnimationShowBtnDifficulty(bool bPlaySfx)
	{
		return _PopUpStageDetails.ShowBtnDifficulty(bPlaySfx, GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType));
	}

	public bool AnimationShowMedalJustCompleted()
	{
		// When a medal has just been completed, a review prompt is scheduled one second later.
		bool result = _PopUpStageDetails.ShowMedalJustCompleted(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), m_nSelectedStageIndex);
		if (result)
		{
			AskForReview();
		}
		return result;
	}

	public void AnimationShowNavigationButtons()
	{
		_NavigationButtons.Visible = true;
		// The navigation buttons appear first, then tutorial visibility is applied again, which
		// also subscribes the end-of-showing handlers.
		InitTutorialComponents();
	}

	public bool IsStageJustUnlocked()
	{
		// Scans only the first 8 normal stages and the first bonus stage.
		for (int i = 0; i < 8; i++)
		{
			if (_Stages[i].JustUnlocked)
			{
				return true;
			}
		}
		for (int j = 0; j < 1; j++)
		{
			if (_BonusStages[j].JustUnlocked)
			{
				return true;
			}
		}
		return false;
	}

	public void ShowStageJustUnlocked()
	{
		// Each just-unlocked stage gets an effect whose destruction calls this method again.
		// JustUnlocked is cleared here, so that second pass takes the exclamation-mark branch or
		// neither branch for the stage.
		for (int i = 0; i < 8; i++)
		{
			if (_Stages[i].JustUnlocked)
			{
				_Stages[i].CreateFxJustUnlocked(_FxStageJustUnlocked, EvFxStageJustUnlockedDestroyed);
				_Stages[i].IconLockedVisible = false;
				_Stages[i].JustUnlocked = false;
				// The popup text takes the 1-based number padded to two digits: index 3 gives
				// "04".
				_TextAnimPopUpStageJustUnlocked.text = string.Format(TSingleton<LocalizationManager>.singleton.GetText("ID_STAGE_UNLOCKED"), (i + 1).ToString("D2"));
				PopUpJustUnlockedVisible = true;
			}
			else if (_Stages[i].ExclamationMarkVisible)
			{
				_Stages[i].CreateExclamationMark(_FxStageUnlocked);
			}
		}
		for (int j = 0; j < 1; j++)
		{
			if (_BonusStages[j].JustUnlocked)
			{
				_BonusStages[j].CreateFxJustUnlocked(_FxStageJustUnlocked, EvFxStageJustUnlockedDestroyed);
				_BonusStages[j].IconLockedVisible = false;
				_BonusStages[j].JustUnlocked = false;
			}
			else if (_BonusStages[j].ExclamationMarkVisible)
			{
				_BonusStages[j].CreateExclamationMark(_FxStageUnlocked);
			}
		}
	}

	public void SetStartStageButtonState(ButtonStartGame.EState eState)
	{
		_BtnStartStage.State = eState;
		// The ad button is shown only when the hangar has exactly 0 planes; it is enabled only
		// when an ad is available and there is an internet connection.
		bool flag = TSingleton<Hangar>.singleton.NumPlanesInHangar == 0;
		_BtnShowAds.Visible = flag;
		if (flag)
		{
			bool flag2 = false;
			if (!GameSettings.IsKindleDevice && (bool)TSingleton<IDAdsManager>.singleton)
			{
				flag2 = IDAdsManager.IsAdvertAvailable("AdsForShip");
			}
			_BtnShowAds.Enabled = flag2 && SystemManager.IsInternetConnection;
		}
		else if (m_bLockShowingMissionDetails)
		{
			_BtnStartStage.State = ButtonStartGame.EState.NOT_AVAILABLE;
		}
		// On Kindle devices the ad button and its hint effect are always removed.
		if (GameSettings.IsKindleDevice)
		{
			_BtnShowAds.Visible = false;
			if (m_GOAdsFxPressBtn != null)
			{
				FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
				m_GOAdsFxPressBtn = null;
			}
		}
		else
		{
			// The quit dialog hides the ad button. The hint effect plays only while the button is
			// shown, enabled and useful.
			_BtnShowAds.Visible &= !_DialogQuitGame.Visible;
			if (flag && _BtnShowAds.Enabled && !_DialogQuitGame.Visible && _BtnShowAds.Visible)
			{
				if (m_GOAdsFxPressBtn == null)
				{
					m_GOAdsFxPressBtn = _FxPressBtnAds;
				}
				FXManager.SetFxEnabled(true, m_GOAdsFxPressBtn);
			}
			else if (m_GOAdsFxPressBtn != null)
			{
				FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
				m_GOAdsFxPressBtn = null;
			}
		}
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		// Cleared first, so only an accessible stage press within this call sets it again.
		m_bStagePressed = false;
		switch (coDialogComponent.name)
		{
		// "btnstage_N" selects normal index N-1; the bonus and tournament buttons select index 0
		// of their own arrays.
		case "btnstage_1":
			EvBtnStagePressed(0, GameSettings.EStageType.NORMAL);
			break;
		case "btnstage_2":
			EvBtnStagePressed(1, GameSettings.EStageType.NORMAL);
			break;
		case "btnstage_3":
			EvBtnStagePressed(2, GameSettings.EStageType.NORMAL);
			break;
		case "btnstage_4":
			EvBtnStagePressed(3, GameSettings.EStageType.NORMAL);
			break;
		case "btnstage_5":
			EvBtnStagePressed(4, GameSettings.EStageType.NORMAL);
			break;
		case "btnstage_6":
			EvBtnStagePressed(5, GameSettings.EStageType.NORMAL);
			break;
		case "btnstage_7":
			EvBtnStagePressed(6, GameSettings.EStageType.NORMAL);
			break;
		case "btnstage_8":
			EvBtnStagePressed(7, GameSettings.EStageType.NORMAL);
			break;
		case "btnstage_9":
			EvBtnStagePressed(8, GameSettings.EStageType.NORMAL);
			break;
		case "btnstage_b1":
			EvBtnStagePressed(0, GameSettings.EStageType.BONUS);
			break;
		case "btnstage_tournament":
			EvBtnStagePressed(0, GameSettings.EStageType.TOURNAMENT);
			break;
		case "BtnTournamentLogIn":
			EvBtnTournamentLogIn();
			break;
		case "BtnOptions":
			EvBtnBackPressed();
			break;
		case "BtnSHOP":
			EvBtnShopPressed();
			break;
		case "BtnGO":
			EvBtnStartGamePressed();
			break;
		case "BtnDificulty_L":
			EvBtnPrevDifficultyPressed();
			break;
		case "BtnDificulty_R":
			EvBtnNextDifficultyPressed();
			break;
		case "BtnSpeedUpHangar":
			EvBtnSpeedUpPressed();
			break;
		// Both leaderboard button names share one handler.
		case "BtnGCTournaments":
		case "BtnGameCenter":
			EvBtnGameCenterPressed();
			break;
		// Cancel, thanks and not-available in the ads popup all close it the same way.
		case "BtnAdsCancel":
		case "BtnAdsThanks":
		case "BtnAdsNA":
			EvBtnFullscreenAdsBack();
			break;
		case "BtnAdsShow":
			EvBtnFullscreenAdsShow();
			break;
		case "BtnAdsForShip":
			EvBtnAdsForShipPressed();
			break;
		case "BtnAdsForShipNA":
			EvBtnAdsForShipNAPressed();
			break;
		case "BtnPollVoteYES":
			EvBtnPollVoteYESPressed();
			break;
		// "Dot_N" jumps the difficulty pager to page N-1.
		case "Dot_1":
			_PopUpStageDetails._DifficultyMover.MoveTo(0);
			break;
		case "Dot_2":
			_PopUpStageDetails._DifficultyMover.MoveTo(1);
			break;
		case "Dot_3":
			_PopUpStageDetails._DifficultyMover.MoveTo(2);
			break;
		case "Dot_4":
			_PopUpStageDetails._DifficultyMover.MoveTo(3);
			break;
		case "BtnQuitGameCancel":
			EvQuitGameCancel();
			break;
		case "BtnQuitGameOk":
			EvQuitGameOk();
			break;
		case "BtnCloudSyncCancel":
			EvCloudSyncCancel();
			break;
		case "BtnCloudSyncOk":
			EvCloudSyncOk();
			break;
		case "BtnBestiary":
			EvBtnBestiaryPressed();
			break;
		case "BtnNightmareUnlocked":
			EvBtnNightmarePressed();
			break;
		}
	}

	public override void EvGamePadButtonPressed(GameInput.EGamePadButton eButton)
	{
		base.EvGamePadButtonPressed(eButton);
	}

	private void EvBtnNightmarePressed()
	{
		// Closing the nightmare notice rebuilds stage state, restores details and buttons, and
		// sets the start button to ACTIVE.
		_DialogNightmareUnlocked.Visible = false;
		m_bLockShowingMissionDetails = false;
		InitStages();
		ShowStageDetails();
		EnableNavigationButtons(true);
		SetStartStageButtonState(ButtonStartGame.EState.ACTIVE);
		FXManager.SetFxEnabled(true, m_GOBestaryFxPressBtn);
		FXManager.SetFxEnabled(true, m_GOAdsFxPressBtn);
	}

	private void EvBtnTournamentLogIn()
	{
		// Focus moves to the difficulty switcher before the leaderboard login starts.
		GamePadSetFocus(_GamePadDiffSwitcher);
		TSingleton<IDGameCenterWrapper>.singleton.LogIn();
	}

	private void EvBtnBestiaryPressed()
	{
		// A locked selection is replaced by the last unlocked normal stage, so the saved selection
		// always points at a playable stage. Non-zero types are switched back to NORMAL.
		if (!GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Unlocked)
		{
			if (GameSettings.SelectedStageType != 0)
			{
				GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = false;
				GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
			}
			GameSettings.SelectedStage = m_nUnlockedStages;
		}
		else
		{
			GameSettings.SelectedStage = m_nSelectedStageIndex + 1;
		}
		m_bBackFromUpgradeShop = false;
		// One-shot handler that loads the bestiary scene once the fade covers the screen.
		FadeScreen.EventEndShowing += EvEndFadingToBestary;
		TSingleton<FadeScreen>.singleton.Visible = true;
		TSingleton<Hangar>.singleton.EnableCounter = false;
		base.enabled = false;
		if (DialogSelectStage.EventBtnMainMenuPressed != null)
		{
			DialogSelectStage.EventBtnMainMenuPressed();
		}
		if (m_GOBestaryFxPressBtn != null)
		{
			FXManager.SetFxEnabled(false, m_GOBestaryFxPressBtn);
			m_GOBestaryFxPressBtn = null;
		}
		// Recorded so EvEndShowingNavigationButtons never creates the bestiary hint effect again.
		PlayerPrefsWrapper.SetInt("BtnBestiaryPressed", 1);
	}

	private void EvFxStageJustUnlockedDestroyed()
	{
		ShowStageJustUnlocked();
	}

	private IEnumerator DelayedFade()
	{
		// The fade starts half a second after the GO press; its end then triggers
		// EvEndFadingToStage.
		yield return new WaitForSeconds(0.5f);
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	private StageData GetStage(int idx, GameSettings.EStageType eStageType)
	{
		// Picks the array by type. An unknown type logs an error and falls back to the normal
		// array with the same index.
		switch (eStageType)
		{
		case GameSettings.EStageType.NORMAL:
			return _Stages[idx];
		case GameSettings.EStageType.BONUS:
			return _BonusStages[idx];
		case GameSettings.EStageType.TOURNAMENT:
			return _TournamentStages[idx];
		default:
			Debug.LogError("DialogSelectStage -> GetStage -> Nieznany Typ! Uzupelnic!");
			return _Stages[idx];
		}
	}

	private void HideStageDetails()
	{
		// Writes the 1-based number whatever the stage type, and hides the difficulty dots along
		// with the popup.
		GameSettings.SelectedStage = m_nSelectedStageIndex + 1;
		_PopUpStageDetails.Hide();
		_PopUpStageDetails.DotsVisible = false;
	}

	/// <summary>
	/// Immediate variant used on return: it switches the popup with SetVisible instead of Show and
	/// tests CanStartStage rather than Unlocked. Tournaments are left alone.
	/// </summary>
	private void ShowStageDetailsNow()
	{
		if (!GameSettings.IsSelectedTournamentStage)
		{
			if (GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).CanStartStage)
			{
				_PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.STAGE_DETAILS);
				SetStartStageButtonState((ButtonStartGame.EState)((TSingleton<Hangar>.singleton.NumPlanesInHangar <= 0) ? 1 : 0));
			}
			else
			{
				SetStartStageButtonState(ButtonStartGame.EState.NOT_AVAILABLE);
				// Stages outside the poll system always show the unlock-previous-stage popup.
				if (!GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).IsUnlockedByPoll)
				{
					_BonusStageLockedName.text = GetStageName(GameSettings.SelectedStageType, m_nSelectedStageIndex);
					_PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.UNLOCK_PREV_STAGE);
				}
				else if (IsStageCompleted(m_nSelectedStageIndex - 1, GameSettings.SelectedStageType) && NumTotalMedals >= GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).NumMedalsToUnlock)
				{
					// Enough votes but still locked shows coming soon; too few votes shows the
					// poll bar.
					if (GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).SufficientNumVotes)
					{
						_DialogCommingSonneStageName.text = TSingleton<LocalizationManager>.singleton.GetText(_StageLocalizationID) + " " + (m_nSelectedStageIndex + 1).ToString("D2");
						_PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.COMMING_SOON);
					}
					else
					{
						InitPollBar(m_nSelectedStageIndex, GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).NumVotesToUnlock);
						_PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.POLL);
					}
				}
				else
				{
					_BonusStageLockedName.text = GetStageName(GameSettings.SelectedStageType, m_nSelectedStageIndex);
					_PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.UNLOCK_PREV_STAGE);
				}
			}
		}
	}

	/// <summary>
	/// A negative index (the predecessor of the first stage) counts as completed, so the first
	/// stage is never blocked by a previous stage.
	/// </summary>
	private bool IsStageCompleted(int nStageIndex, GameSettings.EStageType eStageType)
	{
		if (nStageIndex >= 0)
		{
			return GetStage(nStageIndex, eStageType).Completed;
		}
		return true;
	}

	/// <summary>
	/// Animated variant run after the popup finishes hiding; unlocked stages also get the
	/// difficulty dots.
	/// </summary>
	private void ShowStageDetails()
	{
		if (!GameSettings.IsSelectedTournamentStage)
		{
			if (GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Unlocked)
			{
				_PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.STAGE_DETAILS);
				_PopUpStageDetails.DotsVisible = true;
			}
			else if (!GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).IsUnlockedByPoll)
			{
				_BonusStageLockedName.text = GetStageName(GameSettings.SelectedStageType, m_nSelectedStageIndex);
				_PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.UNLOCK_PREV_STAGE);
			}
			else if (IsStageCompleted(m_nSelectedStageIndex - 1, GameSettings.SelectedStageType) && NumTotalMedals >= GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).NumMedalsToUnlock)
			{
				if (GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).SufficientNumVotes)
				{
					_DialogCommingSonneStageName.text = TSingleton<LocalizationManager>.singleton.GetText(_StageLocalizationID) + " " + (m_nSelectedStageIndex + 1).ToString("D2");
					_PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.COMMING_SOON);
				}
				else
				{
					// Here the popup is shown before the poll bar is filled, the reverse of
					// ShowStageDetailsNow.
					_PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.POLL);
					InitPollBar(m_nSelectedStageIndex, GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).NumVotesToUnlock);
				}
			}
			else
			{
				_BonusStageLockedName.text = GetStageName(GameSettings.SelectedStageType, m_nSelectedStageIndex);
				_PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.UNLOCK_PREV_STAGE);
			}
		}
	}

	private string GetStageName(GameSettings.EStageType eType, int nStageIndex)
	{
		if (eType == GameSettings.EStageType.BONUS)
		{
			return TSingleton<LocalizationManager>.singleton.GetText(_BonusStageLocalizationID) + " " + (nStageIndex + 1).ToString("D2");
		}
		return TSingleton<LocalizationManager>.singleton.GetText(_StageLocalizationID) + " " + (nStageIndex + 1).ToString("D2");
	}

	private void EnableNavigationButtons(bool bEnabled)
	{
		_BtnOptions.Enabled = bEnabled;
		_BtnBestiary.Enabled = bEnabled;
		_BtnUpgradeShop.Enabled = bEnabled;
		_BtnLeaderboards.Enabled = bEnabled;
		// Speed-up is enabled only when navigation is enabled and the player has enough stars for
		// the current cost.
		_BtnSpeedUpHangar.Enabled = bEnabled && SaveGame.CurrentNumCollectedStars >= TSingleton<Hangar>.singleton.SpeedUpCost;
	}

	private void EvBtnStartGamePressed()
	{
		// Guard: a second GO press does nothing.
		if (!m_bStartMission)
		{
			m_bStartMission = true;
			// The pending upgrade-shop ad is destroyed because the screen is about to leave for a
			// stage.
			IDAdsManager.DestroyAd("UpgradeShop");
			if (_SfxMissionBegins != null)
			{
				TSingleton<SfxManager>.singleton.Play(_SfxMissionBegins);
			}
			// Tournament selections keep the level ID set by SelectTournament.
			if (!GameSettings.IsSelectedTournamentStage) GameSettings.SelectedStage = m_nSelectedStageIndex + 1;
			m_bBackFromUpgradeShop = false;
			// Both session counters rise once for each accepted start.
			GameStatistics.GameSessions++;
			GameStatistics.GameSessionsAfterTutorial++;
			FadeScreen.EventEndShowing += EvEndFadingToStage;
			StartCoroutine(DelayedFade());
			TSingleton<Hangar>.singleton.EnableCounter = false;
			base.enabled = false;
			if (DialogSelectStage.EventBtnStartStagePressed != null)
			{
				DialogSelectStage.EventBtnStartStagePressed();
			}
			// Refreshes the counter right away, because Update is disabled two lines earlier.
			_Ships.text = TSingleton<Hangar>.singleton.NumPlanesInHangar.ToString("D2") + "/" + TSingleton<Hangar>.singleton.MaxNumPlanesInHangar;
			if ((bool)HerokuStatistics.singleton)
			{
				HerokuStatistics.singleton.PrepareNextStatistics();
			}
		}
	}

	/// <summary>
	/// Both difficulty handlers only move the details popup's pager; the selected difficulty is
	/// read elsewhere.
	/// </summary>
	private void EvBtnNextDifficultyPressed()
	{
		_PopUpStageDetails._DifficultyMover.MoveToNextPage();
	}

	private void EvBtnPrevDifficultyPressed()
	{
		_PopUpStageDetails._DifficultyMover.MoveToPrevPage();
	}

	private void EvBtnShopPressed()
	{
		// Cleared before leaving; EvDialogUpgradeShopEndHiding sets it again when the shop closes.
		m_bBackFromUpgradeShop = false;
		if (!GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Unlocked)
		{
			if (GameSettings.SelectedStageType != 0)
			{
				GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = false;
				GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
			}
			GameSettings.SelectedStage = m_nUnlockedStages;
		}
		else
		{
			GameSettings.SelectedStage = m_nSelectedStageIndex + 1;
		}
		// Removed first so that repeated shop visits keep a single subscription.
		DialogUpgradeShop.EventEndHidingToStage -= EvDialogUpgradeShopEndHiding;
		DialogUpgradeShop.EventEndHidingToStage += EvDialogUpgradeShopEndHiding;
		FadeScreen.EventEndShowing += EvEndFadingToShop;
		TSingleton<FadeScreen>.singleton.Visible = true;
		// Turns off the tutorial hint that points at the shop.
		FXManager.SetFxEnabled(false, m_GOTutorialFxPressBtn);
		GameStatistics.ShopVisited();
		if (DialogSelectStage.EventBtnUpgradeShopPressed != null)
		{
			DialogSelectStage.EventBtnUpgradeShopPressed();
		}
	}

	private void EvBtnBackPressed()
	{
		// Same locked-selection fallback as the bestiary handler, before returning to the main
		// menu.
		if (!GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Unlocked)
		{
			if (GameSettings.SelectedStageType != 0)
			{
				GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = false;
				GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
			}
			GameSettings.SelectedStage = m_nUnlockedStages;
		}
		else
		{
			GameSettings.SelectedStage = m_nSelectedStageIndex + 1;
		}
		m_bBackFromUpgradeShop = false;
		FadeScreen.EventEndShowing += EvEndFadingToMainMenu;
		TSingleton<FadeScreen>.singleton.Visible = true;
		TSingleton<Hangar>.singleton.EnableCounter = false;
		base.enabled = false;
		if (DialogSelectStage.EventBtnMainMenuPressed != null)
		{
			DialogSelectStage.EventBtnMainMenuPressed();
		}
	}

	private void EvEndShowingDetails()
	{
		// The first details show after entering only sets the flag; later shows forward the
		// end-of-showing call to the popup.
		if (m_bBackFromUpgradeShop)
		{
			_PopUpStageDetails.EvEndShowingDetails(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType));
		}
		m_bBackFromUpgradeShop = true;
	}

	private void EvBtnSpeedUpPressed()
	{
		int speedUpCost = TSingleton<Hangar>.singleton.SpeedUpCost;
		// Stars are spent only when the balance covers the cost, and the speed-up follows the
		// deduction.
		if (SaveGame.CurrentNumCollectedStars >= TSingleton<Hangar>.singleton.SpeedUpCost)
		{
			GameStatistics.ActionAfterShipsLost(GameStatistics.eShipLostAction.Stars);
			SaveGame.CurrentNumCollectedStars -= speedUpCost;
			TSingleton<Hangar>.singleton.SpeedUp();
		}
	}

	private void EvBtnStartGameDown(bool bPerformAction)
	{
		// Touching GO spends a plane at once, unless a start is already under way.
		if (!m_bStartMission)
		{
			TSingleton<Hangar>.singleton.NumPlanesInHangar--;
		}
		TSingleton<Hangar>.singleton.EnableCounter = true;
		_DialogSelectStageAnimation._BtnCaptureInputFromStages.Visible = true;
		GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType)._Button._GameObjectOnTouchDown.SetActive(true);
		GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType)._Button._GameObjectOnTouchUp.SetActive(false);
	}

	private void EvBtnStartGameUp(bool bPerformAction)
	{
		// A release without the action refunds the plane and frees input to the stage buttons
		// again.
		if (!bPerformAction)
		{
			TSingleton<Hangar>.singleton.NumPlanesInHangar++;
			_DialogSelectStageAnimation._BtnCaptureInputFromStages.Visible = false;
		}
		GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType)._Button._GameObjectOnTouchDown.SetActive(false);
		GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType)._Button._GameObjectOnTouchUp.SetActive(true);
	}

	private void EvBtnGameCenterPressed()
	{
		// Same fallback as the other exits, but the return flag is set, so details show
		// immediately when leaderboards close.
		if (!GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Unlocked)
		{
			if (GameSettings.SelectedStageType != 0)
			{
				GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = false;
				GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
			}
			GameSettings.SelectedStage = m_nUnlockedStages;
		}
		else
		{
			GameSettings.SelectedStage = m_nSelectedStageIndex + 1;
		}
		FadeScreen.EventEndShowing += EvEndFadingToGameCenter;
		TSingleton<FadeScreen>.singleton.Visible = true;
		m_bBackFromUpgradeShop = true;
		if (DialogSelectStage.EventBtnGameCenterPressed != null)
		{
			DialogSelectStage.EventBtnGameCenterPressed();
		}
	}

	private void EvBtnTournamentGCPressed()
	{
		// Same steps as EvBtnGameCenterPressed.
		if (!GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Unlocked)
		{
			if (GameSettings.SelectedStageType != 0)
			{
				GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = false;
				GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
			}
			GameSettings.SelectedStage = m_nUnlockedStages;
		}
		else
		{
			GameSettings.SelectedStage = m_nSelectedStageIndex + 1;
		}
		FadeScreen.EventEndShowing += EvEndFadingToGameCenter;
		TSingleton<FadeScreen>.singleton.Visible = true;
		m_bBackFromUpgradeShop = true;
		if (DialogSelectStage.EventBtnGameCenterPressed != null)
		{
			DialogSelectStage.EventBtnGameCenterPressed();
		}
	}

	private void EvBtnStagePressed(int nStage, GameSettings.EStageType eStageType)
	{
		// Every stage press moves gamepad focus to the stage switcher, then dispatches by type.
		GamePadSetFocus(_GamePadStageSwitcher);
		switch (eStageType)
		{
		case GameSettings.EStageType.NORMAL:
			SelectStage(nStage);
			break;
		case GameSettings.EStageType.BONUS:
			SelectBonusStage(nStage);
			break;
		case GameSettings.EStageType.TOURNAMENT:
			SelectTournament(nStage);
			break;
		}
	}

	private void SelectStage(int nStage)
	{
		if (_BtnTournamentLeaderboards.Visible)
		{
			_BtnTournamentLeaderboards.Visible = false;
			_BtnLeaderboards.Visible = true;
		}
		// Locked stage: it is still selected, with a message and a disabled start button, so the
		// player can see why it is locked.
		if (!_Stages[nStage].Unlocked)
		{
			// Visiting the next locked stage after a completed one records "CheckedWLS" + n, which
			// stops its blinking now and in later InitStages runs.
			if (nStage > 0 && _Stages[nStage - 1].Completed)
			{
				PlayerPrefsWrapper.SetInt("CheckedWLS" + nStage, 1);
				if (m_eEnumeratorBlinking != null)
				{
					StopCoroutine(m_eEnumeratorBlinking);
					m_eEnumeratorBlinking = null;
					_Stages[nStage].StopBlinking();
				}
			}
			// Medal shortfall: needing 12 with 9 puts 3 into ID_M_028 when the predecessor is
			// completed, or into ID_M_029 when it is not. Without a shortfall, ID_M_090 is used.
			if (_Stages[nStage]._MedalsToUnlock > NumTotalMedals)
			{
				if (IsStageCompleted(nStage - 1, GameSettings.EStageType.NORMAL))
				{
					m_strTextNotAvailable = string.Format(TSingleton<LocalizationManager>.singleton.GetText("ID_M_028"), _Stages[nStage]._MedalsToUnlock - NumTotalMedals);
				}
				else
				{
					m_strTextNotAvailable = string.Format(TSingleton<LocalizationManager>.singleton.GetText("ID_M_029"), _Stages[nStage]._MedalsToUnlock - NumTotalMedals);
				}
			}
			else
			{
				m_strTextNotAvailable = TSingleton<LocalizationManager>.singleton.GetText("ID_M_090");
			}
			GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = false;
			m_nSelectedStageIndex = nStage;
			GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
			GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = true;
			HideStageDetails();
			SetStartStageButtonState(ButtonStartGame.EState.NOT_AVAILABLE);
		}
		else if (nStage < m_nUnlockedStages)
		{
			m_bStagePressed = true;
			if (_Stages[nStage].ExclamationMarkVisible)
			{
				_Stages[nStage].ExclamationMarkVisible = false;
				// A first visit clears the stage's exclamation mark and plays the out-animation of
				// the just-unlocked popup.
				PopUpJustUnlockedVisible = false;
			}
			GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = false;
			m_nSelectedStageIndex = nStage;
			GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
			GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = true;
			HideStageDetails();
			SetStartStageButtonState((ButtonStartGame.EState)((TSingleton<Hangar>.singleton.NumPlanesInHangar <= 0) ? 1 : 0));
			if (DialogSelectStage.EventStageSelected != null)
			{
				DialogSelectStage.EventStageSelected();
			}
		}
		// The stage view moves to the selected stage in every branch, including when the selection
		// did not change.
		_StagesMover.MoveTo(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType)._Root.localPosition);
	}

	private void SelectBonusStage(int nStage)
	{
		if (_BtnTournamentLeaderboards.Visible)
		{
			_BtnTournamentLeaderboards.Visible = false;
			_BtnLeaderboards.Visible = true;
		}
		if (!_BonusStages[nStage].Unlocked)
		{
			if (_BonusStages[nStage]._MedalsToUnlock > NumTotalMedals)
			{
				if (IsStageCompleted(nStage - 1, GameSettings.EStageType.BONUS))
				{
					m_strTextNotAvailable = string.Format(TSingleton<LocalizationManager>.singleton.GetText("ID_M_028"), _BonusStages[nStage]._MedalsToUnlock - NumTotalMedals);
				}
				else
				{
					m_strTextNotAvailable = string.Format(TSingleton<LocalizationManager>.singleton.GetText("ID_M_029"), _BonusStages[nStage]._MedalsToUnlock - NumTotalMedals);
				}
			}
			else
			{
				m_strTextNotAvailable = TSingleton<LocalizationManager>.singleton.GetText("ID_M_090");
			}
			GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = false;
			m_nSelectedStageIndex = nStage;
			GameSettings.SelectedStageType = GameSettings.EStageType.BONUS;
			GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = true;
			HideStageDetails();
			SetStartStageButtonState(ButtonStartGame.EState.NOT_AVAILABLE);
			// A locked bonus selection also hides the shop's new-item mark.
			_NewItemExclamationMark.SetActive(false);
		}
		else if (nStage < m_nUnlockedBonusStages)
		{
			m_bStagePressed = true;
			if (_BonusStages[nStage].ExclamationMarkVisible)
			{
				_BonusStages[nStage].ExclamationMarkVisible = false;
			}
			GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = false;
			m_nSelectedStageIndex = nStage;
			GameSettings.SelectedStageType = GameSettings.EStageType.BONUS;
			GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = true;
			HideStageDetails();
			SetStartStageButtonState((ButtonStartGame.EState)((TSingleton<Hangar>.singleton.NumPlanesInHangar <= 0) ? 1 : 0));
			if (DialogSelectStage.EventStageSelected != null)
			{
				DialogSelectStage.EventStageSelected();
			}
		}
		_StagesMover.MoveTo(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType)._Root.localPosition);
	}

	private void SelectTournament(int nStage)
	{
		// Tournaments swap in the tournament leaderboards button and always use index 0 with the
		// default difficulty.
		_BtnTournamentLeaderboards.Visible = true;
		_BtnLeaderboards.Visible = false;
		GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = false;
		GameSettings.SelectedStageType = GameSettings.EStageType.TOURNAMENT;
		// SelectedStage holds the tournament's level ID here, not an array position.
		GameSettings.SelectedStage = Tournament.singleton.LevelID();
		m_nSelectedStageIndex = 0;
		GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType).Selected = true;
		_PopUpStageDetails.Show(GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType), PopUpStageDetails.EPopUpType.TOURNAMENT);
		GameSettings.SelectedDifficulty = EGameDifficulty.Default;
		TournamentStageData tournamentStageData = GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType) as TournamentStageData;
		_StagesMover.MoveTo(tournamentStageData._Root.localPosition);
		_PopUpStageDetails.DotsVisible = false;
		// Locked gives DISABLED, unlocked but inactive gives NOT_AVAILABLE, and active follows the
		// plane count.
		if (tournamentStageData.Unlocked)
		{
			if (tournamentStageData.IsTournamentActive)
			{
				SetStartStageButtonState((ButtonStartGame.EState)((TSingleton<Hangar>.singleton.NumPlanesInHangar <= 0) ? 1 : 0));
			}
			else
			{
				SetStartStageButtonState(ButtonStartGame.EState.NOT_AVAILABLE);
			}
		}
		else
		{
			SetStartStageButtonState(ButtonStartGame.EState.DISABLED);
		}
	}

	private void EvEndShowingNavigationButtons()
	{
		// One-shot: the handler removes itself on the first call.
		_NavigationButtons._EvEndShowing -= EvEndShowingNavigationButtons;
		// The bestiary hint is created only when the button is visible, the hint prefab exists,
		// the bestiary was never opened and no hint exists yet. It is parented to the button so it
		// follows it.
		if (_BtnBestiary.Visible && _FxTutorialPressBtn != null && PlayerPrefsWrapper.GetInt("BtnBestiaryPressed", 0) == 0 && !(m_GOBestaryFxPressBtn != null))
		{
			m_GOBestaryFxPressBtn = UnityEngine.Object.Instantiate(_FxTutorialPressBtn, _BtnBestiary.transform.position, _FxTutorialPressBtn.transform.rotation) as GameObject;
			m_GOBestaryFxPressBtn.transform.parent = _BtnBestiary.transform;
		}
		// The nightmare notice appears once, after stage index 7 is completed; clearing the pref
		// stops it from showing again.
		if (_Stages[7].Completed && PlayerPrefsWrapper.GetInt("ShowNightmareUnlocked", 1) == 1)
		{
			EnableNavigationButtons(false);
			m_bLockShowingMissionDetails = true;
			HideStageDetails();
			PlayerPrefsWrapper.SetInt("ShowNightmareUnlocked", 0);
			_DialogNightmareUnlocked.Visible = true;
			SetStartStageButtonState(ButtonStartGame.EState.DISABLED);
			FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
			FXManager.SetFxEnabled(false, m_GOBestaryFxPressBtn);
			_BtnShowAds.Visible = false;
		}
	}

	private void EvTutorialEndShowingNavigationButtons()
	{
		// Ends tutorial step 1: input returns, a hint points at the shop, and the new-item mark is
		// forced on.
		GameInput.IsActive = true;
		_NavigationButtons._EvEndShowing -= EvTutorialEndShowingNavigationButtons;
		if ((bool)_FxTutorialPressBtn)
		{
			m_GOTutorialFxPressBtn = UnityEngine.Object.Instantiate(_FxTutorialPressBtn, _BtnUpgradeShop.transform.position, _FxTutorialPressBtn.transform.rotation) as GameObject;
		}
		_NewItemExclamationMark.SetActive(true);
	}

	private void EvEndFadingReinit()
	{
		FadeScreen.EventEndShowing -= EvEndFadingReinit;
		// Setting the flag makes the reloaded scene open on the stage selector.
		PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);
		TSingleton<LevelLoadingScreen>.singleton.Visible = true;
	}

	private void EvEndFadingToStage()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToStage;
		Visible = false;
		// The news dialog opens without its next button while the stage starts behind the fade.
		m_CODialogNews._BtnNext.SetActive(false);
		TSingleton<DialogManager>.singleton.ShowDialog("DialogNews");
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	private void EvEndFadingToShop()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToShop;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogUpgradeShop");
		// The upgrade-shop ad shows only after the tutorial is finished (step 0).
		if (m_nShowTutorial == 0)
		{
			IDAdsManager.ShowAd("UpgradeShop");
		}
		Visible = false;
		_PopUpStageDetails.SetVisible(PopUpStageDetails.EPopUpType.NONE);
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	public void EvEndFadingToMainMenu()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToMainMenu;
		// Leaving the screen drops pending just-unlocked effects and marks on the first 8 normal
		// stages and the first bonus stage.
		for (int i = 0; i < 8; i++)
		{
			if (_Stages[i].JustUnlocked)
			{
				_Stages[i].JustUnlocked = false;
				_Stages[i].HideExclamationMark();
				_Stages[i].HideJustUnlockedFx();
			}
		}
		for (int j = 0; j < 1; j++)
		{
			if (_BonusStages[j].JustUnlocked)
			{
				_BonusStages[j].JustUnlocked = false;
				_BonusStages[j].HideExclamationMark();
				_BonusStages[j].HideJustUnlockedFx();
			}
		}
		Application.LoadLevel("MainMenu");
	}

	public void EvEndFadingToBestary()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToBestary;
		for (int i = 0; i < 8; i++)
		{
			if (_Stages[i].JustUnlocked)
			{
				_Stages[i].JustUnlocked = false;
				_Stages[i].HideExclamationMark();
				_Stages[i].HideJustUnlockedFx();
			}
		}
		for (int j = 0; j < 1; j++)
		{
			if (_BonusStages[j].JustUnlocked)
			{
				_BonusStages[j].JustUnlocked = false;
				_BonusStages[j].HideExclamationMark();
				_BonusStages[j].HideJustUnlockedFx();
			}
		}
		// The bestiary scene name is "Bestiary" plus the platform file-name extension from
		// GameSettings.
		string levelName = "Bestiary" + GameSettings.FileNameExtension;
		Application.LoadLevel(levelName);
	}

	private void EvDialogUpgradeShopEndHiding()
	{
		// Showing this dialog by its own name runs the Visible setter and Init, which show details
		// at once because of this flag.
		m_bBackFromUpgradeShop = true;
		TSingleton<DialogManager>.singleton.ShowDialog(base.name);
	}

	private void EvFadeScreenEndHiding()
	{
		// One-shot: once the fade finishes hiding, pending unlock effects play and details show
		// for a return, then subscribers hear that the dialog is active.
		FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;
		if (m_bBackFromUpgradeShop)
		{
			ShowStageJustUnlocked();
			ShowStageDetailsNow();
		}
		if (DialogSelectStage.EventDialogActivated != null)
		{
			DialogSelectStage.EventDialogActivated();
		}
	}

	private void EvEndHidingDetails()
	{
		// Second half of the hide-then-show chain: it applies any pending locked message and
		// reloads the details and difficulty. It plays the sound only for a player's press and
		// reshows details unless locked.
		if (!string.IsNullOrEmpty(m_strTextNotAvailable))
		{
			_BonusStageLockedText.text = m_strTextNotAvailable;
			m_strTextNotAvailable = string.Empty;
		}
		UpdateDetails(m_nSelectedStageIndex);
		if (m_bStagePressed)
		{
			_SfxDetailsFadeIn.Play();
		}
		if (!m_bLockShowingMissionDetails)
		{
			ShowStageDetails();
		}
	}

	private void EvEndFadingToGameCenter()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToGameCenter;
		Visible = false;
		// Tournament selections open the tournament leaderboard dialog; every other type opens the
		// general one.
		if (GameSettings.SelectedStageType != GameSettings.EStageType.TOURNAMENT)
		{
			TSingleton<DialogManager>.singleton.ShowDialog("DialogGameCenter");
		}
		else
		{
			TSingleton<DialogManager>.singleton.ShowDialog("DialogTournamentGC");
		}
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	private IEnumerator DelayStartStage()
	{
		// Waits a frame, hides this dialog, snaps the fade to full, raises EventStartStage, then
		// fades in using _FadeTimeToStage.
		yield return null;
		Visible = false;
		TSingleton<FadeScreen>.singleton.SetVisble(true);
		if (DialogSelectStage.EventStartStage != null)
		{
			DialogSelectStage.EventStartStage();
		}
		TSingleton<FadeScreen>.singleton.SetFadeTime(_FadeTimeToStage);
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	private void EvBtnAdsForShipPressed()
	{
		GameStatistics.ActionAfterShipsLost(GameStatistics.eShipLostAction.Ad);
		// Players without ads show the ad location and get the new-plane event at once, without
		// the popup.
		if (BillingManager.IAPRemoveAds)
		{
			IDAdsManager.ShowAd("AdsForShip");
			if (DialogSelectStage.EventNewPlaneFromAd != null)
			{
				DialogSelectStage.EventNewPlaneFromAd();
			}
			return;
		}
		bool flag = false;
		if ((bool)TSingleton<IDAdsManager>.singleton)
		{
			flag = IDAdsManager.IsAdvertAvailable("AdsForShip");
		}
		Debug.Log("AdForShip available: " + flag);
		// Exactly one panel shows: no internet gives NoInternet, internet without an ad gives NA,
		// internet with an ad gives Watch.
		_FullScreenAdsNoInternet.SetActive(!SystemManager.IsInternetConnection);
		_FullScreenAdsNA.SetActive(!flag && SystemManager.IsInternetConnection);
		_FullScreenAdsWatch.SetActive(flag && SystemManager.IsInternetConnection);
		_FullScreenAdsThanks.SetActive(false);
		EnableNavigationButtons(false);
		_DialogFullScreenAds.Visible = true;
		m_bLockShowingMissionDetails = true;
		HideStageDetails();
		FXManager.SetFxEnabled(false, m_GOBestaryFxPressBtn);
		FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
		_BtnShowAds.Visible = false;
	}

	private void EvBtnAdsForShipNAPressed()
	{
		// Not-available variant: NA shows when online, NoInternet when offline, and Watch never.
		_FullScreenAdsNoInternet.SetActive(!SystemManager.IsInternetConnection);
		_FullScreenAdsNA.SetActive(SystemManager.IsInternetConnection);
		_FullScreenAdsWatch.SetActive(false);
		_FullScreenAdsThanks.SetActive(false);
		EnableNavigationButtons(false);
		_DialogFullScreenAds.Visible = true;
		m_bLockShowingMissionDetails = true;
		HideStageDetails();
		FXManager.SetFxEnabled(false, m_GOBestaryFxPressBtn);
		FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
		_BtnShowAds.Visible = false;
	}

	private void EvBtnPollVoteYESPressed()
	{
		// Each stage accepts one vote per device, recorded under "poll_level" + n + "_voted".
		if (PlayerPrefsWrapper.GetInt("poll_level" + m_nPollSelectedStage + "_voted", 0) != 1)
		{
			PlayerPrefsWrapper.SetInt("poll_level" + m_nPollSelectedStage + "_voted", 1);
			HerokuStatistics.CounterInc("counter:poll_level" + m_nPollSelectedStage);
			int result = 0;
			// The local tally defaults to "1", so the first vote stores "2". A value that does not
			// parse is left as it is.
			if (int.TryParse(PlayerPrefsWrapper.GetString("poll_level" + m_nPollSelectedStage, "1"), out result))
			{
				result++;
				PlayerPrefsWrapper.SetString("poll_level" + m_nPollSelectedStage, result.ToString());
			}
			// m_nPollSelectedStage is 1-based, so subtracting one gives the array index of the
			// stage being voted on.
			InitPollBar(m_nPollSelectedStage - 1, GetStage(m_nPollSelectedStage - 1, GameSettings.SelectedStageType).NumVotesToUnlock);
			GetStage(m_nPollSelectedStage - 1, GameSettings.SelectedStageType).SetMarkerUnlockedVisible(false, _FxStageUnlocked);
			// When the vote reaches the threshold, the stage is initialised again so it shows as
			// unlocked.
			if (TryUnlockStage(m_nPollSelectedStage))
			{
				GetStage(m_nPollSelectedStage - 1, GameSettings.SelectedStageType).Init(m_nPollSelectedStage, this, GameSettings.EStageType.NORMAL);
			}
		}
	}

	private void EvNewPlaneFromAd()
	{
		// All ad panels are cleared and the popup is hidden at once; the thanks panel appears on
		// the next frame.
		_FullScreenAdsNoInternet.SetActive(false);
		_FullScreenAdsNA.SetActive(false);
		_FullScreenAdsWatch.SetActive(false);
		_FullScreenAdsThanks.SetActive(false);
		EnableNavigationButtons(false);
		_DialogFullScreenAds.SetVisible(false);
		StartCoroutine(DelayShowAdThanks());
	}

	private IEnumerator DelayShowAdThanks()
	{
		yield return null;
		_FullScreenAdsThanks.SetActive(true);
		// The thanks panel keeps details locked until the player closes it through
		// EvBtnFullscreenAdsBack.
		m_bLockShowingMissionDetails = true;
		HideStageDetails();
		_DialogFullScreenAds.Visible = true;
		SetStartStageButtonState(ButtonStartGame.EState.NOT_AVAILABLE);
		FXManager.SetFxEnabled(false, m_GOBestaryFxPressBtn);
		FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
		_BtnShowAds.Visible = false;
	}

	private void EvBtnFullscreenAdsBack()
	{
		// Lifts the lock, restores navigation, reselects the current stage so the hide-show chain
		// runs, and turns the hint effects back on.
		m_bLockShowingMissionDetails = false;
		EnableNavigationButtons(true);
		_NewItemExclamationMark.SetActive(m_CODialogUpgradeShop.IsNewThingToBuy(SaveGame.CurrentNumCollectedStars));
		_DialogFullScreenAds.Visible = false;
		EvBtnStagePressed(m_nSelectedStageIndex, GameSettings.SelectedStageType);
		ShowStageDetails();
		FXManager.SetFxEnabled(true, m_GOBestaryFxPressBtn);
		FXManager.SetFxEnabled(true, m_GOAdsFxPressBtn);
	}

	private void EvBtnFullscreenAdsShow()
	{
		// Stops every coroutine on this component before the ad sequence, including any stage
		// blinking.
		StopAllCoroutines();
		TSingleton<MainMenuMusicManager>.singleton.FadeOut();
		EvBtnFullscreenAdsBack();
		StartCoroutine(DelayShowAdForShip());
	}

	private IEnumerator DelayShowAdForShip()
	{
		// Runs once until a resume clears m_bFullScreenAdsLaunched. Input stays off for a
		// one-second wait unless ads were removed.
		if (!m_bFullScreenAdsLaunched)
		{
			GameInput.IsActive = false;
			if (!BillingManager.IAPRemoveAds)
			{
				yield return new WaitForSeconds(1f);
			}
			m_bFullScreenAdsLaunched = true;
			if (DialogSelectStage.EventBtnShowAdsPressed != null)
			{
				DialogSelectStage.EventBtnShowAdsPressed();
			}
			_DialogFullScreenAds.SetVisible(false);
			// Input comes back at the end of the frame, just before the ad is shown.
			yield return new WaitForEndOfFrame();
			GameInput.IsActive = true;
			if ((bool)TSingleton<IDAdsManager>.singleton)
			{
				IDAdsManager.ShowAd("AdsForShip");
				// Players without ads receive the plane event directly; others receive it through
				// the ad adapters' finish events subscribed in Visible.
				if (BillingManager.IAPRemoveAds && DialogSelectStage.EventNewPlaneFromAd != null)
				{
					DialogSelectStage.EventNewPlaneFromAd();
				}
			}
		}
		yield return 0;
	}

	private void EvCloudKeysChanged()
	{
		// Cloud changes can alter saved stage statuses, so unlock state is rebuilt.
		InitStages();
	}

	private IEnumerator ShowCloudSyncPopup()
	{
		// Input is off for 0.8 s before the popup appears and for 0.5 s after, so a tap cannot
		// land on the popup as it opens.
		GameInput.IsActive = false;
		yield return new WaitForSeconds(0.8f);
		_DialogCloudSync.Visible = true;
		EnableNavigationButtons(false);
		m_bLockShowingMissionDetails = true;
		HideStageDetails();
		_BtnStartStage.State = ButtonStartGame.EState.NOT_AVAILABLE;
		_BtnShowAds.Visible = false;
		FXManager.SetFxEnabled(false, m_GOAdsFxPressBtn);
		yield return new WaitForSeconds(0.5f);
		GameInput.IsActive = true;
	}

	private void InitVIPs()
	{
		// All markers are cleared first, then only the valid promoted one is shown: a promoted
		// stage 3 lights m_Vips[2], and values out of range light nothing.
		for (int i = 0; i < m_Vips.Length; i++)
		{
			m_Vips[i].SetActive(false);
		}
		if (Promocje.singleton != null && Promocje.singleton.isVipAvailable())
		{
			int num = Promocje.singleton.getVipStage() - 1;
			if (num >= 0 && num < m_Vips.Length)
			{
				m_Vips[num].SetActive(true);
			}
		}
	}

	private void InitStages()
	{
		// Counters restart from zero, because this method runs again on cloud changes and after
		// the nightmare notice.
		m_nUnlockedStages = 0;
		m_nUnlockedBonusStages = 0;
		for (int i = 0; i < _Stages.Length; i++)
		{
			_Stages[i].Init(i + 1, this, GameSettings.EStageType.NORMAL);
			if (_Stages[i].Unlocked)
			{
				m_nUnlockedStages++;
			}
			// Any stage still flagged with an exclamation mark replays the unlocked popup with its
			// number.
			if (_Stages[i].ExclamationMarkVisible)
			{
				_TextAnimPopUpStageJustUnlocked.text = string.Format(TSingleton<LocalizationManager>.singleton.GetText("ID_STAGE_UNLOCKED"), (i + 1).ToString("D2"));
				PopUpJustUnlockedVisible = true;
			}
		}
		// Only the first locked stage whose predecessor is completed is handled. It unlocks when
		// medals suffice and it is neither a poll stage nor coming soon; otherwise it blinks until
		// visited.
		for (int j = 1; j < _Stages.Length; j++)
		{
			if (!_Stages[j].Unlocked && _Stages[j - 1].Completed)
			{
				if (NumTotalMedals >= _Stages[j]._MedalsToUnlock && !_Stages[j].IsUnlockedByPoll && !_Stages[j]._CommingSoon)
				{
					_Stages[j].SetJustUnlocked();
					m_nUnlockedStages++;
				}
				else if (PlayerPrefsWrapper.GetInt("CheckedWLS" + j) == 0)
				{
					if (m_eEnumeratorBlinking != null)
					{
						StopCoroutine(m_eEnumeratorBlinking);
					}
					StartCoroutine(m_eEnumeratorBlinking = _Stages[j].StartBlinking());
				}
				break;
			}
		}
		// Poll stages are unlocked by vote count through TryUnlockStage, and each success adds to
		// the unlocked count.
		for (int k = 0; k < _Stages.Length; k++)
		{
			if (_Stages[k].IsUnlockedByPoll && !_Stages[k].Unlocked && !_Stages[k]._CommingSoon && TryUnlockStage(k + 1))
			{
				m_nUnlockedStages++;
			}
		}
		// Coming-soon poll stages only refresh their progress icon; they never count as unlocked.
		for (int l = 0; l < _Stages.Length; l++)
		{
			if (_Stages[l].IsUnlockedByPoll && _Stages[l]._CommingSoon)
			{
				UpdateCommingSoonStageIcon(l + 1);
			}
		}
		for (int m = 0; m < _BonusStages.Length; m++)
		{
			_BonusStages[m].Init(m + 1, this, GameSettings.EStageType.BONUS);
			if (_BonusStages[m].Unlocked)
			{
				m_nUnlockedBonusStages++;
			}
		}
		// Only the first locked bonus stage is checked; it unlocks once the medal total reaches
		// its threshold.
		for (int n = 0; n < _BonusStages.Length; n++)
		{
			if (!_BonusStages[n].Unlocked)
			{
				if (NumTotalMedals >= _BonusStages[n]._MedalsToUnlock)
				{
					_BonusStages[n].SetJustUnlocked();
					m_nUnlockedBonusStages++;
				}
				break;
			}
		}
		// Tournament state-change handlers are attached with remove-then-add, so repeated runs
		// keep one subscription.
		for (int num = 0; num < _TournamentStages.Length; num++)
		{
			_TournamentStages[num].Init(num + 1, this, GameSettings.EStageType.TOURNAMENT);
			_TournamentStages[num].EventTournamentChangedState -= EvTournamentStateChanged;
			_TournamentStages[num].EventTournamentChangedState += EvTournamentStateChanged;
		}
		Tournament.EventServerDataCompleted -= EvTournamentServerDataCompleted;
		Tournament.EventServerDataCompleted += EvTournamentServerDataCompleted;
		FriendsManager.EventRetrieveAllAppFriendsCompleted -= EvRefreshTournamentUnlocked;
		FriendsManager.EventRetrieveAllAppFriendsCompleted += EvRefreshTournamentUnlocked;
	}

	public void TryUnlockStages()
	{
		// Checks the stages numbered 6 and 7 and adds one to the unlocked count for each success.
		if (TryUnlockStage(6))
		{
			m_nUnlockedStages++;
		}
		if (TryUnlockStage(7))
		{
			m_nUnlockedStages++;
		}
	}

	private bool TryUnlockStage(int nStageNr)
	{
		// Stage number n needs "Stage{n-1}Status" equal to 2 and enough completed missions for the
		// stage at index n-1. For n = 7 that means Stage6Status = 2 and
		// _Stages[6].NumMedalsToUnlock <= completed missions.
		if (PlayerPrefsWrapper.GetInt("Stage" + (nStageNr - 1) + "Status", 0) == 2 && GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).NumMedalsToUnlock <= TSingleton<MissionsManager>.singleton.GetMissionsCompletedNum())
		{
			string key = "Stage" + nStageNr + "Status";
			// A stage whose own status is already 2 counts as unlocked without reading the poll.
			if (PlayerPrefsWrapper.GetInt(key, 0) != 2)
			{
				int result = 0;
				if (int.TryParse(PlayerPrefsWrapper.GetString("poll_level" + nStageNr, "1"), out result))
				{
					// With votes at or above the threshold, progress is hidden and the stage is
					// marked voted; only a status of 0 also plays the just-unlocked effect.
					if (result >= GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).NumVotesToUnlock)
					{
						PlayerPrefsWrapper.SetInt("poll_level" + nStageNr + "_voted", 1);
						GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).SetProgressUnlockVisible(false, 0f);
						if (PlayerPrefsWrapper.GetInt(key, 0) == 0)
						{
							GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).SetJustUnlocked();
						}
						return true;
					}
					// Below the threshold, progress shows the fraction and the status key is
					// deleted: 30 of 100 votes shows 0.3.
					GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).SetProgressUnlockVisible(true, (float)result / (float)GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).NumVotesToUnlock);
					PlayerPrefsWrapper.DeleteKey(key);
					return false;
				}
				return false;
			}
			return true;
		}
		// Unmet prerequisites hide the progress display.
		GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).SetProgressUnlockVisible(false, 0f);
		return false;
	}

	/// <summary>
	/// Same checks as TryUnlockStage, but reaching the threshold shows a full bar instead of
	/// unlocking, and no just-unlocked effect plays.
	/// </summary>
	private bool UpdateCommingSoonStageIcon(int nStageNr)
	{
		if (PlayerPrefsWrapper.GetInt("Stage" + (nStageNr - 1) + "Status", 0) == 2 && GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).NumMedalsToUnlock <= TSingleton<MissionsManager>.singleton.GetMissionsCompletedNum())
		{
			string key = "Stage" + nStageNr + "Status";
			if (PlayerPrefsWrapper.GetInt(key, 0) != 2)
			{
				int result = 0;
				if (int.TryParse(PlayerPrefsWrapper.GetString("poll_level" + nStageNr, "1"), out result))
				{
					if (result >= GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).NumVotesToUnlock)
					{
						PlayerPrefsWrapper.SetInt("poll_level" + nStageNr + "_voted", 1);
						GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).SetProgressUnlockVisible(true, 1f);
						return true;
					}
					GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).SetProgressUnlockVisible(true, (float)result / (float)GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).NumVotesToUnlock);
					PlayerPrefsWrapper.DeleteKey(key);
					return false;
				}
				return false;
			}
			return true;
		}
		GetStage(nStageNr - 1, GameSettings.EStageType.NORMAL).SetProgressUnlockVisible(false, 0f);
		return false;
	}

	/// <summary>
	/// Shows the stage's tally; the vote button (EvBtnPollVoteYESPressed) votes and shows it again.
	/// </summary>
	private void InitPollBar(int nStageIndex, int nNumVotesToUnlock)
	{
		// The tally defaults to "1". A bar height of 40 of 100 votes scales to 0.4; low tallies
		// are raised to at least 0.15, and tallies above the goal cap at 1.
		int nNumVotesToUnlock2 = nNumVotesToUnlock;
		int result = 0;
		m_nPollSelectedStage = nStageIndex + 1;
		int.TryParse(PlayerPrefsWrapper.GetString("poll_level" + m_nPollSelectedStage, "1"), out result);
		float num = Mathf.Max(0.01f, Mathf.InverseLerp(0f, nNumVotesToUnlock2, Mathf.Min(result, nNumVotesToUnlock)));
		num = Mathf.Clamp(num, 0.15f, 1f);
		m_PollBar.transform.localScale = new Vector3(1f, num, 1f);
		// The number shown is limited to the goal minus 3: with a goal of 100 and 120 votes it
		// shows "97%", 97 pilots and 3 to go.
		result = Mathf.Clamp(result, 0, nNumVotesToUnlock2 - 3);
		m_PollResultText.text = Mathf.FloorToInt(Mathf.InverseLerp(0f, nNumVotesToUnlock2, result) * 100f) + "%  ";
		// The percentage sits at the bar's right edge, one unit nearer the camera on Z.
		m_PollResultText.transform.position = m_PollBar.renderer.bounds.center + Vector3.right * m_PollBar.renderer.bounds.size.x * 0.5f + new Vector3(0f, 0f, -1f);
		m_PollSectorText.text = string.Format(TSingleton<LocalizationManager>.singleton.GetText(m_orgPollSectorText), nStageIndex + 1);
		// Rich-text color tags wrap the vote count and the remaining count.
		m_PollPilotsText.text = string.Format(TSingleton<LocalizationManager>.singleton.GetText(m_orgPilotsText), "<color=#f7ca4d>" + result + "</color>");
		m_PollToGoText.text = string.Format(TSingleton<LocalizationManager>.singleton.GetText(m_orgToGoText), "<color=#b0fbef>" + (nNumVotesToUnlock2 - result) + "</color>");
	}

	private bool PopUpJustUnlockedVisible
	{
		get
		{
			// Reports "visible" while either clip is playing. The setter rewinds before playing,
			// so each call restarts the in or out clip.
			return _AnimPopUpStageJustUnlocked.isPlaying;
		}
		set
		{
			if (value)
			{
				_AnimPopUpStageJustUnlocked.Rewind("StageUnlockedIn");
				_AnimPopUpStageJustUnlocked.Play("StageUnlockedIn");
			}
			else
			{
				_AnimPopUpStageJustUnlocked.Rewind("StageUnlockedOut");
				_AnimPopUpStageJustUnlocked.Play("StageUnlockedOut");
			}
		}
	}

	public void AskForReview()
	{
		// The review check runs one second after a medal is completed.
		StartCoroutine(DelayedAskForReview());
	}

	private IEnumerator DelayedAskForReview()
	{
		yield return new WaitForSeconds(1f);
		// Only a positive level does anything; level 2 shows the localized prompt, and afterwards
		// the level drops to 1.
		if (AskForReviewActivated > 0)
		{
			string title = TSingleton<LocalizationManager>.singleton.GetText("ID_M_091");
			string message = TSingleton<LocalizationManager>.singleton.GetText("ID_M_092");
			if (AskForReviewActivated == 2)
			{
				EtceteraWrapper.AskForReview(0, 0f, 24f, title, message, "APP_STORE_APP_ID", GameSettings.IsKindleDevice);
			}
			AskForReviewActivated = 1;
		}
	}

	private void EvTournamentStateChanged(TournamentStageData cTournament)
	{
		// Tournament state changes update the start button only while a tournament is selected,
		// using the same rule as SelectTournament.
		if (GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT)
		{
			if (cTournament.Unlocked)
			{
				if (cTournament.IsTournamentActive)
				{
					SetStartStageButtonState((ButtonStartGame.EState)((TSingleton<Hangar>.singleton.NumPlanesInHangar <= 0) ? 1 : 0));
				}
				else
				{
					SetStartStageButtonState(ButtonStartGame.EState.NOT_AVAILABLE);
				}
			}
			else
			{
				SetStartStageButtonState(ButtonStartGame.EState.DISABLED);
			}
		}
	}

	private void EvTournamentServerDataCompleted(bool bReady)
	{
		// Fresh server data makes each tournament stage recheck its lock.
		for (int i = 0; i < _TournamentStages.Length; i++)
		{
			_TournamentStages[i].CheckUnlocked();
		}
	}

	private void EvRefreshTournamentUnlocked(List<IDGameCenterWrapper.GCFriend> vAllAppFriends)
	{
		for (int i = 0; i < _TournamentStages.Length; i++)
		{
			_TournamentStages[i].CheckUnlocked();
		}
		// After the friends list loads, the selected tournament also gets its start button
		// recomputed.
		if (GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT)
		{
			TournamentStageData tournamentStageData = GetStage(m_nSelectedStageIndex, GameSettings.SelectedStageType) as TournamentStageData;
			if (tournamentStageData.Unlocked)
			{
				if (tournamentStageData.IsTournamentActive)
				{
					SetStartStageButtonState((ButtonStartGame.EState)((TSingleton<Hangar>.singleton.NumPlanesInHangar <= 0) ? 1 : 0));
				}
				else
				{
					SetStartStageButtonState(ButtonStartGame.EState.NOT_AVAILABLE);
				}
			}
			else
			{
				SetStartStageButtonState(ButtonStartGame.EState.DISABLED);
			}
		}
	}

	private void EvGamePadDifficultySwitch(bool bNextDiff)
	{
		// Gamepad difficulty switches reuse the on-screen next and previous handlers.
		if (bNextDiff)
		{
			EvBtnNextDifficultyPressed();
		}
		else
		{
			EvBtnPrevDifficultyPressed();
		}
	}

	private void EvGamePadStageSwitch(TDialogComponent coDialogComponent)
	{
		// Gamepad stage switches go through ButtonPressed with touch ID -1 and no camera, the same
		// path as a touch.
		if (coDialogComponent != null)
		{
			ButtonPressed(coDialogComponent, -1, null);
		}
	}

	/// <summary>
	/// Editor context-menu action that moves the last component to the front: [A, B, C] becomes [C,
	/// A, B].
	/// </summary>
	[ContextMenu("MoveItems")]
	public void MoveItems()
	{
		List<TDialogComponent> source = new List<TDialogComponent>(_Components);
		source.RemoveAt(source.Count - 1);
		source.Insert(0, _Components[_Components.Length - 1]);
		_Components = source.ToArray();
	}
}
