// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api), AdRequest: what an ad load asks
// for, made with its Builder.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
	/// <summary>An ad request.</summary>
	public class AdRequest
	{
		readonly List<string> m_vTestDevices;

		AdRequest(List<string> vTestDevices)
		{
			m_vTestDevices = vTestDevices;
		}

		/// <summary>Builds an AdRequest.</summary>
		public class Builder
		{
			readonly List<string> m_vTestDevices = new List<string>();

			public Builder AddTestDevice(string deviceId)
			{
				m_vTestDevices.Add(deviceId);
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest(new List<string>(m_vTestDevices));
			}
		}
	}
}
