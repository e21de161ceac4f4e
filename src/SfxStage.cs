using UnityEngine;

/// <summary>
/// A stage sound whose AudioSource plays at its own level (SetVolume, 1 at first) times the sfx
/// volume of GameSettings, followed every frame.
/// </summary>
public class SfxStage : MonoBehaviour
{
	private float m_fVolume = 1f;

	void Update()
	{
		ApplyVolume();
	}

	public void SetVolume(float fVolume)
	{
		m_fVolume = fVolume;
		ApplyVolume();
	}

	private void ApplyVolume()
	{
		audio.volume = m_fVolume * GameSettings.SfxVolume;
	}
}
