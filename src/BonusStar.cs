using System;

/// <summary>
/// A star (or a Star2x worth five) for the stars counter, with points.
/// </summary>
public class BonusStar : Bonus
{
	public static event Action<BonusStar>	EventStarCollected;

	public int		_Points = 10;

	public int Points
	{
		get { return _Points; }
	}

	protected override void OnCollected()
	{
		if (EventStarCollected != null)
		{
			EventStarCollected(this);
		}
	}
}
