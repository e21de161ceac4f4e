// Stand-in for the Google Analytics plugin, GoogleAnalytics: a component of the scene reached
// through GoogleAnalytics.instance (null until one wakes); the screens it is sent are recorded in
// LoggedScreens, for the tests to read.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Sends screen views to Google Analytics.</summary>
public class GoogleAnalytics : MonoBehaviour
{
	/// <summary>The component in the scene.</summary>
	public static GoogleAnalytics instance;

	/// <summary>Test hook: the screen names received, oldest first.</summary>
	public static readonly List<string> LoggedScreens = new List<string>();

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void LogScreen(string title)
	{
		LoggedScreens.Add(title);
	}
}
