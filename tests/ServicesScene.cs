using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The boot and title scenes as the start builds them (play/, Levels), and, for the services' own
/// tests, the ads manager with a chosen location, a GUI camera with GameInput to tap a dialog's
/// buttons through, and a second device for the cloud.
/// </summary>
internal static class ServicesScene
{
	public const string REMOVE_ADS = "pl.lorlarix.skyforcehd.removeads";
	public const string HANGAR_UPGRADE = "pl.lorlarix.skyforcehd.hangar.upgrade";
	public const string STARS_MULTIPLIER = "pl.lorlarix.skyforcehd.stars.multiplier";
	public const string STARS_PACK = "pl.lorlarix.skyforcehd.stars.pack1";

	/// <summary>The boot object as the first scene holds it; its Awake adds the Android services.</summary>
	public static GameObject Boot()
	{
		return Levels.Boot();
	}

	/// <summary>The managers the title scene holds, with its fade and loading screens.</summary>
	public static void TitleManagers()
	{
		Levels.TitleManagers();
		UnityHost.Place<FadeScreen>(new GameObject("FadeScreen"));
		UnityHost.Place<LevelLoadingScreen>(new GameObject("LevelLoadingScreen"));
	}

	/// <summary>The title scene as the start builds it.</summary>
	public static void Title()
	{
		Levels.Title();
	}

	/// <summary>The ads manager as the title holds it, with one interstitial location.</summary>
	public static void Ads(IDAdsManager.AdsLocation location)
	{
		UnityHost.Place<IDAdsManager>(new GameObject("IDAdsManager"), m => m._AdsLocations = new IDAdsManager.AdsLocation[] { location });
	}

	public static IDAdsManager.AdsLocation AdLocation(string sName, params IDAdsManager.AdsNode[] adapters)
	{
		IDAdsManager.AdsLocation location = new IDAdsManager.AdsLocation();
		location._LocationName = sName;
		location._AdaptersAndroid = adapters;
		location._ManualInitialization = true;
		return location;
	}

	public static IDAdsManager.AdsNode AdNode(IDAdsManager.eAdsAdapterType eType, string sAdId, float fPriority)
	{
		IDAdsManager.AdsNode node = new IDAdsManager.AdsNode();
		node._Adapter = eType;
		node._AdID = sAdId;
		node._Priority = fPriority;
		return node;
	}

	/// <summary>The GUI camera the dialogs are touched through, and GameInput feeding DialogManager.</summary>
	public static void Gui()
	{
		GameObject camGo = new GameObject("GUICamera");
		Camera cam = camGo.AddComponent<Camera>();
		cam.orthographic = true;
		UnityHost.Place<GUICamera>(camGo, g => g._GUICamera = cam);
		GameInput.IsActive = true;
		UnityHost.Place<GameInput>(new GameObject("GameInput"), g => g._DialogManager = TSingleton<DialogManager>.singleton);
	}

	/// <summary>A dialog button at x on the GUI plane, with its collider.</summary>
	public static T Button<T>(string sName, Transform parent, float x) where T : TDialogComponent
	{
		GameObject go = new GameObject(sName);
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, 0f, 10f);
		BoxCollider box = go.AddComponent<BoxCollider>();
		return UnityHost.Place<T>(go, b =>
		{
			b._Collider = box;
			b._ComponentInOut = null;
		});
	}

	/// <summary>A finger taps the object: down one frame, up the next.</summary>
	public static void Tap(Component target)
	{
		Vector3 vScreen = TSingleton<GUICamera>.singleton._GUICamera.WorldToScreenPoint(target.transform.position);
		UnityHost.SetTouches(new Touch(0, new Vector2(vScreen.x, vScreen.y)));
		UnityHost.RunFrames(1);
		UnityHost.SetTouches();
		UnityHost.RunFrames(1);
	}

	/// <summary>
	/// The app closes on this device and the same account opens it on another one (an empty data
	/// folder): the boot object goes away, and the cloud wrapper's memory starts empty as in a new
	/// process. The account and its cloud (the plugins' side) stay; the new device is not signed
	/// in yet.
	/// </summary>
	public static void OtherDevice(GameObject system)
	{
		UnityEngine.Object.Destroy(system);
		// Its last save reaches the cloud before the device changes.
		UnityHost.RunFrames(2);
		PlayGameServices.signOut();
		UnityHost.DataFolder = Path.Combine(Path.GetTempPath(), "gametests", Guid.NewGuid().ToString("N"));
		IDCloudWrapperAndroid.DeleteAll();
		IDCloudWrapperAndroid.LogOut();
		IDCloudWrapperAndroid.CloudEnabled = PlayerPrefs.GetInt("iCloudEnabled", 0) == 1;
	}
}
