// Stand-in for the GoKit tween library, AbstractGoTween: a tween's timing: a delay, then the
// duration, eased; at the end the onComplete handler gets the tween.
using System;

/// <summary>The timing of a tween.</summary>
public abstract class AbstractGoTween
{
	readonly float m_fDuration;
	readonly float m_fDelay;
	readonly GoEaseType m_eEaseType;
	readonly Action<AbstractGoTween> m_OnComplete;
	float m_fElapsed;
	bool m_bStarted;

	protected AbstractGoTween(float fDuration, GoTweenConfig config)
	{
		m_fDuration = fDuration;
		m_fDelay = config.m_fDelay;
		m_eEaseType = config.m_eEaseType;
		m_OnComplete = config.m_OnComplete;
	}

	/// <summary>Reads the start values, once the delay is over.</summary>
	protected abstract void Begin();

	/// <summary>Sets the properties at this eased fraction (0 start, 1 end).</summary>
	protected abstract void Apply(float fEased);

	/// <summary>Advances by dt seconds; true once the tween has ended.</summary>
	internal bool Step(float dt)
	{
		m_fElapsed += dt;
		if (m_fElapsed < m_fDelay)
		{
			return false;
		}
		if (!m_bStarted)
		{
			m_bStarted = true;
			Begin();
		}
		float t = m_fDuration > 0f ? Math.Min(1f, (m_fElapsed - m_fDelay) / m_fDuration) : 1f;
		Apply(Ease(t));
		if (t < 1f)
		{
			return false;
		}
		if (m_OnComplete != null)
		{
			m_OnComplete(this);
		}
		return true;
	}

	float Ease(float t)
	{
		switch (m_eEaseType)
		{
			case GoEaseType.SineOut:
				return (float)Math.Sin(t * Math.PI * 0.5);
			default:
				return t;
		}
	}
}
