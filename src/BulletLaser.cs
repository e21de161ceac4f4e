using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's laser beam: while turned on it reaches _Length ahead of its position and deals
/// Damage per second to every enemy within _Width of the beam.
/// </summary>
public class BulletLaser : Bullet
{
	public float	_Length = 20f;
	public float	_Width = 0.5f;

	public Vector3 Position
	{
		set { transform.position = value; }
	}

	public Quaternion Rotation
	{
		set { transform.rotation = value; }
	}

	public void TurnOn()
	{
		gameObject.SetActive(true);
	}

	public void TurnOff()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The beam does not move or leave; it burns what lies along it.
	/// </summary>
	protected override void Update()
	{
		Vector3 vStart = m_COTransform.position;
		Vector3 vDir = m_COTransform.forward;
		float fDamage = Damage * Time.deltaTime;

		// A copy, since a kill removes the enemy from the stage's list.
		List<Enemy> list = new List<Enemy>(Stage.singleton.GetEnemyUnitsList());
		foreach (Enemy enemy in list)
		{
			if (enemy == null || enemy.IsDestroyed)
			{
				continue;
			}

			Vector3 vToEnemy = enemy.Position - vStart;
			float fAlong = Vector3.Dot(vToEnemy, vDir);
			if (fAlong >= 0f && fAlong <= _Length && (vToEnemy - vDir * fAlong).sqrMagnitude <= _Width * _Width)
			{
				enemy.TakeDamage(fDamage);
			}
		}
	}

	protected override void OnTriggerEnter(Collider other)
	{
	}
}
