using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>
/// The services as SystemManager and the title scene join them: title, purchases, ads, social,
/// cloud save and statistics (jobs 2 and 17 to 21).
/// </summary>
public class ServicesTests : GameTest
{
	// ---- job 2: title ----

	[Fact]
	public void TitleStartsAnalyticsAndBillingThenPlaysTheIntroOnAFirstLaunch()
	{
		string sLoaded = null;
		UnityHost.RegisterLevel("Stage0", () => sLoaded = "Stage0");
		UnityHost.RegisterLevel("Stage1", () => sLoaded = "Stage1");
		ServicesScene.Title();
		UnityHost.RunFrames(2);

		Assert.Contains(FlurryAndroid.Sent, c => c.Method == "onStartSession" && c.Name == "FLURRY_API_KEY_2");
		Assert.True(TSingleton<IDInAppManager>.singleton.IsShopReady());

		UnityHost.RunSeconds(2f);
		Assert.Equal("Stage0", sLoaded);
		Assert.Equal(3, GameSettings.SelectedShip);
	}

	[Fact]
	public void TitleFadesToTheMenuOnceTheIntroWasPlayed()
	{
		string sLoaded = null;
		UnityHost.RegisterLevel("Stage0", () => sLoaded = "Stage0");
		UnityHost.RegisterLevel("Stage1", () => sLoaded = "Stage1");
		SaveGame.IsIntroPlayed = true;
		ServicesScene.Title();

		UnityHost.RunSeconds(1f);
		Assert.Null(sLoaded);
		UnityHost.RunSeconds(1.5f);
		Assert.Equal("Stage1", sLoaded);
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("ShowStageSelector", 0));
	}

	// ---- job 17: purchases ----

	/// <summary>The store dialog with its ads-removal button, billing started as the title starts it.</summary>
	static TButton Shop()
	{
		ServicesScene.Boot();
		ServicesScene.TitleManagers();
		TSingleton<BillingManager>.singleton.Init();
		ServicesScene.Gui();
		GameObject go = new GameObject("DialogIAP");
		TButton btnBuy = ServicesScene.Button<TButton>("BtnBuyAdsRemoval", go.transform, 0f);
		UnityHost.Place<DialogIAP>(go, d =>
		{
			d._DialogInOut = null;
			d._Components = new TDialogComponent[] { btnBuy };
			d._SlotAdsRemoval._BtnBuy = btnBuy;
		});
		UnityHost.RunFrames(2);
		TSingleton<DialogManager>.singleton.ShowDialog("DialogIAP");
		UnityHost.RunFrames(1);
		return btnBuy;
	}

	[Fact]
	public void UnpaidPurchaseIsRefusedAndLeavesTheFlagUnset()
	{
		TButton btnBuy = Shop();

		ServicesScene.Tap(btnBuy);
		UnityHost.RunSeconds(1f);

		Assert.False(BillingManager.IAPRemoveAds);
		Assert.Equal(0, PlayerPrefsWrapper.GetIntSecure("IAP_RemoveAds", 0));
		Assert.True(btnBuy.Visible);
	}

	[Fact]
	public void PaidPurchaseSetsTheFlagAndGreysTheSlot()
	{
		GoogleIAB.TestSetPurchased(ServicesScene.REMOVE_ADS);
		TButton btnBuy = Shop();

		ServicesScene.Tap(btnBuy);
		UnityHost.RunSeconds(1f);

		Assert.True(BillingManager.IAPRemoveAds);
		Assert.Equal(1, PlayerPrefsWrapper.GetIntSecure("IAP_RemoveAds", 0));
		Assert.Equal(1, PlayerPrefsWrapper.GetIntSecure("NoAds", 0));
		Assert.False(btnBuy.Visible);
	}

	[Fact]
	public void PaidStarsPackIsConsumedAndAddsItsStars()
	{
		GoogleIAB.TestSetPurchased(ServicesScene.STARS_PACK);
		ServicesScene.Boot();
		ServicesScene.TitleManagers();
		TSingleton<BillingManager>.singleton.Init();
		UnityHost.RunFrames(3);

		TSingleton<IDInAppManager>.singleton.PurchaseProduct(ServicesScene.STARS_PACK);
		UnityHost.RunFrames(3);
		Assert.Equal(5000, SaveGame.CurrentNumCollectedStars);

		// Consumed: the same pack is not paid for again.
		TSingleton<IDInAppManager>.singleton.PurchaseProduct(ServicesScene.STARS_PACK);
		UnityHost.RunFrames(3);
		Assert.Equal(5000, SaveGame.CurrentNumCollectedStars);
	}

	// ---- job 18: ads ----

	/// <summary>The ads manager with one location, started as the stage select starts it.</summary>
	static void StartAds(IDAdsManager.AdsLocation location)
	{
		ServicesScene.Ads(location);
		IDAdsManager.AdsEnabled = true;
		TSingleton<IDAdsManager>.singleton.InitAds();
		IDAdsManager.InitializeLocation(location._LocationName);
		UnityHost.RunFrames(2);
	}

	[Fact]
	public void AdLocationShowsItsInterstitialThroughTheAdapter()
	{
		int nFinished = 0;
		Action handler = () => nFinished++;
		IDAdsManager.EventInterstitialDidFinish += handler;
		try
		{
			StartAds(ServicesScene.AdLocation("UpgradeShop", ServicesScene.AdNode(IDAdsManager.eAdsAdapterType.Chartboost, "cb-shop", 1f)));

			IDAdsManager.ShowAd("UpgradeShop");
			Assert.Equal(0, nFinished);
			UnityHost.RunFrames(3);
			Assert.Equal(1, nFinished);
		}
		finally
		{
			IDAdsManager.EventInterstitialDidFinish -= handler;
		}
	}

	[Fact]
	public void AdLocationSkipsWhenAskedAndStopsAtItsCap()
	{
		int nFinished = 0;
		Action handler = () => nFinished++;
		IDAdsManager.EventInterstitialDidFinish += handler;
		try
		{
			IDAdsManager.AdsLocation location = ServicesScene.AdLocation("StageSelector", ServicesScene.AdNode(IDAdsManager.eAdsAdapterType.Chartboost, "cb-stage", 1f));
			location._AdsLimit = 1;
			location._HoursToRestoreAds = 24;
			StartAds(location);

			// A skipped show ends at once, shows nothing and uses up nothing of the cap.
			IDAdsManager.SkipAds("StageSelector", 1);
			IDAdsManager.ShowAd("StageSelector");
			Assert.Equal(1, nFinished);
			Assert.True(IDAdsManager.IsAdvertAvailable("StageSelector"));

			IDAdsManager.ShowAd("StageSelector");
			Assert.Equal(1, nFinished);
			UnityHost.RunFrames(3);
			Assert.Equal(2, nFinished);
			Assert.False(IDAdsManager.IsAdvertAvailable("StageSelector"));
			Assert.Equal(1, PlayerPrefsWrapper.GetIntSecure("StageSelector_AdsDisplayed", 0));
		}
		finally
		{
			IDAdsManager.EventInterstitialDidFinish -= handler;
		}
	}

	[Fact]
	public void AdCapIsRestoredOnceItsHoursHavePassed()
	{
		// The cap was reached 25 hours ago, in an earlier run.
		PlayerPrefsWrapper.SetIntSecure("StageSelector_AdsDisplayed", 1);
		PlayerPrefsWrapper.SetStringSecure("StageSelector_AdsDisplayTime", DateTime.Now.AddHours(-25).ToString("yyyy/MM/dd/HH/mm"));
		IDAdsManager.AdsLocation location = ServicesScene.AdLocation("StageSelector", ServicesScene.AdNode(IDAdsManager.eAdsAdapterType.Chartboost, "cb-stage", 1f));
		location._AdsLimit = 1;
		location._HoursToRestoreAds = 24;
		StartAds(location);

		Assert.True(IDAdsManager.IsAdvertAvailable("StageSelector"));
		Assert.Equal(0, PlayerPrefsWrapper.GetIntSecure("StageSelector_AdsDisplayed", 1));
	}

	[Fact]
	public void AdLocationWhoseFirstAdapterIsNotReadyShowsTheAdOfAReadyOne()
	{
		int nFinished = 0;
		Action handler = () => nFinished++;
		IDAdsManager.EventInterstitialDidFinish += handler;
		try
		{
			// The offline adapter is always drawn first and never has an ad.
			StartAds(ServicesScene.AdLocation("UpgradeShop",
				ServicesScene.AdNode(IDAdsManager.eAdsAdapterType.Offline, "offline", 1f),
				ServicesScene.AdNode(IDAdsManager.eAdsAdapterType.Chartboost, "cb-shop", 0f)));

			IDAdsManager.ShowAd("UpgradeShop");
			Assert.Equal(0, nFinished);
			UnityHost.RunFrames(3);
			Assert.Equal(1, nFinished);
		}
		finally
		{
			IDAdsManager.EventInterstitialDidFinish -= handler;
		}
	}

	/// <summary>A field of the AdMob adapter or of its banner view, as the device would show it.</summary>
	static object Private(object o, string sField)
	{
		return o.GetType().GetField(sField, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
	}

	[Fact]
	public void AQueuedBannerShowsSlidesBackInWhenShownDuringItsSlideOutAndReloadsWhenRefreshed()
	{
		IDAdsManager.AdsLocation location = ServicesScene.AdLocation("Banner", ServicesScene.AdNode(IDAdsManager.eAdsAdapterType.AdMob, "admob-banner", 1f));
		location._Banner = true;
		location._RandomAdapter = false;
		StartAds(location);
		IDAdsManager manager = TSingleton<IDAdsManager>.singleton;
		manager._BannerSlideAnimIn = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		manager._BannerSlideAnimOut = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
		manager._BannerAnimTime = 0.5f;

		// The queue's first adapter shows the banner.
		IDAdsManager.ShowAd("Banner");
		UnityHost.RunSeconds(1f);
		IDAdsAdapter_AdMob admob = (IDAdsAdapter_AdMob)location._ActiveBannerAdapter;
		Assert.True((bool)Private(Private(admob, "m_BannerView"), "m_bVisible"));

		// Shown again while it slides out: it stays on the screen.
		IDAdsManager.HideAd("Banner");
		UnityHost.RunSeconds(0.2f);
		IDAdsManager.ShowAd("Banner");
		UnityHost.RunSeconds(1f);
		Assert.True((bool)Private(Private(admob, "m_BannerView"), "m_bVisible"));

		// Refreshed: the old banner is destroyed and a new one loads.
		IDAdsManager.RequestAd("Banner");
		UnityHost.RunFrames(3);
		Assert.True((bool)Private(admob, "m_bBannerLoaded"));
	}

	[Fact]
	public void AFlurryAdIsUsedUpWhenShown()
	{
		IDAdsManager.AdsLocation location = ServicesScene.AdLocation("UpgradeShop", ServicesScene.AdNode(IDAdsManager.eAdsAdapterType.Flurry, "flurry-shop", 1f));
		location._AdsLimit = 5;
		StartAds(location);
		UnityHost.RunFrames(3);
		IDAdsManager.ShowAd("UpgradeShop");
		IDAdsManager.ShowAd("UpgradeShop");
		Assert.Equal(1, PlayerPrefsWrapper.GetIntSecure("UpgradeShop_AdsDisplayed", 0));
	}

	// ---- job 19: social ----

	static GPGScore FriendScore(string sId, string sName, long lValue)
	{
		GPGScore score = new GPGScore();
		score.leaderboardId = "LEADERBOARD_ID_GLOBALHS";
		score.playerId = sId;
		score.displayName = sName;
		score.avatarUrl = string.Empty;
		score.value = lValue;
		return score;
	}

	[Fact]
	public void PlayGamesLogInRanksTheHostsFriendsWithThePlayersReportedScore()
	{
		PlayGameServices.SetFriendScores(FriendScore("friend-ann", "Ann", 5000), FriendScore("friend-bob", "Bob", 1000));
		List<IDGameCenterWrapper.GCFriend> vRanked = null;
		Action<List<IDGameCenterWrapper.GCFriend>> handler = v => vRanked = v;
		FriendsManager.EventRetrieveAllAppFriendsCompleted += handler;
		try
		{
			ServicesScene.Boot();
			UnityHost.RunFrames(1);
			// Reported while logged out: kept and sent at the log-in.
			TSingleton<IDGameCenterWrapper>.singleton.ReportScore(3000, "GlobalHS", false);

			TSingleton<FriendsManager>.singleton.LogInToGC();
			UnityHost.RunSeconds(1.5f);

			Assert.True(TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn);
			Assert.NotNull(vRanked);
			Assert.Equal(new[] { "Ann", "Local Player", "Bob" }, vRanked.ConvertAll(f => f._Alias).ToArray());
			Assert.Equal(new[] { 1, 2, 3 }, vRanked.ConvertAll(f => f._Rank).ToArray());
			Assert.Equal(3000, TSingleton<FriendsManager>.singleton.GetPlayerHiScore());
		}
		finally
		{
			FriendsManager.EventRetrieveAllAppFriendsCompleted -= handler;
		}
	}

	[Fact]
	public void FacebookLogInBringsThePlayerTheHostsFriendsAndTheFirstTimeBonus()
	{
		FacebookFriend friend = new FacebookFriend();
		friend.id = "200";
		friend.name = "Cid";
		Facebook.SetFriends(friend);
		ServicesScene.Boot();
		UnityHost.RunFrames(1);

		TSingleton<FriendsManager>.singleton.LogInToFb();
		UnityHost.RunSeconds(1f);

		Assert.True(IDFacebookWrapper.IsLoggedIn);
		Assert.Equal("Local Player", TSingleton<FriendsManager>.singleton.MeFb._Alias);
		Assert.Equal(2, TSingleton<IDFacebookWrapper>.singleton.NumFriends);
		Assert.Equal(250, SaveGame.CurrentNumCollectedStars);
	}

	// ---- job 20: cloud save ----

	[Fact]
	public void CloudMergeKeepsTheLargerValueBothWays()
	{
		// Device A, signed in, has its shield at 3 and its magnet at 0: the cloud takes them when
		// the app pauses.
		GameObject system = ServicesScene.Boot();
		TSingleton<IDGameCenterWrapper>.singleton.LogIn();
		UnityHost.RunFrames(3);
		Assert.True(IDCloudWrapper.CloudEnabled);
		SaveGame.UpgradeLevelShield = 3;
		SaveGame.UpgradeLevelMagnet = 0;
		UnityHost.SetPaused(true);
		UnityHost.SetPaused(false);
		UnityHost.RunFrames(3);

		// Device B has the shield at 1 and the magnet at 2: it takes the cloud's shield and gives
		// the cloud its magnet.
		ServicesScene.OtherDevice(system);
		SaveGame.UpgradeLevelShield = 1;
		SaveGame.UpgradeLevelMagnet = 2;
		system = ServicesScene.Boot();
		TSingleton<IDGameCenterWrapper>.singleton.LogIn();
		UnityHost.RunFrames(3);
		Assert.Equal(3, SaveGame.UpgradeLevelShield);
		Assert.Equal(2, SaveGame.UpgradeLevelMagnet);
		UnityHost.SetPaused(true);
		UnityHost.RunFrames(3);

		// A new device gets both.
		ServicesScene.OtherDevice(system);
		ServicesScene.Boot();
		TSingleton<IDGameCenterWrapper>.singleton.LogIn();
		UnityHost.RunFrames(3);
		Assert.Equal(3, SaveGame.UpgradeLevelShield);
		Assert.Equal(2, SaveGame.UpgradeLevelMagnet);
	}

	// ---- job 21: statistics ----

	[Fact]
	public void StatisticsCountLaunchesInSecurePrefsAndSendThemToFlurry()
	{
		UnityHost.Place<GameStatistics>(new GameObject("GameStatistics"));
		GameStatistics.GameSessions++;
		Assert.Contains(FlurryAndroid.Sent, c => c.Method == "logEvent" && c.Name == "FirstLaunch");

		// The next launch reads the count back and reports the second launch.
		UnityHost.Reset();
		UnityHost.Place<GameStatistics>(new GameObject("GameStatistics"));
		GameStatistics.GameSessions++;
		Assert.Equal(2, PlayerPrefsWrapper.GetIntSecure("Stats_Sessions", 0));
		Assert.Contains(FlurryAndroid.Sent, c => c.Name == "Stage_Started" && c.Parameters["launches"] == "2T");
	}

	[Fact]
	public void TheIntroAndStage1sFirstWinAreMilestonesAndTheStarsTotalCountsFromTheIntro()
	{
		Levels.Register();
		Application.LoadLevel(Levels.TITLE);
		UnityHost.RunSeconds(8f);
		Assert.Contains(FlurryAndroid.Sent, c => c.Name == "Intro_Started");
		Assert.Contains(FlurryAndroid.Sent, c => c.Name == "Intro_Finished");

		// The next start: stage 1 won with its three stars.
		Relaunch();
		Levels.Register();
		Application.LoadLevel(Levels.TITLE);
		UnityHost.RunSeconds(3f);
		StageScene.Tap("BtnGO");
		UnityHost.RunSeconds(5f);
		StageScene.Tap("BtnClose");
		UnityHost.RunSeconds(25f);
		Assert.True(Stage.singleton.isGameCompleted());
		Assert.Equal(3, GameStatistics.StarsTotalCollected);
		Assert.Contains(FlurryAndroid.Sent, c => c.Name == "Stage1_Completed");
	}

	[Fact]
	public void TheServerGetsTheStagesStatisticsAndGivesTheNewsThatTheNewsScreenShows()
	{
		using (MendServer server = new MendServer(null))
		{
			server.Answer("get_config", "{\"IDLeaderboards\": 0, \"Tournaments\": 0, \"News\": 1}");
			server.Answer("get_news", Json.encode(new List<string> { "{\"uid\": \"friend-7\", \"typ\": 0, \"s\": 2, \"d\": 1, \"n\": 4}" }));
			// A player who has had news before (the first download only marks the start).
			PlayerPrefsWrapper.SetInt("NewsFirstTime", 1);
			SaveGame.IsIntroPlayed = true;
			MenuScene.Boot();
			Assert.True(MendServer.RunUntil(() => NetConfig.News));
			Levels.StageLevel(GameSettings.EStageType.NORMAL, 1);
			Assert.True(MendServer.RunUntil(() => server.Received.Exists(r => r.StartsWith("get_news"))));
			UnityHost.RunSeconds(1f);

			// GO: the news screen shows the friend's tries.
			StageScene.Tap("BtnGO");
			UnityHost.RunSeconds(1f);
			Assert.Equal("friend-7 needed 4 tries to finish stage 2 on difficulty 1", MenuTests.Dialog<DialogNews>("DialogNews")._TextNews.text);

			// The stage played to its end: its statistics reach the server.
			UnityHost.RunSeconds(3f);
			StageScene.Tap("BtnClose");
			UnityHost.RunSeconds(25f);
			Assert.True(MendServer.RunUntil(() => server.Received.Exists(r => r.StartsWith("send_stats"))));
		}
	}

	[Fact]
	public void TheStartSendsTheDevicesPauseAndQuitSoTimeAwayCounts()
	{
		// The intro, then a start that takes a ship and plays ten seconds before its quit.
		Play("wait 8\nquit\n");
		Play("wait 3\ntap BtnGO\nwait 10\nquit\n");
		Assert.Equal(19, PlayerPrefsWrapper.GetIntSecure("HangarNumPlanes", 0));

		// Ten minutes away: the next start has the ship back and counts the time played.
		Util.SaveTime("HangarExitTime", Util.LoadTime("HangarExitTime").AddMinutes(-10));
		Play("wait 1\nquit\n");
		Assert.Equal(20, TSingleton<Hangar>.singleton.NumPlanesInHangar);
		Assert.True(GameStatistics.TotalGameTime > 10f);
	}

	/// <summary>A start of the game (play/) on this test's save, with the typed input.</summary>
	static void Play(string sInput)
	{
		string sData = UnityHost.DataFolder;
		UnityHost.Reset();
		RestoreGameStatics();
		Environment.SetEnvironmentVariable("PLAY_DATA", sData);
		System.IO.TextReader oldIn = Console.In;
		Console.SetIn(new System.IO.StringReader(sInput));
		try
		{
			Program.Main(new string[0]);
		}
		finally
		{
			Console.SetIn(oldIn);
			Environment.SetEnvironmentVariable("PLAY_DATA", null);
		}
	}

	[Fact]
	public void AWonStageShowsTheFriendsToBeatThenTheSelectWhereAStageStartsAgain()
	{
		string sFriends = System.IO.Path.Combine(UnityHost.DataFolder, "friends.json");
		System.IO.Directory.CreateDirectory(UnityHost.DataFolder);
		System.IO.File.WriteAllText(sFriends, "{\"playgames\": [{\"leaderboard\": \"LEADERBOARD_ID_GLOBALHS\", \"id\": \"friend-ann\", \"name\": \"Ann\", \"score\": 900000}]}");
		Environment.SetEnvironmentVariable("STUB_FRIENDS", sFriends);
		try
		{
			SaveGame.IsIntroPlayed = true;
			SaveGame.ShowTutorial = 0;
			Levels.Register();
			MenuScene.StageSelect();
			TSingleton<FriendsManager>.singleton.LogInToGC();
			UnityHost.RunSeconds(2f);
			DialogStageFriendsToBeat coFriends = WinStage1();
			Assert.Equal("Ann", coFriends._Rows[0]._Name.text);
			Assert.Equal("900000", coFriends._Rows[0]._Score.text);
			Assert.Equal(string.Empty, coFriends._Rows[1]._Name.text);

			// Next: the select, where the stage starts again.
			MenuScene.Tap(coFriends, "BtnNext");
			UnityHost.RunSeconds(2f);
			StageScene.Tap("BtnGO");
			UnityHost.RunSeconds(5f);
			StageScene.Tap("BtnClose");
			Assert.True(Stage.singleton.isStarted());

			// Another start, whose only friend is below the stage's best: no rows.
			System.IO.File.WriteAllText(sFriends, "{\"playgames\": [{\"leaderboard\": \"LEADERBOARD_ID_GLOBALHS\", \"id\": \"friend-bob\", \"name\": \"Bob\", \"score\": 1}]}");
			Relaunch();
			Levels.Register();
			MenuScene.StageSelect();
			TSingleton<FriendsManager>.singleton.LogInToGC();
			UnityHost.RunSeconds(1f);
			MenuScene.Tap(MenuTests.Dialog<DialogNews>("DialogNews"), "BtnNext");
			UnityHost.RunSeconds(2f);
			Assert.Equal(string.Empty, WinStage1()._Rows[0]._Name.text);
		}
		finally
		{
			Environment.SetEnvironmentVariable("STUB_FRIENDS", null);
		}
	}

	/// <summary>Stage 1 started from its select and won, then the summary's next.</summary>
	static DialogStageFriendsToBeat WinStage1()
	{
		Assert.True(MenuTests.Dialog<DialogSelectStage>("DialogSelectStage").Visible);
		StageScene.Tap("BtnGO");
		UnityHost.RunSeconds(5f);
		StageScene.Tap("BtnClose");
		UnityHost.RunSeconds(25f);
		StageScene.Tap("BtnCollect");
		UnityHost.RunSeconds(10f);
		StageScene.Tap("BtnNextStage");
		UnityHost.RunSeconds(2f);
		DialogStageFriendsToBeat coFriends = MenuTests.Dialog<DialogStageFriendsToBeat>("DialogFriendsToBeat");
		Assert.True(coFriends.Visible);
		return coFriends;
	}

	[Fact]
	public void ACloudDeletedAndSavedIsEmptyOnTheNextDevice()
	{
		// The shield at 3 reaches the cloud; then the cloud data is deleted and saved as the app pauses.
		GameObject system = ServicesScene.Boot();
		TSingleton<IDGameCenterWrapper>.singleton.LogIn();
		UnityHost.RunFrames(3);
		SaveGame.UpgradeLevelShield = 3;
		UnityHost.SetPaused(true);
		UnityHost.SetPaused(false);
		UnityHost.RunFrames(3);
		IDCloudWrapperAndroid.DeleteAll();
		UnityHost.SetPaused(true);
		UnityHost.RunFrames(3);

		// A new device takes nothing from the cloud.
		ServicesScene.OtherDevice(system);
		ServicesScene.Boot();
		TSingleton<IDGameCenterWrapper>.singleton.LogIn();
		UnityHost.RunFrames(3);
		Assert.Equal(0, SaveGame.UpgradeLevelShield);
	}
}
