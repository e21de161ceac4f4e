using UnityEngine;

/// <summary>
/// The stage level as the start builds it (play/, Levels.StageLevel), reached as the game reaches
/// it: the stage select opens, GO takes a ship from the hangar and the news hands over to the
/// equipment dialog, whose close starts the stage. Taps go in as touches through the GUI camera.
/// </summary>
public static class StageScene
{
	/// <summary>A spot of the GUI plane that none of the level's buttons covers.</summary>
	public static readonly Vector3 GuiOrigin = new Vector3(0f, -6f, 0f);

	public static void Build()
	{
		Levels.Register();
		Application.LoadLevel("Stage1");
		// The select is up within a second; after GO the news shows for its time and hands over to
		// the equipment dialog. Five seconds in all (whole fixed steps of physics, as the stage's
		// timings in the tests assume), GO's tap included.
		UnityHost.RunFrames(28);
		Tap("BtnGO");
		UnityHost.RunSeconds(4f);
	}

	/// <summary>Where a button lies on the screen: one of an open dialog first, as names repeat across dialogs.</summary>
	public static Vector3 ScreenPointOf(string buttonName)
	{
		GameObject button = GameObject.Find(buttonName);
		foreach (TDialog dialog in Object.FindObjectsOfType(typeof(TDialog)))
		{
			foreach (TDialogComponent component in dialog.Visible ? dialog._Components : new TDialogComponent[0])
			{
				// Of the parts so named (the game panel's two power-up sets), the shown one.
				if (component != null && component.name == buttonName && (button == null || !button.activeInHierarchy || component.gameObject.activeInHierarchy))
				{
					button = component.gameObject;
				}
			}
		}
		return GUICamera.singleton._GUICamera.WorldToScreenPoint(button.transform.position);
	}

	/// <summary>A finger down on the screen point for a frame, then lifted.</summary>
	public static void Tap(Vector3 screenPoint)
	{
		UnityHost.SetTouches(new Touch(0, new Vector2(screenPoint.x, screenPoint.y)));
		UnityHost.RunFrames(1);
		UnityHost.SetTouches();
		UnityHost.RunFrames(1);
	}

	/// <summary>A tap on a button.</summary>
	public static void Tap(string buttonName)
	{
		Tap(ScreenPointOf(buttonName));
	}

	/// <summary>Where a point of the play field lies on the screen.</summary>
	public static Vector3 ScreenPointOfWorld(Vector3 world)
	{
		return Camera.main.WorldToScreenPoint(world);
	}
}
