/*
 * Runs the pre-stage dialog in which the player spends collected stars on extra laser, energy
 * shield and megabomb charges. Setting Visible to true runs InitDialog, which resets or keeps each
 * item count according to one-shot PlayerPrefs flags, tops empty counts up from card extras, shows
 * or hides the slots, then calls RefreshButtons before EventDialogIsVisible fires. Each plus press
 * deducts the current price from SaveGame stars, increments that count, lights one more bar quad,
 * re-runs RefreshButtons and moves gamepad focus. Closing hides the dialog, disables the close
 * button and raises EventStartStagePressed. Counts and stars live in SaveGame statics, while the
 * nested EquipmentSlot holds price lookup and the bar of quad renderers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// _DialogInOut, passed to the slots below, is not declared here and comes from TDialog.
/// </summary>
public class DialogEquipShip : TDialog {

	public float		_FadeTimeToStage = 0.2f;

	/// <summary>
	/// Text colors applied to a slot's price label once its count has reached the maximum and the
	/// label shows the localized max text instead of a price.
	/// </summary>
	public Color 		_ColorMaxShield = Color.white;
	public Color 		_ColorMaxLaser = Color.white;
	public Color 		_ColorMaxBomb = Color.white;

	/// <summary>
	/// Set to the plain star count after each purchase.
	/// </summary>
	public TextMesh		_CurrentNumStars;
	/// <summary>
	/// Material swapped onto a bar quad to mark it as filled; alpha is forced to 1 when it is
	/// applied.
	/// </summary>
	public Material 	_MaterialQuadLaserActive;                          // active in material
	public Material 	_MaterialQuadMegabombActive;                          // active in material
	public Material 	_MaterialQuadEnergyShieldActive;                          // active in material

	public GameObject 	_StarsLeft;
	/// <summary>
	/// Refreshed with the star count in RefreshButtons, but only while _StarsLeft is active.
	/// </summary>
	public TextMesh		_CurrentNumStart;

	public EquipmentSlot _MegabombSlot;
	public EquipmentSlot _LaserSlot;
	public EquipmentSlot _EnergyShieldSlot;

	static Dictionary< string, int>     er;

	public Transform     _StartButton;

	/// <summary>
	/// Raised by EvEndFadingToGame after the dialog has been hidden.
	/// </summary>
	public static event Action EventStartStagePressed;
	/// <summary>
	/// Raised each time Visible is set to true, after InitDialog has finished laying out the
	/// dialog.
	/// </summary>
	public static event Action EventDialogIsVisible;

	public override bool Visible {
		get {
			return base.Visible;
		} set {
			base.Visible = value;
			// Only a true assignment initializes; setting false just hides, so Awake hiding the
			// dialog does not run InitDialog.
			if (value) {
				InitDialog();
				if( EventDialogIsVisible != null ) {
					EventDialogIsVisible();
				}
			}
		}
	}

	/// <summary>
	/// Returns false for selected stage 5 and for a tournament stage whose level id is 4; in those
	/// cases InitDialog hides the slots and the stars label and RefreshButtons touches nothing.
	/// </summary>
	public bool isEquipEnabled() {
		if (GameSettings.SelectedStage == 5) {
			return false;
		}
		// The null check comes first so that short-circuiting keeps LevelID from being called when
		// there is no tournament.
		if (Tournament.singleton != null && GameSettings.IsSelectedTournamentStage && Tournament.singleton.LevelID() == 4) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// True when at least one slot is unlocked, below its max and affordable; the comparison uses
	/// SaveGame.CurrentNumCollectedStars for every slot.
	/// </summary>
	public bool CanBuyUpgrade( int nNumStars ) {
		return   _LaserSlot.CanBuyUpgrade( SaveGame.UpgradeLevelLaserEnergy,  SaveGame.CollectedNumLaser,  TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser,  SaveGame.CurrentNumCollectedStars) ||
			 _EnergyShieldSlot.CanBuyUpgrade(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield, TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield, SaveGame.CurrentNumCollectedStars) ||
			 _MegabombSlot.CanBuyUpgrade(SaveGame.UpgradeLevelMegaBomb, SaveGame.CollectedNumMegaBomb, TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb, SaveGame.CurrentNumCollectedStars);
	}

	/// <summary>
	/// Like CanBuyUpgrade but ignores stars: true if any slot is unlocked and below its max.
	/// </summary>
	public bool CanShow {
		get {
			return 
				   _LaserSlot.CanShowButton(SaveGame.UpgradeLevelLaserEnergy, SaveGame.CollectedNumLaser, TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser ) ||
				   _EnergyShieldSlot.CanShowButton(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield, TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield) ||
				   _MegabombSlot.CanShowButton(SaveGame.UpgradeLevelMegaBomb, SaveGame.CollectedNumMegaBomb, TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb);
		}
	}

	/// <summary>
	/// Three identical blocks, one per slot, each reading that slot's SaveGame level and count;
	/// they must run after counts change because prices and max checks depend on them.
	/// </summary>
	void RefreshButtons() {
		if (isEquipEnabled()) {
			// ------------ Laser energy ---------
			if (SaveGame.UpgradeLevelLaserEnergy >= 0) {
				// A level of 0 or more means unlocked; the button is then enabled only when below
				// max and the price at the current count does not exceed the stars, while a
				// negative level hides the button.
				_LaserSlot._BtnPlus.Enabled = _LaserSlot.CanBuyUpgrade(SaveGame.UpgradeLevelLaserEnergy, SaveGame.CollectedNumLaser, TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser, SaveGame.CurrentNumCollectedStars);
			} else {
				_LaserSlot._BtnPlus.Visible = false;
			}
			_LaserSlot._IconLocked.SetActive( SaveGame.UpgradeLevelLaserEnergy < 0 );
			// Below max, at most one price root shows: the active one when the button is enabled,
			// the disabled one otherwise, and neither when the slot is locked. Example: price 30
			// and 20 stars disables the button, so the disabled root shows the price.
			if (SaveGame.CollectedNumLaser < TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser) {
                bool bCanShow = _LaserSlot.CanShowButton(SaveGame.UpgradeLevelLaserEnergy, SaveGame.CollectedNumLaser, TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser);

                _LaserSlot._PriceActiveRoot.SetActive(_LaserSlot._BtnPlus.Enabled && bCanShow );
                _LaserSlot._PriceDisabledRoot.SetActive(!_LaserSlot._BtnPlus.Enabled && bCanShow);

                if( _LaserSlot._PriceActiveRoot.activeSelf ) {
					TextMesh textMesh = _LaserSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
					// The price comes from GetBuyPrice at the current count, so with 2 already
					// collected the entry at index 2 is shown.
					textMesh.text = _LaserSlot.GetBuyPrice(SaveGame.CollectedNumLaser) + "±";
				}

                if (_LaserSlot._PriceDisabledRoot.activeSelf) {
					TextMesh textMesh = _LaserSlot._PriceDisabledRoot.GetComponentInChildren<TextMesh>();
					textMesh.text = _LaserSlot.GetBuyPrice(SaveGame.CollectedNumLaser) + "±";
				}
			} else {
				// At max the active root is reused as a label holding the localized max text in
				// the slot's max color.
				_LaserSlot._PriceActiveRoot.SetActive(true);
				_LaserSlot._PriceDisabledRoot.SetActive(false);
				TextMesh textMesh = _LaserSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
				textMesh.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_060");	//"Max"
				textMesh.color = _ColorMaxLaser;
			}
		}

		if (isEquipEnabled()) {
			// ------------ Energy Shield ---------
			if (SaveGame.UpgradeLevelEnergyShield >= 0) {
				_EnergyShieldSlot._BtnPlus.Enabled = isEquipEnabled() && _EnergyShieldSlot.CanBuyUpgrade(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield, TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield, SaveGame.CurrentNumCollectedStars);
			} else {
				_EnergyShieldSlot._BtnPlus.Visible = false;
			}
			_EnergyShieldSlot._IconLocked.SetActive( SaveGame.UpgradeLevelEnergyShield < 0 );
			if (SaveGame.CollectedNumEnergyShield < TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield) {
                bool bCanShow = _EnergyShieldSlot.CanShowButton(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield, TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield);
                _EnergyShieldSlot._PriceActiveRoot.SetActive(_EnergyShieldSlot._BtnPlus.Enabled && bCanShow );
                _EnergyShieldSlot._PriceDisabledRoot.SetActive(!_EnergyShieldSlot._BtnPlus.Enabled && bCanShow );

                if( _EnergyShieldSlot._PriceActiveRoot.activeSelf ) {
					TextMesh textMesh = _EnergyShieldSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
					textMesh.text = _EnergyShieldSlot.GetBuyPrice(SaveGame.CollectedNumEnergyShield) + "±";
				}

                if (_EnergyShieldSlot._PriceDisabledRoot.activeSelf) {
					TextMesh textMesh = _EnergyShieldSlot._PriceDisabledRoot.GetComponentInChildren<TextMesh>();
					textMesh.text = _EnergyShieldSlot.GetBuyPrice(SaveGame.CollectedNumEnergyShield) + "±";
				}
			} else {
				_EnergyShieldSlot._PriceActiveRoot.SetActive(true);
				_EnergyShieldSlot._PriceDisabledRoot.SetActive(false);
				TextMesh textMesh = _EnergyShieldSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
				textMesh.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_060");	//"Max"
				textMesh.color = _ColorMaxShield;
			}
		}

		if (isEquipEnabled()) {
			// ------------ Mega bomb ---------
			if (SaveGame.UpgradeLevelMegaBomb >= 0) {
				_MegabombSlot._BtnPlus.Enabled = isEquipEnabled() && _MegabombSlot.CanBuyUpgrade(SaveGame.UpgradeLevelMegaBomb, SaveGame.CollectedNumMegaBomb, TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb, SaveGame.CurrentNumCollectedStars);
			} else {
				_MegabombSlot._BtnPlus.Visible = false;
			}
			_MegabombSlot._IconLocked.SetActive( SaveGame.UpgradeLevelMegaBomb < 0 );
			if (SaveGame.CollectedNumMegaBomb < TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb) {
                bool bCanShow = _MegabombSlot.CanShowButton(SaveGame.UpgradeLevelMegaBomb, SaveGame.CollectedNumMegaBomb, TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb);
                _MegabombSlot._PriceActiveRoot.SetActive(_MegabombSlot._BtnPlus.Enabled && bCanShow );
                _MegabombSlot._PriceDisabledRoot.SetActive(!_MegabombSlot._BtnPlus.Enabled && bCanShow );

                if( _MegabombSlot._PriceActiveRoot.activeSelf ) {
					TextMesh textMesh = _MegabombSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
					textMesh.text = _MegabombSlot.GetBuyPrice(SaveGame.CollectedNumMegaBomb) + "±";
				}

                if (_MegabombSlot._PriceDisabledRoot.activeSelf) {
					TextMesh textMesh = _MegabombSlot._PriceDisabledRoot.GetComponentInChildren<TextMesh>();
					textMesh.text = _MegabombSlot.GetBuyPrice(SaveGame.CollectedNumMegaBomb) + "±";
				}
			} else {
                _MegabombSlot._PriceActiveRoot.SetActive(true);
                _MegabombSlot._PriceDisabledRoot.SetActive(false);
				TextMesh textMesh = _MegabombSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
				textMesh.text = TSingleton<LocalizationManager>.singleton.GetText("ID_M_060");	//"Max"
				textMesh.color = _ColorMaxBomb;
			}
		}
		
		// _StarsLeft is switched on or off by InitDialog, so this stays in step with whether
		// equipment is shown.
		if (_StarsLeft.activeSelf) {
			_CurrentNumStart.text = "±" + SaveGame.CurrentNumCollectedStars;
		}
	}

	/// <summary>
	/// Called from the Visible setter on every show; order matters because counts must be settled
	/// before quads are lit and buttons refreshed.
	/// </summary>
	void InitDialog() {
		// One-shot flag: a nonzero value keeps the current count and is cleared at once, so it
		// protects only this opening; otherwise the count is reset to 0.
		if (PlayerPrefsWrapper.GetIntSecure("DontResetEquipLaser", 0) == 0) {
			SaveGame.CollectedNumLaser = 0;
		} else {
			PlayerPrefsWrapper.SetIntSecure("DontResetEquipLaser", 0); 
		}

		if (PlayerPrefsWrapper.GetIntSecure("DontResetEquipShield", 0) == 0) {
			SaveGame.CollectedNumEnergyShield = 0;
		} else {
			PlayerPrefsWrapper.SetIntSecure("DontResetEquipShield", 0); 
		}

		if (PlayerPrefsWrapper.GetIntSecure("DontResetEquipBomb", 0) == 0) {
			SaveGame.CollectedNumMegaBomb = 0;
		} else {
			PlayerPrefsWrapper.SetIntSecure("DontResetEquipBomb", 0); 
		}

		// All three slot roots are toggled together, so a locked item still shows its slot with
		// the lock icon whenever any item is unlocked.
		bool bShowEquipments = SaveGame.UpgradeLevelLaserEnergy >= 0 || SaveGame.UpgradeLevelEnergyShield >= 0 || SaveGame.UpgradeLevelMegaBomb >= 0;

		_LaserSlot._SlotRoot.SetActive(bShowEquipments && isEquipEnabled());
		_EnergyShieldSlot._SlotRoot.SetActive(bShowEquipments && isEquipEnabled());
		_MegabombSlot._SlotRoot.SetActive(bShowEquipments && isEquipEnabled());

		if (isEquipEnabled()) {
			_StarsLeft.SetActive(SaveGame.UpgradeLevelLaserEnergy >= 0 || SaveGame.UpgradeLevelEnergyShield >= 0 || SaveGame.UpgradeLevelMegaBomb >= 0);

			if (SaveGame.UpgradeLevelLaserEnergy >= 0) {	// do not show numbar if powerup do not exist
				// Extras apply only when the count is exactly 0. Example: 0 collected and
				// NumExtraLasers 2 gives a count of 2 and two lit quads, while a kept count of 1
				// stays 1.
				if (SaveGame.CollectedNumLaser == 0 && TSingleton<CardsManager>.singleton.NumExtraLasers > 0) {
					SaveGame.CollectedNumLaser = TSingleton<CardsManager>.singleton.NumExtraLasers;
				}
				// The count is clamped to the bar length inside SetNumQuadsActive.
				_LaserSlot.SetNumQuadsActive(SaveGame.CollectedNumLaser, _MaterialQuadLaserActive, _DialogInOut);
			}
			if (SaveGame.UpgradeLevelEnergyShield >= 0) {	// do not show numbar if powerup do not exist
				if (SaveGame.CollectedNumEnergyShield == 0 && TSingleton<CardsManager>.singleton.NumExtraEnergyShields > 0) {
					SaveGame.CollectedNumEnergyShield = TSingleton<CardsManager>.singleton.NumExtraEnergyShields;
				}
				_EnergyShieldSlot.SetNumQuadsActive(SaveGame.CollectedNumEnergyShield, _MaterialQuadEnergyShieldActive, _DialogInOut);
			}
			if (SaveGame.UpgradeLevelMegaBomb >= 0) {	// do not show numbar if powerup do not exist
				if (SaveGame.CollectedNumMegaBomb == 0 && TSingleton<CardsManager>.singleton.NumExtraMegaBombs > 0) {
					SaveGame.CollectedNumMegaBomb = TSingleton<CardsManager>.singleton.NumExtraMegaBombs;
				}
				_MegabombSlot.SetNumQuadsActive(SaveGame.CollectedNumMegaBomb, _MaterialQuadMegabombActive, _DialogInOut);
			}
		} else {
			_StarsLeft.SetActive(false);
		}

		// Buttons are refreshed from the final counts, then gamepad focus starts on the close
		// button.
		RefreshButtons();
		GamePadSetFocus( GetDialogComponent("BtnClose") );
	}

	public override void Awake() {
		base.Awake();
		Visible = false;	// hide dialog initially as soon as soon as possible. - fix to hide dialogs displayed at the begining for a frame
	}

	/// <summary>
	/// Each frame keeps the start button under the player: the player position goes to main camera
	/// viewport space, then to GUI camera world space, and the button is placed 10 units below it
	/// on y while keeping its own z. Nothing moves without a player or GUI camera.
	/// </summary>
	void Update() {
		if (Player.singleton != null) {
			Vector3 vPlayerPos = GameCamera.singleton.MainCamera.WorldToViewportPoint(Player.singleton.transform.position);
			if (TSingleton<GUICamera>.singleton != null && TSingleton<GUICamera>.singleton.camera != null) {
				Vector3 vPos = _StartButton.position;
				vPlayerPos = TSingleton<GUICamera>.singleton.camera.ViewportToWorldPoint( vPlayerPos );
				vPos.x = vPlayerPos.x;
				vPos.y = vPlayerPos.y - 10;
				_StartButton.position = vPos;
			}
		}
	}
	
	protected override void ButtonPressed( TDialogComponent coDialogComponent, int nTouchID, Camera coCamera )
	{
		// Dispatches on the GameObject name of the pressed component; any other name is ignored.
		switch(coDialogComponent.name)
		{
			case "plus_laser":
				EvBtnPlusLaserEnergyPressed();
				break;
			case "plus_energy_shield":
				EvBtnPlusEnergyShieldPressed();
				break;
			case "plus_mega_bomb":
				EvBtnPlusMegaBombPressed();
				break;
				
			case "BtnClose":
				EvBtnClosePressed();
				break;
		}
	}

	public override void EvKeyESCPressed()
	{
		EvBtnClosePressed();
	}

	protected void EvBtnClosePressed()
	{
		EvEndFadingToGame();
	}
	
	/// <summary>
	/// Hides first, then disables the close button and hides its touch-up object, and only then
	/// notifies listeners that the stage should start.
	/// </summary>
	public void EvEndFadingToGame()
	{
		Visible = false;
		(GetDialogComponent("BtnClose") as TButton).Enabled = false;
		(GetDialogComponent("BtnClose") as TButton)._GameObjectOnTouchUp.SetActive(false);

		if( EventStartStagePressed != null ) {
			EventStartStagePressed();
		}
	}

	protected void EvBtnPlusLaserEnergyPressed()
	{
		// The price is read at the count before incrementing. Example: count 1, price entry 50 and
		// 120 stars leave 70 stars and a count of 2. Max is not checked here; RefreshButtons
		// disables the button at max.
		if(SaveGame.CurrentNumCollectedStars >= _LaserSlot.GetBuyPrice(SaveGame.CollectedNumLaser)) {
			SaveGame.CurrentNumCollectedStars -= _LaserSlot.GetBuyPrice(SaveGame.CollectedNumLaser);
			SaveGame.CollectedNumLaser++;
			_LaserSlot.AddActiveQuad(_MaterialQuadLaserActive);
			_CurrentNumStars.text = SaveGame.CurrentNumCollectedStars.ToString();
			RefreshButtons();
			// Focus stays on this button if it can still buy, otherwise falls to megabomb, then
			// shield, then close.
			if (_LaserSlot._BtnPlus.Visible && _LaserSlot._BtnPlus.Enabled) {
				GamePadSetFocus(_LaserSlot._BtnPlus);
			} else {
				if (_MegabombSlot._BtnPlus.Visible && _MegabombSlot._BtnPlus.Enabled) {
					GamePadSetFocus(_MegabombSlot._BtnPlus);
				} else {
					if( _EnergyShieldSlot._BtnPlus.Visible && _EnergyShieldSlot._BtnPlus.Enabled) {
						GamePadSetFocus(_EnergyShieldSlot._BtnPlus);
					} else {
						GamePadSetFocus( GetDialogComponent("BtnClose") );
					}
				}
			}
		}
	}

	protected void EvBtnPlusEnergyShieldPressed()
	{
		if(SaveGame.CurrentNumCollectedStars >= _EnergyShieldSlot.GetBuyPrice(SaveGame.CollectedNumEnergyShield)) {
			SaveGame.CurrentNumCollectedStars -= _EnergyShieldSlot.GetBuyPrice(SaveGame.CollectedNumEnergyShield);
			SaveGame.CollectedNumEnergyShield++;
			_EnergyShieldSlot.AddActiveQuad(_MaterialQuadEnergyShieldActive);
			_CurrentNumStars.text = SaveGame.CurrentNumCollectedStars.ToString();
			RefreshButtons();
			// Fallback focus order here is laser, then megabomb, then close.
			if (_EnergyShieldSlot._BtnPlus.Visible && _EnergyShieldSlot._BtnPlus.Enabled) {
				GamePadSetFocus(_EnergyShieldSlot._BtnPlus);
			} else {
				if (_LaserSlot._BtnPlus.Visible && _LaserSlot._BtnPlus.Enabled) {
					GamePadSetFocus(_LaserSlot._BtnPlus);
				} else {
					if ( _MegabombSlot._BtnPlus.Visible && _MegabombSlot._BtnPlus.Enabled) {
						GamePadSetFocus(_MegabombSlot._BtnPlus);
					} else {
						GamePadSetFocus( GetDialogComponent("BtnClose") );
					}
				}
			}
		}
	}

	protected void EvBtnPlusMegaBombPressed()
	{
		if(SaveGame.CurrentNumCollectedStars >= _MegabombSlot.GetBuyPrice(SaveGame.CollectedNumMegaBomb)) {
			SaveGame.CurrentNumCollectedStars -= _MegabombSlot.GetBuyPrice(SaveGame.CollectedNumMegaBomb);
			SaveGame.CollectedNumMegaBomb++;
			_MegabombSlot.AddActiveQuad(_MaterialQuadMegabombActive);
			_CurrentNumStars.text = SaveGame.CurrentNumCollectedStars.ToString();
			RefreshButtons();
			// Fallback focus order here is shield, then laser, then close.
			if (_MegabombSlot._BtnPlus.Visible && _MegabombSlot._BtnPlus.Enabled) {
				GamePadSetFocus(_MegabombSlot._BtnPlus);
			} else {
				if (_EnergyShieldSlot._BtnPlus.Visible && _EnergyShieldSlot._BtnPlus.Enabled) {
					GamePadSetFocus(_EnergyShieldSlot._BtnPlus);
				} else {
					if (_LaserSlot._BtnPlus.Visible && _LaserSlot._BtnPlus.Enabled) {
						GamePadSetFocus(_LaserSlot._BtnPlus);
					} else {
						GamePadSetFocus( GetDialogComponent("BtnClose") );
					}
				}
			}
		}
	}

    /// <summary>
    /// Editor-only helper run from the component's context menu to fill each slot's _Quads from its
    /// bar. The prefix is the first child's name up to and including its first underscore, and
    /// children are looked up as prefix plus index, so array order follows the numeric suffix, not
    /// hierarchy order. Example: a first child named quad_0 yields quad_0, quad_1 and so on. A name
    /// with no underscore gives an empty prefix, so children would then need bare index names.
    /// </summary>
    [ContextMenu("InitQuads")]
	public void InitQuads() {
		string sNameTempBase = _LaserSlot._Bar.transform.GetChild(0).name.Substring(0, _LaserSlot._Bar.transform.GetChild(0).name.IndexOf("_")+1);
        _LaserSlot._Quads = new Renderer[ _LaserSlot._Bar.transform.childCount ];
        for (int i=0; i<_LaserSlot._Bar.transform.childCount; i++) {
            _LaserSlot._Quads[i] = _LaserSlot._Bar.transform.Find(sNameTempBase + i).renderer;
        }

		sNameTempBase = _EnergyShieldSlot._Bar.transform.GetChild(0).name.Substring(0, _EnergyShieldSlot._Bar.transform.GetChild(0).name.IndexOf("_")+1);
        _EnergyShieldSlot._Quads = new Renderer[ _EnergyShieldSlot._Bar.transform.childCount ];
        for (int i=0; i<_EnergyShieldSlot._Bar.transform.childCount; i++) {
            _EnergyShieldSlot._Quads[i] = _EnergyShieldSlot._Bar.transform.Find(sNameTempBase + i).renderer;
        }
		
		sNameTempBase = _MegabombSlot._Bar.transform.GetChild(0).name.Substring(0, _MegabombSlot._Bar.transform.GetChild(0).name.IndexOf("_")+1);
        _MegabombSlot._Quads = new Renderer[ _MegabombSlot._Bar.transform.childCount ];
        for (int i=0; i<_MegabombSlot._Bar.transform.childCount; i++) {
            _MegabombSlot._Quads[i] = _MegabombSlot._Bar.transform.Find(sNameTempBase + i).renderer;
        }
	}

	/// <summary>
	/// Serializable so each slot's public fields are edited inline on the dialog in the Inspector.
	/// </summary>
	[Serializable]
	public class EquipmentSlot
	{
        public GameObject       _SlotRoot;
		/// <summary>
		/// Indexed by the current count for the next purchase price; ActivationPrice is used for
		/// negative indexes.
		/// </summary>
		public ShipEqipmentPrice _Price;

		public GameObject       _Bar;
		public Renderer[]       _Quads;	                        
		public TButton          _BtnPlus;
		public GameObject		_IconLocked;

        public GameObject       _PriceActiveRoot;
        public GameObject       _PriceDisabledRoot;

        /// <summary>
        /// Number of lit quads from the left; set by SetNumQuadsActive and advanced by
        /// AddActiveQuad.
        /// </summary>
        int                     m_nNumActiveQuads = 0;

		/// <summary>
		/// A price equal to the stars is allowed. Example: price 40 with 40 stars returns true.
		/// </summary>
		public bool CanBuyUpgrade(int nCurrentUpgrade, int nCurrentNum, int nMaxNum, int nNumStars) 
		{
			return CanShowButton(nCurrentUpgrade, nCurrentNum, nMaxNum) && 
                  !(GetBuyPrice(nCurrentNum) > nNumStars);
		}

		/// <summary>
		/// Unlocked means a level above -1, and the count must still be below the maximum.
		/// </summary>
		public bool CanShowButton(int nCurrentUpgrade, int nCurrentNum, int nMaxNum) 
		{
			return nCurrentUpgrade > -1 && nCurrentNum < nMaxNum;
		}

		public int GetBuyPrice(int nLvl) {
            if (nLvl >= 0) {
				return _Price[nLvl];
			} else {
				return _Price.ActivationPrice;
			}
		}

        /// <summary>
        /// Clamps the count to the bar. Example: 7 on a 5-quad bar lights 5, and a negative count
        /// lights none. Only the first quads are changed; later ones keep whatever material they
        /// had. Each lit quad gets max fade alpha 1 and the active color with alpha 1.
        /// </summary>
        public void SetNumQuadsActive(  int nNumQuadsActive, Material coMaterialActive, DialogFadeInOut _Fade )
        {
            m_nNumActiveQuads = Mathf.Clamp( nNumQuadsActive, 0, _Quads.Length );
			Color tempColor = coMaterialActive.color;
			tempColor.a = 1;
            for (int i = 0; i < m_nNumActiveQuads; i++) {
                _Quads[i].material = coMaterialActive;
                _Fade.SetMaxAlpha(_Quads[i], 1);
				Util.SetMaterialColor(_Quads[i].material, tempColor);
            }
        }
		
		/// <summary>
		/// Lights the quad just after the current count and advances the counter; does nothing once
		/// every quad is lit.
		/// </summary>
		public void AddActiveQuad( Material coMaterialActive )
		{
			Color tempColor = coMaterialActive.color;
			tempColor.a = 1;
			if( m_nNumActiveQuads < _Quads.Length ) {
                _Quads[m_nNumActiveQuads].material = coMaterialActive;
				Util.SetMaterialColor(_Quads[m_nNumActiveQuads].material, tempColor);
                m_nNumActiveQuads++;
			}
		}
	}
}
