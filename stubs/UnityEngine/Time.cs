// Stand-in for the Unity engine (UnityEngine): Time, the frame clock the host's frame loop advances
// (scaled game time, unscaled real time, frame count).
using System;

namespace UnityEngine
{
	/// <summary>Frame timing: deltaTime is the host's frame step times timeScale.</summary>
	public static class Time
	{
		static float ms_fTimeScale = 1f;

		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		internal static float levelLoadTime;

		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

		public static float timeScale
		{
			get { return ms_fTimeScale; }
			set { ms_fTimeScale = Math.Max(0f, value); }
		}

		internal static void Reset()
		{
			ms_fTimeScale = 1f;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			time = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
			levelLoadTime = 0f;
		}
	}
}
