using System;

/// <summary>
/// Raises the main gun's fire rate when picked up.
/// </summary>
public class BonusSingleShot : Bonus
{
	public static event Action<BonusSingleShot>	EventSingleShotCollected;

	protected override void OnCollected()
	{
		if (EventSingleShotCollected != null)
		{
			EventSingleShotCollected(this);
		}
	}
}
