using System;

/// <summary>
/// The hangar-space card: EventCollected is raised when one becomes the player's.
/// </summary>
public static class CardHangarExtraSpace
{
	public static event Action EventCollected;

	public static void FireEventCollected()
	{
		if (EventCollected != null)
			EventCollected();
	}
}
