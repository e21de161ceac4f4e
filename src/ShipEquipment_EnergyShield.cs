/*
 * Runs a hold-to-use energy shield whose charges, called slots, are counted in
 * SaveGame.CollectedNumEnergyShield. SetUpgradeLvl must run before use: it interpolates active
 * time and radius from _ShieldLevels and spawns the shield mesh whose particle effect and
 * energy-bar material the rest of the class drives. Pressing the UI button calls Activate and
 * releasing it calls Deactivate. Update counts down the slot time and moves the bar. When a slot
 * runs out, Update either spends another slot while the button is still held or turns the shield
 * off. The component's enabled flag doubles as the running state, and static events report
 * activation, reuse and the end of the hide animation.
 */
using UnityEngine;

public class ShipEquipment_EnergyShield : MonoBehaviour 
{
    [System.Serializable]
    public class EnergyShieldLevel
    {
        public EnergyMesh _ShieldPrefab;
        public float _ActiveTime = 1.0f;
        public float _SphereRadius = 0.5f;
    }

    public EnergyShieldLevel[] _ShieldLevels;
    public AudioClip _SfxActivated;
    public AudioClip _SfxDectivated;
    public AudioSource _AudioSource;

    /// <summary>
    /// Holds the interpolated values for the current upgrade. It is created empty in Awake, so
    /// radius and time read zero until SetUpgradeLvl runs.
    /// </summary>
    EnergyShieldLevel m_CurrentShieldLevel;

    /// <summary>
    /// True while the button is held. Only then does Update chain into the next slot when the
    /// current one ends.
    /// </summary>
    bool m_bIsActive = false;
    /// <summary>
    /// Seconds left in the current slot. While this is positive the shield stays on even after
    /// release.
    /// </summary>
    float m_fCurrentActiveTime = 0.0f;
    EnergyMesh m_ShieldEnabled;

    /// <summary>
    /// Local copy of the slot count. The NumActiveSlots setter writes it through to SaveGame, while
    /// HasActiveSlots reads SaveGame directly.
    /// </summary>
    int m_nNumActvieSlots = 0;
    ParticleSystem m_FxActive;
    Renderer m_EnergyLeftRenderer;
    Material m_COMaterialEnergyLeft;


    //----------------------------------------------------------------------------
    #region Events

    // Declare a event to call when shield is activated
    public static event System.Action EventActivated;
    
    // Declare a event to call when shield is deactivated
    public static event System.Action EventDeactivated;
    
    // Declare a event to call when shield is reused
    public static event System.Action EventShieldReused;

    #endregion

    //----------------------------------------------------------------------------
    #region Getters & Setters

    public bool IsActive
    {
        // Reports the component's enabled flag, which Activate and ActivateOnce set, and which
        // EvDeactivated and Update clear.
        get { return enabled; }
    }

    public bool HasActiveSlots
    {
        get { return SaveGame.CollectedNumEnergyShield > 0; }
    }

    public float SphereRadius
    {
        get { return m_CurrentShieldLevel._SphereRadius; }
    }

    public float MaxActiveTimeSlot
    {
        get { return m_CurrentShieldLevel._ActiveTime; }
    }

    int NumActiveSlots
    {
        get { return m_nNumActvieSlots; }
        set
        {
            m_nNumActvieSlots = value;
            SaveGame.CollectedNumEnergyShield = m_nNumActvieSlots;
        }
    }
    #endregion


    #region Unity Function
    //---------------------------------------------------------------------------
    void Awake()
    {
        m_CurrentShieldLevel = new EnergyShieldLevel();
        // Starts disabled so Update only runs once a shield has been activated.
        enabled = false;

        DialogGamePanel.EventBtnEnergyShieldPressed += EvBtnEnergyShieldPressed;
        DialogGamePanel.EventBtnEnergyShieldUp += EvBtnEnergyShieldUp;
        BonusEnergyShield.EventEnergyShieldCollected += EvCollectedEnergyShield;

    }

    //---------------------------------------------------------------------------
    void OnDestroy()
    {
        DialogGamePanel.EventBtnEnergyShieldPressed -= EvBtnEnergyShieldPressed;
        DialogGamePanel.EventBtnEnergyShieldUp -= EvBtnEnergyShieldUp;
        BonusEnergyShield.EventEnergyShieldCollected -= EvCollectedEnergyShield;
    }

    //---------------------------------------------------------------------------
    void Update()
    {


        if (m_bIsActive || m_fCurrentActiveTime > 0.0f)
        {
            m_fCurrentActiveTime -= Time.deltaTime;
            // The offset runs from 0.5 with a full slot to -0.5 when it is empty. For example, 1.5
            // s left of a 3 s slot gives 0.0.
            m_COMaterialEnergyLeft.mainTextureOffset = new Vector2(-0.5f + Mathf.Clamp01(m_fCurrentActiveTime / MaxActiveTimeSlot), 0.0f);

            if (m_fCurrentActiveTime <= 0)
            {
                if (HasActiveSlots && m_bIsActive)
                {
                    // Adds instead of assigning so that this frame's overshoot below zero is
                    // carried into the new slot.
                    m_fCurrentActiveTime += MaxActiveTimeSlot;
                    NumActiveSlots--;
                    _AudioSource.PlayOneShot(_SfxActivated);

                    if (EventShieldReused != null) EventShieldReused();
                }
                else
                {
                    EvDeactivated();
                }
            }
        }
        else
        {
            // Neither held nor any time left, so Update stops being called.
            enabled = false;
        }
    }

    #endregion


    //----------------------------------------------------------------------------
    #region Public Methods

    public void SetUpgradeLvl(int nUpgradeLvl, int nCollectedNum)
    {
        int nMaxUpgradeVal = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
        int nMaxIndex = _ShieldLevels.Length - 1;
        nUpgradeLvl = Mathf.Clamp(nUpgradeLvl, 0, UpgradeManager._MaxUpgradeEnergyShieldLvl);

        // With _MaxUpgradeVal 5, level 7 blends entries 1 and 2 at 2/5. The second index is
        // clamped to the last entry, and _ActiveTime is additionally scaled by the card modifier.
        int nLvlIndex1 = nUpgradeLvl / nMaxUpgradeVal;
        int nLvlIndex2 = Mathf.Clamp(nLvlIndex1 + 1, 0, nMaxIndex);
        float fInterpolationLvl = (float)(nUpgradeLvl % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal) / (float)nMaxUpgradeVal;

        m_CurrentShieldLevel._ActiveTime = Mathf.Lerp(_ShieldLevels[nLvlIndex1]._ActiveTime, _ShieldLevels[nLvlIndex2]._ActiveTime, fInterpolationLvl) * TSingleton<CardsManager>.singleton.EnergyShieldTimeModificator;
        m_CurrentShieldLevel._SphereRadius = Mathf.Lerp(_ShieldLevels[nLvlIndex1]._SphereRadius, _ShieldLevels[nLvlIndex2]._SphereRadius, fInterpolationLvl);

        // Sets the slot count without writing SaveGame.
        m_nNumActvieSlots = nCollectedNum;

        // Removes the mesh spawned by a previous call before creating the new one.
        if (m_ShieldEnabled)
            Destroy(m_ShieldEnabled.gameObject);

        // On an exact multiple above zero, such as level 10 with _MaxUpgradeVal 5, the stats come
        // from entry 2 at fraction 0 but the mesh comes from entry 1. Level 0 keeps entry 0.
        int nPrefabIndex = nLvlIndex1;
        if (nUpgradeLvl % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal == 0 &&
            nUpgradeLvl >= TSingleton<GlobalGameData>.singleton._MaxUpgradeVal)
            --nPrefabIndex;

        GameObject go = _ShieldLevels[nPrefabIndex]._ShieldPrefab.gameObject;

        // The instance is parented here and keeps the prefab's own local offset and rotation.
        m_ShieldEnabled = (EnergyMesh)Instantiate(_ShieldLevels[nPrefabIndex]._ShieldPrefab);
        m_ShieldEnabled.transform.parent = transform;
        m_ShieldEnabled.transform.localPosition = go.transform.localPosition;
        m_ShieldEnabled.transform.localRotation = go.transform.localRotation;
        m_FxActive = m_ShieldEnabled._FxActive;
        m_EnergyLeftRenderer = m_ShieldEnabled._EnergyLeftRenderer;
        m_ShieldEnabled.EventEndHiding += EvShieldEndHiding;
        // Reading material gives this renderer its own material instance, so offset changes affect
        // only this bar. An offset of 0.5 shows it full.
        m_COMaterialEnergyLeft = m_EnergyLeftRenderer.material;
        m_COMaterialEnergyLeft.mainTextureOffset = new Vector2(0.5f, 0.0f);
    }

    //---------------------------------------------------------------------------
    public void Activate()
    {
        // A new slot is spent only when the shield is idle, charges remain and no time is left.
        if (!m_bIsActive && HasActiveSlots && m_fCurrentActiveTime <= 0.0f)
        {
            m_bIsActive = true;
            enabled = true;
            m_fCurrentActiveTime = MaxActiveTimeSlot;
            --NumActiveSlots;
            m_ShieldEnabled.Visible = true;
            m_FxActive.Play();
            _AudioSource.PlayOneShot(_SfxActivated);

            if (EventActivated != null)
                EventActivated();
        }
        else if (m_fCurrentActiveTime > 0.0f)
        {
            // Pressing again while a slot still runs only resumes holding. No charge is spent now,
            // and the next slot is chained when this one ends.
            m_bIsActive = true;
        }
    }

    //---------------------------------------------------------------------------
    public void ActivateOnce()
    {
        // Same start as Activate, but m_bIsActive stays false, so the shield lasts exactly one
        // slot and then turns off.
        if (!m_bIsActive && HasActiveSlots && m_fCurrentActiveTime <= 0.0f)
        {
            enabled = true;
            m_fCurrentActiveTime = MaxActiveTimeSlot;
            --NumActiveSlots;
            m_ShieldEnabled.Visible = true;
            m_FxActive.Play();
            _AudioSource.PlayOneShot(_SfxActivated);
            if (EventActivated != null)
                EventActivated();
        }
    }


    //---------------------------------------------------------------------------
    public void Deactivate()
    {
        // Only releases the hold. The shield still runs until the current slot's time ends.
        m_bIsActive = false;
    }

    //---------------------------------------------------------------------------
    public void DeactivateNow()
    {
        // Clears the hold and ends the shield at once, whatever time remains.
        m_bIsActive = false;
        EvDeactivated();
    }

    #endregion

    //----------------------------------------------------------------------------
    #region EventHandlers

    // EvDeactivated
    //-------------------------------------------------------------------------
    void EvDeactivated()
    {
        // Zeroing the time lets Activate's start condition pass again.
        m_fCurrentActiveTime = 0.0f;
        // The mesh later raises EventEndHiding, which reaches EvShieldEndHiding and fires
        // EventDeactivated.
        m_ShieldEnabled.Visible = false;
        m_FxActive.Stop();
        _AudioSource.PlayOneShot(_SfxDectivated);
        enabled = false;
    }

    // EvBtnEnergyShieldPressed
    //-------------------------------------------------------------------------
    void EvBtnEnergyShieldPressed(int nTouchID)
    {
        Activate();
    }

    // EvBtnEnergyShieldUp
    //-------------------------------------------------------------------------
    void EvBtnEnergyShieldUp()
    {
        Deactivate();
    }

    // EvShieldEndHiding
    //-------------------------------------------------------------------------
    void EvShieldEndHiding()
    {
        if (EventDeactivated != null)
            EventDeactivated();
    }

    // EvCollectedEnergyShield
    //-------------------------------------------------------------------------
    void EvCollectedEnergyShield(BonusEnergyShield coEnergyShield)
    {
        // Copies the count from SaveGame. The bonus argument is not used.
        m_nNumActvieSlots = SaveGame.CollectedNumEnergyShield;
    }

    #endregion

}
