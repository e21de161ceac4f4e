// Stand-in for the Prime31 Google In-App Billing plugin (Android), GoogleIAB: the store answers
// unpaid. Billing is supported; the inventory lists the asked products with a price and no
// purchases; a purchase fails as not paid; nothing is restored. Only a test, through
// TestSetPurchased, makes a product paid for. Answers come through GoogleIABManager's events in
// the frame loop, after the call.
using System.Collections.Generic;
using Common;

/// <summary>Calls into Google Play billing.</summary>
public static class GoogleIAB
{
	/// <summary>The price every product is listed at.</summary>
	const string PRICE = "$0.99";

	internal static readonly List<string> ms_vPaid = new List<string>();

	/// <summary>
	/// Test hook (nothing in the game or the start calls it): the account has paid for the
	/// product, so purchaseProduct of it succeeds and queryInventory lists it among the purchases,
	/// until it is consumed.
	/// </summary>
	public static void TestSetPurchased(string sku)
	{
		if (!ms_vPaid.Contains(sku))
		{
			ms_vPaid.Add(sku);
		}
	}

	/// <summary>Binds to the billing service; billing is supported.</summary>
	public static void init(string publicKey)
	{
		PluginDispatcher.Post(GoogleIABManager.FireBillingSupported);
	}

	/// <summary>Lists the products with their prices, and those of them the account owns.</summary>
	public static void queryInventory(string[] skus)
	{
		PluginDispatcher.Post(delegate
		{
			List<GooglePurchase> vPurchases = new List<GooglePurchase>();
			List<GoogleSkuInfo> vSkus = new List<GoogleSkuInfo>();
			foreach (string sku in skus)
			{
				vSkus.Add(new GoogleSkuInfo(sku, PRICE));
				if (ms_vPaid.Contains(sku))
				{
					vPurchases.Add(new GooglePurchase(sku));
				}
			}
			GoogleIABManager.FireQueryInventorySucceeded(vPurchases, vSkus);
		});
	}

	/// <summary>Buys the product: fails as not paid, unless a test set it paid.</summary>
	public static void purchaseProduct(string sku)
	{
		PluginDispatcher.Post(delegate
		{
			if (ms_vPaid.Contains(sku))
			{
				GooglePurchase purchase = new GooglePurchase(sku);
				GoogleIABManager.FirePurchaseCompleteAwaitingVerification(Prime31.Json.encode(purchase), string.Empty);
				GoogleIABManager.FirePurchaseSucceeded(purchase);
			}
			else
			{
				GoogleIABManager.FirePurchaseFailed("Purchase of " + sku + " failed: not paid (response: 1:User Canceled)");
			}
		});
	}

	/// <summary>Uses up an owned product.</summary>
	public static void consumeProduct(string sku)
	{
		PluginDispatcher.Post(delegate
		{
			if (ms_vPaid.Remove(sku))
			{
				GoogleIABManager.FireConsumePurchaseSucceeded(new GooglePurchase(sku));
			}
			else
			{
				GoogleIABManager.FireConsumePurchaseFailed("Consume of " + sku + " failed: item not owned (response: 8:Item not owned)");
			}
		});
	}
}
