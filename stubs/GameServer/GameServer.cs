// Stand-in for the game's own server, which NetTransporter asks with a GET of /api/<command>?json=<JSON>
// (the WWW stand-in sends it here through UNITY_STUB_SERVER). Each command is answered as its caller
// reads it: the switches, the promotions and the tournament's level from the data file, the
// tournament's phase and time passed from this machine's clock and the file's schedule; the rest from
// what it was sent, kept in memory for the run (the best score per leaderboard and player, the news
// per addressee until handed over, aliases, Play Games to Facebook links, stats, counters, push
// registrations). GET /api/dump gives everything kept; unknown commands get an empty list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

/// <summary>
/// The game's server on 127.0.0.1: Start(port) serves on a thread of its own until Stop(); each request
/// is printed on the console.
/// </summary>
public sealed class GameServer
{
	static readonly JsonSerializerOptions ms_Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	readonly JsonObject m_Data;
	readonly JsonObject m_Kept = new JsonObject
	{
		["scores"] = new JsonObject(), ["news"] = new JsonObject(), ["aliases"] = new JsonObject(),
		["ggs2fb"] = new JsonObject(), ["stats"] = new JsonArray(), ["push"] = new JsonObject(), ["counters"] = new JsonObject()
	};
	HttpListener m_Listener;

	/// <summary>sDataPath: the data file, {"config": {...}, "promo": {...}, "tournament": {"level", "start", "length", "break"}}.</summary>
	public GameServer(string sDataPath)
	{
		m_Data = JsonNode.Parse(File.ReadAllText(sDataPath)).AsObject();
	}

	public void Start(int nPort)
	{
		m_Listener = new HttpListener();
		m_Listener.Prefixes.Add("http://127.0.0.1:" + nPort + "/");
		m_Listener.Start();
		new Thread(Serve) { IsBackground = true }.Start(m_Listener);
	}

	public void Stop()
	{
		m_Listener.Close();
	}

	void Serve(object oListener)
	{
		HttpListener listener = (HttpListener)oListener;
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				return; // stopped
			}
			string sUrl = context.Request.RawUrl;
			string sPath = sUrl.Split('?')[0];
			string sCommand = sPath.Substring(sPath.LastIndexOf('/') + 1);
			string sJson = null;
			foreach (string sField in (sUrl.Length > sPath.Length ? sUrl.Substring(sPath.Length + 1) : "").Split('&'))
			{
				if (sField.StartsWith("json=")) sJson = Uri.UnescapeDataString(sField.Substring(5));
			}
			Console.WriteLine(sCommand + " " + sJson);
			string sAnswer;
			try
			{
				lock (m_Kept) sAnswer = Answer(sCommand, string.IsNullOrEmpty(sJson) ? null : JsonNode.Parse(sJson));
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 400;
				sAnswer = ex.Message;
			}
			byte[] body = Encoding.UTF8.GetBytes(sAnswer);
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	/// <summary>The answer to one command, in the format its caller in the game reads.</summary>
	string Answer(string sCommand, JsonNode data)
	{
		switch (sCommand)
		{
			case "get_config": return m_Data["config"].ToJsonString(ms_Options);
			case "get_promo": return m_Data["promo"].ToJsonString(ms_Options);
			case "get_tournament": return Tournament(DateTimeOffset.UtcNow);
			case "dump": return m_Kept.ToJsonString(ms_Options);
			case "report_score":
			{
				// The player's best on the leaderboard: {"lb", "id", "score"}.
				JsonObject vBoard = Table(Kept("scores"), (string)data["lb"]);
				string sId = (string)data["id"];
				long nScore = (long)data["score"];
				if (vBoard[sId] == null || (long)vBoard[sId] < nScore) vBoard[sId] = nScore;
				return "{}";
			}
			case "get_score":
			{
				// {"lb", "ids": the JSON text of a list of ids} -> [{"id", "val"}] for the ids with a score.
				JsonObject vBoard = Table(Kept("scores"), (string)data["lb"]);
				JsonArray vScores = new JsonArray();
				foreach (JsonNode id in Ids(data["ids"]))
				{
					if (vBoard[(string)id] != null) vScores.Add(new JsonObject { ["id"] = (string)id, ["val"] = (long)vBoard[(string)id] });
				}
				return vScores.ToJsonString(ms_Options);
			}
			case "send_news":
			{
				// {"news:<friendId>:<uid>": encoded cNewsData}, kept under its key.
				foreach (KeyValuePair<string, JsonNode> item in data.AsObject()) Kept("news")[item.Key] = (string)item.Value;
				return "{}";
			}
			case "get_news":
			{
				// {"uid"} -> the encoded items addressed to uid, handed over once.
				string sPrefix = "news:" + (string)data["uid"] + ":";
				JsonArray vItems = new JsonArray();
				foreach (KeyValuePair<string, JsonNode> item in new List<KeyValuePair<string, JsonNode>>(Kept("news")))
				{
					if (!item.Key.StartsWith(sPrefix)) continue;
					vItems.Add((string)item.Value);
					Kept("news").Remove(item.Key);
				}
				return vItems.ToJsonString(ms_Options);
			}
			case "send_ggsalias": Kept("aliases")[(string)data["id"]] = (string)data["alias"]; return "{}";
			case "get_ggsalias": return Lookup(Kept("aliases"), data);
			case "send_ggs2fb": Kept("ggs2fb")[(string)data["gc"]] = (string)data["fb"]; return "{}";
			case "get_ggs2fb": return Lookup(Kept("ggs2fb"), data);
			case "send_stats": m_Kept["stats"].AsArray().Add(data); return "{}";
			case "register_push": Kept("push")[(string)data["uid"]] = (string)data["device"]; return "{}";
			case "counter_inc":
			case "counter_dec":
			{
				JsonObject vCounters = Kept("counters");
				string sKey = (string)data["key"];
				vCounters[sKey] = (vCounters[sKey] != null ? (long)vCounters[sKey] : 0) + (sCommand == "counter_inc" ? 1 : -1);
				return "{}";
			}
			default: return "[]";
		}
	}

	/// <summary>
	/// The tournament at the time: from "start", a tournament of "length" seconds and a break of "break"
	/// seconds follow each other; the answer is the current phase with its time passed and its length.
	/// </summary>
	string Tournament(DateTimeOffset now)
	{
		JsonNode schedule = m_Data["tournament"];
		double fLength = (double)schedule["length"];
		double fCycle = fLength + (double)schedule["break"];
		double fIn = (now - DateTimeOffset.Parse((string)schedule["start"], CultureInfo.InvariantCulture)).TotalSeconds % fCycle;
		if (fIn < 0) fIn += fCycle;
		bool bActive = fIn < fLength;
		return new JsonObject
		{
			["level"] = (int)schedule["level"], ["active"] = bActive ? 1 : 0,
			["elapsed"] = Math.Round(bActive ? fIn : fIn - fLength, 3), ["duration"] = bActive ? fLength : fCycle - fLength
		}.ToJsonString(ms_Options);
	}

	JsonObject Kept(string sName)
	{
		return m_Kept[sName].AsObject();
	}

	static JsonObject Table(JsonObject vParent, string sKey)
	{
		if (vParent[sKey] == null) vParent[sKey] = new JsonObject();
		return vParent[sKey].AsObject();
	}

	/// <summary>A list of ids, sent as a list or as the JSON text of one.</summary>
	static JsonArray Ids(JsonNode ids)
	{
		return (ids is JsonValue ? JsonNode.Parse((string)ids) : ids).AsArray();
	}

	/// <summary>The kept value of each id of the list that has one: {id: value}.</summary>
	static string Lookup(JsonObject vTable, JsonNode ids)
	{
		JsonObject vFound = new JsonObject();
		foreach (JsonNode id in Ids(ids))
		{
			if (vTable[(string)id] != null) vFound[(string)id] = (string)vTable[(string)id];
		}
		return vFound.ToJsonString(ms_Options);
	}
}
