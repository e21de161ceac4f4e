using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Homing missile: speeds up from startSpeed to endSpeed and turns toward the nearest visible enemy
/// that accepts missile locks. Its turn rate (radians per second) starts at returnDRot and grows by
/// deltaDRot each second up to maxDRot while it has a target.
/// </summary>
public class BulletMissile : Bullet
{
	public float	startSpeed = 5f;
	public float	endSpeed = 10f;
	public float	deltaDRot = 2f;
	public float	returnDRot = 2f;
	public float	maxDRot = 9f;

	/// <summary>
	/// Seconds from startSpeed to endSpeed.
	/// </summary>
	public float	_SpeedUpTime = 1f;

	Enemy			m_Target;
	float			m_fDRot;
	float			m_fTime;

	void Start()
	{
		m_fDRot = returnDRot;
	}

	protected override void Update()
	{
		float fDeltaTime = Time.deltaTime;
		m_fTime += fDeltaTime;

		if (m_Target == null || m_Target.IsDestroyed || !m_Target.isVisible)
		{
			m_Target = FindTarget();
		}

		Vector3 vDir = (Velocity.sqrMagnitude > 0f) ? Velocity.normalized : m_COTransform.forward;

		if (m_Target != null)
		{
			m_fDRot = Mathf.Min(m_fDRot + deltaDRot * fDeltaTime, maxDRot);

			Vector3 vToTarget = m_Target.Position - m_COTransform.position;
			float fAngle = Vector3.Angle(vDir, vToTarget);
			if (fAngle > 0f && vToTarget.sqrMagnitude > 0f)
			{
				Vector3 vAxis = Vector3.Cross(vDir, vToTarget);
				if (vAxis.sqrMagnitude <= 0f)
				{
					// Target straight behind: any turn axis will do.
					vAxis = Vector3.up;
				}
				float fStep = Mathf.Min(fAngle, m_fDRot * Mathf.Rad2Deg * fDeltaTime);
				vDir = Quaternion.AngleAxis(fStep, vAxis) * vDir;
			}
		}
		else
		{
			m_fDRot = returnDRot;
		}

		float fSpeed = (_SpeedUpTime > 0f) ? Mathf.Lerp(startSpeed, endSpeed, m_fTime / _SpeedUpTime) : endSpeed;
		Velocity = vDir * fSpeed;
		m_COTransform.rotation = Quaternion.LookRotation(vDir);

		base.Update();
	}

	Enemy FindTarget()
	{
		Enemy best = null;
		float fBestSqrDistance = float.MaxValue;

		List<Enemy> list = Stage.singleton.GetEnemyUnitsList();
		foreach (Enemy enemy in list)
		{
			if (enemy != null && !enemy.IsDestroyed && enemy.isVisible && enemy.lockByMissiles)
			{
				float fSqrDistance = (enemy.Position - m_COTransform.position).sqrMagnitude;
				if (fSqrDistance < fBestSqrDistance)
				{
					fBestSqrDistance = fSqrDistance;
					best = enemy;
				}
			}
		}

		return best;
	}
}
