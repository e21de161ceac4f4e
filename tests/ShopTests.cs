using UnityEngine;
using Xunit;

/// <summary>
/// The upgrade shop of the stage select (job 25): upgrades bought for stars, their production over
/// time and across runs, finished early for stars, and the shop tutorial.
/// </summary>
public class ShopTests : GameTest
{
	/// <summary>The stage select's shop, opened with its button.</summary>
	static DialogUpgradeShop OpenShop(int nStars, int nTutorial)
	{
		SaveGame.CurrentNumCollectedStars = nStars;
		SaveGame.ShowTutorial = nTutorial;
		DialogSelectStage coSelect = MenuScene.StageSelect();
		UnityHost.RunSeconds(2f);
		MenuScene.Tap(coSelect, "BtnSHOP");
		UnityHost.RunSeconds(2f);
		DialogUpgradeShop coShop = MenuTests.Dialog<DialogUpgradeShop>("DialogUpgradeShop");
		Assert.True(coShop.Visible);
		return coShop;
	}

	/// <summary>The game quits; the next start opens stage 1's select.</summary>
	static void NewStart()
	{
		Relaunch();
		MenuScene.StageSelect();
		UnityHost.RunSeconds(1f);
	}

	[Fact]
	public void AStage1WonWithNoStarsBuysTheTutorialsShieldWhoseTimerEndsTheTutorial()
	{
		// A new save past the intro: stage 1 flown at the screen's left edge, off the enemies' line.
		SaveGame.IsIntroPlayed = true;
		Levels.Register();
		MenuScene.StageSelect();
		UnityHost.RunSeconds(2f);
		StageScene.Tap("BtnGO");
		UnityHost.RunSeconds(5f);
		StageScene.Tap("BtnClose");
		UnityHost.SetTouches(new Touch(0, new Vector2(60f, 150f)));
		UnityHost.RunSeconds(24f);
		UnityHost.SetTouches();
		UnityHost.RunSeconds(2f);
		Assert.True(Stage.singleton.isGameCompleted());
		StageScene.Tap("BtnCollect");
		UnityHost.RunSeconds(10f);
		StageScene.Tap("BtnNextStage");
		UnityHost.RunSeconds(3f);
		Assert.Equal(0, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(1, SaveGame.ShowTutorial);

		DialogSelectStage coSelect = MenuTests.Dialog<DialogSelectStage>("DialogSelectStage");
		MenuScene.Tap(coSelect, "BtnSHOP");
		UnityHost.RunSeconds(2f);
		DialogUpgradeShop coShop = MenuTests.Dialog<DialogUpgradeShop>("DialogUpgradeShop");
		MenuScene.Tap(coShop, "BtnBuyShield");
		Assert.True(coShop._TutorialTimer.gameObject.activeSelf);
		UnityHost.RunSeconds(2.5f);
		MenuScene.Tap(coShop._TutorialTimer._SpeedUpBtn);
		UnityHost.RunSeconds(1f);
		Assert.Equal(1, SaveGame.UpgradeLevelShield);
		Assert.Equal(0, SaveGame.ShowTutorial);

		// Back on the stage select, its whole menu.
		MenuScene.Tap(coShop, "BtnBack");
		UnityHost.RunSeconds(2f);
		Assert.True(coSelect.Visible);
		Assert.True(coSelect._BtnOptions.Visible);
		Assert.True(coSelect._BtnStartStage.Visible);
	}

	[Fact]
	public void TheTutorialsShopIsNotLeftAndAShieldProducedAfterAQuitEndsTheTutorial()
	{
		DialogUpgradeShop coShop = OpenShop(0, 1);
		MenuScene.Tap(coShop, "BtnBuyShield");
		Assert.True(coShop._TutorialTimer.gameObject.activeSelf);
		MenuScene.Tap(coShop, "BtnBack");
		MenuScene.Key(KeyCode.Escape);
		UnityHost.RunSeconds(2f);
		Assert.True(coShop.Visible);

		// The game quits while the timer runs; the shield's production ends in the next run.
		NewStart();
		UnityHost.RunSeconds(80f, 1f);
		Assert.Equal(1, SaveGame.UpgradeLevelShield);
		Assert.Equal(0, SaveGame.ShowTutorial);
		NewStart();
		DialogSelectStage coSelect = MenuTests.Dialog<DialogSelectStage>("DialogSelectStage");
		MenuScene.Tap(MenuTests.Dialog<DialogNews>("DialogNews"), "BtnNext");
		UnityHost.RunSeconds(2f);
		Assert.True(coSelect._BtnOptions.Visible);
		Assert.True(coSelect._BtnStartStage.Visible);
	}

	[Fact]
	public void TheTutorialsTimerSpeedsUpOnceWhenAPadButtonFollowsItsButton()
	{
		DialogUpgradeShop coShop = OpenShop(0, 1);
		MenuScene.Tap(coShop, "BtnBuyShield");
		UnityHost.RunSeconds(2.5f);
		int nSpeedUps = 0;
		System.Action onSpeedUp = () => nSpeedUps++;
		TutorialDialogTimer.EventBtnSpeedUpPressed += onSpeedUp;
		try
		{
			MenuScene.Tap(coShop._TutorialTimer._SpeedUpBtn);
			MenuScene.Key(KeyCode.Joystick1Button2);
			UnityHost.RunSeconds(1f);
			Assert.Equal(1, nSpeedUps);
			Assert.Equal(0, SaveGame.ShowTutorial);
		}
		finally
		{
			TutorialDialogTimer.EventBtnSpeedUpPressed -= onSpeedUp;
		}
	}

	[Fact]
	public void UpgradesAreBoughtForStarsProducedOverTimeOrFinishedForStarsAndTakenIntoTheStage()
	{
		DialogUpgradeShop coShop = OpenShop(45, 0);
		UpgradeManager coManager = TSingleton<UpgradeManager>.singleton;

		// Too few stars for the mega bomb: refused.
		MenuScene.Tap(coShop, "BtnBuyMegaBomb");
		Assert.Equal(45, SaveGame.CurrentNumCollectedStars);
		Assert.False(coManager.IsUpgrading("MegaBomb"));

		// The missile and the magnet are bought; the magnet is produced in its time.
		MenuScene.Tap(coShop, "BtnBuyMissile");
		MenuScene.Tap(coShop, "BtnBuyMagnet");
		Assert.Equal(10, SaveGame.CurrentNumCollectedStars);
		UnityHost.RunSeconds(120f, 1f);
		Assert.Equal(0, SaveGame.UpgradeLevelMagnet);
		Assert.Equal(-1, SaveGame.UpgradeLevelMissileShotFrequency);
		Assert.Equal("03:00", coShop._Items[3]._TextTimeLeft.text);

		// The missile's three minutes left are finished now for a star a minute.
		MenuScene.Tap(coShop, "BtnGetNowMissile");
		Assert.Equal(7, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(0, SaveGame.UpgradeLevelMissileShotFrequency);

		// The next start's stage: its ship fires missiles.
		NewStart();
		MenuScene.Tap(MenuTests.Dialog<DialogNews>("DialogNews"), "BtnNext");
		UnityHost.RunSeconds(1f);
		MenuScene.Tap(MenuTests.Dialog<DialogSelectStage>("DialogSelectStage"), "BtnGO");
		UnityHost.RunSeconds(4f);
		MenuScene.Tap(MenuTests.Dialog<DialogEquipShip>("DialogEquipShip"), "BtnClose");
		int nMissiles = 0;
		for (int i = 0; i < 150 && nMissiles == 0; i++)
		{
			UnityHost.RunFrames(1);
			nMissiles = Object.FindObjectsOfType(typeof(BulletMissile)).Length;
		}
		Assert.True(nMissiles > 0);
	}

	[Fact]
	public void AProductionGoesOnAcrossAQuitAndANewStart()
	{
		DialogUpgradeShop coShop = OpenShop(20, 0);
		MenuScene.Tap(coShop, "BtnBuyMissile");
		UnityHost.RunSeconds(100f, 1f);
		NewStart();
		Assert.InRange(TSingleton<UpgradeManager>.singleton.GetTimeLeft("Missile"), 190f, 199f);
		UnityHost.RunSeconds(199f, 1f);
		Assert.Equal(0, SaveGame.UpgradeLevelMissileShotFrequency);
	}

	[Fact]
	public void TheHangarKeepsItsSavedShipsWhenTheEngineResumesTheAppBeforeStart()
	{
		PlayerPrefsWrapper.SetIntSecure("HangarNumPlanes", 5);
		MenuScene.StageSelect();
		// As on a device, the engine resumes the app right after the objects' Awake, before Start.
		UnityHost.SetPaused(false);
		UnityHost.RunSeconds(1f);
		Assert.Equal(5, TSingleton<Hangar>.singleton.NumPlanesInHangar);
		Assert.Equal(5, PlayerPrefsWrapper.GetIntSecure("HangarNumPlanes", 0));
	}
}
