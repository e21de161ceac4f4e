using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What each level holds, as the scenes would: the title (first level) with the boot managers;
/// "MainMenu" with the options screen; each stage level with the stage select and the menus
/// over it (the game starts a stage in the level that shows its selector), and the stage itself
/// (StageLevel.cs). Objects are placed with UnityHost.Place, so unset fields get the loader's
/// placeholders; only the values a job needs and the code has no default for are set here.
/// </summary>
public static partial class Levels
{
	public const string TITLE = "Title";

	static int ms_nSlot;

	public static void Register()
	{
		UnityHost.RegisterLevel(TITLE, Title);
		UnityHost.RegisterLevel("MainMenu", MainMenu);
		for (int i = 0; i <= 8; i++)
		{
			int nStage = i;
			UnityHost.RegisterLevel("Stage" + i, () => StageLevel(GameSettings.EStageType.NORMAL, nStage));
		}
		UnityHost.RegisterLevel("BonusStage1", () => StageLevel(GameSettings.EStageType.BONUS, 1));
		UnityHost.RegisterLevel("Bestiary", Bestiary);
	}

	// ---- the levels ----

	/// <summary>The title: the boot object, the title's managers, the screens and the splash.</summary>
	public static void Title()
	{
		Boot();
		TitleManagers();
		Screens();
		// The title's effects: a camera preloading the shaders, the jingle (its sound stays over the next
		// level's load), the pixelated logo and the icon kept in its corner.
		UnityHost.Place<PreloadShaders>(new GameObject("PreloadShaders"), p => p.gameObject.AddComponent<Camera>());
		GameObject jingle = UnityHost.NewPrefab("SfxJingle");
		AudioSource jingleSound = jingle.AddComponent<AudioSource>();
		jingleSound.clip = AudioClip.Create("Jingle", 44100 * 2, 1, 44100, false, false);
		UnityHost.Place<SfxDontDestroyOnLoad>(jingle, s => s._AuiodSource = jingleSound);
		UnityHost.Place<PlayManagedSound>(new GameObject("Jingle"), p => p._SfxPrefab = jingle);
		UnityHost.Place<Pixelize>(new GameObject("Pixelize"));
		UnityHost.Place<IconAlign>(new GameObject("Icon"));
		UnityHost.Place<TitleScreen>(new GameObject("TitleScreen"), t =>
		{
			t.bkgFadeTime = 1f;
			t.bkgFadeAnim = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			t.copyrightRenderer.gameObject.AddComponent<TextMesh>();
		});
	}

	/// <summary>The boot object: SystemManager with the store's products; its Awake adds the Android services.</summary>
	public static GameObject Boot()
	{
		GameObject go = new GameObject("SystemManager");
		UnityHost.Place<SystemManager>(go, s => s._InAppsData = new[] {
			InApp("pl.lorlarix.skyforcehd.stars.pack1", true, "0.99"),
			InApp("pl.lorlarix.skyforcehd.hangar.upgrade", false, "2.99"),
			InApp("pl.lorlarix.skyforcehd.stars.multiplier", false, "2.99"),
			InApp("pl.lorlarix.skyforcehd.removeads", false, "1.99") });
		return go;
	}

	/// <summary>The managers the title holds (those that stay across levels keep themselves).</summary>
	public static void TitleManagers()
	{
		UnityHost.Place<QualityManager>(new GameObject("QualityManager"), q =>
		{
			List<QualityOption> vOptions = new List<QualityOption>();
			foreach (CustomQualityLevel eLevel in Enum.GetValues(typeof(CustomQualityLevel)))
				vOptions.Add(new QualityOption { _QualityLevel = eLevel, _TargetFrameRate = eLevel >= CustomQualityLevel.Medium ? 60 : 30 });
			q._QualityOptions = vOptions.ToArray();
			q._AndroidCustomShaders = new[] { Value<PlatformCustomMaterials>(q.gameObject) };
		});
		GameObject goScreen = new GameObject("ScreenManager");
		goScreen.AddComponent<Camera>();
		UnityHost.Place<ScreenManager>(goScreen);
		UnityHost.Place<SystemVersion>(new GameObject("SystemVersion"));
		UnityHost.Place<BillingManager>(new GameObject("BillingManager"));
		// The statistics sit on the boot object, which stays across levels, so they hear the device's pause and quit.
		UnityHost.Place<GameStatistics>(GameObject.Find("SystemManager"));
		// The server's switches, the tournament's data and the promotions, downloaded at start.
		UnityHost.Place<NetConfig>(new GameObject("NetConfig"));
		UnityHost.Place<Tournament>(new GameObject("Tournament"));
		UnityHost.Place<Promocje>(new GameObject("Promocje"));
		// The game server's statistics and the push registration.
		UnityHost.Place<HerokuStatistics>(new GameObject("HerokuStatistics"));
		UnityHost.Place<PushNotifications>(new GameObject("PushNotifications"));
		UnityHost.Place<UpgradeManager>(new GameObject("UpgradeManager"));
		UnityHost.Place<IDAdsManager>(new GameObject("IDAdsManager"), a => a._AdsLocations = new[] {
			AdsLocation(a.gameObject, "UpgradeShop", IDAdsManager.eAdsAdapterType.AdMob, false),
			AdsLocation(a.gameObject, "StageSelector", IDAdsManager.eAdsAdapterType.Chartboost, false),
			AdsLocation(a.gameObject, "AdsForShip", IDAdsManager.eAdsAdapterType.Vungle, true) });
	}

	/// <summary>The options scene: reached from the stage select's options button and after the intro.</summary>
	public static void MainMenu()
	{
		Menus();
		Dialog<DialogOptions>("DialogOptions", (d, v) =>
		{
			d._ControlTypeCheckBox = new[] { Button<TCheckBox>(d, v, "A"), Button<TCheckBox>(d, v, "B"), Button<TCheckBox>(d, v, "C") };
			Use(d, v, d._SliderMusic, "SliderMusic");
			Use(d, v, d._SliderSfx, "SliderSfx");
			Use(d, v, d._SliderCloud, "SliderCloud");
			Use(d, v, d._SliderControl, "SliderControl");
			Use(d, v, d._BtnRestorePurchases, "BtnRestorePurchases");
			Use(d, v, d._GamePadLanguageSelector, "GamePadLanguageSelector");
			Buttons(d, v, "BtnResume", "BtnNextLang", "BtnPrevLang", "BtnCredits", "BtnHelp", "BtnLanguage", "BtniCloudON", "BtniCloudOFF", "BtnResetProgress");
			// The pad goes down the screen's rows, and along the control types and the screens' buttons.
			TDialogComponent[] vControls = d._ControlTypeCheckBox;
			d._GamePadLanguageSelector._LeftComponent = Find(v, "BtnPrevLang");
			d._GamePadLanguageSelector._RightComponent = Find(v, "BtnNextLang");
			PadRows(new[] { Find(v, "BtnResume") }, new TDialogComponent[] { d._GamePadLanguageSelector }, vControls,
				new[] { d._SliderMusic }, new[] { d._SliderSfx },
				new[] { Find(v, "BtnHelp"), Find(v, "BtnCredits"), Find(v, "BtnLanguage") }, new[] { d._BtnRestorePurchases, Find(v, "BtnResetProgress") });
		});
		// The credits: a screen with only its back, which returns to the options, as help does.
		Dialog<DialogHelp>("DialogCredits", (d, v) => Buttons(d, v, "BtnBack"));
		Dialog<DialogHelp>("DialogHelp", (d, v) => Buttons(d, v, "BtnBack"));
		DialogLanguage coLanguage = Dialog<DialogLanguage>("DialogLanguage", (d, v) =>
		{
			List<DialogLanguage.LanguageData> vLanguages = new List<DialogLanguage.LanguageData>();
			foreach (LocalizationManager.ELanguageID eLanguage in Enum.GetValues(typeof(LocalizationManager.ELanguageID)))
			{
				TButton coButton = Button<TButton>(d, v, eLanguage.ToString());
				vLanguages.Add(new DialogLanguage.LanguageData { _Language = eLanguage, _Button = coButton.gameObject.AddComponent<TextMesh>() });
			}
			d._Languages = vLanguages.ToArray();
		});
		// The pad moves along the languages and presses the chosen one.
		UnityHost.Place<GamePadGUIController>(coLanguage.gameObject, c => c._ComponentGroups = new[] {
			new GamePadGUIController.DialogComponentsGroup { _Name = "Languages", _Components = coLanguage._Components } });
	}

	/// <summary>The bestiary: the cards, each shown once collected, and the way back to the stage select.</summary>
	public static void Bestiary()
	{
		Menus();
		Dialog<DialogBestiary>("DialogBestiary", (d, v) =>
		{
			d._Cards = new TextMesh[TSingleton<CardsManager>.singleton.Cards.Length];
			for (int i = 0; i < d._Cards.Length; i++)
			{
				d._Cards[i] = new GameObject("Card" + (i + 1)).AddComponent<TextMesh>();
				d._Cards[i].transform.SetParent(d.transform, false);
			}
			Buttons(d, v, "BtnBack");
		});
	}

	/// <summary>A stage's level: the stage select and the menus over it, then the stage.</summary>
	public static void StageLevel(GameSettings.EStageType eType, int nStage)
	{
		Menus();
		StageManagers();
		UnityHost.Place<Hangar>(new GameObject("Hangar"), h => h._UpgradeExtraTimeProduction = new[] { 600, 360, 120 });
		Dialog<DialogNews>("DialogNews", (d, v) => { Use(d, v, UnityHost.Place<TButton>(d._BtnNext), "BtnNext"); });
		// The friends to beat after a won stage.
		Dialog<DialogStageFriendsToBeat>("DialogFriendsToBeat", (d, v) =>
		{
			d._DialogInOut.SetVisible(false);
			d._Rows = new DialogStageFriendsToBeat.FriendRow[5];
			for (int i = 0; i < d._Rows.Length; i++)
				d._Rows[i] = new DialogStageFriendsToBeat.FriendRow { _Name = Child<TextMesh>(d.gameObject, "Name" + i), _Score = Child<TextMesh>(d.gameObject, "Score" + i) };
			Buttons(d, v, "BtnNext");
		});
		Dialog<DialogSelectStage>("DialogSelectStage", (d, v) =>
		{
			d._MaterialMedalsOn = Materials("MedalOn", 4);
			d._MaterialMedalsOff = Materials("MedalOff", 4);
			// The select screen's popups are saved hidden.
			foreach (DialogInOut coPopUp in new DialogInOut[] { d._DialogQuitGame, d._DialogFullScreenAds, d._DialogCloudSync, d._DialogAnimPoll, d._DialogNightmareUnlocked })
				coPopUp.SetVisible(false);
			foreach (TextMesh coText in new[] { d.m_PollSectorText, d.m_PollToGoText, d.m_PollPilotsText })
				UnityHost.Place<LocalizationTextMesh>(coText.gameObject);
			// The select's intro: it shows the stage's details, then the navigation buttons.
			AnimationClip coIntro = new AnimationClip { name = "SelectStageIn" };
			coIntro.SetCurve("", typeof(Transform), "localScale.x", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.8f, 1f)));
			coIntro.AddEvent(new AnimationEvent { time = 0.3f, functionName = "AnimationShowStageDetails" });
			coIntro.AddEvent(new AnimationEvent { time = 0.6f, functionName = "AnimationShowNavigationButtons" });
			UnityHost.Place<Animation>(d.gameObject, a => a.clip = coIntro);
			// The blinking press hint that the tutorial puts over a button.
			d._FxTutorialPressBtn = UnityHost.NewPrefab("FxTutorialPressBtn");
			d._FxTutorialPressBtn.AddComponent<MeshRenderer>();
			UnityHost.Place<TutorialTouchScreen>(d._FxTutorialPressBtn);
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
			// The pad steps along the stage buttons; below the stages lies the difficulty switcher,
			// below it the start button.
			for (int i = 0; i < 8; i++)
			{
				d._Stages[i]._Button._PadData._OnPressedLeft = i > 0 ? new TDialogComponent[] { d._Stages[i - 1]._Button } : new TDialogComponent[0];
				d._Stages[i]._Button._PadData._OnPressedRight = i < 7 ? new TDialogComponent[] { d._Stages[i + 1]._Button } : new TDialogComponent[0];
			}
			d._GamePadStageSwitcher._PadData._OnPressedDown = new TDialogComponent[] { d._GamePadDiffSwitcher };
			d._GamePadDiffSwitcher._PadData._OnPressedUp = new TDialogComponent[] { d._GamePadStageSwitcher };
			d._GamePadDiffSwitcher._PadData._OnPressedDown = new TDialogComponent[] { d._BtnStartStage };
			d._BtnStartStage._PadData._OnPressedUp = new TDialogComponent[] { d._GamePadDiffSwitcher };
			// The VIP mark on each stage tile, shown on the server's VIP stage.
			d.m_Vips = new GameObject[8];
			for (int i = 0; i < 8; i++)
				d.m_Vips[i] = Child<Transform>(d._Stages[i]._Root.gameObject, "Vip").gameObject;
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
			Buttons(d, v, "BtnTournamentLogIn", "BtnDificulty_L", "BtnDificulty_R", "BtnAdsCancel", "BtnAdsThanks", "BtnAdsNA", "BtnAdsShow",
				"BtnAdsForShipNA", "BtnPollVoteYES", "Dot_1", "Dot_2", "Dot_3", "Dot_4", "BtnQuitGameCancel", "BtnQuitGameOk",
				"BtnCloudSyncCancel", "BtnCloudSyncOk", "BtnNightmareUnlocked");
		});
		Dialog<DialogUpgradeShop>("DialogUpgradeShop", (d, v) =>
		{
			d._DialogInOut.SetVisible(false);
			Buttons(d, v, "BtnBack", "BtnIAP", "BtnIAPSurvey");
			// The upgrades on sale: activation price and time (the shield and single shot are owned
			// from the start), then the prices and times of the levels, tier by tier; the shield's
			// first level, the tutorial's purchase, is free.
			d._Items = new[] {
				ShopItem(d, v, "Shield", 0, 0, new[] { 0, 2, 50 }, new[] { 15, 300, 1800 }),
				ShopItem(d, v, "SingleShot", 0, 0, new[] { 2, 15, 60 }, new[] { 30, 300, 1800 }),
				ShopItem(d, v, "DoubleShot", 40, 600, new[] { 10, 30, 120 }, new[] { 60, 600, 3600 }),
				ShopItem(d, v, "Missile", 20, 300, new[] { 5, 20, 80 }, new[] { 60, 600, 3600 }),
				ShopItem(d, v, "Laser", 30, 300, new[] { 5, 20, 80 }, new[] { 60, 600, 3600 }),
				ShopItem(d, v, "EnergyShield", 30, 300, new[] { 5, 20, 80 }, new[] { 60, 600, 3600 }),
				ShopItem(d, v, "Magnet", 15, 120, new[] { 3, 15, 60 }, new[] { 30, 300, 1800 }),
				ShopItem(d, v, "MegaBomb", 50, 600, new[] { 10, 30, 120 }, new[] { 60, 600, 3600 }) };
			// The shop tutorial's timer, shown when the shield is bought; its speed-up button.
			Use(d, v, d._TutorialTimer._SpeedUpBtn, "BtnSpeedUp");
			d._TutorialTimer.gameObject.SetActive(false);
		});
		Dialog<DialogEquipShip>("DialogEquipShip", (d, v) =>
		{
			Slot(d, v, d._LaserSlot, "plus_laser", TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser);
			Slot(d, v, d._EnergyShieldSlot, "plus_energy_shield", TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield);
			Slot(d, v, d._MegabombSlot, "plus_mega_bomb", TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb);
			Buttons(d, v, "BtnClose");
		});
		Dialog<DialogIAP>("DialogIAP", (d, v) =>
		{
			Use(d, v, d._BtnRestorePurchases, "BtnRestorePurchases");
			Buttons(d, v, "BtnBack", "BtnBuyStars", "BtnBuy2X", "BtnBuyAdsRemoval", "BtnBuyPlaneGenerator");
		});
		Dialog<DialogIAPSurvey>("DialogIAPSurvey", (d, v) =>
		{
			foreach (GameObject goBar in new[] { d._BarYes, d._BarNo, d._BarTextYes, d._BarTextNo })
				goBar.AddComponent<MeshRenderer>();
			foreach (GameObject goText in new[] { d._BarTextYes, d._BarTextNo })
			{
				goText.AddComponent<TextMesh>();
				goText.renderer.materials = Materials("BarText", 2);
			}
			Use(d, v, UnityHost.Place<TButton>(d._ButtonYes), "BtnYes");
			Use(d, v, UnityHost.Place<TButton>(d._ButtonNo), "BtnNo");
			Buttons(d, v, "BtnBack");
		});
		Dialog<DialogGameCenter>("DialogGameCenter", (d, v) =>
		{
			Use(d, v, d._BtnBack, "BtnBack");
			// The rows of the friends' list: a friend's (rank, name, score, avatar, two alternating
			// backgrounds) and the invite row with its button.
			Func<string, GameObject> row = sRow =>
			{
				GameObject goRow = UnityHost.NewPrefab(sRow);
				UnityHost.Place<GUIFriend>(goRow, f => f._Backgrounds = new[] { Child<Transform>(goRow, "Background0").gameObject, Child<Transform>(goRow, "Background1").gameObject });
				return goRow;
			};
			d._FriendPrefab = row("FriendRow");
			d._InviteFriendPrefab = row("InviteFriendRow");
			Use(d, v, d._LoginOutFb, "BtnLogOutFromFB");
			Use(d, v, d._LoginOutGoogle, "BtnLogOutFromGoogle");
			Buttons(d, v, "BtnLogInFristTime", "BtnLogInToFB", "BtnNext", "BtnLogInToGC", "BtnGameCenter", "BtnActivatePush", "BtnNotificationNo", "BtnNotificationYes",
				"BtnAchievements", "BtnAndroidLogInFb", "BtnAndroidLogInG+");
		});
		Stage(eType, nStage);
	}

	// ---- what every level holds ----

	/// <summary>The fade and loading screens and the GUI camera.</summary>
	static void Screens()
	{
		ms_nSlot = 0;
		GameObject goCamera = new GameObject("GUICamera");
		Camera coCamera = goCamera.AddComponent<Camera>();
		coCamera.orthographic = true;
		coCamera.orthographicSize = 10f;
		goCamera.transform.position = new Vector3(0f, 0f, -10f);
		UnityHost.Place<GUICamera>(goCamera, g => g._GUICamera = coCamera);
		UnityHost.Place<FadeScreen>(new GameObject("FadeScreen"));
		UnityHost.Place<LevelLoadingScreen>(new GameObject("LevelLoadingScreen"));
	}

	/// <summary>A menu level's input: DialogManager, and GameInput sending it the touches and keys.</summary>
	static void Menus()
	{
		Screens();
		DialogManager coManager = UnityHost.Place<DialogManager>(new GameObject("DialogManager"));
		UnityHost.Place<GameInput>(new GameObject("GameInput"), g => g._DialogManager = coManager);
	}

	// ---- building blocks ----

	/// <summary>A dialog named as DialogManager finds it; its parts are real objects, its buttons fill _Components.</summary>
	static T Dialog<T>(string sName, Action<T, List<TDialogComponent>> init) where T : TDialog
	{
		return UnityHost.Place<T>(new GameObject(sName), d =>
		{
			Deepen(d, d.transform, 2, d);
			List<TDialogComponent> vComponents = new List<TDialogComponent>();
			init(d, vComponents);
			d._Components = vComponents.ToArray();
		});
	}

	/// <summary>
	/// Gives each of c's fields that holds a placeholder script of the game a real object instead,
	/// placed as the scene would (its own fields filled before its Awake), so the parts a dialog
	/// drives are whole; a field of the dialog's own type points at the dialog. Placeholders of c
	/// (a script or a serialized class) are children of at.
	/// </summary>
	static void Deepen(object c, Transform at, int nLevels, TDialog owner)
	{
		if (nLevels <= 0) return;
		for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Component old = f.GetValue(c) as Component;
				Type ft = f.FieldType;
				if (old == null || ft.Namespace != null || ft.IsAbstract || !typeof(MonoBehaviour).IsAssignableFrom(ft)
					|| old.transform.parent != at || old.name != f.Name) continue;
				if (typeof(TDialog).IsAssignableFrom(ft) && !ft.IsInstanceOfType(owner)) continue;
				UnityEngine.Object.DestroyImmediate(old.gameObject);
				if (ft.IsInstanceOfType(owner))
				{
					f.SetValue(c, owner);
					continue;
				}
				GameObject go = new GameObject(f.Name);
				go.transform.SetParent(at, false);
				// A show-and-hide part is a fade, as the scenes' parts are (the base class shows and hides nothing).
				MethodInfo place = typeof(Levels).GetMethod("PlaceDeep", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(ft == typeof(DialogInOut) ? typeof(DialogFadeInOut) : ft);
				f.SetValue(c, place.Invoke(null, new object[] { go, nLevels - 1, owner }));
			}
	}

	static T PlaceDeep<T>(GameObject go, int nLevels, TDialog owner) where T : Component
	{
		return UnityHost.Place<T>(go, c => Deepen(c, c.transform, nLevels, owner));
	}

	/// <summary>A value of a serialized class as the loader fills it, its placeholders under owner.</summary>
	static T Value<T>(GameObject owner)
	{
		Loaded<T> coCarrier = UnityHost.Place<Loaded<T>>(owner);
		T value = coCarrier._Value;
		UnityEngine.Object.DestroyImmediate(coCarrier);
		return value;
	}

	/// <summary>A stage tile of the select screen: its data filled under a root object, its button in the dialog.</summary>
	static T Tile<T>(TDialog d, List<TDialogComponent> v, string sButton) where T : StageData
	{
		GameObject goTile = new GameObject("Tile_" + sButton);
		goTile.transform.SetParent(d.transform, false);
		T coTile = Value<T>(goTile);
		Deepen(coTile, goTile.transform, 1, d);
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

	/// <summary>An upgrade of the shop: an object named after it with its price and time tables, its texts and its buy and get-now buttons.</summary>
	static DialogUpgradeShop.ShopItem ShopItem(TDialog d, List<TDialogComponent> v, string sName, int nActivationPrice, int nActivationTime, int[] vPrices, int[] vTimes)
	{
		GameObject go = new GameObject(sName);
		go.transform.SetParent(d.transform, false);
		Button<TButton>(d, v, "BtnBuy" + sName);
		Button<TButton>(d, v, "BtnGetNow" + sName);
		return new DialogUpgradeShop.ShopItem
		{
			_Price = UnityHost.Place<ShipEqipmentPrice>(go, p => { p._ActivationPrice = nActivationPrice; p._LvlUpgradePrice = vPrices; }),
			_Time = UnityHost.Place<ShipEqipmentTime>(go, t => { t._ActivationTime = nActivationTime; t._LvlUpgradeTime = vTimes; }),
			_Cost = new ShipEqipmentPrice.ShipEquipmentCost { _GetNow = 2 },
			_TextLevel = Child<TextMesh>(go, "Level"),
			_TextPrice = Child<TextMesh>(go, "Price"),
			_TextTimeLeft = Child<TextMesh>(go, "TimeLeft"),
		};
	}

	static TDialogComponent Find(List<TDialogComponent> v, string sName)
	{
		return v.Find(c => c.name == sName);
	}

	/// <summary>Pad links of parts laid out in rows: left and right along a row, up and down to the first of the row above and below.</summary>
	static void PadRows(params TDialogComponent[][] vRows)
	{
		for (int r = 0; r < vRows.Length; r++)
			for (int i = 0; i < vRows[r].Length; i++)
			{
				TDialogComponent.PadData p = vRows[r][i]._PadData;
				p._OnPressedLeft = i > 0 ? new[] { vRows[r][i - 1] } : new TDialogComponent[0];
				p._OnPressedRight = i + 1 < vRows[r].Length ? new[] { vRows[r][i + 1] } : new TDialogComponent[0];
				p._OnPressedUp = r > 0 ? new[] { vRows[r - 1][0] } : new TDialogComponent[0];
				p._OnPressedDown = r + 1 < vRows.Length ? new[] { vRows[r + 1][0] } : new TDialogComponent[0];
			}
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

	static IDInAppManager.InAppData InApp(string sID, bool bConsumable, string sPrice)
	{
		return new IDInAppManager.InAppData { _InAppID = sID, _Consumable = bConsumable, _Price = sPrice };
	}

	static IDAdsManager.AdsLocation AdsLocation(GameObject owner, string sName, IDAdsManager.eAdsAdapterType eAdapter, bool bManual)
	{
		IDAdsManager.AdsLocation coLocation = Value<IDAdsManager.AdsLocation>(owner);
		coLocation._LocationName = sName;
		coLocation._ManualInitialization = bManual;
		coLocation._AdaptersAndroid = new[] { new IDAdsManager.AdsNode { _Adapter = eAdapter, _AdID = sName, _Priority = 1f } };
		return coLocation;
	}
}
