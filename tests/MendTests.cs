using System;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each mend of a first-commit file that changes what a job does; each fails
/// without its mend.
/// </summary>
public class MendTests : GameTest
{
	[Fact]
	public void AnAlignedIconFollowsTheScreenWhenItTurns()
	{
		// IconAlign waited on an event nobody raised; GameInput reports the turn.
		MenuScene.Options();
		IconAlign coIcon = UnityHost.Place<IconAlign>(new GameObject("Icon"), i => i._ParentDelta = new Vector2(1f, 0f));
		UnityHost.RunFrames(1);
		Camera coCamera = TSingleton<GUICamera>.singleton._GUICamera;
		Assert.Equal(coCamera.ViewportToWorldPoint(new Vector3(1f, 0f, 0f)).x, coIcon.transform.position.x, 3);

		UnityHost.SetScreenSize(1280, 720, 320f);
		UnityHost.RunFrames(1);
		Assert.Equal(coCamera.ViewportToWorldPoint(new Vector3(1f, 0f, 0f)).x, coIcon.transform.position.x, 3);
	}

	[Fact]
	public void PlayGamesSignInNamesThePlayerToFlurry()
	{
		ServicesScene.Boot();
		UnityHost.Place<GameStatistics>(new GameObject("GameStatistics"));
		TSingleton<IDGameCenterWrapper>.singleton.LogIn();
		UnityHost.RunFrames(3);

		string sPlayer = TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier;
		Assert.Contains(FlurryAndroid.Sent, c => c.Method == "setUserID" && c.Name == sPlayer);
		Assert.DoesNotContain(FlurryAndroid.Sent, c => c.Method == "endTimedEvent");
	}

	[Fact]
	public void CloudSwitchedOffInTheOptionsStaysOffAtTheNextSignIn()
	{
		DialogOptions coOptions = MenuScene.Options();
		UnityHost.RunSeconds(1f);
		MenuScene.Tap(coOptions, "BtniCloudOFF");

		TSingleton<IDGameCenterWrapper>.singleton.LogIn();
		UnityHost.RunFrames(3);
		Assert.True(TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn);
		Assert.False(IDCloudWrapper.CloudEnabled);
	}

	[Fact]
	public void AHardAndAnInsaneWinReachTheNextDevice()
	{
		GameObject system = ServicesScene.Boot();
		TSingleton<IDGameCenterWrapper>.singleton.LogIn();
		UnityHost.RunFrames(3);
		Assert.True(IDCloudWrapper.CloudEnabled);
		// What Stage saves for a stage won on Hard and on Insane.
		PlayerPrefsWrapper.SetIntCloud("Stage3HardCompleted", 1);
		PlayerPrefsWrapper.SetIntCloud("StageB1InsaneCompleted", 1);
		UnityHost.SetPaused(true);
		UnityHost.SetPaused(false);
		UnityHost.RunFrames(3);

		ServicesScene.OtherDevice(system);
		ServicesScene.Boot();
		TSingleton<IDGameCenterWrapper>.singleton.LogIn();
		UnityHost.RunFrames(3);
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("Stage3HardCompleted", 0));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("StageB1InsaneCompleted", 0));
	}

	[Fact]
	public void FriendsCountAsLoadingUntilTheirLinksAreLookedUp()
	{
		// The server gives Cid's score and holds the look-up of the Play Games friends' Facebook IDs.
		using (MendServer server = new MendServer("get_ggs2fb"))
		{
			server.Answer("get_score", "[{\"id\":\"200\",\"val\":100}]");
			FacebookFriend friend = new FacebookFriend();
			friend.id = "200";
			friend.name = "Cid";
			Facebook.SetFriends(friend);
			GPGScore score = new GPGScore();
			score.leaderboardId = "LEADERBOARD_ID_GLOBALHS";
			score.playerId = "friend-ann";
			score.displayName = "Ann";
			score.avatarUrl = string.Empty;
			score.value = 5000;
			PlayGameServices.SetFriendScores(score);
			ServicesScene.Boot();
			UnityHost.RunFrames(1);

			TSingleton<FriendsManager>.singleton.LogInToGC();
			TSingleton<FriendsManager>.singleton.LogInToFb();
			// Both lists are in: the Play Games friends' Facebook IDs are asked for.
			Assert.True(MendServer.RunUntil(() => server.NumHeld > 0));
			UnityHost.RunFrames(2);
			Assert.True(TSingleton<FriendsManager>.singleton.IsRetrievingFriends);

			server.Release();
			Assert.True(MendServer.RunUntil(() => !TSingleton<FriendsManager>.singleton.IsRetrievingFriends));
		}
	}
}
