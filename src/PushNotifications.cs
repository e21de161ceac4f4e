using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Push notifications: registers the player with the game's server for pushes, as the player
/// allows them in the social dialog. The object stays across levels and is reached through the
/// static singleton (null when no scene holds one).
/// </summary>
public class PushNotifications : TSceneSingleton<PushNotifications>
{

	public void Register()
	{
		Dictionary<string, object> vData = new Dictionary<string, object>();
		vData.Add("uid", IDSocial.singleton.ID());
		vData.Add("device", SystemInfo.deviceName);
		NetTransporter.SendData("register_push", Prime31.Json.encode(vData), null);
	}
}
