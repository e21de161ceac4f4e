using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The menu objects as the scenes hold them: the GUI camera, the fade and loading screens,
/// DialogManager with GameInput sending it the input, and the dialogs, whose buttons are real
/// GameObjects with a TButton (or slider, check box) and a BoxCollider in front of the GUI camera,
/// named as each dialog's ButtonPressed compares them. Taps go in through UnityHost's mouse.
/// </summary>
public static class MenuScene
{
	static int ms_nSlot;

	/// <summary>
	/// What the title scene leaves behind (it stays across levels): SystemManager with the platform
	/// managers, billing and the ads manager with its locations, and the selection it resets.
	/// </summary>
	public static void Boot()
	{
		GameSettings.SelectedStage = 1;
		GameSettings.SelectedDifficulty = EGameDifficulty.Default;
		GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		UnityHost.Place<SystemManager>(new GameObject("SystemManager"), s => s._InAppsData = new[] {
			new IDInAppManager.InAppData { _InAppID = ServicesScene.STARS_PACK, _Consumable = true, _Price = "0.99" } });
		UnityHost.Place<BillingManager>(new GameObject("BillingManager"));
		UnityHost.Place<IDAdsManager>(new GameObject("IDAdsManager"), a => a._AdsLocations = new[] {
			AdsLocation(a.gameObject, "UpgradeShop", IDAdsManager.eAdsAdapterType.AdMob, false),
			AdsLocation(a.gameObject, "AdsForShip", IDAdsManager.eAdsAdapterType.Vungle, true) });
	}

	static IDAdsManager.AdsLocation AdsLocation(GameObject owner, string sName, IDAdsManager.eAdsAdapterType eAdapter, bool bManual)
	{
		IDAdsManager.AdsLocation coLocation = Value<IDAdsManager.AdsLocation>(owner);
		coLocation._LocationName = sName;
		coLocation._ManualInitialization = bManual;
		coLocation._AdaptersAndroid = new[] { new IDAdsManager.AdsNode { _Adapter = eAdapter, _AdID = sName, _Priority = 1f } };
		return coLocation;
	}

	/// <summary>The input side every menu level holds.</summary>
	public static void Menus()
	{
		ms_nSlot = 0;
		Boot();
		GameObject goCamera = new GameObject("GUICamera");
		Camera coCamera = goCamera.AddComponent<Camera>();
		coCamera.orthographic = true;
		coCamera.orthographicSize = 10f;
		goCamera.transform.position = new Vector3(0f, 0f, -10f);
		UnityHost.Place<GUICamera>(goCamera, g => g._GUICamera = coCamera);
		UnityHost.Place<FadeScreen>(new GameObject("FadeScreen"));
		UnityHost.Place<LevelLoadingScreen>(new GameObject("LevelLoadingScreen"));
		DialogManager coManager = UnityHost.Place<DialogManager>(new GameObject("DialogManager"));
		UnityHost.Place<GameInput>(new GameObject("GameInput"), g => g._DialogManager = coManager);
	}

	/// <summary>A stage's level as the game shows its stage select: the hangar and the dialogs before a stage.</summary>
	public static DialogSelectStage StageSelect()
	{
		Menus();
		UnityHost.Place<Hangar>(new GameObject("Hangar"), h => h._UpgradeExtraTimeProduction = new[] { 600, 360, 120 });
		Dialog<DialogNews>("DialogNews", (d, v) => Use(d, v, UnityHost.Place<TButton>(d._BtnNext), "BtnNext"));
		DialogSelectStage coSelect = Dialog<DialogSelectStage>("DialogSelectStage", (d, v) =>
		{
			d._MaterialMedalsOn = Materials("MedalOn", 4);
			d._MaterialMedalsOff = Materials("MedalOff", 4);
			d.m_Vips = new GameObject[0];
			// The select screen's popups are saved hidden.
			foreach (DialogInOut coPopUp in new DialogInOut[] { d._DialogQuitGame, d._DialogFullScreenAds, d._DialogCloudSync, d._DialogAnimPoll, d._DialogNightmareUnlocked })
				coPopUp.SetVisible(false);
			foreach (TextMesh coText in new[] { d.m_PollSectorText, d.m_PollToGoText, d.m_PollPilotsText })
				UnityHost.Place<LocalizationTextMesh>(coText.gameObject);
			d._PopUpStageDetails._Medals = Renderers(d._PopUpStageDetails.gameObject, "Medal", 4);
			d._PopUpStageDetails._MaterialMedalsOn = d._MaterialMedalsOn;
			d._PopUpStageDetails._MaterialMedalsOff = d._MaterialMedalsOff;
			d._Stages = new NormalStageData[8];
			for (int i = 0; i < 8; i++)
			{
				NormalStageData coTile = Tile<NormalStageData>(d, v, "btnstage_" + (i + 1));
				coTile._MedalsToUnlock = 3 * i;
				coTile._MedalsDefault = Renderers(coTile._Root.gameObject, "MedalDefault", 4);
				coTile._MedalsHard = Renderers(coTile._Root.gameObject, "MedalHard", 4);
				coTile._MedalsInsine = Renderers(coTile._Root.gameObject, "MedalInsane", 4);
				coTile._MedalsNightmare = Renderers(coTile._Root.gameObject, "MedalNightmare", 4);
				d._Stages[i] = coTile;
			}
			d._BonusStages = new[] { Tile<BonusStageData>(d, v, "btnstage_b1") };
			d._BonusStages[0]._MedalsToUnlock = 10;
			d._TournamentStages = new[] { Tile<TournamentStageData>(d, v, "btnstage_tournament") };
			d._TournamentStages[0]._Laury = Renderers(d._TournamentStages[0]._Root.gameObject, "Laur", 2);
			Use(d, v, d._BtnOptions, "BtnOptions");
			Use(d, v, d._BtnUpgradeShop, "BtnSHOP");
			Use(d, v, d._BtnStartStage, "BtnGO");
			Use(d, v, d._BtnSpeedUpHangar, "BtnSpeedUpHangar");
			Use(d, v, d._BtnTournamentLeaderboards, "BtnGCTournaments");
			Use(d, v, d._BtnLeaderboards, "BtnGameCenter");
			Use(d, v, d._BtnShowAds, "BtnAdsForShip");
			Use(d, v, d._BtnBestiary, "BtnBestiary");
			Buttons(d, v, "BtnDificulty_L", "BtnDificulty_R", "BtnAdsCancel", "BtnAdsThanks", "BtnAdsNA", "BtnAdsShow",
				"BtnQuitGameCancel", "BtnQuitGameOk");
		});
		Dialog<DialogUpgradeShop>("DialogUpgradeShop", (d, v) =>
		{
			d._DialogInOut.SetVisible(false);
			Buttons(d, v, "BtnBack");
		});
		Dialog<DialogEquipShip>("DialogEquipShip", (d, v) =>
		{
			Slot(d, v, d._LaserSlot, "plus_laser", TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser);
			Slot(d, v, d._EnergyShieldSlot, "plus_energy_shield", TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield);
			Slot(d, v, d._MegabombSlot, "plus_mega_bomb", TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb);
			Buttons(d, v, "BtnClose");
		});
		return coSelect;
	}

	/// <summary>The "MainMenu" level: the options screen with help and language.</summary>
	public static DialogOptions Options()
	{
		Menus();
		Dialog<DialogHelp>("DialogHelp", (d, v) => Buttons(d, v, "BtnBack"));
		Dialog<DialogLanguage>("DialogLanguage", (d, v) =>
		{
			List<DialogLanguage.LanguageData> vLanguages = new List<DialogLanguage.LanguageData>();
			foreach (LocalizationManager.ELanguageID eLanguage in Enum.GetValues(typeof(LocalizationManager.ELanguageID)))
			{
				TButton coButton = Button<TButton>(d, v, eLanguage.ToString());
				vLanguages.Add(new DialogLanguage.LanguageData { _Language = eLanguage, _Button = coButton.gameObject.AddComponent<TextMesh>() });
			}
			d._Languages = vLanguages.ToArray();
		});
		return Dialog<DialogOptions>("DialogOptions", (d, v) =>
		{
			d._ControlTypeCheckBox = new[] { Button<TCheckBox>(d, v, "A"), Button<TCheckBox>(d, v, "B"), Button<TCheckBox>(d, v, "C") };
			Use(d, v, d._SliderMusic, "SliderMusic");
			Use(d, v, d._SliderSfx, "SliderSfx");
			Use(d, v, d._SliderCloud, "SliderCloud");
			Use(d, v, d._SliderControl, "SliderControl");
			Use(d, v, d._BtnRestorePurchases, "BtnRestorePurchases");
			Use(d, v, d._GamePadLanguageSelector, "GamePadLanguageSelector");
			Buttons(d, v, "BtnResume", "BtnNextLang", "BtnPrevLang", "BtnCredits", "BtnHelp", "BtniCloudON", "BtniCloudOFF", "BtnResetProgress");
		});
	}

	// ---- input ----

	/// <summary>Where a part of a dialog shows on the screen.</summary>
	public static Vector3 ScreenPoint(Component c)
	{
		return TSingleton<GUICamera>.singleton._GUICamera.WorldToScreenPoint(c.transform.position);
	}

	/// <summary>A quick tap (a click) with the mouse on the part of a dialog.</summary>
	public static void Tap(Component c)
	{
		UnityHost.SetMousePosition(ScreenPoint(c));
		UnityHost.SetMouseButton(0, true);
		UnityHost.RunFrames(1);
		UnityHost.SetMouseButton(0, false);
		UnityHost.RunFrames(1);
	}

	public static void Tap(TDialog d, string sButton)
	{
		Tap(d.GetDialogComponent(sButton));
	}

	public static void Key(KeyCode eKey)
	{
		UnityHost.SetKey(eKey, true);
		UnityHost.RunFrames(1);
		UnityHost.SetKey(eKey, false);
		UnityHost.RunFrames(1);
	}

	// ---- building blocks ----

	/// <summary>A dialog named as DialogManager finds it; its parts are real objects, its buttons fill _Components.</summary>
	public static T Dialog<T>(string sName, Action<T, List<TDialogComponent>> init) where T : TDialog
	{
		return UnityHost.Place<T>(new GameObject(sName), d =>
		{
			Deepen(d, 2, d);
			List<TDialogComponent> vComponents = new List<TDialogComponent>();
			init(d, vComponents);
			d._Components = vComponents.ToArray();
		});
	}

	/// <summary>
	/// Gives each of c's fields that holds a placeholder script of the game a real object, placed as
	/// the scene would (its own fields filled before its Awake); a field of the dialog's own type
	/// points at the dialog.
	/// </summary>
	static void Deepen(Component c, int nLevels, TDialog owner)
	{
		Deepen(c, c.transform, nLevels, owner);
	}

	static void Deepen(object c, Transform parent, int nLevels, TDialog owner)
	{
		if (nLevels <= 0) return;
		for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Component old = f.GetValue(c) as Component;
				Type ft = f.FieldType;
				if (old == null || ft.Namespace != null || ft.IsAbstract || !typeof(MonoBehaviour).IsAssignableFrom(ft)
					|| old.transform.parent != parent || old.name != f.Name) continue;
				if (typeof(TDialog).IsAssignableFrom(ft) && !ft.IsInstanceOfType(owner)) continue;
				UnityEngine.Object.DestroyImmediate(old.gameObject);
				if (ft.IsInstanceOfType(owner))
				{
					f.SetValue(c, owner);
					continue;
				}
				GameObject go = new GameObject(f.Name);
				go.transform.SetParent(parent, false);
				MethodInfo place = typeof(MenuScene).GetMethod("PlaceDeep", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(ft);
				f.SetValue(c, place.Invoke(null, new object[] { go, nLevels - 1, owner }));
			}
	}

	static T PlaceDeep<T>(GameObject go, int nLevels, TDialog owner) where T : Component
	{
		return UnityHost.Place<T>(go, c => Deepen(c, nLevels, owner));
	}

	/// <summary>A value of a serialized class as the loader fills it, its placeholders under owner.</summary>
	static T Value<T>(GameObject owner)
	{
		SceneValue<T> coCarrier = UnityHost.Place<SceneValue<T>>(owner);
		T value = coCarrier._Value;
		UnityEngine.Object.DestroyImmediate(coCarrier);
		return value;
	}

	static T Tile<T>(TDialog d, List<TDialogComponent> v, string sButton) where T : StageData
	{
		GameObject goTile = new GameObject("Tile_" + sButton);
		goTile.transform.SetParent(d.transform, false);
		T coTile = Value<T>(goTile);
		Deepen(coTile, goTile.transform, 2, d);
		Use(d, v, coTile._Button, sButton);
		return coTile;
	}

	/// <summary>An equipment slot: its plus button, the quads of its bar and its price table.</summary>
	static void Slot(TDialog d, List<TDialogComponent> v, DialogEquipShip.EquipmentSlot coSlot, string sButton, int nQuads)
	{
		Use(d, v, coSlot._BtnPlus, sButton);
		coSlot._Quads = Renderers(coSlot._Bar, "q_", nQuads);
		coSlot._PriceActiveRoot.AddComponent<TextMesh>();
		coSlot._PriceDisabledRoot.AddComponent<TextMesh>();
		coSlot._Price._LvlUpgradePrice = new[] { 10, 20, 30 };
	}

	static void Buttons(TDialog d, List<TDialogComponent> v, params string[] vNames)
	{
		foreach (string sName in vNames) Button<TButton>(d, v, sName);
	}

	static T Button<T>(TDialog d, List<TDialogComponent> v, string sName) where T : TDialogComponent
	{
		GameObject go = new GameObject(sName);
		go.transform.SetParent(d.transform, false);
		T c = UnityHost.Place<T>(go);
		Use(d, v, c, sName);
		return c;
	}

	/// <summary>
	/// Makes a component a touchable part of the dialog: named as its ButtonPressed compares it, on
	/// a spot of its own in front of the GUI camera, with a box collider for the ray test.
	/// </summary>
	static void Use(TDialog d, List<TDialogComponent> v, TDialogComponent c, string sName)
	{
		c.name = sName;
		int nSlot = ms_nSlot++;
		c.transform.position = new Vector3(-4.55f + 1.3f * (nSlot % 8), 9f - (nSlot / 8), 0f);
		if (!(c._Collider is BoxCollider))
		{
			if (c._Collider != null && c._Collider.transform.parent == c.transform) UnityEngine.Object.DestroyImmediate(c._Collider.gameObject);
			BoxCollider coBox = c.gameObject.AddComponent<BoxCollider>();
			coBox.size = new Vector3(1.2f, 0.9f, 1f);
			c._Collider = coBox;
		}
		// A bare DialogInOut (a placeholder) would keep the part shown; without one it switches its object.
		if (c._ComponentInOut != null && c._ComponentInOut.GetType() == typeof(DialogInOut))
		{
			UnityEngine.Object.DestroyImmediate(c._ComponentInOut.gameObject);
			c._ComponentInOut = null;
		}
		v.Add(c);
	}

	static Renderer[] Renderers(GameObject owner, string sPrefix, int nCount)
	{
		Renderer[] vRenderers = new Renderer[nCount];
		for (int i = 0; i < nCount; i++)
		{
			GameObject go = new GameObject(sPrefix + i);
			go.transform.SetParent(owner.transform, false);
			vRenderers[i] = go.AddComponent<MeshRenderer>();
		}
		return vRenderers;
	}

	static Material[] Materials(string sPrefix, int nCount)
	{
		Material[] vMaterials = new Material[nCount];
		for (int i = 0; i < nCount; i++) vMaterials[i] = new Material(Shader.Find("Diffuse")) { name = sPrefix + i };
		return vMaterials;
	}
}

/// <summary>
/// The host's carrier for a serialized value: placed on an object, the loader fills _Value as a
/// scene fills a field of that type; MenuScene takes the value and removes the carrier at once.
/// </summary>
public class SceneValue<T> : MonoBehaviour
{
	public T _Value;
}
