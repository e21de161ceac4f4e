using UnityEngine;
using System;

/// <summary>
/// An enemy unit: its health (scaled by the stage's durability) falls with the damage it takes;
/// at zero it is destroyed, drops its stars, sets off its weapons' detonations, adds to the kill
/// combo and reports the kill, which the stage turns into points.
/// </summary>
public class Enemy : MonoBehaviour
{
	public static event Action<Enemy>	onSpawnedEvent;
	public static event Action<Enemy>	onKilledEvent;

	public float		_Health = 10f;

	/// <summary>
	/// Points for the kill, before the difficulty's score multiplier.
	/// </summary>
	public int			_Points = 100;

	/// <summary>
	/// Damage to the ship on contact, before the difficulty's damage multiplier.
	/// </summary>
	public float		_Damage = 1f;

	/// <summary>
	/// Stars dropped on death, before the difficulty's stars multiplier.
	/// </summary>
	public int			_Stars;

	/// <summary>
	/// How far apart the dropped stars land.
	/// </summary>
	public float		_StarsScatter = 0.5f;

	/// <summary>
	/// What the kill adds to the stage's combo.
	/// </summary>
	public int			_ComboPoints = 1;

	public GameObject	_KillPrefab;

	/// <summary>
	/// Radius used for the visibility test.
	/// </summary>
	public float		_Radius = 0.5f;

	/// <summary>
	/// Not counted in the stage's unit statistics.
	/// </summary>
	public bool			ignoreStats;

	/// <summary>
	/// Missiles may home on it.
	/// </summary>
	public bool			lockByMissiles = true;

	protected Transform	m_COTransform;

	float				m_fHealth;
	float				m_fMaxHealth;
	float				m_fDamage;
	int					m_nPoints;
	bool				m_bDestroyed;
	bool				m_bDestroyedByEnergyShield;
	FlashHit			m_Flash;

	public float damage
	{
		get { return m_fDamage; }
	}

	public int points
	{
		get { return m_nPoints; }
	}

	public float Health
	{
		get { return m_fHealth; }
	}

	public float MaxHealth
	{
		get { return m_fMaxHealth; }
	}

	public Vector3 Position
	{
		get { return m_COTransform.position; }
	}

	public bool IsDestroyed
	{
		get { return m_bDestroyed; }
	}

	public bool IsDestroyedByEnergyShield
	{
		get { return m_bDestroyedByEnergyShield; }
		set { m_bDestroyedByEnergyShield = value; }
	}

	/// <summary>
	/// Inside the camera frustum.
	/// </summary>
	public bool isVisible
	{
		get { return GameCamera.singleton.IsInsideFrustrum(m_COTransform.position, _Radius); }
	}

	protected virtual void Awake()
	{
		m_COTransform = transform;
		m_Flash = GetComponent<FlashHit>();
	}

	protected virtual void Start()
	{
		DifficultyLevel difficulty = TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty);

		m_fMaxHealth = m_fHealth = _Health * Stage.singleton.DurabitiltyMultiplier;
		m_fDamage = _Damage * difficulty.damageMultiplier;
		m_nPoints = Mathf.RoundToInt(_Points * difficulty.scoreMultiplier);

		// Units placed under the stage's "Wave" object are already tracked by the stage.
		if (!Stage.singleton.GetEnemyUnitsList().Contains(this) && onSpawnedEvent != null)
		{
			onSpawnedEvent(this);
		}
	}

	/// <summary>
	/// Stars this unit drops at the selected difficulty. Read on prefabs too, so it uses only the
	/// serialized values.
	/// </summary>
	public virtual int GetStartNo()
	{
		return DebugGetStartNo(TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty).starsMultiplier);
	}

	public virtual int DebugGetStartNo(float fStarsMultiplier)
	{
		return Mathf.RoundToInt(_Stars * fStarsMultiplier);
	}

	public void TakeDamage(float fDamage)
	{
		if (m_bDestroyed || fDamage <= 0f)
		{
			return;
		}

		m_fHealth -= fDamage;

		if (m_Flash)
		{
			m_Flash.FlashOnce(0.05f);
		}

		if (m_fHealth <= 0f)
		{
			Kill();
		}
	}

	void Kill()
	{
		m_bDestroyed = true;
		m_fHealth = 0f;

		foreach (WeaponHostile weapon in GetComponentsInChildren<WeaponHostile>())
		{
			weapon.Detonate();
		}

		DropBonuses();

		if (_KillPrefab)
		{
			Instantiate(_KillPrefab, m_COTransform.position, m_COTransform.rotation);
		}

		Stage.singleton.AddPornoPoints(_ComboPoints);
		Stage.singleton.UsePornoPoints();

		if (onKilledEvent != null)
		{
			onKilledEvent(this);
		}

		Destroy(gameObject);
	}

	protected virtual void DropBonuses()
	{
		int nStars = GetStartNo();
		for (int i = 0; i < nStars; i++)
		{
			TSingleton<BonusManager>.singleton.putBonus(eBonusType.Star, m_COTransform.position, true, _StarsScatter, false);
		}
		// A fire-rate power-up drops with the chance that the ship's main gun gives.
		if (Player.singleton != null && UnityEngine.Random.value < Player.singleton.GetWeaponOfType(eWeaponType.SingleShot).UpgradeProb)
		{
			TSingleton<BonusManager>.singleton.putBonus(eBonusType.WeaponSingleShoot, m_COTransform.position, true, _StarsScatter, false);
		}
	}
}
