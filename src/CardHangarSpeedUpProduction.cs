using System;

/// <summary>
/// The hangar production card: EventCollected is raised when one becomes the player's.
/// </summary>
public static class CardHangarSpeedUpProduction
{
	public static event Action EventCollected;

	public static void FireEventCollected()
	{
		if (EventCollected != null)
			EventCollected();
	}
}
