using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// A stage played as the level holds it (StageScene): the equipment dialog is closed with a tap,
/// Stage spawns the ship, the wave comes in, the weapons fire on their own, the HUD takes taps.
/// The console is watched: an exception in a game message is a fault.
/// </summary>
public class StageTests : GameTest
{
	readonly StringWriter m_Log = new StringWriter();
	readonly TextWriter m_OldOut = Console.Out;

	public StageTests()
	{
		Console.SetOut(m_Log);
		GameSettings.SelectedStage = 1;
		GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		GameSettings.SelectedDifficulty = EGameDifficulty.Default;
		GameSettings.ControlType = GameSettings.EControlType.TOUCH;
		// The player has seen the intro, and the boot scene's ads manager stays across levels.
		SaveGame.IsIntroPlayed = true;
		UnityHost.Place<IDAdsManager>(new GameObject("IDAdsManager"));
	}

	public new void Dispose()
	{
		Console.SetOut(m_OldOut);
		base.Dispose();
	}

	/// <summary>Builds the level, lets the fade end, and closes the equipment dialog.</summary>
	void StartStage()
	{
		StageScene.Build();
		UnityHost.RunSeconds(1f);
		StageScene.Tap("BtnClose");
		Assert.True(Stage.singleton.isStarted());
	}

	/// <summary>Past the ship's fly-in: the player steers and the weapons fire.</summary>
	void StartFlying()
	{
		StartStage();
		UnityHost.RunSeconds(2.5f);
	}

	/// <summary>The game panel's collect button, then a tap while the summary fades in, which
	/// skips its counting and the medals' animation.</summary>
	static void CollectAndSkipSummary()
	{
		StageScene.Tap("BtnCollect");
		UnityHost.RunSeconds(0.4f);
		StageScene.Tap(new Vector3(10f, 10f, 0f));
		UnityHost.RunSeconds(3f);
	}

	void AssertNoExceptions()
	{
		string log = m_Log.ToString();
		Assert.False(log.Contains("Exception"), log);
	}

	/// <summary>A tap on the play field: lifting the finger slows the game and shows the power-up
	/// buttons; then a tap on one of them.</summary>
	static void SlowMotionThenTap(string buttonName)
	{
		StageScene.Tap(StageScene.ScreenPointOfWorld(Player.singleton.Position));
		UnityHost.RunFrames(1);
		StageScene.Tap(buttonName);
	}

	Bonus PutBonusOnShip(eBonusType type)
	{
		Bonus bonus = BonusManager.singleton.putBonus(type, Player.singleton.Position, false, 0f, false);
		UnityHost.RunFrames(2);
		return bonus;
	}

	// ================================================================ job 6: the stage

	[Fact]
	public void StageIsPlayedFromTheEquipDialogToTheLevelEndAndSavesBestScoreAndStars()
	{
		StartStage();
		float startZ = GameCamera.singleton.Position.z;
		UnityHost.RunSeconds(22f);

		// The camera scrolled to the level end with the ship under it; the wave was shot down.
		Assert.True(GameCamera.singleton.Position.z > 30f && startZ < 1f);
		Assert.InRange(Player.singleton.Position.z - GameCamera.singleton.Position.z, -25f, 25f);
		Assert.Equal(3, Stage.singleton._Stats_UnitsDestroyed);
		Assert.Equal(3, Stage.singleton._Stats_StarsCollected);
		Assert.True(Stage.singleton.isGameCompleted());
		Assert.Equal(2, PlayerPrefsWrapper.GetIntCloud("Stage1Status", 0));

		// Collect, then the summary; a tap as it fades in skips its counting.
		CollectAndSkipSummary();

		Assert.True(DialogManager.singleton.GetDialog("DialogSummaryStage").Visible);
		int best = PlayerPrefsWrapper.GetIntSecure("S1_HiS", 0);
		Assert.True(best > Stage.singleton.Points);
		Assert.Equal(best.ToString(), GameObject.Find("TotalPointsCounterText").GetComponent<TextMesh>().text);
		Assert.Equal(3, SaveGame.CurrentNumCollectedStars);
		AssertNoExceptions();
	}

	// ================================================================ job 7: the ship

	[Fact]
	public void ShipFollowsTouchRelativeTouchAndJoystickAndStaysOnScreen()
	{
		StartFlying();
		Transform ship = Player.singleton.transform;

		// Touch: the ship flies under the finger.
		UnityHost.SetTouches(new Touch(0, new Vector2(Screen.width * 0.8f, Screen.height * 0.3f)));
		UnityHost.RunSeconds(1.5f);
		Vector3 viewport = Camera.main.WorldToViewportPoint(Player.singleton.Position);
		Assert.InRange(viewport.x, 0.7f, 0.9f);
		// A finger past the screen's edge leaves the ship on screen.
		UnityHost.SetTouches(new Touch(0, new Vector2(Screen.width * 3f, Screen.height * 0.3f)));
		UnityHost.RunSeconds(1.5f);
		viewport = Camera.main.WorldToViewportPoint(Player.singleton.Position);
		Assert.InRange(viewport.x, 0.9f, 1f);
		// At the left edge the game panel takes its other power-up set; the ship goes on following.
		UnityHost.SetTouches(new Touch(0, new Vector2(0f, Screen.height * 0.4f)));
		UnityHost.RunSeconds(1.5f);
		UnityHost.SetTouches();
		UnityHost.RunFrames(3);
		UnityHost.SetTouches(new Touch(0, new Vector2(Screen.width * 0.5f, Screen.height * 0.3f)));
		UnityHost.RunSeconds(1.5f);
		Assert.InRange(Camera.main.WorldToViewportPoint(Player.singleton.Position).x, 0.4f, 0.6f);
		UnityHost.SetTouches();
		UnityHost.RunFrames(2);

		// Relative touch: the ship keeps its distance to the finger and moves as far as the finger.
		GameSettings.ControlType = GameSettings.EControlType.RELATIVE_TOUCH;
		float startX = ship.localPosition.x;
		Vector3 finger = new Vector3(Screen.width * 0.5f, Screen.height * 0.2f, 0f);
		UnityHost.SetTouches(new Touch(0, new Vector2(finger.x, finger.y)));
		UnityHost.RunSeconds(0.5f);
		Assert.InRange(ship.localPosition.x, startX - 0.1f, startX + 0.1f);
		// The camera looks straight down, so the ground lies at its height.
		float depth = Camera.main.transform.position.y;
		float fingerStep = Camera.main.ScreenToWorldPoint(new Vector3(finger.x, finger.y, depth)).x
			- Camera.main.ScreenToWorldPoint(new Vector3(finger.x - Screen.width * 0.2f, finger.y, depth)).x;
		UnityHost.SetTouches(new Touch(0, new Vector2(finger.x - Screen.width * 0.2f, finger.y)));
		UnityHost.RunSeconds(1.5f);
		Assert.InRange(startX - ship.localPosition.x, fingerStep * 0.9f, fingerStep * 1.1f);
		UnityHost.SetTouches();
		UnityHost.RunFrames(2);

		// Joystick: the stick pushed right moves the ship right, not forward.
		GameSettings.ControlType = GameSettings.EControlType.JOYSTICK;
		Vector3 before = ship.localPosition;
		UnityHost.SetAxis("Horizontal", 1f);
		UnityHost.RunSeconds(0.5f);
		UnityHost.SetAxis("Horizontal", 0f);
		Assert.True(ship.localPosition.x - before.x > 1f);
		Assert.InRange(ship.localPosition.z - before.z, -0.2f, 0.2f);
		AssertNoExceptions();
	}

	// ================================================================ job 8: player weapons

	[Fact]
	public void PlayerWeaponsFireShotsMissilesLaserAndMegaBomb()
	{
		SaveGame.UpgradeLevelMissileShotFrequency = 0;
		SaveGame.UpgradeLevelLaserEnergy = 0;
		SaveGame.UpgradeLevelMegaBomb = 0;
		SaveGame.UpgradeLevelDoubleShotFrequency = 0;
		int nMissiles = 0, nWaves = 0;
		Action<BulletWave> onWave = w => nWaves++;
		BulletWave.EventBulletWaveCreated += onWave;
		try
		{
			StartFlying();
			// The wave comes in: the main gun and the missiles fire at it.
			for (int i = 0; i < 60 && nMissiles == 0; i++)
			{
				UnityHost.RunFrames(1);
				nMissiles = UnityEngine.Object.FindObjectsOfType(typeof(BulletMissile)).Length;
			}
			Assert.True(nMissiles > 0);
			Assert.True(UnityEngine.Object.FindObjectsOfType(typeof(Bullet)).Length > nMissiles);
			// The owned double shot fires its own shots beside the main gun's.
			UnityHost.RunSeconds(1f);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(Bullet)), b => b.name == "BulletDouble(Clone)");

			// Laser: a charge picked up, the button held burns it.
			PutBonusOnShip(eBonusType.WeaponLaser);
			Weapon_Laser laser = (Weapon_Laser)Player.singleton.GetWeaponOfType(eWeaponType.Laser);
			Assert.True(laser.HaveEnergy);
			SlowMotionThenTap("BtnLaser");
			Assert.True(laser.IsFiring);
			// The ship panel shows while the laser's button is held.
			Assert.True(((ShipPanel)UnityEngine.Object.FindObjectOfType(typeof(ShipPanel))).Visible);
			UnityHost.RunSeconds(1.5f);
			Assert.False(laser.IsFiring);
			Assert.False(laser.HaveEnergy);

			// Mega bomb: a bomb picked up, the button (once slow motion may come back after the
			// laser) sets off the growing wave.
			PutBonusOnShip(eBonusType.MegaBomb);
			Assert.Equal(1, SaveGame.CollectedNumMegaBomb);
			UnityHost.RunSeconds(6f);
			// An enemy near the ship: the bomb's wave destroys it and leaves the ship whole.
			GameObject unit = (GameObject)UnityEngine.Object.Instantiate(GameObject.Find("Wave1").GetComponent<Wave>().EnemyPrefab, Player.singleton.Position + new Vector3(0f, 0f, 3f), Quaternion.identity);
			UnityHost.RunFrames(1);
			float fShield = Player.singleton.Shield;
			int nLives = Stage.singleton.Lifes;
			SlowMotionThenTap("BtnMagaBomb");
			Assert.Equal(1, nWaves);
			Assert.Equal(0, SaveGame.CollectedNumMegaBomb);
			UnityHost.RunSeconds(1.5f);
			Assert.False(unit);
			Assert.True(Player.singleton.Shield >= fShield);
			Assert.Equal(nLives, Stage.singleton.Lifes);
		}
		finally
		{
			BulletWave.EventBulletWaveCreated -= onWave;
		}
		AssertNoExceptions();
	}

	// ================================================================ job 10: bonuses and equipment

	[Fact]
	public void BonusesGiveStarsLivesShieldsWeaponsMagnetAndEnergyShield()
	{
		SaveGame.UpgradeLevelMissileShotFrequency = 0;
		SaveGame.UpgradeLevelEnergyShield = 0;
		SaveGame.UpgradeLevelMagnet = 0;
		StartFlying();
		Player player = Player.singleton;

		int nStars = SaveGame.CurrentNumCollectedStarsNotSafe;
		PutBonusOnShip(eBonusType.Star);
		Assert.Equal(1, Stage.singleton._Stats_StarsCollected);
		Assert.Equal(nStars + 1, SaveGame.CurrentNumCollectedStarsNotSafe);
		// The HUD counts the stage's stars with the saved ones.
		Assert.Equal((nStars + 1).ToString(), ((DialogGamePanel)UnityEngine.Object.FindObjectOfType(typeof(DialogGamePanel)))._CollectedStars.text);

		PutBonusOnShip(eBonusType.Life);
		Assert.Equal(2, Stage.singleton.Lifes);

		player.Shield = 5f;
		PutBonusOnShip(eBonusType.Shield);
		Assert.Equal(6f, player.Shield);

		PutBonusOnShip(eBonusType.WeaponSingleShoot);
		Assert.Equal(0, player.GetWeaponOfType(eWeaponType.SingleShot).FireRateUpgradeLevel);
		PutBonusOnShip(eBonusType.WeaponMissile);
		Assert.Equal(0, player.GetWeaponOfType(eWeaponType.Missile).FireRateUpgradeLevel);

		int nMagnets = 0;
		Action onMagnet = () => nMagnets++;
		ShipEquipment_Magnet.EventMagnetActivated += onMagnet;
		try
		{
			PutBonusOnShip(eBonusType.Magnet);
		}
		finally
		{
			ShipEquipment_Magnet.EventMagnetActivated -= onMagnet;
		}
		Assert.Equal(1, nMagnets);

		// The energy shield: a charge picked up, the button raises it and it takes the hits.
		PutBonusOnShip(eBonusType.EnergyShield);
		Assert.Equal(1, SaveGame.CollectedNumEnergyShield);
		SlowMotionThenTap("BtnEnergyShield");
		player.TakeDamage(3f, player.Position);
		Assert.Equal(6f, player.Shield);
		AssertNoExceptions();
	}

	// ================================================================ rules

	[Fact]
	public void KillsGivePointsAndTenInARowGiveTheComboBonusUntilTheShipIsHit()
	{
		StartFlying();
		Stage.singleton._DistanceBonusScore = 0;
		Player.singleton.god_mode = true;
		GameObject enemyPrefab = GameObject.Find("Wave1").GetComponent<Wave>().EnemyPrefab;
		int nStart = Stage.singleton.Points;
		for (int i = 0; i < 10; i++)
		{
			UnityEngine.Object.Instantiate(enemyPrefab, Player.singleton.Position, Quaternion.identity);
			UnityHost.RunFrames(2);
		}
		// Ten kills of 100 points (and their stars) and the first combo level's 100.
		Assert.Equal(100, Stage.singleton.CollectedPornoPoints);
		Assert.Equal(1000 + 100 + 10 * Stage.singleton._Stats_StarsCollected, Stage.singleton.Points - nStart);

		// A hit by an enemy shot ends the combo: the next ten kills start from zero again.
		int nLevels = 0;
		Action<int, int, int, int> onCombo = (min, cur, max, level) => nLevels = level;
		Stage.EventPornoPointsChanged += onCombo;
		try
		{
			Bullet shot = NewEnemyShot(Player.singleton.Position);
			UnityHost.RunFrames(2);
			Assert.False(shot);
			Assert.Equal(0, nLevels);
		}
		finally
		{
			Stage.EventPornoPointsChanged -= onCombo;
		}
		AssertNoExceptions();
	}

	/// <summary>A hostile shot of damage 1 at the point (the main gun's bullet, fired by an enemy).</summary>
	static Bullet NewEnemyShot(Vector3 position)
	{
		Bullet prefab = ((Weapon_SingleShot)Player.singleton.GetWeaponOfType(eWeaponType.SingleShot))._WeaponLevels[0]._Prefab;
		Bullet shot = (Bullet)UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
		shot.Damage = 1f;
		shot.projectedByPlayer = false;
		return shot;
	}

	[Fact]
	public void LostLivesReviveTheShipUntilNoneIsLeftThenGameOver()
	{
		StartFlying();
		GameObject enemyPrefab = GameObject.Find("Wave1").GetComponent<Wave>().EnemyPrefab;
		PutBonusOnShip(eBonusType.Life);
		bool bGameOver = false;
		Action onGameOver = () => bGameOver = true;
		Stage.EventGameOver += onGameOver;
		try
		{
			Ram(enemyPrefab);
			Assert.Equal(1, Stage.singleton.Lifes);
			Assert.False(Player.singleton.ShipModel.gameObject.activeSelf);
			// Back after a second, untouchable while it revives, then full shield.
			UnityHost.RunSeconds(1.5f);
			Assert.True(Player.singleton.ShipModel.gameObject.activeSelf);
			Assert.Equal(Player.singleton.CurrentMaxShield, Player.singleton.Shield);
			Ram(enemyPrefab);
			Assert.Equal(Player.singleton.CurrentMaxShield, Player.singleton.Shield);
			UnityHost.RunSeconds(3f);
			Ram(enemyPrefab);
			Assert.Equal(0, Stage.singleton.Lifes);
			Assert.True(bGameOver);
			Assert.True(Stage.singleton.isGameOver());
		}
		finally
		{
			Stage.EventGameOver -= onGameOver;
		}
		AssertNoExceptions();
	}

	/// <summary>An enemy that hits as hard as the whole shield flies into the ship.</summary>
	static void Ram(GameObject enemyPrefab)
	{
		GameObject enemy = (GameObject)UnityEngine.Object.Instantiate(enemyPrefab, Player.singleton.Position, Quaternion.identity);
		enemy.GetComponent<Enemy>()._Damage = 100f;
		UnityHost.RunFrames(2);
	}

	// ================================================================ job 12: pause

	[Fact]
	public void PauseStopsTheGameShowsMissionsResumesAndRestarts()
	{
		StartFlying();
		StageScene.Tap("BtnQuit");
		UnityHost.RunSeconds(1f);
		TDialog pause = DialogManager.singleton.GetDialog("DialogQuitGame");
		Assert.True(pause.Visible);
		Assert.Equal(0f, Time.timeScale);
		// The stage's missions are listed.
		Assert.Equal(MissionsManager.singleton._Missions[0].Description, GameObject.Find("MissionText0").GetComponent<TextMesh>().text);
		// Its music slider, drawn to the left, turns the music down.
		MenuScene.Drag(((DialogQuitStage)pause)._SliderMusic, -1f);
		Assert.True(GameSettings.MusicVolume < 1f);
		// A touch beside its buttons goes to the pause alone: the stage stays still under it.
		int nPoints = Stage.singleton.Points;
		StageScene.Tap(new Vector3(Screen.width * 0.5f, 100f, 0f));
		UnityHost.RunSeconds(1f);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(nPoints, Stage.singleton.Points);

		// Resume: the pause closes and the game runs again.
		StageScene.Tap("BtnResume");
		UnityHost.RunSeconds(1f);
		Assert.False(pause.Visible);
		StageScene.Tap(StageScene.ScreenPointOfWorld(Player.singleton.Position + Vector3.forward));
		UnityHost.SetTouches(new Touch(0, new Vector2(Screen.width * 0.5f, Screen.height * 0.3f)));
		UnityHost.RunSeconds(1f);
		Assert.Equal(1f, Time.timeScale);
		UnityHost.SetTouches();

		// Restart, confirmed: the stage level is loaded again.
		Stage oldStage = Stage.singleton;
		SlowMotionThenTap("BtnQuit");
		UnityHost.RunSeconds(1f);
		StageScene.Tap("BtnRestart");
		UnityHost.RunSeconds(1f);
		StageScene.Tap("BtnYes");
		UnityHost.RunSeconds(2f);
		Assert.False(oldStage);
		Assert.True(Stage.singleton);
		Assert.False(Stage.singleton.isStarted());
		// The restarted stage runs at normal speed and is played again: news, select, GO.
		Assert.Equal(1f, Time.timeScale);
		UnityHost.RunSeconds(3f);
		StageScene.Tap("BtnNext");
		UnityHost.RunSeconds(2f);
		StageScene.Tap("BtnGO");
		UnityHost.RunSeconds(5f);
		StageScene.Tap("BtnClose");
		Assert.True(Stage.singleton.isStarted());
		AssertNoExceptions();
	}

	// ================================================================ job 13: game over and summary

	[Fact]
	public void GameOverLeadsToTheSummaryWithItsCountersBonusesAndNewBest()
	{
		PlayerPrefsWrapper.SetIntSecure("S1_HiS", 100000);
		StartFlying();
		Ram(GameObject.Find("Wave1").GetComponent<Wave>().EnemyPrefab);
		Assert.True(Stage.singleton.isGameOver());
		int nPoints = Stage.singleton.Points;

		CollectAndSkipSummary();
		Assert.False(DialogManager.singleton.GetDialog("DialogGamePanel").Visible);
		Assert.True(DialogManager.singleton.GetDialog("DialogSummaryStage").Visible);
		// A normal stage's summary names its stage number.
		Assert.EndsWith(" 01", GameObject.Find("_TextCurrentStage").GetComponent<TextMesh>().text);

		// Hit once, no stars and no kills: no bonus; the score is the base points; no new best.
		Assert.Equal(nPoints.ToString(), GameObject.Find("BasePointsCounterText").GetComponent<TextMesh>().text);
		Assert.Equal("0%", GameObject.Find("DestroyedObjectsPointsCounterText").GetComponent<TextMesh>().text);
		Assert.False(GameObject.Find("DestroyedObjectsBonusSlot"));
		Assert.Equal(100000, PlayerPrefsWrapper.GetIntSecure("S1_HiS", 0));
		Assert.True(GameObject.Find("BtnNextStage"));
		AssertNoExceptions();
	}

	// ================================================================ rules

	[Fact]
	public void DistanceBonusIsPaidAlongTheWayAndInFullWhenABonusStageIsWonByKills()
	{
		StartStage();
		Stage stage = Stage.singleton;
		UnityHost.RunSeconds(3f);
		// Paid in steps of at least 100 as the camera flies toward the level end at z 80.
		int nDistance = stage.Points - 100 * stage._Stats_UnitsDestroyed - 10 * stage._Stats_StarsCollected;
		Assert.InRange(nDistance, stage.DistanceBonusScore - 100, stage.DistanceBonusScore);
		Assert.InRange(nDistance, 100, 300);

		// A bonus stage ends when its units are all down, short of the level end: the rest of the
		// bonus is paid then.
		stage._BonusStage = true;
		UnityHost.RunSeconds(3f);
		// The gunship off the ship's line is brought down too.
		foreach (Enemy enemy in UnityEngine.Object.FindObjectsOfType(typeof(Enemy)))
		{
			enemy.TakeDamage(1000f);
		}
		UnityHost.RunSeconds(3f);
		Assert.True(stage.isGameCompleted());
		Assert.True(GameCamera.singleton.Position.z < 30f);
		Assert.Equal(1000, stage.Points - 100 * stage._Stats_UnitsDestroyed - 10 * stage._Stats_StarsCollected);
		AssertNoExceptions();
	}

	[Fact]
	public void ShieldTakesContactAndShotDamageAndRegeneratesWithTheCard()
	{
		PlayerPrefsWrapper.SetIntSecure("CCard10", 1);
		StartFlying();
		Player player = Player.singleton;
		Assert.Equal(10f, player.CurrentMaxShield);

		// Contact: the enemy's damage 30 times a second, for the frame it touches (it dies at once).
		GameObject enemy = (GameObject)UnityEngine.Object.Instantiate(GameObject.Find("Wave1").GetComponent<Wave>().EnemyPrefab, player.Position, Quaternion.identity);
		UnityHost.RunFrames(2);
		Assert.False(enemy);
		Assert.InRange(player.Shield, 9f, 9.2f);
		Assert.True(Stage.singleton._Stats_ShipTookDamage);

		// A shot takes its damage.
		NewEnemyShot(player.Position);
		UnityHost.RunFrames(2);
		Assert.InRange(player.Shield, 8f, 8.6f);

		// The regeneration card gives back half the shield a second, up to the full shield.
		float fHit = player.Shield;
		UnityHost.RunSeconds(0.2f);
		Assert.True(player.Shield > fHit);
		UnityHost.RunSeconds(1f);
		Assert.Equal(10f, player.Shield);
		AssertNoExceptions();
	}

	[Fact]
	public void MagnetPullsNearbyBonusesToTheShip()
	{
		SaveGame.UpgradeLevelMagnet = 0;
		StartFlying();
		Stage.singleton._DistanceBonusScore = 0;
		Bonus star = BonusManager.singleton.putBonus(eBonusType.Star, Player.singleton.Position + new Vector3(2.5f, 0f, 3f), false, 0f, false);
		UnityHost.RunFrames(3);
		float fStartX = star.Position.x;
		UnityHost.RunFrames(3);
		Assert.True(star.Position.x < fStartX);
		bool bCollected = false;
		Action<BonusStar> onStar = b => bCollected |= b == star;
		BonusStar.EventStarCollected += onStar;
		try
		{
			UnityHost.RunSeconds(2f);
		}
		finally
		{
			BonusStar.EventStarCollected -= onStar;
		}
		Assert.True(bCollected);
		ShipEquipment_Magnet magnet = (ShipEquipment_Magnet)UnityEngine.Object.FindObjectOfType(typeof(ShipEquipment_Magnet));
		Assert.True(magnet.IsActive);
		UnityHost.RunSeconds(10f);
		Assert.False(magnet.IsActive);
		AssertNoExceptions();
	}

	[Fact]
	public void FireRateRisesWithEachPickUpAndTheLevelsDropWhenTheShipIsLost()
	{
		StartFlying();
		Player player = Player.singleton;
		WeaponPlayer gun = player.GetWeaponOfType(eWeaponType.SingleShot);

		// A long run of kills drops fire-rate power-ups by the gun's chance; those out and not
		// collected lower it, to none once ten are out.
		int nOut = 0, nMostOut = 0, nDropped = 0;
		Action<Bonus> onOut = b => { if (b.Type == eBonusType.WeaponSingleShoot) { nDropped++; nMostOut = Math.Max(nMostOut, ++nOut); } };
		Action<Bonus> onGone = b => { if (b.Type == eBonusType.WeaponSingleShoot) nOut--; };
		Bonus.EventCreated += onOut;
		Bonus.EventDestroyed += onGone;
		try
		{
			for (int i = 0; i < 100; i++)
			{
				GameObject unit = (GameObject)UnityEngine.Object.Instantiate(GameObject.Find("Wave1").GetComponent<Wave>().EnemyPrefab, player.Position + new Vector3(-3f, 0f, 8f), Quaternion.identity);
				UnityHost.RunFrames(1);
				unit.GetComponent<Enemy>().TakeDamage(100f);
				UnityHost.RunFrames(1);
			}
		}
		finally
		{
			Bonus.EventCreated -= onOut;
			Bonus.EventDestroyed -= onGone;
		}
		Assert.True(nDropped > 0);
		Assert.InRange(nMostOut, 1, 10);
		foreach (Bonus b in UnityEngine.Object.FindObjectsOfType(typeof(Bonus)))
		{
			UnityEngine.Object.Destroy(b.gameObject);
		}
		// Back to the start's fire rate (the ship may have flown into a power-up), and no more drops
		// from kills, for the counts below.
		((Weapon_SingleShot)gun)._UpgradeProbabilityCurve = new AnimationCurve();
		gun.FireRateUpgradeLevel = -1;
		player.GetWeaponOfType(eWeaponType.DoubleShot).FireRateUpgradeLevel = -1;
		UnityHost.RunFrames(1);

		int nFired = Stage.singleton._Stats_ShotsFired;
		UnityHost.RunSeconds(2f);
		int nSlow = Stage.singleton._Stats_ShotsFired - nFired;

		for (int i = 0; i < 10; i++)
		{
			PutBonusOnShip(eBonusType.WeaponSingleShoot);
		}
		// Ten pick-ups: the top level, which fires 1.5 times as fast.
		Assert.Equal(9, gun.FireRateUpgradeLevel);
		Assert.Equal(10, player.GetSingleShotFireRate());
		nFired = Stage.singleton._Stats_ShotsFired;
		UnityHost.RunSeconds(2f);
		int nFast = Stage.singleton._Stats_ShotsFired - nFired;
		Assert.InRange(nFast, nSlow * 1.4f, nSlow * 1.6f + 1);

		// Lost with the ship: dropped where it was, one pick-up for each level.
		PutBonusOnShip(eBonusType.Life);
		int nBonuses = 0;
		Action<Bonus> onCreated = b => { if (b.Type == eBonusType.WeaponSingleShoot) nBonuses++; };
		Bonus.EventCreated += onCreated;
		try
		{
			Ram(GameObject.Find("Wave1").GetComponent<Wave>().EnemyPrefab);
		}
		finally
		{
			Bonus.EventCreated -= onCreated;
		}
		Assert.Equal(10, nBonuses);
		Assert.Equal(-1, gun.FireRateUpgradeLevel);
		Assert.Equal(-1, player.GetWeaponOfType(eWeaponType.DoubleShot).FireRateUpgradeLevel);
		AssertNoExceptions();
	}

	// ================================================================ job 9: enemy weapons

	[Fact]
	public void EnemyWeaponsFireSingleShotsBurstsShowersAndAWaveOnDeath()
	{
		StartFlying();
		Player.singleton.god_mode = true;
		Bullet shot = ((Weapon_SingleShot)Player.singleton.GetWeaponOfType(eWeaponType.SingleShot))._WeaponLevels[0]._Prefab;
		Bullet wave = ((Weapon_MegaBomb)Player.singleton.GetWeaponOfType(eWeaponType.MegaBomb))._WeaponLevels[0]._Prefab;

		Assert.Equal(1, HostileShotsOf<Weapon_HostileSingleShot>(shot, w => w._FireRate = 0.4f));
		Assert.Equal(3, HostileShotsOf<Weapon_HostileSikacz>(shot, w => { w._Rounds = 3; w._FireDeltaTime = 0.05f; w._FireRate = 5f; }));
		Assert.Equal(5, HostileShotsOf<Weapon_HostilePrysznic>(shot, w => { w._Rounds = 1; w._Bullets = 5; w._FireDeltaAngle = 10f; w._FireRate = 5f; w._OnFireParticleFX = null; }));

		// The wave weapon fires when its unit is destroyed.
		int nWaves = 0;
		Action<BulletWave> onWave = b => nWaves++;
		BulletWave.EventBulletWaveCreated += onWave;
		try
		{
			GameObject unit = (GameObject)UnityEngine.Object.Instantiate(GameObject.Find("Wave1").GetComponent<Wave>().EnemyPrefab, Player.singleton.Position + new Vector3(0f, 0f, 8f), Quaternion.identity);
			UnityHost.Place<Weapon_HostileWave>(unit, w => { w._BulletPrefab = wave; w._FireFxSequence = null; w._FireFx = null; });
			UnityHost.RunFrames(1);
			unit.GetComponent<Enemy>().TakeDamage(100f);
			UnityHost.RunFrames(1);
		}
		finally
		{
			BulletWave.EventBulletWaveCreated -= onWave;
		}
		Assert.Equal(1, nWaves);
		AssertNoExceptions();
	}

	[Fact]
	public void HostileParticleLaserBurnsTheShipWhileItIsInTheBeam()
	{
		StartFlying();
		Player player = Player.singleton;
		// The stage levels' beam ahead of the ship, aimed at it (10 particles a second at speed 5),
		// its trigger box reaching over the ship.
		ParticleLaser laser = Levels.NewBeam(null, player.Position + new Vector3(0f, 0f, 4f));
		GameObject beam = laser.gameObject;
		ParticleSystem emitter = laser._LaserEmitter;
		float fShield = player.Shield;
		UnityHost.RunSeconds(1.5f);
		// Each particle that reaches the ship is taken away and burns half a shield point: of the
		// 15 emitted, those not yet in flight.
		int nHits = Mathf.RoundToInt((fShield - player.Shield) / 0.5f);
		Assert.True(nHits > 5);
		Assert.Equal(15, nHits + emitter.particleCount);

		// The beam swings aside: the ship leaves its trigger and the laser stops, so the particles
		// still in flight pass through the ship harmlessly.
		fShield = player.Shield;
		beam.transform.position += new Vector3(3f, 0f, 0f);
		UnityHost.RunSeconds(1f);
		Assert.False(laser.enabled);
		Assert.Equal(fShield, player.Shield);

		// Back on the ship while a mega bomb's wave grows there: the wave takes the particles, the
		// ship takes no damage.
		beam.transform.position -= new Vector3(3f, 0f, 0f);
		Bullet bomb = ((Weapon_MegaBomb)player.GetWeaponOfType(eWeaponType.MegaBomb))._WeaponLevels[0]._Prefab;
		UnityEngine.Object.Instantiate(bomb, player.Position, Quaternion.identity);
		UnityHost.RunSeconds(0.9f);
		Assert.True(laser.enabled);
		Assert.Equal(fShield, player.Shield);
		AssertNoExceptions();
	}

	/// <summary>An enemy weapon ahead of the ship, aimed at it: the shots in flight half a second after its first round.</summary>
	static int HostileShotsOf<T>(Bullet prefab, Action<T> init) where T : WeaponHostile
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.position = Player.singleton.Position + new Vector3(0f, 0f, 8f);
		go.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		UnityHost.Place<T>(go, w =>
		{
			w._BulletPrefab = prefab;
			w._BulletSpeed = 4f;
			w._FireFxSequence = null;
			w._FireFx = null;
			init(w);
		});
		UnityHost.RunSeconds(0.5f);
		int nShots = 0;
		foreach (Bullet b in UnityEngine.Object.FindObjectsOfType(typeof(Bullet)))
		{
			if (!b.projectedByPlayer) nShots++;
		}
		UnityEngine.Object.Destroy(go);
		foreach (Bullet b in UnityEngine.Object.FindObjectsOfType(typeof(Bullet)))
		{
			UnityEngine.Object.Destroy(b.gameObject);
		}
		UnityHost.RunFrames(1);
		return nShots;
	}

	// ================================================================ job 14: endless stage and boss outro

	// ================================================================ job 11: HUD

	[Fact]
	public void HudShowsComboSlowMotionAndShipHealth()
	{
		StageScene.Build();
		ShipPanel shipPanel = UnityHost.Place<ShipPanel>(new GameObject("ShipPanel"), p => p._SfxHealthLow = null);
		UnityHost.RunSeconds(1f);
		StageScene.Tap("BtnClose");
		UnityHost.RunSeconds(2.5f);
		DialogGamePanel panel = (DialogGamePanel)DialogManager.singleton.GetDialog("DialogGamePanel");

		// Ten kills in a row: the combo's first level is named.
		Player.singleton.god_mode = true;
		GameObject enemyPrefab = GameObject.Find("Wave1").GetComponent<Wave>().EnemyPrefab;
		for (int i = 0; i < 10; i++)
		{
			UnityEngine.Object.Instantiate(enemyPrefab, Player.singleton.Position, Quaternion.identity);
			UnityHost.RunFrames(2);
		}
		Assert.Equal("NICE", panel._PornoLevel.text);

		// Lifting the finger slows the game down and shows the pause button; a finger down again
		// brings it back to speed.
		StageScene.Tap(StageScene.ScreenPointOfWorld(Player.singleton.Position));
		UnityHost.RunSeconds(1f);
		Assert.InRange(Time.timeScale, 0.09f, 0.11f);
		Assert.True(panel._BtnPause.Visible);
		UnityHost.SetTouches(new Touch(0, new Vector2(Screen.width * 0.5f, Screen.height * 0.4f)));
		UnityHost.RunSeconds(1f);
		Assert.Equal(1f, Time.timeScale);

		// The ship panel shows the shield left.
		Player.singleton.god_mode = false;
		Player.singleton.TakeDamage(1f, Player.singleton.Position);
		Assert.Equal("90%", shipPanel._TextHealthPercent.text);

		UnityHost.SetTouches();
		AssertNoExceptions();
	}

	// ================================================================ job 15: tutorial

	[Fact]
	public void TutorialTimerCountsDownAndItsButtonSpeedsItUpAndTheTouchHintBlinks()
	{
		StageScene.Build();
		bool bFinished = false;
		Action onFinished = () => bFinished = true;
		TutorialDialogTimer.EventCounterFinished += onFinished;
		try
		{
			GameObject timerObject = new GameObject("TutorialTimer");
			timerObject.transform.position = StageScene.GuiOrigin;
			BoxCollider speedUpCollider = timerObject.AddComponent<BoxCollider>();
			TutorialDialogTimer timer = UnityHost.Place<TutorialDialogTimer>(timerObject, t =>
			{
				t._Seconds = 15f;
				t._SpeedUpBtn._Collider = speedUpCollider;
			});
			UnityHost.RunSeconds(3f);
			Assert.Equal("00:12", timer._TextMesh.text);
			Assert.True(timer._Info2.activeSelf);
			Assert.True(timer._BlinkBtnSpeedUp.activeSelf);

			// A click on the speed-up button ends the count at once.
			UnityHost.SetMousePosition(GUICamera.singleton._GUICamera.WorldToScreenPoint(StageScene.GuiOrigin));
			UnityHost.SetMouseButton(0, true);
			UnityHost.RunFrames(1);
			UnityHost.SetMouseButton(0, false);
			UnityHost.RunSeconds(1f);
			Assert.Equal("00:00", timer._TextMesh.text);
			Assert.True(timer._Info3.activeSelf);
			Assert.True(bFinished);
		}
		finally
		{
			TutorialDialogTimer.EventCounterFinished -= onFinished;
		}

		GameObject hint = new GameObject("TouchHint");
		MeshRenderer hintRenderer = hint.AddComponent<MeshRenderer>();
		UnityHost.Place<TutorialTouchScreen>(hint, t => t._TimeBtwFrames = 0.5f);
		UnityHost.RunSeconds(0.55f);
		Assert.Equal(new Vector2(0.5f, 0f), hintRenderer.material.GetTextureOffset("_MainTex"));
		UnityHost.RunSeconds(0.5f);
		Assert.Equal(Vector2.zero, hintRenderer.material.GetTextureOffset("_MainTex"));
		AssertNoExceptions();
	}

	// ================================================================ job 22: effects and sounds

	[Fact]
	public void RainSetsInWithTheGameAndDiesDownAtTheGameOverItsSoundFollowingIt()
	{
		StageScene.Build();
		GameObject rainObject = new GameObject("Rain");
		ParticleSystem rain = rainObject.AddComponent<ParticleSystem>();
		rain.emissionRate = 0f;
		AudioSource rainSound = rainObject.AddComponent<AudioSource>();
		rainSound.clip = AudioClip.Create("Rain", 44100, 1, 44100, false, false);
		rainSound.loop = true;
		UnityHost.Place<SfxStage>(rainObject);
		UnityHost.Place<RainFX>(rainObject);
		// The level asks for rain: its sound starts at once, silent, the rain waits for the game.
		rainObject.SendMessage("SetRate", new float[] { 150f, 0.2f });
		UnityHost.RunSeconds(1f);
		Assert.True(rainSound.isPlaying);
		Assert.Equal(0f, rainSound.volume);
		Assert.Equal(0f, rain.emissionRate);

		// The game starts: the rain reaches its rate, its sound as loud as the music is quiet.
		float fMusicVolume = GameSettings.MusicVolume;
		GameSettings.MusicVolume = 0.25f;
		try
		{
			StageScene.Tap("BtnClose");
			UnityHost.RunSeconds(2.5f);
			Assert.Equal(150f, rain.emissionRate);
			Assert.Equal(0.75f, rainSound.volume, 3);

			// Game over, collected: once the game over dialog is shown, the rain dies down.
			Ram(GameObject.Find("Wave1").GetComponent<Wave>().EnemyPrefab);
			StageScene.Tap("BtnCollect");
			UnityHost.RunSeconds(2f);
			Assert.Equal(0f, rain.emissionRate);
			Assert.Equal(0f, rainSound.volume, 3);
		}
		finally
		{
			GameSettings.MusicVolume = fMusicVolume;
		}
		AssertNoExceptions();
	}

	static int CountNamed(string name)
	{
		int n = 0;
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
		{
			if (go.name == name) n++;
		}
		return n;
	}

	static Material Named(string name)
	{
		Material material = new Material(Shader.Find("Diffuse"));
		material.name = name;
		return material;
	}

	[Fact]
	public void EffectsAndSoundsDoTheirPartOnRenderersParticlesAndSounds()
	{
		// Render queue and the platform's material.
		GameObject quad = new GameObject("Quad");
		MeshRenderer quadRenderer = quad.AddComponent<MeshRenderer>();
		UnityHost.Place<RenderQueue>(quad, r => { r._Type = RenderQueue.RenderQueueType.Transparent; r._Offset = 5; });
		GameObject logo = new GameObject("Logo");
		MeshRenderer logoRenderer = logo.AddComponent<MeshRenderer>();
		UnityHost.Place<PlatformMaterial>(logo, m => m._Android = Named("Android"));
		// A transition runs its shader value from 0 to 1, then takes its target material.
		GameObject fader = new GameObject("Fader");
		MeshRenderer faderRenderer = fader.AddComponent<MeshRenderer>();
		UnityHost.Place<TransitionShader>(fader, t => { t._TargetMaterial = Named("Target"); t._TransitionTime = 1f; });
		// Particles: one a button press frame, one an interval with its start rotation, and
		// emission stopped once the emitter stands still.
		GameObject sparks = new GameObject("Sparks");
		ParticleSystem sparksSystem = sparks.AddComponent<ParticleSystem>();
		sparksSystem.emissionRate = 0f;
		UnityHost.Place<ParticleEmitByButton>(sparks);
		GameObject rotor = new GameObject("Rotor");
		ParticleSystem rotorSystem = rotor.AddComponent<ParticleSystem>();
		rotorSystem.emissionRate = 0f;
		UnityHost.Place<ParticleSystemStartRotation>(rotor, r => { r._Angles = new float[] { 0f, 90f }; r._TimeInterval = 0.5f; });
		GameObject trail = new GameObject("Trail");
		ParticleSystem trailSystem = trail.AddComponent<ParticleSystem>();
		UnityHost.Place<ParticleEmissionStop>(trail);
		// A piston's ends face each other.
		GameObject piston = new GameObject("Piston");
		Transform top = new GameObject("Top").transform;
		top.position = new Vector3(0f, 2f, 0f);
		Transform bottom = new GameObject("Bottom").transform;
		UnityHost.Place<Piston>(piston, p => { p._Top = top; p._Bottom = bottom; });
		// Shadow casters report themselves.
		int nShadows = 0;
		Action<ShadowCaster> onShadow = c => nShadows++;
		ShadowCaster.EventCreated += onShadow;
		// Sounds: one at once, and a one-shot that removes itself after its clip.
		GameObject sfxPrefab = UnityHost.NewPrefab("Sfx");
		sfxPrefab.AddComponent<AudioSource>().clip = AudioClip.Create("Boom", 44100, 1, 44100, false, false);
		UnityHost.Place<PlayManagedSound>(new GameObject("Jingle"), s => s._SfxPrefab = sfxPrefab);
		GameObject oneShot = new GameObject("OneShot");
		AudioSource oneShotSource = oneShot.AddComponent<AudioSource>();
		oneShotSource.clip = AudioClip.Create("Bang", 44100, 1, 44100, false, false);
		UnityHost.Place<SfxDontDestroyOnLoad>(oneShot, s => s._AuiodSource = oneShotSource);
		// Random sounds every half second for a second: the one that ends the time plays too.
		GameObject thunderPrefab = UnityHost.NewPrefab("Thunder");
		thunderPrefab.AddComponent<AudioSource>().clip = AudioClip.Create("Thunder", 44100 * 5, 1, 44100, false, false);
		UnityHost.Place<PlayRandomSounds>(new GameObject("Storm"), s => { s._SfxPrefabs = new GameObject[] { thunderPrefab }; s._TotalTime = 1f; s._MinInterval = s._MaxInterval = 0.5f; });
		// The intro boss's laser pulses; its sound plays and its effects come in steps.
		GameObject owlLaser = new GameObject("OwlLaser");
		MeshRenderer owlRenderer = owlLaser.AddComponent<MeshRenderer>();
		Animation owlAnimation = owlLaser.AddComponent<Animation>();
		AnimationClip owlClip = new AnimationClip();
		owlClip.SetCurve("", typeof(Transform), "localScale.x", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(3f, 2f)));
		owlAnimation.AddClip(owlClip, "Fire");
		owlAnimation.Play("Fire");
		AudioSource owlSound = owlLaser.AddComponent<AudioSource>();
		owlSound.clip = AudioClip.Create("Hum", 44100 * 5, 1, 44100, false, false);
		owlSound.Play();
		UnityHost.Place<SfxFade>(owlLaser);
		UnityHost.Place<IntroBossLaserFade>(owlLaser, f => f._Renderer = owlRenderer);
		GameObject owlSpark = new GameObject("OwlSpark");
		UnityHost.Place<IDT_FxSequencer>(owlLaser, q => q._Steps = new IDT_FxSequencer.FxStep[] { new IDT_FxSequencer.FxStep { _Fx = owlSpark, _Delay = 1f } });
		// A camera preloading shaders is not needed where render textures are missing; the overlay
		// goes with the vignette.
		GameObject preload = new GameObject("PreloadShaders");
		Camera preloadCamera = preload.AddComponent<Camera>();
		UnityHost.Place<PreloadShaders>(preload);
		QualityOption oldQuality = QualityManager._Selected;
		QualityManager._Selected = new QualityOption { _RenderVignette = false };
		GameObject overlay = new GameObject("Overlay");
		try
		{
			UnityHost.Place<OverlayFX>(overlay);
			UnityHost.Place<ShadowCaster>(new GameObject("Shadow"));
			UnityHost.SetMouseButton(0, true);
			UnityHost.RunFrames(3);
			UnityHost.SetMouseButton(0, false);
			UnityHost.RunSeconds(0.6f);
		}
		finally
		{
			ShadowCaster.EventCreated -= onShadow;
			QualityManager._Selected = oldQuality;
		}

		Assert.Equal(3005, quadRenderer.material.renderQueue);
		Assert.Equal("Android", logoRenderer.sharedMaterial.name.Replace(" (Instance)", ""));
		Assert.InRange(faderRenderer.material.GetFloat("_Transition"), 0.5f, 0.8f);
		Assert.Equal(3, sparksSystem.particleCount);
		Assert.Equal(2, rotorSystem.particleCount);
		Assert.Equal(90f * Mathf.Deg2Rad, rotorSystem.startRotation, 3);
		Assert.False(trailSystem.enableEmission);
		Assert.True(Vector3.Dot(bottom.forward, Vector3.up) > 0.99f && Vector3.Dot(top.forward, Vector3.down) > 0.99f);
		Assert.Equal(1, nShadows);
		Assert.True(GameObject.Find("Sfx(Clone)"));
		Assert.Equal(2, CountNamed("Thunder(Clone)"));
		Assert.False(preload.activeSelf);
		Assert.False(preloadCamera.enabled);
		Assert.False(overlay);
		float fAlpha = owlRenderer.material.color.a;
		Assert.InRange(fAlpha, 0.6f, 0.9f);

		// The owl's laser is switched off: its clip runs out five times faster, its sound fades
		// out, its pulse stops and its pending effect never comes.
		UnityHost.Place<OwlLaserDeactivation>(new GameObject("OwlLaserOff"), d => { d._Target = owlLaser; d._AnimClipName = "Fire"; });
		UnityHost.RunSeconds(1.5f);
		Assert.False(owlAnimation.isPlaying);
		Assert.Equal(0f, owlSound.volume);
		Assert.Equal(fAlpha, owlRenderer.material.color.a);
		Assert.False(owlSpark.activeSelf);
		Assert.Equal(3, CountNamed("Thunder(Clone)"));
		Assert.Equal("Target", faderRenderer.sharedMaterial.name.Replace(" (Instance)", ""));
		Assert.False(GameObject.Find("Sfx(Clone)"));
		Assert.False(oneShot);

		// A flight path through its nodes: from the first, past the middle ones, to the last; its
		// curve is longer than its three legs of 10.
		Trajektoria path = new Trajektoria(new System.Collections.Generic.List<Vector3> { Vector3.zero, new Vector3(0f, 0f, 10f), new Vector3(10f, 0f, 10f), new Vector3(10f, 0f, 20f) });
		Assert.True((path.GetPosition(0f) - Vector3.zero).magnitude < 0.01f);
		Assert.True((path.GetPosition(1f / 3f) - new Vector3(0f, 0f, 10f)).magnitude < 0.01f);
		Assert.True((path.GetPosition(1f) - new Vector3(10f, 0f, 20f)).magnitude < 0.01f);
		Assert.InRange(path.GetMaxDistance(), 30f, 40f);
		AssertNoExceptions();
	}

	// ================================================================ the stage levels' other parts (play/StageParts.cs)

	/// <summary>The stage's level loaded and its stage started from the equipment dialog.</summary>
	static void StartStage(GameSettings.EStageType eType, int nStage, string sLevel)
	{
		GameSettings.SelectedStageType = eType;
		GameSettings.SelectedStage = nStage;
		Levels.Register();
		Application.LoadLevel(sLevel);
		UnityHost.RunSeconds(1f);
		TSingleton<DialogManager>.singleton.ShowDialog("DialogEquipShip");
		UnityHost.RunSeconds(1f);
		StageScene.Tap("BtnClose");
		Assert.True(Stage.singleton.isStarted());
	}

	/// <summary>Counts the ship's hits by the named shots while the test runs: a shot so named
	/// overlaps the ship as it takes damage.</summary>
	static int HitsBy(string sShot, Action run)
	{
		int nHits = 0;
		Action onHit = () =>
		{
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
			{
				if (go.name == sShot && (go.transform.position - Player.singleton.Position).magnitude < 0.7f) nHits++;
			}
		};
		Player.EventShipTookDamage += onHit;
		try
		{
			run();
		}
		finally
		{
			Player.EventShipTookDamage -= onHit;
			UnityHost.SetTouches();
		}
		return nHits;
	}

	[Fact]
	public void Stage2sEnemyWeaponsFireAndHitTheShip()
	{
		StartStage(GameSettings.EStageType.NORMAL, 2, "Stage2");
		int nWaves = 0, nShowers = 0;
		Action<BulletWave> onWave = w => nWaves++;
		BulletWave.EventBulletWaveCreated += onWave;
		ParticleLaser beam = (ParticleLaser)UnityEngine.Object.FindObjectOfType(typeof(ParticleLaser));
		bool bBurning = false;
		// The ship brings the bomber down on the beam's lane, then waits under the burst gunship.
		int nBurstHits = HitsBy("GunshipSikaczShot(Clone)", () =>
		{
			for (int i = 0; i < 30 * 15; i++)
			{
				if (i == 0 || i == 30 * 3)
					UnityHost.SetTouches(new Touch(0, StageScene.ScreenPointOfWorld(new Vector3(i == 0 ? -4f : -3f, 0f, GameCamera.singleton.Position.z - 4f))));
				UnityHost.RunFrames(1);
				nShowers = Math.Max(nShowers, CountNamed("GunshipPrysznicShot(Clone)"));
				bBurning |= beam != null && beam.enabled;
			}
		});
		BulletWave.EventBulletWaveCreated -= onWave;
		Assert.True(nBurstHits > 0);
		Assert.True(nShowers > 0);
		Assert.Equal(1, nWaves);
		Assert.True(bBurning);
		AssertNoExceptions();
	}

	[Fact]
	public void Stage3sCratesDropTheirPickUpsAndItsPeopleAndStarLinesCount()
	{
		StartStage(GameSettings.EStageType.NORMAL, 3, "Stage3");
		Assert.Equal(3, Stage.singleton._Stats_HumansTotal);
		int nPickUps = 0;
		Action<Bonus> onCollected = b => { if (b.Type != eBonusType.Star) nPickUps++; };
		Bonus.EventCollected += onCollected;
		try
		{
			UnityHost.RunSeconds(22f);
		}
		finally
		{
			Bonus.EventCollected -= onCollected;
		}
		// The gun breaks the crates ahead; the ship flies over what they drop and over the people.
		Assert.True(nPickUps > 0);
		Assert.True(Stage.singleton._Stats_HumanRescued > 0);
		Assert.True(Stage.singleton._Stats_StarsCollected >= 4);
		AssertNoExceptions();
	}

	[Fact]
	public void Stage4IsEndlessEachLapIsHarderAndBringsItsUnitsPeopleAndStarsAgain()
	{
		StartStage(GameSettings.EStageType.NORMAL, 4, "Stage4");
		int nLaps = 0;
		// What the ship meets between the first lap and the second: the kinds it brings down, the
		// people it rescues and the stars it collects.
		System.Collections.Generic.HashSet<string> vKilled = new System.Collections.Generic.HashSet<string>();
		int nRescued = 0, nStars = 0;
		Action onLap = () =>
		{
			if (++nLaps == 1)
			{
				nRescued = -Stage.singleton._Stats_HumanRescued;
				nStars = -Stage.singleton._Stats_StarsCollected;
			}
			else if (nLaps == 2)
			{
				nRescued += Stage.singleton._Stats_HumanRescued;
				nStars += Stage.singleton._Stats_StarsCollected;
			}
		};
		Action<Enemy> onKilled = e => { if (nLaps == 1) vKilled.Add(e.GetType().Name); };
		Stage.EventEndlessLap += onLap;
		Enemy.onKilledEvent += onKilled;
		float fDurability = Stage.singleton._DurabilityMultiplierNormal;
		try
		{
			for (int i = 0; i < 30 * 90 && nLaps < 2; i++)
			{
				UnityHost.RunFrames(1);
			}
		}
		finally
		{
			Stage.EventEndlessLap -= onLap;
			Enemy.onKilledEvent -= onKilled;
		}
		// Each lap raises the scroll, the durability, the bullets' speed, the aggressivity and the score.
		WaveLooper looper = (WaveLooper)UnityEngine.Object.FindObjectOfType(typeof(WaveLooper));
		Assert.Equal(2, nLaps);
		Assert.Equal(GameCamera.singleton.Speed + nLaps * looper._ScrollInc, GameCamera.singleton.m_fTargetSpeed, 3);
		Assert.Equal(fDurability + nLaps * looper._DurabilityMultiplierNormalInc, Stage.singleton._DurabilityMultiplierNormal);
		Assert.Equal(1f + nLaps * looper._BulletsSpeedMultipierInc, Stage.singleton._BulletsSpeedMultipier);
		Assert.Equal(nLaps * looper._AggressivityScaleInc, WaveLooper._FireRateLerp, 3);
		Assert.Equal(1f + nLaps * looper._ScoreMultiplierInc, GlobalGameData.singleton.difficultyNormal.scoreMultiplier);
		Assert.Equal(new[] { "Enemy", "EnemyBox", "EnemyCannon" }, new System.Collections.Generic.SortedSet<string>(vKilled));
		Assert.Equal(1, nRescued);
		// The star line's four, beside the stars of the kills.
		Assert.True(nStars >= 4);
		Assert.False(Stage.singleton.isGameCompleted());
		AssertNoExceptions();
	}

	[Fact]
	public void Stage8sBossHitsTheShipFallsItsLaserGoesOffAndTheOutroIsSkippedByHolding()
	{
		StartStage(GameSettings.EStageType.NORMAL, 8, "Stage8");
		Animation laser = GameObject.Find("OwlLaser").animation;
		GameObject cutscene = ((OutroSequence)UnityEngine.Object.FindObjectOfType(typeof(OutroSequence)))._OutroCutscene;
		// The ship, under the boss, takes its shots as it brings it down.
		int nBossHits = HitsBy("BossShot(Clone)", () =>
		{
			for (int i = 0; i < 30 * 30 && !cutscene.activeSelf; i++)
			{
				UnityHost.RunFrames(1);
			}
		});
		Assert.True(nBossHits > 0);
		Assert.True(cutscene.activeSelf);
		Assert.Equal(5f, laser["Fire"].speed);

		// Held for the skip time, the outro ends early and the level end comes back.
		UnityHost.SetTouches(new Touch(0, new Vector2(360f, 640f)));
		UnityHost.RunSeconds(1.5f);
		UnityHost.SetTouches();
		UnityHost.RunSeconds(1f);
		Assert.False(cutscene.activeSelf);
		Assert.True(GameObject.Find("LevelEnder").activeSelf);
		UnityHost.RunSeconds(20f);
		Assert.True(Stage.singleton.isGameCompleted());
		AssertNoExceptions();
	}

	[Fact]
	public void TheBonusStagesTimeBombCountsDownOnTheHudAndEndsTheGameUnlessItsUnitsFallFirst()
	{
		StartStage(GameSettings.EStageType.BONUS, 1, "BonusStage1");
		DialogGamePanel panel = (DialogGamePanel)DialogManager.singleton.GetDialog("DialogGamePanel");
		// The ship keeps to the screen's left edge, off the units' line.
		UnityHost.SetTouches(new Touch(0, new Vector2(60f, 150f)));
		UnityHost.RunSeconds(5f);
		Assert.True(panel._TimeBombBar.activeSelf);
		Assert.Equal("00:35", panel._TimeBombCounter.text);
		UnityHost.RunSeconds(40f);
		UnityHost.SetTouches();
		Assert.True(Stage.singleton.isGameOver());

		// Played again with the ship on the units' line: they all fall and the stage is won.
		StartStage(GameSettings.EStageType.BONUS, 1, "BonusStage1");
		UnityHost.RunSeconds(15f);
		Assert.True(Stage.singleton.isGameCompleted());
		AssertNoExceptions();
	}

	[Fact]
	public void TheShipPanelFollowsTheShipAndShowsItsShieldAndThePopUpShowsForItsTime()
	{
		StartStage(GameSettings.EStageType.NORMAL, 1, "Stage1");
		ShipPanel panel = (ShipPanel)UnityEngine.Object.FindObjectOfType(typeof(ShipPanel));
		TextPopUp popUp = ((DialogGamePanel)DialogManager.singleton.GetDialog("DialogGamePanel"))._PornoBar.transform.Find("TextPopUp").GetComponent<TextPopUp>();
		Assert.False(popUp._DialogInOut.Visible);
		UnityHost.RunSeconds(3f);
		// The pop-up shows as the ship's fly-in ends.
		Assert.True(popUp._DialogInOut.Visible);
		Player.singleton.TakeDamage(1f, Player.singleton.Position);
		Vector3 vBefore = panel.transform.position;
		UnityHost.SetTouches(new Touch(0, new Vector2(Screen.width * 0.8f, Screen.height * 0.3f)));
		UnityHost.RunSeconds(1f);
		UnityHost.SetTouches();
		Assert.Equal("90%", panel._TextHealthPercent.text);
		Assert.True(panel.transform.position.x > vBefore.x);
		UnityHost.RunSeconds(2f);
		Assert.False(popUp);
		AssertNoExceptions();
	}

	[Fact]
	public void TheTitlesAndTheStagesEffectsRunInTheirLevels()
	{
		Levels.Register();
		Application.LoadLevel(Levels.TITLE);
		UnityHost.RunSeconds(1f);
		Assert.True(GameObject.Find("SfxJingle(Clone)"));
		UnityHost.RunSeconds(2f);
		StartStage(GameSettings.EStageType.NORMAL, 3, "Stage3");
		// A finger down throws sparks; the rotor turns its particles; the ground's transition runs.
		UnityHost.SetTouches(new Touch(0, new Vector2(360f, 400f)));
		UnityHost.RunSeconds(2f);
		UnityHost.SetTouches();
		Assert.True(GameObject.Find("Sparks").GetComponent<ParticleSystem>().particleCount > 0);
		Assert.True(GameObject.Find("Rotor").GetComponent<ParticleSystem>().particleCount > 0);
		Assert.True(GameObject.Find("OverlayFX"));
		AssertNoExceptions();
	}
}
