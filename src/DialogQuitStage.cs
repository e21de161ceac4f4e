/*
 * Runs the pause menu shown during a stage. It offers volume and control-type settings, a hangar
 * ship count, and a details panel with stage name, difficulty multiplier and mission status,
 * refreshed whenever a stage starts. Main menu and restart both go through a confirm panel: the
 * first press stores the button name in m_strNextAction and disables the other buttons, and Yes
 * starts a screen fade. When the fade finishes, EvFadeScreenEndShowing restores time scale and
 * audio volume and then either returns to stage selection or reloads the stage. Static events are
 * raised at each step for other code to react to.
 */
using UnityEngine;
using System.Collections;

public class DialogQuitStage : TDialog
{
	public static event System.Action EventQuitStage;
	public static event System.Action EventRestartStage;

	public static event System.Action EventBtnMainMenuPressed;
	public static event System.Action EventBtnRestartPressed;
	public static event System.Action EventBtnResumePressed;
	
	/// <summary>
	/// Scene references for one mission row; _MaterialMissionNotCompleted is overwritten in Awake
	/// with the icon's starting material.
	/// </summary>
	[System.Serializable]
	public class MissionData
	{
		public TextMesh		_Description = null;
		public Renderer		_StatusIcon = null;
		public Material		_MaterialMissionNotCompleted = null;
	}
	
	public SliderHorizontal					_SliderMusic				= null;
	public SliderHorizontal					_SliderSfx					= null;
	public SliderHorizontal					_SliderControl				= null;
	public TCheckBox[]						_ControlTypeCheckBox		= null;
	public TextMesh							_TextNumShips				= null;
	public DialogAnimInOutNormalized		_AnimAreYouSure				= null;
	/// <summary>
	/// Localization IDs that GetStageNameID picks from the selected stage type.
	/// </summary>
	public string							_StageLocalizationID		= null;
	public string							_BonusStageLocalizationID	= null;
	public string							_TournamentLocalizationID	= null;
	/// <summary>
	/// The alpha of these colors is overwritten with the text's current alpha each time they are
	/// applied.
	/// </summary>
	public Color							_ColorMissionCompleted;
	public Color							_ColorMissionNotCompleted;
	public TextMesh							_DetailsStageName			= null;
	public TextMesh							_DetailsDifficultyMultiplier= null;
	public GameObject						_DifficultyData_Default		= null;
	public GameObject						_DifficultyData_Hard		= null;
	public GameObject						_DifficultyData_Insine		= null;
	public GameObject						_DifficultyData_Nightmare	= null;
	public GameObject						_DifficultySeparator		= null;
	public GameObject						_PointsStars				= null;
	public MissionData[] 					_MissionsDetails			= null;

	TDialogComponent						m_CoLastBtnPressed			= null;
	/// <summary>
	/// Name of the button waiting for confirmation (BtnMainMenu or BtnRestart); read when Yes is
	/// pressed and again when the fade ends.
	/// </summary>
	string									m_strNextAction				= null;

	float				m_fMusicVolume			= 1;
	float				m_fSfxVolume			= 1;

	/// <summary>
	/// Showing refreshes the hangar count, written as current/max, and focuses Resume; hiding stops
	/// this dialog's coroutines, which ends FadeInMusicVolume.
	/// </summary>
	public override bool Visible
	{
		get				{ return base.Visible; }

		set				
		{ 
			base.Visible = value;
		
			if( value )
			{
				TSingleton<Hangar>.singleton.UpdateNumPlanesInHangar();
				GamePadSetFocus(GetDialogComponent("BtnResume"));
				_TextNumShips.text = TSingleton<Hangar>.singleton.NumPlanesInHangar + "/" + TSingleton<Hangar>.singleton.MaxNumPlanesInHangar;
			}

			else
			{

				StopAllCoroutines();
			}
		}
	}
	
	public override void	Awake()
	{
		base.Awake();
	
		// Each row's starting icon material is kept as the not-completed material, so
		// UpdateDetails can swap back to it after showing a completed icon.
		for( int nMission = 0; nMission < _MissionsDetails.Length; ++nMission )
		{
			
			_MissionsDetails[nMission]._MaterialMissionNotCompleted = _MissionsDetails[nMission]._StatusIcon.material;
		}

		m_fSfxVolume			= GameSettings.SfxVolume;
		m_fMusicVolume			= GameSettings.MusicVolume;

		// Details are rebuilt whenever a stage starts; the handler is removed in OnDestroy.
		Stage.EventStartGame	+= EvStartGame;
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		Stage.EventStartGame	-= EvStartGame;
	}

	protected override void Start()
	{
		base.Start();

		SelectControlType( GameSettings.ControlType );
		
		// Sliders get their values before handlers are attached, so setup does not write back to
		// settings.
		_SliderMusic.Value	= m_fMusicVolume;
		
		_SliderMusic.EventValueChanged += EvMusicVolumeChanged;
		
		_SliderSfx.Value	= m_fSfxVolume;
		
		_SliderSfx.EventValueChanged += EvSfxVolumeChanged;

		_SliderControl.EventBtnUp += EvSliderControlUp;
		
		_SliderControl.EventBtnClick += EvSliderControlClick;
	}

	/// <summary>
	/// Records the pressed component so main menu and restart can copy its name; unlisted names are
	/// ignored.
	/// </summary>
	protected override void ButtonPressed( TDialogComponent coDialogComponent, int nTouchID, Camera coCamera )
	{
		m_CoLastBtnPressed = coDialogComponent;

		switch( coDialogComponent.name )
		{
			
		case "BtnMainMenu": 	EvBtnMainMenuPressed();								break;
		case "BtnRestart": 		EvBtnRestartPressed();								break;
		case "BtnResume":		EvBtnResumePressed();								break;
		case "BtnYes":			EvBtnYesPressed();									break;
		case "BtnNo":			EvBtnNoPressed();									break;
			
		case "A":				SelectControlType( GameSettings.EControlType.TOUCH );	break;
		case "B":				SelectControlType( GameSettings.EControlType.RELATIVE_TOUCH );	break;
		}
	}
	
	/// <summary>
	/// Start on the gamepad follows the same path as the back key.
	/// </summary>
	public override void EvGamePadButtonPressed( GameInput.EGamePadButton eButton )
	{
		base.EvGamePadButtonPressed( eButton );
		
		switch( eButton )
		{
			
		case GameInput.EGamePadButton.ButtonStart:
			EvKeyESCPressed();
			break;
		}
	}
	
	/// <summary>
	/// A tap leaves Value equal to PrevValue, so the slider flips between 0 and 1 without changing
	/// the control type; the type changes on release.
	/// </summary>
	void		EvSliderControlClick()
	{
		if( _SliderControl.Value == _SliderControl.PrevValue )
		{
			
			if( _SliderControl.Value <= 0.5f )
			{
			
				_SliderControl.Value		= 1;
				_SliderControl.PrevValue	= 1;
			}
			
			else
			{
			
				_SliderControl.Value		= 0;
				_SliderControl.PrevValue	= 0;
			}
		}
	}

	/// <summary>
	/// On release, a drag snaps to 1 if it moved above PrevValue and to 0 otherwise (PrevValue 1
	/// with Value 0.8 gives a negative difference, so 0). Then 0 selects TOUCH and 1 selects
	/// RELATIVE_TOUCH.
	/// </summary>
	void		EvSliderControlUp()
	{
		if( _SliderControl.Value != _SliderControl.PrevValue )
		{

			_SliderControl.Value = ( _SliderControl.Value - _SliderControl.PrevValue ) >= 0 ? 1 : 0;
		}
		
		if( _SliderControl.Value <= 0.5f )
		{
			
			SelectControlType( GameSettings.EControlType.TOUCH );
		}
		
		else
		{
			
			SelectControlType( GameSettings.EControlType.RELATIVE_TOUCH );
		}
	}
	
	/// <summary>
	/// Selects the check box whose index equals the type's integer value and clears the rest. The
	/// slider shows 0 only for TOUCH, and the type is saved to settings.
	/// </summary>
	void		SelectControlType( GameSettings.EControlType eControlType )
	{
		for( int nCurType = 0; nCurType < _ControlTypeCheckBox.Length; ++nCurType )
		{
			
			_ControlTypeCheckBox[nCurType].Selected = nCurType == (int)eControlType;
		}
		
		if( eControlType == GameSettings.EControlType.TOUCH )
		{
		
			_SliderControl.Value		= 0;
			_SliderControl.PrevValue	= 0;
		}
		
		else
		{
		
			_SliderControl.Value		= 1;
			_SliderControl.PrevValue	= 1;
		}
		
		GameSettings.ControlType = eControlType;
	}

	/// <summary>
	/// Only stored in settings here; no audio source in this class is changed.
	/// </summary>
	void		EvMusicVolumeChanged( float fVolume )
	{
		GameSettings.MusicVolume = fVolume;
	}
	
	void		EvSfxVolumeChanged( float fVolume )
	{
		GameSettings.SfxVolume	= fVolume;
	}

	/// <summary>
	/// Ignored while the confirm panel is showing; otherwise it remembers which button asked and
	/// opens the panel. EvBtnRestartPressed works the same way.
	/// </summary>
	void		EvBtnMainMenuPressed()
	{
		if( !_AnimAreYouSure.Visible )
		{
		
			m_strNextAction = m_CoLastBtnPressed.name;
			
			ShowConfirm( true );
		}
	}
	
	void		EvBtnRestartPressed()
	{
		if( !_AnimAreYouSure.Visible )
		{
		
			m_strNextAction = m_CoLastBtnPressed.name;
			
			ShowConfirm( true );
		}
	}

	/// <summary>
	/// Acts only when the confirm panel reports active, and attaches the fade handler once. For
	/// main menu it starts the music fade coroutine, raises the event, adds a second fade-end
	/// handler that hides this dialog at once, and requests an ad. Any other stored action raises
	/// the restart event. Both paths then start the fade at its default time.
	/// </summary>
	void		EvBtnYesPressed()
	{
		if( _AnimAreYouSure.IsActive )
		{

			FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
			FadeScreen.EventEndShowing += EvFadeScreenEndShowing;

			if( m_strNextAction == "BtnMainMenu" )
			{
				StartCoroutine(FadeInMusicVolume());
				if (EventBtnMainMenuPressed != null)
				{
					EventBtnMainMenuPressed();
				}

				FadeScreen.EventEndShowing -= EvEndFadingToMainMenu;
				FadeScreen.EventEndShowing += EvEndFadingToMainMenu;
				IDAdsManager.ShowAd("StageSelector");
				
			}
			else
			{
				if( EventBtnRestartPressed != null ) EventBtnRestartPressed();
			}
			
			TSingleton< FadeScreen >.singleton.SetFadeTime( TSingleton< FadeScreen >.singleton.DefaultFadeTime );
			TSingleton< FadeScreen >.singleton.Visible = true;		
		}
	}

	/// <summary>
	/// One-shot handler: it unsubscribes, then hides the dialog without animation when the fade to
	/// the main menu completes.
	/// </summary>
	private void EvEndFadingToMainMenu()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToMainMenu;
		SetVisible( false );
	}

	void		EvBtnNoPressed()
	{
		if( _AnimAreYouSure.IsActive )
		{

			ShowConfirm( false );
		}
	}

	/// <summary>
	/// Back closes the confirm panel if it is showing; otherwise it resumes the stage.
	/// </summary>
	public override void	EvKeyESCPressed()
	{
		if( _AnimAreYouSure.Visible )
		{

			EvBtnNoPressed();
		}

		else
		{

			EvBtnResumePressed();
		}
	}

	/// <summary>
	/// Hiding through Visible also stops running coroutines before the resume event is raised.
	/// </summary>
	private void	EvBtnResumePressed()
	{
        Visible = false;

        if (EventBtnResumePressed != null)
        {
            EventBtnResumePressed();
        }
	}

	/// <summary>
	/// Runs once per fade. Time scale goes back to 1 before the player leaves or the stage reloads.
	/// </summary>
	void		EvFadeScreenEndShowing()
	{
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;

        Time.timeScale = 1;

		switch( m_strNextAction )
		{
		case "BtnMainMenu":
			if (EventQuitStage != null) {
				EventQuitStage();
			}
			
			// A tutorial state of 2 drops to 1 when leaving for the menu, and the shop tutorial
			// launch is recorded.
			if( SaveGame.ShowTutorial == 2 )
			{
			
				SaveGame.ShowTutorial = 1;

				GameStatistics.ShopTutorialLaunched();
			}
				
			TSingleton< DialogManager >.singleton.HideDialog( "DialogGamePanel" );
			TSingleton< DialogManager >.singleton.ShowDialog( "DialogSelectStage" );
			TSingleton< FadeScreen >.singleton.Visible = false;
			AudioListener.volume				= 1;
			break;
			
		case "BtnRestart":
			if (EventRestartStage != null) {
				EventRestartStage();
			}
			
			// Reloads the scene named by the selected stage's file name.
			Application.LoadLevel( GameSettings.SelectedStageFileName );
			break;

		case "BtnResume":
			break;
		}

		// Audio volume ends at full for every action, including values that match no case.
		AudioListener.volume				= 1;
		
	}

	/// <summary>
	/// While the panel is shown, every TButton except Yes and No is disabled; hiding the panel
	/// enables them again. Components that are not TButtons give null from the cast and are
	/// skipped.
	/// </summary>
	void		ShowConfirm( bool bShow )
	{
		foreach( TDialogComponent coDlgComponent in _Components )
		{
			
			TButton coButton = coDlgComponent as TButton;
			
			if( coButton && coButton.name != "BtnYes" && coButton.name != "BtnNo" )
			{
			
				coButton.Enabled = !bShow;
			}
		}

		if( bShow )
			_AnimAreYouSure.Visible = true;
		else
			_AnimAreYouSure.Visible = false;
	}

	/// <summary>
	/// Base value by difficulty (1, 6, 11 or 16, and 0 for any other value) plus one per completed
	/// mission. For example, Hard with 2 missions done gives 6 + 2 = 8.
	/// </summary>
	public int		GetMultiplier( EGameDifficulty eDifficulty )
	{
		int nMultiplier = 0;

		switch( eDifficulty )
		{
		
		case EGameDifficulty.Default:		nMultiplier = 1;	break;
		case EGameDifficulty.Hard:			nMultiplier = 6;	break;
		case EGameDifficulty.Insane:		nMultiplier = 11;	break;
		case EGameDifficulty.Nightmare:		nMultiplier = 16;	break;
		}

		for( int nMission = 0; nMission < TSingleton<MissionsManager>.singleton._Missions.Length; ++nMission )
		{
			
			nMultiplier += ( TSingleton<MissionsManager>.singleton._Missions[nMission].Completed ? 1 : 0 );
		}

		return nMultiplier;
	}

	/// <summary>
	/// Rebuilds the details panel. The difficulty data object appears only for the selected
	/// difficulty and only when bMissionCompleted is true. That holds for any non-Default
	/// difficulty, and for Default once all missions are done. Tournament stages force it false and
	/// hide the separator and stars.
	/// </summary>
	void		UpdateDetails()
	{
		bool bMissionCompleted = ( GameSettings.SelectedDifficulty != EGameDifficulty.Default ? true : TSingleton<MissionsManager>.singleton.AllMissionCompleted );

		if( GameSettings.IsSelectedTournamentStage )
		{
		
			bMissionCompleted = false;
			_DifficultySeparator.SetActive( false );
			_PointsStars.SetActive( false );
		}

		switch( GameSettings.SelectedDifficulty )
		{
		case EGameDifficulty.Default:
			_DifficultyData_Default.SetActive( bMissionCompleted );
			_DifficultyData_Hard.SetActive( false );
			_DifficultyData_Insine.SetActive( false );
			_DifficultyData_Nightmare.SetActive( false );
			break;

		case EGameDifficulty.Hard:
			_DifficultyData_Default.SetActive( false );
			_DifficultyData_Hard.SetActive( bMissionCompleted );
			_DifficultyData_Insine.SetActive( false );
			_DifficultyData_Nightmare.SetActive( false );
			break;

		case EGameDifficulty.Insane:
			_DifficultyData_Default.SetActive( false );
			_DifficultyData_Hard.SetActive( false );
			_DifficultyData_Insine.SetActive( bMissionCompleted );
			_DifficultyData_Nightmare.SetActive( false );
			break;

		case EGameDifficulty.Nightmare:
			_DifficultyData_Default.SetActive( false );
			_DifficultyData_Hard.SetActive( false );
			_DifficultyData_Insine.SetActive( false );
			_DifficultyData_Nightmare.SetActive( bMissionCompleted );
			break;
		}

		_DetailsStageName.text = TSingleton<LocalizationManager>.singleton.GetText( GetStageNameID( GameSettings.SelectedStageType ) );
		if( !GameSettings.IsSelectedTournamentStage )
		{
			// Non-tournament names get a two-digit stage number, so stage 3 appears as the name
			// followed by 03.
			_DetailsStageName.text += " " + GameSettings.SelectedStage.ToString( "D2" );
		}

		// Shown as x followed by the multiplier, for example x8.
		_DetailsDifficultyMultiplier.text = "x" + GetMultiplier( GameSettings.SelectedDifficulty );
		
		for( int nMission = 0; nMission < _MissionsDetails.Length; ++nMission )
		{
			
			// Rows beyond the mission count are hidden; the others show the mission description.
			if( nMission < TSingleton<MissionsManager>.singleton._Missions.Length )
			{
				_MissionsDetails[nMission]._Description.gameObject.SetActive( true );

				_MissionsDetails[nMission]._Description.text	= TSingleton<MissionsManager>.singleton._Missions[nMission].Description;
		
				if( TSingleton<MissionsManager>.singleton._Missions[nMission].Completed )
				{
				
					// Copies the text's current alpha into the color before assigning it, so only
					// the RGB part changes.
					_ColorMissionCompleted.a = _MissionsDetails[nMission]._Description.color.a;
					_MissionsDetails[nMission]._Description.color		= _ColorMissionCompleted;
					Util.SetMaterialKeepAlpha( _MissionsDetails[nMission]._StatusIcon, TSingleton<MissionsManager>.singleton._Missions[nMission]._MaterialIconMissionCompleted );
				}
				
				else
				{
					_ColorMissionNotCompleted.a = _MissionsDetails[nMission]._Description.color.a;
					_MissionsDetails[nMission]._Description.color		= _ColorMissionNotCompleted;
					Util.SetMaterialKeepAlpha( _MissionsDetails[nMission]._StatusIcon, _MissionsDetails[nMission]._MaterialMissionNotCompleted );
				}	
			}

			else
			{
				_MissionsDetails[nMission]._Description.gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// Unknown stage types log an error and fall back to the normal stage ID.
	/// </summary>
	string			GetStageNameID( GameSettings.EStageType eStageType )
	{
		switch( eStageType )
		{
		
		case GameSettings.EStageType.BONUS: return _BonusStageLocalizationID;
		case GameSettings.EStageType.NORMAL: return _StageLocalizationID;
		case GameSettings.EStageType.TOURNAMENT: return _TournamentLocalizationID;

		default:
			Debug.LogError( "DialogQuitStage -> GetStageName -> Nieznany Typ! Uzupelnic!" );
			return _StageLocalizationID;
		}
	}
	
	void			EvStartGame()
	{		
		UpdateDetails();
	}

	/// <summary>
	/// Endless loop: each frame moves AudioListener.volume 60% of the remaining way to 1 (0 becomes
	/// 0.6, then 0.84, then 0.936). It runs until the coroutine is stopped, which happens when the
	/// dialog is hidden through Visible.
	/// </summary>
	public IEnumerator FadeInMusicVolume()
	{
		while (true)
		{
			AudioListener.volume = Mathf.Lerp(AudioListener.volume, 1f, 0.6f);
			yield return null;
		}
	}
}
