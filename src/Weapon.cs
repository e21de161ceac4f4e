using UnityEngine;

/// <summary>
/// Shared base of the player's and the enemies' weapons: the muzzle transform, the time between
/// shots and the firing animation.
/// </summary>
public class Weapon : MonoBehaviour
{
	/// <summary>
	/// When false, shots go along the world's facing turned 180 degrees about Y instead of the
	/// muzzle's rotation.
	/// </summary>
	public bool			inheritRotation = true;

	/// <summary>
	/// Played by OnFire.
	/// </summary>
	public Animation	animOnFire;

	protected Transform	m_COTransform;

	/// <summary>
	/// Seconds between two shots; a player weapon left at 0 fires only when told to.
	/// </summary>
	protected float		m_fFireRate;

	/// <summary>
	/// Seconds since the last shot.
	/// </summary>
	protected float		m_fFireTime;

	protected virtual void Awake()
	{
		m_COTransform = transform;
	}

	public virtual void Fire()
	{
	}

	/// <summary>
	/// Plays the firing animation, if the weapon has one.
	/// </summary>
	public void OnFire()
	{
		if (animOnFire)
		{
			animOnFire.Play();
		}
	}

	public bool IsPlayerWeapon()
	{
		return this is WeaponPlayer;
	}

	/// <summary>
	/// Spawns a bullet of the prefab at the position, moving at the velocity, with the damage and the
	/// side of this weapon.
	/// </summary>
	protected Bullet SpawnBullet(Bullet prefab, Vector3 vPosition, Vector3 vVelocity, float fDamage)
	{
		if (prefab == null)
		{
			return null;
		}

		Bullet bullet = (Bullet)Instantiate(prefab, vPosition, Quaternion.LookRotation(vVelocity.sqrMagnitude > 0f ? vVelocity : Vector3.forward));
		bullet.projectedByPlayer = IsPlayerWeapon();
		bullet.Damage = fDamage;
		bullet.Velocity = vVelocity;
		return bullet;
	}
}
