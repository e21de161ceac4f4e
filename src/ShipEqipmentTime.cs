/*
 * Computes upgrade durations per level for a piece of ship equipment. It blends neighbouring
 * _LvlUpgradeTime entries with the same shift-by-one, clamping and linear interpolation used for
 * prices, and rounds the result to a whole number.
 */
using UnityEngine;

public class ShipEqipmentTime : MonoBehaviour 
{
    public int _ActivationTime;
    public int[] _LvlUpgradeTime;
	public int _ActivationGetNow = 1;

	public int LvlUpgradeTime(int nIndex)
	{
		int time = 0;
		int nMaxUpgradeVal = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
		
		int nMaxIndex = _LvlUpgradeTime.Length-1;
		// Because of the shift, index 0 already yields one step past the first entry, at fraction
		// 1/_MaxUpgradeVal.
		nIndex = Mathf.Clamp(nIndex + 1, 0, nMaxIndex * nMaxUpgradeVal);
		
		int nLvlIndex1 = nIndex / nMaxUpgradeVal;
		int nLvlIndex2 = Mathf.Clamp(nLvlIndex1+1, 0, nMaxIndex);
		
		int nInterpolationIndex = nIndex % nMaxUpgradeVal;
		float fInterpolationLvl = Mathf.Clamp01((float)nInterpolationIndex / nMaxUpgradeVal);
		time = Mathf.RoundToInt(Mathf.Lerp(_LvlUpgradeTime[nLvlIndex1],_LvlUpgradeTime[nLvlIndex2], fInterpolationLvl));
		
		return time;
	}
	
}
