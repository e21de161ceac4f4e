// Stand-in for the Prime31 Google In-App Billing plugin (Android), GooglePurchase: a product the
// account bought.
/// <summary>A purchase of one product.</summary>
public class GooglePurchase
{
	public string productId;

	internal GooglePurchase(string productId)
	{
		this.productId = productId;
	}
}
