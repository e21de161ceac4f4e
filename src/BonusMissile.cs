using System;

/// <summary>
/// Raises the missiles' fire rate when picked up.
/// </summary>
public class BonusMissile : Bonus
{
	public static event Action<BonusMissile>	EventMissileCollected;

	protected override void OnCollected()
	{
		if (EventMissileCollected != null)
		{
			EventMissileCollected(this);
		}
	}
}
