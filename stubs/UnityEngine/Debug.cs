// Stand-in for the Unity engine (UnityEngine): Debug, the game's log, written to the console.
using System;

namespace UnityEngine
{
	/// <summary>Log lines to the console (warnings and errors marked as such); Break pauses only the editor.</summary>
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(Text(message)); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }
		public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }

		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }

		/// <summary>Pauses the editor; a player has nothing to pause.</summary>
		public static void Break() { }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
