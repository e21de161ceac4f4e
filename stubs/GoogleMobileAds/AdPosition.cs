// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api), AdPosition: where a banner sits.
namespace GoogleMobileAds.Api
{
	/// <summary>The screen edge a banner sits at.</summary>
	public enum AdPosition
	{
		Top
	}
}
