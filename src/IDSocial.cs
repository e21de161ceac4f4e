using UnityEngine;
using System;

/// <summary>
/// The player's identity on the social services: the ID the player's friends know them by. Reached
/// through the static singleton, made at first use.
/// </summary>
public class IDSocial
{
	private static IDSocial ms_Singleton;

	public static IDSocial singleton
	{
		get
		{
			if (ms_Singleton == null)
			{
				ms_Singleton = new IDSocial();
			}
			return ms_Singleton;
		}
	}

	/// <summary>
	/// The Facebook ID while signed in to Facebook, else the Play Games ID while signed in there,
	/// else empty.
	/// </summary>
	public string ID()
	{
		if (IDFacebookWrapper.IsLoggedIn && !string.IsNullOrEmpty(TSingleton<IDFacebookWrapper>.singleton.PlayerID))
		{
			return TSingleton<IDFacebookWrapper>.singleton.PlayerID;
		}

		if (TSingleton<IDGameCenterWrapper>.singleton.IsLoggedIn)
		{
			return TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier;
		}

		return string.Empty;
	}
}
