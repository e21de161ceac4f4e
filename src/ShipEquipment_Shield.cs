/*
 * Holds the ship shield's energy value for the current upgrade level. SetUpgradeLvl clamps the
 * level to UpgradeManager._MaxUpgradeShieldLvl and interpolates between neighbouring _ShieldLevels
 * entries, one entry per _MaxUpgradeVal levels. Energy exposes the result and reads 1 until the
 * first call.
 */
using UnityEngine;

public class ShipEquipment_Shield : MonoBehaviour 
{
    [System.Serializable]
    public class ShieldLevel
    {
        public float _Energy = 1.0f;
    }

    public ShieldLevel[] _ShieldLevels;
    float m_fEnergy = 1.0f;



    //----------------------------------------------------------------------------
    #region Getters & Setters
    public float Energy
    {
        get { return m_fEnergy; }
    }

    #endregion

    //----------------------------------------------------------------------------
    #region Public Methods

    public void SetUpgradeLvl(int nUpgradeLvl)
    {
        int nMaxUpgradeVal = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
        int nMaxIndex = _ShieldLevels.Length-1;
        nUpgradeLvl = Mathf.Clamp(nUpgradeLvl, 0, UpgradeManager._MaxUpgradeShieldLvl);

        // With _MaxUpgradeVal 4, level 6 blends entries 1 and 2 at fraction 0.5. The second index
        // is clamped to the last entry.
        int nLevelIndex1 = nUpgradeLvl / nMaxUpgradeVal;
        int nLevelIndex2 = Mathf.Clamp(nLevelIndex1+1, 0, nMaxIndex);
        float fInterpolationLvl = (float)(nUpgradeLvl % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal) / (float)nMaxUpgradeVal;
        m_fEnergy = Mathf.Lerp(_ShieldLevels[nLevelIndex1]._Energy, _ShieldLevels[nLevelIndex2]._Energy, fInterpolationLvl);
    }

    #endregion
}
