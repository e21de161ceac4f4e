using UnityEngine;
using System;

/// <summary>
/// The intro flight of the first play: announces its start, after _FlightTime the end of the flight
/// (the intro then counts as played) and after _FlyIntoTime more the ship's fly into the stage. The
/// stage waits, disabled, until the flight ends.
/// </summary>
public class Intro : MonoBehaviour
{
	public static event Action	EventIntroStarted;
	public static event Action	EventIntroFlightFinished;
	public static event Action	EventIntroFlyInto;

	public float	_FlightTime = 5f;
	public float	_FlyIntoTime = 1f;

	void Start()
	{
		Stage._IntroStage = true;
		Stage.singleton.enabled = false;
		GameStatistics.IntroLaunched();

		if (EventIntroStarted != null)
		{
			EventIntroStarted();
		}

		Invoke("FlightFinished", _FlightTime);
	}

	void OnDestroy()
	{
		Stage._IntroStage = false;
	}

	void FlightFinished()
	{
		SaveGame.IsIntroPlayed = true;
		GameStatistics.IntroFinished();

		if (EventIntroFlightFinished != null)
		{
			EventIntroFlightFinished();
		}

		Invoke("FlyInto", _FlyIntoTime);
	}

	void FlyInto()
	{
		if (EventIntroFlyInto != null)
		{
			EventIntroFlyInto();
		}
	}
}
