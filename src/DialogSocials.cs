using UnityEngine;

/// <summary>
/// The sign-in panel of the leaderboard dialog: shown while a social service is not signed in,
/// with the stage's high score line when ShowStageHiScore is set. ResetPos puts it back where it
/// was placed, under its original parent, after the leaderboard list has carried it along.
/// </summary>
public class DialogSocials : MonoBehaviour
{
	public GameObject	_StageHiScore;
	public DialogInOut	_InOut;

	Transform	m_coInitParent;
	Vector3		m_vInitLocalPos;
	bool		m_bInitialized = false;

	public bool ShowStageHiScore
	{
		set { _StageHiScore.SetActive(value); }
	}

	public void Init()
	{
		if(!m_bInitialized)
		{
			m_bInitialized = true;
			m_coInitParent = transform.parent;
			m_vInitLocalPos = transform.localPosition;
		}
	}

	public void ResetPos()
	{
		transform.parent = m_coInitParent;
		transform.localPosition = m_vInitLocalPos;
	}

	public void Show()
	{
		gameObject.SetActive(true);
		_InOut.Visible = true;
	}

	public void Hide()
	{
		_InOut.Visible = false;
	}
}
