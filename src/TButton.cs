using System;
using UnityEngine;

/// <summary>
/// A pressable dialog button. While a touch holds it, _GameObjectOnTouchDown shows in place of
/// _GameObjectOnTouchUp; a disabled button takes no touch and shows _GameObjectDisabled when it
/// has one.
/// </summary>
public class TButton : TButtonBase
{
	public GameObject _GameObjectOnTouchDown;
	public GameObject _GameObjectOnTouchUp;
	public GameObject _GameObjectDisabled;

	protected bool m_bEnabled = true;

	public override bool Enabled
	{
		get
		{
			return m_bEnabled;
		}
		set
		{
			m_bEnabled = value;
			UpdateLook(false);
		}
	}

	/// <summary>
	/// Whether the button shows its normal look rather than the disabled one.
	/// </summary>
	protected virtual bool LooksEnabled
	{
		get { return m_bEnabled; }
	}

	/// <summary>
	/// Without a disabled look the button keeps its normal look while disabled. Without a
	/// touch-down look the touch-up look stays through a press.
	/// </summary>
	protected void UpdateLook(bool bPressed)
	{
		if(!LooksEnabled && _GameObjectDisabled != null)
		{
			_GameObjectDisabled.SetActive(true);
			if(_GameObjectOnTouchDown != null)
			{
				_GameObjectOnTouchDown.SetActive(false);
			}
			if(_GameObjectOnTouchUp != null)
			{
				_GameObjectOnTouchUp.SetActive(false);
			}
			return;
		}

		if(_GameObjectDisabled != null)
		{
			_GameObjectDisabled.SetActive(false);
		}

		if(_GameObjectOnTouchDown != null)
		{
			_GameObjectOnTouchDown.SetActive(bPressed);
			if(_GameObjectOnTouchUp != null)
			{
				_GameObjectOnTouchUp.SetActive(!bPressed);
			}
		}
		else if(_GameObjectOnTouchUp != null)
		{
			_GameObjectOnTouchUp.SetActive(true);
		}
	}

	public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		if(!m_bEnabled)
		{
			m_nTouchID = -1;
			return false;
		}

		bool bTaken = base.EvBtnDown(coRay, nID, vPos, coCamera, performAction);

		// An action run on touch down may have disabled the button already.
		if(bTaken && m_bEnabled)
		{
			UpdateLook(true);
		}
		return bTaken;
	}

	public override bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		bool bReleased = base.EvBtnUp(coRay, nID, vPos, coCamera, performAction);

		if(bReleased)
		{
			UpdateLook(false);
		}
		return bReleased;
	}
}
