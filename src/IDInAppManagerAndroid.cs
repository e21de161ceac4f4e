using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Android In-App Manager Class
/// </summary>
public class IDInAppManagerAndroid : IDInAppManager 
{
// PUBLIC MEMBERS

// PRIVATE MEMBERS	
	// Members
	private bool	m_bBillingSupported	= false;
	
// PUBLIC METHODS	
	#region Initialization
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		// Only the instance kept as the singleton listens to billing events, so callbacks are not
		// handled twice.
		if (TSingleton<IDInAppManager>.singleton == this)
		{
			// Listens to overall events
			GoogleIABManager.purchaseSucceededEvent += EvPurchaseSuccesfull;
		    GoogleIABManager.billingSupportedEvent += EvBillingSupported;
		    GoogleIABManager.billingNotSupportedEvent += EvBillingNotSupported;
		    GoogleIABManager.queryInventorySucceededEvent += EvQueryInventorySucceeded;
		    GoogleIABManager.queryInventoryFailedEvent += EvQueryInventoryFailed;
		    GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += EvPurchaseCompleteAwaitingVerification;
		    GoogleIABManager.purchaseFailedEvent += EvPurchaseFailed;
		    GoogleIABManager.consumePurchaseSucceededEvent += EvConsumePurchaseSucceeded;
		    GoogleIABManager.consumePurchaseFailedEvent += EvConsumePurchaseFailed;
		}
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected override void OnDestroy()
	{
		if (TSingleton<IDInAppManager>.singleton == this)
		{
			// Remove Event Listeners
			GoogleIABManager.purchaseSucceededEvent -= EvPurchaseSuccesfull;
		    GoogleIABManager.billingSupportedEvent -= EvBillingSupported;
		    GoogleIABManager.billingNotSupportedEvent -= EvBillingNotSupported;
		    GoogleIABManager.queryInventorySucceededEvent -= EvQueryInventorySucceeded;
		    GoogleIABManager.queryInventoryFailedEvent -= EvQueryInventoryFailed;
		    GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= EvPurchaseCompleteAwaitingVerification;
		    GoogleIABManager.purchaseFailedEvent -= EvPurchaseFailed;
		    GoogleIABManager.consumePurchaseSucceededEvent -= EvConsumePurchaseSucceeded;
		    GoogleIABManager.consumePurchaseFailedEvent -= EvConsumePurchaseFailed;
		}
		
		base.OnDestroy();
	}
	#endregion
	
	/// <summary>
	/// Purchase the specified product.
	/// </summary>
	/// <param name='strProductID'>Purchase Product ID</param>
	public override void PurchaseProduct(string strProductID)
	{
		// Check if there is a connection to the already binded service 
		if (IsShopReady() == true)
		{
            GoogleIAB.purchaseProduct(strProductID);
		}
	}

    public override bool IsShopReady()
    {
        // This becomes true only after billingSupportedEvent. Until then, purchases and restores
        // are ignored without any message.
        return m_bBillingSupported;
    }

	public override void RestoreCompletedTransactions(bool bSilent)
	{
		base.RestoreCompletedTransactions(bSilent);
		
		if (IsShopReady() == true)
		{
			// The state moves to Requesting here, to Retrieved on inventory success, and back to
			// Idle on failure so RequestProductData can retry. With no product IDs it stays
			// Requesting.
			m_ProductsListRetrieved = RequestProductsListState.Requesting;
			
			string[] vIds	= GetAllInAppsID();
			
			if (vIds != null && vIds.Length > 0)
			{
				GoogleIAB.queryInventory(vIds);
			}
		}
	}
		
	public override void RequestProductData()
	{
		// The Idle check stops a second query from starting while one is pending or after products
		// have been retrieved.
		if (IsShopReady() == true && m_ProductsListRetrieved == RequestProductsListState.Idle)
		{
			base.RequestProductData();
			RestoreCompletedTransactions(true);
		}
	}

// PRIVATE METHODS
	#region Platform API callbacks
	/// <summary>
	/// Handle a succesfull pay operation
    /// 
    /// Delegate function which listens to 'purchaseSucceededEvent' event
	/// </summary>
	/// <param name="purchase">Purchase.</param>
	private void EvPurchaseSuccesfull(GooglePurchase purchase)
	{
		// Consumables are credited only in EvConsumePurchaseSucceeded, so a failed consume grants
		// nothing. Non-consumables are credited immediately.
		if (IsConsumable(purchase.productId) == true)
		{
			// Consume Purchase.
			GoogleIAB.consumeProduct(purchase.productId);
			
		} else {
			// InApp successfully processed. Non consumable
			FireEventPurchaseSuccesfull(purchase.productId);
		}
	}

    /// <summary>
    /// Called when Billing V3 Is Supported
    /// 
    /// Delegate function which listens to 'billingSupportedEvent' event
    /// </summary>
    private void EvBillingSupported()
    {
		// Set before restoring, because RestoreCompletedTransactions checks IsShopReady.
		m_bBillingSupported	= true;
		
		// Restore Completed transactions
		RestoreCompletedTransactions(true);
    }

    /// <summary>
    /// Called when Billing V3 not supported
    /// 
    /// Delegate function which listens to 'billingNotSupportedEvent' event
    /// </summary>
    /// <param name="error">Error.</param>
    void EvBillingNotSupported(string error)
    {
		m_bBillingSupported	= false;
    }

    /// <summary>
    /// Called when Query Inventory is executed succesfully
    /// 
    /// Delegate function which listens to 'queryInventorySucceededEvent' event
    /// </summary>
    /// <param name="purchases">Purchases.</param>
    /// <param name="skus">Skus.</param>
    private void EvQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        // Received purchases restore listen both consumable and non consumable
        m_ProductsListRetrieved = RequestProductsListState.Retrieved;
		
		// Prices are copied only for product IDs already in m_vInAppsDictionary. Other SKUs are
		// ignored.
		foreach (GoogleSkuInfo eachItem in skus)
		{
			if (m_vInAppsDictionary.ContainsKey(eachItem.productId) == true)
			{   
				m_vInAppsDictionary[eachItem.productId]._Price = eachItem.price;
			}
		}
		
		// A silent restore only refreshes prices. Owned purchases are neither consumed nor
		// credited, and no toast is shown.
		if (m_bSilentRestore == false)
		{
			foreach (GooglePurchase eachItem in purchases)
			{
				if (IsConsumable(eachItem.productId) == true)
				{
					// Consume Purchase to recover all Product
					GoogleIAB.consumeProduct(eachItem.productId);
					
				} else {
					// InApp successfully processed. Non consumable
					FireEventPurchaseSuccesfull(eachItem.productId);
				}
			}
			
			// Display a message explaining what the user has Paid
			EtceteraAndroid.showToast("Restore Purchases succeeded.", true);
		}
    }

    /// <summary>
    /// Failed to Query Inventory
    /// 
    /// Delegate function which listens to 'queryInventoryFailedEvent' event
    /// </summary>
    /// <param name="error">Error.</param>
    private void EvQueryInventoryFailed(string error)
    {
		m_ProductsListRetrieved = RequestProductsListState.Idle;
		
		if (m_bSilentRestore == false)
		{
			EtceteraAndroid.showToast("Restore Purchases failed.\nPlease try again later.", true);
		}
    }

    /// <summary>
    /// Delegate function which listens to 'purchaseCompleteAwaitingVerificationEvent' event
    /// </summary>
    /// <param name="purchaseData">Purchase data.</param>
    /// <param name="signature">Signature.</param>
    private void EvPurchaseCompleteAwaitingVerification(string purchaseData, string signature)
    {
    }

    /// <summary>
    /// Handle a failed pay operation
    /// 
    /// Delegate function which listens to 'purchaseFailedEvent' event
    /// </summary>
    /// <param name="error">Error.</param>
    private void EvPurchaseFailed(string error)
    {
		// Matches on the error text. Any other failure shows nothing.
		if (error.Contains("Item Already Owned") == true)
		{
			// Display a message explaining what the user has Paid
			EtceteraAndroid.showToast("Item already owned. Try to restore transactions.", true);
		}
    }

    /// <summary>
    /// Delegate function which listens to 'consumePurchaseSucceededEvent' event
    /// </summary>
    /// <param name="purchase">Purchase.</param>
    private void EvConsumePurchaseSucceeded(GooglePurchase purchase)
    {
		// This is where a consumed purchase is credited, both for new purchases and for
		// consumables found during a restore.
		FireEventPurchaseSuccesfull(purchase.productId);
    }

    /// <summary>
    /// Delegate function which listens to 'consumePurchaseFailedEvent' event
    /// </summary>
    /// <param name="error">Error.</param>
    private void EvConsumePurchaseFailed(string error)
    {
    }	
	#endregion
}
