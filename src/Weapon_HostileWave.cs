/*
 * A hostile weapon whose per-frame update and Fire both do nothing. It acts only on Detonate,
 * which plays its audio and spawns one bullet at its position with no rotation.
 */
using UnityEngine;

public class Weapon_HostileWave : WeaponHostile
{
	protected override void LateUpdate ()
	{

	}

	public override void Fire()
	{		
		
	}

	public override void Detonate ()
	{
		if (audio)
		{
			audio.Play();
		}
		
		Bullet bullet = (Bullet)Instantiate(_BulletPrefab, m_COTransform.position, Quaternion.identity);
		if (bullet != null)
		{
			// The spawned bullet is flagged as player-projected and given this weapon's damage.
			bullet.gameObject.hideFlags = HideFlags.HideAndDontSave;
			bullet.projectedByPlayer = true;
			bullet.Damage = _BulletDamage;
		}
	}
}
