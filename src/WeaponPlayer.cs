using UnityEngine;

/// <summary>
/// Base of the ship's weapons: fires on its own every m_fFireRate seconds while enabled (weapons
/// that set no rate fire only on their button), blends its stats between the tiers of its level
/// table by the upgrade level, picks the bullet prefab by the quality setting, and keeps the
/// fire-rate level raised by pick-ups.
/// </summary>
public class WeaponPlayer : Weapon
{
	public eWeaponType		type;

	/// <summary>
	/// The blended values of the current level; each weapon sets its own derived instance.
	/// </summary>
	protected WeaponLevel	m_CurrentWeaponLevel = new WeaponLevel();

	protected Bullet		m_coBulletPrefab;

	/// <summary>
	/// The highest upgrade level; set by each weapon before base.SetLevel.
	/// </summary>
	protected int			m_nMaxWeaponLevel;

	/// <summary>
	/// The tier whose bullet prefab is used.
	/// </summary>
	protected int			m_nBaseWeaponLevelIdx;
	protected int			m_nCurrentWeaponLevelIdx;
	protected int			m_nNextWeaponLevelIdx;

	/// <summary>
	/// How far the level lies from the current tier toward the next (0..1).
	/// </summary>
	protected float			m_nCurrentWeaponUpgradeT;

	/// <summary>
	/// How far the level lies inside the base tier (0..1).
	/// </summary>
	protected float			m_nCurrentWeaponUpgradeMinMaxT;

	/// <summary>
	/// Fire-rate power-ups that are out on the stage and not yet collected.
	/// </summary>
	protected int			m_nSpawnedPowerups;

	/// <summary>
	/// The chance that a fire-rate power-up drops.
	/// </summary>
	protected float			m_fUpgradeProb;

	int						m_nFireRateUpgradeLevel = -1;

	/// <summary>
	/// The chance that a kill drops a fire-rate power-up.
	/// </summary>
	public float UpgradeProb
	{
		get { return m_fUpgradeProb; }
	}

	/// <summary>
	/// Fire-rate level from pick-ups and cards; -1 is none.
	/// </summary>
	public int FireRateUpgradeLevel
	{
		get
		{
			return m_nFireRateUpgradeLevel;
		}
		set
		{
			m_nFireRateUpgradeLevel = value;
			UpdateFireRateLevel();
		}
	}

	protected override void Awake()
	{
		base.Awake();

		Stage.EventGameOver			+= EvGameOver;
		Stage.EventGameCompleted	+= EvGameCompleted;
		Bonus.EventCreated			+= EvBonusCreated;
		Bonus.EventDestroyed		+= EvBonusDestroyed;
	}

	protected virtual void OnDestroy()
	{
		Stage.EventGameOver			-= EvGameOver;
		Stage.EventGameCompleted	-= EvGameCompleted;
		Bonus.EventCreated			-= EvBonusCreated;
		Bonus.EventDestroyed		-= EvBonusDestroyed;
	}

	/// <summary>
	/// Fire-rate power-ups out on the stage lower the chance of another until they are collected
	/// or gone.
	/// </summary>
	void EvBonusCreated(Bonus coBonus)
	{
		if (coBonus.Type == eBonusType.WeaponSingleShoot)
		{
			m_nSpawnedPowerups++;
			UpgradeFireRateProb();
		}
	}

	void EvBonusDestroyed(Bonus coBonus)
	{
		if (coBonus.Type == eBonusType.WeaponSingleShoot && m_nSpawnedPowerups > 0)
		{
			m_nSpawnedPowerups--;
			UpgradeFireRateProb();
		}
	}

	protected virtual void LateUpdate()
	{
		m_fFireTime += Time.deltaTime;
		if (m_fFireRate > 0f && m_fFireTime >= m_fFireRate && m_coBulletPrefab != null && TargetFound())
		{
			m_fFireTime = 0f;
			Fire();
			OnFire();
		}
	}

	/// <summary>
	/// Counts the shot for the stage statistics and plays the weapon's sound.
	/// </summary>
	public override void Fire()
	{
		if (Stage.singleton != null)
		{
			Stage.singleton._Stats_ShotsFired++;
		}

		if (audio)
		{
			audio.Play();
		}
	}

	/// <summary>
	/// Sets the upgrade level (0..m_nMaxWeaponLevel) and works out the tiers it lies between: the
	/// levels are spread evenly over the tiers of GetMaxLevel().
	/// </summary>
	public virtual void SetLevel(int level)
	{
		int nNumLevels = GetMaxLevel();
		int nLastIdx = Mathf.Max(nNumLevels - 1, 0);

		level = Mathf.Clamp(level, 0, m_nMaxWeaponLevel);
		float fPosition = (m_nMaxWeaponLevel > 0) ? (float)level / (float)m_nMaxWeaponLevel * nLastIdx : 0f;

		m_nCurrentWeaponLevelIdx = Mathf.Clamp(Mathf.FloorToInt(fPosition), 0, nLastIdx);
		m_nNextWeaponLevelIdx = Mathf.Clamp(m_nCurrentWeaponLevelIdx + 1, 0, nLastIdx);
		m_nCurrentWeaponUpgradeT = Mathf.Clamp01(fPosition - m_nCurrentWeaponLevelIdx);

		// The base tier splits the levels into GetMaxLevel() equal steps; the shot grows across each
		// step. For example, 2 tiers and 10 levels: levels 0-4 use tier 0, 5-10 tier 1, and level 10
		// is tier 1 at its largest.
		float fBasePosition = (m_nMaxWeaponLevel > 0) ? (float)level / (float)m_nMaxWeaponLevel * nNumLevels : 0f;
		m_nBaseWeaponLevelIdx = Mathf.Clamp(Mathf.FloorToInt(fBasePosition), 0, nLastIdx);
		m_nCurrentWeaponUpgradeMinMaxT = Mathf.Clamp01(fBasePosition - m_nBaseWeaponLevelIdx);
	}

	/// <summary>
	/// Sets the level from the upgrade level divided by GlobalGameData._MaxUpgradeVal.
	/// </summary>
	public void setPower(float fPower)
	{
		SetLevel(Mathf.RoundToInt(fPower * TSingleton<GlobalGameData>.singleton._MaxUpgradeVal));
	}

	/// <summary>
	/// The number of tiers in the weapon's level table.
	/// </summary>
	protected virtual int GetMaxLevel()
	{
		return 1;
	}

	public void UpgradeFireRate()
	{
		FireRateUpgradeLevel = FireRateUpgradeLevel + 1;
	}

	/// <summary>
	/// Applies the fire-rate level to m_fFireRate; weapons with a per-level rate override it.
	/// </summary>
	protected virtual void UpdateFireRateLevel()
	{
		UpgradeFireRateProb();
	}

	protected virtual void UpgradeFireRateProb()
	{
	}

	/// <summary>
	/// Whether there is something to shoot at; weapons that need a target override it.
	/// </summary>
	protected virtual bool TargetFound()
	{
		return true;
	}

	/// <summary>
	/// Low-quality bullets are used when the selected quality asks for them and the tier has one.
	/// </summary>
	protected void SetBulletPrefab(Bullet prefab, Bullet prefabLowQuality)
	{
		bool bLowQuality = QualityManager._Selected != null && QualityManager._Selected._LowQualityBullets;
		m_coBulletPrefab = (bLowQuality && prefabLowQuality != null) ? prefabLowQuality : prefab;
	}

	protected Bullet CreateBullet(Vector3 vPosition, Vector3 vVelocity)
	{
		return SpawnBullet(m_coBulletPrefab, vPosition, vVelocity, m_CurrentWeaponLevel._Damage);
	}

	protected virtual void EvGameCompleted()
	{
		enabled = false;
	}

	protected virtual void EvGameOver()
	{
		enabled = false;
	}
}
