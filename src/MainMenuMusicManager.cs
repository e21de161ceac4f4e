using UnityEngine;

/// <summary>
/// The menu music: its AudioSource plays at the menu's music volume (GameSettings.MusicVolume at
/// start, then whatever the options slider sets) times the fade level; FadeIn and FadeOut take
/// _FadeTime seconds.
/// </summary>
public class MainMenuMusicManager : TSingleton<MainMenuMusicManager>
{
	public float _FadeTime = 1f;

	private AudioSource m_AudioSource;
	private float m_fVolume;
	private float m_fFade = 1f;
	private float m_fFadeTarget = 1f;

	public float Volume
	{
		set
		{
			m_fVolume = value;
			ApplyVolume();
		}
	}

	protected override void Awake()
	{
		base.Awake();

		m_AudioSource = GetComponent<AudioSource>();
		if (m_AudioSource == null)
		{
			m_AudioSource = gameObject.AddComponent<AudioSource>();
		}
		m_fVolume = GameSettings.MusicVolume;
		ApplyVolume();
	}

	void Update()
	{
		if (m_fFade != m_fFadeTarget)
		{
			float fSpeed = _FadeTime > 0f ? 1f / _FadeTime : float.MaxValue;
			m_fFade = Mathf.MoveTowards(m_fFade, m_fFadeTarget, fSpeed * Time.deltaTime);
			ApplyVolume();
		}
	}

	public void FadeIn()
	{
		m_fFadeTarget = 1f;
	}

	public void FadeOut()
	{
		m_fFadeTarget = 0f;
	}

	private void ApplyVolume()
	{
		m_AudioSource.volume = m_fFade * m_fVolume;
	}
}
