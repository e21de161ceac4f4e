using System;
using UnityEngine;

/// <summary>
/// One mega bomb charge when picked up.
/// </summary>
public class BonusMegaBomb : Bonus
{
	public static event Action<BonusMegaBomb>	EventMegaBombCollected;

	protected override void OnCollected()
	{
		// Stored in the save, up to the limit, when the ship carries the bomb.
		if (Player.singleton.EquippedMegaBomb())
		{
			SaveGame.CollectedNumMegaBomb = Mathf.Min(SaveGame.CollectedNumMegaBomb + 1, TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb);
		}

		if (EventMegaBombCollected != null)
		{
			EventMegaBombCollected(this);
		}
	}
}
