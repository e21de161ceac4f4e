/*
 * Drives a rain particle system and its sound. It stays disabled until the game starts. SetRate
 * sets a target emission rate and smoothing time. Update eases the rate toward it with SmoothDamp
 * and derives the volume from it. Quit and game-over set the target to 0, so rain fades out rather
 * than stopping.
 */
using UnityEngine;

public class RainFX : MonoBehaviour 
{
	public float _MaxEmissionRate = 150f;
	
	// Private members.
	private float m_fRate;
	private float m_fTargetRate;
	private float m_fRateChangeVel;
	private float m_fSmoothTime;
	
	private float m_fVolume;
	private float m_fTargetVolume;
	private float m_fVolumeChangeVel;
	private float m_fVolumeSmoothTime;

	private SfxStage m_CoSfxStage;
	
	void Awake()
	{
		m_fTargetRate = m_fRate = 0f;
		m_CoSfxStage = GetComponent<SfxStage>();
		
		enabled = false;

		// Register events.
		Stage.EventStartGame += new System.Action(EvStartGame);
		Stage.EventQuitGame += new System.Action(EvQuitGame);
		DialogGameOver.EventEndShowing += new System.Action(EvEndShowingGameOver);
	}

	void OnDestroy()
	{
		// Unregister events.
		Stage.EventStartGame -= new System.Action(EvStartGame);
		Stage.EventQuitGame -= new System.Action(EvQuitGame);
		DialogGameOver.EventEndShowing -= new System.Action(EvEndShowingGameOver);
	}

	void Update()
	{
		m_fRate = Mathf.SmoothDamp(m_fRate, m_fTargetRate, ref m_fRateChangeVel, m_fSmoothTime);
		
		particleSystem.emissionRate = (float)Mathf.RoundToInt (m_fRate);
		// Volume is the rate relative to _MaxEmissionRate, then reduced by music volume; for
		// example rate 75, max 150 and music 0.4 give 0.5 times 0.6, or 0.3.
		float fVolume = Mathf.Clamp01(m_fRate / _MaxEmissionRate);

		// Remove music weight from the volume.
		m_CoSfxStage.SetVolume(fVolume * (1f - MusicManager.singleton.Volume));
	}
	
	/// <summary>
	/// Expects at least two values, target rate then smoothing time; shorter arrays are ignored.
	/// Audio starts at the volume of the current rate.
	/// </summary>
	void SetRate(float[] param)
	{
			if(param.Length >= 2)
			{
				m_fTargetRate = param[0];
				m_fSmoothTime = param[1];

				if(!audio.isPlaying)
				{
					float fVolume = Mathf.Clamp01(m_fRate / _MaxEmissionRate);
					m_CoSfxStage.SetVolume(fVolume);
					audio.Play();
				}
			}
	}

	private void EvStartGame()
	{
		enabled = true;
	}

	private void EvQuitGame()
	{
		m_fTargetRate = 0f;
	}

	private void EvEndShowingGameOver ()
	{
		m_fTargetRate = 0f;
	}
}
