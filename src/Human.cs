using UnityEngine;

/// <summary>
/// A person on the ground: the ship rescues them by flying over, which counts for the stage's
/// statistics and gives points.
/// </summary>
public class Human : MonoBehaviour
{
	/// <summary>
	/// Not counted in the stage's rescue statistics.
	/// </summary>
	public bool			ignoreStats;

	public int			_Points = 100;
	public GameObject	_RescueFxPrefab;

	bool				m_bRescued;

	void OnTriggerEnter(Collider other)
	{
		if (m_bRescued || Player.singleton == null || other != Player.singleton._ShipCollider)
		{
			return;
		}

		m_bRescued = true;

		if (!ignoreStats)
		{
			Stage.singleton._Stats_HumanRescued++;
		}
		Stage.singleton.AddPoints(_Points);

		if (_RescueFxPrefab)
		{
			Instantiate(_RescueFxPrefab, transform.position, Quaternion.identity);
		}

		Destroy(gameObject);
	}
}
