using System;

/// <summary>
/// Extra lives for the stage when picked up.
/// </summary>
public class BonusLife : Bonus
{
	public static event Action<BonusLife>	EventLifeCollected;

	public int		_Lifes = 1;

	public int Lifes
	{
		get { return _Lifes; }
	}

	protected override void OnCollected()
	{
		if (EventLifeCollected != null)
		{
			EventLifeCollected(this);
		}
	}
}
