using UnityEngine;
using System;

/// <summary>
/// The bonus stage's clock: counts _TotalTime down while the stage is played and reports it every
/// frame (fraction left, seconds left, colour, whether to show it); the colour turns _WarningColor
/// in the last _WarningTime seconds. At zero the stage is lost.
/// </summary>
public class TimeBomb : MonoBehaviour
{
	public static event Action<float, float, Color, bool>	EventTimeUpdated;

	public float	_TotalTime = 60f;
	public float	_WarningTime = 10f;
	public Color	_NormalColor = Color.white;
	public Color	_WarningColor = Color.red;

	float			m_fTimeLeft;
	bool			m_bRunning;

	void Awake()
	{
		m_fTimeLeft = _TotalTime;
		Stage.EventStartGame += EvStartGame;
		Stage.EventGameOver += EvStop;
		Stage.EventDelayedGameCompletedStarted += EvStop;
	}

	void OnDestroy()
	{
		Stage.EventStartGame -= EvStartGame;
		Stage.EventGameOver -= EvStop;
		Stage.EventDelayedGameCompletedStarted -= EvStop;
	}

	void Update()
	{
		if (!m_bRunning)
		{
			return;
		}

		m_fTimeLeft = Mathf.Max(m_fTimeLeft - Time.deltaTime, 0f);

		if (EventTimeUpdated != null)
		{
			float fPercent = (_TotalTime > 0f) ? m_fTimeLeft / _TotalTime : 0f;
			EventTimeUpdated(fPercent, m_fTimeLeft, (m_fTimeLeft <= _WarningTime) ? _WarningColor : _NormalColor, true);
		}

		if (m_fTimeLeft <= 0f)
		{
			m_bRunning = false;
			Stage.singleton.EvGameOver();
		}
	}

	void EvStartGame()
	{
		m_fTimeLeft = _TotalTime;
		m_bRunning = true;
	}

	void EvStop()
	{
		m_bRunning = false;
	}
}
