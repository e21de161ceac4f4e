/*
 * Drives the in-stage HUD: the points or time-bomb bar, the star counter, the fire-rate slots and
 * a slow-motion overlay that puts laser, mega-bomb and energy-shield buttons beside the ship.
 * Game, save and input events arrive through static events subscribed in Awake and released in
 * OnDestroy, while taps reach ButtonPressed by GameObject name and are re-raised as this class's
 * own static events. EnableSlowMotion shows the overlay and DisableSlowMotion hides it, with
 * Update blending Time.timeScale and listener volume by the pause fade's progress.
 * CanShowSlowMotion and the EnableCanShowSlowMotion coroutine decide when the overlay may come
 * back. Every per-set helper reads m_nSelectedSetBtnsPowerUp, so that index must name the intended
 * button set before those helpers run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogGamePanel : TDialog
{
	/// <summary>
	/// Button width in GUI-camera world units. UpdateBtnsPowerUpPosition keeps a full width of it
	/// from the screen edge on the mega-bomb and shield sides, and half of it when only the laser
	/// button shows.
	/// </summary>
	public float _BtnPowerUpWidth = 5;
	public TButton _BtnNext;
	public TButton _BtnPause;
	public GameObject _RootCollectedStars;
	public EasyJoystick _Joystick;
	public TextMesh _PornoLevel;
	
	public float _PornoPointsProgressBarSpeed = 10;
	public float _PointsSpeed = 10;
	/// <summary>
	/// Seconds the overlay is kept from reappearing after a laser press (passed to
	/// EnableCanShowSlowMotion). The next two fields do the same for mega-bomb and shield.
	/// WaitForSeconds counts scaled time, so this time passes more slowly while timeScale is
	/// lowered.
	/// </summary>
	public float _DisableSlowMotionAfterLaserPressed = 5.5f;
	public float _DisableSlowMotionAfterMegaBombPressed = 5.5f;
	public float _DisableSlowMotionAfterEnergyShieldPressed = 5.5f;
	/// <summary>
	/// Listener volume at full overlay; Update and EvEndShowingPause lerp or snap
	/// AudioListener.volume toward it.
	/// </summary>
	public float _SlowMotionVolume = 0.5f;
	
    public TextMesh _TextNumStarsCollected;
    public Color _ColorLaserNotActive;
    public Color _ColorLaserActive;
    public Color _ColorMegabombNotActive;
    public Color _ColorEnergyShieldNotActive;
    public Color _ColorEnergyShieldActive;
    public Color _ColorCircleNotActive;
    public Color _ColorCircleActive;
    public Color _ColorLineNotActive;
    public Color _ColorLineActive;
	public IDT_MeshQuad _PornoPointsProgressBar;
	public Animation _PornoPointsCompleted;
	public GameObject _PornoBar;
	public IDT_MeshQuad _TimeBombProgressBar;
	public GameObject _TimeBombBar;
	public TextMesh _TimeBombCounter;
	public TextMesh _CollectedStars;
	public Transform _StarCollectedPivot;
	public Material _LaserSlotNotActive;
	public Material _LaserSlotActive;
	
	public Material _EnergyShieldSlotNotActive;
	public Material _EnergyShieldSlotActive;
	
	public Material _MegaBombSlotNotActive;
	public Material _MegaBombSlotActive;
	public DialogFadeInOut _FadePause;
	public DialogFadeInOutActiveTime _FadeFirerate;
	
	[System.Serializable]
	public class FirerateData
	{
		public Renderer _Renderer;
		public Color _ColorActive;
		public Color _ColorNotActive;
		public BlinkRenderer _BlinkRenderer;
	}
	public FirerateData[] _FireRateSlots;
	
	[System.Serializable]
	public class PowerUpBtnsSet
	{
		public Transform _PowerUpBtnsRoot;
		public Renderer _RendererBtnLaserCircle;
		public Renderer _RendererBtnLaser;
		public TButton _BtnLaser;
		public DialogFadeInOut _FadeLaser;
		public Renderer _RendererBtnMegaBombCircle;
		public Renderer _RendererBtnMegaBomb;
		public TButton _BtnMegaBomb;
		public DialogFadeInOut _FadeMegaBomb;
		public Renderer _RendererBtnEnergyShieldCircle;
		public Renderer _RendererBtnEnergyShield;
		public TButton _BtnEnergyShield;
		public DialogFadeInOut _FadeEnergyShield;
		public DialogFadeInOut _ShipInfo;
		public TextMesh _ShipInfoHealthPercent;
		public Renderer[] _LaserSlots;
		public Renderer[] _EnergyShieldSlots;
		public Renderer[] _MegaBombSlots;
	}
	public PowerUpBtnsSet[] _PowerUpBtnsSet;
	
	public GameObject			SfxCollectStars;	
	/// <summary>
	/// Screen-fraction thresholds for choosing a button set: x and y bound the player's horizontal
	/// position, z and w its vertical position.
	/// </summary>
	public Vector4	_MinMaxWidthHeightBtnsSet = new Vector4(.1f, .9f, .1f, .9f);
	public GameObject _CoinsMultiplierX2;
    public AnimControl _AnimBtnCollect;

	/// <summary>
	/// Static so that weapon and game code can listen without a reference to this dialog. The int
	/// is the touch ID, or -1 when a gamepad button caused the press.
	/// </summary>
	public static event System.Action<int>							EventBtnLaserPressed;
	public static event System.Action								EventBtnLaserUp;
	public static event System.Action								EventBtnPausePressed;
	public static event System.Action<int>							EventBtnMegaBombPressed;
	public static event System.Action<int>							EventBtnEnergyShieldPressed;
	public static event System.Action								EventBtnEnergyShieldUp;
	public static event System.Action								EventBtnNextPressed;
	
	/// <summary>
	/// Raised with true when the overlay is shown and with false when it is hidden.
	/// </summary>
	public static event System.Action<bool>							EventPauseFadeVisible;
	
	/// <summary>
	/// Lets a tap on empty space enable the joystick. Cleared on game over or completion so the
	/// joystick stays off.
	/// </summary>
	bool												m_bCanShowJoystick;
	bool												m_bWeaponActivated;
	/// <summary>
	/// Set from EvWeaponsActivated. When weapons are off because of an EMP, the shield button's
	/// visibility is left as it is rather than hidden.
	/// </summary>
	bool												m_bHitByEMP;
	bool												m_bEnergyShieldActivated;
	bool												m_bLaserActivated;
	/// <summary>
	/// Index into _PowerUpBtnsSet used by every per-set helper. EvBtnStartStagePressed walks it
	/// over all sets and then resets it to 0.
	/// </summary>
	int													m_nSelectedSetBtnsPowerUp;
	/// <summary>
	/// Bar fraction currently drawn. Update eases it toward m_fPPDestPercent.
	/// </summary>
	float												m_fPPCurentPercent;
	float												m_fPPDestPercent;
	/// <summary>
	/// The setter forces false once Stage reports the game completed, so nothing can reopen the
	/// overlay after the end of a stage.
	/// </summary>
	private bool										CanShowSlowMotion
	{
		get
		{
			return m_bCanShowSlowMotion;
		}
		set
		{
			m_bCanShowSlowMotion = value && !Stage.singleton.isGameCompleted();
		}
	}
	bool												m_bCanShowSlowMotion = true;
	/// <summary>
	/// Touch currently holding the laser button; -1 means none. EvBtnLaserPressed ignores new
	/// presses until the matching touch-up clears it.
	/// </summary>
	int													m_nLaserTouchID = -1;
	int													m_nEnergyShieldTouchID = -1;
	/// <summary>
	/// Full widths of the two progress bars, cached in Awake. The bar quads are rescaled from these
	/// values, so they must be read before the first resize.
	/// </summary>
	float												m_fBarInitSizeX = 1;
	float												m_fTimeBombBarInitSizeX = 1;
	bool												m_bGotFocus;
	/// <summary>
	/// Last min, current and max points stored as x, y and z, so EvAnimPornoPointsCompletedEnded
	/// can recompute the target fraction.
	/// </summary>
	Vector3												m_fPPValues;
	/// <summary>
	/// Time.timeScale target at full overlay. It is 0.1 during normal slow motion and 0 after pause
	/// is pressed; EvDialogPauseBtnResumePressed sets it back to 0.1.
	/// </summary>
	float												m_fPauseTimeScale = .1f;
	Camera 												m_COGUICamera;
	
	/// <summary>
	/// Counts collected stars for the integrator's target, capped at 10.
	/// </summary>
	int													star_anim_level;
	RK4													star_integrator = new RK4();
	
	/// <summary>
	/// Caches the bar widths, paints every button set in its inactive colours and subscribes all
	/// game events. The GameInput gamepad events are subscribed separately in EvGotFocus.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		// Must come before Start, because Start calls SetPornoPointsBar, which scales from this
		// width.
		m_fBarInitSizeX = _PornoPointsProgressBar._QuadSize.x;
		m_fTimeBombBarInitSizeX = _TimeBombProgressBar._QuadSize.x;
		
		for(int n = 0; n < _PowerUpBtnsSet.Length; ++n)
		{
			_PowerUpBtnsSet[n]._RendererBtnMegaBomb.material.color = _ColorMegabombNotActive;
			_PowerUpBtnsSet[n]._RendererBtnMegaBombCircle.material.color = _ColorCircleNotActive;
			SetPowerUpLaserColor(n, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive);
			SetPowerUpShieldColor(n, _ColorEnergyShieldNotActive, _ColorCircleNotActive, _ColorLineNotActive);
		}
		
		Stage.EventPornoPointsChanged 					+= EvPornoPointsChanged;
		Stage.EventGameOver 							+= EvGameOver;
		Stage.EventGameCompleted 						+= EvGameCompleted;
		Stage.EventDelayedGameCompletedStarted			+= EvDelayedGameCompletedStarted;
		SaveGame.EventNumLaserChanged					+= EvLaserNumSlotsChanaged;
		Weapon_Laser.EventLaserStopped					+= EvLaserStopped;
		Weapon_MegaBomb.EventMegaBombActivated			+= EvMegaBombActivated; 
		Player.EventEndAnimFlyIntoStage					+= EvEndAnimFlyIntoStage;
		Player.EventStarCollected						+= EvCollectedStar;
		Player.EventWeaponsActivated					+= EvWeaponsActivated;
		Player.EventFireRateChanged						+= EvFireRateChanged;
		BonusMegaBomb.EventMegaBombCollected			+= EvCollectedMegaBomb;
		BonusEnergyShield.EventEnergyShieldCollected	+= EvCollectedEnergyShield;
		BonusLaser.EventLaserCollected					+= EvCollectedLaser;
		ShipEquipment_EnergyShield.EventDeactivated		+= EvEnergyShieldDeactivated; 
		ShipEquipment_EnergyShield.EventActivated		+= EvEnergyShieldActivated; 
		SaveGame.EventNumEnergyShieldChanged			+= EvEnergyShieldNumSlotsChanged;
		DialogSelectStage.EventStartStage				+= EvBtnStartStagePressed;
		DialogEquipShip.EventStartStagePressed			+= EvBtnStartStagePressed;
		DialogQuitStage.EventBtnResumePressed			+= EvDialogPauseBtnResumePressed;
		DialogQuitStage.EventQuitStage					+= EvQuitStage;
		Weapon_Laser.EventLaserReused					+= EvLaserReused;
		ShipEquipment_EnergyShield.EventShieldReused	+= EvEnergyShieldReused;
		CardsManager.EventStartShowingCollectedCard		+= EvStartShowingCollectedCard;
		CardsManager.EventShowingCollectedCardCompleted	+= EvShowingCollectedCardCompleted;
		TimeBomb.EventTimeUpdated						+= EvTimeBombUpdated;
		_AnimBtnCollect.EventEndAnimation				+= EvEndAnimBtnCollect;
		_FadePause._EvEndHiding							+= EvEndHidingPause;
		_FadePause._EvEndShowing						+= EvEndShowingPause;
	}
	/// <summary>
	/// Static events hold a reference to each subscribed handler, so every handler is removed here.
	/// Without this, a destroyed dialog would keep receiving callbacks.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
		
		Stage.EventPornoPointsChanged 					-= EvPornoPointsChanged;
		Stage.EventGameOver 							-= EvGameOver;
		Stage.EventGameCompleted 						-= EvGameCompleted;
		Stage.EventDelayedGameCompletedStarted			-= EvDelayedGameCompletedStarted;
		SaveGame.EventNumLaserChanged					-= EvLaserNumSlotsChanaged;
		Weapon_Laser.EventLaserStopped					-= EvLaserStopped;
		Weapon_MegaBomb.EventMegaBombActivated			-= EvMegaBombActivated; 
		Player.EventEndAnimFlyIntoStage					-= EvEndAnimFlyIntoStage;
		Player.EventStarCollected						-= EvCollectedStar;
		Player.EventWeaponsActivated					-= EvWeaponsActivated;
		Player.EventFireRateChanged						-= EvFireRateChanged;
		Player.EventHealthChanged						-= EvPlayerHealthChanged;
		BonusMegaBomb.EventMegaBombCollected			-= EvCollectedMegaBomb;
		BonusEnergyShield.EventEnergyShieldCollected	-= EvCollectedEnergyShield;
		BonusLaser.EventLaserCollected					-= EvCollectedLaser;
		ShipEquipment_EnergyShield.EventDeactivated		-= EvEnergyShieldDeactivated;
		SaveGame.EventNumEnergyShieldChanged			-= EvEnergyShieldNumSlotsChanged;
		ShipEquipment_EnergyShield.EventActivated		-= EvEnergyShieldActivated;
		DialogSelectStage.EventStartStage				-= EvBtnStartStagePressed;
		DialogEquipShip.EventStartStagePressed			-= EvBtnStartStagePressed;
		DialogQuitStage.EventBtnResumePressed			-= EvDialogPauseBtnResumePressed;
		DialogQuitStage.EventQuitStage					-= EvQuitStage;
		Weapon_Laser.EventLaserReused					-= EvLaserReused;
		ShipEquipment_EnergyShield.EventShieldReused	-= EvEnergyShieldReused;
		CardsManager.EventStartShowingCollectedCard		-= EvStartShowingCollectedCard;
		CardsManager.EventShowingCollectedCardCompleted	-= EvShowingCollectedCardCompleted;
		TimeBomb.EventTimeUpdated						-= EvTimeBombUpdated;
		GameInput.EventAxisUpdated						-= EvAxisUpdated;
		GameInput.EventGamePadConnected					-= EvGamePadConnected;
		GameInput.EventGamePadDisconnected				-= EvGamePadDisconnected;
		GameInput.EventGamePadActivated					-= EvGamePadActivated;
		GameInput.EventGamePadDeactivated				-= EvGamePadDeactivated;
	}
	/// <summary>
	/// Both bars are switched on while the points bar is reset to empty, then hidden until
	/// EvEndAnimFlyIntoStage shows the one that fits the stage type. Stage 0 hides the
	/// collected-stars root.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		// The GUI camera is cached here for the screen-to-world conversions in
		// UpdateBtnsPowerUpPosition.
		m_COGUICamera = TSingleton<GUICamera>.singleton._GUICamera;
		_TimeBombBar.SetActive(GameSettings.IsSelectedBonusStage);
		_PornoBar.SetActive(!GameSettings.IsSelectedBonusStage);
		SetPornoPointsBar(0);
		_PornoBar.SetActive(false);
		_TimeBombBar.SetActive(false);
		_RootCollectedStars.SetActive(GameSettings.SelectedStage != 0);
		_FadeFirerate.SetVisible(false);
		_BtnPause.SetVisible(false);
	}

	/// <summary>
	/// Dispatches on the pressed component's GameObject name, so these strings must match the scene
	/// hierarchy. "BtnMagaBomb" is the same spelling that InitPowerUpBtnsSet looks up.
	/// </summary>
	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch(coDialogComponent.name)
		{
		case "BtnQuit":
            EvBtnPausePressed();
            break;
        case "BtnLaser":
            EvBtnLaserPressed(nTouchID);
		    break;
        case "BtnMagaBomb":
            EvBtnMegaBombPressed(nTouchID);
            break;
        case "BtnEnergyShield":
            EvBtnEnergyShieldPressed(nTouchID);
            break;
		case "Joystick":
		break;	
        case "BtnCollect":
            EvBtnCollectPressed();
		    break;
		}
	}
	/// <summary>
	/// A touch that hits no button enables the joystick (when allowed) and dismisses the overlay.
	/// Touching the play area therefore resumes normal speed.
	/// </summary>
	public override bool EvMouseButtonDown(int nID, Vector3 vPos, Camera coCamera)
	{
		bool bClicked = CheckMouseBtnDown(nID, vPos, coCamera);
		if(bClicked == false)
		{
			if(m_bCanShowJoystick)
			{
				_Joystick.Enable(nID);
				bClicked = true; 
			}
			DisableSlowMotion(false, false);
		}
		
		return bClicked;
	}
	/// <summary>
	/// Once the last touch lifts, touch-controlled play drops into slow motion so that the power-up
	/// buttons can be reached. Joystick control never opens it this way.
	/// </summary>
	protected override bool CheckMouseBtnUp(int nID, Vector3 vPos, Camera coCamera)
	{
		bool bResult = base.CheckMouseBtnUp(nID, vPos, coCamera);
		if(GameInput.NumTouchPressed == 0)
		{
			if(Player.singleton.CanShowSlowMotion() && GameSettings.ControlType != GameSettings.EControlType.JOYSTICK)
				EnableSlowMotion();
		}
		
		return bResult;
	}
	
	/// <summary>
	/// When the app is sent to the background, it pauses itself through the pause flow. This only
	/// happens when this HUD is the only open dialog and the player may enter slow motion.
	/// </summary>
	void OnApplicationPause(bool bPause)
	{
		if(bPause)
			if((TSingleton<DialogManager>.singleton.NumOpenedDialogs == 1)&&(Player.singleton.CanShowSlowMotion() == true))
				EvBtnPausePressed();	
	}
    
	/// <summary>
	/// Eases the points bar toward its target each frame. The factor is
	/// _PornoPointsProgressBarSpeed * deltaTime: at 10 and 0.02 s, each frame closes 20% of the
	/// remaining gap. Within 0.01 it snaps to the target so the loop ends. Nothing moves while the
	/// completion animation plays.
	/// </summary>
	void Update()
	{
		if(m_fPPCurentPercent != m_fPPDestPercent && _PornoPointsCompleted.isPlaying == false)
		{
			m_fPPCurentPercent = Mathf.Lerp(m_fPPCurentPercent, m_fPPDestPercent, _PornoPointsProgressBarSpeed * Time.deltaTime);
			if(Mathf.Abs(m_fPPCurentPercent - m_fPPDestPercent) < 0.01f)
			{
				m_fPPCurentPercent = m_fPPDestPercent;
			}
			SetPornoPointsBar(m_fPPCurentPercent);
		}

        // Only while the overlay or a laser or shield button is showing does the button set follow
        // the ship and time and volume track the fade. For example, CurrentTime 0.5 with a 0.1
        // target gives timeScale 0.55. Mathf.Lerp clamps t to 0..1.
        if (_FadePause.Visible 
            || _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible
            || _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible)
        {
            UpdateBtnsPowerUpPosition();
	
            Time.timeScale = Mathf.Lerp(1, m_fPauseTimeScale, _FadePause.CurrentTime);
            AudioListener.volume = Mathf.Lerp(1, _SlowMotionVolume, _FadePause.CurrentTime);
        }
	}
	/// <summary>
	/// Paints the first nActiveSlots laser slot renderers with the active material and the rest
	/// with the inactive one, after clamping to the slot count. With 5 slots, 2 gives slots 0 and 1
	/// active, and 7 turns all 5 active. The colour alpha is scaled by the fade's current Alpha so
	/// the slots match a fade already in progress. SetMaxAlpha records each material's own full
	/// alpha for later fading.
	/// </summary>
	void InitLaserSlots(int nActiveSlots)
	{
		nActiveSlots = Mathf.Clamp(nActiveSlots, 0, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots.Length);
		Color col = _LaserSlotActive.color;
		col.a *= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeLaser.Alpha;
		for(int n = 0; n < nActiveSlots; ++n)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots[n].material = _LaserSlotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots[n].material.color = col;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeLaser.SetMaxAlpha(n, _LaserSlotActive.color.a);
		}
		col = _LaserSlotNotActive.color;
		col.a *= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeLaser.Alpha;
		for(int n = nActiveSlots; n < _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots.Length; ++n)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots[n].material = _LaserSlotNotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._LaserSlots[n].material.color = col;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeLaser.SetMaxAlpha(n, _LaserSlotNotActive.color.a);
		}
	}
	
	/// <summary>
	/// Same slot painting as InitLaserSlots, applied to the mega-bomb slots and their fade.
	/// </summary>
	void InitMegaBombSlots(int nActiveSlots)
	{
		nActiveSlots = Mathf.Clamp(nActiveSlots, 0, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots.Length);
		Color col = _MegaBombSlotActive.color;
		col.a *= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.Alpha;
		for(int n = 0; n < nActiveSlots; ++n)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots[n].material = _MegaBombSlotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots[n].material.color = col;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.SetMaxAlpha(n, _MegaBombSlotActive.color.a);
		}
		col = _MegaBombSlotNotActive.color;
		col.a *= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.Alpha;
		for(int n = nActiveSlots; n < _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots.Length; ++n)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots[n].material = _MegaBombSlotNotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._MegaBombSlots[n].material.color = col;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeMegaBomb.SetMaxAlpha(n, _MegaBombSlotNotActive.color.a);
		}
	}

	/// <summary>
	/// Same slot painting as InitLaserSlots, applied to the energy-shield slots and their fade.
	/// </summary>
	void InitEnergyShieldSlots(int nActiveSlots)
	{
		nActiveSlots = Mathf.Clamp(nActiveSlots, 0, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots.Length);
		Color col = _EnergyShieldSlotActive.color;
		col.a *= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.Alpha;
		for(int n = 0; n < nActiveSlots; ++n)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots[n].material = _EnergyShieldSlotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots[n].material.color = col;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.SetMaxAlpha(n, _EnergyShieldSlotActive.color.a);
		}
		col = _EnergyShieldSlotNotActive.color;
		col.a *= _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.Alpha;
		for(int n = nActiveSlots; n < _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots.Length; ++n)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots[n].material = _EnergyShieldSlotNotActive;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._EnergyShieldSlots[n].material.color = col;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._FadeEnergyShield.SetMaxAlpha(n, _EnergyShieldSlotNotActive.color.a);
		}
	}

	/// <summary>
	/// Colours the first nActiveSlots fire-rate slots active and the rest inactive, alpha-scaled by
	/// _FadeFirerate's current Alpha, then starts a blink on the newest active slot.
	/// </summary>
	void InitFireRateSlots(int nActiveSlots)
	{
		nActiveSlots = Mathf.Clamp(nActiveSlots, 0, _FireRateSlots.Length);
		for(int n = 0; n < nActiveSlots; ++n)
		{
			_FadeFirerate.SetMaxAlpha(n, _FireRateSlots[n]._ColorActive.a);
			_FireRateSlots[n]._Renderer.material.color = new Color(_FireRateSlots[n]._ColorActive.r, _FireRateSlots[n]._ColorActive.g, _FireRateSlots[n]._ColorActive.b, _FadeFirerate.Alpha * _FireRateSlots[n]._ColorActive.a);
		}
		for(int n = nActiveSlots; n < _FireRateSlots.Length; ++n)
		{
			_FadeFirerate.SetMaxAlpha(n, _FireRateSlots[n]._ColorNotActive.a);
			_FireRateSlots[n]._Renderer.material.color = new Color(_FireRateSlots[n]._ColorNotActive.r, _FireRateSlots[n]._ColorNotActive.g, _FireRateSlots[n]._ColorNotActive.b, _FadeFirerate.Alpha * _FireRateSlots[n]._ColorNotActive.a);
		}
		
		// With 3 active slots, slot 2 blinks. If slot 1 is already blinking, slot 2 copies its
		// timer, phase and delay so the two blink in step; otherwise it starts a fresh blink.
		if(nActiveSlots > 0)
		{
			if(nActiveSlots > 1)
			{
				if(_FireRateSlots[nActiveSlots - 2]._BlinkRenderer.IsBlinking == false)
				{
					_FireRateSlots[nActiveSlots - 1]._BlinkRenderer.StartAnim(_FireRateSlots[nActiveSlots - 1]._ColorActive, _FireRateSlots[nActiveSlots - 1]._ColorNotActive);
				}
				else
				{
					_FireRateSlots[nActiveSlots - 1]._BlinkRenderer.StartAnim(_FireRateSlots[nActiveSlots - 2]._BlinkRenderer.Timer, _FireRateSlots[nActiveSlots - 2]._BlinkRenderer.IsActiveBlink, 
														_FireRateSlots[nActiveSlots - 1]._ColorActive, 
														_FireRateSlots[nActiveSlots - 1]._ColorNotActive,
														_FireRateSlots[nActiveSlots - 2]._BlinkRenderer.CurrentDelay);
				}
			}
			else
			{
				_FireRateSlots[nActiveSlots - 1]._BlinkRenderer.StartAnim(_FireRateSlots[nActiveSlots - 1]._ColorActive, _FireRateSlots[nActiveSlots - 1]._ColorNotActive);
			}
		}
	}
	/// <summary>
	/// Escape pauses during play. Once the result screen's next button is showing, it acts as the
	/// collect button instead.
	/// </summary>
	public override void EvKeyESCPressed()
	{
		if(Player.singleton.CanShowSlowMotion())
			EvBtnPausePressed();
		else if(_BtnNext.Visible)
			EvBtnCollectPressed();
	}
	public override void EvKeyNextPressed()
	{
		if(_BtnNext.Visible)
			EvBtnCollectPressed();
	}
	/// <summary>
	/// EnableSlowMotion must run before CanShowSlowMotion is cleared, because it returns early when
	/// that flag is false. Setting m_fPauseTimeScale to 0 makes Update drive timeScale toward a
	/// full stop behind the quit dialog.
	/// </summary>
	void EvBtnPausePressed()
	{
            if (Player.singleton.CanShowSlowMotion())
            {
                EnableSlowMotion();
                System.GC.Collect();
            }
        _BtnPause.Visible = false;
		CanShowSlowMotion = false;
		if(EventBtnPausePressed != null)
		{
			EventBtnPausePressed();
		}
		m_fPauseTimeScale = 0;
        TSingleton<DialogManager>.singleton.ShowDialog("DialogQuitGame");
	}
	/// <summary>
	/// Latches the first touch that presses the laser button and raises EventBtnLaserPressed once.
	/// In touch mode it also watches for that touch to lift, leaves the overlay with the laser
	/// button still visible while lasers remain, and blocks the overlay's return for
	/// _DisableSlowMotionAfterLaserPressed seconds.
	/// </summary>
	void EvBtnLaserPressed(int nTouchID)
	{
		if(m_nLaserTouchID == -1)
		{
			m_nLaserTouchID = nTouchID;
			
			if(EventBtnLaserPressed != null)
			{
				EventBtnLaserPressed(nTouchID);
			}
			m_bLaserActivated = true;
			SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserActive, _ColorCircleActive, _ColorLineActive);	
			
			if(GameSettings.ControlType != GameSettings.EControlType.JOYSTICK)
			{
				GameInput.EventTouchUp	+= EvBtnLaserUp;
				DisableSlowMotion((SaveGame.CollectedNumLaser > 0), false);
				StartCoroutine(EnableCanShowSlowMotion(_DisableSlowMotionAfterLaserPressed));
                
			}
		}
	}
	/// <summary>
	/// Reacts only to the touch that started the laser. It unsubscribes itself so the handler is
	/// registered only while the laser is held. The button is hidden unless the overlay is up.
	/// </summary>
	void EvBtnLaserUp(int nTouchID)
	{
		if(nTouchID == m_nLaserTouchID)
		{
			GameInput.EventTouchUp	-= EvBtnLaserUp;
			if(EventBtnLaserUp != null)
			{
				EventBtnLaserUp();
			}
			
			m_nLaserTouchID = -1;
			if(_FadePause.Visible == false)
				_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = false;
		}
	}
	
	/// <summary>
	/// Restores the idle laser colours and releases a still-held laser touch, so the button and its
	/// events stay in step when the weapon ends by itself.
	/// </summary>
	void EvLaserStopped(Weapon_Laser coLaser)
	{
		SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive);
		m_bLaserActivated = false;
		if(m_nLaserTouchID != -1)
			EvBtnLaserUp(m_nLaserTouchID);
	}

	/// <summary>
	/// Copies each renderer's current alpha into the new colour, so a fade in progress is kept and
	/// only the hue changes.
	/// </summary>
	void SetPowerUpLaserColor(int nSetIndex, Color vColorPowerUp, Color vColorCircle, Color vColorLine)
	{
		vColorPowerUp.a = _PowerUpBtnsSet[nSetIndex]._RendererBtnLaser.material.color.a;
		_PowerUpBtnsSet[nSetIndex]._RendererBtnLaser.material.color = vColorPowerUp;
		vColorCircle.a = _PowerUpBtnsSet[nSetIndex]._RendererBtnLaserCircle.material.color.a;
		_PowerUpBtnsSet[nSetIndex]._RendererBtnLaserCircle.material.color = vColorCircle;
	}

	/// <summary>
	/// With no lasers left, a held laser touch is released. Otherwise the idle colours are restored
	/// when nothing is held, and the button is revealed if the overlay is up. The slot bar is
	/// refreshed in both cases.
	/// </summary>
	void EvLaserNumSlotsChanaged(int nNumLaser)
	{
		if(SaveGame.CollectedNumLaser == 0)
		{
			if(m_nLaserTouchID != -1)
				EvBtnLaserUp(m_nLaserTouchID);
		}
		else
		{
			if(m_nLaserTouchID == -1)
			{
				SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive);
			}
			if(_FadePause.Visible == true && _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible == false)
				_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = true;
		}
		InitLaserSlots(SaveGame.CollectedNumLaser);
	}
	void EvBtnJoystickPressed(int nTouchID)
	{
		_Joystick.Enable(nTouchID);
	}
	
	/// <summary>
	/// Called when the pause fade finishes appearing. Snaps timeScale and volume to their
	/// slow-motion targets so that no Lerp rounding remains.
	/// </summary>
	void EvEndShowingPause()
	{
		Time.timeScale = m_fPauseTimeScale;
		AudioListener.volume = _SlowMotionVolume;
	}
	
	/// <summary>
	/// Called when the pause fade finishes hiding. Restores normal speed and volume, which Update
	/// stops touching once nothing is visible.
	/// </summary>
	void EvEndHidingPause()
	{
		Time.timeScale = 1f;
		AudioListener.volume = 1;
	}
	
	/// <summary>
	/// Stores the raw values and sets the bar target fraction. For min 0, current 5 and max 11,
	/// that is 5/(11-0-1) = 0.5, and current equal to max gives 1. Once the target is 1, further
	/// updates leave it there until EvAnimPornoPointsCompletedEnded resets it. The bar is also
	/// drawn at once at the new fraction.
	/// </summary>
	void EvPornoPointsChanged(int nMinVal, int nCurrVal, int nMaxVal, int level)
	{
		m_fPPValues.x = nMinVal;
		m_fPPValues.y = nCurrVal;
		m_fPPValues.z = nMaxVal;
		if(m_fPPDestPercent != 1)
		{
			if(nCurrVal != nMaxVal)
			{
				m_fPPDestPercent = (float)(nCurrVal - nMinVal)/(float)(nMaxVal - nMinVal - 1);
			}
			else
			{
				m_fPPDestPercent = 1;
			}
		}
		SetPornoPointsBar((float)(nCurrVal - nMinVal)/(float)(nMaxVal - nMinVal - 1));
        _PornoLevel.text = Stage.singleton.getPornoName(level);
	}
	
	/// <summary>
	/// Only the quad width is clamped to 0..1; the UV width takes fPercent as given. The quad is
	/// rebuilt on every call.
	/// </summary>
	void SetPornoPointsBar(float fPercent)
	{
		_PornoPointsProgressBar._QuadSize.x = m_fBarInitSizeX * Mathf.Clamp(fPercent, 0, 1);
		_PornoPointsProgressBar._UVs.width = fPercent;
		_PornoPointsProgressBar.GenerateQuad();
	}
	
	/// <summary>
	/// Resizes the time-bomb bar the same way as the points bar and formats the remaining time as
	/// mm:ss. For 125.4 s, the rounded 125 gives 2 minutes ("02") and 125 % 60 = 5 seconds ("05"),
	/// shown as "02:05". When bShow is false the counter is blanked.
	/// </summary>
	void EvTimeBombUpdated(float fPercent, float fTime, Color color, bool bShow)
	{
		_TimeBombProgressBar._QuadSize.x = m_fTimeBombBarInitSizeX * Mathf.Clamp(fPercent, 0, 1);
		_TimeBombProgressBar._UVs.width = fPercent;
		_TimeBombProgressBar.GenerateQuad();
		_TimeBombCounter.color = color;
		if(bShow == true)
			_TimeBombCounter.text = Mathf.FloorToInt(Mathf.RoundToInt(fTime)/60f).ToString("00") + ":" + (Mathf.RoundToInt(fTime)%60).ToString("00");
		else
			_TimeBombCounter.text = string.Empty;
	}
	
	/// <summary>
	/// Restarts the bar from empty and aims it at the fraction recomputed from the stored values,
	/// using the same formula as EvPornoPointsChanged.
	/// </summary>
	void EvAnimPornoPointsCompletedEnded()
	{
		m_fPPCurentPercent = 0;
		m_fPPDestPercent = (m_fPPValues.y - m_fPPValues.x)/(m_fPPValues.z -m_fPPValues.x - 1);
		SetPornoPointsBar(m_fPPCurentPercent);
	}

	/// <summary>
	/// Runs when the ship finishes flying in. The pause button and the bar that fits the stage type
	/// appear only from this point.
	/// </summary>
	void EvEndAnimFlyIntoStage()
	{
		_BtnPause.Visible = true;
		_TimeBombBar.SetActive(GameSettings.IsSelectedBonusStage);
		_PornoBar.SetActive(!GameSettings.IsSelectedBonusStage);
	}

	/// <summary>
	/// Each collected star raises the animation level by 1, up to 10, and sets the integrator
	/// target to half of it, so level 4 gives 2.0.
	/// </summary>
	void EvCollectedStar(Bonus coBonus, int nCollectedStars)
	{
        _CollectedStars.text = nCollectedStars.ToString();

        star_anim_level = Mathf.Clamp(star_anim_level + 1, 0, 10);
        star_integrator.setTarget(star_anim_level * 0.5f);
        star_integrator.b = 9.0f;
	}
    /// <summary>
    /// Only single-shot fire-rate changes refresh the slots. They also make the fire-rate row
    /// visible.
    /// </summary>
    void EvFireRateChanged(eWeaponType weapon)
    {
        if (weapon == eWeaponType.SingleShot)
        {
            InitFireRateSlots(Player.singleton.GetSingleShotFireRate());
            _FadeFirerate.Visible = true;
        }
    }
	/// <summary>
	/// Only forwards the press; the visuals change later through EvMegaBombActivated.
	/// </summary>
	void EvBtnMegaBombPressed(int nTouchID)
	{
		if(EventBtnMegaBombPressed != null)
		{
			
			EventBtnMegaBombPressed(nTouchID);
		}
	}
	
	
	/// <summary>
	/// Latches the pressing touch as EvBtnLaserPressed does. The shield's colours and slow-motion
	/// handling wait for EvEnergyShieldActivated.
	/// </summary>
	void EvBtnEnergyShieldPressed(int nTouchID)
	{
		if(m_nEnergyShieldTouchID == -1)
		{
			m_nEnergyShieldTouchID = nTouchID;
			
			if(EventBtnEnergyShieldPressed != null)
			{
				EventBtnEnergyShieldPressed(nTouchID);
			}
			if(GameSettings.ControlType != GameSettings.EControlType.JOYSTICK)
			{
				GameInput.EventTouchUp += EvBtnEnergyShieldUp;
			}
		}
	}
	/// <summary>
	/// Reacts only to the latched touch. It raises the release event and unsubscribes itself.
	/// </summary>
	void EvBtnEnergyShieldUp(int nTouchID)
	{
		if(m_nEnergyShieldTouchID == nTouchID)
		{
		
			if(EventBtnEnergyShieldUp != null)
			{
				EventBtnEnergyShieldUp();
			}
			GameInput.EventTouchUp -= EvBtnEnergyShieldUp;
			m_nEnergyShieldTouchID = -1;
		}
	}
	/// <summary>
	/// In touch mode the overlay is left with the shield button kept visible while shields remain,
	/// and its return is delayed by _DisableSlowMotionAfterEnergyShieldPressed.
	/// </summary>
	void EvEnergyShieldActivated()
	{
		SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldActive, _ColorCircleActive, _ColorLineActive);
		if(GameSettings.ControlType != GameSettings.EControlType.JOYSTICK)
		{
			DisableSlowMotion(false, (SaveGame.CollectedNumEnergyShield > 0));
			StartCoroutine(EnableCanShowSlowMotion(_DisableSlowMotionAfterEnergyShieldPressed));
		}
		m_bEnergyShieldActivated = true;
	}
	void EvEnergyShieldDeactivated()
	{
		m_bEnergyShieldActivated = false;
		SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldNotActive, _ColorCircleNotActive, _ColorLineNotActive);
	}
	/// <summary>
	/// Keeps each renderer's current alpha and changes only the hue, as SetPowerUpLaserColor does.
	/// </summary>
	void SetPowerUpShieldColor(int nSetIndex, Color vColorPowerUp, Color vColorCircle, Color vColorLine)
	{
		vColorPowerUp.a = _PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShield.material.color.a;
		_PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShield.material.color = vColorPowerUp;
		vColorCircle.a = _PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShieldCircle.material.color.a;
		_PowerUpBtnsSet[nSetIndex]._RendererBtnEnergyShieldCircle.material.color = vColorCircle;
	}
	/// <summary>
	/// When shields run out, the button is hidden and a held touch is released. Otherwise an unheld
	/// button returns to its idle colours, and it reappears if the overlay is up. The slot bar is
	/// refreshed in both cases.
	/// </summary>
	void EvEnergyShieldNumSlotsChanged(int nUpgradeLevel)
	{
		if(SaveGame.CollectedNumEnergyShield == 0)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible = false;
			if(m_nEnergyShieldTouchID != -1)
				EvBtnEnergyShieldUp(m_nEnergyShieldTouchID);
		}
		else
		{
			if(m_nEnergyShieldTouchID == -1)
			{
				EvEnergyShieldDeactivated();
			}
			if(_FadePause.Visible == true && _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible == false)
				_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible = true;
		}
		InitEnergyShieldSlots(SaveGame.CollectedNumEnergyShield);
	}	
	/// <summary>
	/// Hides the button when no bombs remain, refreshes the slots and leaves the overlay. Touch
	/// mode then blocks the overlay for _DisableSlowMotionAfterMegaBombPressed seconds.
	/// </summary>
	void EvMegaBombActivated(int nNumBombsLeft)
	{
		if(nNumBombsLeft <= 0)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible = false;
		}
		InitMegaBombSlots(nNumBombsLeft);
		DisableSlowMotion(false, false);
		if(GameSettings.ControlType != GameSettings.EControlType.JOYSTICK)
		{
			StartCoroutine(EnableCanShowSlowMotion(_DisableSlowMotionAfterMegaBombPressed));
		}
	}
	/// <summary>
	/// Stores the flags that EnableSlowMotion reads. When weapons go off, all three buttons are
	/// hidden, except the shield button when the cause is an EMP.
	/// </summary>
	void EvWeaponsActivated(bool activated, bool emp)
	{
		m_bWeaponActivated = activated;
		m_bHitByEMP = emp;
		if(m_bWeaponActivated == false)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible = false;
			if(m_bHitByEMP == false)
				_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible = false;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = false;
		}
	}
	void EvCollectedMegaBomb(BonusMegaBomb coBonus)
	{
		InitMegaBombSlots(SaveGame.CollectedNumMegaBomb);
	}
	void EvCollectedEnergyShield(BonusEnergyShield coBonus)
	{
		InitEnergyShieldSlots(SaveGame.CollectedNumEnergyShield);
	}
	/// <summary>
	/// The laser slots are refreshed only when the ship has a laser equipped.
	/// </summary>
	void EvCollectedLaser(BonusLaser coBonus)
	{
		if(Player.singleton.EquippedLaser())
			InitLaserSlots(SaveGame.CollectedNumLaser);
	}
	/// <summary>
	/// Raises the next event and disables the button so it cannot be used twice. In tournament
	/// stages the stage points are also reported as the tournament score.
	/// </summary>
	void EvBtnCollectPressed()
	{
		if(EventBtnNextPressed != null)
		{
			EventBtnNextPressed();
		}
		_BtnNext._GameObjectDisabled = null;
        _BtnNext.Enabled = false;
        TSingleton<SfxManager>.singleton.Play(SfxCollectStars);
		if(GameSettings.IsSelectedTournamentStage)
		{
            TSingleton<IDGameCenterWrapper>.singleton.ReportTournamentScore(Stage.singleton.Points);
		}
	}
	/// <summary>
	/// Stops pending EnableCanShowSlowMotion coroutines so they cannot reopen the overlay. It then
	/// shows the result's next button and star count, turns the joystick off and resets the screen
	/// fade to its default time.
	/// </summary>
	void EvGameCompleted()
	{
		StopAllCoroutines();
		DisableSlowMotion(false, false);

		_BtnNext.Visible = true;
        _TextNumStarsCollected.text = Stage.singleton._Stats_StarsCollected.ToString();
		if(m_bCanShowJoystick)
		{
			_Joystick.Disable();
			m_bCanShowJoystick = false;
		}
        TSingleton<FadeScreen>.singleton.SetFadeTime(TSingleton<FadeScreen>.singleton.DefaultFadeTime);
	}
	/// <summary>
	/// Same teardown as EvGameCompleted; it also clears every fire-rate slot to inactive.
	/// </summary>
	void EvGameOver()
	{
		StopAllCoroutines();
		DisableSlowMotion(false, false);
		_BtnNext.Visible = true;
        _TextNumStarsCollected.text = Stage.singleton._Stats_StarsCollected.ToString();
		if(m_bCanShowJoystick)
		{
			_Joystick.Disable();
			m_bCanShowJoystick = false;
		}
		InitFireRateSlots(0);
        TSingleton<FadeScreen>.singleton.SetFadeTime(TSingleton<FadeScreen>.singleton.DefaultFadeTime);
	}

    /// <summary>
    /// Shows the star count doubled when the stars multiplier purchase is active, so 12 stars
    /// display as 24.
    /// </summary>
    void UpdateTxtCollectedStars()
    {
        if (BillingManager.IAPStarsMultiplier)
        {
            _TextNumStarsCollected.text = (Stage.singleton._Stats_StarsCollected*2).ToString();
        }
    }
    /// <summary>
    /// When the collect animation ends, the x2 badge is shown or hidden to match the multiplier
    /// purchase.
    /// </summary>
    void EvEndAnimBtnCollect()
    {
        _CoinsMultiplierX2.SetActive(BillingManager.IAPStarsMultiplier);
    }

	/// <summary>
	/// Undoes EvBtnPausePressed: restores the 0.1 slow-motion target, allows the overlay again and
	/// shows the pause button. In joystick mode play resumes at full speed straight away.
	/// </summary>
	void EvDialogPauseBtnResumePressed()
	{
		m_fPauseTimeScale = .1f;
		CanShowSlowMotion = true;
		_BtnPause.Visible = true;
		if(GameSettings.ControlType == GameSettings.EControlType.JOYSTICK)
			DisableSlowMotion(false, false);
	}
	
	void EvDelayedGameCompletedStarted()
	{
		DisableSlowMotion(false, false);
		CanShowSlowMotion = false;
	}
	
	/// <summary>
	/// Refreshes the star text and then fills the slots of every button set. Each Init call reads
	/// m_nSelectedSetBtnsPowerUp, so the loop points it at each set in turn and finally resets it
	/// to set 0.
	/// </summary>
	void EvBtnStartStagePressed()
	{
		EvCollectedStar(null, SaveGame.CurrentNumCollectedStars);
		
		for(int n = 0; n < _PowerUpBtnsSet.Length; ++n)
		{
			m_nSelectedSetBtnsPowerUp = n;
			InitLaserSlots(SaveGame.CollectedNumLaser);
			InitEnergyShieldSlots(SaveGame.CollectedNumEnergyShield);
			InitMegaBombSlots(SaveGame.CollectedNumMegaBomb);
		}
		InitFireRateSlots(TSingleton<CardsManager>.singleton.NumExtraFirerates);
		m_nSelectedSetBtnsPowerUp = 0;
	}
	
	/// <summary>
	/// Converts the ship's world position to the GUI camera's space. On the right half of the
	/// screen, x is capped so the buttons keep a full _BtnPowerUpWidth from the right edge when a
	/// mega-bomb is available, or half of it when only the laser is. The left half applies the same
	/// limits from the left edge for the shield and the laser. The root's own z is kept.
	/// </summary>
	void UpdateBtnsPowerUpPosition()
	{
		Vector3 vPosPlayerInScreen = Camera.main.WorldToScreenPoint(Player.singleton.Position);
		Vector3 vPos = m_COGUICamera.ScreenToWorldPoint(vPosPlayerInScreen);
		if(vPosPlayerInScreen.x >= ScreenManager.Width/2)
		{
			if(SaveGame.CollectedNumMegaBomb > 0 || _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible)	
			{
				float fMaxX = m_COGUICamera.ScreenToWorldPoint(new Vector3(ScreenManager.Width, 0, m_COGUICamera.nearClipPlane)).x;
				fMaxX -= _BtnPowerUpWidth;
				if(vPos.x > fMaxX)
				{
					vPos.x = fMaxX;
				}
			}
			else if(SaveGame.CollectedNumLaser > 0 || _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible)
			{
				float fMaxX = m_COGUICamera.ScreenToWorldPoint(new Vector3(ScreenManager.Width, 0, m_COGUICamera.nearClipPlane)).x;
				fMaxX -= _BtnPowerUpWidth/2;
				if(vPos.x > fMaxX)
				{
					vPos.x = fMaxX;
				}
			}
		}
		else 
		{
			if(SaveGame.CollectedNumEnergyShield > 0 || _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible)
			{
				float fMinX = m_COGUICamera.ScreenToWorldPoint(new Vector3(0, 0, m_COGUICamera.nearClipPlane)).x;
				fMinX += _BtnPowerUpWidth;
				if(vPos.x < fMinX)
				{
					vPos.x = fMinX;
				}
			}
			else if(SaveGame.CollectedNumLaser > 0 || _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible)
			{
				float fMinX = m_COGUICamera.ScreenToWorldPoint(new Vector3(0, 0, m_COGUICamera.nearClipPlane)).x;
				fMinX += _BtnPowerUpWidth/2;
				if(vPos.x < fMinX)
				{
					vPos.x = fMinX;
				}
			}
		}
		
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._PowerUpBtnsRoot.position = new Vector3(vPos.x, vPos.y, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._PowerUpBtnsRoot.position.z);			
	}
	
	/// <summary>
	/// Picks the button set from the ship's screen fraction. With the default thresholds, set 1 is
	/// chosen when the ship is in the left tenth or the top tenth of the screen, and set 0
	/// otherwise, so at least two sets must exist. Only the chosen set's root stays active.
	/// </summary>
	void UpdateBtnsPowerUpOrientation()
	{
		Vector3 vPosPlayerInScreen = Camera.main.WorldToScreenPoint(Player.singleton.Position);
		float fPercentWidth = (vPosPlayerInScreen.x/ScreenManager.Width);
		float fPercentHeight = vPosPlayerInScreen.y/ScreenManager.Height;
		
		if(fPercentWidth <= _MinMaxWidthHeightBtnsSet.x)
		{
			if(fPercentHeight <= _MinMaxWidthHeightBtnsSet.z)
			{
				m_nSelectedSetBtnsPowerUp = 1;
			}
			else if(fPercentHeight >= _MinMaxWidthHeightBtnsSet.w)
			{
				m_nSelectedSetBtnsPowerUp = 1;
			}
			else
			{
				m_nSelectedSetBtnsPowerUp = 1;
			}
		}
		else if(fPercentWidth >= _MinMaxWidthHeightBtnsSet.y)
		{
			if(fPercentHeight <= _MinMaxWidthHeightBtnsSet.z)
			{
				m_nSelectedSetBtnsPowerUp = 0;
			}
			else if(fPercentHeight >= _MinMaxWidthHeightBtnsSet.w)
			{
				m_nSelectedSetBtnsPowerUp = 1;
			}
			else
			{
				m_nSelectedSetBtnsPowerUp = 0;
			}
		}
		else
		{
			if(fPercentHeight <= _MinMaxWidthHeightBtnsSet.z)
			{
				m_nSelectedSetBtnsPowerUp = 0;
			}
			else if(fPercentHeight >= _MinMaxWidthHeightBtnsSet.w)
			{
				m_nSelectedSetBtnsPowerUp = 1;
			}
			else
			{
				m_nSelectedSetBtnsPowerUp = 0;
			}
		}
		
		for(int n = 0; n < _PowerUpBtnsSet.Length; ++n)
		{
			_PowerUpBtnsSet[n]._PowerUpBtnsRoot.gameObject.SetActive(n == m_nSelectedSetBtnsPowerUp);
		}
	}
	
	/// <summary>
	/// The Conditional attribute removes calls to this method outside editor builds.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void DebugUpdate()
	{
		if(Input.GetKeyDown(KeyCode.Alpha4))
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = true;
		}

	}
	
	/// <summary>
	/// Editor context-menu helper that wires each set from its root's children by name. Every bar
	/// child must be named with its prefix and an index from 0 to childCount-1; a missing name
	/// makes FindChild return null and the following .renderer access throws.
	/// </summary>
	[ContextMenu("Init PowerUps Btns")]
	public void InitPowerUpBtnsSet()
	{
		for(int n = 0; n < _PowerUpBtnsSet.Length; ++n)
		{
			_PowerUpBtnsSet[n]._BtnLaser = _PowerUpBtnsSet[n]._PowerUpBtnsRoot.transform.FindChild("BtnLaser").GetComponent<TButton>();
			_PowerUpBtnsSet[n]._RendererBtnLaserCircle = _PowerUpBtnsSet[n]._BtnLaser.transform.FindChild("Circle").renderer;
			_PowerUpBtnsSet[n]._RendererBtnLaser = _PowerUpBtnsSet[n]._BtnLaser.transform.FindChild("Icon").renderer;
			
			_PowerUpBtnsSet[n]._BtnMegaBomb = _PowerUpBtnsSet[n]._PowerUpBtnsRoot.transform.FindChild("BtnMagaBomb").GetComponent<TButton>();
			_PowerUpBtnsSet[n]._RendererBtnMegaBombCircle = _PowerUpBtnsSet[n]._BtnMegaBomb.transform.FindChild("Circle").renderer;
			_PowerUpBtnsSet[n]._RendererBtnMegaBomb = _PowerUpBtnsSet[n]._BtnMegaBomb.transform.FindChild("Icon").renderer;
			
			_PowerUpBtnsSet[n]._BtnEnergyShield = _PowerUpBtnsSet[n]._PowerUpBtnsRoot.transform.FindChild("BtnEnergyShield").GetComponent<TButton>();
			_PowerUpBtnsSet[n]._RendererBtnEnergyShieldCircle = _PowerUpBtnsSet[n]._BtnEnergyShield.transform.FindChild("Circle").renderer;
			_PowerUpBtnsSet[n]._RendererBtnEnergyShield = _PowerUpBtnsSet[n]._BtnEnergyShield.transform.FindChild("Icon").renderer;
			
			_PowerUpBtnsSet[n]._ShipInfo = _PowerUpBtnsSet[n]._PowerUpBtnsRoot.transform.FindChild("ShipInfo").GetComponent<DialogFadeInOut>();
			_PowerUpBtnsSet[n]._ShipInfoHealthPercent = _PowerUpBtnsSet[n]._ShipInfo.transform.FindChild("HealthPercent").GetComponent<TextMesh>();
			
			
			Transform coBarLaser = _PowerUpBtnsSet[n]._BtnLaser.transform.FindChild("bar");
			_PowerUpBtnsSet[n]._LaserSlots = new Renderer[coBarLaser.childCount];
			for(int i = 0; i < coBarLaser.childCount; ++i)
			{
				_PowerUpBtnsSet[n]._LaserSlots[i] = coBarLaser.FindChild("lbar_" + i).renderer;
			}
			
			coBarLaser = _PowerUpBtnsSet[n]._BtnEnergyShield.transform.FindChild("bar");
			_PowerUpBtnsSet[n]._EnergyShieldSlots = new Renderer[coBarLaser.childCount];
			for(int i = 0; i < coBarLaser.childCount; ++i)
			{
				_PowerUpBtnsSet[n]._EnergyShieldSlots[i] = coBarLaser.FindChild("sbar_" + i).renderer;
			}
			
			coBarLaser = _PowerUpBtnsSet[n]._BtnMegaBomb.transform.FindChild("bar");
			_PowerUpBtnsSet[n]._MegaBombSlots = new Renderer[coBarLaser.childCount];
			for(int i = 0; i < coBarLaser.childCount; ++i)
			{
				_PowerUpBtnsSet[n]._MegaBombSlots[i] = coBarLaser.FindChild("bbar_" + i).renderer;
			}
			
		}
	}
	/// <summary>
	/// Plays the overlay clip backwards (negative pitch) from the 1-second mark when it is hiding a
	/// visible overlay. It then hides the fade, pause button, mega-bomb button and ship info, and
	/// sets the laser and shield buttons to the given flags. Finally it stops all fire-rate blinks
	/// and restores the fire-rate fade's normal active time.
	/// </summary>
	void DisableSlowMotion(bool bBtnLaserVisible, bool bBtnEnergyShieldVisible)
	{
		if(_FadePause.Visible && audio != null)
		{
			audio.pitch = -Mathf.Abs(audio.pitch);
			if(audio.time >= 1 || audio.isPlaying == false)
			{
				audio.Play();
				audio.time = 1;
			}
		}
		
		_FadePause.Visible = false;
		if(EventPauseFadeVisible != null)
			EventPauseFadeVisible(false);
		
		_BtnPause.Visible = false;
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible = false;
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = bBtnLaserVisible;
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible = bBtnEnergyShieldVisible;
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfo.Visible = false;
		
		_FadeFirerate.CurrentActiveTime = _FadeFirerate._ActiveTime;
		for(int n = 0; n < _FireRateSlots.Length; ++n)
		{
			_FireRateSlots[n]._BlinkRenderer.Stop();
		}
		_FadeFirerate.Visible = false;
	}
	
	/// <summary>
	/// Does nothing while CanShowSlowMotion is false. Otherwise it plays the clip forwards from 0
	/// if the overlay was hidden, places and fills the chosen button set, and shows the fade, pause
	/// button, fire-rate row and ship info. With weapons active, each button shows only when its
	/// count is above 0 and is coloured by its active state; with weapons off the buttons are
	/// hidden, keeping the shield button after an EMP.
	/// </summary>
	void EnableSlowMotion()
	{
		if(CanShowSlowMotion == false)
			return;
		
		if(_FadePause.Visible == false && audio != null)
		{
			audio.pitch = Mathf.Abs(audio.pitch);
			audio.Play();
			audio.time = 0;
		}
		
		UpdateBtnsPowerUpOrientation();
		UpdateBtnsPowerUpPosition();
		InitLaserSlots(SaveGame.CollectedNumLaser);
		InitEnergyShieldSlots(SaveGame.CollectedNumEnergyShield);
		InitMegaBombSlots(SaveGame.CollectedNumMegaBomb);
		
		// The current health is shown first. The handler is then removed before it is added, so
		// repeated calls leave exactly one subscription.
		EvPlayerHealthChanged(Player.singleton.Shield01());
		Player.EventHealthChanged -= EvPlayerHealthChanged;
		Player.EventHealthChanged += EvPlayerHealthChanged;
		_FadePause.Visible = true;
		if(EventPauseFadeVisible != null)
			EventPauseFadeVisible(true);
		_BtnPause.Visible = true;
		// float.MaxValue is set while the overlay is up; DisableSlowMotion puts the configured
		// _ActiveTime back.
		_FadeFirerate.CurrentActiveTime = float.MaxValue;
		_FadeFirerate.Visible = true;
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfo.Visible = true;
		if(m_bWeaponActivated == true)
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible = SaveGame.CollectedNumMegaBomb > 0;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible = SaveGame.CollectedNumEnergyShield > 0;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = SaveGame.CollectedNumLaser > 0;
			
			if(SaveGame.CollectedNumEnergyShield > 0)
			{
				if(m_bEnergyShieldActivated == false)
				{
					SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldNotActive, _ColorCircleNotActive, _ColorLineNotActive);
				}
				else
				{
					SetPowerUpShieldColor(m_nSelectedSetBtnsPowerUp, _ColorEnergyShieldActive, _ColorCircleActive, _ColorLineActive);
				}
			}
			if(SaveGame.CollectedNumLaser > 0)
			{
				if(m_bLaserActivated)
				{
					SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserActive, _ColorCircleActive, _ColorLineActive);
				}
				else
				{
					SetPowerUpLaserColor(m_nSelectedSetBtnsPowerUp, _ColorLaserNotActive, _ColorCircleNotActive, _ColorLineNotActive);
				}
			}
		}
		else
		{
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnMegaBomb.Visible = false;
			if(m_bHitByEMP == false)
				_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible = false;
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = false;
		}
		
	}
	/// <summary>
	/// Shows health as a whole percent rounded up, so 0.234 displays "24%". Values at or below 0.25
	/// take the first colour branch, and the text's current alpha is kept in either branch.
	/// </summary>
	void EvPlayerHealthChanged(float fPercent)
	{
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.text = Mathf.CeilToInt(fPercent*100) + "%";
		if(fPercent <= .25)
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color = new Color(255, 0, 0, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color.a);
		else
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color = new Color(255, 255, 255, _PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfoHealthPercent.color.a);
	}
	/// <summary>
	/// Hides the ship info and disables this component, which stops Update from driving timeScale
	/// and volume.
	/// </summary>
	void EvQuitStage()
	{
		_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._ShipInfo.Visible = false;
		enabled = false;
	}
	/// <summary>
	/// Called when a laser is used again; hides the button once the saved count reaches 0.
	/// </summary>
	void EvLaserReused(Weapon_Laser coLaser)
	{
		if(SaveGame.CollectedNumLaser == 0)
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnLaser.Visible = false;
	}
	/// <summary>
	/// Same as EvLaserReused, for the energy shield.
	/// </summary>
	void EvEnergyShieldReused()
	{
		if(SaveGame.CollectedNumEnergyShield == 0)
			_PowerUpBtnsSet[m_nSelectedSetBtnsPowerUp]._BtnEnergyShield.Visible = false;
	}
	/// <summary>
	/// Gamepad and axis events are handled only while this dialog has focus. EvLostFocus removes
	/// them again and OnDestroy removes them once more.
	/// </summary>
	public override void EvGotFocus()
	{
		base.EvGotFocus();
		m_bGotFocus = true;
		GameInput.EventAxisUpdated += EvAxisUpdated;
		GameInput.EventGamePadConnected += EvGamePadConnected;
		GameInput.EventGamePadDisconnected += EvGamePadDisconnected;
		GameInput.EventGamePadActivated += EvGamePadActivated;
		GameInput.EventGamePadDeactivated += EvGamePadDeactivated;
	}
	public override void EvLostFocus()
	{
		base.EvLostFocus();
		m_bGotFocus = false;
		GameInput.EventAxisUpdated -= EvAxisUpdated;
		GameInput.EventGamePadConnected -= EvGamePadConnected;
		GameInput.EventGamePadDisconnected -= EvGamePadDisconnected;
		GameInput.EventGamePadActivated -= EvGamePadActivated;
		GameInput.EventGamePadDeactivated -= EvGamePadDeactivated;
	}
	/// <summary>
	/// Any stick movement cancels slow motion, as a touch on empty space does.
	/// </summary>
	void EvAxisUpdated(float fHorizonta, float fVertical, bool bMoved)
	{
		if(bMoved == true)
		{
			DisableSlowMotion(false, false);
		}
	}
	void EvGamePadConnected()
	{
		EtceteraAndroid.showToast("GamePad Connected!", true);
	}
	void EvGamePadDisconnected()
	{
		EtceteraAndroid.showToast("GamePad Disconnected!", true);
	}
	/// <summary>
	/// A gamepad becoming the active input closes the overlay.
	/// </summary>
	void EvGamePadActivated()
	{
		DisableSlowMotion(false, false);
	}
	void EvGamePadDeactivated()
	{
	}
	/// <summary>
	/// Buttons act only while the player may enter slow motion. A maps to laser, X to shield and Y
	/// raises the mega-bomb event directly, all with touch ID -1. Start behaves like Escape, and L1
	/// or R1 toggle the overlay.
	/// </summary>
	public override void EvGamePadButtonPressed(GameInput.EGamePadButton eButton)
	{
		if(Player.singleton.CanShowSlowMotion())
		{
			switch(eButton)
			{
			case GameInput.EGamePadButton.ButtonA:
				EvBtnLaserPressed(-1);
				break;
			case GameInput.EGamePadButton.ButtonX:
				EvBtnEnergyShieldPressed(-1);
				break;
			case GameInput.EGamePadButton.ButtonY:
				EventBtnMegaBombPressed(-1);
				break;
			case GameInput.EGamePadButton.ButtonB:
				break;
			case GameInput.EGamePadButton.ButtonStart:
				EvKeyESCPressed();
				break;
			case GameInput.EGamePadButton.ButtonL1:
			case GameInput.EGamePadButton.ButtonR1:
				if(_FadePause.Visible == true)
				{
					DisableSlowMotion(false, false);
				}
				else
				{
					EnableSlowMotion();
				}
				break;
			}
		}
	}
	/// <summary>
	/// Releases the laser or shield held by a gamepad press, using -1 as the touch ID so it matches
	/// the latch set on press.
	/// </summary>
	public override void EvGamePadButtonReleased(GameInput.EGamePadButton eButton)
	{
		if(Player.singleton.CanShowSlowMotion())
		{
			switch(eButton)
			{
			case GameInput.EGamePadButton.ButtonA:
				EvBtnLaserUp(-1);
				break;
			case GameInput.EGamePadButton.ButtonX:
				EvBtnEnergyShieldUp(-1);
				break;
			case GameInput.EGamePadButton.ButtonY:
				break;
			case GameInput.EGamePadButton.ButtonB:
				break;
			}
		}			
	}
	/// <summary>
	/// Blocks the overlay for fDelay scaled seconds, then allows it again and reopens it at once if
	/// no finger is down and the player may enter slow motion. StopAllCoroutines in the end-of-game
	/// handlers cancels a pending run.
	/// </summary>
	IEnumerator EnableCanShowSlowMotion(float fDelay)
	{
		CanShowSlowMotion = false;
		yield return new WaitForSeconds(fDelay);
		CanShowSlowMotion = true;
		if(GameInput.NumTouchPressed == 0)
		{
			if(Player.singleton.CanShowSlowMotion())
			EnableSlowMotion();
		}
	}
	
	
	/// <summary>
	/// The next button stays disabled while a collected card is shown and is enabled again when
	/// EvShowingCollectedCardCompleted runs.
	/// </summary>
	void EvStartShowingCollectedCard()
	{
		_BtnNext.Enabled = false;
	}
	void EvShowingCollectedCardCompleted()
	{
		_BtnNext.Enabled = true;
	}
}
