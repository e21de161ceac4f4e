using UnityEngine;

/// <summary>
/// Sits beside a boss's Enemy and drops a star for every _HealthPerStar of health the boss loses.
/// </summary>
public class Boss : MonoBehaviour
{
	public float	_HealthPerStar = 10f;
	public float	_StarsScatter = 1f;

	Enemy			m_Enemy;
	int				m_nDroppedStars;

	void Awake()
	{
		m_Enemy = GetComponent<Enemy>();
	}

	/// <summary>
	/// Runs after the frame's hits, also in the frame the boss dies, so no star is lost.
	/// </summary>
	void LateUpdate()
	{
		if (m_Enemy == null || _HealthPerStar <= 0f || m_Enemy.MaxHealth <= 0f)
		{
			return;
		}

		int nDue = Mathf.FloorToInt((m_Enemy.MaxHealth - m_Enemy.Health) / _HealthPerStar);
		for (; m_nDroppedStars < nDue; m_nDroppedStars++)
		{
			TSingleton<BonusManager>.singleton.putBonus(eBonusType.Star, m_Enemy.Position, true, _StarsScatter, false);
		}
	}

	/// <summary>
	/// Stars the boss drops over its health at the stage's durability. Read on prefabs too.
	/// </summary>
	public int GetHealthStartNo()
	{
		return DebugGetHealthStartNo(Stage.singleton.DurabitiltyMultiplier);
	}

	public int DebugGetHealthStartNo(float fDurabilityMultiplier)
	{
		if (_HealthPerStar <= 0f)
		{
			return 0;
		}
		return Mathf.FloorToInt(GetComponent<Enemy>()._Health * fDurabilityMultiplier / _HealthPerStar);
	}
}
