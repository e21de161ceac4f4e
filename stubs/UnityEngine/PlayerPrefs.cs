// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, the typed key-value store of the game's
// settings and progress, kept in a file (PlayerPrefs.json) in the data folder. As in Unity, changes are
// written on Save and when the player closes (UnityHost.Reset, a new DataFolder, the process's exit),
// and read back from the file at the next start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>Saved settings: an int, float or string under each key.</summary>
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";

		/// <summary>One stored value: its type ("int", "float", "string") and its text.</summary>
		sealed class Entry
		{
			public string Type { get; set; }
			public string Value { get; set; }
		}

		static Dictionary<string, Entry> ms_Prefs;
		static bool ms_bDirty;
		static readonly JsonSerializerOptions ms_JsonOptions = new JsonSerializerOptions { WriteIndented = true };

		static string FilePath { get { return Path.Combine(UnityHost.DataFolder, FileName); } }

		static Dictionary<string, Entry> Prefs
		{
			get
			{
				if (ms_Prefs == null) Load();
				return ms_Prefs;
			}
		}

		public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string sValue = Get(key, "int");
			return sValue != null ? int.Parse(sValue, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			string sValue = Get(key, "float");
			return sValue != null ? float.Parse(sValue, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			return Get(key, "string") ?? defaultValue;
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Prefs.Remove(key)) ms_bDirty = true;
		}

		public static void DeleteAll()
		{
			Prefs.Clear();
			ms_bDirty = true;
		}

		/// <summary>Writes the changes to the file now.</summary>
		public static void Save()
		{
			ms_bDirty = true;
			Flush();
		}

		static void Set(string key, string sType, string sValue)
		{
			Prefs[key] = new Entry { Type = sType, Value = sValue };
			ms_bDirty = true;
		}

		/// <summary>The stored text if the key holds a value of that type (Unity answers the default otherwise).</summary>
		static string Get(string key, string sType)
		{
			Entry e;
			return Prefs.TryGetValue(key, out e) && e.Type == sType ? e.Value : null;
		}

		static PlayerPrefs()
		{
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => Flush();
		}

		/// <summary>Writes unsaved changes into the data folder's file (as the player does when it closes).</summary>
		internal static void Flush()
		{
			if (!ms_bDirty || ms_Prefs == null) return;
			ms_bDirty = false;
			Directory.CreateDirectory(UnityHost.DataFolder);
			string sTmp = FilePath + ".tmp";
			File.WriteAllText(sTmp, JsonSerializer.Serialize(ms_Prefs, ms_JsonOptions));
			File.Move(sTmp, FilePath, true);
		}

		/// <summary>Reads the file in the data folder (none: an empty store).</summary>
		internal static void Load()
		{
			ms_Prefs = new Dictionary<string, Entry>();
			ms_bDirty = false;
			if (!File.Exists(FilePath)) return;
			try
			{
				Dictionary<string, Entry> loaded = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(FilePath));
				if (loaded != null) ms_Prefs = loaded;
			}
			catch (JsonException ex)
			{
				Debug.LogError("PlayerPrefs: cannot read " + FilePath + ": " + ex.Message);
			}
		}
	}
}
