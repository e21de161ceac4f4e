// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api), BannerView: a banner ad. It loads
// at once (AdLoaded in the frame loop, after LoadAd); Show, Hide, SetTranslationY (this game's build
// of the plugin moves the banner vertically by pixels) and Destroy change only its state, as nothing
// is drawn.
using System;
using Common;

namespace GoogleMobileAds.Api
{
	/// <summary>A banner ad view.</summary>
	public class BannerView
	{
		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

		readonly string m_sAdUnitId;
		bool m_bLoaded;
		bool m_bVisible = true;
		bool m_bDestroyed;
		float m_fTranslationY;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			m_sAdUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			PluginDispatcher.Post(delegate
			{
				if (m_bDestroyed)
				{
					return;
				}
				m_bLoaded = true;
				if (AdLoaded != null)
				{
					AdLoaded(this, EventArgs.Empty);
				}
			});
		}

		public void Show()
		{
			m_bVisible = true;
		}

		public void Hide()
		{
			m_bVisible = false;
		}

		public void SetTranslationY(float translationY)
		{
			m_fTranslationY = translationY;
		}

		public void Destroy()
		{
			m_bDestroyed = true;
			m_bLoaded = false;
			m_bVisible = false;
		}
	}
}
