/*
 * A player missile launcher that fires homing missiles angled away from the muzzle facing. Below
 * level 31 it alternates sides each shot; from level 31 on it fires both sides at once. SetLevel
 * picks the prefab and blends fire rate, speeds and turn rates between neighbouring level entries,
 * halving damage in two-sided mode. FireMissile copies the speeds and turn limits onto each
 * BulletMissile. TargetFound reports whether any visible enemy that missiles can lock onto is in
 * the stage list.
 */
using UnityEngine;
using System.Collections.Generic;

public class Weapon_Missile : WeaponPlayer 
{
	#region Structure
	[System.Serializable]
	public class WeaponLevel_Missile : WeaponLevel
	{
		public float	_FireRate;

		public float	_StartSpeed;
		public float 	_EndSpeed;

		public float	_AngularSpeedDelta = 2f;
		public float	_AngularSpeedMax = 9f;

		public float	_FireAngle = 45f;
	}

	public WeaponLevel_Missile[]		_WeaponLevels;
	#endregion

	#region Variables
	/// <summary>
	/// Side for the next single-sided shot; it flips after each one.
	/// </summary>
	bool			m_bLeftSide;
	bool			m_bBothSides;
	#endregion

	#region Properties
	WeaponLevel_Missile	CurrentWeaponLevel
	{
		get
		{
			return (WeaponLevel_Missile)m_CurrentWeaponLevel;
		}
	}
	#endregion

	protected override void Awake()
	{
		base.Awake();

		m_CurrentWeaponLevel = new WeaponLevel_Missile();
	}

	public override void Fire ()
	{
		base.Fire();
		
		float fBulletAngle = CurrentWeaponLevel._FireAngle;

		Quaternion qTransformRot = m_COTransform.rotation;
		if (!inheritRotation)
		{
			qTransformRot = Quaternion.Euler(0f, 180f, 0f);
		}

		// For example, _FireAngle 45 gives one missile at -45 degrees yaw and one at +45.
		if (m_bBothSides)
		{
			FireMissile(Quaternion.Euler(0f, -fBulletAngle, 0f) * qTransformRot);
			FireMissile(Quaternion.Euler(0f, +fBulletAngle, 0f) * qTransformRot);
		}
		else
		{
			if (m_bLeftSide)
			{
				FireMissile(Quaternion.Euler(0f, -fBulletAngle, 0f) * qTransformRot);
			}
			else
			{
				FireMissile(Quaternion.Euler(0f, +fBulletAngle, 0f) * qTransformRot);
			}

			m_bLeftSide = !m_bLeftSide;			
		}
	}

	void FireMissile(Quaternion qRotation)
	{
        // The explicit cast expects the created bullet to be a BulletMissile; any other bullet
        // type throws an InvalidCastException.
        BulletMissile missile = (BulletMissile)CreateBullet(m_COTransform.position, qRotation * (Vector3.forward * CurrentWeaponLevel._StartSpeed));
		if (missile != null)
		{
			missile.startSpeed = CurrentWeaponLevel._StartSpeed;
			missile.endSpeed = CurrentWeaponLevel._EndSpeed;
			
			// The return turn rate starts equal to the turn rate.
			missile.deltaDRot = missile.returnDRot = CurrentWeaponLevel._AngularSpeedDelta;
			missile.maxDRot = CurrentWeaponLevel._AngularSpeedMax; 
		}
	}

	protected override bool TargetFound()
	{
		bool found = false;

		List<Enemy> list = Stage.singleton.GetEnemyUnitsList();
		foreach (Enemy enemy in list)
		{
			// Null entries are skipped, and the search stops at the first match.
			if (enemy != null && enemy.isVisible && enemy.lockByMissiles)
			{
				found = true;
				break;
			}
		}

		return found;
	}

	public override void SetLevel( int level )
	{
        if (_WeaponLevels.Length > 0)
        {
            // From level 31 on, two missiles per shot each deal half damage. For example, damage
            // 40 becomes 20 per missile, so the total per shot stays the same.
            m_bBothSides = level > 30;
            float fMultiplier = m_bBothSides ? 0.5f : 1f;

            m_nMaxWeaponLevel = UpgradeManager._MaxUpgradeMissileLvl;

            base.SetLevel(level);

            float fCurrentWeaponUpgradeT = m_nCurrentWeaponUpgradeT;

            WeaponLevel_Missile weaponLevelBase = _WeaponLevels[m_nBaseWeaponLevelIdx];

            SetBulletPrefab(weaponLevelBase._Prefab, weaponLevelBase._PrefabLowQuality);

            WeaponLevel_Missile weaponLevelCurrent = _WeaponLevels[m_nCurrentWeaponLevelIdx];
            WeaponLevel_Missile weaponLevelNext = _WeaponLevels[m_nNextWeaponLevelIdx];

            CurrentWeaponLevel._Damage = Mathf.Lerp(weaponLevelCurrent._Damage, weaponLevelNext._Damage, fCurrentWeaponUpgradeT) * fMultiplier;
            CurrentWeaponLevel._FireRate                = Mathf.Lerp(weaponLevelCurrent._FireRate, weaponLevelNext._FireRate, fCurrentWeaponUpgradeT);
            CurrentWeaponLevel._StartSpeed              = Mathf.Lerp(weaponLevelCurrent._StartSpeed, weaponLevelNext._StartSpeed, fCurrentWeaponUpgradeT);
            CurrentWeaponLevel._EndSpeed                = Mathf.Lerp(weaponLevelCurrent._EndSpeed, weaponLevelNext._EndSpeed, fCurrentWeaponUpgradeT);
            CurrentWeaponLevel._AngularSpeedDelta       = Mathf.Lerp(weaponLevelCurrent._AngularSpeedDelta, weaponLevelNext._AngularSpeedDelta, fCurrentWeaponUpgradeT);
            CurrentWeaponLevel._AngularSpeedMax         = Mathf.Lerp(weaponLevelCurrent._AngularSpeedMax, weaponLevelNext._AngularSpeedMax, fCurrentWeaponUpgradeT);
            // The fire angle is not blended; it comes from the current entry alone.
            CurrentWeaponLevel._FireAngle = weaponLevelCurrent._FireAngle;

            // Shot spacing follows the blended fire rate.
            m_fFireRate = CurrentWeaponLevel._FireRate;
        }
	}
	
	protected override int GetMaxLevel()
	{
		return _WeaponLevels.Length;
	}
}
