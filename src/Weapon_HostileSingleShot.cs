/*
 * A hostile weapon that, on each Fire, spawns one bullet at the muzzle along its facing, or along
 * a fixed 180-degree yaw when rotation isn't inherited.
 */
using UnityEngine;

public class Weapon_HostileSingleShot : WeaponHostile
{
	public override void Fire ()
	{
		base.Fire();
		
		Quaternion qTransformRot = m_COTransform.rotation;
		if (!inheritRotation)
		{
			qTransformRot = Quaternion.Euler(0f, 180f, 0f);
		}
		
        CreateBullet(m_COTransform.position, qTransformRot * (Vector3.forward * _BulletSpeed));
	}
}
