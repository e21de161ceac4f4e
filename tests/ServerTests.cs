using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's server stand-in (stubs/GameServer) run in this process, the game's requests sent to it:
/// what it answers from its data file and its clock, and what it keeps from the game's own sends (job 26).
/// </summary>
public class ServerTests : GameTest
{
	/// <summary>The Facebook stand-in's local player, here also the Play Games player's friend.</summary>
	const string FB_PLAYER = "100000000000001";

	/// <summary>
	/// Runs the test with the stand-in on a free port and UNITY_STUB_SERVER pointing at it; its data file
	/// has every switch on, the Shield at half price, stage 2 as VIP, and a tournament of level 3 that
	/// started a second ago, 10 s long, then a 600 s break.
	/// </summary>
	static void WithServer(Action test)
	{
		Directory.CreateDirectory(UnityHost.DataFolder);
		string sData = Path.Combine(UnityHost.DataFolder, "data.json");
		File.WriteAllText(sData, "{\"config\": {\"IDLeaderboards\": 1, \"Tournaments\": 1, \"News\": 1}, \"promo\": {\"vip\": 2, \"discounts\": \"Shield\"},"
			+ " \"tournament\": {\"level\": 3, \"start\": \"" + DateTimeOffset.UtcNow.AddSeconds(-1).ToString("o") + "\", \"length\": 10, \"break\": 600}}");
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		GameServer server = new GameServer(sData);
		server.Start(nPort);
		string sOldServer = Environment.GetEnvironmentVariable("UNITY_STUB_SERVER");
		Environment.SetEnvironmentVariable("UNITY_STUB_SERVER", "http://127.0.0.1:" + nPort);
		try
		{
			UnityHost.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
			test();
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_STUB_SERVER", sOldServer);
			server.Stop();
		}
	}

	static ShipEqipmentPrice Price(string sName)
	{
		return UnityHost.Place<ShipEqipmentPrice>(new GameObject(sName), p => { p._InterpolateValues = false; p._LvlUpgradePrice = new[] { 10, 20 }; });
	}

	[Fact]
	public void TheSwitchesPromotionsAndTournamentPhaseComeFromTheDataFileAndTheServersClock()
	{
		WithServer(() =>
		{
			MenuScene.Boot();
			UnityHost.Place<Promocje>(new GameObject("Promocje"));
			ShipEqipmentPrice coShield = Price("Shield");
			ShipEqipmentPrice coMagnet = Price("Magnet");
			Assert.True(MendServer.RunUntil(() => NetConfig.Tournaments && Tournament.singleton.isReady && Promocje.singleton.IsAnyDiscountAvailable));
			Assert.True(NetConfig.IDLeaderboards && NetConfig.News);
			Assert.Equal(10, coShield[1]);
			Assert.Equal(20, coMagnet[1]);
			Assert.Equal(2, Promocje.singleton.getVipStage());

			// The tournament runs, a second or more in; once its 10 s are over on the server's clock
			// the server gives the break.
			Assert.Equal(3, Tournament.singleton.LevelID());
			Assert.True(Tournament.singleton.getTournamentisActive());
			Assert.InRange(Tournament.singleton.getTimeSpan().TotalSeconds, 1.0, 10.0);
			Assert.Equal(10.0, Tournament.singleton.getTotalTimeSpan().TotalSeconds);
			Assert.True(MendServer.RunUntil(() => Tournament.singleton.isReady && Tournament.singleton.getTotalTimeSpan().TotalSeconds != 10.0, 60));
			Assert.False(Tournament.singleton.getTournamentisActive());
			Assert.Equal(600.0, Tournament.singleton.getTotalTimeSpan().TotalSeconds);
			Assert.InRange(Tournament.singleton.getTimeSpan().TotalSeconds, 0.0, 5.0);

			// The stage select marks the VIP stage.
			Levels.StageLevel(GameSettings.EStageType.NORMAL, 1);
			UnityHost.RunSeconds(1f);
			DialogSelectStage coSelect = MenuTests.Dialog<DialogSelectStage>("DialogSelectStage");
			Assert.Equal(new[] { false, true, false }, Array.ConvertAll(coSelect.m_Vips, v => v.activeSelf)[0..3]);
		});
	}

	[Fact]
	public void TheServerKeepsTheBestReportedScoreAndHandsANewsItemToItsFriend()
	{
		WithServer(() =>
		{
			// Signed in to Play Games, whose friend is the Facebook player; stage 1 lost twice, then won.
			PlayGameServices.SetFriendScores(new GPGScore { leaderboardId = "LEADERBOARD_ID_GLOBALHS", playerId = FB_PLAYER, displayName = "Fay", avatarUrl = string.Empty, value = 100 });
			PlayerPrefsWrapper.SetInt("NewsFirstTime", 1);
			MenuScene.Boot();
			UnityHost.Place<GameNews>(new GameObject("GameNews"));
			Assert.True(MendServer.RunUntil(() => NetConfig.News));
			TSingleton<FriendsManager>.singleton.LogInToGC();
			UnityHost.RunSeconds(1.5f);
			Stage.EventGameOver();
			Stage.EventGameOver();
			Stage.EventGameCompleted();

			// The Facebook player signs in on this device and reports two scores; the best is kept.
			TSingleton<FriendsManager>.singleton.LogInToFb();
			UnityHost.RunSeconds(2f);
			Assert.True(MendServer.RunUntil(() => IDFacebookWrapper.IsLoggedIn && !TSingleton<FriendsManager>.singleton.IsRetrievingFriends));
			int nReported = 0;
			IDFacebookWrapper.EventReportScoreCompleted += () => nReported++;
			TSingleton<IDFacebookWrapper>.singleton.ReportScore(7000, "GlobalHS");
			TSingleton<IDFacebookWrapper>.singleton.ReportScore(3000, "GlobalHS");
			Assert.True(MendServer.RunUntil(() => nReported == 2));
			TSingleton<FriendsManager>.singleton.RetrieveAllAppFriends("GlobalHS");
			Assert.True(MendServer.RunUntil(() => !TSingleton<FriendsManager>.singleton.IsRetrievingFriends && TSingleton<FriendsManager>.singleton.GetAppFbFriends().ContainsKey(FB_PLAYER)));
			Assert.Equal(7000, TSingleton<FriendsManager>.singleton.GetAppFbFriends()[FB_PLAYER]._Value);

			// The news sent for the Facebook player reaches it: the Play Games player needed two tries.
			GameNews.singleton.DownloadNews();
			cNewsData news = null;
			Assert.True(MendServer.RunUntil(() => (news = GameNews.singleton.getNextNews()) != null));
			Assert.Equal("local-player", news.uid);
			Assert.Equal(new[] { 1, 1, 2 }, new[] { news.s, news.d, news.n });
		});
	}

	/// <summary>Requests to the server as another device (or an operator) sends them.</summary>
	static readonly System.Net.Http.HttpClient ms_Client = new System.Net.Http.HttpClient();

	/// <summary>The push registrations the server keeps, as JSON.</summary>
	static string Pushes()
	{
		using (System.Text.Json.JsonDocument dump = System.Text.Json.JsonDocument.Parse(ms_Client.GetStringAsync(Environment.GetEnvironmentVariable("UNITY_STUB_SERVER") + "/api/dump").Result))
		{
			return dump.RootElement.GetProperty("push").GetRawText();
		}
	}

	[Fact]
	public void TheSocialDialogListsTheFriendsAndRegistersThePushesOfTheSignedInPlayer()
	{
		WithServer(() =>
		{
			// Ann plays on Play Games; Bob, a Facebook friend, reported his score from his own device.
			string sFriends = Path.Combine(UnityHost.DataFolder, "friends.json");
			File.WriteAllText(sFriends, "{\"playgames\": [{\"leaderboard\": \"LEADERBOARD_ID_GLOBALHS\", \"id\": \"friend-ann\", \"name\": \"Ann\", \"score\": 5000}], \"facebook\": [{\"id\": \"fb-bob\", \"name\": \"Bob\"}]}");
			Environment.SetEnvironmentVariable("STUB_FRIENDS", sFriends);
			ms_Client.GetStringAsync(Environment.GetEnvironmentVariable("UNITY_STUB_SERVER") + "/api/report_score?json=" + Uri.EscapeDataString("{\"lb\": \"GlobalHS\", \"id\": \"fb-bob\", \"score\": 3000}")).Wait();
			try
			{
				SaveGame.IsIntroPlayed = true;
				SaveGame.ShowTutorial = 0;
				Levels.Register();
				DialogSelectStage coSelect = MenuScene.StageSelect();
				UnityHost.RunSeconds(2f);
				MenuScene.Tap(coSelect, "BtnGameCenter");
				UnityHost.RunSeconds(2f);
				DialogGameCenter coSocial = MenuTests.Dialog<DialogGameCenter>("DialogGameCenter");
				MenuScene.Tap(coSocial, "BtnAndroidLogInG+");
				UnityHost.RunSeconds(3f);
				MenuScene.Tap(coSocial, "BtnAndroidLogInFb");
				Func<string> rows = () => string.Join("|", Array.ConvertAll(coSocial._AllItems.GetComponentsInChildren<GUIFriend>(), r => r._FriendName.text + " " + r._FriendScore.text));
				// Both friends' rows, ranked, then the invite row, once the server's answers are in.
				MendServer.RunUntil(() => rows() == "Ann 5000|Bob 3000| ", 60);
				Assert.Equal("Ann 5000|Bob 3000| ", rows());

				// Pushes allowed here register the signed-in player (on Facebook too, its id); the next
				// start registers no one.
				MenuScene.Tap(coSocial, "BtnActivatePush");
				UnityHost.RunSeconds(1f);
				MenuScene.Tap(coSocial, "BtnNotificationYes");
				Assert.True(MendServer.RunUntil(() => Pushes().Contains(FB_PLAYER)));
				Relaunch();
				MenuScene.Boot();
				Assert.True(MendServer.RunUntil(() => NetConfig.News));
				UnityHost.RunSeconds(2f);
				Assert.Equal(new[] { FB_PLAYER }, Array.ConvertAll(Pushes().Split(','), p => p.Split('"')[1]));
			}
			finally
			{
				Environment.SetEnvironmentVariable("STUB_FRIENDS", null);
			}
		});
	}
}
