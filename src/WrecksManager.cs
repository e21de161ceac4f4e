using UnityEngine;

/// <summary>
/// Measures how far the camera flies in a stage and adds each completed stage's flight to the
/// distance flown in all ("WrecksTotalDistance" in PlayerPrefs).
/// </summary>
public class WrecksManager : TSingleton<WrecksManager>
{
	float	m_fDistance;

	/// <summary>
	/// Distance flown in the current stage.
	/// </summary>
	public float Distance
	{
		get { return m_fDistance; }
	}

	public void AddDistance(float fDistance)
	{
		m_fDistance += fDistance;
	}

	public void onLevelCompleted()
	{
		PlayerPrefs.SetFloat("WrecksTotalDistance", PlayerPrefs.GetFloat("WrecksTotalDistance", 0f) + m_fDistance);
		m_fDistance = 0f;
	}
}
