/*
 * Plays the end-of-level outro once the boss wave is destroyed. A forward-only state machine steps
 * from Start through the two fades to FadeOutFinished, each step scheduling the next with
 * NextState after its delay. Under the fade the game, player and cameras are switched off and the
 * cutscene is shown. At the end everything is restored and the level ender is activated. Holding
 * skip during the cutscene for _SkipTime seconds jumps to the fade-out.
 */
using System.Collections;
using UnityEngine;

public class OutroSequence: MonoBehaviour
{	
	public Wave _BossWave;
	public GameObject _OutroCutscene;
	public GameObject _Water;
	public float _OutroStartDelay = 4f;
	public float _OutroTime = 120f;
	public float _FadeTime = 2f;
	public GameObject _BossClouds;
	public GameObject _LevelEnder;
	public Transform _SkipButton;
	public Camera _Camera;
	public float _SkipTime = 2f;
	public ProgressRing _SkipProgressRing;
	
	/// <summary>
	/// SetState only ever raises m_State, so states compare by their enum order.
	/// </summary>
	private eOutroSequenceState	m_State;
	/// <summary>
	/// Hold progress toward a skip, where reaching 1 triggers it; reset to 0 on release.
	/// </summary>
	private float				m_fSkipPhase;
	private bool				m_bSkipPressed;
	
	public enum eOutroSequenceState
	{
		Idle,
		Start,
		FadeInStart,
		FadeInFinished,
		FadeOutStart,
		FadeOutFinished,
	};

	//------------------------------
	//--	MonoBehaviour functions	--
	//------------------------------
			
	void Awake()
	{
		_BossWave.EventWaveAllUnitsDestroyed += EvBossDestroyed;
		_LevelEnder.SetActive(false);
	}
	
	void OnDestroy()
	{
		_BossWave.EventWaveAllUnitsDestroyed -= EvBossDestroyed;
		// Removing a handler that was never added, or was already removed, does nothing in C#, so
		// this works whatever state the outro reached.
		GameInput.EventSkipPressed -= EvSkipPressed;
		GameInput.EventSkipReleased -= EvSkipReleased;
	}
	
	void Update()
	{
		// Skip holds are tracked only once the cutscene has been revealed.
		if(m_State >= eOutroSequenceState.FadeInFinished)
		{
			if(m_bSkipPressed)
			{
				// With _SkipTime 2 at 60 fps each frame adds about 0.0083, so an unbroken 2-second
				// hold reaches 1.
				m_fSkipPhase += Time.deltaTime / _SkipTime;
				
				_SkipProgressRing.SetProgress(m_fSkipPhase);
				
				if(m_fSkipPhase >= 1f)
				{
					_SkipButton.gameObject.SetActive(false);
					// The release is no longer heard once the fade-out starts.
					m_bSkipPressed = false;
					SetState(eOutroSequenceState.FadeOutStart);
					
					var helper = _OutroCutscene.GetComponent<CutsceneSkipHelper>();
					if(helper)
					{
						helper.Skip(_FadeTime);
					}
				}
			}			
		}
	}
	
	//--------------------------
	//--	Private functions	--
	//--------------------------
	
	IEnumerator NextState(float fDelay, eOutroSequenceState state)
	{
		yield return new WaitForSeconds(fDelay);
		SetState(state);
	}
	
	void SetState(eOutroSequenceState state)
	{
		// If the ship model is inactive when the outro would begin, m_State jumps to the last
		// state. The check below then rejects this and every later request, so the sequence never
		// runs.
		if(!Player.singleton.ShipModel.gameObject.activeSelf)
		{
			if(state == eOutroSequenceState.FadeInStart || state == eOutroSequenceState.Start)
			{
				m_State = eOutroSequenceState.FadeOutFinished;
			}
		}
		
		// Requests at or below the current state are dropped, so a pending NextState for a state
		// already passed does nothing, e.g. the 120-second FadeOutStart after a skip.
		if(m_State < state)
		{
			m_State = state;
			StopCoroutine("NextState");
			
			switch(state)
			{
				case eOutroSequenceState.Start:
				// Without a skip the default timings give 4 + 2 + 120 + 2 = 128 seconds from boss
				// death to FadeOutFinished.
				StartCoroutine(NextState(_OutroStartDelay, eOutroSequenceState.FadeInStart));
				break;

				case eOutroSequenceState.FadeInStart:
				SequenceFadeInStart();
				StartCoroutine(NextState(_FadeTime, eOutroSequenceState.FadeInFinished));
				break;
				
				case eOutroSequenceState.FadeInFinished:
				SequenceFadeInFinished();
				StartCoroutine(NextState(_OutroTime, eOutroSequenceState.FadeOutStart));
				break;

				case eOutroSequenceState.FadeOutStart:
				SequenceFadeOutStart();
				StartCoroutine(NextState(_FadeTime, eOutroSequenceState.FadeOutFinished));
				break;
				
				case eOutroSequenceState.FadeOutFinished:
				SequenceFadeOutFinished();
				break;
			}
		}
	}
	
	void SequenceFadeInStart()
	{
		// -1 is SleepTimeout.NeverSleep, keeping the screen awake for the outro; -2,
		// SystemSetting, is set back at the end.
		Screen.sleepTimeout = -1;
		TSingleton<FadeScreen>.singleton.SetFadeTime(_FadeTime);
		GameInput.IsActive = false;
		// At timeScale 1 the scaled WaitForSeconds delays match real seconds even if play was
		// slowed.
		Time.timeScale = 1f;
		TSingleton<MusicManager>.singleton.FadeOut(_FadeTime);

		TSingleton<FadeScreen>.singleton.Visible = true;
		TSingleton<DialogManager>.singleton.gameObject.SetActive(false);

		Player.singleton.EnableInvincibilty();
	}
	
	void SequenceFadeInFinished()
	{
		if(TSingleton<CardsManager>.singleton)
			TSingleton<CardsManager>.singleton.ShowCard(false);

		TSingleton<GUICamera>.singleton.ShowVignette(false);

		// These run after the fade has covered the screen, so the swap from game to cutscene
		// happens out of view.
		_BossWave.gameObject.SetActive(false);
		Player.singleton.gameObject.SetActive(false);

		GameCamera.singleton.EnableCameras(false, false);

		TSingleton<FadeScreen>.singleton.LockInput = true;
		TSingleton<FadeScreen>.singleton.Visible = false;

		_OutroCutscene.SetActive(true);
		
		// Skip input is heard only from here until SequenceFadeOutStart.
		GameInput.EventSkipPressed += EvSkipPressed;
		GameInput.EventSkipReleased += EvSkipReleased;
	}
		
	void SequenceFadeOutStart()
	{
		GameInput.EventSkipPressed -= EvSkipPressed;
		GameInput.EventSkipReleased -= EvSkipReleased;

		TSingleton<FadeScreen>.singleton.Visible = true;
	}
		
	void SequenceFadeOutFinished()
	{
		Screen.sleepTimeout = -2;
		if(TSingleton<CardsManager>.singleton)
			TSingleton<CardsManager>.singleton.ShowCard(true);

		TSingleton<GUICamera>.singleton.ShowVignette(true);

		TSingleton<DialogManager>.singleton.gameObject.SetActive(true);
		GameCamera.singleton.EnableCameras(true, false);
		Player.singleton.DisableInvincibilty();

		TSingleton<FadeScreen>.singleton.LockInput = false;
		TSingleton<FadeScreen>.singleton.Visible = false;
		_OutroCutscene.SetActive(false);
		GameInput.IsActive = true;
		
		Player.singleton.gameObject.SetActive(true);
		_BossClouds.SetActive(true);
		
		// Disabling the component stops Update; this is the only place the level ender is turned
		// on.
		enabled = false;
		_LevelEnder.SetActive(true);
	}
		
	void EvBossDestroyed()
	{
		SetState(eOutroSequenceState.Start);
	}
	
	void EvSkipPressed(bool bMouseKey)
	{
		m_bSkipPressed = true;
		
		_SkipProgressRing.SetProgress(m_fSkipPhase);
		
		_SkipButton.gameObject.SetActive(true);
		
		Vector3 cursorPos;
		
		if(bMouseKey)
			cursorPos = Input.mousePosition + Vector3.forward*_Camera.nearClipPlane;
		else
			cursorPos = new Vector3(ScreenManager.Width*0.5f, ScreenManager.Height*0.4f, 0f) + Vector3.forward*_Camera.nearClipPlane;
		
		_SkipButton.position = _Camera.ScreenToWorldPoint(cursorPos);
	}
	
	void EvSkipReleased()
	{
		m_bSkipPressed = false;
		
		_SkipButton.gameObject.SetActive(false);
		
		// Releasing resets the phase, so a skip needs one unbroken hold.
		m_fSkipPhase = 0f;
	}
}
