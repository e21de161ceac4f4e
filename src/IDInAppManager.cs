/*
 * Holds the in-app product catalog set in the inspector and answers lookups on it, while purchase,
 * restore and product-list requests are virtual hooks. Start copies _InApps into a dictionary
 * keyed by product id, which GetInAppPrice reads; the other lookups scan _InApps directly. The
 * base PurchaseProduct raises the static success event at once, and IsShopReady always returns
 * false.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Prime31;

public class IDInAppManager : TSingleton<IDInAppManager>
{
	[Serializable]
	public class InAppData
	{
		public		string		_InAppID;
		public		bool		_Consumable;
		public		string		_Price;
	}

	public		InAppData[]	_InApps;


	public enum RequestProductsListState
	{
		Idle,
		Requesting,
		Retrieved
	}


	//#region events
	// This event is called when the store completes a transaction. The product id is included in the event data.
	public static event Action<string> EventPurchaseSuccesfull;
	public static event Action<string> EventPurchaseRevoked;
	//#endregion

	//#region members
	public static bool HasRestoredTransactions
	{
		get
		{
			// A missing key reads as 0, so the flag is false until it has been set.
			int nRestoredTransactions = PlayerPrefs.GetInt("RestoredTransactions", 0);
			return nRestoredTransactions == 1 ? true : false;
		}
		set
		{
			int nRestoredTransactions = value == true ? 1 : 0;
			PlayerPrefs.SetInt("RestoredTransactions", nRestoredTransactions);
		}
	}

	protected Dictionary< string, InAppData >	m_vInAppsDictionary = new Dictionary< string, InAppData >();

	protected bool						m_bRestoringTransactions;
	protected bool						m_bSilentRestore;

	protected RequestProductsListState	m_ProductsListRetrieved = RequestProductsListState.Idle;
	public bool		ProductsListRetrieved
	{
		get
		{
			return m_ProductsListRetrieved == RequestProductsListState.Retrieved;
		}
	}

	//#endregion

	//#region mono
	protected override void Awake()
	{
		base.Awake();
	}

	void Start()
	{
		// Each _InAppID must be unique, because Dictionary.Add throws on a duplicate and the
		// dictionary would then stop filling midway.
		for(int i=0; i<_InApps.Length; ++i)
		{
			m_vInAppsDictionary.Add(_InApps[i]._InAppID, _InApps[i]);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	//#endregion

	//#region public
	public virtual void PurchaseProduct(string strProductID)
	{
		FireEventPurchaseSuccesfull(strProductID);
	}

	public virtual bool IsShopReady()
	{
		return false;
	}

	public virtual void RestoreCompletedTransactions( bool bSilent = false )
	{
        m_bSilentRestore = bSilent;
	}

	public virtual void RequestProductData()
	{
		// Only marks the request as running; ProductsListRetrieved stays false until the state
		// becomes Retrieved.
		m_ProductsListRetrieved = RequestProductsListState.Requesting;
	}


	public bool IsConsumable(string strProductID)
	{
		bool bIsConsumable = false;

		foreach(InAppData data in _InApps)
		{
			// This is a substring match, not equality. The first entry in array order whose id
			// contains strProductID wins, so "coins" matches "coins_100". An id with no match
			// gives false.
			if(data._InAppID.Contains(strProductID))
			{
				bIsConsumable = data._Consumable;
				break;
			}
		}

		return bIsConsumable;
	}

	public InAppData[]	GetInAppsData(bool bConsumable)
	{
		List< InAppData > vInApps = new List< InAppData >();

		for(int i=0; i<_InApps.Length; ++i)
		{
			if(_InApps[i]._Consumable == bConsumable)
			{
				vInApps.Add(_InApps[i]);
			}
		}

		return vInApps.ToArray();
	}

	public string[]	GetInAppsID(bool bConsumable)
	{
		List< string > vInApps = new List< string >();

		for(int i=0; i<_InApps.Length; ++i)
		{
			if(_InApps[i]._Consumable == bConsumable)
			{
				vInApps.Add(_InApps[i]._InAppID);
			}
		}

		return vInApps.ToArray();
	}

	public string[]  GetAllInAppsID()
	{
		string[] vInAppsID = new string[_InApps.Length];
		for(int i=0; i<_InApps.Length; ++i)
		{
			vInAppsID[i] = _InApps[i]._InAppID;
		}

		return vInAppsID;
	}


	public string GetInAppPrice(string strProductID)
	{
		string strInAppPrice = string.Empty;
		// An unknown id gives an empty string. So does any id asked for before Start has filled
		// the dictionary.
		if(m_vInAppsDictionary.ContainsKey(strProductID))
		{
			strInAppPrice = m_vInAppsDictionary[strProductID]._Price;
		}

		return strInAppPrice;
	}
	//#endregion

	//#region Event Firing

	protected virtual void FireEventPurchaseSuccesfull(string strProductID)
	{
		// The null check keeps the call from throwing when nothing has subscribed.
		if(EventPurchaseSuccesfull != null)
		{
			EventPurchaseSuccesfull(strProductID);
		}
	}

	protected virtual void FireEventPurchaseRevoked(string strProductID)
	{
		if(EventPurchaseRevoked != null)
		{
			EventPurchaseRevoked(strProductID);
		}
	}

	//#region Log
	[System.Diagnostics.Conditional("ENABLE_LOGS")]
	protected void Log(string msg)
	{
		// Calls to Log are removed at compile time unless ENABLE_LOGS is defined, as the
		// Conditional attribute requires.
		Debug.Log("ID IAB<" + this.GetType() + ">: " +msg);
	}
	//#endregion
	//#endregion
}
