/*
 * Supplies the activation price and per-level upgrade prices for one piece of ship equipment. The
 * indexer first checks for a custom price stored through its setter. If there is none, it blends
 * between neighbouring _LvlUpgradePrice entries, or reads the entry directly when
 * _InterpolateValues is off. It then halves the result whenever Promocje reports a discount for
 * this object's name.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipEqipmentPrice : MonoBehaviour {

    [System.Serializable]
    public class ShipEquipmentCost
    {
        public int _Price;
        public int _Time;
        public int _GetNow;
    }


    public int _ActivationPrice;
    public int[] _LvlUpgradePrice;
    public bool _InterpolateValues = true;

    /// <summary>
    /// Overrides written through the indexer setter. They take precedence over the table, and like
    /// table prices they are still halved under a discount.
    /// </summary>
    Dictionary<int, int> m_CustomPricesDictionary = new Dictionary<int, int>();

    public int this[int nIndex]
    {
        get
        {
            int nPrice = 0;

            if (m_CustomPricesDictionary.ContainsKey(nIndex))
            {
                nPrice = m_CustomPricesDictionary[nIndex];
            }
            else if (_InterpolateValues)
            {
                int nMaxUpgradeVal = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;

                int nMaxIndex = _LvlUpgradePrice.Length - 1;
                // The index is shifted up by one and capped so the last table entry is the
                // ceiling. With _MaxUpgradeVal 5 and prices [10,20,40,80], index 6 becomes 7,
                // which gives entries 1 and 2 at fraction 2/5 and a price of round(20 + 0.4*20) =
                // 28; any index from 14 up yields 80.
                nIndex = Mathf.Clamp(nIndex + 1, 0, nMaxIndex * nMaxUpgradeVal);

                int nLvlIndex1 = nIndex / nMaxUpgradeVal;
                int nLvlIndex2 = Mathf.Clamp(nLvlIndex1 + 1, 0, nMaxIndex);

                int nInterpolationIndex = nIndex % nMaxUpgradeVal;
                float fInterpolationLvl = Mathf.Clamp01((float)nInterpolationIndex / nMaxUpgradeVal);
                nPrice = Mathf.RoundToInt(Mathf.Lerp(_LvlUpgradePrice[nLvlIndex1], _LvlUpgradePrice[nLvlIndex2], fInterpolationLvl));
            }
            else
            {
                // Without interpolation the index is used as given, so it must already lie within
                // the array.
                nPrice = _LvlUpgradePrice[nIndex];
            }

            // Integer division, so an odd price rounds down: 25 becomes 12.
            return Promocje.singleton != null && Promocje.singleton.IsDiscountAvailable(name) ? nPrice / 2 : nPrice;
        }

        set
        {
            if (m_CustomPricesDictionary.ContainsKey(nIndex))
            {
                m_CustomPricesDictionary[nIndex] = value;
            }
            else
            {
                m_CustomPricesDictionary.Add(nIndex, value);
            }
        }
    }

	public bool IsDiscountAvailable{
		get{
			return Promocje.singleton != null && Promocje.singleton.IsDiscountAvailable(name);
		}
	}

    public int ActivationPrice{
        get { return _ActivationPrice; }
    }
}
