/*
 * The player's main gun, which fires one bullet per shot at the blended level speed and sets the
 * bullet's size through BulletScaleAnimation. SetLevel chooses the prefab, takes the bullet scale
 * from the base level's min-max range, and blends damage, fire rate and speed. UpdateFireRateLevel
 * then shortens the shot interval by the rapid-fire upgrade level. UpgradeFireRateProb chooses an
 * upgrade probability from _UpgradeProbabilityCurve using the upgrade level plus spawned powerups.
 * In the editor, the curve can be rebuilt from _UpgradeProbability.
 */
using UnityEngine;

public class Weapon_SingleShot : WeaponPlayer 
{
	#region Structure
	[System.Serializable]
	public class WeaponLevel_SingleShot : WeaponLevel
	{
		public float	_FireRate;
		public Vector2 	_MinMaxScale;
		public float 	_Speed;
	}

	public WeaponLevel_SingleShot[]		_WeaponLevels;

	public AnimationCurve			_UpgradeProbabilityCurve;

	public float[]					_UpgradeProbability;

	/// <summary>
	/// Number of steps the probability curve is sampled over; it also caps the level used.
	/// </summary>
	int			m_nUpgradeProbabilityLevels = 10;
	float		m_fScale = 1f;
	/// <summary>
	/// Velocity of a bullet before rotation, recomputed from the level speed in SetLevel.
	/// </summary>
	Vector3		m_vSpeed = Vector3.forward;
	#endregion
	
	#region Properties
	WeaponLevel_SingleShot	CurrentWeaponLevel
	{
		get
		{
			return (WeaponLevel_SingleShot)m_CurrentWeaponLevel;
		}
	}
	#endregion
	
	protected override void Awake()
	{
		base.Awake();

		m_CurrentWeaponLevel = new WeaponLevel_SingleShot();
	}
	
	public override void Fire()
	{	
		base.Fire();
		
		Quaternion qTransformRot = m_COTransform.rotation;
		if (!inheritRotation)
		{
			qTransformRot = Quaternion.Euler(0f, 180f, 0f);
		}

		Bullet bullet = CreateBullet(m_COTransform.position, qTransformRot * m_vSpeed);
		if (bullet != null)
		{
			// Bullets without the scale component keep their prefab size.
			BulletScaleAnimation bcScaleAnim = bullet.GetComponent<BulletScaleAnimation>();
			if (bcScaleAnim != null)
			{
				bcScaleAnim.Scale = m_fScale;
			}
		}
	}

	public override void SetLevel( int level )
	{
        if (_WeaponLevels.Length > 0)
        {
            m_nMaxWeaponLevel = UpgradeManager._MaxUpgradeSingleShotLvl;
            
            base.SetLevel(level);

            float fCurrentWeaponUpgradeT = m_nCurrentWeaponUpgradeT;

            WeaponLevel_SingleShot weaponLevelBase = _WeaponLevels[m_nBaseWeaponLevelIdx];

            SetBulletPrefab(weaponLevelBase._Prefab, weaponLevelBase._PrefabLowQuality);
            
            // Scale uses its own min-max fraction across the base level's range, not the blend
            // fraction used for the stats.
            m_fScale = Mathf.Lerp(weaponLevelBase._MinMaxScale.x, weaponLevelBase._MinMaxScale.y, m_nCurrentWeaponUpgradeMinMaxT);

            WeaponLevel_SingleShot weaponLevelCurrent = _WeaponLevels[m_nCurrentWeaponLevelIdx];
            WeaponLevel_SingleShot weaponLevelNext = _WeaponLevels[m_nNextWeaponLevelIdx];
            
            CurrentWeaponLevel._Damage      = Mathf.Lerp(weaponLevelCurrent._Damage, weaponLevelNext._Damage, fCurrentWeaponUpgradeT);
            CurrentWeaponLevel._FireRate    = Mathf.Lerp(weaponLevelCurrent._FireRate, weaponLevelNext._FireRate, fCurrentWeaponUpgradeT);
            CurrentWeaponLevel._Speed       = Mathf.Lerp(weaponLevelCurrent._Speed, weaponLevelNext._Speed, fCurrentWeaponUpgradeT);

            m_vSpeed = Vector3.forward * CurrentWeaponLevel._Speed;

            m_fFireRate = CurrentWeaponLevel._FireRate;
            UpdateFireRateLevel();
        }
	}
	
	protected override int GetMaxLevel()
	{
		return _WeaponLevels.Length;
	}

	protected override void UpdateFireRateLevel()
	{
		// For example, an upgraded multiplier of 2 gives a default of 0.5. Upgrade level 4 becomes
		// 5, fTemp 0.5, and a multiplier of 1 - 0.5 × 0.5 = 0.75. At level 9 and above the clamp
		// reaches 10, giving 0.5.
		float fDefaultFireRateMultipier = 1f / TSingleton<GlobalGameData>.singleton._UpgradedFireRateMultipier;
		
		// The Rapid Fire Upgrade Lv. should start from 1. 
		int upgradeLevel = Mathf.Clamp(FireRateUpgradeLevel + 1, 0, 10);
		float fTemp = upgradeLevel / 10f;
		
		// Get the final upgraded fire rate multiplier
		float fFireRateMultipier = 1f - (1f - fDefaultFireRateMultipier) * fTemp;
		
		// For example, a level fire rate of 0.2 times 0.75 gives a shot interval of 0.15.
		m_fFireRate = CurrentWeaponLevel._FireRate * fFireRateMultipier;		

		UpgradeFireRateProb();
	}

    protected override void UpgradeFireRateProb()
    {       	
		float fDefaultFireRateMultipier = 1f / TSingleton<GlobalGameData>.singleton._UpgradedFireRateMultipier;
			
		// The Rapid Fire Upgrade Lv. should start from 1. Consider the spawned power up also.
		int upgradeLevel = Mathf.Clamp(FireRateUpgradeLevel + 1 + m_nSpawnedPowerups, 0, m_nUpgradeProbabilityLevels);
		
		// Levels 0 to 9 sample the curve at 0 to 0.9. For example, upgrade 3 + 1 + 2 spawned gives
		// 6, sampled at 0.6. Reaching 10 sets the probability to 0.
		if (m_nUpgradeProbabilityLevels > 0 && upgradeLevel <= m_nUpgradeProbabilityLevels - 1)
		{
			float fTemp = (float)upgradeLevel / (float)m_nUpgradeProbabilityLevels;
			
			// Get the final upgrade probability
			m_fUpgradeProb = _UpgradeProbabilityCurve.Evaluate(fTemp);
		}
		else
		{
			m_fUpgradeProb = 0f;
		}
    }
	
	[ContextMenu("Build Upgrade Probability Curve")]
	void BuildUpgrProbCurve()
	{		
		if (_UpgradeProbability != null && _UpgradeProbability.Length > 0)
		{
			// Keys are spaced evenly from 0, so the last one sits below 1.
			float fLevelInterval = 1f / _UpgradeProbability.Length;
			// Build the probability curve
			_UpgradeProbabilityCurve.keys = new Keyframe[0];
			for (int n = 0; n < _UpgradeProbability.Length; ++n)
			{
				_UpgradeProbabilityCurve.AddKey(fLevelInterval * n, _UpgradeProbability[n]);
			}
		}
	}
}
