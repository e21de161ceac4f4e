using UnityEngine;

/// <summary>
/// Lets a cutscene be skipped: its sound is faded out over the given time while its animation
/// clip _ClipName runs at _SkipSpeed.
/// </summary>
public class CutsceneSkipHelper : MonoBehaviour
{
	public string _ClipName;
	public float _SkipSpeed = 4.0f;

	float m_fFadeTime		= 0.0f;
	float m_fFadeTimer		= 0.0f;
	float m_fStartVolume	= 1.0f;

	public void Skip(float fFadeTime)
	{
		m_fFadeTime = fFadeTime;
		m_fFadeTimer = fFadeTime;

		if(animation != null)
		{
			animation[_ClipName].speed = _SkipSpeed;
		}
		if(audio != null)
		{
			m_fStartVolume = audio.volume;
		}
	}

	void Update()
	{
		if(m_fFadeTimer > 0.0f)
		{
			m_fFadeTimer -= Time.deltaTime;
			if(audio != null)
			{
				audio.volume = m_fStartVolume * Mathf.Clamp01(m_fFadeTimer / m_fFadeTime);
			}
		}
	}
}
