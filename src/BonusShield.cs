using System;

/// <summary>
/// Gives the ship back shield energy when picked up.
/// </summary>
public class BonusShield : Bonus
{
	public static event Action<BonusShield>	EventShieldCollected;

	public float	_Shields = 1f;

	/// <summary>
	/// Shield energy given back to the ship.
	/// </summary>
	public float Shields
	{
		get { return _Shields; }
	}

	protected override void OnCollected()
	{
		if (EventShieldCollected != null)
		{
			EventShieldCollected(this);
		}
	}
}
