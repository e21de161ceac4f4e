using System;
using UnityEngine;

/// <summary>
/// A horizontal slider or two-way switch with a value from 0 to 1. Dragging moves the value by
/// the touch's travel along the slider's local x axis, measured against the track from _MinX to
/// _MaxX, where _Thumb is placed. A tap without travel leaves the value as it was.
/// </summary>
public class SliderHorizontal : TSlider
{
	public Transform	_Thumb;
	public float		_MinX		= -1.0f;
	public float		_MaxX		= 1.0f;

	/// <summary>
	/// Raised whenever the value changes, by a drag or by setting Value.
	/// </summary>
	public event Action<float>	EventValueChanged;
	public event Action			EventBtnUp;
	public event Action			EventBtnClick;

	float m_fDownValue;
	float m_fDownX;

	public override float Value
	{
		get
		{
			return base.Value;
		}
		set
		{
			float fOldValue = m_fValue;
			base.Value = value;

			Vector3 vThumbPos = _Thumb.localPosition;
			vThumbPos.x = Mathf.Lerp(_MinX, _MaxX, m_fValue);
			_Thumb.localPosition = vThumbPos;

			if(m_fValue != fOldValue && EventValueChanged != null)
			{
				EventValueChanged(m_fValue);
			}
		}
	}

	/// <summary>
	/// Where the ray crosses the slider's plane, as x in the slider's own space.
	/// </summary>
	float GetLocalX(Ray coRay)
	{
		Vector3 vNormal = transform.forward;
		float fDistance = Vector3.Dot(transform.position - coRay.origin, vNormal) / Vector3.Dot(coRay.direction, vNormal);
		return transform.InverseTransformPoint(coRay.origin + coRay.direction * fDistance).x;
	}

	public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		bool bTaken = base.EvBtnDown(coRay, nID, vPos, coCamera, performAction);

		if(bTaken)
		{
			m_fDownValue = m_fValue;
			m_fDownX = GetLocalX(coRay);
		}
		return bTaken;
	}

	/// <summary>
	/// Only the touch that went down on the slider drags it; an unchanged value is not set again,
	/// so PrevValue keeps the value before the last move.
	/// </summary>
	public override void EvBtn(TDialog.InputData cInputData)
	{
		if(m_nTouchID != -1 && cInputData.TouchID == m_nTouchID)
		{
			float fValue = Mathf.Clamp01(m_fDownValue + (GetLocalX(cInputData.Ray) - m_fDownX) / (_MaxX - _MinX));

			if(fValue != m_fValue)
			{
				Value = fValue;
			}
		}
	}

	public override bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		bool bReleased = base.EvBtnUp(coRay, nID, vPos, coCamera, performAction);

		if(bReleased && EventBtnUp != null)
		{
			EventBtnUp();
		}
		return bReleased;
	}

	public override bool EvBtnClick(int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		bool bClicked = base.EvBtnClick(nID, vPos, coCamera, performAction);

		if(bClicked && EventBtnClick != null)
		{
			EventBtnClick();
		}
		return bClicked;
	}
}
