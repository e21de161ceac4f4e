using UnityEngine;

/// <summary>
/// Blinks _Renderer between two colours: each colour holds for _BlinkTime seconds,
/// after a start delay of _Delay. A blink can be started in step with another one by passing its
/// timer, phase and remaining delay.
/// </summary>
public class BlinkRenderer : MonoBehaviour
{
	public Renderer	_Renderer;
	public float _BlinkTime	= 0.25f;
	public float _Delay		= 0.0f;

	Color	m_vColorActive;
	Color	m_vColorNotActive;
	bool	m_bIsBlinking		= false;
	bool	m_bIsActiveBlink	= false;
	float	m_fTimer			= 0.0f;
	float	m_fCurrentDelay		= 0.0f;

	public bool IsBlinking
	{
		get { return m_bIsBlinking; }
	}

	/// <summary>
	/// True while the active colour is showing.
	/// </summary>
	public bool IsActiveBlink
	{
		get { return m_bIsActiveBlink; }
	}

	public float Timer
	{
		get { return m_fTimer; }
	}

	public float CurrentDelay
	{
		get { return m_fCurrentDelay; }
	}

	public void StartAnim(Color vColorActive, Color vColorNotActive)
	{
		StartAnim(0.0f, true, vColorActive, vColorNotActive, _Delay);
	}

	public void StartAnim(float fTimer, bool bIsActiveBlink, Color vColorActive, Color vColorNotActive, float fDelay)
	{
		m_vColorActive		= vColorActive;
		m_vColorNotActive	= vColorNotActive;
		m_fTimer			= fTimer;
		m_bIsActiveBlink	= bIsActiveBlink;
		m_fCurrentDelay		= fDelay;
		m_bIsBlinking		= true;
		ApplyColor();
	}

	/// <summary>
	/// Stops on the active colour.
	/// </summary>
	public void Stop()
	{
		if(m_bIsBlinking)
		{
			m_bIsBlinking = false;
			m_bIsActiveBlink = true;
			ApplyColor();
		}
	}

	void ApplyColor()
	{
		_Renderer.material.color = m_bIsActiveBlink ? m_vColorActive : m_vColorNotActive;
	}

	void Update()
	{
		if(!m_bIsBlinking)
		{
			return;
		}

		if(m_fCurrentDelay > 0.0f)
		{
			m_fCurrentDelay -= Time.unscaledDeltaTime;
			return;
		}

		m_fTimer += Time.unscaledDeltaTime;
		if(m_fTimer >= _BlinkTime)
		{
			m_fTimer -= _BlinkTime;
			m_bIsActiveBlink = !m_bIsActiveBlink;
			ApplyColor();
		}
	}
}
