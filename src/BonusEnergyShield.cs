using System;
using UnityEngine;

/// <summary>
/// One energy shield charge when picked up.
/// </summary>
public class BonusEnergyShield : Bonus
{
	public static event Action<BonusEnergyShield>	EventEnergyShieldCollected;

	protected override void OnCollected()
	{
		// Stored in the save, up to the limit, when the ship carries the energy shield.
		if (Player.singleton.EquippedEnergyShield())
		{
			SaveGame.CollectedNumEnergyShield = Mathf.Min(SaveGame.CollectedNumEnergyShield + 1, TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield);
		}

		if (EventEnergyShieldCollected != null)
		{
			EventEnergyShieldCollected(this);
		}
	}
}
