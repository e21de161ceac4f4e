using System;
using UnityEngine;

/// <summary>
/// The start button of the stage select. It takes presses only in the ACTIVE state and reports
/// the touch going down and coming up; the bool of EventTouchUp tells whether the release was
/// still over the button, i.e. whether the start goes ahead.
/// </summary>
public class ButtonStartGame : TButton
{
	public event Action<bool> EventTouchDown;
	public event Action<bool> EventTouchUp;

	EState m_eState = EState.ACTIVE;

	/// <summary>
	/// A state other than ACTIVE shows the disabled look.
	/// </summary>
	public EState State
	{
		get
		{
			return m_eState;
		}
		set
		{
			m_eState = value;
			UpdateLook(false);
		}
	}

	protected override bool LooksEnabled
	{
		get { return m_bEnabled && m_eState == EState.ACTIVE; }
	}

	public bool IsPressed
	{
		get { return m_nTouchID != -1; }
	}

	public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		if(m_eState != EState.ACTIVE)
		{
			m_nTouchID = -1;
			return false;
		}

		// The touch down is reported before an action run on touch down, which starts the stage.
		bool bReported = false;
		Action<TDialogComponent, int, Camera> reportThenPerform = (coComponent, nTouchID, coTouchCamera) =>
		{
			bReported = true;
			if(EventTouchDown != null)
			{
				EventTouchDown(true);
			}
			if(performAction != null)
			{
				performAction(coComponent, nTouchID, coTouchCamera);
			}
		};

		bool bTaken = base.EvBtnDown(coRay, nID, vPos, coCamera, reportThenPerform);

		if(bTaken && !bReported && EventTouchDown != null)
		{
			EventTouchDown(true);
		}
		return bTaken;
	}

	public override bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		bool bOverButton = false;
		if(m_nTouchID == nID)
		{
			RaycastHit oHit;
			bOverButton = _Collider.Raycast(coRay, out oHit, Mathf.Infinity);
		}

		bool bReleased = base.EvBtnUp(coRay, nID, vPos, coCamera, performAction);

		if(bReleased && EventTouchUp != null)
		{
			EventTouchUp(bOverButton);
		}
		return bReleased;
	}

	/// <summary>
	/// A pad press is a whole tap: down, the action, then up over the button.
	/// </summary>
	public override void EvGamePadButtonPressed(GameInput.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
	{
		if(eButton != GameInput.EGamePadButton.ButtonA)
		{
			base.EvGamePadButtonPressed(eButton, performAction);
		}
		else if(m_eState == EState.ACTIVE && Enabled && Visible)
		{
			if(EventTouchDown != null)
			{
				EventTouchDown(true);
			}

			base.EvGamePadButtonPressed(eButton, performAction);

			if(EventTouchUp != null)
			{
				EventTouchUp(true);
			}
		}
	}
}
