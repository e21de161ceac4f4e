/*
 * Fades the shield sphere's material alpha to 1 or 0 over _FadeTime seconds: Visible wakes the
 * component and renderer, Update steps the alpha and sleeps at the target, and a finished hide
 * turns the renderer off and raises EventEndHiding.
 */
using UnityEngine;
using System;

/// <summary>
/// The energy shield's sphere: shown and hidden by fading its renderer over _FadeTime seconds;
/// EventEndHiding tells when it has faded out.
/// </summary>
public class EnergyMesh : MonoBehaviour
{
	public ParticleSystem	_FxActive;
	public Renderer			_EnergyLeftRenderer;
	public float			_FadeTime = 0.25f;

	public event Action		EventEndHiding;

	Renderer				m_COMeshRenderer;
	float					m_fAlpha;
	bool					m_bVisible;

	public bool Visible
	{
		set
		{
			m_bVisible = value;
			enabled = true;
			if (m_COMeshRenderer)
			{
				m_COMeshRenderer.enabled = true;
			}
		}
	}

	void Awake()
	{
		m_COMeshRenderer = renderer;
		if (m_COMeshRenderer)
		{
			m_COMeshRenderer.enabled = false;
		}
		enabled = false;
	}

	void Update()
	{
		float fTarget = m_bVisible ? 1f : 0f;
		// At 60 fps a 0.25 s fade steps about 0.067 per frame; a fade time of zero or less jumps
		// straight to the target.
		m_fAlpha = (_FadeTime > 0f) ? Mathf.MoveTowards(m_fAlpha, fTarget, Time.deltaTime / _FadeTime) : fTarget;

		if (m_COMeshRenderer)
		{
			Color color = m_COMeshRenderer.material.color;
			color.a = m_fAlpha;
			m_COMeshRenderer.material.color = color;
		}

		// MoveTowards lands exactly on the target, so this equality check ends the fade.
		if (m_fAlpha == fTarget)
		{
			enabled = false;

			if (!m_bVisible)
			{
				if (m_COMeshRenderer)
				{
					m_COMeshRenderer.enabled = false;
				}

				if (EventEndHiding != null)
				{
					EventEndHiding();
				}
			}
		}
	}
}
