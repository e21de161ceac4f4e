/*
 * Boot-time checks, each starting from the fresh state that GameTest sets up. The first test
 * places SystemManager, checks the Android manager components it adds and that it survives a level
 * load. The second checks that an internet recheck after resume is reported. The third checks the
 * quality option QualityManager picks for an unknown GPU, and the last checks that SystemVersion
 * moves old best-score keys.
 */
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void SystemManagerAddsTheAndroidManagersAndStaysAcrossLevels()
	{
		UnityHost.RegisterLevel("MainMenu", () => new GameObject("MenuRoot"));
		GameObject system = new GameObject("SystemManager");
		UnityHost.Place<SystemManager>(system);
		UnityHost.RunFrames(2);

		Assert.NotNull(system.GetComponent<IDInAppManagerAndroid>());
		Assert.NotNull(system.GetComponent<FriendsManager>());
		Assert.NotNull(system.GetComponent<IDFacebookWrapperAndroid>());
		Assert.NotNull(system.GetComponent<IDGameCenterWrapperAndroid>());
		Assert.NotNull(system.GetComponent<IDCloudManagerAndroid>());

		Application.LoadLevel("MainMenu");
		UnityHost.RunFrames(1);
		// GameObject converts to bool as true while it is not destroyed, so this proves the
		// SystemManager object outlived the load of "MainMenu".
		Assert.True(system);
		Assert.NotNull(GameObject.Find("MenuRoot"));
	}

	[Fact]
	public void ResumeRechecksTheInternet()
	{
		// The handler stays null until the event fires, so the later Null check proves no report
		// came while the internet was unreachable.
		bool? bConnected = null;
		System.Action<bool> handler = b => bConnected = b;
		SystemManager.EventEndRefreshingInternetConnection += handler;
		try
		{
			UnityHost.Place<SystemManager>(new GameObject("SystemManager"));
			UnityHost.SetInternetReachability(NetworkReachability.NotReachable);
			UnityHost.SetPaused(false);
			UnityHost.RunSeconds(1f);
			Assert.Null(bConnected);
			UnityHost.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
			UnityHost.RunSeconds(1f);
			Assert.True(bConnected);
		}
		finally
		{
			SystemManager.EventEndRefreshingInternetConnection -= handler;
		}
	}

	[Fact]
	public void QualityManagerPicksALowOptionForAnUnknownGpu()
	{
		UnityHost.Place<QualityManager>(new GameObject("QualityManager"), q =>
		{
			q._QualityOptions = new[] {
				new QualityOption { _QualityLevel = CustomQualityLevel.VeryLow, _TargetFrameRate = 25 },
				new QualityOption { _QualityLevel = CustomQualityLevel.Low, _TargetFrameRate = 30 },
				new QualityOption { _QualityLevel = CustomQualityLevel.High, _TargetFrameRate = 60 } };
			q._AndroidCustomShaders = new[] { new PlatformCustomMaterials { _GraphicsDeviceName = "adreno", _WaterMaterial = new Material("water") } };
		});

		// The expected pick depends on the host's cores: under 4 gives the first option (VeryLow,
		// 25 fps), otherwise the second (Low, 30), never High.
		bool bFewCores = SystemInfo.processorCount < 4;
		Assert.Equal(bFewCores ? CustomQualityLevel.VeryLow : CustomQualityLevel.Low, QualityManager._CurrentQualityLevel);
		Assert.Equal(bFewCores ? 25 : 30, Application.targetFrameRate);
	}

	[Fact]
	public void SystemVersionMovesTheOldBestScoresToTheirNewKeys()
	{
		PlayerPrefsWrapper.SetIntSecure("Stage1_HiScore", 1200);
		PlayerPrefsWrapper.SetIntSecure("Stage2_HiScore", 800);
		PlayerPrefsWrapper.SetIntSecure("BonusStage1_HiScore", 300);

		UnityHost.Place<SystemVersion>(new GameObject("SystemVersion"));

		// Each score moves to its short key with its value unchanged, for example "Stage1_HiScore"
		// 1200 to "S1_HiS" and "BonusStage1_HiScore" 300 to "B1_HiS".
		Assert.Equal(1200, PlayerPrefsWrapper.GetIntSecure("S1_HiS", 0));
		Assert.Equal(800, PlayerPrefsWrapper.GetIntSecure("S2_HiS", 0));
		Assert.Equal(300, PlayerPrefsWrapper.GetIntSecure("B1_HiS", 0));
		Assert.False(PlayerPrefsWrapper.HasKeySecure("Stage1_HiScore"));
		// The stored version reads 1.1 once the move has run.
		Assert.Equal(1.1f, PlayerPrefsWrapper.GetFloat("SystemVers", 0));
	}
}
