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
		Assert.True(system);
		Assert.NotNull(GameObject.Find("MenuRoot"));
	}

	[Fact]
	public void ResumeRechecksTheInternet()
	{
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
}
