using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What some stage levels hold beside the plain waves, as their scenes did: "Stage2" the enemy
/// weapons (a burst gunship, a shower gunship, a unit whose wave goes off at its death, a particle
/// laser turret); "Stage3" the crates with their pick-ups, people to rescue and star lines;
/// "Stage4" is endless (its map loops and each lap is harder, no level end); "Stage8" ends with its
/// boss, its laser and the outro; "BonusStage1" holds the time bomb. "Stage2" also has weather
/// (rain, thunder) and "Stage3" props with their effects. Every stage level holds the HUD's ship
/// panel, pop-up and radio.
/// </summary>
public static partial class Levels
{
	public const int WEAPONS_STAGE = 2;
	public const int BOXES_STAGE = 3;
	public const int ENDLESS_STAGE = 4;
	public const int BOSS_STAGE = 8;

	/// <summary>The stage's own parts under "Wave"; gives the waves that must fall before the level ends.</summary>
	static Wave[] StageParts(GameSettings.EStageType eType, int nStage, GameObject waves, GameObject levelEnder, Transform pivot)
	{
		if (eType == GameSettings.EStageType.BONUS)
		{
			UnityHost.Place<TimeBomb>(new GameObject("TimeBomb"), t => t._TotalTime = 40f);
			return null;
		}
		switch (nStage)
		{
		case WEAPONS_STAGE:
			NewWave(waves, "WaveSikacz", new Vector3(-3f, 0f, 18f), NewArmed<Weapon_HostileSikacz>("GunshipSikacz", w => { w._Rounds = 3; w._FireDeltaTime = 0.1f; w._FireRate = 2f; }), 1);
			NewWave(waves, "WavePrysznic", new Vector3(3f, 0f, 20f), NewArmed<Weapon_HostilePrysznic>("GunshipPrysznic", w => { w._Rounds = 2; w._Bullets = 5; w._FireDeltaAngle = 10f; w._FireRate = 2f; w._OnFireParticleFX = null; }), 1);
			GameObject bomber = NewEnemy("Bomber");
			UnityHost.Place<Weapon_HostileWave>(bomber, w => { w._BulletPrefab = NewBullet<BulletWave>("HostileWave"); w._BulletDamage = 3f; w._FireFxSequence = null; w._FireFx = null; });
			NewWave(waves, "WaveBomber", new Vector3(-4f, 0f, 10f), bomber, 1);
			NewBeam(waves.transform, new Vector3(-4f, 0f, 26f));
			Weather();
			break;
		case BOXES_STAGE:
			for (int i = 0; i < 3; i++)
			{
				NewBox(waves, "Box" + (i + 1), new Vector3(0f, 0f, 10f + 4f * i));
				NewHuman(null, "Human" + (i + 1), new Vector3(-1f + i, 0f, 16f + 3f * i));
			}
			NewStars(null, new Vector3(0f, 0f, 22f));
			Props();
			break;
		case ENDLESS_STAGE:
			GameObject loop = new GameObject("Endless");
			// A lap is longer than the 20 units behind the camera after which a passed wave moves one
			// lap ahead, so it comes again ahead of the ship; a crate, a person, a tower and a star
			// line are carried from lap to lap.
			MapLooper map = UnityHost.Place<MapLooper>(loop, m => m._StageLength = 40f);
			NewWave(loop, "LoopWave", new Vector3(0f, 0f, 8f), waves.transform.Find("Wave1").GetComponent<Wave>().EnemyPrefab, 1);
			NewBox(loop, "LoopBox", new Vector3(0f, 0f, 14f));
			NewHuman(loop, "LoopHuman", new Vector3(0f, 0f, 18f));
			GameObject tower = new GameObject("Tower");
			tower.transform.parent = loop.transform;
			tower.transform.position = new Vector3(0f, 0f, 22f);
			tower.layer = GameSettings.EnemyLayer;
			tower.AddComponent<SphereCollider>().isTrigger = true;
			UnityHost.Place<EnemyCannon>(tower, c => { c._Health = 2f; c._KillPrefab = null; });
			NewStars(loop, new Vector3(0f, 0f, 26f));
			UnityHost.Place<WaveLooper>(loop, w => { w._Map = map; w._CameraPivot = pivot; });
			break;
		case BOSS_STAGE:
			return Boss(waves, levelEnder);
		}
		return null;
	}

	/// <summary>The boss at the stage's end with its laser; its fall starts the outro, whose skip is held.</summary>
	static Wave[] Boss(GameObject waves, GameObject levelEnder)
	{
		GameObject owlLaser = new GameObject("OwlLaser");
		owlLaser.transform.position = new Vector3(0f, 0f, 26f);
		MeshRenderer owlRenderer = owlLaser.AddComponent<MeshRenderer>();
		AnimationClip owlClip = new AnimationClip { name = "Fire" };
		owlClip.SetCurve("", typeof(Transform), "localScale.x", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(30f, 2f)));
		UnityHost.Place<Animation>(owlLaser, a => a.clip = owlClip);
		AudioSource owlSound = owlLaser.AddComponent<AudioSource>();
		owlSound.clip = AudioClip.Create("Hum", 44100 * 30, 1, 44100, false, false);
		owlSound.Play();
		UnityHost.Place<SfxFade>(owlLaser);
		UnityHost.Place<IntroBossLaserFade>(owlLaser, f => f._Renderer = owlRenderer);
		UnityHost.Place<IDT_FxSequencer>(owlLaser, q => q._Steps = new[] { new IDT_FxSequencer.FxStep { _Fx = new GameObject("OwlSpark"), _Delay = 20f } });

		GameObject boss = NewArmed<Weapon_HostileSingleShot>("Boss", w => { w._FireRate = 1.5f; w._BulletDamage = 1f; });
		Enemy bossUnit = boss.GetComponent<Enemy>();
		bossUnit._Health = 30f;
		// Its fall switches the laser off.
		bossUnit._KillPrefab = UnityHost.NewPrefab("OwlLaserOff");
		UnityHost.Place<OwlLaserDeactivation>(bossUnit._KillPrefab, d => { d._Target = owlLaser; d._AnimClipName = "Fire"; });
		UnityHost.Place<Boss>(boss, b => b._HealthPerStar = 10f);
		Wave bossWave = NewWave(waves, "BossWave", new Vector3(0f, 0f, 20f), boss, 1);

		GameObject cutscene = new GameObject("OutroCutscene");
		AnimationClip outroClip = new AnimationClip { name = "Outro" };
		outroClip.SetCurve("", typeof(Transform), "localScale.x", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(8f, 1f)));
		UnityHost.Place<Animation>(cutscene, a => a.clip = outroClip);
		cutscene.AddComponent<AudioSource>();
		UnityHost.Place<SfxFade>(cutscene);
		UnityHost.Place<CutsceneSkipHelper>(cutscene, c => c._ClipName = "Outro");
		cutscene.SetActive(false);
		UnityHost.Place<MusicManager>(new GameObject("MusicManager"));
		UnityHost.Place<OutroSequence>(new GameObject("Outro"), o =>
		{
			o._BossWave = bossWave;
			o._LevelEnder = levelEnder;
			o._OutroCutscene = cutscene;
			o._OutroStartDelay = 1f;
			o._FadeTime = 0.5f;
			o._OutroTime = 8f;
			o._SkipTime = 1f;
		});
		return new[] { bossWave };
	}

	/// <summary>The stage's weather: rain with its sound (it sets in when the level asks for it through
	/// SetRate), and thunder at random times for the first half minute.</summary>
	static void Weather()
	{
		GameObject rain = new GameObject("Rain");
		rain.AddComponent<ParticleSystem>().emissionRate = 0f;
		AudioSource rainSound = rain.AddComponent<AudioSource>();
		rainSound.clip = AudioClip.Create("Rain", 44100, 1, 44100, false, false);
		rainSound.loop = true;
		UnityHost.Place<SfxStage>(rain);
		UnityHost.Place<RainFX>(rain);
		GameObject thunder = UnityHost.NewPrefab("Thunder");
		thunder.AddComponent<AudioSource>().clip = AudioClip.Create("Thunder", 44100 * 3, 1, 44100, false, false);
		UnityHost.Place<PlayRandomSounds>(new GameObject("Storm"), p => { p._SfxPrefabs = new[] { thunder }; p._TotalTime = 30f; p._MinInterval = 4f; p._MaxInterval = 8f; });
	}

	/// <summary>The ground's props: a piston, a sorted and a fading surface, the platform's sign, and
	/// particles (a trail that stops, a rotor, sparks while the screen is touched).</summary>
	static void Props()
	{
		GameObject piston = new GameObject("Piston");
		Transform top = Child<Transform>(piston, "Top");
		top.localPosition = new Vector3(0f, 2f, 0f);
		Transform bottom = Child<Transform>(piston, "Bottom");
		UnityHost.Place<Piston>(piston, p => { p._Top = top; p._Bottom = bottom; });
		GameObject water = new GameObject("Water");
		water.AddComponent<MeshRenderer>();
		UnityHost.Place<RenderQueue>(water, r => { r._Type = RenderQueue.RenderQueueType.Transparent; r._Offset = 5; });
		GameObject ground = new GameObject("GroundTransition");
		ground.AddComponent<MeshRenderer>();
		UnityHost.Place<TransitionShader>(ground, t => { t._TargetMaterial = new Material(Shader.Find("Diffuse")) { name = "Scorched" }; t._TransitionTime = 5f; });
		GameObject sign = new GameObject("Sign");
		sign.AddComponent<MeshRenderer>();
		UnityHost.Place<PlatformMaterial>(sign, m => m._Android = new Material(Shader.Find("Diffuse")) { name = "SignAndroid" });
		GameObject trail = new GameObject("Trail");
		trail.AddComponent<ParticleSystem>();
		UnityHost.Place<ParticleEmissionStop>(trail);
		GameObject rotor = new GameObject("Rotor");
		rotor.AddComponent<ParticleSystem>().emissionRate = 0f;
		UnityHost.Place<ParticleSystemStartRotation>(rotor, r => { r._Angles = new float[] { 0f, 90f, 180f }; r._TimeInterval = 0.5f; });
		GameObject sparks = new GameObject("Sparks");
		sparks.AddComponent<ParticleSystem>().emissionRate = 0f;
		UnityHost.Place<ParticleEmitByButton>(sparks);
	}

	/// <summary>A hostile particle laser turret burning down its lane.</summary>
	public static ParticleLaser NewBeam(Transform parent, Vector3 vPosition)
	{
		GameObject beam = new GameObject("ParticleLaser");
		beam.transform.parent = parent;
		beam.transform.position = vPosition;
		beam.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		ParticleSystem emitter = beam.AddComponent<ParticleSystem>();
		emitter.simulationSpace = ParticleSystemSimulationSpace.World;
		BoxCollider box = beam.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0f, 0f, 6f);
		box.size = new Vector3(1f, 1f, 12f);
		return UnityHost.Place<ParticleLaser>(beam, l => { l._LaserEmitter = emitter; l._GlowEmitter = null; l._DamagePerParticle = 0.5f; l._TargetRadius = 0.5f; });
	}

	/// <summary>A gunship prefab armed with the given weapon, firing down the screen.</summary>
	static GameObject NewArmed<T>(string name, System.Action<T> init) where T : WeaponHostile
	{
		GameObject go = NewEnemy(name);
		go.GetComponent<Enemy>()._Health = 20f;
		UnityHost.Place<T>(go, w =>
		{
			w.inheritRotation = false;
			w._BulletPrefab = NewBullet<Bullet>(name + "Shot");
			w._BulletDamage = 2f;
			w._BulletSpeed = 6f;
			w._FireFxSequence = null;
			w._FireFx = null;
			init(w);
		});
		return go;
	}

	/// <summary>A crate that drops one of its pick-ups.</summary>
	static void NewBox(GameObject parent, string name, Vector3 vPosition)
	{
		GameObject box = new GameObject(name);
		box.transform.parent = parent.transform;
		box.transform.position = vPosition;
		box.layer = GameSettings.EnemyLayer;
		box.AddComponent<SphereCollider>().isTrigger = true;
		UnityHost.Place<EnemyBox>(box, b =>
		{
			b._Health = 1f;
			b._KillPrefab = null;
			eBonusType[] vTypes = { eBonusType.Life, eBonusType.Shield, eBonusType.Magnet, eBonusType.EnergyShield, eBonusType.WeaponMissile };
			b.bonusList = new EnemyBox.BonusSlot[vTypes.Length];
			for (int n = 0; n < vTypes.Length; n++)
			{
				b.bonusList[n] = new EnemyBox.BonusSlot { bonusType = vTypes[n], probability = 1f };
			}
		});
	}

	/// <summary>A person to rescue by flying over.</summary>
	static void NewHuman(GameObject parent, string name, Vector3 vPosition)
	{
		GameObject human = new GameObject(name);
		if (parent != null) human.transform.parent = parent.transform;
		human.transform.position = vPosition;
		human.AddComponent<SphereCollider>().isTrigger = true;
		UnityHost.Place<Human>(human, h => h._RescueFxPrefab = null);
	}

	/// <summary>A line of four stars up the screen.</summary>
	static void NewStars(GameObject parent, Vector3 vPosition)
	{
		GameObject starLine = new GameObject("StarsGenerator");
		if (parent != null) starLine.transform.parent = parent.transform;
		starLine.transform.position = vPosition;
		UnityHost.Place<StarsGenerator>(starLine, g => { g._NumStars = 4; g._Spacing = new Vector3(0f, 0f, 1f); });
	}

	static Wave NewWave(GameObject parent, string name, Vector3 vPosition, GameObject enemyPrefab, int nEnemies)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.position = vPosition;
		return UnityHost.Place<Wave>(go, w =>
		{
			w.EnemyPrefab = enemyPrefab;
			w.EnemiesNo = nEnemies;
			w._UnitVelocity = Vector3.zero;
		});
	}

	/// <summary>The HUD's ship panel (its line to the ship), a pop-up on the game panel's bar (the
	/// combo's, or the time bomb's on a bonus stage), which shows as the ship's fly-in ends, the
	/// radio's avatars and the vignette overlay.</summary>
	static void HudParts(GameSettings.EStageType eType)
	{
		GameObject shipPanel = new GameObject("ShipPanel");
		GUILineRenderer line = UnityHost.Place<GUILineRenderer>(Child<Transform>(shipPanel, "LineToShip").gameObject);
		GameObject sfxHealthLow = UnityHost.NewPrefab("SfxHealthLow");
		sfxHealthLow.AddComponent<AudioSource>().clip = AudioClip.Create("HealthLow", 44100, 1, 44100, false, false);
		UnityHost.Place<ShipPanel>(shipPanel, p => { p._LineToShip = line; p._SfxHealthLow = sfxHealthLow; });
		DialogGamePanel panel = GameObject.Find("DialogGamePanel").GetComponent<DialogGamePanel>();
		GameObject popUp = Child<Transform>(eType == GameSettings.EStageType.BONUS ? panel._TimeBombBar : panel._PornoBar, "TextPopUp").gameObject;
		// The fade is on the pop-up's text, so hiding it as it wakes leaves TextPopUp to show it.
		DialogFadeInOut fade = UnityHost.Place<DialogFadeInOut>(Child<Transform>(popUp, "Text").gameObject, f => { f._FadeTime = 0.2f; f._HideOnAction = DialogInOut.EHideType.ON_AWAKE; });
		UnityHost.Place<TextPopUp>(popUp, t => t._DialogInOut = fade);
		GameObject radio = new GameObject("RadioAvatarManager");
		UnityHost.Place<RadioAvatarManager>(radio, r =>
		{
			r._Avatars = new GameObject[20];
			for (int i = 0; i < r._Avatars.Length; i++)
			{
				r._Avatars[i] = Child<Transform>(radio, "Avatar" + i).gameObject;
				r._Avatars[i].SetActive(false);
			}
		});
		UnityHost.Place<OverlayFX>(new GameObject("OverlayFX"));
	}
}
