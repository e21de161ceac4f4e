/*
 * Shows tournament time elapsed as a progress ring, moved by shifting the ring texture's x offset.
 * Init stores the stage data, shows the ring only for unlocked stages, and mirrors it while the
 * tournament is active. A status change refreshes the data and runs Init again.
 */
using UnityEngine;

public class TournamentTimer : MonoBehaviour {
	public GameObject _ProgressRoot;
	public Renderer _ProgressRing;

	TournamentStageData m_TournamentData;

	void Awake() {
		// Polls once a second, from 0.1 s on; until Init supplies the stage data (the stage select
		// may open later, after the news) it waits.
		InvokeRepeating("UpdateIt", 0.1f, 1f);
		Tournament.EventTournamentStatusChanged += EvTournamentStageChanged;
	}

	void OnDestroy() {
		Tournament.EventTournamentStatusChanged -= EvTournamentStageChanged;
	}

	void UpdateIt() {
		if(Tournament.singleton == null || m_TournamentData == null) {
			return;
		}
		
		float fPassedSeconds   = (float)Tournament.singleton.getTimeSpan().TotalSeconds;
		float fTotalSeconds    = (float)Tournament.singleton.getTotalTimeSpan().TotalSeconds;
		
		// Max(1, …) stops a division by zero. With 30 s passed of 120 s, progress is 0.25: the
		// offset is -0.25 when active and 0.25 when not.
		float fProgress = fPassedSeconds/Mathf.Max(1, fTotalSeconds);
		
		if(m_TournamentData.IsTournamentActive) {
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + fProgress, 0));
		} else {
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(0.5f - fProgress, 0));
		}
	}

	public bool Visible {
		get {
			return _ProgressRoot.activeSelf;
		}
		set {
			_ProgressRoot.SetActive(value);
		}
	}

	public void Init(TournamentStageData cStageData) {
        m_TournamentData = cStageData;

		_ProgressRoot.SetActive(cStageData.Unlocked);

		if(cStageData.Unlocked) {
			// fProgress is 0 here, so the ring is reset to -0.5 until the next poll.
			float fProgress = 0;
			
			if(cStageData.IsTournamentActive == true) {
				_ProgressRoot.transform.localScale = new Vector3(-1,1,1);
			} else {
				_ProgressRoot.transform.localScale = Vector3.one;
			}
			
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + fProgress, 0));

			// Only calls UpdateIt once at once; the repeating poll from Awake keeps it updated.
			StartTimer();
		}
	}

	public void StartTimer() {
		UpdateIt();
	}

	public void StopTimer() {
	}

	public void SetProgress(float fProgress) {
		_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + fProgress, 0));
	}
	
	void EvTournamentStageChanged() {
		// Ignored until Init has supplied stage data.
		if(m_TournamentData == null) {
			return;
		}
		m_TournamentData.UpdateIsTournamentActive();		
		Init(m_TournamentData);
	}
}
