/*
 * A hostile weapon that uses the same two-clock round logic as the ring weapon, but each shot is a
 * single bullet. m_fFireTime spaces the shots inside a round, and m_fTimer restarts rounds at the
 * interval given by SetFireRate. With a fire FX sequence assigned, firing stays disabled until
 * Fire is called. Each bullet leaves along the muzzle facing, or a fixed 180-degree yaw, turned by
 * a random yaw within _Spread.
 */
using UnityEngine;

public class Weapon_HostileSikacz : WeaponHostile
{
	int m_nRound;

	float m_fFireDelay;

	float m_fRoundTime = Mathf.Infinity;

	float m_fTimer = Mathf.Infinity;

	bool m_bEnabled;

	public int _Rounds = 1;

	public float _FireDeltaTime = 0.1f;

	public float _Spread;

    protected override void Start()
	{
		base.Start();

		m_nRound = _Rounds;
		m_fFireRate = _FireDeltaTime;
		// Firing starts on its own only when no FX sequence is assigned.
		m_bEnabled = _FireFxSequence == null;
	}

	protected override void LateUpdate ()
	{
		float fDeltaTime = Time.deltaTime;

		m_fFireTime += fDeltaTime;
		// A _Rounds value of zero or less means no limit on shots per round.
		if ( m_bEnabled && m_fFireTime >= m_fFireRate && (m_nRound > 0 || _Rounds <= 0) )
		{
			m_nRound--;
			m_fFireTime = 0f;

            if (GameCamera.singleton.IsInsideFrustrum(m_COTransform.position))
			{
				FireBullet();
			}
			else
			{
				// Off screen, the rest of the round is dropped.
				m_nRound = 0;
			}
		}

		m_fTimer -= fDeltaTime;
		if ( m_fTimer <= 0f )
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

	public override void SetDelay( float delay )
	{
		base.SetDelay(delay);

		m_fTimer = delay;
		m_fFireDelay = delay;
	}

	public override void SetFireRate( float rate )
	{
		// Round interval only; shot spacing stays _FireDeltaTime.
		m_fTimer = m_fRoundTime = rate;
	}

	public void ResetRounds()
	{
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
		
		Quaternion qTransformRot = m_COTransform.rotation;
		if (!inheritRotation)
		{
			qTransformRot = Quaternion.Euler(0f, 180f, 0f);
		}
		
		if (_Spread > float.Epsilon)
		{
			// For example, _Spread = 30 picks a yaw between -15 and +15 degrees on each shot.
			qTransformRot = Quaternion.Euler(0f, Random.Range(-_Spread * 0.5f, _Spread * 0.5f), 0f) * qTransformRot;
		}
		
        CreateBullet(m_COTransform.position, qTransformRot * (Vector3.forward * _BulletSpeed));
	}
}
