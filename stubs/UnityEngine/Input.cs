// Stand-in for the Unity engine (UnityEngine): Input (keys, mouse, touches, axes, acceleration), Touch,
// TouchPhase and KeyCode. The host sets what is held (UnityHost.SetKey, SetTouches...); at the start
// of each frame NextFrame works out what went down or up since the frame before.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>The stage of a finger's touch in this frame.</summary>
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	/// <summary>One finger on the screen. The host makes these for UnityHost.SetTouches (fingerId and position).</summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }

		public Touch(int fingerId, Vector2 position) : this()
		{
			this.fingerId = fingerId;
			this.position = position;
			tapCount = 1;
		}
	}

	/// <summary>Key codes (Unity's values) of the keys and pad buttons the game reads.</summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
		Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107,
		L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117,
		V = 118, W = 119, X = 120, Y = 121, Z = 122,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Joystick1Button0 = 350, Joystick1Button1 = 351, Joystick1Button2 = 352, Joystick1Button3 = 353,
		Joystick1Button4 = 354, Joystick1Button5 = 355, Joystick1Button6 = 356, Joystick1Button7 = 357,
		Joystick1Button8 = 358, Joystick1Button9 = 359, Joystick1Button10 = 360, Joystick1Button11 = 361,
		Joystick1Button12 = 362, Joystick1Button13 = 363, Joystick1Button14 = 364, Joystick1Button15 = 365,
		Joystick1Button16 = 366, Joystick1Button17 = 367, Joystick1Button18 = 368, Joystick1Button19 = 369
	}

	/// <summary>The device's input as the game reads it each frame.</summary>
	public static class Input
	{
		// What the host holds now, and what the current and previous frames saw.
		static readonly HashSet<KeyCode> ms_HeldKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> ms_FrameKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> ms_PrevFrameKeys = new HashSet<KeyCode>();
		static readonly bool[] ms_HeldButtons = new bool[3];
		static readonly bool[] ms_FrameButtons = new bool[3];
		static readonly bool[] ms_PrevFrameButtons = new bool[3];
		static Touch[] ms_HostTouches = new Touch[0];
		static Touch[] ms_FrameTouches = new Touch[0];
		static readonly Dictionary<string, float> ms_Axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; internal set; }
		public static Vector3 acceleration { get; internal set; } = new Vector3(0f, 0f, -1f);
		public static bool multiTouchEnabled { get; set; } = true;

		public static bool GetKey(KeyCode key) { return ms_FrameKeys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return ms_FrameKeys.Contains(key) && !ms_PrevFrameKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !ms_FrameKeys.Contains(key) && ms_PrevFrameKeys.Contains(key); }

		public static bool GetMouseButton(int button) { return ValidButton(button) && ms_FrameButtons[button]; }
		public static bool GetMouseButtonDown(int button) { return ValidButton(button) && ms_FrameButtons[button] && !ms_PrevFrameButtons[button]; }
		public static bool GetMouseButtonUp(int button) { return ValidButton(button) && !ms_FrameButtons[button] && ms_PrevFrameButtons[button]; }

		static bool ValidButton(int button) { return button >= 0 && button < ms_FrameButtons.Length; }

		/// <summary>This frame's touches (a new array on each call, as Unity gives).</summary>
		public static Touch[] touches { get { return (Touch[])ms_FrameTouches.Clone(); } }
		public static int touchCount { get { return ms_FrameTouches.Length; } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= ms_FrameTouches.Length) throw new ArgumentException("Index out of bounds.");
			return ms_FrameTouches[index];
		}

		public static float GetAxis(string axisName)
		{
			float fValue;
			return ms_Axes.TryGetValue(axisName, out fValue) ? fValue : 0f;
		}

		// ---- host side ----

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down) ms_HeldKeys.Add(key);
			else ms_HeldKeys.Remove(key);
		}

		internal static void SetMouseButton(int button, bool down)
		{
			if (ValidButton(button)) ms_HeldButtons[button] = down;
		}

		internal static void SetTouches(Touch[] touches) { ms_HostTouches = touches != null ? (Touch[])touches.Clone() : new Touch[0]; }

		internal static void SetAxis(string name, float value) { ms_Axes[name] = value; }

		/// <summary>Start of a frame: the held state becomes this frame's, the last frame's is kept for the
		/// down/up edges, and each touch gets its phase (Began, Moved/Stationary, then Ended once).</summary>
		internal static void NextFrame()
		{
			ms_PrevFrameKeys.Clear();
			ms_PrevFrameKeys.UnionWith(ms_FrameKeys);
			ms_FrameKeys.Clear();
			ms_FrameKeys.UnionWith(ms_HeldKeys);
			for (int i = 0; i < ms_FrameButtons.Length; i++)
			{
				ms_PrevFrameButtons[i] = ms_FrameButtons[i];
				ms_FrameButtons[i] = ms_HeldButtons[i];
			}

			// Without multi-touch only the first finger is reported.
			Touch[] hostTouches = ms_HostTouches;
			if (!multiTouchEnabled && hostTouches.Length > 1) hostTouches = new Touch[] { hostTouches[0] };
			List<Touch> frame = new List<Touch>();
			foreach (Touch host in hostTouches)
			{
				Touch t = host;
				int nPrev = FindLive(ms_FrameTouches, t.fingerId);
				if (nPrev < 0)
				{
					t.phase = TouchPhase.Began;
					t.deltaPosition = Vector2.zero;
				}
				else
				{
					Vector2 vDelta = t.position - ms_FrameTouches[nPrev].position;
					t.phase = vDelta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
					t.deltaPosition = vDelta;
				}
				if (t.tapCount == 0) t.tapCount = 1;
				frame.Add(t);
			}
			foreach (Touch prev in ms_FrameTouches)
			{
				if (prev.phase == TouchPhase.Ended || prev.phase == TouchPhase.Canceled) continue;
				bool bStillDown = false;
				foreach (Touch host in hostTouches)
					if (host.fingerId == prev.fingerId) bStillDown = true;
				if (bStillDown) continue;
				Touch t = prev;
				t.phase = TouchPhase.Ended;
				t.deltaPosition = Vector2.zero;
				frame.Add(t);
			}
			ms_FrameTouches = frame.ToArray();

			// As Unity's simulateMouseWithTouches (on by default): while a finger is down, the mouse's
			// left button is held at the first finger's position.
			if (hostTouches.Length > 0)
			{
				ms_FrameButtons[0] = true;
				mousePosition = new Vector3(hostTouches[0].position.x, hostTouches[0].position.y, 0f);
			}
		}

		static int FindLive(Touch[] touches, int nFingerId)
		{
			for (int i = 0; i < touches.Length; i++)
				if (touches[i].fingerId == nFingerId && touches[i].phase != TouchPhase.Ended && touches[i].phase != TouchPhase.Canceled)
					return i;
			return -1;
		}

		internal static void Reset()
		{
			ms_HeldKeys.Clear();
			ms_FrameKeys.Clear();
			ms_PrevFrameKeys.Clear();
			Array.Clear(ms_HeldButtons, 0, ms_HeldButtons.Length);
			Array.Clear(ms_FrameButtons, 0, ms_FrameButtons.Length);
			Array.Clear(ms_PrevFrameButtons, 0, ms_PrevFrameButtons.Length);
			ms_HostTouches = new Touch[0];
			ms_FrameTouches = new Touch[0];
			ms_Axes.Clear();
			mousePosition = Vector3.zero;
			acceleration = new Vector3(0f, 0f, -1f);	// lying flat, face up
			multiTouchEnabled = true;
		}
	}
}
