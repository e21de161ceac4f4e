/*
 * Drives the menu screens through the simulated host and checks what each player action leaves
 * behind. Each test boots the title's managers and a menu level through MenuScene, feeds taps,
 * keys, touches or pad axes a frame at a time, and advances simulated time so that dialog
 * transitions can finish. It then checks dialog visibility, start-button state and the values
 * stored in SaveGame, GameSettings and PlayerPrefsWrapper. Handlers on static events are added
 * inside try/finally and removed in the finally, so a failed assertion leaves no subscriber behind
 * for the next test. OpenEquip is the common entry to the equip screen for three of the test
 * classes.
 */
using System;
using Prime31;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// The `as` cast gives null when the named dialog is not a T, so a wrong type fails at the
	/// first member access rather than here.
	/// </summary>
	internal static T Dialog<T>(string sName) where T : TDialog
	{
		return TSingleton<DialogManager>.singleton.GetDialog(sName) as T;
	}

	[Fact]
	public void StageSelectLocksStagesAndStartsTheSelectedOne()
	{
		// StageSelect resets the selection to stage 1, Normal, Default before loading the level;
		// the second of simulated time lets the dialog's show transition end before Visible is
		// read.
		DialogSelectStage coSelect = MenuScene.StageSelect();
		UnityHost.RunSeconds(1f);
		Assert.True(coSelect.Visible);

		// With fresh save data, stage 2 leaves the start button NOT_AVAILABLE, and going back to
		// stage 1 makes it ACTIVE again.
		MenuScene.Tap(coSelect, "btnstage_2");
		Assert.Equal(ButtonStartGame.EState.NOT_AVAILABLE, coSelect._BtnStartStage.State);
		MenuScene.Tap(coSelect, "btnstage_1");
		Assert.Equal(ButtonStartGame.EState.ACTIVE, coSelect._BtnStartStage.State);

		int nStarted = 0;
		// Counts how many times the static event is raised; the handler is removed in finally
		// because a static subscription would otherwise outlive this test.
		Action handler = () => nStarted++;
		DialogEquipShip.EventStartStagePressed += handler;
		try
		{
			MenuScene.Tap(coSelect, "BtnGO");
			// The plane is taken from the hangar on the tap itself, before any time passes: the
			// count is already 19.
			Assert.Equal(19, TSingleton<Hangar>.singleton.NumPlanesInHangar);
			// GO leads through the news screen (visible after 1.5 s) to the equip screen (after
			// 2.5 s more), whose Close raises the start event exactly once.
			UnityHost.RunSeconds(1.5f);
			Assert.False(coSelect.Visible);
			Assert.True(Dialog<DialogNews>("DialogNews").Visible);
			UnityHost.RunSeconds(2.5f);
			DialogEquipShip coEquip = Dialog<DialogEquipShip>("DialogEquipShip");
			Assert.True(coEquip.Visible);
			MenuScene.Tap(coEquip, "BtnClose");
			Assert.Equal(1, nStarted);
			Assert.Equal(1, GameSettings.SelectedStage);
			// The level file name is built from the stage number and type: stage 1, Normal, gives
			// "Stage1".
			Assert.Equal("Stage1", GameSettings.SelectedStageFileName);
		}
		finally
		{
			DialogEquipShip.EventStartStagePressed -= handler;
		}
	}

	[Fact]
	public void EachStageTapShowsThatStagesDetailsAndDifficulty()
	{
		// Stage 1 won, which opens its Hard.
		PlayerPrefsWrapper.SetIntCloud("Stage1Status", 2);
		// Taps stage 1 twice, the right difficulty arrow, then stage 2, waiting a second after
		// each tap so every selection settles before the next one.
		DialogSelectStage coSelect = MenuScene.StageSelect();
		UnityHost.RunSeconds(1f);
		foreach (string sButton in new[] { "btnstage_1", "btnstage_1", "BtnDificulty_R", "btnstage_2" })
		{
			MenuScene.Tap(coSelect, sButton);
			UnityHost.RunSeconds(1f);
		}
		// Stage 2's Hard is not open: its details come on Default.
		Assert.Equal(EGameDifficulty.Default, GameSettings.SelectedDifficulty);
		MenuScene.Tap(coSelect, "btnstage_3");
		UnityHost.RunSeconds(1f);
		// Only a non-empty locked text is required, so the check holds in any language.
		Assert.NotEqual(string.Empty, coSelect._BonusStageLockedText.text);
	}

	[Fact]
	public void TheBestiaryShowsTheCollectedCardsAndReturnsToTheStageSelect()
	{
		// Marks the first card as collected and turns the tutorial off before the stage select
		// loads.
		PlayerPrefsWrapper.SetIntSecure("CCard1", 1);
		SaveGame.ShowTutorial = 0;
		Levels.Register();
		DialogSelectStage coSelect = MenuScene.StageSelect();
		UnityHost.RunSeconds(1f);
		MenuScene.Tap(coSelect, "BtnBestiary");
		UnityHost.RunSeconds(2f);
		// The Bestiary button loads a separate level, which is checked by its loaded level name.
		Assert.Equal("Bestiary", Application.loadedLevelName);
		DialogBestiary coBestiary = Dialog<DialogBestiary>("DialogBestiary");
		// The collected card shows its text; the uncollected second card shows "?".
		Assert.Equal("HANGAR_EXTRA_SPACE", coBestiary._Cards[0].text);
		Assert.Equal("?", coBestiary._Cards[1].text);

		MenuScene.Tap(coBestiary, "BtnBack");
		UnityHost.RunSeconds(2f);
		// Back returns to the Stage1 level with the stage select visible again.
		Assert.Equal("Stage1", Application.loadedLevelName);
		Assert.True(Dialog<DialogSelectStage>("DialogSelectStage").Visible);
	}

	[Fact]
	public void TheTutorialsBlinkingHintShowsOverTheShopButton()
	{
		// With the tutorial on, its hint is placed exactly on the shop button after 2 s.
		SaveGame.ShowTutorial = 1;
		DialogSelectStage coSelect = MenuScene.StageSelect();
		UnityHost.RunSeconds(2f);
		TutorialTouchScreen coHint = (TutorialTouchScreen)UnityEngine.Object.FindObjectOfType(typeof(TutorialTouchScreen));
		Assert.Equal(coSelect._BtnUpgradeShop.transform.position, coHint.transform.position);
		// The hint animates by moving its texture offset, so two readings half a second apart must
		// differ.
		Vector2 vOffset = coHint.renderer.material.GetTextureOffset("_MainTex");
		UnityHost.RunSeconds(0.5f);
		Assert.NotEqual(vOffset, coHint.renderer.material.GetTextureOffset("_MainTex"));
	}

	[Fact]
	public void AnEmptyHangarGetsAShipForAWatchedAdAndForStars()
	{
		// Sets up an empty hangar with the network reachable, ads enabled and 500 stars; with no
		// plane the start button is NOT_AVAILABLE.
		UnityHost.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
		PlayerPrefsWrapper.SetIntSecure("HangarNumPlanes", 0);
		PlayerPrefsWrapper.SetIntSecure("AdsEnabled", 1);
		SaveGame.CurrentNumCollectedStars = 500;
		DialogSelectStage coSelect = MenuScene.StageSelect();
		UnityHost.RunSeconds(1f);
		Hangar coHangar = TSingleton<Hangar>.singleton;
		Assert.Equal(0, coHangar.NumPlanesInHangar);
		Assert.Equal(ButtonStartGame.EState.NOT_AVAILABLE, coSelect._BtnStartStage.State);

		// The first tap opens the ad offer and the second plays the ad; after 3 s the hangar holds
		// one plane.
		MenuScene.Tap(coSelect, "BtnAdsForShip");
		UnityHost.RunSeconds(1f);
		MenuScene.Tap(coSelect, "BtnAdsShow");
		UnityHost.RunSeconds(3f);
		Assert.Equal(1, coHangar.NumPlanesInHangar);

		MenuScene.Tap(coSelect, "BtnAdsThanks");
		UnityHost.RunSeconds(1f);
		// The speed-up price is read before buying so the star balance can be checked afterwards:
		// 500 minus that price, and the hangar goes from 1 to 2.
		int nCost = coHangar.SpeedUpCost;
		Assert.True(nCost > 0);
		MenuScene.Tap(coSelect, "BtnSpeedUpHangar");
		Assert.Equal(2, coHangar.NumPlanesInHangar);
		Assert.Equal(500 - nCost, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(ButtonStartGame.EState.ACTIVE, coSelect._BtnStartStage.State);
	}

	/// <summary>The equip screen with every charge unlocked and the given stars.</summary>
	internal static DialogEquipShip OpenEquip(int nStars)
	{
		// Level 0 unlocks each of the three charges (ALockedChargeHasNoBuyButton uses -1 to lock
		// one). The dialog is shown directly instead of through GO, so no plane is spent and the
		// news screen is skipped.
		SaveGame.UpgradeLevelLaserEnergy = 0;
		SaveGame.UpgradeLevelEnergyShield = 0;
		SaveGame.UpgradeLevelMegaBomb = 0;
		SaveGame.CurrentNumCollectedStars = nStars;
		MenuScene.StageSelect();
		UnityHost.RunSeconds(1f);
		TSingleton<DialogManager>.singleton.ShowDialog("DialogEquipShip");
		UnityHost.RunSeconds(1f);
		return Dialog<DialogEquipShip>("DialogEquipShip");
	}

	[Fact]
	public void EquipBuysLaserShieldAndBombChargesWithStars()
	{
		// With 100 stars, one of each charge at 12 leaves 100 - 36 = 64.
		DialogEquipShip coEquip = OpenEquip(100);
		Assert.True(coEquip.Visible);
		MenuScene.Tap(coEquip, "plus_laser");
		MenuScene.Tap(coEquip, "plus_energy_shield");
		MenuScene.Tap(coEquip, "plus_mega_bomb");
		Assert.Equal(1, SaveGame.CollectedNumLaser);
		Assert.Equal(1, SaveGame.CollectedNumEnergyShield);
		Assert.Equal(1, SaveGame.CollectedNumMegaBomb);
		// The first charge of each costs 12: a fifth of the way from the first price tier to the second.
		Assert.Equal(100 - 3 * 12, SaveGame.CurrentNumCollectedStars);
	}
}

public class EquipRuleTests : GameTest
{
	[Fact]
	public void AChargeCostsMoreEachTimeAndIsRefusedWhenStarsAreShort()
	{
		// 26 stars: the first laser costs 12 (leaving 14), the second costs 14 (leaving 0), so the
		// price rises by 2 per charge. At 0 stars the mega bomb's plus is disabled and a tap on it
		// changes nothing.
		DialogEquipShip coEquip = MenuTests.OpenEquip(26);
		MenuScene.Tap(coEquip, "plus_laser");
		Assert.Equal(14, SaveGame.CurrentNumCollectedStars);
		MenuScene.Tap(coEquip, "plus_laser");
		Assert.Equal(0, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(2, SaveGame.CollectedNumLaser);
		Assert.False(coEquip._MegabombSlot._BtnPlus.Enabled);
		MenuScene.Tap(coEquip, "plus_mega_bomb");
		Assert.Equal(0, SaveGame.CollectedNumMegaBomb);
		Assert.Equal(0, SaveGame.CurrentNumCollectedStars);
	}

	[Fact]
	public void ALockedChargeHasNoBuyButton()
	{
		// The mega bomb is locked with -1 before the level loads. The laser level and the stars
		// are set after StageSelect, and the checks run right after ShowDialog, without waiting.
		SaveGame.UpgradeLevelMegaBomb = -1;
		MenuScene.StageSelect();
		SaveGame.UpgradeLevelLaserEnergy = 0;
		SaveGame.CurrentNumCollectedStars = 100;
		UnityHost.RunSeconds(1f);
		TSingleton<DialogManager>.singleton.ShowDialog("DialogEquipShip");
		DialogEquipShip coEquip = MenuTests.Dialog<DialogEquipShip>("DialogEquipShip");
		// A locked slot hides its plus button and shows the lock icon, while the unlocked laser,
		// with 100 stars, keeps its plus enabled.
		Assert.False(coEquip._MegabombSlot._BtnPlus.Visible);
		Assert.True(coEquip._MegabombSlot._IconLocked.activeSelf);
		Assert.True(coEquip._LaserSlot._BtnPlus.Enabled);
	}
}

public class InputTests : GameTest
{
	[Fact]
	public void TouchPadButtonsAxesAndBackReachTheOpenDialog()
	{
		DialogEquipShip coEquip = MenuTests.OpenEquip(100);

		// A finger on the laser's plus buys a charge; the pad's A (button 2) presses the plus the
		// focus stayed on and buys another.
		Vector2 vPos = MenuScene.ScreenPoint(coEquip._LaserSlot._BtnPlus);
		// A touch with id 3 goes Began, then Ended, on separate frames, and the touches are then
		// cleared so the same touch is not seen again in later frames.
		UnityHost.SetTouches(new Touch(3, vPos) { phase = TouchPhase.Began });
		UnityHost.RunFrames(1);
		UnityHost.SetTouches(new Touch(3, vPos) { phase = TouchPhase.Ended });
		UnityHost.RunFrames(1);
		UnityHost.SetTouches();
		Assert.Equal(1, SaveGame.CollectedNumLaser);
		MenuScene.Key(KeyCode.Joystick1Button2);
		Assert.Equal(2, SaveGame.CollectedNumLaser);

		Vector3 vAxes = Vector3.zero;
		// Packs x, y and the moved flag into one Vector3, so that a single equality checks all
		// three.
		Action<float, float, bool> onAxes = (fX, fY, bMoved) => vAxes = new Vector3(fX, fY, bMoved ? 1f : 0f);
		int nStarted = 0;
		Action onStart = () => nStarted++;
		GameInput.EventAxisUpdated += onAxes;
		DialogEquipShip.EventStartStagePressed += onStart;
		try
		{
			// The horizontal axis held at -1 for one frame reports (-1, 0, moved).
			UnityHost.SetAxis("Horizontal", -1f);
			UnityHost.RunFrames(1);
			Assert.Equal(new Vector3(-1f, 0f, 1f), vAxes);
			// Escape on the equip screen acts like Close: it raises the start event once and hides
			// the dialog.
			MenuScene.Key(KeyCode.Escape);
			Assert.Equal(1, nStarted);
			Assert.False(coEquip.Visible);
		}
		finally
		{
			GameInput.EventAxisUpdated -= onAxes;
			DialogEquipShip.EventStartStagePressed -= onStart;
		}
	}
	[Fact]
	public void ThePadMovesTheFocusAlongADialogsButtonsAndPressesTheFocusedOne()
	{
		// The language dialog is shown directly over the options instead of through its button.
		MenuScene.Options();
		UnityHost.RunSeconds(1f);
		TSingleton<DialogManager>.singleton.ShowDialog("DialogLanguage");
		UnityHost.RunSeconds(1f);
		// From the first language two to the right: French.
		MenuScene.Push("Horizontal", 1f);
		MenuScene.Push("Horizontal", 1f);
		Assert.Equal(LocalizationManager.ELanguageID.ENGLISH, TSingleton<LocalizationManager>.singleton.SelectedLanguage);
		MenuScene.Key(KeyCode.Joystick1Button2);
		UnityHost.RunSeconds(1.5f);
		Assert.Equal(LocalizationManager.ELanguageID.FRENCH, TSingleton<LocalizationManager>.singleton.SelectedLanguage);
		Assert.True(MenuTests.Dialog<DialogOptions>("DialogOptions").Visible);
	}
}

public class OptionsTests : GameTest
{
	[Fact]
	public void TheOptionsOpenTheCreditsAndTheLanguagesAndThePadReachesTheLanguage()
	{
		// The credits use the DialogHelp type under the name "DialogCredits"; Escape goes back to
		// the options.
		DialogOptions coOptions = MenuScene.Options();
		UnityHost.RunSeconds(1f);
		MenuScene.Tap(coOptions, "BtnCredits");
		UnityHost.RunSeconds(1.5f);
		Assert.True(MenuTests.Dialog<DialogHelp>("DialogCredits").Visible);
		MenuScene.Key(KeyCode.Escape);
		UnityHost.RunSeconds(1.5f);
		Assert.True(coOptions.Visible);

		MenuScene.Tap(coOptions, "BtnLanguage");
		UnityHost.RunSeconds(1.5f);
		DialogLanguage coLanguage = MenuTests.Dialog<DialogLanguage>("DialogLanguage");
		MenuScene.Tap(coLanguage, "FRENCH");
		UnityHost.RunSeconds(1.5f);
		Assert.Equal(LocalizationManager.ELanguageID.FRENCH, TSingleton<LocalizationManager>.singleton.SelectedLanguage);
		Assert.True(coOptions.Visible);

		// The pad: down from Resume to the language selector, whose right picks the next language.
		MenuScene.Push("Vertical", -1f);
		MenuScene.Push("Horizontal", 1f);
		Assert.NotEqual(LocalizationManager.ELanguageID.FRENCH, TSingleton<LocalizationManager>.singleton.SelectedLanguage);
	}

	[Fact]
	public void OptionsSetVolumeAndControlsOpenHelpAndResumeIntoTheStage()
	{
		bool bLoaded = false;
		// The callback records that Stage1 was loaded, which Resume triggers at the end of the
		// test.
		UnityHost.RegisterLevel("Stage1", () => bLoaded = true);
		DialogOptions coOptions = MenuScene.Options();
		UnityHost.RunSeconds(1f);
		Assert.True(coOptions.Visible);

		// A drag of the music slider from its left end halfway along the track.
		SliderHorizontal coSlider = coOptions._SliderMusic;
		// The drag starts at the slider's origin with Value 0 and moves to local x 1; the expected
		// 0.5 (to 3 decimals) means that point is halfway along the track. Two frames at the end
		// point let the move register before the button is released.
		coSlider.Value = 0f;
		Vector3 vLeft = TSingleton<GUICamera>.singleton._GUICamera.WorldToScreenPoint(coSlider.transform.position);
		Vector3 vRight = TSingleton<GUICamera>.singleton._GUICamera.WorldToScreenPoint(coSlider.transform.TransformPoint(new Vector3(1f, 0f, 0f)));
		UnityHost.SetMousePosition(vLeft);
		UnityHost.SetMouseButton(0, true);
		UnityHost.RunFrames(1);
		UnityHost.SetMousePosition(vRight);
		UnityHost.RunFrames(2);
		UnityHost.SetMouseButton(0, false);
		UnityHost.RunFrames(1);
		Assert.Equal(0.5f, GameSettings.MusicVolume, 3);

		// The control checkboxes act as one group: C selects the joystick and clears A.
		MenuScene.Tap(coOptions, "C");
		Assert.Equal(GameSettings.EControlType.JOYSTICK, GameSettings.ControlType);
		Assert.True(((TCheckBox)coOptions.GetDialogComponent("C")).Selected);
		Assert.False(((TCheckBox)coOptions.GetDialogComponent("A")).Selected);

		MenuScene.Tap(coOptions, "BtnHelp");
		UnityHost.RunSeconds(1.5f);
		DialogHelp coHelp = MenuTests.Dialog<DialogHelp>("DialogHelp");
		Assert.True(coHelp.Visible);
		Assert.False(coOptions.Visible);
		MenuScene.Key(KeyCode.Escape);
		UnityHost.RunSeconds(1.5f);
		Assert.True(coOptions.Visible);

		MenuScene.Tap(coOptions, "BtnResume");
		UnityHost.RunSeconds(1.5f);
		Assert.True(bLoaded);
		// Resume loads Stage1 and also stores 1 under "ShowStageSelector".
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("ShowStageSelector", 0));
	}

	[Fact]
	public void ALanguagePickedStaysThroughAProgressReset()
	{
		// Picks German, then resets the progress.
		DialogOptions coOptions = MenuScene.Options();
		UnityHost.RunSeconds(1f);
		TSingleton<DialogManager>.singleton.ShowDialog("DialogLanguage");
		UnityHost.RunSeconds(1f);
		MenuScene.Tap(MenuTests.Dialog<DialogLanguage>("DialogLanguage"), "GERMAN");
		UnityHost.RunSeconds(1.5f);
		Assert.Equal(LocalizationManager.ELanguageID.GERMAN, TSingleton<LocalizationManager>.singleton.SelectedLanguage);
		Assert.True(coOptions.Visible);

		SaveGame.CurrentNumCollectedStars = 40;
		PlayerPrefsWrapper.SetIntCloud("Stage2Status", 2);
		MenuScene.Tap(coOptions, "BtnResetProgress");
		UnityHost.RunFrames(2);
		// The reset clears the stars and the stage status, but the language survives as its enum
		// value under the plain PlayerPrefs key "SelectedLanguage".
		Assert.Equal(0, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("Stage2Status", 0));
		Assert.Equal((int)LocalizationManager.ELanguageID.GERMAN, PlayerPrefs.GetInt("SelectedLanguage", -1));
	}
	[Fact]
	public void CloudButtonsSwitchTheCloudAndRestoreBringsBackOnlyWhatWasPaid()
	{
		// Billing is started by hand, as the title would start it; the following second covers its
		// first restore.
		DialogOptions coOptions = MenuScene.Options();
		// The title starts billing; its first silent restore finds nothing paid.
		TSingleton<BillingManager>.singleton.Init();
		UnityHost.RunSeconds(1f);
		// The cloud buttons set both the cloud flag and the switch slider, to 1 for on and 0 for
		// off.
		MenuScene.Tap(coOptions, "BtniCloudON");
		Assert.True(IDCloudWrapper.CloudEnabled);
		Assert.Equal(1f, coOptions._SliderCloud.Value);
		MenuScene.Tap(coOptions, "BtniCloudOFF");
		Assert.False(IDCloudWrapper.CloudEnabled);
		Assert.Equal(0f, coOptions._SliderCloud.Value);

		// A restore with nothing bought leaves RemoveAds off; once GoogleIAB reports the item as
		// bought, a restore sets the flag and stores 1 under the secure key "IAP_RemoveAds".
		MenuScene.Tap(coOptions, "BtnRestorePurchases");
		UnityHost.RunSeconds(1f);
		Assert.False(BillingManager.IAPRemoveAds);
		GoogleIAB.TestSetPurchased("pl.lorlarix.skyforcehd.removeads");
		MenuScene.Tap(coOptions, "BtnRestorePurchases");
		UnityHost.RunSeconds(1f);
		Assert.True(BillingManager.IAPRemoveAds);
		Assert.Equal(1, PlayerPrefsWrapper.GetIntSecure("IAP_RemoveAds", 0));
	}
	[Fact]
	public void TheCloudSwitchGoesWhereItsDragEnds()
	{
		DialogOptions coOptions = MenuScene.Options();
		UnityHost.RunSeconds(1f);
		// Off: a drag to the right and back past its start leaves it off; one to the right turns it on.
		MenuScene.Drag(coOptions._SliderCloud, 0.6f, -1f);
		UnityHost.RunFrames(3);
		Assert.False(IDCloudWrapper.CloudEnabled);
		Assert.Equal(0f, coOptions._SliderCloud.Value);
		MenuScene.Drag(coOptions._SliderCloud, 0.6f);
		UnityHost.RunFrames(3);
		Assert.True(IDCloudWrapper.CloudEnabled);
		Assert.Equal(1f, coOptions._SliderCloud.Value);
	}
}

public class TournamentTests : GameTest
{
	[Fact]
	public void TheTournamentOpensWithFriendsAndALogInShowsItsTimeAndPlaysItsLevel()
	{
		using (MendServer server = new MendServer(null))
		{
			// The scripted config turns tournaments on. The tournament is level 3, active, and 900
			// s into 3600.
			server.Answer("get_config", "{\"Tournaments\": 1}");
			server.Answer("get_tournament", "{\"level\": 3, \"active\": 1, \"elapsed\": 900, \"duration\": 3600}");
			UnityHost.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
			// Stages 1 and 2 are completed and stage 3 has status 1; three friends' scores are
			// supplied for the log-in.
			PlayerPrefsWrapper.SetIntCloud("Stage1Status", 2);
			PlayerPrefsWrapper.SetIntCloud("Stage2Status", 2);
			PlayerPrefsWrapper.SetIntCloud("Stage3Status", 1);
			PlayGameServices.SetFriendScores(Friend("ann"), Friend("bob"), Friend("cid"));
			DialogSelectStage coSelect = MenuScene.StageSelect();
			// Waits until both the config and the tournament answers have arrived; before the
			// log-in, the tournament tile shows but is locked.
			Assert.True(MendServer.RunUntil(() => NetConfig.Tournaments && Tournament.singleton.isReady));
			UnityHost.RunSeconds(1f);
			TournamentStageData coTile = coSelect._TournamentStages[0];
			Assert.True(coTile._Root.gameObject.activeSelf);
			Assert.False(coTile.Unlocked);

			// The log-in brings the three friends: the tile opens, active, its ring a quarter on.
			MenuScene.Tap(coSelect, "BtnTournamentLogIn");
			UnityHost.RunSeconds(2f);
			Assert.True(coTile.Unlocked);
			Assert.True(coTile.IsTournamentActive);
			Assert.True(coTile._ProgressTimer.Visible);
			// Ring offset -900/3600 = -0.25, checked to 2 decimals.
			Assert.Equal(-0.25f, coTile._ProgressTimer._ProgressRing.material.GetTextureOffset("_MainTex").x, 2);

			MenuScene.Tap(coSelect, "btnstage_tournament");
			Assert.Equal(ButtonStartGame.EState.ACTIVE, coSelect._BtnStartStage.State);
			MenuScene.Tap(coSelect, "BtnGO");
			UnityHost.RunSeconds(4f);
			Assert.True(GameSettings.IsSelectedTournamentStage);
			// Tournament stage 3 plays on the normal level "Stage3", with the tournament flag set.
			Assert.Equal(3, GameSettings.SelectedStage);
			Assert.Equal("Stage3", GameSettings.SelectedStageFileName);
		}
	}

	static GPGScore Friend(string sName)
	{
		// Builds a global-leaderboard score with id "friend-" plus the name, an empty avatar and a
		// value of 1000.
		GPGScore score = new GPGScore();
		score.leaderboardId = "LEADERBOARD_ID_GLOBALHS";
		score.playerId = "friend-" + sName;
		score.displayName = sName;
		score.avatarUrl = string.Empty;
		score.value = 1000;
		return score;
	}
}

public class StageUnlockRuleTests : GameTest
{
	static void Medal(int nStage, int nMission, EGameDifficulty eDifficulty)
	{
		// Marks one Normal-type mission of the given stage and difficulty as won, under the key
		// MissionsManager names for it.
		PlayerPrefsWrapper.SetIntCloud(MissionsManager.GetNameForMission(nStage, nMission, eDifficulty, GameSettings.EStageType.NORMAL), 1);
	}

	[Fact]
	public void TheNextStageUnlocksOnceItsMedalsAreWon()
	{
		// Stage 1 is completed with 2 medals; stage 2 asks for 3.
		PlayerPrefsWrapper.SetIntCloud("Stage1Status", 2);
		// Two Default medals are one short of the three stage 2 needs, so it stays locked.
		Medal(1, 0, EGameDifficulty.Default);
		Medal(1, 1, EGameDifficulty.Default);
		DialogSelectStage coSelect = MenuScene.StageSelect();
		UnityHost.RunSeconds(1f);
		Assert.False(coSelect._Stages[1].Unlocked);
		MenuScene.Tap(coSelect, "btnstage_2");
		Assert.Equal(ButtonStartGame.EState.NOT_AVAILABLE, coSelect._BtnStartStage.State);

		// The third medal counts only after the dialog is hidden and shown again, which re-checks
		// the unlocks; stage 2 then unlocks and its status is stored as 1, while stage 3 and the
		// first bonus stage stay locked.
		Medal(1, 0, EGameDifficulty.Hard);
		coSelect.SetVisible(false);
		TSingleton<DialogManager>.singleton.ShowDialog("DialogSelectStage");
		UnityHost.RunSeconds(1f);
		Assert.True(coSelect._Stages[1].Unlocked);
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("Stage2Status", 0));
		Assert.False(coSelect._Stages[2].Unlocked);
		Assert.False(coSelect._BonusStages[0].Unlocked);
		MenuScene.Tap(coSelect, "btnstage_2");
		Assert.Equal(ButtonStartGame.EState.ACTIVE, coSelect._BtnStartStage.State);

		// The completed stage 1 opens Hard: the next difficulty is chosen on it.
		MenuScene.Tap(coSelect, "btnstage_1");
		UnityHost.RunSeconds(1f);
		MenuScene.Tap(coSelect, "BtnDificulty_R");
		UnityHost.RunSeconds(1f);
		Assert.Equal(EGameDifficulty.Hard, GameSettings.SelectedDifficulty);
	}
	[Fact]
	public void ThePadSwitchesTheSelectedStageAndItsDifficulty()
	{
		// With stage 1 completed, Hard is open for it.
		PlayerPrefsWrapper.SetIntCloud("Stage1Status", 2);
		DialogSelectStage coSelect = MenuScene.StageSelect();
		UnityHost.RunSeconds(1f);
		// Up from GO to the difficulty, where right picks the next one; up again to the stages.
		MenuScene.Push("Vertical", 1f);
		MenuScene.Push("Horizontal", 1f);
		UnityHost.RunSeconds(1f);
		Assert.Equal(EGameDifficulty.Hard, GameSettings.SelectedDifficulty);
		MenuScene.Push("Vertical", 1f);
		MenuScene.Push("Horizontal", 1f);
		Assert.Equal(2, GameSettings.SelectedStage);
		Assert.True(coSelect._Stages[1].Selected);
		MenuScene.Push("Horizontal", -1f);
		Assert.Equal(1, GameSettings.SelectedStage);
		Assert.True(coSelect._Stages[0].Selected);
	}
}

public class HangarRuleTests : GameTest
{
	[Fact]
	public void TheHangarRefillsOverTimeAndAcrossRuns()
	{
		DialogSelectStage coSelect = MenuScene.StageSelect();
		UnityHost.RunSeconds(1f);
		// GO spends a plane, leaving 19.
		MenuScene.Tap(coSelect, "BtnGO");
		Assert.Equal(19, TSingleton<Hangar>.singleton.NumPlanesInHangar);
		// The next run opens on the news screen, whose Next leads to the stage select.
		Relaunch();
		coSelect = MenuScene.StageSelect();
		UnityHost.RunSeconds(1f);
		MenuScene.Tap(MenuTests.Dialog<DialogNews>("DialogNews"), "BtnNext");
		UnityHost.RunSeconds(1f);
		Assert.True(coSelect.Visible);
		Hangar coHangar = TSingleton<Hangar>.singleton;
		// The spent plane is still missing, and the refill timer shows between 590 and 600 s.
		Assert.Equal(19, coHangar.NumPlanesInHangar);
		Assert.InRange(coHangar.GetTimeLeft(), 590f, 600f);
		// Ten seconds before the timer runs out the count is still 19; after 20 s more it has
		// refilled to 20.
		UnityHost.RunSeconds(coHangar.GetTimeLeft() - 10f, 5f);
		Assert.Equal(19, coHangar.NumPlanesInHangar);
		UnityHost.RunSeconds(20f, 5f);
		Assert.Equal(20, coHangar.NumPlanesInHangar);
	}
}
