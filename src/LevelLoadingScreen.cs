using System.Collections;
using UnityEngine;

/// <summary>
/// The loading screen: showing it loads the selected stage's level (GameSettings
/// .SelectedStageFileName) one frame later, once the screen is up.
/// </summary>
public class LevelLoadingScreen : TSingleton<LevelLoadingScreen>
{
	public GameObject _Screen;

	public bool Visible
	{
		set
		{
			if(_Screen != null)
			{
				_Screen.SetActive(value);
			}

			if(value)
			{
				StartCoroutine(LoadLevel());
			}
		}
	}

	IEnumerator LoadLevel()
	{
		yield return null;
		Application.LoadLevel(GameSettings.SelectedStageFileName);
	}
}
