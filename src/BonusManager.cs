using UnityEngine;

/// <summary>
/// Puts bonuses on the stage from its prefabs, one prefab for each kind of bonus.
/// </summary>
public class BonusManager : TSingleton<BonusManager>
{
	public Bonus[]	_BonusPrefabs;

	/// <summary>
	/// Spawns a bonus of the kind at the position. bScatter moves it a random distance of up to
	/// fScatterRadius on the ground plane; bUnique spawns nothing while a bonus of that kind is on
	/// screen. Returns the bonus, or null when none was spawned.
	/// </summary>
	public Bonus putBonus(eBonusType eType, Vector3 vPosition, bool bScatter, float fScatterRadius, bool bUnique)
	{
		if (bUnique && Stage.singleton != null && Stage.singleton.IsBonusOnScene(eType))
		{
			return null;
		}

		Bonus prefab = null;
		for (int i = 0; i < _BonusPrefabs.Length; i++)
		{
			if (_BonusPrefabs[i] != null && _BonusPrefabs[i].Type == eType)
			{
				prefab = _BonusPrefabs[i];
				break;
			}
		}

		if (prefab == null)
		{
			return null;
		}

		if (bScatter)
		{
			Vector2 vOffset = Random.insideUnitCircle * fScatterRadius;
			vPosition += new Vector3(vOffset.x, 0f, vOffset.y);
		}

		return (Bonus)Instantiate(prefab, vPosition, prefab.transform.rotation);
	}
}
