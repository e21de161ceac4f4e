using UnityEngine;

/// <summary>
/// A crate: destroyed, it drops one bonus drawn from its slots by their probabilities. A Star slot
/// drops the crate's stars.
/// </summary>
public class EnemyBox : Enemy
{
	[System.Serializable]
	public class BonusSlot
	{
		public eBonusType	bonusType;
		public float		probability = 1f;
	}

	public BonusSlot[]	bonusList;

	/// <summary>
	/// Index into bonusList of the drawn slot; -1 for none.
	/// </summary>
	int					m_nSelectedSlot = -1;
	bool				m_bRandomized;

	protected override void Start()
	{
		base.Start();

		if (!m_bRandomized)
		{
			RandomizeBonus();
		}
	}

	/// <summary>
	/// Draws the slot the crate will drop.
	/// </summary>
	public void RandomizeBonus()
	{
		m_bRandomized = true;
		m_nSelectedSlot = -1;

		float fTotal = 0f;
		for (int i = 0; i < bonusList.Length; i++)
		{
			fTotal += Mathf.Max(bonusList[i].probability, 0f);
		}

		if (fTotal <= 0f)
		{
			return;
		}

		float fRandom = Random.Range(0f, fTotal);
		for (int i = 0; i < bonusList.Length; i++)
		{
			fRandom -= Mathf.Max(bonusList[i].probability, 0f);
			if (fRandom < 0f || i == bonusList.Length - 1)
			{
				m_nSelectedSlot = i;
				break;
			}
		}
	}

	/// <summary>
	/// The crate's stars count only when its drawn slot is a Star.
	/// </summary>
	public override int GetStartNo()
	{
		return IsStarSelected() ? base.GetStartNo() : 0;
	}

	protected override void DropBonuses()
	{
		if (m_nSelectedSlot < 0)
		{
			return;
		}

		if (IsStarSelected())
		{
			base.DropBonuses();
		}
		else
		{
			TSingleton<BonusManager>.singleton.putBonus(bonusList[m_nSelectedSlot].bonusType, m_COTransform.position, false, 0f, false);
		}
	}

	bool IsStarSelected()
	{
		return m_nSelectedSlot >= 0 && bonusList[m_nSelectedSlot].bonusType == eBonusType.Star;
	}
}
