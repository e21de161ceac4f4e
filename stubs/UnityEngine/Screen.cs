// Stand-in for the Unity engine (UnityEngine): Screen (size and dpi set by the host, SetResolution,
// orientation, sleep timeout), ScreenOrientation and SleepTimeout.
using System;

namespace UnityEngine
{
	/// <summary>How the device is held.</summary>
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		Landscape = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	/// <summary>Values for Screen.sleepTimeout.</summary>
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>The device's screen: a phone held upright until the host says otherwise.</summary>
	public static class Screen
	{
		const int DefaultWidth = 720, DefaultHeight = 1280;
		const float DefaultDpi = 320f;

		public static int width { get; private set; } = DefaultWidth;
		public static int height { get; private set; } = DefaultHeight;
		public static float dpi { get; private set; } = DefaultDpi;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		/// <summary>Switches the rendering resolution; the game sees the new size at once.</summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}

		internal static void SetSize(int w, int h, float fDpi)
		{
			width = w;
			height = h;
			dpi = fDpi;
			orientation = w > h ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
		}

		internal static void Reset()
		{
			SetSize(DefaultWidth, DefaultHeight, DefaultDpi);
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}
}
