using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A group of EnemiesNo units of EnemyPrefab: once the stage has started and the camera reaches the
/// wave they are spawned at its position one every _SpawnInterval seconds and fly at _UnitVelocity
/// (in the wave's space).
/// Units that fly out of sight behind the camera are removed. When every unit has been killed the
/// wave is destroyed and raises EventWaveAllUnitsDestroyed.
/// </summary>
public class Wave : MonoBehaviour
{
	public GameObject	EnemyPrefab;
	public int			EnemiesNo = 1;
	public float		_SpawnInterval = 0.5f;
	public Vector3		_UnitVelocity = Vector3.back;

	public event Action	EventWaveAllUnitsDestroyed;

	List<Enemy>			m_vUnits = new List<Enemy>();
	List<Enemy>			m_vSeenUnits = new List<Enemy>();
	bool				m_bStarted;
	int					m_nSpawned;
	int					m_nKilled;
	float				m_fSpawnTimer;
	bool				m_bDestroyed;

	void Awake()
	{
		Enemy.onKilledEvent += EvEnemyKilled;
	}

	void OnDestroy()
	{
		Enemy.onKilledEvent -= EvEnemyKilled;
	}

	void Update()
	{
		if (!m_bStarted)
		{
			if (!Stage.singleton.isStarted() || !GameCamera.singleton.IsInsideFrustrum(transform.position, 0f, true))
			{
				return;
			}
			m_bStarted = true;
			m_fSpawnTimer = 0f;
		}

		m_fSpawnTimer -= Time.deltaTime;
		while (m_nSpawned < EnemiesNo && m_fSpawnTimer <= 0f)
		{
			SpawnUnit();
			m_fSpawnTimer += _SpawnInterval;
		}

		Vector3 vStep = transform.rotation * _UnitVelocity * Time.deltaTime;
		for (int i = m_vUnits.Count - 1; i >= 0; i--)
		{
			Enemy unit = m_vUnits[i];
			if (unit == null)
			{
				m_vUnits.RemoveAt(i);
				continue;
			}

			unit.transform.position += vStep;

			if (unit.isVisible)
			{
				if (!m_vSeenUnits.Contains(unit))
				{
					m_vSeenUnits.Add(unit);
				}
			}
			else if (m_vSeenUnits.Contains(unit))
			{
				// Flew out of sight: it leaves without counting as a kill.
				m_vSeenUnits.Remove(unit);
				m_vUnits.RemoveAt(i);
				Stage.singleton.GetEnemyUnitsList().Remove(unit);
				Destroy(unit.gameObject);
			}
		}
	}

	void SpawnUnit()
	{
		m_nSpawned++;

		GameObject go = (GameObject)Instantiate(EnemyPrefab, transform.position, transform.rotation);
		Enemy unit = go.GetComponent<Enemy>();
		if (unit != null)
		{
			m_vUnits.Add(unit);
		}
	}

	void EvEnemyKilled(Enemy enemy)
	{
		if (!m_vUnits.Contains(enemy))
		{
			return;
		}

		m_vUnits.Remove(enemy);
		m_vSeenUnits.Remove(enemy);
		m_nKilled++;

		if (m_nKilled >= EnemiesNo && !m_bDestroyed)
		{
			m_bDestroyed = true;
			if (EventWaveAllUnitsDestroyed != null)
			{
				EventWaveAllUnitsDestroyed();
			}
		}
	}

	/// <summary>
	/// Every unit of the wave has been killed.
	/// </summary>
	public bool isWaveDestroyed()
	{
		return m_bDestroyed;
	}

	/// <summary>
	/// Makes the wave spawn again when the camera next reaches it (the endless stage moves it ahead
	/// each lap).
	/// </summary>
	public void Reset()
	{
		m_bStarted = false;
		m_bDestroyed = false;
		m_nSpawned = 0;
		m_nKilled = 0;
		m_vUnits.Clear();
		m_vSeenUnits.Clear();
	}
}
