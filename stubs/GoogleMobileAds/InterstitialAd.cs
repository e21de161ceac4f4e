// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api), InterstitialAd: a full-screen ad.
// It loads at once (AdLoaded in the frame loop, after LoadAd); shown, it covers the game (the game
// gets OnApplicationPause true, then false when it closes) and must be loaded again.
using System;
using Common;

namespace GoogleMobileAds.Api
{
	/// <summary>A full-screen ad.</summary>
	public class InterstitialAd
	{
		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

		readonly string m_sAdUnitId;
		bool m_bLoaded;

		public InterstitialAd(string adUnitId)
		{
			m_sAdUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			PluginDispatcher.Post(delegate
			{
				m_bLoaded = true;
				if (AdLoaded != null)
				{
					AdLoaded(this, EventArgs.Empty);
				}
			});
		}

		public bool IsLoaded()
		{
			return m_bLoaded;
		}

		public void Show()
		{
			if (!m_bLoaded)
			{
				return;
			}
			m_bLoaded = false;
			PluginDispatcher.ShowFullScreen(delegate { });
		}

		public void Destroy()
		{
			m_bLoaded = false;
		}
	}
}
