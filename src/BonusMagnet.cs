using System;

/// <summary>
/// Switches the ship's magnet on when picked up.
/// </summary>
public class BonusMagnet : Bonus
{
	public static event Action<BonusMagnet>	EventMagnetCollected;

	protected override void OnCollected()
	{
		if (EventMagnetCollected != null)
		{
			EventMagnetCollected(this);
		}
	}
}
