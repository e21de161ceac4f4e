using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Sends a command with its JSON data to the game's server through WWW and calls back with
/// (success, answer text). The request is a GET of SERVER_URL + command with the JSON in the
/// "json" query field. The host below is a placeholder (".invalid" never resolves); the WWW
/// stand-in's server redirect points it at this machine. Without a server the WWW ends with an
/// error and the callback gets (false, error).
/// </summary>
public class NetTransporter : TSingleton<NetTransporter>
{
	public const string SERVER_URL = "http://game-server.invalid/api/";

	protected override void Awake()
	{
		base.Awake();
		// Requests still running keep their coroutine across level loads.
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// onDone may be null for commands whose answer nobody reads.
	/// </summary>
	public static void SendData(string strCommand, string strJson, Action<bool, string> onDone)
	{
		TSingleton<NetTransporter>.singleton.StartCoroutine(TSingleton<NetTransporter>.singleton.SendRequest(strCommand, strJson, onDone));
	}

	private IEnumerator SendRequest(string strCommand, string strJson, Action<bool, string> onDone)
	{
		string strUrl = SERVER_URL + strCommand + "?json=" + Uri.EscapeDataString(strJson != null ? strJson : string.Empty);

		WWW www = new WWW(strUrl);
		yield return www;

		bool bSuccess = string.IsNullOrEmpty(www.error);

		if (!bSuccess)
		{
			IDebug.log("NetTransporter: " + strCommand + " failed: " + www.error);
		}

		if (onDone != null)
		{
			onDone(bSuccess, bSuccess ? www.text : www.error);
		}
	}
}
