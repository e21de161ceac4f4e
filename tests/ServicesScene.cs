using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The objects the boot and title scenes hold, for the services' tests: the boot object
/// (SystemManager with the store's products), the title's managers, a GUI camera with GameInput to
/// tap dialog buttons through, and a second device for the cloud.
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
		GameObject go = new GameObject("SystemManager");
		UnityHost.Place<SystemManager>(go, s => s._InAppsData = new IDInAppManager.InAppData[]
		{
			InApp(REMOVE_ADS, false), InApp(HANGAR_UPGRADE, false), InApp(STARS_MULTIPLIER, false), InApp(STARS_PACK, true)
		});
		return go;
	}

	static IDInAppManager.InAppData InApp(string sId, bool bConsumable)
	{
		IDInAppManager.InAppData data = new IDInAppManager.InAppData();
		data._InAppID = sId;
		data._Consumable = bConsumable;
		data._Price = "?";
		return data;
	}

	/// <summary>
	/// The managers the title scene holds, each on its own object (QualityManager left out: its
	/// quality table is static and is filled once a process, as the title loads once).
	/// </summary>
	public static void TitleManagers()
	{
		UnityHost.Place<SystemVersion>(new GameObject("SystemVersion"));
		UnityHost.Place<ScreenManager>(new GameObject("ScreenManager"));
		UnityHost.Place<GameStatistics>(new GameObject("GameStatistics"));
		UnityHost.Place<BillingManager>(new GameObject("BillingManager"));
		UnityHost.Place<FadeScreen>(new GameObject("FadeScreen"));
		UnityHost.Place<LevelLoadingScreen>(new GameObject("LevelLoadingScreen"));
	}

	/// <summary>The title scene: the boot object, the managers and the splash.</summary>
	public static TitleScreen Title()
	{
		Boot();
		TitleManagers();
		return UnityHost.Place<TitleScreen>(new GameObject("TitleScreen"), t =>
		{
			t.bkgFadeTime = 1f;
			// The copyright is a text: its renderer sits with a TextMesh.
			GameObject copyright = new GameObject("Copyright");
			copyright.transform.parent = t.transform;
			t.copyrightRenderer = copyright.AddComponent<MeshRenderer>();
			copyright.AddComponent<TextMesh>();
		});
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
