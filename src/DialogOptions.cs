/*
 * Drives the options screen opened from the menu: it loads the saved music and effects volumes
 * into sliders, keeps the cloud on/off buttons and slider in step with the cloud manager, and
 * picks the control type through check boxes or a two-position slider. Button presses arrive in
 * ButtonPressed, which records the pressed component and dispatches by its name. Buttons that
 * leave the screen start a screen fade and subscribe EvFadeScreenEndShowing, which hides this
 * dialog and opens the next screen based on that recorded component. Reset progress goes through a
 * confirm alert whose callback runs ResetProgress only for the OK label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogOptions : TDialog
{
	/// <summary>
	/// Raised at the end of the resume path, after the stage-selector flag is saved and the fade
	/// has started; it is null-checked because it may have no subscribers.
	/// </summary>
	public static event System.Action EventBtnResumePressed;
	
	/// <summary>
	/// Indexed by the integer value of GameSettings.EControlType: SelectControlType selects the box
	/// whose index equals the chosen type and clears the rest.
	/// </summary>
	public TCheckBox[]					_ControlTypeCheckBox		= null;
	public SliderHorizontal				_SliderMusic				= null;
	public SliderHorizontal				_SliderSfx					= null;
	/// <summary>
	/// Two-position cloud switch, 0 for off and 1 for on; PrevValue holds the last settled position
	/// so the release and tap handlers can tell a drag from a tap.
	/// </summary>
	public SliderHorizontal				_SliderCloud				= null;
	/// <summary>
	/// Same 0/1 switch for control type: 0 is TOUCH, and 1 is RELATIVE_TOUCH or any other type.
	/// </summary>
	public SliderHorizontal				_SliderControl				= null;
	public TButton						_BtnRestorePurchases		= null;
	public GameObject					_RootCloud					= null;
	public GamePadGUIBtnLeftRight		_GamePadLanguageSelector	= null;	

	/// <summary>
	/// Component behind the last action that leaves the screen; EvFadeScreenEndShowing switches on
	/// its name once the fade finishes, so it must be set before the fade starts.
	/// </summary>
	TDialogComponent	m_COLastPressedButton	= null;

	/// <summary>
	/// Read from GameSettings in Awake and pushed into the sliders in Start.
	/// </summary>
	float				m_fMusicVolume			= 1;
	float				m_fSfxVolume			= 1;

	public override void Awake()
	{
		base.Awake();

		m_fSfxVolume				    = GameSettings.SfxVolume;
		m_fMusicVolume					= GameSettings.MusicVolume;

		// Cloud state changes reported by the manager re-sync the buttons and slider; the handler
		// is removed again in OnDestroy.
		IDCloudManager.EventCloudEnabled += EvCloudEnabled;
		
		// The gamepad language selector feeds focus moves and actions into the same paths as touch
		// input.
		_GamePadLanguageSelector.EvSelectNextComponent += GamePadSetFocus;
		_GamePadLanguageSelector.EventPerformAction += ButtonPressed;
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();

		// Drops a fade subscription that may still be pending if the dialog is destroyed during a
		// fade.
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;

		IDCloudManager.EventCloudEnabled -= EvCloudEnabled;
	}

	protected override void Start()
	{
		base.Start();

		SelectControlType( GameSettings.ControlType );

		// The fade screen is shown at once and then told to hide, so the options screen appears
		// from behind it.
		TSingleton< FadeScreen >.singleton.SetVisble( true );
		TSingleton< FadeScreen >.singleton.Visible = false;
		Visible = true;

		// Slider values are set before their change handlers are attached, so the starting values
		// are not written back to settings.
		_SliderMusic.Value	= m_fMusicVolume;

		_SliderMusic.EventValueChanged += EvMusicVolumeChanged;

		_SliderSfx.Value	= m_fSfxVolume;

		_SliderSfx.EventValueChanged += EvSfxVolumeChanged;

		GameInput.IsActive = true;

		if( IDCloudWrapper.CloudEnabled )
		{

			SetCloudEnabled();	
		}

		else
		{
		
			SetCloudDisabled();	
		}

		_SliderCloud.EventBtnUp += EvSliderCloudUp;
		
		_SliderCloud.EventBtnClick += EvSliderCloudClick;

		_SliderControl.EventBtnUp += EvSliderControlUp;
		
		_SliderControl.EventBtnClick += EvSliderControlClick;

		// Gamepad focus starts on the resume button.
		GamePadSetFocus(GetDialogComponent("BtnResume"));
	}

	/// <summary>
	/// Unity calls this with false when the app comes back to the foreground; the cloud state is
	/// read again then, because it may have changed while the app was paused.
	/// </summary>
	private void OnApplicationPause(bool bPause) {

		if (!bPause) {

			if (IDCloudWrapper.CloudEnabled) {

				SetCloudEnabled();
			} else {

				SetCloudDisabled();
			}

		}
		
	}

	void EvCloudEnabled()
	{
		if( IDCloudWrapper.CloudEnabled )
		{
			
			SetCloudEnabled();	
		}
		
		else
		{
			
			SetCloudDisabled();	
		}

		// Statistics are told after every cloud notification, whatever the new state is.
		GameStatistics.CloudEnabled();
	}

	/// <summary>
	/// Runs when the cloud slider is released. A drag snaps by direction, not by position: from
	/// PrevValue 0, a drag to 0.3 gives 0.3 - 0 &gt;= 0, so Value becomes 1 and cloud is enabled; a
	/// drag back down gives a negative difference and 0. The snapped value then picks the on or off
	/// handler.
	/// </summary>
	void		EvSliderCloudUp()
	{
		if( _SliderCloud.Value != _SliderCloud.PrevValue )
		{
		
			_SliderCloud.Value = ( _SliderCloud.Value - _SliderCloud.PrevValue ) >= 0 ? 1 : 0;
		}
		
		if( _SliderCloud.Value <= 0.5f )
		{
			
			EvBtnCloudOffPressed();
		}
		
		else
		{
			
			EvBtnCloudOnPressed();
		}
	}
	
	/// <summary>
	/// A tap leaves Value equal to PrevValue, so both are flipped between 0 and 1. Only the slider
	/// position changes here; the cloud manager is called from the release handler.
	/// </summary>
	void		EvSliderCloudClick()
	{
		if( _SliderCloud.Value == _SliderCloud.PrevValue )
		{
			
			if( _SliderCloud.Value <= 0.5f )
			{
			
				_SliderCloud.Value		= 1;
				_SliderCloud.PrevValue	= 1;
			}
			
			else
			{
			
				_SliderCloud.Value		= 0;
				_SliderCloud.PrevValue	= 0;
			}
		}
	}

	/// <summary>
	/// Release of the control slider snaps the same way as the cloud slider; then 0 selects TOUCH
	/// and 1 selects RELATIVE_TOUCH.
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
	/// A tap without a drag flips the control slider; the control type itself is set by the release
	/// handler.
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
	/// Stores the pressed component before dispatching, because actions that fade read it back when
	/// the fade ends. Names not listed here are ignored.
	/// </summary>
	protected override void ButtonPressed( TDialogComponent coDialogComponent, int nTouchID, Camera coCamera )
	{
		m_COLastPressedButton = coDialogComponent;
		
		switch( coDialogComponent.name )
		{
			
		case "BtnResume": 	    EvBtnResumePressed();								break;
		case "BtnNextLang": 	EvBtnNextLangPressed();								break;
		case "BtnPrevLang":		EvBtnPrevLangPressed();								break;
		case "BtnCredits":
		// BtnLanguage shares the credits fade; because its name is stored, EvFadeScreenEndShowing
		// opens the language dialog instead.
		case "BtnLanguage":		EvBtnCreditsPressed();								break;
		case "BtnHelp":		    EvBtnHelpPressed();									break;
			
		// Single-letter buttons map directly to control types.
		case "A":				SelectControlType( GameSettings.EControlType.TOUCH );							break;
		case "B":				SelectControlType( GameSettings.EControlType.RELATIVE_TOUCH );					break;
		case "C":				SelectControlType( GameSettings.EControlType.JOYSTICK );						break;
			
		case "BtniCloudON":		EvBtnCloudOnPressed();								break;
		case "BtniCloudOFF":	EvBtnCloudOffPressed();								break;

		case "BtnRestorePurchases": EvBtnRestorePurchasesPressed();					break;

		case "BtnResetProgress": EvBtnResetProgress();					break;
		}
	}

	/// <summary>
	/// Only asks the manager to enable cloud; the UI follows when the manager raises its enabled
	/// event and EvCloudEnabled runs.
	/// </summary>
	void		EvBtnCloudOnPressed()
	{
		TSingleton< IDCloudManager >.singleton.EnableCloud();
	}

	/// <summary>
	/// Shows ON as pressed (touch-down visual) and OFF as released, and parks the slider at 1 with
	/// a matching PrevValue, so the next release does not count as a drag.
	/// </summary>
	void		SetCloudEnabled()
	{
		TButton coBtnCloudOn	= GetDialogComponent( "BtniCloudON" ) as TButton;
		coBtnCloudOn._GameObjectOnTouchDown.SetActive( true );
		coBtnCloudOn._GameObjectOnTouchUp.SetActive( false );

		TButton coBtnCloudOff	= GetDialogComponent( "BtniCloudOFF" ) as TButton;
		coBtnCloudOff._GameObjectOnTouchDown.SetActive( false );
		coBtnCloudOff._GameObjectOnTouchUp.SetActive( true );

		_SliderCloud.Value		= 1;
		_SliderCloud.PrevValue	= 1;
	}
	
	/// <summary>
	/// Unlike enabling, disabling updates the UI right away; it also records in player prefs that
	/// the off button was used.
	/// </summary>
	void		EvBtnCloudOffPressed()
	{
		TSingleton< IDCloudManager >.singleton.DisableCloud();
		PlayerPrefs.SetInt( "BtnCloudPressed", 1 );
		
		SetCloudDisabled();
	}
	
	void		SetCloudDisabled()
	{
		TButton coBtnCloudOn	= GetDialogComponent( "BtniCloudON" ) as TButton;
		coBtnCloudOn._GameObjectOnTouchDown.SetActive( false );
		coBtnCloudOn._GameObjectOnTouchUp.SetActive( true );

		TButton coBtnCloudOff	= GetDialogComponent( "BtniCloudOFF" ) as TButton;
		coBtnCloudOff._GameObjectOnTouchDown.SetActive( true );
		coBtnCloudOff._GameObjectOnTouchUp.SetActive( false );

		_SliderCloud.Value		= 0;
		_SliderCloud.PrevValue	= 0;
	}
	
	/// <summary>
	/// Blocks game input for half a second, restores it, then asks the in-app manager to restore
	/// completed transactions.
	/// </summary>
	IEnumerator		RestorePurchases()
	{
		GameInput.IsActive = false;

		yield return new WaitForSeconds( 0.5f );

		GameInput.IsActive = true;
		
		TSingleton< IDInAppManager >.singleton.RestoreCompletedTransactions( false );
	}
	
	void		EvBtnRestorePurchasesPressed()
	{
		StartCoroutine( RestorePurchases() );
	}
	
	/// <summary>
	/// Registers the alert callback before showing a two-button alert with an empty title and
	/// localized OK and cancel labels.
	/// </summary>
	void		EvBtnResetProgress()
	{
		EtceteraWrapper.AddAlertDelegate( EvAlertButtonResetProgress );

		
		string[] aButtons = new string[] { 	TSingleton< LocalizationManager >.singleton.GetText( "ID_RESTART_OK" ),
										 	TSingleton< LocalizationManager >.singleton.GetText( "ID_RESTART_CANCEL" ) };
		
		EtceteraWrapper.ShowAlertWithTitleMessageAndButtons(  string.Empty, 
															  TSingleton< LocalizationManager >.singleton.GetText( "ID_RESTART_PROMPT" ), 
															  aButtons );
		
	}
	
	/// <summary>
	/// Clears saved progress and manager state but keeps the chosen language. The language is read
	/// first (-1 if none) and written back after the reset only if it is 0 or higher. Stage and
	/// difficulty return to 1 and Default, and cloud is switched off through the same handler as
	/// the off button.
	/// </summary>
	void		ResetProgress()
	{
		int nSelectedLanguage = PlayerPrefs.GetInt( "SelectedLanguage", -1 );

		SaveGame.ResetSave();
		TSingleton< CardsManager >.singleton.Reset();
        TSingleton< AchievementsManager >.singleton.Reset();
		TSingleton< UpgradeManager >.singleton.Reset();
		TSingleton< Hangar >.singleton.Reset();

		BillingManager.SaveConfig();
		GameSettings.SaveConfig();
		GameStatistics.Reset();
		
		// The ads manager may be absent, so it is reset only when it is present.
		if( TSingleton< IDAdsManager >.singleton != null )
			TSingleton< IDAdsManager >.singleton.Reset( true );

		if( nSelectedLanguage >= 0 )
			PlayerPrefs.SetInt( "SelectedLanguage", nSelectedLanguage );
		
		GameSettings.SelectedStage			= 1;
		GameSettings.SelectedDifficulty		= EGameDifficulty.Default;
		
		EvBtnCloudOffPressed();
	}
	
	/// <summary>
	/// Alert callback. It is unhooked first so it fires once per alert; then the pressed label is
	/// compared with the localized OK text, and any other button, such as cancel, does nothing.
	/// </summary>
	void		EvAlertButtonResetProgress( string strButton ) 
	{
		EtceteraWrapper.RemoveAlertDelegate( EvAlertButtonResetProgress );
		
		if( strButton == TSingleton< LocalizationManager >.singleton.GetText( "ID_RESTART_OK" ) )
		{
			
			ResetProgress();
		}
	}	
	
	/// <summary>
	/// Sets the stage-selector flag, starts the fade and raises the resume event. The reset alert
	/// callback is dropped, so an alert still open cannot reset progress after the player leaves.
	/// </summary>
	void		EvBtnResumePressed()
	{
		PlayerPrefsWrapper.SetInt( "ShowStageSelector", 1 );
		
		TSingleton< FadeScreen >.singleton.Visible = true;
		
		// Removing before adding keeps a single subscription when buttons are pressed again during
		// the fade.
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;

		EtceteraWrapper.RemoveAlertDelegate(EvAlertButtonResetProgress);

		if (EventBtnResumePressed != null) {
			EventBtnResumePressed();
		}
	}
	
	void		EvBtnCreditsPressed()
	{
		TSingleton< FadeScreen >.singleton.Visible = true;
		
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
	}
	
	void		EvBtnHelpPressed()
	{
		TSingleton< FadeScreen >.singleton.Visible = true;
		
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
	}

	/// <summary>
	/// Runs once per fade. It unsubscribes itself, hides this dialog, then shows the screen picked
	/// by the last pressed button. For help, credits and language it also hides the fade again;
	/// resume leaves the fade up and shows the level loading screen.
	/// </summary>
	public void		EvFadeScreenEndShowing()
	{
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;

		Visible = false;
	
		switch( m_COLastPressedButton.name )
		{
		
		case "BtnResume":		TSingleton< LevelLoadingScreen >.singleton.Visible = true;
								break;

		case "BtnHelp":			TSingleton< DialogManager >.singleton.ShowDialog( "DialogHelp" );
								TSingleton< FadeScreen >.singleton.Visible = false;
								break;

		case "BtnCredits":		TSingleton< DialogManager >.singleton.ShowDialog( "DialogCredits" );
								TSingleton< FadeScreen >.singleton.Visible = false;
								break;

		case "BtnLanguage":		TSingleton< DialogManager >.singleton.ShowDialog( "DialogLanguage" );
								TSingleton< FadeScreen >.singleton.Visible = false;
								break;
		}
	}
	
	/// <summary>
	/// Steps the selected language enum up by one, wrapping from INDONESIAN to ENGLISH;
	/// EvBtnPrevLangPressed steps down and wraps the other way.
	/// </summary>
	void		EvBtnNextLangPressed()
	{
		if( TSingleton< LocalizationManager >.singleton.SelectedLanguage == LocalizationManager.ELanguageID.INDONESIAN )
		{
		
			TSingleton< LocalizationManager >.singleton.LoadLanguage( LocalizationManager.ELanguageID.ENGLISH );
		}
		
		else
		{
		
			TSingleton< LocalizationManager >.singleton.LoadLanguage( TSingleton< LocalizationManager >.singleton.SelectedLanguage + 1 );
		}
	}
	
	void		EvBtnPrevLangPressed()
	{
		if( TSingleton< LocalizationManager >.singleton.SelectedLanguage == LocalizationManager.ELanguageID.ENGLISH )
		{
		
			TSingleton< LocalizationManager >.singleton.LoadLanguage( LocalizationManager.ELanguageID.INDONESIAN );
		}
		
		else
		{
		
			TSingleton< LocalizationManager >.singleton.LoadLanguage( TSingleton< LocalizationManager >.singleton.SelectedLanguage - 1 );
		}
	}

	/// <summary>
	/// The back key acts as resume and records BtnResume, so the fade-end handler opens the level
	/// loading screen.
	/// </summary>
	public override void EvKeyESCPressed()
	{
		m_COLastPressedButton = GetDialogComponent( "BtnResume" );
		EvBtnResumePressed();
	}
	
	/// <summary>
	/// Music volume is applied to the menu music at once and saved to settings; effects volume is
	/// only saved.
	/// </summary>
	void		EvMusicVolumeChanged( float fVolume )
	{
		TSingleton< MainMenuMusicManager >.singleton.Volume = fVolume;

		GameSettings.MusicVolume = fVolume;
	}

	void		EvSfxVolumeChanged( float fVolume )
	{
		GameSettings.SfxVolume	= fVolume;
	}
	
	/// <summary>
	/// Marks the check box whose index equals the type's integer value and saves the type to
	/// settings. The slider moves to 0 for TOUCH and to 1 for any other type, including JOYSTICK.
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
}
