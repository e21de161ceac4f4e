// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api), AdSize: the size of a banner.
namespace GoogleMobileAds.Api
{
	/// <summary>A banner size; SmartBanner spans the screen's width.</summary>
	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();

		AdSize()
		{
		}
	}
}
