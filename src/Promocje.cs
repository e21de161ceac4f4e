using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Promotions from the server: the upgrades sold at a discount (by name) and the VIP stage. The
/// object stays across levels and is reached through the static singleton (null when no scene
/// holds one). The promotions are downloaded at start and on every resume; a failed download keeps
/// what is known (nothing at first).
/// Answer of "get_promo": {"vip": stage number or 0, "discounts": "Name1,Name2"}.
/// </summary>
public class Promocje : TSceneSingleton<Promocje>
{

	private List<string> m_vDiscounts = new List<string>();
	private int m_nVipStage;

	public bool IsAnyDiscountAvailable
	{
		get { return m_vDiscounts.Count > 0; }
	}

	void Start()
	{
		DownloadPromotions();
	}

	void OnApplicationPause(bool bPause)
	{
		if (!bPause)
		{
			DownloadPromotions();
		}
	}

	public bool IsDiscountAvailable(string strName)
	{
		return m_vDiscounts.Contains(strName);
	}

	public bool isVipAvailable()
	{
		return m_nVipStage > 0;
	}

	/// <summary>
	/// The VIP stage's number, 1-based; 0 when there is none.
	/// </summary>
	public int getVipStage()
	{
		return m_nVipStage;
	}

	private void DownloadPromotions()
	{
		NetTransporter.SendData("get_promo", "{}", EvDownloadPromotionsCompleted);
	}

	private void EvDownloadPromotionsCompleted(bool bSuccess, string strJson)
	{
		if (!bSuccess)
		{
			return;
		}

		Dictionary<string, object> vData = null;
		try
		{
			vData = Prime31.Json.decode<Dictionary<string, object>>(strJson);
		}
		catch (Exception)
		{
		}

		if (vData == null)
		{
			return;
		}

		m_nVipStage = 0;
		if (vData.ContainsKey("vip") && vData["vip"] != null)
		{
			float fVip = 0f;
			float.TryParse(Convert.ToString(vData["vip"], CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out fVip);
			m_nVipStage = (int)fVip;
		}

		m_vDiscounts.Clear();
		if (vData.ContainsKey("discounts") && vData["discounts"] != null)
		{
			string[] vNames = Convert.ToString(vData["discounts"], CultureInfo.InvariantCulture).Split(',');
			for (int i = 0; i < vNames.Length; i++)
			{
				string strName = vNames[i].Trim();
				if (strName.Length > 0)
				{
					m_vDiscounts.Add(strName);
				}
			}
		}
	}
}
