using UnityEngine;

/// <summary>
/// A shot: moves by the velocity it was created with (times speedMultiplier), hits through the
/// trigger messages (the player's shots damage enemies, the enemies' shots hit the ship) and leaves
/// once it is outside the camera frustum.
/// </summary>
public class Bullet : MonoBehaviour
{
	/// <summary>
	/// Scales the speed of every bullet; the stage sets it at its start.
	/// </summary>
	public static float speedMultiplier = 1f;

	/// <summary>
	/// Radius used for the frustum test, so a bullet leaves only when wholly off screen.
	/// </summary>
	public float		_Radius = 0.1f;

	/// <summary>
	/// Index of the FXManager hit effect; -1 for none.
	/// </summary>
	public int			_HitFxIndex = -1;

	protected Transform	m_COTransform;

	bool				m_bProjectedByPlayer;
	float				m_fDamage;
	Vector3				m_vVelocity;
	bool				m_bHit;

	public bool projectedByPlayer
	{
		get { return m_bProjectedByPlayer; }
		set { m_bProjectedByPlayer = value; }
	}

	public float Damage
	{
		get { return m_fDamage; }
		set { m_fDamage = value; }
	}

	public Vector3 Velocity
	{
		get { return m_vVelocity; }
		set { m_vVelocity = value; }
	}

	/// <summary>
	/// Where the bullet is in the world.
	/// </summary>
	public Vector3 RealPosition
	{
		get { return m_COTransform.position; }
	}

	protected virtual void Awake()
	{
		m_COTransform = transform;
	}

	protected virtual void Update()
	{
		m_COTransform.position += m_vVelocity * (speedMultiplier * Time.deltaTime);

		if (!GameCamera.singleton.IsInsideFrustrum(m_COTransform.position, _Radius))
		{
			if (m_bProjectedByPlayer && Stage.singleton != null)
			{
				Stage.singleton._Stats_ShotsMissed++;
			}
			Destroy(gameObject);
		}
	}

	protected virtual void OnTriggerEnter(Collider other)
	{
		if (m_bHit)
		{
			return;
		}

		if (m_bProjectedByPlayer)
		{
			Enemy enemy = EnemyOf(other);
			if (enemy != null && !enemy.IsDestroyed)
			{
				enemy.TakeDamage(m_fDamage);
				Hit();
			}
		}
		else if (Player.singleton != null && other == Player.singleton._ShipCollider)
		{
			Player.singleton.TakeBulletDamage(this);
			// A hit on the ship ends the kill combo.
			Stage.singleton.ResetPornoPoints(true);
			Hit();
		}
	}

	/// <summary>
	/// The enemy a collider belongs to: the one on its rigidbody's object, else on its own object.
	/// </summary>
	protected static Enemy EnemyOf(Collider other)
	{
		Rigidbody body = other.attachedRigidbody;
		GameObject go = (body != null) ? body.gameObject : other.gameObject;
		return go.GetComponent<Enemy>();
	}

	void Hit()
	{
		m_bHit = true;

		if (_HitFxIndex > -1)
		{
			TSingleton<FXManager>.singleton.HitFX(_HitFxIndex, m_COTransform.position);
		}

		Destroy(gameObject);
	}
}
