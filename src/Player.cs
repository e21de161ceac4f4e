/*
 * Drives the player's ship as a singleton MonoBehaviour: each Update switches on a state field to
 * pick one movement routine (fly-in hover, start, free flight, revive, fly-out, debug sweep). Game
 * events are subscribed in Awake and removed in OnDestroy, and RegisterInput swaps in the
 * GameInput handlers for the current control type. Input handlers only write m_vMoveTarget and
 * m_vMoveTargetOffset. The state routines then move the transform toward their sum, clamped to the
 * camera view, and step the RK4 integrator whose value rolls ShipModel. Damage flows through
 * TakeDamage into the clamped Shield property, and reaching zero runs the destroy, bonus-drop and
 * revive sequence. Weapon prefabs are spawned per slot in Awake and later activated and powered
 * from SaveGame upgrade levels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Only the last Player to run Awake is reachable through singleton; the static
/// CleanupCollectedUpgrades uses it when one exists.
/// </summary>
public class Player : MonoBehaviour {
	// singleton instance
	public static Player singleton  = null;

	// For debugging purposes - the ship can't be hit when debugging
	public bool god_mode                                    = false;

	/// <summary>
	/// ShipModel is the child that gets rolled by the tilt, while the root transform is what gets
	/// moved, so roll and position stay independent.
	/// </summary>
	public Transform ShipModel;
	public Transform AnimHelper;

	public WeaponPlayer DefaultWeapon;
	public int DefaultWeaponLevel;
	
	/// <summary>
	/// Inspector pair: Awake instantiates each slot's weapon prefab at the pivot's position and
	/// rotation and parents it to that pivot, so the weapon follows it.
	/// </summary>
	[System.Serializable]
	public class PlayerWeaponSlot{
		public WeaponPlayer _WeaponPrefab;
		public Transform _Pivot;
	}
	public PlayerWeaponSlot[] WeaponSlots;

	/// <summary>
	/// These events are static, so UI and other systems listen without a reference to the ship;
	/// EventHealthChanged carries the shield fraction 0..1, not the raw value.
	/// </summary>
	public static event System.Action<float>            EventHealthChanged;
	public static event System.Action                   EventPlayerDestroyed;
	public static event System.Action                   EventShipTookDamage;
	/// <summary>
	/// EventStarCollected passes the star and the saved total, read after the increment.
	/// </summary>
	public static event System.Action<BonusStar, int>   EventStarCollected;
	public static event System.Action                   EventEndAnimFlyIntoStage;
	/// <summary>
	/// EventWeaponsActivated carries the requested enable flag and the emp flag, raised before
	/// Stage's own weapon switch can override the request.
	/// </summary>
	public static event System.Action<bool, bool>       EventWeaponsActivated;
	/// <summary>
	/// Raised instead of reducing Shield when the energy shield absorbs a hit, along with the
	/// damage position.
	/// </summary>
	public static event System.Action<ShipEquipment_EnergyShield, Vector3> EventEnergyShieldPreventedDamage;
	public static event System.Action<eWeaponType>      EventFireRateChanged;

	public GameObject KillPrefab;
	public GameObject MalfunctionFX; //!< Particle effect shown when the player looses weapon control
	public ParticleSystem EngineFx;

	/// Shield property
	public int StartStageNumStars { get { return m_nStartStageNumStars; } }
	/// <summary>
	/// Setting Shield clamps to 0..CurrentMaxShield, notifies listeners with the fraction and picks
	/// a damage material; writing m_fCurrentShield directly skips all three. Example: with max 11,
	/// Shield = 14 stores 11 and reports 1.
	/// </summary>
	public float Shield
	{//!< Current shield value. Possibly to be changed for health.
		set
		{
			m_fCurrentShield = Mathf.Clamp(value, 0, m_fCurrentMaxShield);
			// Trigger Player UI updates
			if(EventHealthChanged != null) { EventHealthChanged(m_fCurrentShield / m_fCurrentMaxShield); }
			SetDamageMaterial(1f - Shield01());
		}
		get { return m_fCurrentShield; }
	}
	/// <summary>
	/// Fraction of max shield; with max 11 and shield 8.25 it returns 0.75.
	/// </summary>
	public float Shield01() { return m_fCurrentShield / m_fCurrentMaxShield; }

	public float         _BaseShield;
	public float         _BaseSpeed;  //!< Default speed.

	/// <summary>
	/// World position, whereas all movement code writes localPosition. ColliderPosition and
	/// SqrColliderRadius are recomputed at the end of each Update from _ShipCollider.
	/// </summary>
	public Vector3       Position { get { return m_COTransform.position; } } //!< Real ship position (transform.position)
	public Vector3       ColliderPosition { get { return m_vColliderPosition; } }
	public float         SqrColliderRadius { get { return m_fSqrColliderRadius; } }

	/// <summary>
	/// Maps height to fly-in progress: |y| of 5 or more gives 0, y = 2.5 gives 0.5, and y = 0 gives
	/// 1.
	/// </summary>
	public float FlyingIntoNormalizedTime { get { return 1f - Mathf.Clamp01(Mathf.Abs(Position.y) / 5f); } }
	public bool IsFlying { get { return m_eState == EState.FLYING; } }
	public bool IsFlyingInto { get { return m_eState == EState.FLYING_INTO; } }
	public bool IsFlyingIntoExit { get { return m_eState == EState.FLYING_INTO_EXIT; } }

	/// <summary>
	/// Update switches on these. FLYING_START runs UpdateFlyingIntoExit, and NOT_ACTIVE, PAUSE and
	/// DESTROYED move nothing.
	/// </summary>
	protected enum EState {
		NOT_ACTIVE= 0,
		FLYING_INTO = 1,
		FLYING_START = 2,
		FLYING = 3,
		REVIVING = 4,
		DESTROYED = 5,
		FLAYING_OUT = 6,
		DEBUG_MODE = 7,
		PAUSE = 8,
		FLYING_INTO_EXIT = 9,
	}
	public float CurrentMaxShield { get { return m_fCurrentMaxShield; } }
	/// <summary>
	/// Starts at 11 together with m_fCurrentShield; InitShipEquipment overwrites both with the
	/// shield equipment's Energy.
	/// </summary>
	protected float m_fCurrentMaxShield = 11;

	public SphereCollider _ShipCollider;
	/// <summary>
	/// SmoothDamp time used by the start, free-flight and fly-out routines.
	/// </summary>
	public float AccelerationTime = 0.2f;
	public float _JoystickSpeed = 1f;
	/// <summary>
	/// Awake scales this by the screen factor into m_fSpaceshipTouchOffset, the largest Z lift
	/// applied to plain-touch targets.
	/// </summary>
	public float _SpaceshipTouchOffset = 0.4f;

	public GameObject _MagnetPrefab;
	public GameObject _EnergyShieldPrefab;
	public GameObject _ShieldPrefab;
	public GameObject _MegaBombPrefab;

	/// <summary>
	/// SetDamageMaterial replaces this renderer's material. InitWeaponsAndShield replaces
	/// _DamageMaterials with four materials loaded from Resources.
	/// </summary>
	public Renderer _DamageRenderer;
	public Material[] _DamageMaterials;

	/// <summary>
	/// When _BezStrzelania is true, EnableWeapons returns before doing anything, including raising
	/// its event.
	/// </summary>
	[HideInInspector]
	public bool _BezStrzelania=false;

	/// <summary>
	/// UpdateReviving counts this down, and the ship returns to FLYING once it reaches zero.
	/// </summary>
	[HideInInspector]
	public float m_fReviveTimer;
	/// <summary>
	/// -1 means no touch is steering; only one touch ID steers at a time.
	/// </summary>
	protected int m_nSteerTouchID                           = -1;

	/// <summary>
	/// Set by EnableInvincibilty and checked in TakeDamage after the energy shield check.
	/// </summary>
	private bool invincibility = false;

	protected EState            m_eState                    = EState.NOT_ACTIVE;
	protected float             m_fCurrentShield            = 11;
	protected float             m_fCurrentSpeed             = 6;
	protected int               m_nStartStageNumStars       = -1;
	/// <summary>
	/// Collider radius restored when the energy shield deactivates; it is recaptured from
	/// _ShipCollider each time a shield instance is created.
	/// </summary>
	protected float             m_fInitSphereColliderRadius = 0.32f;

	/// <summary>
	/// Where input wants the ship, relative to the camera pivot; the flight routines move toward
	/// this plus m_vMoveTargetOffset.
	/// </summary>
	protected Vector3           m_vMoveTarget;
	protected Transform         m_COTransform;
	protected Animation         m_COAnimation;
	protected ShipEquipment_Magnet m_COMagnet;
	protected ShipEquipment_EnergyShield m_COEnergyShield;
	protected ShipEquipment_Shield m_COShield;
	/// <summary>
	/// Keeps relative-touch steering from snapping the ship under the finger, and also holds the Z
	/// lift set for plain touch control.
	/// </summary>
	protected Vector3           m_vMoveTargetOffset                 = new Vector3(0, 0, 0);
	/// <summary>
	/// Last joystick vector, read by UpdateFlying for tilt, because the joystick path does not use
	/// the SmoothDamp velocity.
	/// </summary>
	protected Vector3           m_vLastJoystickInput                = Vector3.zero;
	protected Camera            m_CameraMain                = null;
	/// <summary>
	/// Added to the Z of the fly-in hover target.
	/// </summary>
	protected float             m_fFlyingIntoOffset = -1f;

	/// <summary>
	/// Builds everything the event handlers rely on (weapons, flash, laser reference) before any
	/// stage event can arrive. Unless _BezStrzelania is already set, the closing
	/// EnableWeapons(false) reads Stage.singleton, so a Stage must already exist.
	/// </summary>
	protected virtual void Awake() {
		singleton = this;

		m_COAnimation               = animation;
		// Input stays inactive until BeginFlying turns it on.
		GameInput.IsActive          = false;
		m_COTransform               = transform;
		m_CameraMain                = Camera.main;
		
		float ScreenW = ScreenManager.ScreenWidth;
		float ScreenH = ScreenManager.ScreenHeight;

		float ratio     = 0.75f;
		// Screen factor, traced for a 1024x768 screen at 132 DPI outside landscape mode: ratio
		// starts at 0.75 / (1024/768) = 0.5625.
		ratio           /= GameSettings.LandscapeMode ? ScreenH / ScreenW : ScreenW / ScreenH;
		float currentDPI = ScreenManager.ScreenDPI;
		if(currentDPI <= 0) currentDPI = 94.34f; //!< Default DPI for iPhone
		// Diagonal in pixels divided by DPI: sqrt(1024² + 768²) = 1280, and 1280 / 132 ≈ 9.70.
		float eqRes    = Mathf.Sqrt(ScreenW * ScreenW + ScreenH * ScreenH) / currentDPI;
		// Continuing the trace: 9.7 / 9.70 / 0.5625 ≈ 1.78. A larger diagonal at the same DPI
		// gives a smaller factor.
		ratio           = 9.7f / eqRes / ratio;
		// Height of the band where the touch lift fades, capped at 0.25 of the screen; a factor of
		// 1.78 gives 0.25 / 1.78 ≈ 0.14, and any factor below 1 keeps the cap.
		m_fHideShipMargin = Mathf.Min(0.25f, 0.25f / ratio);
		
		// Spaceship is floating above ground, so we have to adjust touch
		m_fSpaceshipTouchOffset = _SpaceshipTouchOffset * ratio;

		// Each slot's weapon is keyed by its type, so two slots with the same type make Add throw.
		// Later code indexes this dictionary for SingleShot, DoubleShot, Missile, Laser and
		// MegaBomb without checking.
		weapons_dictionary = new Dictionary<eWeaponType, WeaponPlayer>();
		weapons_list = new List<WeaponPlayer>();
		
		// Spawned weapons start with the GameObject inactive and the component disabled.
		// InitWeaponsAndShield later activates the equipped ones, and EnableWeapons toggles the
		// components.
		for(int i=0;i<WeaponSlots.Length;i++){
			WeaponPlayer new_weapon     = (WeaponPlayer)Instantiate(WeaponSlots[i]._WeaponPrefab, WeaponSlots[i]._Pivot.position, WeaponSlots[i]._Pivot.rotation);
			new_weapon.transform.parent = WeaponSlots[i]._Pivot;
			weapons_dictionary.Add(new_weapon.type, new_weapon);
			weapons_list.Add(new_weapon);
			// Disabling them each by one for more optimal initialization
			new_weapon.gameObject.SetActive(false);
			new_weapon.enabled = false;
		}
		// Initialize weapon laser - very important!
		weapon_laser   = (Weapon_Laser)weapons_dictionary[eWeaponType.Laser];
		// Only the laser object is reactivated here; the lookup throws without a Laser slot, and
		// the cast throws if that slot holds another weapon class.
		weapon_laser.gameObject.SetActive(true);		

		// First assign base values to current ones
		m_fCurrentSpeed = _BaseSpeed;		

		enemy_layer                 = GameSettings.EnemyLayer;

		// FlashHit must sit on the same GameObject, because TakeDamage and ReviveShip call it
		// without a null check; Debug.Break pauses the editor when it is missing.
		flash                       = GetComponent<FlashHit>();
		if(flash == null){
			Debug.Log("pojazd "+name+" nie ma flasha!!");
			Debug.Break();
		}
		// Star count at stage start, exposed as StartStageNumStars.
		m_nStartStageNumStars       = SaveGame.CurrentNumCollectedStars;
		// Register events
		Stage.EventGameOver         += new System.Action(EvGameOver);
		// Static event subscriptions keep calling these handlers while the GameObject is inactive,
		// until OnDestroy removes the same delegates.
		Stage.EventGameCompleted    += new System.Action(EvGameCompleted);
		Stage.EventStartGame        += new System.Action(EvStartGame);
		Stage.EventQuitGame         += new System.Action(EvQuitGame);
		Weapon_Laser.EventLaserStarted      += new System.Action<Weapon_Laser>(EvLaserStarted);
		Weapon_Laser.EventLaserStopped      += new System.Action<Weapon_Laser>(EvLaserStopped);
		ShipEquipment_EnergyShield.EventActivated += new System.Action(EvEnergyShieldActivated);
		ShipEquipment_EnergyShield.EventDeactivated += new System.Action(EvEnergyShieldDeactivated);
		
		Bonus.EventCollected                += new System.Action<Bonus>(EvCollectedBonus);
		BonusShield.EventShieldCollected    += new System.Action<BonusShield>(EvCollectedShield);
		BonusStar.EventStarCollected        += new System.Action<BonusStar>(EvCollectedStar);
		BonusSingleShot.EventSingleShotCollected      += new System.Action<BonusSingleShot>(EvSingleShotCollected);
		BonusEnergyShield.EventEnergyShieldCollected += new System.Action<BonusEnergyShield>(EvCollectedEnergyShield);
		BonusMissile.EventMissileCollected += new System.Action<BonusMissile>(EvMissileCollected);
		
		DialogGamePanel.EventBtnEnergyShieldPressed += new System.Action<int>(EvBtnEnergyShieldPressed);
		DialogGamePanel.EventBtnLaserPressed += new System.Action<int>(EvBtnlaserPressed);
		GameSettings.EventControlTypeChanged += new System.Action<GameSettings.EControlType>(EvControlTypeChanged);
		GameInput.EventGamePadConnected += new System.Action(EvGamePadConnected);
		GameInput.EventGamePadDisconnected += new System.Action(EvGamePadDisconnected);

		ground_plane = new Plane(Vector3.up, Vector3.zero);
		// This is the field this.ratio, not the local above: the tilt gain used by UpdateFlying.
		// Since m_fCurrentSpeed was just set to _BaseSpeed, the speed ratio is 1, InverseLerp(0.1,
		// 1.2, 1) ≈ 0.818, and Lerp(2, 28, 0.182) ≈ 6.73.
		this.ratio = Mathf.InverseLerp(0.1f, 1.2f, m_fCurrentSpeed / _BaseSpeed);
		this.ratio = Mathf.Lerp(2, 28, (1 - this.ratio));
		
		// Leaves every spawned weapon component disabled and raises EventWeaponsActivated(false,
		// false).
		EnableWeapons(false);

		// k is set once here; each state routine sets b before stepping the integrator.
		integrator.k = 50f;

		// CHEATS/GODMODE
		if (!Application.isEditor) god_mode = false;
		// God mode set in the inspector is cleared outside the editor, but GameSettings.GodMode
		// turns it on in any build.
		if (GameSettings.GodMode) god_mode = true;

		// The ship begins in the fly-in hover; EvStartGame starts the timed move to FLYING.
		m_eState = EState.FLYING_INTO;
	}

	void OnEnable() {
		LoadCollectedUpgrades();
	}

	/// <summary>
	/// Saves the SingleShot and Missile fire-rate levels to secure prefs; this also runs when
	/// EvGameOver or EvQuitGame deactivate the object.
	/// </summary>
	void OnDisable() {
		// store current state for re-entry.
		StoreCollectedUpgrades();
	}

	/// <summary>
	/// Removes the delegates added in Awake. C# delegate equality compares method and target, so
	/// the new wrappers remove the original subscriptions.
	/// </summary>
	protected virtual void OnDestroy() {
		Stage.EventGameOver         -= new System.Action(EvGameOver);
		Stage.EventGameCompleted    -= new System.Action(EvGameCompleted);
		Stage.EventStartGame        -= new System.Action(EvStartGame);
		Stage.EventQuitGame         -= new System.Action(EvQuitGame);
		Weapon_Laser.EventLaserStarted      -= new System.Action<Weapon_Laser>(EvLaserStarted);
		Weapon_Laser.EventLaserStopped      -= new System.Action<Weapon_Laser>(EvLaserStopped);
		ShipEquipment_EnergyShield.EventActivated -= new System.Action(EvEnergyShieldActivated);
		ShipEquipment_EnergyShield.EventDeactivated -= new System.Action(EvEnergyShieldDeactivated);
		
		BonusStar.EventStarCollected        -= new System.Action<BonusStar>(EvCollectedStar);
		BonusSingleShot.EventSingleShotCollected      -= new System.Action<BonusSingleShot>(EvSingleShotCollected);
		BonusMissile.EventMissileCollected      -= new System.Action<BonusMissile>(EvMissileCollected);
		Bonus.EventCollected                -= new System.Action<Bonus>(EvCollectedBonus);
		BonusShield.EventShieldCollected    -= new System.Action<BonusShield>(EvCollectedShield);
		BonusEnergyShield.EventEnergyShieldCollected -= new System.Action<BonusEnergyShield>(EvCollectedEnergyShield);
		
		DialogGamePanel.EventBtnEnergyShieldPressed -= new System.Action<int>(EvBtnEnergyShieldPressed);
		DialogGamePanel.EventBtnLaserPressed -= new System.Action<int>(EvBtnlaserPressed);
		GameSettings.EventControlTypeChanged -= new System.Action<GameSettings.EControlType>(EvControlTypeChanged);
		GameInput.EventGamePadConnected -= new System.Action(EvGamePadConnected);
		GameInput.EventGamePadDisconnected -= new System.Action(EvGamePadDisconnected);
		m_nSteerTouchID = -1;
		
		UnregisterInput();
	}

	/// <summary>
	/// Start runs after the Awake of every object loaded with the scene, so the weapons and the
	/// laser reference exist when their activation and power are set.
	/// </summary>
	void Start() {
		InitWeaponsAndShield();
	}

	/// <summary>
	/// Debug keys are polled every frame in every state. A steering touch is dropped when no finger
	/// and no mouse button remain, so the next touch-down can take steering.
	/// </summary>
	void Update() {
		Debug_Update();
		// Reset the touchID
		if( Input.touchCount == 0 && m_nSteerTouchID >= 0 && !Input.GetMouseButton(0) ) m_nSteerTouchID = -1;

		switch (m_eState)
		{
		case EState.NOT_ACTIVE:
			break;
		case EState.FLYING_INTO:
			UpdateFlyingInto();
			break;
		case EState.FLYING_START:
			UpdateFlyingIntoExit();
			break;
		case EState.FLYING:
			UpdateFlying();
			break;
		case EState.PAUSE:
			break;
		case EState.REVIVING:
			UpdateReviving();
			break;
		case EState.DESTROYED:
			UpdateDestroyed();
			break;
		case EState.FLAYING_OUT:
			UpdateFlyingOut();
			break;
		case EState.DEBUG_MODE:
			UpdateFlyingDebug();
			break;
		}

		// Cached after the state routine has moved the ship, so it reflects this frame: the
		// collider center is rotated into world space and added to the world position.
		m_vColliderPosition = m_COTransform.position + m_COTransform.rotation * _ShipCollider.center;
		m_fSqrColliderRadius = _ShipCollider.radius * _ShipCollider.radius;
	}

	/// Updates debugging mode.
	void UpdateFlyingDebug() {
		// Sweeps x between -3.5 and 3.5 at 2 units per second, 3.5 seconds each way, with y at 0
		// and z at -1.
		m_COTransform.localPosition = new Vector3(Mathf.PingPong(Time.time * 2, 7) - 3.5f, 0f, -1f);
	}

	/// <summary>
	/// Shared by every state routine; its value becomes przechyl and the roll of ShipModel.
	/// </summary>
	private RK4 integrator = new RK4();
	/// <summary>
	/// Hover while flying in: the target wanders on summed sines around y = 5, so
	/// FlyingIntoNormalizedTime stays near 0 in this state.
	/// </summary>
	void UpdateFlyingInto() {
		float time2 = Time.time * 0.9f;
		// X wander: two sines weighted 0.6 and 0.4, scaled by a slow envelope of 0.2 + sin(0.1t)
		// and then by 0.3, so it stays within about ±0.36.
		m_vMoveTarget.x = (
			Mathf.Sin(1f + time2 * 0.3f) * 0.6f +
			Mathf.Sin(5f + time2 * 1.4f) * 0.4f
			) *
			(0.2f + Mathf.Sin(time2 * 0.1f)) * 0.3f;
		// Z wander stays within ±0.06 around m_fFlyingIntoOffset.
		m_vMoveTarget.z = (
			Mathf.Sin(3f + time2 * 1.3f) * 0.3f +
			Mathf.Sin(2f + time2 * 0.7568f) * 0.3f
			) * 0.1f + m_fFlyingIntoOffset;
		// Height 5 ± 0.15.
		m_vMoveTarget.y = 5f + Mathf.Sin(1f + time2 * 0.3f) * 0.5f * 0.3f;

		// The value is read before this frame's integrator step, so roll uses last frame's result.
		// Its negation is stored as the x velocity handed to the SmoothDamp in FLYING_START.
		przechyl			= integrator.getValue();
		current_velocity.x	= -przechyl;
		// Each frame covers a fraction 2·deltaTime of the remaining distance, about 3.3% at 60
		// fps.
		Vector3 pos			= Vector3.Lerp(m_COTransform.localPosition, m_vMoveTarget + m_vMoveTargetOffset, 2f * Time.deltaTime);

		// The integrator target grows with the horizontal gap between ship and wandering target,
		// times 400.
		integrator.setTarget((m_COTransform.localPosition.x - m_vMoveTarget.x) * 400f);
		integrator.b		= 5f;
		integrator.Update(Time.deltaTime);

		// Roll is clamped to ±50 degrees about Z.
		Quaternion rot		= Quaternion.AngleAxis(Mathf.Clamp(przechyl, -50f, 50f), Vector3.forward);
		m_COTransform.localPosition  = pos;
		ShipModel.localRotation      = rot;
	}

	/// <summary>
	/// Runs in FLYING_START: the tilt is driven back to zero while the ship eases from the hover to
	/// the clamped move target.
	/// </summary>
	void UpdateFlyingIntoExit() {
		integrator.b		= 5f;
		integrator.setTarget(0f);
		integrator.Update(Time.deltaTime);
		przechyl			= integrator.getValue();
		Quaternion rot		= Quaternion.AngleAxis(Mathf.Clamp(przechyl, -50f, 50f), Vector3.forward);

		// Max speed is m_fCurrentSpeed·60·deltaTime: with speed 6 that is 6 units per second at 60
		// fps and 12 at 30 fps.
		m_COTransform.localPosition = Vector3.SmoothDamp(
			m_COTransform.localPosition,
			ClampScenePosition(m_vMoveTarget + m_vMoveTargetOffset),
			ref current_velocity,
			AccelerationTime,
			m_fCurrentSpeed * 60f * Time.deltaTime
			);

		ShipModel.localRotation      = rot;
	}

	/// <summary>
	/// Touch modes follow the clamped target with SmoothDamp and tilt from the resulting x velocity
	/// times the Awake gain. Joystick mode snaps to the clamped target and tilts from the stick
	/// instead.
	/// </summary>
	void UpdateFlying() {
		if (GameSettings.ControlType != GameSettings.EControlType.JOYSTICK) {
			integrator.b		= 5f;
			// Example: an x velocity of 0.5 with gain 6.73 sets a target of about 3.4.
			integrator.setTarget(current_velocity.x * ratio);
			integrator.Update(Time.deltaTime);
			przechyl			= integrator.getValue();

			m_COTransform.localPosition = Vector3.SmoothDamp(m_COTransform.localPosition, ClampScenePosition(m_vMoveTarget + m_vMoveTargetOffset), ref current_velocity, AccelerationTime, m_fCurrentSpeed * 60f * Time.deltaTime);
		} else {
			integrator.b		= 5f;
			integrator.setTarget(m_vLastJoystickInput.x * (m_fCurrentSpeed / _BaseSpeed) * 50f + (bullet_hit_force.x * 1));	// Add a little bit of force when actually taking fire :)
			integrator.Update(Time.deltaTime);
			przechyl			= integrator.getValue();

			// No offset is added and current_velocity is not written here, so it keeps whatever
			// value the last SmoothDamp left.
			m_COTransform.localPosition = ClampScenePosition(m_vMoveTarget);
		}
		
		// Roll uses -przechyl here, the opposite sign to the fly-in routine.
		Quaternion rot = Quaternion.AngleAxis(Mathf.Clamp(-przechyl, -50f, 50f), Vector3.forward);
		// Engine particle speed follows forward velocity: z velocity 0 gives factor 0.5 and -1.0,
		// z = 1 gives -1.5, and z = -1 gives -0.5.
		float factor = Mathf.InverseLerp(-1, 1, -current_velocity.z);
		EngineFx.startSpeed = Mathf.Lerp(-1.5f, -0.5f, factor);

		ShipModel.localRotation = rot;
	}

	/// <summary>
	/// Flies normally while counting down. TakeDamage ignores hits outside FLYING, so the shield
	/// cannot drop during this period.
	/// </summary>
	void UpdateReviving() {
		// If timer is expired we back to game
		m_fReviveTimer -= Time.deltaTime;
		if (m_fReviveTimer <= 0){
			m_eState = EState.FLYING;
		}
		UpdateFlying();
	}

	void UpdateDestroyed() {
	}

	/// <summary>
	/// Fly-out after stage completion: EvGameCompleted pushed the target 20 units forward, the
	/// target is not clamped to the view, and input is already unregistered.
	/// </summary>
	void UpdateFlyingOut() {
		// time2 wraps every 20 seconds of game time.
		float time2 = Mathf.Repeat(Time.time * 0.5f, 10);
		// Damping wobbles between about 3.5 and 6.5 with Perlin noise sampled along the diagonal.
		integrator.b		= 5f + (Mathf.PerlinNoise(time2, time2) - 0.5f) * 3f;
		integrator.setTarget(0f);
		integrator.Update(Time.deltaTime);

		przechyl			= integrator.getValue();
		Vector3 pos			= Vector3.SmoothDamp(m_COTransform.localPosition, m_vMoveTarget + m_vMoveTargetOffset, ref current_velocity, AccelerationTime, m_fCurrentSpeed * 60f * Time.deltaTime);
		Quaternion rot		= Quaternion.AngleAxis(Mathf.Clamp(-przechyl, -50f, 50f), Vector3.forward);
		float factor		= Mathf.InverseLerp(-1, 1, -current_velocity.z);
		EngineFx.startSpeed = Mathf.Lerp(-1.5f, -0.5f, factor);

		m_COTransform.localPosition = pos;
		ShipModel.localRotation      = rot;
	}

	/// <summary>
	/// Debug hotkeys, polled from Update in every build.
	/// </summary>
	void Debug_Update() {
		// Turning God mode on or off
		if( Input.GetKeyUp(KeyCode.H) )
		{
			// H is ignored during the fly-in hover. Otherwise it flips god mode, enters DEBUG_MODE
			// (the sideways sweep) and maxes the saved upgrades without reapplying them to the
			// weapons.
			if (m_eState == EState.FLYING_INTO) return;

			god_mode    = !god_mode;
			m_eState    = EState.DEBUG_MODE;
			SaveGame.UpgradeLevelShield = UpgradeManager._MaxUpgradeShieldLvl;
			SaveGame.UpgradeLevelSingleShotFrequency = UpgradeManager._MaxUpgradeSingleShotLvl;
			SaveGame.UpgradeLevelDoubleShotFrequency = UpgradeManager._MaxUpgradeDoubleShotLvl;
			SaveGame.UpgradeLevelMissileShotFrequency = UpgradeManager._MaxUpgradeMissileLvl;
			SaveGame.UpgradeLevelLaserEnergy = UpgradeManager._MaxUpgradeLaserLvl;
			SaveGame.UpgradeLevelEnergyShield = UpgradeManager._MaxUpgradeEnergyShieldLvl;
			SaveGame.UpgradeLevelMegaBomb = UpgradeManager._MaxUpgradeMegaBombLvl;	SaveGame.CollectedNumMegaBomb = TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb;

			Time.timeScale	= 1f;

		}

		// G flips god mode only.
		if( Input.GetKeyDown(KeyCode.G) ) god_mode = !god_mode;
		
		// M maxes every saved upgrade and collected count, then reapplies weapon state. Shield and
		// magnet equipment are not rebuilt, because InitShipEquipment is not called.
		if(Input.GetKeyDown(KeyCode.M)){
			
			// Set max weapons
			SaveGame.UpgradeLevelShield = UpgradeManager._MaxUpgradeShieldLvl;
			SaveGame.UpgradeLevelSingleShotFrequency = UpgradeManager._MaxUpgradeSingleShotLvl;
			SaveGame.UpgradeLevelDoubleShotFrequency = UpgradeManager._MaxUpgradeDoubleShotLvl;
			SaveGame.UpgradeLevelMissileShotFrequency = UpgradeManager._MaxUpgradeMissileLvl;
			SaveGame.UpgradeLevelLaserEnergy = UpgradeManager._MaxUpgradeLaserLvl;
			SaveGame.UpgradeLevelEnergyShield = UpgradeManager._MaxUpgradeEnergyShieldLvl;	SaveGame.CollectedNumEnergyShield = TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield;
			SaveGame.UpgradeLevelMagnet = UpgradeManager._MaxUpgradeMagnetLvl;
			SaveGame.UpgradeLevelMegaBomb = UpgradeManager._MaxUpgradeMegaBombLvl; SaveGame.CollectedNumMegaBomb = TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb;
			InitWeaponsAndShield();
		}

		// N sets every upgrade and count to 0, which still counts as equipped, because the
		// Equipped checks test >= 0.
		if(Input.GetKeyDown(KeyCode.N)){
			// Reset every upgrade to the base level
			SaveGame.UpgradeLevelShield = 0;
			SaveGame.UpgradeLevelSingleShotFrequency = 0;
			SaveGame.UpgradeLevelDoubleShotFrequency = 0;
			SaveGame.UpgradeLevelMissileShotFrequency = 0;
			SaveGame.UpgradeLevelLaserEnergy = 0;
			SaveGame.UpgradeLevelEnergyShield = 0;	SaveGame.CollectedNumEnergyShield = 0;
			SaveGame.UpgradeLevelMagnet = 0;
			SaveGame.UpgradeLevelMegaBomb = 0; SaveGame.CollectedNumMegaBomb = 0;
			InitWeaponsAndShield();
		}

		// C toggles an existing magnet and does nothing without one.
		if(Input.GetKeyDown(KeyCode.C)){
			if(m_COMagnet){
				if(m_COMagnet.IsActive){
					m_COMagnet.Deactivate();
				} else {
					m_COMagnet.Activate();
				}
			}
		}

		// S creates the energy shield if needed and records the collider radius before any
		// activation, so deactivation can restore it. It then maxes the saved level and activates
		// the shield.
		if(Input.GetKeyDown(KeyCode.S)){
			if(!m_COEnergyShield){
				m_COEnergyShield = ((GameObject)Instantiate(_EnergyShieldPrefab)).GetComponent<ShipEquipment_EnergyShield>();
				m_COEnergyShield.transform.parent = m_COTransform;
				m_COEnergyShield.transform.localPosition = new Vector3(0,0,0);
				
				// Assign init radius
				m_fInitSphereColliderRadius           = _ShipCollider.radius;
			}
			SaveGame.UpgradeLevelEnergyShield = UpgradeManager._MaxUpgradeEnergyShieldLvl;	SaveGame.CollectedNumEnergyShield = TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield;
			m_COEnergyShield.SetUpgradeLvl(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield);
			m_COEnergyShield.Activate();
		}

	}

	/// <summary>
	/// Sets the laser level, then reapplies every weapon's power and activation.
	/// </summary>
	public void DebugLaser(int level){
		SaveGame.UpgradeLevelLaserEnergy = level;
		InitWeaponsAndShield();
	}

	/// <summary>
	/// Rebuilds equipment first, so the shield maximum and energy shield exist before the weapons
	/// are reinitialised.
	/// </summary>
	public void DebugWeaponsInit(){
		InitShipEquipment();
		InitWeaponsAndShield();
	}

	void OnDrawGizmos() {
	}

	//--------------------------------------------------------------------------------------------------------------------
	public void TakeDamage(float dmg, Vector3 vDamagePos)
	{
		// The steps run in a fixed order: any positive damage plays the hit flash, the energy
		// shield absorbs the hit next, and only then are god mode, invincibility and the FLYING
		// state checked. Zero or negative damage does nothing.
		if( dmg > 0 )
		{
			flash.FlashOnce(0.1f);

			if(m_bEnergyShieldEnabled){
				if(EventEnergyShieldPreventedDamage != null) EventEnergyShieldPreventedDamage(m_COEnergyShield, vDamagePos);
				return;
			}

			if (god_mode || invincibility || m_eState != EState.FLYING) return;
			// Goes through the setter, so the value clamps at 0 and the UI and damage material
			// update; with 2 shield left, 5 damage stores 0 and destroys the ship.
			Shield -= dmg;

			// Launch event
			if(EventShipTookDamage != null) EventShipTookDamage();

			if (Shield <= 0)
				EvShipDestroyed();
		}
	}

	//--------------------------------------------------------------------------------------------------------------------
	public void TakeBulletDamage( Bullet bullet )
	{
		// A null bullet is ignored; otherwise its damage and RealPosition go to TakeDamage.
		if( bullet != null )
		{
			TakeDamage(bullet.Damage, bullet.RealPosition);
		}
	}

	/// <summary>
	/// Phase 0..1 picks a material by rounding across the array. With four materials, a shield at
	/// 75% gives phase 0.25 and 3·0.25 = 0.75, which rounds to index 1. Phase must stay within 0..1
	/// to keep the index in range.
	/// </summary>
	private void SetDamageMaterial(float phase){
		if (_DamageRenderer){
			_DamageRenderer.material = _DamageMaterials [Mathf.RoundToInt ((_DamageMaterials.Length-1) * phase)];
		}
	}

	//--------------------------------------------------------------------------------------------------------------------
	public IEnumerator ReviveShip(float fDelayTime, float fReviveTime)
	{
		// State and timer are set before the delay, and UpdateReviving counts down during it. With
		// delay 1 and revive time 3, the ship reappears at 1 s and can be damaged again from 3 s.
		m_fReviveTimer              = fReviveTime;
		m_eState                    = EState.REVIVING;
		if(fDelayTime > 0){
			yield return new WaitForSeconds(fDelayTime);
		}
		flash.FlashPeriod(0.1f, 2f);
		ShipModel.gameObject.SetActive(true);
		_ShipCollider.enabled       = true;

		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(EquippedDoubleShot());
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(true);
		Shield = m_fCurrentMaxShield;
	}

	// ----------------------------------------------------------f----------------------------------------------------------
	private void EvShipDestroyed()
	{
		// Hides the ship and its collider, stops the laser, spawns the kill effect and drops
		// collected bonuses before announcing the death.
		Stage.singleton._Stats_ShipTookDamage = true;
		m_eState                    = EState.DESTROYED;
		ShipModel.gameObject.SetActive(false);
		_ShipCollider.enabled       = false;
		CameraFX.Shake(CameraFX.ShakeType.Big, Position);
		
		if(weapon_laser.IsFiring) weapon_laser.Stop();
		Instantiate(KillPrefab, m_COTransform.position, Quaternion.identity);
		
		// Weapon loosing
		LooseWeapons();
		
		if(EventPlayerDestroyed != null) EventPlayerDestroyed();
		
		// ReviveShip runs synchronously up to its first yield, so the positive delay lets the
		// SetActive(false) calls below run before it reactivates the primaries. With no lives left
		// the state stays DESTROYED, where Update moves nothing.
		if(Stage.singleton.Lifes > 0){
			m_eState = EState.REVIVING;
			StartCoroutine(ReviveShip(1f, 3f));
		}

		// Turn off weapons
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(false);
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(false);

	}

	// ----------------------------------------------------------f----------------------------------------------------------
	private void UpgradeWeaponPrimary() {
		// Upgrade all firerates for this
		weapons_dictionary[eWeaponType.DoubleShot].UpgradeFireRate();
		// A collected single-shot bonus raises the fire rate of both primaries.
		weapons_dictionary[eWeaponType.SingleShot].UpgradeFireRate();
	}

	/// <summary>
	/// The missile fire rate rises only while the missile weapon object is active; otherwise the
	/// pickup leaves its level unchanged.
	/// </summary>
	private void UpgradeWeaponMissile() {
		WeaponPlayer missileWeapon = weapons_dictionary[eWeaponType.Missile];
		if(missileWeapon.gameObject.activeSelf){
			missileWeapon.UpgradeFireRate();
		} 
	}

	// ----------------------------------------------------------f----------------------------------------------------------
	public WeaponPlayer GetWeaponOfType(eWeaponType type) {
		// Throws KeyNotFoundException for a type with no weapon slot.
		return weapons_dictionary[type];
	}

	//--------------------------------------------------------------------------------------------------------------------
	public void DisableInvincibilty()
	{
		invincibility               = false;
	}

	// ----------------------------------------------------------f----------------------------------------------------------
	public void EnableInvincibilty()
	{
		invincibility               = true;
	}
	
	// ----------------------------------------------------------f----------------------------------------------------------
	public void DisableWeapons() {
		EnableWeapons (false, false);
	}

	//--------------------------------------------------------------------------------------------------------------------
	public void EnableWeapons() {
		EnableWeapons(true, false);
	}

	//--------------------------------------------------------------------------------------------------------------------
	public void EnableWeapons(bool enable, bool emp = false)
	{
		if (_BezStrzelania) return;
		// Listeners see the requested flag before Stage.singleton._EnableWeapons can override it,
		// so the event can report true while the weapons stay off.
		if(EventWeaponsActivated != null) EventWeaponsActivated(enable, emp);
		enable &= Stage.singleton._EnableWeapons;

		// If weapons should stop firng also weaon lser should stop firing
		if( !enable && weapon_laser.IsFiring )
			weapon_laser.Stop();

		// Enable other weapons
		for(int i=0;i<weapons_list.Count;i++){
			// Toggles only the components' enabled flag. Which weapon objects are active is set by
			// InitWeaponsAndShield, the laser events, death and revive.
			Weapon temp_weapon = weapons_list[i];
			temp_weapon.enabled = enable;
		}

		// The malfunction effect follows emp both ways, so any call with emp false hides it; emp
		// true also shows a radio avatar.
		if(MalfunctionFX) MalfunctionFX.SetActive(emp);

		if (emp) {
			RadioAvatarManager.singleton.ShowAvatar(16, null, null);
		}
	}

	// ----------------------------------------------------------f----------------------------------------------------------
	private void LooseWeapons() {
		// Always loose primary weapon booster
		int big_upgrad_level = weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel;
		// Drops one single-shot bonus per primary level plus one, using the higher of the
		// SingleShot and DoubleShot levels. Levels 2 and 1 drop 3, and a cleared level of -1 drops
		// none.
		int small_upgrad_level = weapons_dictionary[eWeaponType.DoubleShot].FireRateUpgradeLevel;
		int max_upgrade_level = Mathf.Max(big_upgrad_level, small_upgrad_level);

		
		// Loose always the max value of trippers
		for (int i = 0; i < max_upgrade_level + 1; i++) {
			BonusManager.singleton.putBonus(eBonusType.WeaponSingleShoot, Position, true, 0.1f, false);
		}

		// Special weapons
		max_upgrade_level = weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel;
		for (int i = 0; i < max_upgrade_level + 1; i++) {
			BonusManager.singleton.putBonus(eBonusType.WeaponMissile, Position, true, 0.1f, false);
		}

		// The other collectables drop at most one bonus each, when their saved count is positive,
		// and a collected card is dropped and hidden. CleanupCollectedUpgrades runs last, after
		// the levels have been read.
		if(SaveGame.CollectedNumEnergyShield > 0){
			BonusManager.singleton.putBonus(eBonusType.EnergyShield, Position, true, 0.1f, false);
		}
		if(SaveGame.CollectedNumLaser > 0){
			BonusManager.singleton.putBonus(eBonusType.WeaponLaser, Position, true, 0.1f, false);
		}
		if(SaveGame.CollectedNumMegaBomb > 0){
			BonusManager.singleton.putBonus(eBonusType.MegaBomb, Position, true, 0.1f, false);
		}
		if (TSingleton<CardsManager>.singleton.IsCardCollected) {
			BonusManager.singleton.putBonus(eBonusType.Card, Position, true, 0.1f, false);
			TSingleton<CardsManager>.singleton.ShowCard (false);
		}

		// also clean up everything
		CleanupCollectedUpgrades();
	}

	// ----------------------------------------------------------f----------------------------------------------------------
	public void OnTriggerStay(Collider other) {
		// Hit by an enemy
		if( other.gameObject.layer == enemy_layer && other.attachedRigidbody )
		{
			// Contact damage is scaled by deltaTime, so it applies per second while the colliders
			// overlap: enemy damage 1 costs the ship 30 per second, 0.5 per frame at 60 fps.
			Enemy enemy = other.attachedRigidbody.gameObject.GetComponent<Enemy>();
			if(!(enemy == null)) {
				float shipDamage = enemy.damage * 30 * Time.deltaTime;
				TakeDamage(shipDamage, enemy.Position);

				// The enemy takes 90 per second, or 10000 per second while the energy shield is
				// up.
				float enemyDamage = (m_bEnergyShieldEnabled ? 10000 : 90) * Time.deltaTime;
				enemy.TakeDamage(enemyDamage);

				// If ship kill the enemy with energy shield this means that only energy shield kill this enemy... <true> - for achievements check!
				if(enemy.IsDestroyed && m_bEnergyShieldEnabled){
					enemy.IsDestroyedByEnergyShield = true;
				}	
			}
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------
	protected virtual void EvGameOver()
	{
		// Game over: the state routines stop, weapons turn off, input is dropped, and deactivation
		// triggers OnDisable's save.
		m_eState = EState.NOT_ACTIVE;
		EnableWeapons(false);
		gameObject.SetActive(false);
		UnregisterInput();
		m_nSteerTouchID = -1;
	}

	//--------------------------------------------------------------------------------------------------------------------
	protected virtual void EvGameCompleted()
	{
		// Stage completed: the ship becomes invulnerable with no collider, weapons turn off and
		// input is dropped. The target, pushed 20 units forward, drives UpdateFlyingOut.
		EnableInvincibilty();
		_ShipCollider.enabled = false;
		m_eState = EState.FLAYING_OUT;
		EnableWeapons(false);
		m_vMoveTarget += Vector3.forward * 20;
		
		UnregisterInput();
		m_nSteerTouchID = -1;
	}

	
	//--------------------------------------------------------------------------------------------------------------------
	protected virtual void EvStartGame()
	{
		// Laser power is the saved level over the global maximum, so level 3 of 6 gives 0.5.
		weapons_dictionary[eWeaponType.Laser].setPower((float)SaveGame.UpgradeLevelLaserEnergy / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
		
		InitShipEquipment();

		// Relative touch registers one second later in _DelayedFlyingStart; the other control
		// types register now.
		if( GameSettings.ControlType != GameSettings.EControlType.RELATIVE_TOUCH )
			RegisterInput();

		enabled                 = true;
		current_velocity = Vector3.zero;
		// Timeline: FLYING_START after 1 s, then FLYING after 2 s via BeginFlying.
		Invoke("_DelayedFlyingStart", 1f);

		int numExtraFirerates = TSingleton<CardsManager>.singleton.NumExtraFirerates;
		// Cards grant starting fire-rate levels: 2 extra fire rates set both primaries to level 1,
		// which GetSingleShotFireRate reports as 2.
		if (numExtraFirerates > 0) {
			weapons_dictionary[eWeaponType.DoubleShot].FireRateUpgradeLevel = (numExtraFirerates - 1);
			weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel = (numExtraFirerates - 1);
		}
	}

	//--------------------------------------------------------------------------------------------------------------------
	void _DelayedFlyingStart(){
		if( GameSettings.ControlType == GameSettings.EControlType.RELATIVE_TOUCH )
			RegisterInput();

		m_eState                = EState.FLYING_START;
		Invoke("BeginFlying", 1f);
	}

	//--------------------------------------------------------------------------------------------------------------------
	void BeginFlying(){
		// Weapons are enabled unless the selected stage is 0 or the loaded level is named Stage_0.
		// Input then becomes active and listeners learn that the fly-in has ended.
		m_eState                = EState.FLYING;
		if(GameSettings.SelectedStage != 0 && Application.loadedLevelName != "Stage_0") EnableWeapons(true);
		GameInput.IsActive      = true;
		if(EventEndAnimFlyIntoStage != null) EventEndAnimFlyIntoStage();
	}
	//--------------------------------------------------------------------------------------------------------------------
	void _BeginFlyingEnabelWeapons(){
		EnableWeapons(true);
	}
	
	//--------------------------------------------------------------------------------------------------------------------
	protected virtual void EvQuitGame()
	{
		// Quitting drops input and deactivates the object without changing state or weapons.
		UnregisterInput();
		m_nSteerTouchID = -1;
		gameObject.SetActive(false);
	}

	//--------------------------------------------------------------------------------------------------------------------
	private Vector3 ClampScenePosition(Vector3 vScenePosition) {
		// Rotates the target into world space around the camera pivot, lets GameCamera clamp it,
		// then rotates it back into the pivot-relative frame it came in.
		Vector3 vPivot              = GameCamera.singleton.PivotPosition;
		Vector3 vClampedScenePos    = GameCamera.singleton.ClampScreenPosition(GameCamera.singleton.Rotation * vScenePosition + vPivot);
		
		return GameCamera.singleton.InverseRotation * (vClampedScenePos - vPivot);
	}
	
	//--------------------------------------------------------------------------------------------------------------------
	private bool GetMainPlanePosition(Vector2 vScreenPosition, out Vector3 vScenePosition)
	{
		// Projects a screen point onto the y = 0 plane and, for plain touch control, sets a Z lift
		// that fades out near the top and bottom edges.
		Ray ray = m_CameraMain.ScreenPointToRay(vScreenPosition);

		float fMargin = 1f;
		float fScreenHeight = Screen.height;
		// fMargin is 1 in the middle and falls linearly to 0 at each edge inside the band: screen
		// height 1000 and margin 0.14 give a 140-pixel band, so y = 70 gives 0.5 and half the
		// lift.
		if(vScreenPosition.y < fScreenHeight * m_fHideShipMargin) fMargin = vScreenPosition.y / (fScreenHeight * m_fHideShipMargin);
		else if(vScreenPosition.y > fScreenHeight * (1 - m_fHideShipMargin)) fMargin = (fScreenHeight - vScreenPosition.y) / (fScreenHeight * m_fHideShipMargin);

		// Spaceship is floating above ground, so we have to adjust touch
		if( GameSettings.ControlType == GameSettings.EControlType.TOUCH )
			m_vMoveTargetOffset.z = Mathf.Lerp(0f, m_fSpaceshipTouchOffset, fMargin);
		
		Vector3 vRayDir = ray.direction;
		Vector3 vRayOrigin = ray.origin;
		// Ray-plane intersection with y = 0: origin y 10 and direction y -0.5 give t = 20. The
		// method returns true in every case.
		float fT = -vRayOrigin.y / vRayDir.y;
		vScenePosition = vRayOrigin + vRayDir * fT;
		return true;
	}
	
	//--------------------------------------------------------------------------------------------------------------------
	private void EvTouchDown(int nTouchID)
	{
		// A touch is taken only while no touch steers. The target is the ground hit in
		// camera-rotated, pivot-relative space, so the ship heads under the finger plus the Z
		// lift.
		if( m_nSteerTouchID == -1 )
		{
			Vector3 vScenePosition;
			if( GetMainPlanePosition(GameInput.GetPosition(nTouchID), out vScenePosition) ) {
				m_vMoveTarget = GameCamera.singleton.InverseRotation * (vScenePosition - GameCamera.singleton.PivotPosition);
			}
			// Reajestracja ruchu rakiety
			m_nSteerTouchID = nTouchID;
		}
	}

	//--------------------------------------------------------------------------------------------------------------------
	private void EvTouchDownBonusRelative(int nTouchID)
	{
		// Bonus-stage relative touch: the offset is ship minus finger, rotated into camera space
		// with y zeroed, so the ship keeps its distance from the finger instead of jumping to it.
		if( m_nSteerTouchID == -1 )
		{
			Vector3 vScenePosition;
			if( GetMainPlanePosition(GameInput.GetPosition(nTouchID), out vScenePosition) )
			{
				m_vMoveTargetOffset = GameCamera.singleton.InverseRotation * (Position - GameCamera.singleton.PivotPosition - (vScenePosition - GameCamera.singleton.PivotPosition));
				m_vMoveTargetOffset.y = 0;
				m_vMoveTarget = GameCamera.singleton.InverseRotation * (vScenePosition - GameCamera.singleton.PivotPosition);
			}
			// Reajestracja ruchu rakiety
			m_nSteerTouchID = nTouchID;
		}
	}
	/// <summary>
	/// Same as the bonus variant but without camera rotation on the offset or target; the pivot
	/// terms cancel, leaving ship position minus ground hit.
	/// </summary>
	private void EvTouchDownRelative(int nTouchID)
	{
		if( m_nSteerTouchID == -1 )
		{
			Vector3 vScenePosition;
			if( GetMainPlanePosition(GameInput.GetPosition(nTouchID), out vScenePosition) )
			{
				m_vMoveTargetOffset = Position - GameCamera.singleton.PivotPosition - (vScenePosition - GameCamera.singleton.PivotPosition);
				m_vMoveTargetOffset.y = 0;
				m_vMoveTarget = vScenePosition - GameCamera.singleton.PivotPosition;
			}
			// Reajestracja ruchu rakiety
			m_nSteerTouchID = nTouchID;
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------
	private void EvTouchPressed(int nTouchID)
	{
		// Only the steering touch moves the target while it is held.
		Vector3 vScenePosition;
		if( nTouchID == m_nSteerTouchID && GetMainPlanePosition(GameInput.GetPosition(nTouchID), out vScenePosition) )
		{
			// Rotated into camera space, as the touch and bonus-stage down handlers store it; the
			// other relative down handler stores it unrotated.
			m_vMoveTarget = GameCamera.singleton.InverseRotation * (vScenePosition - GameCamera.singleton.PivotPosition);
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------
	private void EvTouchUp(int nTouchID)
	{
		if( nTouchID == m_nSteerTouchID )
		{
			// After release or handover, the target becomes the current position minus the offset.
			// The flight routines add the offset back, so the ship settles where it is rather than
			// where the finger was.
			m_nSteerTouchID = -1;

			// check if we have more touches that we could use
			if (GameInput.touchCount > 1) {
				// Passes steering to the first active touch other than the finger being lifted.
				m_nSteerTouchID = GameInput.GetTouchID(GameInput.GetTouchID(0) == nTouchID ? 1 : 0);
			}

			// zadaj punkt ruchu na podstawie pozycji rakiety i bazowego offsetu
			m_vMoveTarget = ClampScenePosition(m_COTransform.localPosition - m_vMoveTargetOffset);
		}
	}

	//--------------------------------------------------------------------------------------------------------------------
	private void EvInputVectorChanged(float fHorizontal, float fVertical, bool bMoved)
	{
		// bMoved is not read, and the stick's vertical value moves the ship along Z.
		EvInputVectorChanged(new Vector3(fHorizontal, fVertical, 0));
	}

	//--------------------------------------------------------------------------------------------------------------------
	private void EvInputVectorChanged(Vector3 vInputVector)
	{
		// The target sits one frame's travel ahead of the ship: x = 1 with speed 6, _JoystickSpeed
		// 1 and 60 fps puts it 0.1 units to the right.
		m_vMoveTarget = m_COTransform.localPosition + new Vector3(vInputVector.x * m_fCurrentSpeed * _JoystickSpeed * Time.deltaTime, 0, vInputVector.y * _JoystickSpeed * m_fCurrentSpeed * Time.deltaTime);
		m_vLastJoystickInput = vInputVector;
	}

	//--------------------------------------------------------------------------------------------------------------------
	private void EvAxisUpdated(float fVertical, float fHorizontal)
	{
		Vector3 vMoveVector = new Vector3(fHorizontal, 0, fVertical);
		vMoveVector = vMoveVector.normalized * m_fCurrentSpeed;
		m_vMoveTarget = m_COTransform.localPosition + new Vector3(vMoveVector.x * Time.deltaTime, 0, vMoveVector.z * Time.deltaTime);
	}

	//--------------------------------------------------------------------------------------------------------------------
	protected void RegisterInput()
	{
		// Clearing first keeps repeated calls from subscribing a handler twice; removing a handler
		// that was never added does nothing.
		UnregisterInput();
		switch(GameSettings.ControlType)
		{
		case GameSettings.EControlType.TOUCH:
			GameInput.EventTouchDown     += new System.Action<int>(EvTouchDown              );
			GameInput.EventTouchPressed  += new System.Action<int>(EvTouchPressed           );
			GameInput.EventTouchUp       += new System.Action<int>(EvTouchUp                );
			break;
		case GameSettings.EControlType.RELATIVE_TOUCH:
			if(GameSettings.IsSelectedBonusStage) GameInput.EventTouchDown += new System.Action<int>(EvTouchDownBonusRelative);
			else GameInput.EventTouchDown += new System.Action<int>(EvTouchDownRelative);
			GameInput.EventTouchPressed  += new System.Action<int>(EvTouchPressed           );
			GameInput.EventTouchUp       += new System.Action<int>(EvTouchUp                );
			break;
		case GameSettings.EControlType.JOYSTICK:
			GameInput.EventAxisUpdated   += new System.Action<float, float, bool>(EvInputVectorChanged );
			break;
		}
		// Force to register this touch and set move target
		// we only want the first
		if( GameInput.touchCount > 0 ) {
			// A finger already on screen when input is registered is treated as a new touch-down,
			// so it steers at once; joystick mode has no such step.
			switch(GameSettings.ControlType) {
				case GameSettings.EControlType.TOUCH:
					EvTouchDown(GameInput.GetTouchID(0));
					break;
				case GameSettings.EControlType.RELATIVE_TOUCH:
					if(GameSettings.IsSelectedBonusStage) EvTouchDownBonusRelative(GameInput.GetTouchID(0));
					else EvTouchDownRelative(GameInput.GetTouchID(0));
					break;
			}
		} 
	}

	//--------------------------------------------------------------------------------------------------------------------
	private void UnregisterInput()
	{
		// Removes every handler any control type may have added, whichever set was registered.
		GameInput.EventTouchDown     -= new System.Action<int>(EvTouchDown               );
		GameInput.EventTouchDown     -= new System.Action<int>(EvTouchDownRelative       );
		GameInput.EventTouchDown     -= new System.Action<int>(EvTouchDownBonusRelative  );
		GameInput.EventTouchPressed  -= new System.Action<int>(EvTouchPressed            );
		GameInput.EventTouchUp       -= new System.Action<int>(EvTouchUp                 );
		GameInput.EventAxisUpdated   -= new System.Action<float, float, bool>(EvInputVectorChanged );
	}

	//--------------------------------------------------------------------------------------------------------------------
	protected void LaunchStarCollectedEvent(BonusStar coStar, int nCollectedStars)
	{
		if(EventStarCollected != null) EventStarCollected(coStar, nCollectedStars);
	}
	
	//--------------------------------------------------------------------------------------------------------------------
	private void EvControlTypeChanged(GameSettings.EControlType eControlType)
	{
		// The offset from the old mode would otherwise shift the new mode's target.
		m_vMoveTargetOffset = Vector3.zero;
		RegisterInput();
	}

	//--------------------------------------------------------------------------------------------------------------------
	private void EvGamePadConnected()
	{

	}
	
	//--------------------------------------------------------------------------------------------------------------------
	private void EvGamePadDisconnected()
	{
	}

	/// <summary>
	/// The collider grows to the shield's sphere radius, so contact triggers and SqrColliderRadius
	/// use the larger sphere while the shield is up.
	/// </summary>
	private void EvEnergyShieldActivated(){
		m_bEnergyShieldEnabled = true;
		_ShipCollider.radius = m_COEnergyShield.SphereRadius;
	}

	private void EvEnergyShieldDeactivated(){
		// Restores the radius captured when the shield instance was made, or 0.32 if none was
		// captured.
		_ShipCollider.radius = m_fInitSphereColliderRadius;
		m_bEnergyShieldEnabled = false;
	}

	//--------------------------------------------------------------------------------------------------------------------
	private void EvLaserStarted(Weapon_Laser coWeaponLaser)
	{
		// Primary weapons are hidden while the laser fires and restored when it stops, DoubleShot
		// only if equipped.
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(false);
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(false);
	}
	
	//--------------------------------------------------------------------------------------------------------------------
	private void EvLaserStopped(Weapon_Laser coWeaponLaser)
	{
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(EquippedDoubleShot());
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(true);
	}
	
	//--------------------------------------------------------------------------------------------------------------------
	protected virtual void EvCollectedStar(BonusStar coStar)
	{
		// A Star adds 1 (2 with the purchase multiplier) and a Star2x adds 5 (10). Any other type
		// adds nothing but still raises the event with the current total.
		int nCollected = 0;
		if(coStar.Type == eBonusType.Star)
		{
			nCollected = (!BillingManager.IAPStarsMultiplier) ? 1 : 2;
			SaveGame.CurrentNumCollectedStarsNotSafe += nCollected;
			GameStatistics.StarsTotalCollected += nCollected; //!< This is not save of stats
		}
		if(coStar.Type == eBonusType.Star2x)
		{
			nCollected = (!BillingManager.IAPStarsMultiplier) ? 5 : 10;
			SaveGame.CurrentNumCollectedStarsNotSafe += nCollected;
			GameStatistics.StarsTotalCollected += nCollected; //!< This is not save of stats
		}
		LaunchStarCollectedEvent(coStar, SaveGame.CurrentNumCollectedStars);
	}

	//--------------------------------------------------------------------------------------------------------------------
	private void EvSingleShotCollected(BonusSingleShot coSingleShot)
	{
		// Both primaries are upgraded, but listeners are told only about SingleShot.
		UpgradeWeaponPrimary();
		if(EventFireRateChanged != null) EventFireRateChanged(eWeaponType.SingleShot);
	}

	//--------------------------------------------------------------------------------------------------------------------
	private void EvMissileCollected(BonusMissile coMissile)
	{
		UpgradeWeaponMissile();
		if(EventFireRateChanged != null) EventFireRateChanged(eWeaponType.Missile);
	}

	//--------------------------------------------------------------------------------------------------------------------
	private void EvCollectedShield(BonusShield coBonus)
	{
		// Adds through the setter, so the sum clamps: max 11, current 9 and bonus 5 give 11.
		Shield += coBonus.Shields;
	}
	
	//--------------------------------------------------------------------------------------------------------------------
	private void EvCollectedBonus(Bonus coBonus)
	{
	}
	
	//--------------------------------------------------------------------------------------------------------------------
	private void EvCollectedEnergyShield(BonusEnergyShield coBonus){
		// Creates the energy shield on the first pickup, or refreshes its level and count later;
		// it is not activated here.
		if(_EnergyShieldPrefab){
			if(!m_COEnergyShield){
				m_COEnergyShield = ((GameObject)Instantiate(_EnergyShieldPrefab)).GetComponent<ShipEquipment_EnergyShield>();
				m_COEnergyShield.transform.parent = m_COTransform;
				m_COEnergyShield.transform.localPosition = new Vector3(0,0,0);
				m_COEnergyShield.SetUpgradeLvl(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield);

				// Assign init radius
				m_fInitSphereColliderRadius           = _ShipCollider.radius;
			} else {
				// update values only
				m_COEnergyShield.SetUpgradeLvl(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield);
			}
		}
	}

	//-------------------------------------------------------------------------------------------------------------------
	private void EvBtnEnergyShieldPressed(int nTouchID){
		// A non-negative touch ID from the button goes to the plain-touch EvTouchDown in every
		// control mode, which takes it only if no touch steers yet.
		if(nTouchID >= 0) EvTouchDown(nTouchID);
	}

	//-------------------------------------------------------------------------------------------------------------------
	private void EvBtnlaserPressed(int nTouchID){
		if(nTouchID >= 0) EvTouchDown(nTouchID);
	}
	
	//---------------------------------------------f----------------------------------------------------------------------
	protected void UpdateWeapon(eWeaponType weaponType, float fPower)
	{
		// Unlike most lookups here, a missing type is skipped rather than throwing.
		if(weapons_dictionary.ContainsKey(weaponType)) {
			weapons_dictionary[weaponType].setPower(fPower);
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------
	protected virtual void InitWeaponsAndShield() {
		// Speed is base times the y of the global speed multiplier times the card modifier: base
		// 6, multiplier 1.2 and modifier 1 give 7.2.
		m_fCurrentSpeed                                 = _BaseSpeed * TSingleton<GlobalGameData>.singleton._MinMaxSpeedMultipier.y;
		
		m_fCurrentSpeed *= TSingleton<CardsManager>.singleton.ShipSpeedModificator;

		weapons_dictionary[eWeaponType.Missile].gameObject.SetActive(EquippedMissile());
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(EquippedSingleShot());
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(EquippedDoubleShot());
		weapons_dictionary[eWeaponType.MegaBomb].gameObject.SetActive(EquippedMegaBomb());

		// Power is the saved level over the global maximum upgrade value, so level 4 of 8 gives
		// 0.5.
		weapons_dictionary[eWeaponType.SingleShot].setPower((float)SaveGame.UpgradeLevelSingleShotFrequency / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
		weapons_dictionary[eWeaponType.DoubleShot].setPower((float)SaveGame.UpgradeLevelDoubleShotFrequency / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
		weapons_dictionary[eWeaponType.Missile].setPower((float)SaveGame.UpgradeLevelMissileShotFrequency / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
		weapons_dictionary[eWeaponType.Laser].setPower((float)SaveGame.UpgradeLevelLaserEnergy / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
		weapons_dictionary[eWeaponType.MegaBomb].setPower((float)SaveGame.UpgradeLevelMegaBomb / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);

		// Health regen comes from a component added to this GameObject and initialised with this
		// ship and the card's speed.
		if (TSingleton<CardsManager>.singleton.HasHealthRegen) {
			gameObject.AddComponent<ShipEquipment_HealthRegen>().Init(this, TSingleton<CardsManager>.singleton.HealthRegenSpeed);
		}

		// Damage materials come from Resources in one of two sets of four, indexes 0 to 3,
		// replacing the inspector array. The material is reset to index 0 whatever the current
		// shield is.
		if (!TSingleton<CardsManager>.singleton.HasShipExtraTexture) {
			_DamageMaterials = new Material[4];
			for (int i = 0; i < 4; i++) 
				_DamageMaterials [i] = Resources.Load ("PlayerShips/PlayerNormal_Damage" + i) as Material;
			SetDamageMaterial (0f);
		} else {
			_DamageMaterials = new Material[4];
			for (int i = 0; i < 4; i++) 
				_DamageMaterials [i] = Resources.Load ("PlayerShips/PlayerNormalBLACK_Damage" + i) as Material;
			SetDamageMaterial (0f);
		}
	}

	/// <summary>
	/// Each equipped magnet or energy shield replaces any earlier instance with a new child at the
	/// ship's origin. An unequipped one leaves any existing instance in place.
	/// </summary>
	protected virtual void InitShipEquipment(){
		// Upgrade magnet if other magnet exists
		if(EquippedMagnet() && _MagnetPrefab){
			if(m_COMagnet) Destroy(m_COMagnet.gameObject);
			m_COMagnet = ((GameObject)Instantiate(_MagnetPrefab)).GetComponent<ShipEquipment_Magnet>();
			m_COMagnet.transform.parent = m_COTransform;
			m_COMagnet.transform.localPosition = new Vector3(0,0,0);
			m_COMagnet.SetUpgradeLvl(SaveGame.UpgradeLevelMagnet);
			// The magnet is activated immediately; the energy shield below waits for its own
			// activation.
			m_COMagnet.Activate();
		}
		
		// Upgrade energy shield if other upgrade exists
		if(EquippedEnergyShield() && _EnergyShieldPrefab){
			if(m_COEnergyShield) Destroy(m_COEnergyShield.gameObject);
			m_COEnergyShield = ((GameObject)Instantiate(_EnergyShieldPrefab)).GetComponent<ShipEquipment_EnergyShield>();
			m_COEnergyShield.transform.parent = m_COTransform;
			m_COEnergyShield.transform.localPosition = new Vector3(0,0,0);
			m_COEnergyShield.SetUpgradeLvl(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield);
			
			// Assign init radius
			m_fInitSphereColliderRadius           = _ShipCollider.radius;
		}
		
		// Upgrade shield if other upgrade exists
		if(_ShieldPrefab){
			// The shield equipment is created once and only re-levelled afterwards. Its Energy
			// sets current and max shield directly, bypassing the setter, so no health event or
			// material change happens here.
			if(!m_COShield) m_COShield = ((GameObject)Instantiate(_ShieldPrefab)).GetComponent<ShipEquipment_Shield>();
			m_COShield.SetUpgradeLvl(SaveGame.UpgradeLevelShield);
			m_fCurrentShield = m_fCurrentMaxShield = m_COShield.Energy;
		}
	}

	/// <summary>
	/// Static, so it can run without a ship. Prefs are always reset, in-memory levels only when a
	/// singleton with weapons exists, and -1 makes the fire-rate getters report 0.
	/// </summary>
	public static void CleanupCollectedUpgrades() {
		PlayerPrefsWrapper.SetIntSecure("CollectedSSF", -1);
		PlayerPrefsWrapper.SetIntSecure("CollectedMSF", -1);
		if (singleton && singleton.weapons_dictionary != null) {
			if (singleton.weapons_dictionary.ContainsKey(eWeaponType.SingleShot)) {
				singleton.weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel = -1; 
			}
			if (singleton.weapons_dictionary.ContainsKey(eWeaponType.DoubleShot)) {
				singleton.weapons_dictionary[eWeaponType.DoubleShot].FireRateUpgradeLevel = -1; 
			}
			if (singleton.weapons_dictionary.ContainsKey(eWeaponType.Missile)) {
				singleton.weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel = -1;
			}
		}
	}

	/// <summary>
	/// Writes the SingleShot and Missile levels under the same keys that CleanupCollectedUpgrades
	/// resets.
	/// </summary>
	void StoreCollectedUpgrades() {
		PlayerPrefsWrapper.SetIntSecure("CollectedSSF", weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel);
		PlayerPrefsWrapper.SetIntSecure("CollectedMSF", weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel);
	}
	
	void LoadCollectedUpgrades() {
	}

	// data retreival functions
	public int GetSingleShotFireRate() { return weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel+1; }
	/// <summary>
	/// Both getters add one, so a cleared level of -1 reads as 0.
	/// </summary>
	public int GetMissilesFireRate() { return weapons_dictionary[eWeaponType.Missile].FireRateUpgradeLevel+1; }

	/// <summary>
	/// A negative saved level means not owned; 0 is the first owned level.
	/// </summary>
	bool EquippedSingleShot() { return SaveGame.UpgradeLevelSingleShotFrequency >= 0; }
	public bool EquippedDoubleShot() { return SaveGame.UpgradeLevelDoubleShotFrequency >= 0; }
	public bool EquippedMissile() { return SaveGame.UpgradeLevelMissileShotFrequency >= 0; }
	public bool EquippedLaser() { return SaveGame.UpgradeLevelLaserEnergy >= 0; }
	public bool EquippedEnergyShield() { return SaveGame.UpgradeLevelEnergyShield >= 0; }
	public bool EquippedMagnet() { return SaveGame.UpgradeLevelMagnet >= 0; }
	public bool EquippedMegaBomb() { return SaveGame.UpgradeLevelMegaBomb >= 0; }

	/// <summary>
	/// Slow motion is offered only in free flight, not while reviving or during the scripted moves.
	/// </summary>
	public bool CanShowSlowMotion() {
		return m_eState == EState.FLYING;
	}
	/// <summary>
	/// Same forced touch capture as the end of RegisterInput, without changing subscriptions; the
	/// ID is taken only if no touch steers yet.
	/// </summary>
	public void SetTouchDown() {
		// Force to register this touch and set move target
		// we only want the first
		if( GameInput.touchCount > 0 ) {
			switch(GameSettings.ControlType) {
				case GameSettings.EControlType.TOUCH:
					EvTouchDown(GameInput.GetTouchID(0));
					break;
				case GameSettings.EControlType.RELATIVE_TOUCH:
					if(GameSettings.IsSelectedBonusStage) EvTouchDownBonusRelative(GameInput.GetTouchID(0));
					else EvTouchDownRelative(GameInput.GetTouchID(0));
					break;
			}
		} 
	}

	Plane ground_plane;

	FlashHit flash;

	Weapon_Laser weapon_laser;

	#region touch variables

	/// <summary>
	/// Maximum Z lift for plain touch control, set in Awake from the screen factor.
	/// </summary>
	float m_fSpaceshipTouchOffset;
	
	/// <summary>
	/// Fraction of screen height at the top and bottom where the lift fades; Awake caps it at 0.25.
	/// </summary>
	float m_fHideShipMargin                 = 0.25f;

	/// <summary>
	/// Cached from GameSettings.EnemyLayer in Awake and compared in OnTriggerStay.
	/// </summary>
	int enemy_layer;

	/// <summary>
	/// przechyl holds the integrator output each frame and becomes ShipModel's Z roll, clamped to
	/// ±50 degrees.
	/// </summary>
	float przechyl = 0;	//obracanie kadlubem

	Vector3 debug;

	/// <summary>
	/// SmoothDamp's running velocity, shared by the start, flight and fly-out routines and read for
	/// tilt and engine particles.
	/// </summary>
	protected Vector3 current_velocity;

	#endregion

	#region Weapon & shield
	protected Dictionary<eWeaponType, WeaponPlayer> weapons_dictionary;
	/// <summary>
	/// Static, so every Player shares it and each Awake replaces it; EnableWeapons walks it.
	/// </summary>
	private static List<WeaponPlayer> weapons_list;
	#endregion

	private Vector3 m_vColliderPosition                     = Vector3.zero;
	private float m_fSqrColliderRadius                      = 0f;

	private bool slowmo_active = false;

	/// <summary>
	/// True between the energy shield's Activated and Deactivated events. While true, TakeDamage
	/// absorbs hits and contact damage to enemies rises.
	/// </summary>
	private	bool	m_bEnergyShieldEnabled                  = false;

	private float ratio;

	private Vector3 bullet_hit_force, bullet_hit_force_target;
}
