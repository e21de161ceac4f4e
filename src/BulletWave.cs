using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A growing ring (the mega bomb, an exploding enemy): its radius grows at GrowthSpeed up to Range.
/// Every enemy it reaches takes Damage once and the other side's bullets inside it are removed. The
/// flag projectedByPlayer marks an enemy's wave (Weapon_HostileWave sets it, the mega bomb does not):
/// such a wave hits the ship once instead.
/// </summary>
public class BulletWave : Bullet
{
	public static event Action<BulletWave>	EventBulletWaveCreated;
	public static event Action<BulletWave>	EventBulletWaveDestroyed;

	public float		_GrowthSpeed = 10f;
	public float		_Range = 10f;

	float				m_fRadius;
	bool				m_bActive;
	bool				m_bPlayerHit;
	HashSet<Enemy>		m_vHitEnemies = new HashSet<Enemy>();

	public float GrowthSpeed
	{
		set { _GrowthSpeed = value; }
	}

	public float Range
	{
		set { _Range = value; }
	}

	public Vector3 Position
	{
		get { return transform.position; }
	}

	/// <summary>
	/// Bullets and laser particles closer than this (squared) to the centre are removed.
	/// </summary>
	public float SqrBulletKillRadius
	{
		get { return m_fRadius * m_fRadius; }
	}

	/// <summary>
	/// Starts the wave from its centre. A wave that nobody activates starts by itself.
	/// </summary>
	public void ActivateBullet()
	{
		m_fRadius = 0f;
		m_bActive = true;
		m_vHitEnemies.Clear();

		if (EventBulletWaveCreated != null)
		{
			EventBulletWaveCreated(this);
		}
	}

	void Start()
	{
		if (!m_bActive)
		{
			ActivateBullet();
		}
	}

	protected override void Update()
	{
		if (!m_bActive)
		{
			return;
		}

		m_fRadius = Mathf.Min(m_fRadius + _GrowthSpeed * Time.deltaTime, _Range);
		Vector3 vCentre = Position;
		float fSqrRadius = SqrBulletKillRadius;
		bool bBomb = !projectedByPlayer;

		if (bBomb)
		{
			// A copy, since a kill removes the enemy from the stage's list.
			List<Enemy> list = new List<Enemy>(Stage.singleton.GetEnemyUnitsList());
			foreach (Enemy enemy in list)
			{
				if (enemy != null && !enemy.IsDestroyed && !m_vHitEnemies.Contains(enemy) && (enemy.Position - vCentre).sqrMagnitude <= fSqrRadius)
				{
					m_vHitEnemies.Add(enemy);
					enemy.TakeDamage(Damage);
				}
			}
		}
		else if (!m_bPlayerHit && Player.singleton != null && (Player.singleton.Position - vCentre).sqrMagnitude <= fSqrRadius)
		{
			m_bPlayerHit = true;
			Player.singleton.TakeBulletDamage(this);
		}

		foreach (UnityEngine.Object obj in FindObjectsOfType(typeof(Bullet)))
		{
			Bullet bullet = (Bullet)obj;
			if (bullet.projectedByPlayer != bBomb && !(bullet is BulletWave) && !(bullet is BulletLaser)
				&& (bullet.RealPosition - vCentre).sqrMagnitude <= fSqrRadius)
			{
				Destroy(bullet.gameObject);
			}
		}

		if (m_fRadius >= _Range)
		{
			Destroy(gameObject);
		}
	}

	protected override void OnTriggerEnter(Collider other)
	{
	}

	void OnDestroy()
	{
		if (m_bActive && EventBulletWaveDestroyed != null)
		{
			EventBulletWaveDestroyed(this);
		}
	}
}
