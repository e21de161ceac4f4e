// Stand-in for the Prime31 Google In-App Billing plugin (Android), GoogleSkuInfo: a product as the
// store lists it, with its price.
/// <summary>A product of the store and its price text.</summary>
public class GoogleSkuInfo
{
	public string productId;
	public string price;

	internal GoogleSkuInfo(string productId, string price)
	{
		this.productId = productId;
		this.price = price;
	}
}
