using UnityEngine;

/// <summary>
/// The menu levels as the start builds them (play/, Levels), over what the title leaves behind;
/// taps and keys go in through UnityHost's mouse and keyboard.
/// </summary>
public static class MenuScene
{
	/// <summary>What the title scene leaves behind (it stays across levels), and the selection it resets.</summary>
	public static void Boot()
	{
		GameSettings.SelectedStage = 1;
		GameSettings.SelectedDifficulty = EGameDifficulty.Default;
		GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		Levels.Boot();
		Levels.TitleManagers();
	}

	/// <summary>Stage 1's level, which opens on its stage select.</summary>
	public static DialogSelectStage StageSelect()
	{
		Boot();
		Levels.StageLevel(GameSettings.EStageType.NORMAL, 1);
		return (DialogSelectStage)TSingleton<DialogManager>.singleton.GetDialog("DialogSelectStage");
	}

	/// <summary>The "MainMenu" level: the options screen with help and language.</summary>
	public static DialogOptions Options()
	{
		Boot();
		Levels.MainMenu();
		return (DialogOptions)TSingleton<DialogManager>.singleton.GetDialog("DialogOptions");
	}

	// ---- input ----

	/// <summary>Where a part of a dialog shows on the screen.</summary>
	public static Vector3 ScreenPoint(Component c)
	{
		return TSingleton<GUICamera>.singleton._GUICamera.WorldToScreenPoint(c.transform.position);
	}

	/// <summary>A quick tap (a click) with the mouse on the part of a dialog.</summary>
	public static void Tap(Component c)
	{
		UnityHost.SetMousePosition(ScreenPoint(c));
		UnityHost.SetMouseButton(0, true);
		UnityHost.RunFrames(1);
		UnityHost.SetMouseButton(0, false);
		UnityHost.RunFrames(1);
	}

	public static void Tap(TDialog d, string sButton)
	{
		Tap(d.GetDialogComponent(sButton));
	}

	/// <summary>A mouse drag along a slider: down on it, through the points of its own x axis, up.</summary>
	public static void Drag(SliderHorizontal coSlider, params float[] vLocalX)
	{
		Camera coCamera = TSingleton<GUICamera>.singleton._GUICamera;
		UnityHost.SetMousePosition(ScreenPoint(coSlider));
		UnityHost.SetMouseButton(0, true);
		UnityHost.RunFrames(1);
		foreach (float fX in vLocalX)
		{
			UnityHost.SetMousePosition(coCamera.WorldToScreenPoint(coSlider.transform.TransformPoint(new Vector3(fX, 0f, 0f))));
			UnityHost.RunFrames(1);
		}
		UnityHost.SetMouseButton(0, false);
		UnityHost.RunFrames(1);
	}

	/// <summary>The pad's D-pad pushed along an axis ("Horizontal" or "Vertical") for a frame, then let go.</summary>
	public static void Push(string sAxis, float fValue)
	{
		UnityHost.SetAxis(sAxis, fValue);
		UnityHost.RunFrames(1);
		UnityHost.SetAxis(sAxis, 0f);
		UnityHost.RunFrames(1);
	}

	public static void Key(KeyCode eKey)
	{
		UnityHost.SetKey(eKey, true);
		UnityHost.RunFrames(1);
		UnityHost.SetKey(eKey, false);
		UnityHost.RunFrames(1);
	}
}
