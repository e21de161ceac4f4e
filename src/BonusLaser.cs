using System;

/// <summary>
/// One unit of laser energy when picked up.
/// </summary>
public class BonusLaser : Bonus
{
	public static event Action<BonusLaser>	EventLaserCollected;

	protected override void OnCollected()
	{
		if (EventLaserCollected != null)
		{
			EventLaserCollected(this);
		}
	}
}
