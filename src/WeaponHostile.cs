using UnityEngine;

/// <summary>
/// Base of the enemies' weapons: after a start delay it fires every m_fFireRate seconds while its
/// muzzle is on screen. Bullets take the stage's bullet speed multiplier and the difficulty's damage
/// multiplier.
/// </summary>
public class WeaponHostile : Weapon
{
	public Bullet			_BulletPrefab;
	public float			_BulletDamage = 1f;
	public float			_BulletSpeed = 5f;

	/// <summary>
	/// Seconds before the first shot.
	/// </summary>
	public float			_Delay;

	/// <summary>
	/// Seconds between shots.
	/// </summary>
	public float			_FireRate = 1f;

	/// <summary>
	/// When set, the weapon's rounds are started by this sequence.
	/// </summary>
	public IDT_FxSequencer	_FireFxSequence;

	public ParticleSystem	_FireFx;

	protected override void Awake()
	{
		base.Awake();

		Stage.EventGameOver += EvGameOver;
	}

	protected virtual void OnDestroy()
	{
		Stage.EventGameOver -= EvGameOver;
	}

	protected virtual void Start()
	{
		SetFireRate(_FireRate);
		SetDelay(_Delay);
	}

	protected virtual void LateUpdate()
	{
		m_fFireTime += Time.deltaTime;
		if (m_fFireTime >= m_fFireRate)
		{
			m_fFireTime = 0f;

			if (GameCamera.singleton.IsInsideFrustrum(m_COTransform.position))
			{
				FireSfx();
				Fire();
				OnFire();
			}
		}
	}

	/// <summary>
	/// The next shot comes after delay seconds plus the fire rate.
	/// </summary>
	public virtual void SetDelay(float delay)
	{
		m_fFireTime = -delay;
	}

	public virtual void SetFireRate(float rate)
	{
		m_fFireRate = rate;
	}

	/// <summary>
	/// Called when the weapon's enemy is destroyed; weapons that explode override it.
	/// </summary>
	public virtual void Detonate()
	{
	}

	/// <summary>
	/// The shot's sound and muzzle effect.
	/// </summary>
	protected void FireSfx()
	{
		if (audio)
		{
			audio.Play();
		}

		if (_FireFx)
		{
			_FireFx.Play();
		}
	}

	protected Bullet CreateBullet(Vector3 vPosition, Vector3 vVelocity)
	{
		float fDamage = _BulletDamage * TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty).damageMultiplier;
		return SpawnBullet(_BulletPrefab, vPosition, vVelocity * Stage.singleton._BulletsSpeedMultipier, fDamage);
	}

	protected virtual void EvGameOver()
	{
		enabled = false;
	}
}
