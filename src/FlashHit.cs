using UnityEngine;

/// <summary>
/// Flashes the object's renderers in _FlashColor when hit: once for a moment, or blinking for a
/// while (the revived ship).
/// </summary>
public class FlashHit : MonoBehaviour
{
	public Renderer[]	_Renderers;
	public Color		_FlashColor = Color.white;

	Color[]				m_vColors;
	float				m_fFlashTime;
	float				m_fPeriod;
	float				m_fPeriodTime;
	bool				m_bFlashing;

	void Awake()
	{
		m_vColors = new Color[_Renderers.Length];
		for (int i = 0; i < _Renderers.Length; i++)
		{
			if (_Renderers[i] != null)
			{
				m_vColors[i] = _Renderers[i].material.color;
			}
		}
	}

	/// <summary>
	/// One flash lasting fTime seconds.
	/// </summary>
	public void FlashOnce(float fTime)
	{
		m_fPeriod = 0f;
		m_fFlashTime = fTime;
		SetFlash(true);
	}

	/// <summary>
	/// Blinks, switching every fPeriod seconds, for fTime seconds.
	/// </summary>
	public void FlashPeriod(float fPeriod, float fTime)
	{
		m_fPeriod = fPeriod;
		m_fPeriodTime = fPeriod;
		m_fFlashTime = fTime;
		SetFlash(true);
	}

	void Update()
	{
		if (m_fFlashTime <= 0f)
		{
			return;
		}

		float fDeltaTime = Time.deltaTime;
		m_fFlashTime -= fDeltaTime;
		if (m_fFlashTime <= 0f)
		{
			SetFlash(false);
			return;
		}

		if (m_fPeriod > 0f)
		{
			m_fPeriodTime -= fDeltaTime;
			if (m_fPeriodTime <= 0f)
			{
				m_fPeriodTime += m_fPeriod;
				SetFlash(!m_bFlashing);
			}
		}
	}

	void SetFlash(bool bFlash)
	{
		m_bFlashing = bFlash;
		for (int i = 0; i < _Renderers.Length; i++)
		{
			if (_Renderers[i] != null)
			{
				_Renderers[i].material.color = bFlash ? _FlashColor : m_vColors[i];
			}
		}
	}
}
