using System;
using UnityEngine;

/// <summary>
/// The full-screen fade between screens: Visible fades _Renderer to opaque or back to clear over
/// the fade time in real time, then raises EventEndShowing or EventEndHiding. Fading in locks the
/// game's input; the end of a fade out unlocks it again unless LockInput keeps it locked.
/// SetVisble [sic] switches at once, without events and without touching the input. A scene
/// opens with a fade out.
/// </summary>
public class FadeScreen : TSingleton<FadeScreen>
{
	public static event Action EventEndShowing;
	public static event Action EventEndHiding;

	public Renderer	_Renderer;
	public float	_DefaultFadeTime	= 0.5f;

	float			m_fFadeTime			= -1.0f;
	/// <summary>0 is clear, 1 is opaque.</summary>
	float			m_fAlpha			= 0.0f;
	bool			m_bVisible			= false;
	/// <summary>Set by Visible until the fade reaches its end and the event has been raised.</summary>
	bool			m_bFading			= false;
	bool			m_bLockInput		= false;

	public float DefaultFadeTime
	{
		get { return _DefaultFadeTime; }
	}

	public bool LockInput
	{
		get { return m_bLockInput; }
		set { m_bLockInput = value; }
	}

	/// <summary>
	/// Every set raises the end event once the fade gets there, even when it already was there.
	/// </summary>
	public bool Visible
	{
		get
		{
			return m_bVisible;
		}
		set
		{
			m_bVisible = value;
			m_bFading = true;

			if(value)
			{
				GameInput.IsActive = false;
			}
		}
	}

	public void SetVisble(bool bVisible)
	{
		m_bVisible = bVisible;
		m_bFading = false;
		m_fAlpha = bVisible ? 1.0f : 0.0f;
		ApplyAlpha();
	}

	/// <summary>
	/// Used by every later fade until set again.
	/// </summary>
	public void SetFadeTime(float fFadeTime)
	{
		m_fFadeTime = fFadeTime;
	}

	float FadeTime
	{
		get { return m_fFadeTime < 0.0f ? _DefaultFadeTime : m_fFadeTime; }
	}

	void ApplyAlpha()
	{
		if(_Renderer != null)
		{
			Color vColor = _Renderer.material.color;
			vColor.a = m_fAlpha;
			_Renderer.material.color = vColor;
			_Renderer.enabled = m_fAlpha > 0.0f;
		}
	}

	/// <summary>
	/// A scene opens from black: the fade starts opaque and fades out.
	/// </summary>
	void Start()
	{
		SetVisble(true);
		Visible = false;
	}

	/// <summary>
	/// After the other scripts' updates, so what a handler sets (the time scale before a level load)
	/// is not undone in the same frame.
	/// </summary>
	void LateUpdate()
	{
		if(!m_bFading)
		{
			return;
		}

		float fTarget = m_bVisible ? 1.0f : 0.0f;
		float fStep = FadeTime > 0.0f ? Time.unscaledDeltaTime / FadeTime : 1.0f;
		m_fAlpha = Mathf.MoveTowards(m_fAlpha, fTarget, fStep);
		ApplyAlpha();

		if(m_fAlpha == fTarget)
		{
			m_bFading = false;

			if(m_bVisible)
			{
				if(EventEndShowing != null)
				{
					EventEndShowing();
				}
			}
			else
			{
				if(!m_bLockInput)
				{
					GameInput.IsActive = true;
				}

				if(EventEndHiding != null)
				{
					EventEndHiding();
				}
			}
		}
	}
}
