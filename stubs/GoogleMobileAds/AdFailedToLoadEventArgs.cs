// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api), AdFailedToLoadEventArgs: why an
// ad did not load.
using System;

namespace GoogleMobileAds.Api
{
	/// <summary>The reason an ad failed to load.</summary>
	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}
}
