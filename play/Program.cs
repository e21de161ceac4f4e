using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: plays the host's part. It names the data folder (PLAY_DATA, else ./save), registers
/// the levels, loads the first one and runs frames of 1/30 s of game time as fast as it can,
/// reading typed lines from standard input as the device's input:
///   tap NAME | tap PARENT/NAME   touch and release the named object through the GUI camera
///   key KEYCODE                  press and release a key (key Escape is Android's back)
///   hold X Y SECONDS             hold a touch at a screen point
///   pad left|right|up|down       push the game pad's D-pad one step
///   drag X1 Y1 X2 Y2 SECONDS     a touch drawn from one screen point to another
///   wait SECONDS                 let the game run
///   quit                         stop (also when input ends or the game calls Application.Quit)
/// </summary>
public static class Program
{
	const float FRAME = 1f / 30f;

	public static int Main(string[] args)
	{
		string sData = Environment.GetEnvironmentVariable("PLAY_DATA");
		UnityHost.DataFolder = Path.GetFullPath(string.IsNullOrEmpty(sData) ? "save" : sData);
		Directory.CreateDirectory(UnityHost.DataFolder);
		UnityHost.SetScreenSize(720, 1280, 320f);
		Levels.Register();
		Application.LoadLevel(Levels.TITLE);
		UnityHost.RunFrames(1, FRAME);

		string sLine;
		while (!UnityHost.QuitRequested && (sLine = Console.ReadLine()) != null)
		{
			string[] vArgs = sLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (vArgs.Length == 0 || vArgs[0].StartsWith("#")) continue;
			Console.WriteLine("> " + sLine.Trim());
			if (vArgs[0] == "quit") break;
			try
			{
				Run(vArgs);
			}
			catch (FormatException)
			{
				Console.WriteLine("? usage: tap NAME | key KEYCODE | hold X Y SECONDS | pad left|right|up|down | drag X1 Y1 X2 Y2 SECONDS | wait SECONDS | quit");
			}
			Report();
		}
		if (UnityHost.QuitRequested) Console.WriteLine("> the game quit");
		// As the device does: the app is paused, then quits.
		UnityHost.SetPaused(true);
		UnityHost.SendQuit();
		PlayerPrefs.Save();
		return 0;
	}

	/// <summary>The level now loaded and the dialogs open in it.</summary>
	static void Report()
	{
		string sOpen = "";
		foreach (TDialog coDialog in UnityEngine.Object.FindObjectsOfType(typeof(TDialog)))
			if (coDialog.Visible) sOpen += " " + coDialog.name;
		Console.WriteLine("  level " + Application.loadedLevelName + ", open:" + (sOpen.Length > 0 ? sOpen : " none"));
	}

	static void Run(string[] vArgs)
	{
		switch (vArgs[0])
		{
		case "wait":
			Frames((int)Math.Ceiling(Number(vArgs, 1) / FRAME - 1e-4));
			break;
		case "key":
			KeyCode eKey;
			if (vArgs.Length < 2 || !Enum.TryParse(vArgs[1], true, out eKey)) throw new FormatException();
			UnityHost.SetKey(eKey, true);
			Frames(2);
			UnityHost.SetKey(eKey, false);
			Frames(2);
			break;
		case "pad":
			int nDirection = vArgs.Length < 2 ? -1 : Array.IndexOf(new[] { "left", "right", "down", "up" }, vArgs[1]);
			if (nDirection < 0) throw new FormatException();
			// The D-pad comes as the pad's axes.
			string sAxis = nDirection < 2 ? "Horizontal" : "Vertical";
			UnityHost.SetAxis(sAxis, nDirection % 2 == 0 ? -1f : 1f);
			Frames(2);
			UnityHost.SetAxis(sAxis, 0f);
			Frames(2);
			break;
		case "drag":
			Vector2 vFrom = new Vector2(Number(vArgs, 1), Number(vArgs, 2));
			Vector2 vTo = new Vector2(Number(vArgs, 3), Number(vArgs, 4));
			int nSteps = Math.Max(1, (int)Math.Ceiling(Number(vArgs, 5) / FRAME));
			for (int i = 0; i <= nSteps; i++)
			{
				UnityHost.SetTouches(new Touch(0, Vector2.Lerp(vFrom, vTo, (float)i / nSteps)));
				Frames(1);
			}
			UnityHost.SetTouches();
			Frames(2);
			break;
		case "hold":
			Touch(new Vector2(Number(vArgs, 1), Number(vArgs, 2)), Number(vArgs, 3));
			break;
		case "tap":
			if (vArgs.Length < 2) throw new FormatException();
			Transform target = Find(vArgs[1]);
			Camera coCamera = GUICamera.IsSingletonCreated ? TSingleton<GUICamera>.singleton._GUICamera : Camera.main;
			if (target == null || coCamera == null)
			{
				Console.WriteLine(target == null ? "? no active object " + vArgs[1] : "? no camera to tap through");
				break;
			}
			Vector3 vPoint = coCamera.WorldToScreenPoint(target.position);
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  at screen point {0:0} {1:0}", vPoint.x, vPoint.y));
			Touch(new Vector2(vPoint.x, vPoint.y), 2 * FRAME);
			break;
		default:
			throw new FormatException();
		}
	}

	/// <summary>A finger down at the point for the given time, then lifted, then two frames more.</summary>
	static void Touch(Vector2 vPoint, float fSeconds)
	{
		UnityHost.SetTouches(new Touch(0, vPoint));
		Frames((int)Math.Ceiling(fSeconds / FRAME - 1e-4));
		UnityHost.SetTouches();
		Frames(2);
	}

	/// <summary>
	/// Frames of 1/30 s, as fast as they run; while a download is under way each frame takes its
	/// real time, as on a device, so the game's time does not run ahead of the network.
	/// </summary>
	static void Frames(int nFrames)
	{
		for (int i = 0; i < nFrames && !UnityHost.QuitRequested; i++)
		{
			bool bPending = UnityHost.DownloadsPending;
			UnityHost.RunFrames(1, FRAME);
			if (bPending) System.Threading.Thread.Sleep((int)(FRAME * 1000));
		}
	}

	static float Number(string[] vArgs, int nIndex)
	{
		if (vArgs.Length <= nIndex) throw new FormatException();
		return float.Parse(vArgs[nIndex], CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The active object so named ("Parent/Name" narrows it); a touchable one of an open dialog
	/// comes first, since dialogs reuse names such as BtnBack.
	/// </summary>
	static Transform Find(string sPath)
	{
		string[] vParts = sPath.Split('/');
		Transform best = null;
		int nBest = -1;
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
		{
			Transform at = t;
			int i = vParts.Length - 1;
			while (i >= 0 && at != null && at.name == vParts[i]) { at = at.parent; i--; }
			if (i >= 0) continue;
			int nScore = 0;
			if (t.GetComponent<TDialogComponent>() != null) nScore++;
			for (Transform p = t.parent; p != null; p = p.parent)
			{
				TDialog coDialog = p.GetComponent<TDialog>();
				if (coDialog != null) { if (coDialog.Visible) nScore += 2; break; }
			}
			if (nScore > nBest) { best = t; nBest = nScore; }
		}
		return best;
	}
}
