/*
 * Pulls bonus pickups toward the ship for a limited time. Bonus create, collect and destroy events
 * keep m_vBonusOnStage matched to the bonuses in play. While the timer runs, Update gathers those
 * within range and moves each toward the ship, with a stronger pull the closer it is.
 * SetUpgradeLvl interpolates range, force and lifetime from _Upgrades and should precede Activate.
 * Activate is triggered by collecting a magnet bonus or by Player.EventWeaponsActivated, and
 * static events report the start and end.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipEquipment_Magnet : MonoBehaviour 
{
    [System.Serializable]
    public class MagnetData
    {
        public float _Range;
        public float _Force;
        public float _LifeTime;
    }

    public GameObject _PrefabFxMagnetEnabled;
    public MagnetData[] _Upgrades;
    public float _MagnetForce = 5.0f;
    /// <summary>
    /// Created empty in Awake, so the lifetime stays 0 until SetUpgradeLvl runs.
    /// </summary>
    MagnetData m_CurrentUpgrade;
    /// <summary>
    /// Range squared, so it can be compared with squared distances without square roots.
    /// </summary>
    float m_fRangeSqr = 1.0f;
    /// <summary>
    /// Holds the configured force squared, as SetUpgradeLvl stores it.
    /// </summary>
    float m_fForce = 1.0f;

    float m_fLifeTime = 0.0f;
    /// <summary>
    /// Every bonus announced by Bonus.EventCreated and not yet collected or destroyed. Destroyed
    /// objects are also pruned in CheckBonusInRange.
    /// </summary>
    List<Bonus> m_vBonusOnStage = new List<Bonus>();
    /// <summary>
    /// Scratch list that CheckBonusInRange fills each frame and UpdateBonusInRange clears.
    /// </summary>
    List<Bonus> m_vBonusInRange = new List<Bonus>();
    Transform m_COTransform;
    ParticleSystem m_COFxMagnetEnabled;

    #region Events

    public static event System.Action EventMagnetActivated;
    public static event System.Action EventMagnetDeactivated;

    #endregion
    #region Getters & Setters

    public bool IsActive
    {
        get { return m_fLifeTime > 0.0f; }
    }

    #endregion

    #region Unity Function

    void Awake()
    {
        m_CurrentUpgrade = new MagnetData();
        Bonus.EventCollected += EvBonusCollected;
        Bonus.EventCreated += EvBonusCreated;
        Bonus.EventDestroyed += EvBonusDestroyed;
        Player.EventWeaponsActivated += EvWeaponsActivated;
        BonusMagnet.EventMagnetCollected += EvCollectedMagnet;
        // Starts disabled. Activate turns Update on.
        enabled = false;
        m_COTransform = transform;

        if (_PrefabFxMagnetEnabled)
        {
            m_COFxMagnetEnabled = (Instantiate(_PrefabFxMagnetEnabled) as GameObject).GetComponent<ParticleSystem>();
            m_COFxMagnetEnabled.transform.parent = m_COTransform;
            m_COFxMagnetEnabled.transform.localPosition = Vector3.zero;
        }
    }

    void OnDestroy()
    {
        Bonus.EventCollected -= EvBonusCollected;
        Bonus.EventCreated -= EvBonusCreated;
        BonusMagnet.EventMagnetCollected -= EvCollectedMagnet;
        Bonus.EventDestroyed -= EvBonusDestroyed;
        Player.EventWeaponsActivated -= EvWeaponsActivated;
    }

    void Update()
    {
        if (m_fLifeTime > 0.0f)
        {
            CheckBonusInRange();
            UpdateBonusInRange();
            m_fLifeTime -= Time.deltaTime;
            
            if (m_fLifeTime <= 0.0f)
                EvDeactivated();
        }
    }


    #endregion



    #region Private Method

    //---------------------------------------------------------------------------
    void EvBonusCollected(Bonus coBonus)
    {
        m_vBonusOnStage.Remove(coBonus);
    }

    //---------------------------------------------------------------------------
    void EvBonusCreated(Bonus coBonus)
    {
        m_vBonusOnStage.Add(coBonus);
    }

    //---------------------------------------------------------------------------
    void EvBonusDestroyed(Bonus coBonus)
    {
        m_vBonusOnStage.Remove(coBonus);
    }

    //---------------------------------------------------------------------------
    public void SetUpgradeLvl(int nLvl)
    {
        if (nLvl > UpgradeManager._MaxUpgradeMagnetLvl)
            nLvl = Mathf.Clamp(nLvl, 0, UpgradeManager._MaxUpgradeMagnetLvl);

        int nMaxUpgradeVal = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
        int nMaxIndex = _Upgrades.Length - 1;
        nLvl = Mathf.Clamp(nLvl, 0, UpgradeManager._MaxUpgradeMagnetLvl);

        // With _MaxUpgradeVal 4, level 6 blends entries 1 and 2 at fraction 0.5. The second index
        // is clamped to the last entry.
        int nLevelIndex1 = nLvl / nMaxUpgradeVal;
        int nLevelIndex2 = Mathf.Clamp(nLevelIndex1 + 1, 0, nMaxIndex);
        float fInterpolationLvl = (float)(nLvl % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal) / (float)nMaxUpgradeVal;
        m_CurrentUpgrade._Range = Mathf.Lerp(_Upgrades[nLevelIndex1]._Range, _Upgrades[nLevelIndex2]._Range, fInterpolationLvl);
        m_CurrentUpgrade._Force = Mathf.Lerp(_Upgrades[nLevelIndex1]._Force, _Upgrades[nLevelIndex2]._Force, fInterpolationLvl);
        m_CurrentUpgrade._LifeTime = Mathf.Lerp(_Upgrades[nLevelIndex1]._LifeTime, _Upgrades[nLevelIndex2]._LifeTime, fInterpolationLvl);
        m_fRangeSqr = m_CurrentUpgrade._Range * m_CurrentUpgrade._Range;
        // Squared like the range, so a force of 3 is stored as 9.
        m_fForce = m_CurrentUpgrade._Force * m_CurrentUpgrade._Force;
    }
    #endregion

    /// <summary>
    /// Sets range 10 (squared 100) and force 12 directly, leaving the lifetime untouched.
    /// </summary>
    public void SetDebugUpgrade()
    {
        m_fRangeSqr = 100f;
        m_fForce = 12f;
    }


    //----------------------------------------------------------------------------
    #region Public Methods

    public void Activate()
    {
        // Calling this while already active restarts the full lifetime.
        m_fLifeTime = m_CurrentUpgrade._LifeTime;
        enabled = true;

        if (m_COFxMagnetEnabled)
        {
            m_COFxMagnetEnabled.Play();
        }

        if (EventMagnetActivated != null)
            EventMagnetActivated();
    }

    //---------------------------------------------------------------------------
    public void Deactivate()
    {
        // Only an active magnet runs the deactivation and fires its event.
        if (m_fLifeTime > 0.0f)
        {
            EvDeactivated();
        }
    }

    #endregion

    //---------------------------------------------------------------------------
    void CheckBonusInRange()
    {
        // Walks backwards so that RemoveAt on destroyed entries does not skip items.
        for (int i = m_vBonusOnStage.Count - 1; i >= 0; --i)
        {
            // Unity's bool conversion is false for destroyed objects.
            if (m_vBonusOnStage[i])
            {
                if ((m_vBonusOnStage[i].Position - m_COTransform.position).sqrMagnitude <= m_fRangeSqr)
                    m_vBonusInRange.Add(m_vBonusOnStage[i]);
            }
            else
            {
                m_vBonusOnStage.RemoveAt(i);
            }   
        }
    }

    //---------------------------------------------------------------------------
    void UpdateBonusInRange()
    {
        if (m_vBonusInRange.Count > 0)
        {
            for (int i = m_vBonusInRange.Count - 1; i >= 0; --i)
            {
                // Bonuses whose collider is disabled are dropped for this frame.
                if (m_vBonusInRange[i] && m_vBonusInRange[i].collider.enabled)
                {
                    Vector3 vDir = m_COTransform.position - m_vBonusInRange[i].Position;
                    // The pull scales from full strength at the ship to zero at the range edge and
                    // is divided by the bonus mass. With range squared 16, distance 2 (squared 4),
                    // stored force 9 and mass 1, the factor is 0.75, so the bonus moves 6.75 units
                    // per second.
                    m_vBonusInRange[i].Position +=  vDir.normalized * (Mathf.Clamp01(1.0f - (vDir.sqrMagnitude / m_fRangeSqr)) * m_fForce * Time.deltaTime / m_vBonusInRange[i]._Mass);
                }
                else
                {
                    m_vBonusInRange.RemoveAt(i);
                }
            }
            // Cleared every frame because CheckBonusInRange rebuilds the list from scratch.
            m_vBonusInRange.Clear();
        }
        else if(m_fLifeTime <= 0.0f)
        {
            enabled = false;
        }

    }

    //---------------------------------------------------------------------------
    void EvDeactivated()
    {
        // Zeroing the lifetime makes IsActive false and stops Update's pulling.
        m_fLifeTime = 0.0f;
        m_vBonusInRange.Clear();

        if (m_COFxMagnetEnabled)
            m_COFxMagnetEnabled.Stop();
        if (EventMagnetDeactivated != null)
            EventMagnetDeactivated();
    }

    //---------------------------------------------------------------------------
    void EvCollectedMagnet(BonusMagnet coBonus)
    {
        Activate();
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// vector front = powrot przy double tap gdy wylaczone bronie || zejscie emp
    /// vector back = ticky normalne
    /// </summary>
    void EvWeaponsActivated(bool activated, bool emp)
    {
        // Turning weapons on activates the magnet. Turning them off deactivates it, unless the emp
        // flag is set, in which case it keeps running.
        if (activated)
            Activate();
        else if(!emp)
            Deactivate();
    }

    //--------------------------------------------------------------------------- 

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // The drawn radius is the square root of the stored squared range.
        Gizmos.DrawWireSphere(transform.position, Mathf.Sqrt(m_fRangeSqr));
    }
}
