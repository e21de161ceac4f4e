using UnityEngine;

/// <summary>
/// The stage music: its AudioSource plays at the music volume of GameSettings times the fade
/// level, followed every frame so a change in the pause menu is heard at once.
/// </summary>
public class MusicManager : TSingleton<MusicManager>
{
	private AudioSource m_AudioSource;
	private float m_fFade = 1f;
	private float m_fFadeSpeed;

	/// <summary>
	/// The volume the music plays at now.
	/// </summary>
	public float Volume
	{
		get { return m_AudioSource.volume; }
	}

	protected override void Awake()
	{
		base.Awake();

		m_AudioSource = GetComponent<AudioSource>();
		if (m_AudioSource == null)
		{
			m_AudioSource = gameObject.AddComponent<AudioSource>();
		}
		ApplyVolume();
	}

	void Update()
	{
		if (m_fFadeSpeed > 0f)
		{
			m_fFade = Mathf.MoveTowards(m_fFade, 0f, m_fFadeSpeed * Time.deltaTime);
			if (m_fFade <= 0f)
			{
				m_fFadeSpeed = 0f;
			}
		}
		ApplyVolume();
	}

	/// <summary>
	/// Fades the music out over fTime seconds; zero or less silences it at once.
	/// </summary>
	public void FadeOut(float fTime)
	{
		if (fTime <= 0f)
		{
			m_fFade = 0f;
			m_fFadeSpeed = 0f;
			ApplyVolume();
		}
		else
		{
			m_fFadeSpeed = 1f / fTime;
		}
	}

	private void ApplyVolume()
	{
		m_AudioSource.volume = m_fFade * GameSettings.MusicVolume;
	}
}
