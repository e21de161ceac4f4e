/*
 * Computes the end-of-stage score and plays it back on a summary dialog as a chain of counters and
 * bonus animations. InitPoints runs when the game panel's next button fires and works out the base
 * points, bonuses, multiplier and stage hi-score. InitAndShowDialog runs when the game-over dialog
 * finishes showing; it resets the widgets and waits for the fade screen to hide. Steps hand off
 * through counter and animation end events, or by direct calls where a bonus is absent, so the
 * rows run in order: stars, people saved, destroyed objects, shield, then medals and multiplier. A
 * touch sets m_bSkipAnimation, which makes the remaining steps fast-forward, and the next button
 * fades out to the following dialog.
 */
using System;
using UnityEngine;

public class DialogStageSummary : TDialog
{
	/// <summary>
	/// One mission medal slot. Completed changes only through SetCompleted, which also swaps in the
	/// completed icon material, and Visible is the active state of the renderer's game object.
	/// </summary>
	[Serializable]
	public class MedalData
	{
		public Renderer _Renderer;
		private bool m_bCompleted;

		public bool Completed
		{
			get
			{
				return m_bCompleted;
			}
		}
		/// <summary>
		/// Activating or deactivating the renderer's game object also shows or hides that object's
		/// children.
		/// </summary>
		public bool Visible
		{
			get
			{
				return _Renderer.gameObject.activeSelf;
			}
			set
			{
				_Renderer.gameObject.SetActive(value);
			}
		}

		public void SetCompleted(Material coMaterialIconCompleted)
		{
			_Renderer.material = coMaterialIconCompleted;
			m_bCompleted = true;
		}
	}

	/// <summary>
	/// Raised from InitPoints only when the stage total beats the stored stage hi-score. It carries
	/// GlobalGameData.GlobalHiScore as read after the new stage score was stored.
	/// </summary>
	public static event Action<int> EventNewHiScore;
	/// <summary>
	/// Raised each time the fade screen finishes hiding after InitAndShowDialog, whether or not the
	/// score chain runs.
	/// </summary>
	public static event Action EventStartAnimation;

	public TextMesh _TextCurrentStage;
	public string _TextIDStage;
	public string _TextIDBonusStage;
	public GameObject _ButtonsRoot;
	public TButton _BtnNextStage;
	public Animation _AnimShowMedals;
	/// <summary>
	/// Passed to every FastForward call once the player has skipped.
	/// </summary>
	public float _FastForwardAnim = 3f;
	public TButton _BtnShareIOS;
	public TButton _BtnShareAndroid;
	public TextMesh _TextBaseScore;
	public AnimControl _AdditionalPointsAnimControl;
	public ScoreCounter _BasePointsCounter;

	public TextMesh _StarsSummary;
	public AnimControl _StarsPointsAnimControl;
	public ScoreCounter _StarsPointsCounter;
	public TextMesh _StarsBonusPoints;
	public GameObject _StarsBonusSlot;
	public Renderer _RendererStarsIcon;
	public Material _MaterialStarsIconPerfect;
	public AnimControl _StarsPerfectPointsAnimControl;

	public TextMesh _PeopleSavedSummary;
	public AnimControl _PeopleSavedPointsAnimControl;
	public ScoreCounter _PeopleSavedPointsCounter;
	public TextMesh _PeopleSavedBonusPoints;
	public GameObject _PeopleSavedBonusSlot;
	public Renderer _RendererPeopleSavedIcon;
	public Material _MaterialPeopleSavedIconPerfect;
	public AnimControl _PeopleSavedPerfectPointsAnimControl;

	public TextMesh _DestroyedObjects;
	public AnimControl _DestroyedObjectsPointsAnimControl;
	public ScoreCounter _DestroyedObjectsPointsCounter;
	public TextMesh _DestroyedObjectsBonusPoints;
	public GameObject _DestroyedObjectsBonusSlot;
	public Renderer _RendererDestroyedObjectsIcon;
	public Material _MaterialDestroyedObjectsPerfect;
	public AnimControl _DestroyedObjectsPerfectPointsAnimControl;

	public GameObject _ShieldRoot;
	public AnimControl _ShieldPointsAnimControl;
	public ScoreCounter _ShieldPointsCounter;
	public TextMesh _ShieldBonusPoints;
	public GameObject _ShieldBonusSlot;
	public AnimControl _ShieldPerfectPointsAnimControl;
	public Renderer _RendererShieldIcon;
	public Material _MaterialShieldPerfect;

	public TextMesh _Multiplier;
	public string _MultiplierTextID;
	public AnimControl _TotalPointsAnimControl;
	public ScoreCounter _TotalPointsCounter;
	public TextMesh _TextTotalPointsTitleBar;

	/// <summary>
	/// Tint for earned perfect bonuses, the difficulty icon, and the total and title bar on a new
	/// hi-score.
	/// </summary>
	public Color _ColorPerfect;

	public DialogBounceScaleInOut _AnimScaleMultiplier;

	public GameObject _MedalsAllMissionsCompleted;
	/// <summary>
	/// Indexed like MissionsManager's missions: mission i lights medal i, and missions past the
	/// array length get no medal.
	/// </summary>
	public MedalData[] _MedalsDataAllMissionsCompleted;
	public Renderer _RendererDifficultyIcon;
	public Material[] _DifficultyMaterials;

	/// <summary>
	/// Set by the first touch through SkipAnimation and cleared only by InitAndShowDialog. Each
	/// chain step checks it right after starting its own counter or animation.
	/// </summary>
	private bool m_bSkipAnimation;
	public DialogBounceScaleInOut _TextBasePointsScaleAnim;

	/// <summary>
	/// Gates the score chain in EvFadeScreenEndHiding. It is cleared when the chain ends or by
	/// ShowDialogNoInit.
	/// </summary>
	private bool m_bShowAnimation = true;
	/// <summary>
	/// Multiplier used for the stored total: the difficulty part plus the missions manager's
	/// multiplier.
	/// </summary>
	private int m_nMultiplierPoints = 1;
	/// <summary>
	/// Multiplier shown while medals appear. It starts at the difficulty part, and UpdateAnimMedal
	/// adds one per medal revealed.
	/// </summary>
	private int m_nCurrentMultiplierPoints = 1;
	private bool m_bShowDialogFiendBeated;
	private bool m_bNewHiScore;
	/// <summary>
	/// Set to true on the first play and not cleared in this class, so the hi-score sound and
	/// effect play at most once for this component's lifetime.
	/// </summary>
	private bool m_bFxNewHiScorePlayed;
	public AudioClip _SfxMultiplierUp;
	public AudioClip _SfxNewHiScore;
	public GameObject _FxNewHiScore;

	private int m_nBasePoints;
	private int m_nPerfectShieldPoints;
	private int m_nPerfectStarPoints;
	private int m_nPerfectDestructionPoints;
	private int m_nPerfectSavedHumansPoints;
	private int m_nTotalPoints;
	/// <summary>
	/// Base points plus every earned perfect bonus, before any multiplier. The medal steps multiply
	/// this value by the growing multiplier.
	/// </summary>
	private int m_nTotalPointsNotMultiplied;
	private int m_nStageHiScore;
	private int m_nAllStagesHiScore;
	/// <summary>
	/// Value the total counter reaches in the current step. Each bonus step adds its bonus to it.
	/// </summary>
	private int m_nCurrentTotalPoints;
	/// <summary>
	/// Original multiplier text, used as a format string with the multiplier as its single
	/// argument.
	/// </summary>
	private string m_strTextMultiplier;
	DialogStageFriendsToBeat m_CODialogStageFirendsToBeat;

	public override void Awake()
	{
		base.Awake ();
		// Captured here because UpdateAnimMedal and ShowDifficultyIcon later overwrite
		// _Multiplier.text with formatted values.
		m_strTextMultiplier = _Multiplier.text;

		// Outside tournament stages only; in a tournament stage these events never reach
		// InitPoints or InitAndShowDialog.
		if ( GameSettings.IsSelectedTournamentStage == false )
		{
			Stage.EventGameOver += EvGameOver;
			Stage.EventGameCompleted += EvGameWon;
			DialogGameOver.EventEndShowing += InitAndShowDialog;
            DialogGamePanel.EventBtnNextPressed += EvBtnCollectStarsPressed;
		}
	}

	protected override void Start()
	{
		base.Start();

		Visible = false;
        _BtnShareAndroid.gameObject.SetActive( false );
        _BtnShareIOS.gameObject.SetActive( false );
	}

	/// <summary>
	/// Removes every handler unconditionally. In C#, removing a handler that was never added, as in
	/// tournament stages, has no effect.
	/// </summary>
	public override void OnDestroy()
	{
		Stage.EventGameOver -= EvGameOver;
		Stage.EventGameCompleted -= EvGameWon;
        DialogGamePanel.EventBtnNextPressed -= EvBtnCollectStarsPressed;
		DialogGameOver.EventEndShowing -= InitAndShowDialog;
		FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;

		base.OnDestroy();
	}

	/// <summary>
	/// Dispatches on the component's GameObject name, so a renamed button falls through to default
	/// and does nothing.
	/// </summary>
	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch(coDialogComponent.name)
		{
		case "BtnNextStage": EvBtnNextStagePressed(); break;
		case "BtnShare_Android":
		case "BtnShare_iOS":
            EvBtnSharePressed();
			break;
        default: break;
		}
	}

	/// <summary>
	/// The first touch anywhere fast-forwards every running animation and counter. m_bSkipAnimation
	/// stays set until the dialog is shown again, so every later step in the chain also
	/// fast-forwards itself.
	/// </summary>
	public override bool EvMouseButtonDown(int nID, Vector3 vPos, Camera coCamera)
	{
		if(!m_bSkipAnimation)
		{
			// reset the animations and set the final values
			SkipAnimation();
		}
		return base.EvMouseButtonDown(nID, vPos, coCamera);
	}

	/// <summary>
	/// Both flags are reset so the new showing animates from scratch. The fade screen is forced
	/// visible and then told to hide. Its end-of-hiding event starts the chain through
	/// EvFadeScreenEndHiding, which removes itself so it fires once per showing.
	/// </summary>
	private void InitAndShowDialog()
	{
		// Seeds the base counter from m_nBasePoints, so InitPoints must have run first for this
		// stage's values to appear.
		InitComponents();
		TSingleton<DialogManager>.singleton.ShowDialog( "DialogSummaryStage" );
		m_bShowAnimation = true;
		m_bSkipAnimation = false;
		TSingleton<FadeScreen>.singleton.SetVisble( true );
		TSingleton<FadeScreen>.singleton.Visible = false;
		FadeScreen.EventEndHiding += EvFadeScreenEndHiding;
	}

	/// <summary>
	/// Reopens the dialog with its widgets as they are and skips the chain: m_bShowAnimation is
	/// cleared and no fade handler is added. The next button is made visible and given gamepad
	/// focus.
	/// </summary>
	private void ShowDialogNoInit()
	{
		TSingleton<DialogManager>.singleton.ShowDialog( "DialogSummaryStage" );
		m_bShowAnimation = false;
        _BtnNextStage.Visible = true;
		GamePadSetFocus( _BtnNextStage );
		TSingleton<FadeScreen>.singleton.SetVisble( true );
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	/// <summary>
	/// ESC acts as a press of the next button, but only once that button is visible.
	/// </summary>
	public override void EvKeyESCPressed()
	{
		if ( _BtnNextStage.Visible )
		{
			EvBtnNextStagePressed();
		}
	}

	/// <summary>
	/// Starts fading the screen in. EvEndFadingOut runs when the fade finishes and swaps dialogs
	/// behind it.
	/// </summary>
	private void EvBtnNextStagePressed()
	{
		if( Tournament.singleton != null )
		{
			Tournament.singleton.RefreshServerData();
		}


		FadeScreen.EventEndShowing += EvEndFadingOut;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	private void EvBtnSharePressed()
    {
		// The localized text is a format string that takes the multiplied total as its single
		// argument. The cancel and completion callbacks do nothing.
		string strMsg = String.Format( TSingleton<LocalizationManager>.singleton.GetText( "ID_SF_SHARE_HSCORE" ), m_nTotalPoints.ToString() );
        Util.ShareScreenshot( "SF2014_score.png", string.Empty, string.Empty, string.Empty, strMsg, EvShareCanceled, EvShareCompleted );
    }

	public void EvShareCanceled()
	{
	}

	public void EvShareCompleted( string strType )
	{
	}

	/// <summary>
	/// Removes itself first so a later fade-in does not run it again. After the new dialog is
	/// shown, the fade is hidden again to reveal it.
	/// </summary>
	private void EvEndFadingOut()
	{
		FadeScreen.EventEndShowing -= EvEndFadingOut;
		// Must run before the branch below: DialogFriendsToBeat is chosen only when
		// SaveGame.ShowTutorial is 0, otherwise DialogSelectStage.
		PrepareDialogFriendsToBeat();
		Visible = false;
		if ( m_bShowDialogFiendBeated == false )
		{
			TSingleton<DialogManager>.singleton.ShowDialog( "DialogSelectStage" );
		}
		else
		{
			TSingleton<DialogManager>.singleton.ShowDialog( "DialogFriendsToBeat" );
		}
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	private void EvGameOver()
	{
	}

	private void EvGameWon()
	{
	}
	
	/// <summary>
	/// Difficulty part of the multiplier: 1, 6, 11 or 16 for Default, Hard, Insane and Nightmare.
	/// Any other value falls back to 1.
	/// </summary>
	private int GetDifficultyMultiplier()
	{
		switch ( GameSettings.SelectedDifficulty )
		{
		case EGameDifficulty.Default: 		return 1;
		case EGameDifficulty.Hard: 			return 6;
		case EGameDifficulty.Insane: 		return 11;
		case EGameDifficulty.Nightmare: 	return 16;
		}
		return 1;
	}

	private void InitPoints()
	{
		m_nMultiplierPoints = GetDifficultyMultiplier();
		// The displayed multiplier starts at the difficulty part alone; the medal step raises it
		// later.
		m_nCurrentMultiplierPoints = m_nMultiplierPoints;
		m_nMultiplierPoints += TSingleton<MissionsManager>.singleton.GetMultiplier();
		m_nBasePoints = Stage.singleton.Points;

		// Uses <=, so a stage with no stars at all (0 <= 0) still earns the star bonus. The humans
		// and units checks below require a non-zero total.
		if ( Stage.singleton._Stats_StarsTotal <= Stage.singleton._Stats_StarsCollected )
		{
			m_nPerfectStarPoints = TSingleton<GlobalGameData>.singleton._BonusPointsForAllStars;
		}
		else
		{
			m_nPerfectStarPoints = 0;
		}
		if ( Stage.singleton._Stats_HumansTotal > 0 && Stage.singleton._Stats_HumansTotal == Stage.singleton._Stats_HumanRescued )	
		{
			m_nPerfectSavedHumansPoints = TSingleton<GlobalGameData>.singleton._BonusPointsForSavedPeople;
		}
		else
		{
			m_nPerfectSavedHumansPoints = 0;
		}
		if ( Stage.singleton._Stats_UnitsTotal > 0 && Stage.singleton._Stats_UnitsDestroyed == Stage.singleton._Stats_UnitsTotal )	
		{
			m_nPerfectDestructionPoints = TSingleton<GlobalGameData>.singleton._BonusPointsForDestroyedObjects;
		}
		else
		{
			m_nPerfectDestructionPoints = 0;
		}
		// Bonus only if the ship took no damage during the stage.
		m_nPerfectShieldPoints = 
			(Stage.singleton._Stats_ShipTookDamage == false) ? TSingleton<GlobalGameData>.singleton._BonusPointsForUntouched : 0;

		// calculate score
		m_nTotalPointsNotMultiplied = m_nBasePoints +
									  m_nPerfectStarPoints + 
									  m_nPerfectSavedHumansPoints +
									  m_nPerfectDestructionPoints +
									  m_nPerfectShieldPoints;
		// Example: Hard (6) with a missions multiplier of 2 gives 8. Base 1000 plus a 500 star
		// bonus and a 200 untouched bonus gives 1700 unmultiplied and 13600 in total.
		m_nTotalPoints = m_nTotalPointsNotMultiplied * m_nMultiplierPoints;
		// Stored per stage under the short stage name plus "_HiS", defaulting to 0 when the key is
		// absent.
		m_nStageHiScore = PlayerPrefsWrapper.GetIntSecure (GameSettings.ShortSelectedStageName + "_HiS", 0);
		// Strictly greater, so a tie with the stored score is not a new hi-score. Both branches
		// write the stage score back through the cloud setter and report the global hi-score as
		// read after that write. Only this branch raises EventNewHiScore.
		if ( m_nTotalPoints > m_nStageHiScore )
		{
			PlayerPrefsWrapper.SetIntSecureCloud( GameSettings.ShortSelectedStageName + "_HiS", m_nTotalPoints );
			m_nAllStagesHiScore = GlobalGameData.GlobalHiScore;

			TSingleton<FriendsManager>.singleton.CacheSortedAllAppFriends();
			TSingleton<IDGameCenterWrapper>.singleton.ReportScore ( m_nAllStagesHiScore,"GlobalHS",true);

			m_bNewHiScore = true;
			if ( EventNewHiScore != null )
            {
                EventNewHiScore( m_nAllStagesHiScore );
            }
		}
		else
		{
			m_bNewHiScore = false;
			PlayerPrefsWrapper.SetIntSecureCloud( GameSettings.ShortSelectedStageName + "_HiS", m_nStageHiScore );
			m_nAllStagesHiScore = GlobalGameData.GlobalHiScore;

			TSingleton<FriendsManager>.singleton.CacheSortedAllAppFriends();
			TSingleton<IDGameCenterWrapper>.singleton.ReportScore (m_nAllStagesHiScore,"GlobalHS",true);
		}
	}

	private void PrepareDialogFriendsToBeat()
	{
		m_bShowDialogFiendBeated = SaveGame.ShowTutorial == 0;
	}

	/// <summary>
	/// Resets every summary widget to its hidden, pre-animation state. The chain reveals the
	/// counters, bonus slots, medals and difficulty icon later.
	/// </summary>
	private void InitComponents()
	{
		if ( GameSettings.SelectedStageType == GameSettings.EStageType.NORMAL )
		{
			// The stage number is padded to two digits, so stage 7 reads as the localized label, a
			// space, then 07.
			_TextCurrentStage.text = TSingleton<LocalizationManager>.singleton.GetText( _TextIDStage ) + " " + GameSettings.SelectedStage.ToString( "D2" );
		}
		else
		{
			_TextCurrentStage.text = TSingleton<LocalizationManager>.singleton.GetText( _TextIDBonusStage ) + " " + GameSettings.SelectedStage.ToString( "D2" );
		}
		// Start and end are equal, so the base counter shows its value at once.
		_BasePointsCounter.Init( m_nBasePoints, m_nBasePoints );
		_TotalPointsCounter.Init( 0, 0 );

		_StarsPointsCounter.gameObject.SetActive( false );
		_PeopleSavedPointsCounter.gameObject.SetActive( false );
		_DestroyedObjectsPointsCounter.gameObject.SetActive( false );
		_ShieldPointsCounter.gameObject.SetActive( false );

		_StarsBonusSlot.SetActive( false );
		_PeopleSavedBonusSlot.SetActive( false );
		_DestroyedObjectsBonusSlot.SetActive( false );
		_ShieldBonusSlot.SetActive( false );
		_ShieldRoot.SetActive( false );

		_AnimScaleMultiplier.SetVisible( false );

		_MedalsAllMissionsCompleted.SetActive( false );

		// Difficulty picks material index 0 to 3. An unlisted difficulty keeps the previous
		// material, which is still tinted and hidden below until ShowDifficultyIcon reveals it.
		switch ( GameSettings.SelectedDifficulty )
		{
		case EGameDifficulty.Default: 		_RendererDifficultyIcon.material = _DifficultyMaterials[0]; break;
		case EGameDifficulty.Hard: 			_RendererDifficultyIcon.material = _DifficultyMaterials[1]; break;
		case EGameDifficulty.Insane: 		_RendererDifficultyIcon.material = _DifficultyMaterials[2]; break;
		case EGameDifficulty.Nightmare: 	_RendererDifficultyIcon.material = _DifficultyMaterials[3]; break;
		}
		_RendererDifficultyIcon.material.color = _ColorPerfect;
		_RendererDifficultyIcon.gameObject.SetActive( false );

        // set missions completed
		TMission[] arrMissions = TSingleton<MissionsManager>.singleton._Missions;
		// SetCompleted is the only way a medal's state changes, and it only sets it. All medals
		// are then hidden so the medal step can reveal them one by one.
		for( int i = 0; i < arrMissions.Length; i++ )
		{
			if( arrMissions[i].Completed && i < _MedalsDataAllMissionsCompleted.Length )
			{
				_MedalsDataAllMissionsCompleted[i].SetCompleted( arrMissions[i]._MaterialIconMissionCompleted );
			}
		}
		for( int i = 0; i < _MedalsDataAllMissionsCompleted.Length; i++ )
		{
			_MedalsDataAllMissionsCompleted[i].Visible = false;
		}

		_TextTotalPointsTitleBar.text = TSingleton<LocalizationManager>.singleton.GetText( "ID_GM_002" );

        _BtnNextStage.Visible = true;
        ActivateButtons( false );

		// Tutorial state 2 is replaced by 1, so the shop tutorial launch is recorded only on the
		// showing that finds state 2.
		if ( SaveGame.ShowTutorial == 2 )
		{
			SaveGame.ShowTutorial = 1;
			GameStatistics.ShopTutorialLaunched();
		}
	}
	
	/// <summary>
	/// Starts the chain only while m_bShowAnimation is set, after resetting and replaying the
	/// base-points scale animation.
	/// </summary>
	private void EvFadeScreenEndHiding()
	{
		FadeScreen.EventEndHiding -= EvFadeScreenEndHiding;

		if ( m_bShowAnimation )
		{
			_TextBasePointsScaleAnim.SetVisible( false );
			_TextBasePointsScaleAnim.Visible = true;
			EvEndCounterBasicPoints();
		}

		if ( EventStartAnimation != null )
		{
			EventStartAnimation();
		}
	}

	#region Animation
	

	/// <summary>
	/// First step: the total counts from 0 up to the base points. Its end event moves on to the
	/// stars counter.
	/// </summary>
	private void EvEndCounterBasicPoints()
	{
		m_nCurrentTotalPoints = m_nBasePoints;
		_TotalPointsCounter.Init( 0, m_nCurrentTotalPoints );
		_TotalPointsCounter.EventEndCounting += EvEndCounterBasicPointsToTotalPoints;
		_TotalPointsCounter.StartAnim();
		if ( m_bSkipAnimation )
		{
			_TotalPointsCounter.FastForward( _FastForwardAnim );
		}
	}

	/// <summary>
	/// Star percentage truncates: 7 of 9 stars is 77.7, shown as 77. With no stars in the stage it
	/// stays 0.
	/// </summary>
	private void EvEndCounterBasicPointsToTotalPoints()
	{
		_TotalPointsCounter.EventEndCounting -= EvEndCounterBasicPointsToTotalPoints;
		int nPercentageStars = 0;
		if ( Stage.singleton._Stats_StarsTotal > 0 )
		{
			nPercentageStars = (int)(100f * Stage.singleton._Stats_StarsCollected / Stage.singleton._Stats_StarsTotal);
		}
		_StarsPointsCounter.Init( 0, nPercentageStars );
		_StarsPointsCounter.EventEndCounting += EvEndCounterStars;
		_StarsPointsCounter.gameObject.SetActive( true );
		_StarsPointsCounter.StartAnim();
		if ( m_bSkipAnimation )
		{
			_StarsPointsCounter.FastForward( _FastForwardAnim );
		}
	}

	/// <summary>
	/// With a star bonus, the perfect icon, tint and bonus text are applied, and the bonus
	/// animation's end continues the chain. Without one, the chain goes straight on to the
	/// people-saved counter.
	/// </summary>
	private void EvEndCounterStars()
	{
		if ( m_nPerfectStarPoints > 0 )
		{
			_RendererStarsIcon.material = _MaterialStarsIconPerfect;
			_StarsSummary.color = _ColorPerfect;
			_StarsBonusPoints.text = "+" + m_nPerfectStarPoints.ToString();

			_StarsPerfectPointsAnimControl.EventEndAnimation += EvEndAnimStarsPerfect;
			_StarsBonusSlot.SetActive( true );
			_StarsBonusPoints.audio.Play();

			if ( m_bSkipAnimation )
			{		
				_StarsPerfectPointsAnimControl.FastForward( _FastForwardAnim );
			}
		}
		else
		{
			_StarsBonusSlot.SetActive( false );
			EvEndCounterStarsPointsToTotalPoints();
		}
	}


	private void EvEndAnimStarsPerfect()
	{
		_StarsPerfectPointsAnimControl.EventEndAnimation -= EvEndAnimStarsPerfect;

		// The star bonus is the first bonus added, so the total counts on from the base points.
		m_nCurrentTotalPoints = m_nBasePoints + m_nPerfectStarPoints;
		_TotalPointsCounter.Init( m_nBasePoints, m_nCurrentTotalPoints );
		_TotalPointsCounter.EventEndCounting += EvEndCounterStarsPointsToTotalPoints;
		_TotalPointsCounter.StartAnim();
		if ( m_bSkipAnimation )
		{
			_TotalPointsCounter.FastForward( _FastForwardAnim );
		}
	}

	private void EvEndCounterStarsPointsToTotalPoints()
	{
		_TotalPointsCounter.EventEndCounting -= EvEndCounterStarsPointsToTotalPoints;

		// Counts up to the rescued count, passing the stage's human total as well.
		_PeopleSavedPointsCounter.Init( 0, Stage.singleton._Stats_HumanRescued, Stage.singleton._Stats_HumansTotal );
		_PeopleSavedPointsCounter.EventEndCounting += EvEndCounterSavedHumas;
		_PeopleSavedPointsCounter.gameObject.SetActive( true );
		_PeopleSavedPointsCounter.StartAnim();
		if ( m_bSkipAnimation )
		{
			_PeopleSavedPointsCounter.FastForward( _FastForwardAnim );
		}
	}

	private void EvEndCounterSavedHumas()
	{
		if ( m_nPerfectSavedHumansPoints > 0 )
		{
			_RendererPeopleSavedIcon.material = _MaterialPeopleSavedIconPerfect;
			_PeopleSavedSummary.color = _ColorPerfect;
			_PeopleSavedBonusPoints.text = "+" + m_nPerfectSavedHumansPoints.ToString();

			_PeopleSavedPerfectPointsAnimControl.EventEndAnimation += EvEndAnimSavedHumasPerfect;
			_PeopleSavedBonusSlot.SetActive( true );
			_PeopleSavedBonusPoints.audio.Play();

			if ( m_bSkipAnimation )
			{
				_PeopleSavedPerfectPointsAnimControl.FastForward( _FastForwardAnim );
			}
		}
		else
		{
			_PeopleSavedBonusSlot.SetActive( false );
			EvEndSavedHumasPointsToTotalPoints();
		}
	}

	private void EvEndAnimSavedHumasPerfect()
	{
		_PeopleSavedPerfectPointsAnimControl.EventEndAnimation -= EvEndAnimSavedHumasPerfect;
		
		// Counts on from whatever total the earlier steps reached, then records the new value. The
		// destruction and shield steps repeat this pattern.
		_TotalPointsCounter.Init( m_nCurrentTotalPoints, m_nCurrentTotalPoints + m_nPerfectSavedHumansPoints );
		m_nCurrentTotalPoints += m_nPerfectSavedHumansPoints;
		_TotalPointsCounter.EventEndCounting += EvEndSavedHumasPointsToTotalPoints;
		_TotalPointsCounter.StartAnim();
		if ( m_bSkipAnimation )
		{
			_TotalPointsCounter.FastForward( _FastForwardAnim );
		}
	}

	private void EvEndSavedHumasPointsToTotalPoints()
	{
		_TotalPointsCounter.EventEndCounting -= EvEndSavedHumasPointsToTotalPoints;
		int nPercentageDestroyed = 0;
		if ( Stage.singleton._Stats_UnitsTotal > 0 )
		{
			// Floors the ratio: 2 of 3 units gives 66.
			nPercentageDestroyed = Mathf.FloorToInt ( (float) Stage.singleton._Stats_UnitsDestroyed / (float) Stage.singleton._Stats_UnitsTotal * 100 );
		}
		_DestroyedObjectsPointsCounter.Init( 0, nPercentageDestroyed );
		_DestroyedObjectsPointsCounter.EventEndCounting += EvEndCounterDestruction;
		_DestroyedObjectsPointsCounter.gameObject.SetActive( true );
		_DestroyedObjectsPointsCounter.StartAnim();
		if ( m_bSkipAnimation )
		{
			_DestroyedObjectsPointsCounter.FastForward( _FastForwardAnim );
		}
	}

	private void EvEndCounterDestruction()
	{
		if ( m_nPerfectDestructionPoints > 0 )
		{
			_DestroyedObjectsBonusPoints.text = "+" + m_nPerfectDestructionPoints.ToString();
			_RendererDestroyedObjectsIcon.material = _MaterialDestroyedObjectsPerfect;
			_DestroyedObjects.color = _ColorPerfect;
			_DestroyedObjectsPerfectPointsAnimControl.EventEndAnimation += EvEndAnimDestructionsPerfect;
			_DestroyedObjectsBonusSlot.SetActive( true );
			_DestroyedObjectsBonusPoints.audio.Play();

			if ( m_bSkipAnimation )
			{
				_DestroyedObjectsPerfectPointsAnimControl.FastForward( _FastForwardAnim );
			}
		}
		else
		{
			_DestroyedObjectsBonusSlot.SetActive( false );
			EvEndDestructionsPointsToTotalPoints();
		}
	}

	private void EvEndAnimDestructionsPerfect()
	{
		_DestroyedObjectsPerfectPointsAnimControl.EventEndAnimation -= EvEndAnimDestructionsPerfect;
		_TotalPointsCounter.Init( m_nCurrentTotalPoints, m_nCurrentTotalPoints + m_nPerfectDestructionPoints );
		m_nCurrentTotalPoints += m_nPerfectDestructionPoints;
		_TotalPointsCounter.EventEndCounting += EvEndDestructionsPointsToTotalPoints;
		_TotalPointsCounter.StartAnim();
		if ( m_bSkipAnimation )
		{
			_TotalPointsCounter.FastForward( _FastForwardAnim );
		}
	}

	/// <summary>
	/// The shield row, counter included, appears only when the untouched bonus was earned.
	/// Otherwise the chain goes straight to the medals.
	/// </summary>
	private void EvEndDestructionsPointsToTotalPoints()
	{
		_TotalPointsCounter.EventEndCounting -= EvEndDestructionsPointsToTotalPoints;
		if ( m_nPerfectShieldPoints > 0 )
		{
			_ShieldRoot.SetActive( true );
			// Counts to a fixed 100, since this branch means the ship took no damage.
			_ShieldPointsCounter.Init( 0, 100 );
			_ShieldPointsCounter.EventEndCounting += EvEndCounterShield;
			_ShieldPointsCounter.gameObject.SetActive( true );
			_ShieldPointsCounter.StartAnim();
			if ( m_bSkipAnimation )
			{
				_ShieldPointsCounter.FastForward( _FastForwardAnim );
			}
		}
		else
		{
			_ShieldBonusSlot.SetActive( false );
			EvEndCounterShieldPointsToTotalPoints();
		}
	}
	
	private void EvEndCounterShield()
	{
		if ( m_nPerfectShieldPoints > 0 )
		{
            _ShieldBonusPoints.text = "+" + m_nPerfectShieldPoints.ToString();

			_ShieldPerfectPointsAnimControl.EventEndAnimation += EvEndAnimShieldPerfect;
			_ShieldBonusSlot.SetActive( true );
            _ShieldBonusPoints.audio.Play();
            _RendererShieldIcon.material = _MaterialShieldPerfect;

			if ( m_bSkipAnimation )
			{
				_ShieldPerfectPointsAnimControl.FastForward( _FastForwardAnim );
			}
		}
		else
		{
			_ShieldBonusSlot.SetActive( false );
			EvEndCounterShieldPointsToTotalPoints();
		}
	}

	private void EvEndAnimShieldPerfect()
	{
		_ShieldPerfectPointsAnimControl.EventEndAnimation -= EvEndAnimShieldPerfect;

		_TotalPointsCounter.Init( m_nCurrentTotalPoints, m_nCurrentTotalPoints + m_nPerfectShieldPoints );
		m_nCurrentTotalPoints += m_nPerfectShieldPoints;
		_TotalPointsCounter.EventEndCounting += EvEndCounterShieldPointsToTotalPoints;
		_TotalPointsCounter.StartAnim();
		if ( m_bSkipAnimation )
		{
			_TotalPointsCounter.FastForward( _FastForwardAnim );
		}
		
	}

	/// <summary>
	/// Without skipping, the AnimShowMedals clip plays, and the public ShowDifficultyIcon and
	/// ShowMedal methods carry the step forward when called. When skipping, the same reveal is done
	/// at once.
	/// </summary>
	private void EvEndCounterShieldPointsToTotalPoints()
	{
		_TotalPointsCounter.EventEndCounting -= EvEndCounterShieldPointsToTotalPoints;
		_MedalsAllMissionsCompleted.SetActive( true );
		if( m_bSkipAnimation == false )
		{
			_AnimShowMedals.Play( "AnimShowMedals" );
			AudioSource.PlayClipAtPoint( _SfxMultiplierUp, Vector3.zero, GameSettings.SfxVolume );
		}
		else
		{
			// ShowDifficultyIcon sets the total to the difficulty part first. Each UpdateAnimMedal call
			// after it sets the total to the unmultiplied sum times the growing multiplier.
			ShowDifficultyIcon();
			for( int i = 0; i < _MedalsDataAllMissionsCompleted.Length; i++ )
			{
				if( _MedalsDataAllMissionsCompleted[i].Completed )
				{
					UpdateAnimMedal( i );
				}
			}
			_AnimShowMedals.Stop();
			EvEndMultiplierPointsToTotalPoints();
		}
	}
	
	/// <summary>
	/// Example: Hard (6), two completed medals and 1700 unmultiplied: the first call shows 7 and
	/// 11900, the second shows 8 and 13600. The counter's start and end are equal, so it jumps to
	/// the value instead of counting.
	/// </summary>
	private void UpdateAnimMedal( int nIndex )
	{
		m_nCurrentMultiplierPoints++;
		_MedalsDataAllMissionsCompleted[nIndex].Visible = true;
		_Multiplier.text = string.Format( m_strTextMultiplier, m_nCurrentMultiplierPoints );
		m_nCurrentTotalPoints = m_nTotalPointsNotMultiplied * m_nCurrentMultiplierPoints;
		_TotalPointsCounter.Init( m_nCurrentTotalPoints, m_nCurrentTotalPoints );
		_AnimScaleMultiplier.SetVisible( false );
		_AnimScaleMultiplier.Visible = true;
		AudioSource.PlayClipAtPoint( _SfxMultiplierUp, Vector3.zero, GameSettings.SfxVolume );
	}

	/// <summary>
	/// Reveals the first completed medal that is still hidden. The chain ends when none is left or
	/// the medal just shown is the array's last slot; otherwise it waits for the next call. With
	/// medals 0 and 2 completed out of 4, the first call shows 0, the second shows 2 and waits, and
	/// the third finds none and ends.
	/// </summary>
	public void ShowMedal()
	{
		int nIndex = -1;
		for( int i = 0; i < _MedalsDataAllMissionsCompleted.Length; i++ )
		{
			if( _MedalsDataAllMissionsCompleted[i].Completed && _MedalsDataAllMissionsCompleted[i].Visible == false )
			{
				nIndex = i;
				UpdateAnimMedal( i );
				break;
			}
		}
		if( nIndex == -1 || nIndex == (_MedalsDataAllMissionsCompleted.Length - 1) )
		{
			_AnimShowMedals.Stop();
			EvEndMultiplierPointsToTotalPoints();
		}
	}
	
	/// <summary>
	/// The four numbered entry points all forward to ShowMedal unchanged.
	/// </summary>
	public void ShowMedal1()
	{
		ShowMedal();
	}
	
	public void ShowMedal2()
	{
		ShowMedal();
	}
	
	public void ShowMedal3()
	{
		ShowMedal();
	}
	
	public void ShowMedal4()
	{
		ShowMedal();
	}
	
	/// <summary>
	/// Sets the multiplier text to the difficulty part and reveals the difficulty icon.
	/// </summary>
	public void ShowDifficultyIcon()
	{
		_Multiplier.text = string.Format( m_strTextMultiplier, GetDifficultyMultiplier() );
		_AnimScaleMultiplier.SetVisible( false );
		_AnimScaleMultiplier.Visible = true;
		_RendererDifficultyIcon.gameObject.SetActive( true );

		// Shows the total times the difficulty part, as the multiplier text does; each medal then
		// raises it.
		m_nCurrentTotalPoints = m_nTotalPointsNotMultiplied * GetDifficultyMultiplier();
		_TotalPointsCounter.Init( m_nCurrentTotalPoints, m_nCurrentTotalPoints );

		if ( GameSettings.SelectedDifficulty != EGameDifficulty.Default )
		{
			_AnimScaleMultiplier.SetVisible( false );
			_AnimScaleMultiplier.Visible = true;
		}
	}

	/// <summary>
	/// Final step: on a new hi-score, the total and title bar are tinted and retitled. The buttons
	/// are then shown and the next button gets gamepad focus.
	/// </summary>
	private void EvEndMultiplierPointsToTotalPoints()
	{
		if ( m_bNewHiScore )
		{
			_TotalPointsCounter._TextMesh.color = _ColorPerfect;
			_TextTotalPointsTitleBar.text = TSingleton<LocalizationManager>.singleton.GetText( "ID_GM_001" );
			_TextTotalPointsTitleBar.color = _ColorPerfect;
		}

		_TotalPointsCounter.EventEndCounting -= EvEndMultiplierPointsToTotalPoints;
		if( m_bNewHiScore && !m_bFxNewHiScorePlayed )
		{
			m_bFxNewHiScorePlayed = true;
			AudioSource.PlayClipAtPoint( _SfxNewHiScore, Vector3.zero, GameSettings.SfxVolume );
			if( _FxNewHiScore )
			{
				_FxNewHiScore.SetActive( true );
			}
		}
		m_bShowAnimation = false;
        ActivateButtons( true );
        GamePadSetFocus( _BtnNextStage );

        if ( m_bSkipAnimation )
        {
            // SkipAnimation ran while the buttons root was inactive, so the buttons' animations
            // just activated are fast-forwarded here.
            AnimControl[] arrAnimControls = _ButtonsRoot.GetComponentsInChildren<AnimControl>();
            for ( int i = 0; i < arrAnimControls.Length; i++ )
            {
                arrAnimControls[i].FastForward( _FastForwardAnim );
            }
        }
	}

    /// <summary>
    /// The iOS share button stays hidden whatever the argument; the Android button and the buttons
    /// root follow it.
    /// </summary>
    private void ActivateButtons( bool bActivate )
    {
        _BtnShareAndroid.gameObject.SetActive( bActivate );
        _BtnShareIOS.gameObject.SetActive( false );
        _ButtonsRoot.SetActive( bActivate );
    }

	/// <summary>
	/// GetComponentsInChildren finds only active children, so widgets not yet shown are not
	/// fast-forwarded here. Later steps check m_bSkipAnimation themselves instead.
	/// </summary>
	private void SkipAnimation()
	{
		AnimControl[] arrAnimControls = GetComponentsInChildren<AnimControl>();
		for ( int i = 0; i < arrAnimControls.Length; i++ )
		{
			arrAnimControls[i].FastForward( _FastForwardAnim );
		}
		ScoreCounter[] arrScoreCounters = GetComponentsInChildren<ScoreCounter>();
		for ( int i = 0; i < arrScoreCounters.Length; i++ )
		{
			arrScoreCounters[i].FastForward( _FastForwardAnim );
		}
		m_bSkipAnimation = true;
	}

	#endregion

    /// <summary>
    /// Computes the scores as soon as the game panel's next button fires, ahead of the summary
    /// being shown.
    /// </summary>
    private void EvBtnCollectStarsPressed()
    {
        InitPoints();
    }
}
