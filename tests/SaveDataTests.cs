/*
 * Checks the save and settings rules on components placed by hand rather than inside full menu
 * levels. A loading screen turns the current selection into a level name, and GameStatistics turns
 * it into statistics keys and analytics parameters. Values written before UnityHost.Reset must be
 * read back after it. A minimal language dialog switches the texts, and a disabled stage that only
 * holds counters drives the missions' multiplier.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of the settings and the save data that the jobs rest on (issue 4): the selection and
/// the names derived from it, the save data kept across a restart, the language switch, the
/// missions' multiplier.
/// </summary>
public class SaveDataTests : GameTest
{
	[Fact]
	public void SelectionNamesTheLevelAndTheStatisticsOfEachStageType()
	{
		string sLoaded = null;
		foreach (string sLevel in new[] { "Stage3", "BonusStage1", "TournamentStage3" })
		{
			// The loop variable is copied so each callback records its own level name in sLoaded.
			string sName = sLevel;
			UnityHost.RegisterLevel(sName, () => sLoaded = sName);
		}
		UnityHost.Place<GameStatistics>(new GameObject("GameStatistics"));
		LevelLoadingScreen loading = UnityHost.Place<LevelLoadingScreen>(new GameObject("LevelLoadingScreen"));

		GameSettings.SelectedStage = 3;
		GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		GameSettings.SelectedDifficulty = EGameDifficulty.Hard;
		// Showing the loading screen loads the selected level: stage 3, Normal, loads "Stage3".
		loading.Visible = true;
		UnityHost.RunFrames(2);
		Assert.Equal("Stage3", sLoaded);
		GameStatistics.StagesCompleted++;
		// The statistics key and the analytics parameter come from the same selection:
		// "Stats_Stage3_Hard_Completed" and "03_Hard", the stage number padded to two digits.
		Assert.Equal(1, PlayerPrefsWrapper.GetIntSecure("Stats_Stage3_Hard_Completed", 0));
		Assert.Contains(FlurryAndroid.Sent, c => c.Name == "Stage_Completed" && c.Parameters["stage"] == "03_Hard");

		// A tournament is played on the level of its normal stage.
		GameSettings.SelectedStageType = GameSettings.EStageType.TOURNAMENT;
		// A new loading screen is placed for each load in this test.
		loading = UnityHost.Place<LevelLoadingScreen>(new GameObject("LevelLoadingScreen"));
		loading.Visible = true;
		UnityHost.RunFrames(2);
		Assert.Equal("Stage3", sLoaded);

		GameSettings.SelectedStage = 1;
		GameSettings.SelectedStageType = GameSettings.EStageType.BONUS;
		GameSettings.SelectedDifficulty = EGameDifficulty.Default;
		loading = UnityHost.Place<LevelLoadingScreen>(new GameObject("LevelLoadingScreen"));
		loading.Visible = true;
		UnityHost.RunFrames(2);
		// Bonus stage 1 loads "BonusStage1"; its failure is stored under
		// "Stats_BonusStage1_Default_Failed" and reported as "Bonus01_Default".
		Assert.Equal("BonusStage1", sLoaded);
		GameStatistics.StagesFailed++;
		Assert.Equal(1, PlayerPrefsWrapper.GetIntSecure("Stats_BonusStage1_Default_Failed", 0));
		Assert.Contains(FlurryAndroid.Sent, c => c.Name == "Stage_Failed" && c.Parameters["stage"] == "Bonus01_Default");
	}

	[Fact]
	public void SaveDataIsReadBackAfterTheGameRestarts()
	{
		SaveGame.CurrentNumCollectedStars = 1234;
		SaveGame.UpgradeLevelLaserEnergy = 2;
		GameSettings.SfxVolume = 0.25f;
		GameSettings.ControlType = GameSettings.EControlType.JOYSTICK;
		// The settings are saved explicitly with SaveConfig before the restart.
		GameSettings.SaveConfig();
		TSingleton<LocalizationManager>.singleton.LoadLanguage(LocalizationManager.ELanguageID.POLISH);
		UnityHost.Place<BillingManager>(new GameObject("BillingManager"));
		TSingleton<BillingManager>.singleton.DebugIAP(ServicesScene.HANGAR_UPGRADE, true);

		// Reset stands for a restart of the game; every value below has to be read back from
		// storage.
		UnityHost.Reset();

		Assert.Equal(1234, SaveGame.CurrentNumCollectedStars);
		Assert.Equal(2, SaveGame.UpgradeLevelLaserEnergy);
		// The magnet was never set, so it reads -1, the locked level.
		Assert.Equal(-1, SaveGame.UpgradeLevelMagnet);
		Assert.Equal(0.25f, GameSettings.SfxVolume);
		Assert.Equal(GameSettings.EControlType.JOYSTICK, GameSettings.ControlType);
		Assert.Equal(LocalizationManager.ELanguageID.POLISH, TSingleton<LocalizationManager>.singleton.SelectedLanguage);
		// Billing is placed again after the reset so that it reads back the stored purchase.
		UnityHost.Place<BillingManager>(new GameObject("BillingManager"));
		Assert.True(BillingManager.IAPHangarUpgrade);
		// The secure values are kept encrypted: neither the key nor the value is stored plainly.
		Assert.False(PlayerPrefs.HasKey("Stars"));
		// Decrypting the value stored under the encrypted "Stars" key gives back "1234".
		Assert.Equal("1234", PlayerPrefsWrapper.Decrypt(PlayerPrefs.GetString(PlayerPrefsWrapper.Encrypt("Stars"))));
	}

	[Fact]
	public void PickingALanguageSwitchesTheTextsAndReturnsToTheOptions()
	{
		ServicesScene.Gui();
		UnityHost.Place<FadeScreen>(new GameObject("FadeScreen"));
		GameObject options = new GameObject("DialogOptions");
		UnityHost.Place<TDialog>(options, d => d._DialogInOut = null);
		GameObject go = new GameObject("DialogLanguage");
		// The two language buttons are placed apart so that a tap at one's position lands only on
		// that one.
		TButton btnEnglish = ServicesScene.Button<TButton>("BtnEnglish", go.transform, -2f);
		TButton btnPolish = ServicesScene.Button<TButton>("BtnPolish", go.transform, 2f);
		UnityHost.Place<DialogLanguage>(go, d =>
		{
			d._DialogInOut = null;
			d._Components = new TDialogComponent[] { btnEnglish, btnPolish };
			d._Languages = new DialogLanguage.LanguageData[] { Language(btnEnglish, LocalizationManager.ELanguageID.ENGLISH), Language(btnPolish, LocalizationManager.ELanguageID.POLISH) };
		});
		UnityHost.RunFrames(2);
		// The text starts in English; tapping Polish switches it, and an unknown id is returned
		// unchanged.
		Assert.Equal("NEW HIGH SCORE", TSingleton<LocalizationManager>.singleton.GetText("ID_GM_001"));
		TSingleton<DialogManager>.singleton.ShowDialog("DialogLanguage");
		UnityHost.RunFrames(1);

		ServicesScene.Tap(btnPolish);
		Assert.Equal("NOWY REKORD", TSingleton<LocalizationManager>.singleton.GetText("ID_GM_001"));
		Assert.Equal("ID_NO_SUCH_TEXT", TSingleton<LocalizationManager>.singleton.GetText("ID_NO_SUCH_TEXT"));
		// After one second the language dialog is inactive and the options dialog is active again.
		UnityHost.RunSeconds(1f);
		Assert.False(go.activeSelf);
		Assert.True(options.activeSelf);
	}

	[Fact]
	public void EachMissionDoneInTheRunAddsOneToTheDifficultysMultiplier()
	{
		UnityHost.RegisterResource("PlayerShips/PlayerShip1", UnityHost.NewPrefab("PlayerShip1"));
		GameSettings.SelectedShip = 0;
		// The stage only holds the run's counters here: it does not play.
		Stage stage = UnityHost.Place<Stage>(new GameObject("Stage"), s =>
		{
			s.enabled = false;
			s._Stats_UnitsTotal = 10;
			s._Stats_HumansTotal = 4;
		});
		DialogQuitStage quit = UnityHost.Place<DialogQuitStage>(new GameObject("DialogQuitStage"));
		TSingleton<MissionsManager>.singleton.StartAllMissions();
		UnityHost.RunFrames(1);
		// At the start Hard gives 6.
		Assert.Equal(6, quit.GetMultiplier(EGameDifficulty.Hard));

		// Seven of ten units and one of four humans completes one mission more, so Hard goes to 7
		// and Nightmare reads 17. All four humans then give Default 3, yet not every mission is
		// complete.
		stage._Stats_UnitsDestroyed = 7;
		stage._Stats_HumanRescued = 1;
		UnityHost.RunFrames(1);
		Assert.Equal(7, quit.GetMultiplier(EGameDifficulty.Hard));
		Assert.Equal(17, quit.GetMultiplier(EGameDifficulty.Nightmare));
		stage._Stats_HumanRescued = 4;
		UnityHost.RunFrames(1);
		Assert.Equal(3, quit.GetMultiplier(EGameDifficulty.Default));
		Assert.False(TSingleton<MissionsManager>.singleton.AllMissionCompleted);
	}

	static DialogLanguage.LanguageData Language(TButton button, LocalizationManager.ELanguageID eLanguage)
	{
		DialogLanguage.LanguageData data = new DialogLanguage.LanguageData();
		// A TextMesh added on the button's own object serves as the language's label.
		data._Button = button.gameObject.AddComponent<TextMesh>();
		data._Language = eLanguage;
		return data;
	}
}
