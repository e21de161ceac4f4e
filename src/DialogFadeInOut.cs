using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows and hides by fading the alpha of _Renderers over _FadeTime seconds of real time (it runs
/// while the game is paused). Each renderer fades up to its own maximum alpha, 1 unless
/// SetMaxAlpha says otherwise. A finished hide deactivates the GameObject.
/// </summary>
public class DialogFadeInOut : DialogInOut
{
	protected enum EState
	{
		HIDDEN = 0,
		FADE_IN,
		ACTIVE,
		FADE_OUT
	}

	public float		_FadeTime		= 0.5f;
	public Renderer[]	_Renderers;

	protected EState	m_eState		= EState.ACTIVE;
	protected float		m_fTimer		= 0.0f;
	protected bool		m_bTimerSet		= false;
	List<float>			m_vMaxAlpha		= new List<float>();

	public override float FadeTime
	{
		get { return _FadeTime; }
		set { _FadeTime = value; }
	}

	/// <summary>
	/// Counts as visible while fading in; IsActive is true only once fully shown.
	/// </summary>
	public override bool Visible
	{
		get
		{
			return gameObject.activeSelf && (m_eState == EState.ACTIVE || m_eState == EState.FADE_IN);
		}
		set
		{
			InitTimer();

			if(value)
			{
				gameObject.SetActive(true);

				// Reversing mid-fade keeps the timer, so the alpha goes on from where it is.
				if(m_eState == EState.HIDDEN || m_eState == EState.FADE_OUT)
				{
					m_eState = EState.FADE_IN;
				}
			}
			else if(m_eState == EState.ACTIVE || m_eState == EState.FADE_IN)
			{
				m_eState = EState.FADE_OUT;
			}
		}
	}

	public override bool IsActive
	{
		get { return m_eState == EState.ACTIVE; }
	}

	/// <summary>
	/// The fade's progress from hidden (0) to shown (1).
	/// </summary>
	public float CurrentTime
	{
		get
		{
			InitTimer();
			return _FadeTime > 0.0f ? Mathf.Clamp01(m_fTimer / _FadeTime) : (m_eState == EState.ACTIVE ? 1.0f : 0.0f);
		}
	}

	public float Alpha
	{
		get { return CurrentTime; }
	}

	/// <summary>
	/// The timer starts full, as a placed object is shown; it is read lazily because a fade on an
	/// inactive object never gets its Awake.
	/// </summary>
	void InitTimer()
	{
		if(!m_bTimerSet)
		{
			m_bTimerSet = true;
			m_fTimer = m_eState == EState.ACTIVE ? _FadeTime : 0.0f;
		}
	}

	public void SetMaxAlpha(int nIndex, float fMaxAlpha)
	{
		while(m_vMaxAlpha.Count <= nIndex)
		{
			m_vMaxAlpha.Add(1.0f);
		}
		m_vMaxAlpha[nIndex] = fMaxAlpha;
	}

	/// <summary>
	/// A renderer that is not one of _Renderers is not faded, so its maximum is not kept.
	/// </summary>
	public void SetMaxAlpha(Renderer coRenderer, float fMaxAlpha)
	{
		int nIndex = System.Array.IndexOf(_Renderers, coRenderer);
		if(nIndex >= 0)
		{
			SetMaxAlpha(nIndex, fMaxAlpha);
		}
	}

	float GetMaxAlpha(int nIndex)
	{
		return nIndex < m_vMaxAlpha.Count ? m_vMaxAlpha[nIndex] : 1.0f;
	}

	protected virtual void ApplyAlpha()
	{
		float fAlpha = Alpha;
		for(int i = 0; i < _Renderers.Length; i++)
		{
			if(_Renderers[i] != null)
			{
				Color vColor = _Renderers[i].material.color;
				vColor.a = GetMaxAlpha(i) * fAlpha;
				_Renderers[i].material.color = vColor;
			}
		}
	}

	protected virtual void Update()
	{
		InitTimer();

		switch(m_eState)
		{
		case EState.FADE_IN:
			m_fTimer += Time.unscaledDeltaTime;
			if(m_fTimer >= _FadeTime)
			{
				m_fTimer = _FadeTime;
				m_eState = EState.ACTIVE;
				ApplyAlpha();
				EvFadeInEnded();
			}
			else
			{
				ApplyAlpha();
			}
			break;

		case EState.FADE_OUT:
			m_fTimer -= Time.unscaledDeltaTime;
			if(m_fTimer <= 0.0f)
			{
				m_fTimer = 0.0f;
				m_eState = EState.HIDDEN;
				ApplyAlpha();
				if(_EvPreEndHiding != null)
				{
					_EvPreEndHiding();
				}
				gameObject.SetActive(false);
				if(_EvEndHiding != null)
				{
					_EvEndHiding();
				}
			}
			else
			{
				ApplyAlpha();
			}
			break;
		}
	}

	protected virtual void EvFadeInEnded()
	{
		if(_EvEndShowing != null)
		{
			_EvEndShowing();
		}
	}

	/// <summary>
	/// Shows or hides at once, without the end events.
	/// </summary>
	public override void SetVisible(bool bVisible)
	{
		m_bTimerSet = true;

		if(bVisible)
		{
			m_eState = EState.ACTIVE;
			m_fTimer = _FadeTime;
			gameObject.SetActive(true);
			ApplyAlpha();
		}
		else
		{
			m_eState = EState.HIDDEN;
			m_fTimer = 0.0f;
			ApplyAlpha();
			gameObject.SetActive(false);
		}
	}

	public override void GoToEndAnimation()
	{
		SetVisible(m_eState == EState.ACTIVE || m_eState == EState.FADE_IN);
	}
}
