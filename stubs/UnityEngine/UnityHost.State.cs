// Stand-in for the Unity engine (UnityEngine): the host's side of the device services: the data
// folder (persistentDataPath, where PlayerPrefs are kept), the input, screen and network state the
// host sets, and whether the game asked to quit.
using System;
using System.IO;

namespace UnityEngine
{
	public static partial class UnityHost
	{
		static string ms_sDataFolder = Path.Combine(Path.GetTempPath(), "UnityStubData");

		/// <summary>Application.persistentDataPath; PlayerPrefs are saved in it. Setting it loads the prefs kept there.</summary>
		public static string DataFolder
		{
			get { return ms_sDataFolder; }
			set
			{
				PlayerPrefs.Flush();
				ms_sDataFolder = value;
				PlayerPrefs.Load();
			}
		}

		/// <summary>Holds (true) or releases (false) a key; GetKeyDown/Up see the change in the next frame.</summary>
		public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }

		/// <summary>Holds or releases mouse button 0 (left), 1 (right) or 2 (middle).</summary>
		public static void SetMouseButton(int button, bool down) { Input.SetMouseButton(button, down); }

		/// <summary>The mouse position in pixels (origin bottom left).</summary>
		public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }

		/// <summary>The fingers now on the screen (fingerId and position are read; phases are worked out frame by frame).</summary>
		public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }

		/// <summary>What Input.GetAxis(name) returns.</summary>
		public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }

		/// <summary>What Input.acceleration returns.</summary>
		public static void SetAcceleration(Vector3 acceleration) { Input.acceleration = acceleration; }

		/// <summary>The screen's size in pixels and its dots per inch.</summary>
		public static void SetScreenSize(int w, int h, float dpi) { Screen.SetSize(w, h, dpi); }

		/// <summary>What Application.internetReachability returns.</summary>
		public static void SetInternetReachability(NetworkReachability reachability) { Application.internetReachability = reachability; }

		/// <summary>True once the game has called Application.Quit.</summary>
		public static bool QuitRequested { get { return Application.m_bQuitRequested; } }

		/// <summary>Input, screen and application state back to a fresh start; PlayerPrefs saved as the player
		/// closes, then read again from the data folder as at a new start.</summary>
		internal static void ResetState()
		{
			Input.Reset();
			Screen.Reset();
			Application.Reset();
			PlayerPrefs.Flush();
			PlayerPrefs.Load();
		}
	}
}
