using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stage itself, as a stage level holds it under its stage select: the stage's managers, the
/// camera rig (GameCamera with its pivot and a main camera looking down on the ground plane), the
/// player ship prefabs in Resources (Player, its five weapons with their levels, its equipment), a
/// wave of enemies under "Wave", the level end, the bonus prefabs, the HUD dialogs and Stage. The
/// values are those the jobs need where the code has no default.
/// </summary>
public static partial class Levels
{
	/// <summary>The stage's managers; the menus' equipment dialog reads GlobalGameData's limits.</summary>
	static void StageManagers()
	{
		GameObject managers = new GameObject("Managers");
		UnityHost.Place<GlobalGameData>(managers);
		UnityHost.Place<FXManager>(managers);
		UnityHost.Place<WrecksManager>(managers);
		UnityHost.Place<BonusManager>(managers, b => b._BonusPrefabs = new Bonus[]
		{
			NewBonus<BonusStar>("BonusStar", eBonusType.Star),
			NewBonus<BonusLife>("BonusLife", eBonusType.Life),
			NewBonus<BonusShield>("BonusShield", eBonusType.Shield),
			NewBonus<BonusSingleShot>("BonusSingleShot", eBonusType.WeaponSingleShoot),
			NewBonus<BonusMissile>("BonusMissile", eBonusType.WeaponMissile),
			NewBonus<BonusLaser>("BonusLaser", eBonusType.WeaponLaser),
			NewBonus<BonusMegaBomb>("BonusMegaBomb", eBonusType.MegaBomb),
			NewBonus<BonusEnergyShield>("BonusEnergyShield", eBonusType.EnergyShield),
			NewBonus<BonusMagnet>("BonusMagnet", eBonusType.Magnet),
		});
	}

	/// <summary>The stage: it starts when the equipment dialog closes; stage 0 is the intro's flight.</summary>
	static void Stage(GameSettings.EStageType eType, int nStage)
	{
		// ---- camera rig ----
		GameObject rig = new GameObject("GameCamera");
		Transform pivot = new GameObject("Pivot").transform;
		pivot.parent = rig.transform;
		Camera main = NewCamera("Main Camera", new Vector3(0f, 20f, 0f), Quaternion.Euler(90f, 0f, 0f));
		main.transform.parent = rig.transform;
		main.gameObject.tag = "MainCamera";
		main.fieldOfView = 60f;
		main.farClipPlane = 100f;
		UnityHost.Place<CameraFX>(main.gameObject);
		Camera bullets = NewCamera("BulletsCamera", main.transform.position, main.transform.rotation);
		bullets.transform.parent = rig.transform;
		Camera fonts = NewCamera("CubeFontsCamera", main.transform.position, main.transform.rotation);
		fonts.transform.parent = rig.transform;
		UnityHost.Place<GameCamera>(rig, c =>
		{
			// Scroll speed in units a second; laps of an endless stage raise it up to 2.
			c.Speed = 1.5f;
			c.LevelWidth = 1f;
			c._Pivot = pivot;
			c._BulletsCamera = bullets;
			c._CubeFontsCamera = fonts;
			c._StartChmuryPrefab = null;
		});

		// ---- the ship prefabs: the first ship, and the fourth that the title picks for the intro ----
		UnityHost.RegisterResource("PlayerShips/PlayerShip1", NewShip("PlayerShip1"));
		UnityHost.RegisterResource("PlayerShips/PlayerShip4", NewShip("PlayerShip4"));
		for (int i = 0; i < 4; i++)
		{
			UnityHost.RegisterResource("PlayerShips/PlayerNormal_Damage" + i, new Material("PlayerNormal_Damage" + i));
			UnityHost.RegisterResource("PlayerShips/PlayerNormalBLACK_Damage" + i, new Material("PlayerNormalBLACK_Damage" + i));
		}

		// ---- enemies and the level end ----
		GameObject waves = new GameObject("Wave");
		GameObject waveObject = new GameObject("Wave1");
		waveObject.transform.parent = waves.transform;
		waveObject.transform.position = new Vector3(0f, 0f, 14f);
		UnityHost.Place<Wave>(waveObject, w =>
		{
			w.EnemyPrefab = NewEnemy("Enemy");
			w.EnemiesNo = 3;
			w._SpawnInterval = 0.4f;
			w._UnitVelocity = new Vector3(0f, 0f, -1f);
		});
		// An armed gunship further on, off the ship's line, firing down its side of the screen; a
		// bonus stage holds only the units whose fall wins it.
		if (eType != GameSettings.EStageType.BONUS) NewWave(waves, "Wave2", new Vector3(5f, 0f, 24f), NewGunship("Gunship"), 1);
		GameObject levelEnder = new GameObject("LevelEnder");
		levelEnder.transform.position = new Vector3(0f, 0f, 30f);
		Wave[] vFinalWaves = StageParts(eType, nStage, waves, levelEnder, pivot);
		bool bEndless = eType == GameSettings.EStageType.NORMAL && nStage == ENDLESS_STAGE;

		// ---- HUD ----
		Hud();
		HudParts(eType);

		// ---- the stage ----
		if (nStage == 0)
		{
			UnityHost.Place<Intro>(new GameObject("Intro"));
		}
		UnityHost.Place<Stage>(new GameObject("Stage"), s =>
		{
			s._GameCamera = rig.transform;
			s._BonusStage = eType == GameSettings.EStageType.BONUS;
			s.LevelEnder = bEndless || s._BonusStage ? null : levelEnder;
			s.FinalBossLevelEnder = vFinalWaves;
			s._Endless = bEndless;
			s.LevelEnderDelay = 1f;
			s._DistanceBonusScore = 1000;
			s.PornoPopups = new GameObject[10];
			for (int i = 0; i < s.PornoPopups.Length; i++)
			{
				s.PornoPopups[i] = UnityHost.NewPrefab("PornoPopup" + (i + 1));
			}
			s.PixelGameOver = UnityHost.NewPrefab("PixelGameOver");
			s.PixelStageCompleted = UnityHost.NewPrefab("PixelStageCompleted");
		});
	}

	// ================================================================ ship

	static GameObject NewShip(string name)
	{
		GameObject ship = UnityHost.NewPrefab(name);
		ship.transform.localPosition = new Vector3(0f, 0f, -1f);
		SphereCollider shipCollider = ship.AddComponent<SphereCollider>();
		shipCollider.radius = 0.32f;
		shipCollider.isTrigger = true;
		UnityHost.Place<FlashHit>(ship);
		// The ship's shadow on the ground.
		UnityHost.Place<ShadowCaster>(Child<Transform>(ship, "Shadow").gameObject);

		Player.PlayerWeaponSlot[] slots = new Player.PlayerWeaponSlot[]
		{
			Slot(ship, NewWeapon<Weapon_SingleShot>("Weapon_SingleShot", eWeaponType.SingleShot, w =>
			{
				w._WeaponLevels = new Weapon_SingleShot.WeaponLevel_SingleShot[]
				{
					new Weapon_SingleShot.WeaponLevel_SingleShot { _Damage = 1f, _Prefab = NewBullet<Bullet>("Bullet"), _FireRate = 0.25f, _MinMaxScale = new Vector2(1f, 1.5f), _Speed = 30f },
					new Weapon_SingleShot.WeaponLevel_SingleShot { _Damage = 2f, _Prefab = NewBullet<Bullet>("BulletBig"), _FireRate = 0.15f, _MinMaxScale = new Vector2(1.5f, 2f), _Speed = 35f },
				};
				// The chance of a fire-rate power-up from a kill falls as the fire rate rises.
				w._UpgradeProbabilityCurve = new AnimationCurve(new Keyframe(0f, 0.3f), new Keyframe(1f, 0.05f));
			})),
			// The double shot: the second gun of the owned upgrade, a pair of shots each round.
			Slot(ship, NewWeapon<Weapon_SingleShot>("Weapon_DoubleShot", eWeaponType.DoubleShot, w =>
			{
				w._WeaponLevels = new Weapon_SingleShot.WeaponLevel_SingleShot[]
				{
					new Weapon_SingleShot.WeaponLevel_SingleShot { _Damage = 1f, _Prefab = NewBullet<Bullet>("BulletDouble"), _FireRate = 0.4f, _MinMaxScale = new Vector2(1f, 1.5f), _Speed = 30f },
					new Weapon_SingleShot.WeaponLevel_SingleShot { _Damage = 2f, _Prefab = NewBullet<Bullet>("BulletDoubleBig"), _FireRate = 0.25f, _MinMaxScale = new Vector2(1.5f, 2f), _Speed = 35f },
				};
			})),
			Slot(ship, NewWeapon<Weapon_Missile>("Weapon_Missile", eWeaponType.Missile, w =>
			{
				w._WeaponLevels = new Weapon_Missile.WeaponLevel_Missile[]
				{
					new Weapon_Missile.WeaponLevel_Missile { _Damage = 2f, _Prefab = NewBullet<BulletMissile>("Missile"), _FireRate = 0.8f, _StartSpeed = 5f, _EndSpeed = 15f },
					new Weapon_Missile.WeaponLevel_Missile { _Damage = 4f, _Prefab = NewBullet<BulletMissile>("MissileBig"), _FireRate = 0.5f, _StartSpeed = 6f, _EndSpeed = 18f },
				};
			})),
			Slot(ship, NewWeapon<Weapon_Laser>("Weapon_Laser", eWeaponType.Laser, w =>
			{
				w._MaxEnergy = 3f;
				w._WeaponLevels = new Weapon_Laser.WeaponLevel_Laser[]
				{
					new Weapon_Laser.WeaponLevel_Laser { _Damage = 0.5f, _Prefab = NewBullet<BulletLaser>("Laser"), _MaxEnergy = 3f },
					new Weapon_Laser.WeaponLevel_Laser { _Damage = 1f, _Prefab = NewBullet<BulletLaser>("LaserBig"), _MaxEnergy = 5f },
				};
			})),
			Slot(ship, NewWeapon<Weapon_MegaBomb>("Weapon_MegaBomb", eWeaponType.MegaBomb, w =>
			{
				w._WeaponLevels = new Weapon_MegaBomb.WeaponLevel_MegaBomb[]
				{
					new Weapon_MegaBomb.WeaponLevel_MegaBomb { _Damage = 50f, _Prefab = NewBullet<BulletWave>("MegaBomb"), _Range = 10f, _Speed = 10f },
					new Weapon_MegaBomb.WeaponLevel_MegaBomb { _Damage = 100f, _Prefab = NewBullet<BulletWave>("MegaBombBig"), _Range = 15f, _Speed = 15f },
				};
			})),
		};

		GameObject magnet = UnityHost.NewPrefab("Magnet");
		UnityHost.Place<ShipEquipment_Magnet>(magnet, m =>
		{
			m._PrefabFxMagnetEnabled = null;
			m._Upgrades = new ShipEquipment_Magnet.MagnetData[]
			{
				new ShipEquipment_Magnet.MagnetData { _Range = 4f, _Force = 3f, _LifeTime = 10f },
				new ShipEquipment_Magnet.MagnetData { _Range = 6f, _Force = 4f, _LifeTime = 15f },
				new ShipEquipment_Magnet.MagnetData { _Range = 8f, _Force = 5f, _LifeTime = 20f },
			};
		});
		GameObject energyShield = UnityHost.NewPrefab("EnergyShield");
		UnityHost.Place<ShipEquipment_EnergyShield>(energyShield, e =>
		{
			e._ShieldLevels = new ShipEquipment_EnergyShield.EnergyShieldLevel[]
			{
				new ShipEquipment_EnergyShield.EnergyShieldLevel { _ShieldPrefab = NewEnergyMesh("EnergyMesh"), _ActiveTime = 3f, _SphereRadius = 1f },
				new ShipEquipment_EnergyShield.EnergyShieldLevel { _ShieldPrefab = NewEnergyMesh("EnergyMeshBig"), _ActiveTime = 5f, _SphereRadius = 1.5f },
				new ShipEquipment_EnergyShield.EnergyShieldLevel { _ShieldPrefab = NewEnergyMesh("EnergyMeshHuge"), _ActiveTime = 7f, _SphereRadius = 2f },
			};
		});
		GameObject shield = UnityHost.NewPrefab("Shield");
		UnityHost.Place<ShipEquipment_Shield>(shield, s => s._ShieldLevels = new ShipEquipment_Shield.ShieldLevel[]
		{
			new ShipEquipment_Shield.ShieldLevel { _Energy = 10f },
			new ShipEquipment_Shield.ShieldLevel { _Energy = 15f },
			new ShipEquipment_Shield.ShieldLevel { _Energy = 20f },
		});

		UnityHost.Place<Player>(ship, p =>
		{
			p.WeaponSlots = slots;
			p._ShipCollider = shipCollider;
			p._BaseShield = 10f;
			p._BaseSpeed = 8f;
			p._MagnetPrefab = magnet;
			p._EnergyShieldPrefab = energyShield;
			p._ShieldPrefab = shield;
			p.KillPrefab = UnityHost.NewPrefab("ShipExplosion");
			p.MalfunctionFX = null;
		});
		return ship;
	}

	static Player.PlayerWeaponSlot Slot(GameObject ship, WeaponPlayer prefab)
	{
		GameObject pivot = new GameObject(prefab.name + "Pivot");
		pivot.transform.SetParent(ship.transform, false);
		pivot.transform.localPosition = new Vector3(0f, 0f, 0.5f);
		return new Player.PlayerWeaponSlot { _WeaponPrefab = prefab, _Pivot = pivot.transform };
	}

	static T NewWeapon<T>(string name, eWeaponType type, System.Action<T> init) where T : WeaponPlayer
	{
		return UnityHost.Place<T>(UnityHost.NewPrefab(name), w =>
		{
			w.type = type;
			w.animOnFire = null;
			if (init != null) init(w);
		});
	}

	static T NewBullet<T>(string name) where T : Bullet
	{
		GameObject go = UnityHost.NewPrefab(name);
		SphereCollider col = go.AddComponent<SphereCollider>();
		col.radius = 0.2f;
		col.isTrigger = true;
		if (typeof(T) == typeof(Bullet))
		{
			UnityHost.Place<BulletScaleAnimation>(go);
		}
		return UnityHost.Place<T>(go);
	}

	static EnergyMesh NewEnergyMesh(string name)
	{
		return UnityHost.Place<EnergyMesh>(UnityHost.NewPrefab(name));
	}

	// ================================================================ enemies and bonuses

	static GameObject NewEnemy(string name)
	{
		GameObject go = UnityHost.NewPrefab(name);
		go.layer = GameSettings.EnemyLayer;
		go.AddComponent<Rigidbody>();
		SphereCollider col = go.AddComponent<SphereCollider>();
		col.radius = 0.5f;
		col.isTrigger = true;
		UnityHost.Place<Enemy>(go, e =>
		{
			e._Health = 2f;
			e._Points = 100;
			e._Stars = 1;
			e._KillPrefab = UnityHost.NewPrefab("Explosion");
		});
		return go;
	}

	static GameObject NewGunship(string name)
	{
		GameObject go = NewEnemy(name);
		go.GetComponent<Enemy>()._Health = 60f;
		UnityHost.Place<Weapon_HostileSingleShot>(go, w =>
		{
			w.inheritRotation = false;
			w._BulletPrefab = NewBullet<Bullet>("HostileBullet");
			w._BulletDamage = 4f;
			w._BulletSpeed = 8f;
			w._FireRate = 0.6f;
			w._FireFxSequence = null;
			w._FireFx = null;
		});
		return go;
	}

	static Bonus NewBonus<T>(string name, eBonusType type) where T : Bonus
	{
		GameObject go = UnityHost.NewPrefab(name);
		SphereCollider col = go.AddComponent<SphereCollider>();
		col.radius = 0.4f;
		col.isTrigger = true;
		return UnityHost.Place<T>(go, b =>
		{
			b._Type = type;
			b._SfxCollected = null;
		});
	}

	// ================================================================ HUD

	/// <summary>The HUD dialogs over the stage (the equipment dialog before it is the menus').</summary>
	static void Hud()
	{
		// The game panel: pause, collect, and the power-up buttons. Its buttons take the top rows of
		// the screen, away from the ship (the menus' buttons lie under the menus' dialogs).
		ms_nSlot = 0;
		GameObject panel = new GameObject("DialogGamePanel");
		TButton btnPause = NewButton(panel, "BtnQuit");
		TButton btnCollect = NewButton(panel, "BtnCollect");
		// Two power-up button sets (each a root with its buttons, chosen by where the ship is).
		List<TDialogComponent> vButtons = new List<TDialogComponent> { btnPause, btnCollect };
		DialogGamePanel.PowerUpBtnsSet[] vSets = { PowerUpSet(panel, "PowerUpBtns", 1f, vButtons), PowerUpSet(panel, "PowerUpBtnsBelow", -1f, vButtons) };
		UnityHost.Place<DialogGamePanel>(panel, d =>
		{
			d._DialogInOut = null;
			d._Components = vButtons.ToArray();
			d._BtnPause = btnPause;
			d._BtnNext = btnCollect;
			d._FadePause._HideOnAction = DialogInOut.EHideType.ON_AWAKE;
			d._FadeFirerate._HideOnAction = DialogInOut.EHideType.ON_AWAKE;
			d._PowerUpBtnsSet = vSets;
			d._FireRateSlots = new DialogGamePanel.FirerateData[10];
			for (int i = 0; i < d._FireRateSlots.Length; i++)
			{
				d._FireRateSlots[i] = new DialogGamePanel.FirerateData
				{
					_Renderer = Child<MeshRenderer>(panel, "FireRateSlot" + i),
					_BlinkRenderer = Child<BlinkRenderer>(panel, "FireRateBlink" + i),
				};
			}
		});

		// The collect button shows when the stage ends.
		btnCollect.gameObject.SetActive(false);

		// The pause dialog (named as the game panel opens it).
		GameObject quit = new GameObject("DialogQuitGame");
		TButton btnMainMenu = NewButton(quit, "BtnMainMenu");
		TButton btnRestart = NewButton(quit, "BtnRestart");
		TButton btnResume = NewButton(quit, "BtnResume");
		TButton btnYes = NewButton(quit, "BtnYes");
		TButton btnNo = NewButton(quit, "BtnNo");
		DialogFadeInOut quitFade = HiddenAtStart(quit);
		UnityHost.Place<DialogQuitStage>(quit, d =>
		{
			d._DialogInOut = quitFade;
			// The volume sliders, touchable as the options' are.
			Use(null, new List<TDialogComponent>(), d._SliderMusic, "SliderMusic");
			Use(null, new List<TDialogComponent>(), d._SliderSfx, "SliderSfx");
			d._Components = new TDialogComponent[] { btnMainMenu, btnRestart, btnResume, btnYes, btnNo, d._SliderMusic, d._SliderSfx };
			d._MissionsDetails = new DialogQuitStage.MissionData[MissionsManager.NUM_MISSIONS];
			for (int i = 0; i < d._MissionsDetails.Length; i++)
			{
				d._MissionsDetails[i] = new DialogQuitStage.MissionData
				{
					_Description = Child<TextMesh>(quit, "MissionText" + i),
					_StatusIcon = Child<MeshRenderer>(quit, "MissionIcon" + i),
				};
			}
			d._AnimAreYouSure._HideOnAction = DialogInOut.EHideType.ON_AWAKE;
		});

		// Game over, then the stage summary.
		GameObject gameOver = new GameObject("DialogGameOver");
		DialogFadeInOut gameOverFade = HiddenAtStart(gameOver);
		UnityHost.Place<DialogGameOver>(gameOver, d => d._DialogInOut = gameOverFade);

		GameObject summary = new GameObject("DialogSummaryStage");
		GameObject buttonsRoot = Child<Transform>(summary, "ButtonsRoot").gameObject;
		TButton btnNextStage = NewButton(buttonsRoot, "BtnNextStage");
		UnityHost.Place<DialogStageSummary>(summary, d =>
		{
			d._DialogInOut = null;
			d._Components = new TDialogComponent[] { btnNextStage };
			d._ButtonsRoot = buttonsRoot;
			d._BtnNextStage = btnNextStage;
			d._TextIDStage = "ID_STAGE";
			d._TextIDBonusStage = "ID_BONUS_STAGE";
			d._Multiplier.text = "x{0}";
			d._BasePointsCounter = Counter(summary, "BasePointsCounter", ScoreCounter.EFormatType.NUMBER);
			d._TotalPointsCounter = Counter(summary, "TotalPointsCounter", ScoreCounter.EFormatType.NUMBER);
			d._StarsPointsCounter = Counter(summary, "StarsPointsCounter", ScoreCounter.EFormatType.PERCENT);
			d._PeopleSavedPointsCounter = Counter(summary, "PeopleSavedPointsCounter", ScoreCounter.EFormatType.ONE_OF_MANY);
			d._DestroyedObjectsPointsCounter = Counter(summary, "DestroyedObjectsPointsCounter", ScoreCounter.EFormatType.PERCENT);
			d._ShieldPointsCounter = Counter(summary, "ShieldPointsCounter", ScoreCounter.EFormatType.INVERT_PERCENT);
			d._StarsBonusSlot = BonusSlot(summary, "StarsBonusSlot", out d._StarsBonusPoints, out d._StarsPerfectPointsAnimControl);
			d._PeopleSavedBonusSlot = BonusSlot(summary, "PeopleSavedBonusSlot", out d._PeopleSavedBonusPoints, out d._PeopleSavedPerfectPointsAnimControl);
			d._DestroyedObjectsBonusSlot = BonusSlot(summary, "DestroyedObjectsBonusSlot", out d._DestroyedObjectsBonusPoints, out d._DestroyedObjectsPerfectPointsAnimControl);
			d._ShieldBonusSlot = BonusSlot(summary, "ShieldBonusSlot", out d._ShieldBonusPoints, out d._ShieldPerfectPointsAnimControl);
			d._DifficultyMaterials = new Material[] { new Material("Normal"), new Material("Hard"), new Material("Insane"), new Material("Nightmare") };
			d._AnimShowMedals = MedalsAnimation(summary);
			d._MedalsDataAllMissionsCompleted = new DialogStageSummary.MedalData[MissionsManager.NUM_MISSIONS];
			for (int i = 0; i < d._MedalsDataAllMissionsCompleted.Length; i++)
			{
				d._MedalsDataAllMissionsCompleted[i] = new DialogStageSummary.MedalData { _Renderer = Child<MeshRenderer>(summary, "Medal" + i) };
			}
		});
	}

	/// <summary>
	/// "AnimShowMedals" on the summary's own object: over two seconds it shows the difficulty's
	/// multiplier, then calls ShowMedal1..ShowMedal4 in turn (each shows the next medal won; the
	/// summary stops the clip after the last).
	/// </summary>
	static Animation MedalsAnimation(GameObject summary)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = "AnimShowMedals";
		clip.SetCurve("", typeof(Transform), "localScale.x", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(2f, 1f)));
		clip.AddEvent(new AnimationEvent { time = 0.1f, functionName = "ShowDifficultyIcon" });
		for (int i = 1; i <= 4; i++)
		{
			clip.AddEvent(new AnimationEvent { time = 0.1f + 0.4f * i, functionName = "ShowMedal" + i });
		}
		Animation anim = summary.AddComponent<Animation>();
		anim.AddClip(clip, clip.name);
		return anim;
	}

	/// <summary>A counter that runs from its start value to its end value in under half a second.</summary>
	static ScoreCounter Counter(GameObject parent, string name, ScoreCounter.EFormatType format)
	{
		TextMesh text = Child<TextMesh>(parent, name + "Text");
		return UnityHost.Place<ScoreCounter>(Child<Transform>(parent, name).gameObject, c =>
		{
			c._TextMesh = text;
			c._FormatType = format;
			c._Animation = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
			c._TimeLerp = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
			c._MinMaxTime = new Vector2(0.2f, 0.5f);
			c._Sfx = null;
			c._RootNotMax = null;
			c._RootMax = null;
			c._ProgressRing = null;
		});
	}

	/// <summary>A perfect-bonus slot: its points text (with its sound) and the animation that plays as it is switched on.</summary>
	static GameObject BonusSlot(GameObject parent, string name, out TextMesh points, out AnimControl anim)
	{
		GameObject slot = Child<Transform>(parent, name).gameObject;
		points = SoundingText(slot, "Points");
		anim = Child<AnimControl>(slot, "Anim");
		return slot;
	}

	/// <summary>The dialog's fade, which hides it as the level starts.</summary>
	static DialogFadeInOut HiddenAtStart(GameObject dialog)
	{
		return UnityHost.Place<DialogFadeInOut>(dialog, f =>
		{
			f._FadeTime = 0.25f;
			f._HideOnAction = DialogInOut.EHideType.ON_START;
		});
	}

	/// <summary>A power-up button set: its root, with the laser, mega bomb and energy-shield buttons
	/// beside it, over (fSide 1) or under (-1) the ship that the root follows.</summary>
	static DialogGamePanel.PowerUpBtnsSet PowerUpSet(GameObject panel, string name, float fSide, List<TDialogComponent> vButtons)
	{
		GameObject root = Child<Transform>(panel, name).gameObject;
		TButton btnLaser = NewButton(root, "BtnLaser");
		TButton btnBomb = NewButton(root, "BtnMagaBomb");
		TButton btnShield = NewButton(root, "BtnEnergyShield");
		btnShield.transform.localPosition = new Vector3(-1.4f, 1.2f * fSide, 0f);
		btnLaser.transform.localPosition = new Vector3(0f, 1.6f * fSide, 0f);
		btnBomb.transform.localPosition = new Vector3(1.4f, 1.2f * fSide, 0f);
		vButtons.AddRange(new TDialogComponent[] { btnLaser, btnBomb, btnShield });
		return new DialogGamePanel.PowerUpBtnsSet
		{
			_PowerUpBtnsRoot = root.transform,
			_RendererBtnLaserCircle = Child<MeshRenderer>(root, "LaserCircle"),
			_RendererBtnLaser = Child<MeshRenderer>(root, "LaserIcon"),
			_BtnLaser = btnLaser,
			_FadeLaser = Child<DialogFadeInOut>(root, "FadeLaser"),
			_RendererBtnMegaBombCircle = Child<MeshRenderer>(root, "MegaBombCircle"),
			_RendererBtnMegaBomb = Child<MeshRenderer>(root, "MegaBombIcon"),
			_BtnMegaBomb = btnBomb,
			_FadeMegaBomb = Child<DialogFadeInOut>(root, "FadeMegaBomb"),
			_RendererBtnEnergyShieldCircle = Child<MeshRenderer>(root, "EnergyShieldCircle"),
			_RendererBtnEnergyShield = Child<MeshRenderer>(root, "EnergyShieldIcon"),
			_BtnEnergyShield = btnShield,
			_FadeEnergyShield = Child<DialogFadeInOut>(root, "FadeEnergyShield"),
			_ShipInfo = Child<DialogFadeInOut>(root, "ShipInfo"),
			_ShipInfoHealthPercent = Child<TextMesh>(root, "ShipInfoHealth"),
			_LaserSlots = Renderers(root, "LaserSlot", 5),
			_EnergyShieldSlots = Renderers(root, "EnergyShieldSlot", 5),
			_MegaBombSlots = Renderers(root, "MegaBombSlot", 3),
		};
	}

	/// <summary>A HUD button, touchable as the menus' buttons are (see Use).</summary>
	static TButton NewButton(GameObject dialog, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(dialog.transform, false);
		TButton c = UnityHost.Place<TButton>(go);
		Use(null, new List<TDialogComponent>(), c, name);
		return c;
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		if (typeof(T) == typeof(Transform))
		{
			return go.transform as T;
		}
		return UnityHost.Place<T>(go);
	}

	/// <summary>A text that plays its sound as it appears.</summary>
	static TextMesh SoundingText(GameObject parent, string name)
	{
		TextMesh text = Child<TextMesh>(parent, name);
		text.gameObject.AddComponent<AudioSource>();
		return text;
	}

	static Camera NewCamera(string name, Vector3 position, Quaternion rotation)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.transform.rotation = rotation;
		return go.AddComponent<Camera>();
	}
}
