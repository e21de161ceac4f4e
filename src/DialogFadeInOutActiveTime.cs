using UnityEngine;

/// <summary>
/// A fade that, once shown, stays up for CurrentActiveTime seconds and then fades out by itself.
/// CurrentActiveTime starts at _ActiveTime.
/// </summary>
public class DialogFadeInOutActiveTime : DialogFadeInOut
{
	public float _ActiveTime = 2.0f;

	float m_fCurrentActiveTime	= -1.0f;
	float m_fActiveTimer		= 0.0f;

	public float CurrentActiveTime
	{
		get
		{
			return m_fCurrentActiveTime < 0.0f ? _ActiveTime : m_fCurrentActiveTime;
		}
		set
		{
			m_fCurrentActiveTime = value;
		}
	}

	/// <summary>
	/// Showing again restarts the active time.
	/// </summary>
	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			if(value)
			{
				m_fActiveTimer = 0.0f;
			}
			base.Visible = value;
		}
	}

	public override void SetVisible(bool bVisible)
	{
		m_fActiveTimer = 0.0f;
		base.SetVisible(bVisible);
	}

	protected override void Update()
	{
		base.Update();

		if(m_eState == EState.ACTIVE)
		{
			m_fActiveTimer += Time.unscaledDeltaTime;
			if(m_fActiveTimer >= CurrentActiveTime)
			{
				Visible = false;
			}
		}
	}
}
