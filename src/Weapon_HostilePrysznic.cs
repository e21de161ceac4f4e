/*
 * A hostile weapon that fires bursts of bullets spread evenly around a full circle, turning the
 * whole pattern a little further with each shot. LateUpdate runs two clocks. m_fFireTime spaces
 * the shots inside a round, and m_fTimer counts down to the next round, which ResetRounds
 * restarts. With a fire FX sequence assigned, shooting stays disabled until Fire is called, and
 * the round timer is parked at infinity. Each shot turns particle emission on, and it is turned
 * off again when a finite round ends or the game is over.
 */
using UnityEngine;

public class Weapon_HostilePrysznic : WeaponHostile
{
	int m_nRound;

	float m_fFireDelay;

	bool m_bEnabled;

	float m_fRoundTime = Mathf.Infinity;

	float m_fTimer = Mathf.Infinity;

	public int _Rounds = 1;

	public int _Bullets;

	public float _FireDeltaTime = 0.1f;

	public float _Offset;

	/// <summary>
	/// Extra yaw added to the whole ring, growing by _FireDeltaAngle per shot and cleared by
	/// ResetRounds.
	/// </summary>
	float m_fFireAngle;
	public float _FireDeltaAngle;	

	public ParticleSystem _OnFireParticleFX;
	

	protected override void Awake()
	{
		base.Awake();

		EnableParticleFX(false);
	}

	protected override void Start () 
	{
		base.Start();

		m_nRound = _Rounds;
		m_fFireRate = _FireDeltaTime;
		// Without an FX sequence the weapon fires on its own from the start; with one, it waits
		// for Fire.
		m_bEnabled = _FireFxSequence == null;
	}

	protected override void LateUpdate ()
	{
		float fDeltaTime = Time.deltaTime;

		m_fFireTime += fDeltaTime;
		// If _Rounds is zero or less, shots are unlimited: m_nRound just keeps going negative and
		// the check still passes.
		if (m_bEnabled && m_fFireTime >= m_fFireRate && (m_nRound > 0 || _Rounds <= 0))
		{
			m_nRound--;
			m_fFireTime = 0f;

			if (GameCamera.singleton.IsInsideFrustrum(m_COTransform.position))
			{
				FireBullet();
			}
			else
			{
				// When the muzzle is off screen, the rest of the round is dropped rather than
				// fired later.
				m_nRound = 0;
			}
		}

		// Only finite rounds switch the particles off, so an unlimited weapon keeps emitting.
		if (m_nRound <= 0 && _Rounds > 0)
		{
			EnableParticleFX(false);
		}

		m_fTimer -= fDeltaTime;
		if (m_fTimer <= 0f)
		{
			m_fTimer = m_fRoundTime;

			if (GameCamera.singleton.IsInsideFrustrum(m_COTransform.position))
			{
				if (_FireFxSequence)
				{
					// loop to infinite
					_FireFxSequence.ResetSequence();
					m_bEnabled = false;
					m_fTimer = Mathf.Infinity;
				}
				else
				{
					// Restarts the burst at once; the shots then come from the first block on
					// later frames, spaced by m_fFireRate.
					ResetRounds();

					if (animOnFire)
					{					
						OnFire();
						
						// reset wait time
						SetDelay(m_fFireDelay);

						// add fire delay to total fire time
						m_fTimer = m_fRoundTime + m_fFireDelay;
					}
				}
			}
		}
	}

	public override void SetDelay(float delay)
	{
		base.SetDelay(delay);

		m_fTimer = delay;
		// The delay is kept so that each later round through the animOnFire branch adds it again.
		m_fFireDelay = delay;
	}

	public override void SetFireRate( float rate )
	{
		// Sets the gap between rounds; the spacing of shots inside a round stays m_fFireRate,
		// taken from _FireDeltaTime.
		m_fTimer = m_fRoundTime = rate;
	}

	public void ResetRounds()
	{
		m_fFireAngle = 0f;
		m_fFireTime = 0f;
		m_nRound = _Rounds;
	}

	public override void Fire ()
	{
		base.Fire();

		m_fTimer = m_fRoundTime;

		ResetRounds();

		m_bEnabled = true;
	} 

	// sequence update
	void FireBullet()
	{
		FireSfx();
		EnableParticleFX(true);
		
		Quaternion qTransformRot = m_COTransform.rotation;
		if (!inheritRotation)
		{
			qTransformRot = Quaternion.Euler(0f, 180f, 0f);
		}
		
		// For example, _Bullets = 4 gives a = 90, so bullets leave at yaw 90, 180, 270 and 360
		// degrees plus m_fFireAngle. With zero bullets the loop never runs.
		float a = (360f / (float)_Bullets);
		// Each bullet spawns _Offset units out from the muzzle along its own direction.
		Vector3 vOffset = Vector3.forward * _Offset;
		for (int n = 0; n < _Bullets; ++n)
		{
			Quaternion qRotation = Quaternion.Euler(0f, 90 + m_fFireAngle + a * (float)n, 0f) * qTransformRot;
			CreateBullet(m_COTransform.position + qRotation * vOffset, qRotation * (Vector3.forward * _BulletSpeed));
		}
		
		m_fFireAngle += _FireDeltaAngle;
	}

	protected override void EvGameOver()
	{
		base.EvGameOver();
		
		EnableParticleFX(false);
	}

	void EnableParticleFX(bool bEnable)
	{
		if (_OnFireParticleFX != null)
		{
			_OnFireParticleFX.enableEmission = bEnable;
		}	
	}
}
