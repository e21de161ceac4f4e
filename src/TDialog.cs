using System;
using UnityEngine;

/// <summary>
/// Base of every dialog. It registers with DialogManager under its GameObject name, shows and hides
/// through _DialogInOut (or by switching its GameObject when there is none), ray-tests touches
/// against _Components and hands presses to ButtonPressed, and takes the gamepad while it has focus.
/// </summary>
public class TDialog : MonoBehaviour
{
	/// <summary>
	/// A held touch, as TDialogComponent.EvBtn receives it every frame the touch stays down.
	/// </summary>
	public class InputData
	{
		public int			TouchID;
		public Vector3		Position;
		public Camera		Camera;
		public Ray			Ray;

		public InputData(int nTouchID, Vector3 vPosition, Camera coCamera)
		{
			TouchID		= nTouchID;
			Position	= vPosition;
			Camera		= coCamera;
			Ray			= coCamera.ScreenPointToRay(vPosition);
		}
	}

	/// <summary>
	/// Tested in order on a touch down; the first component that takes the touch ends the test.
	/// </summary>
	public TDialogComponent[]	_Components;
	public DialogFadeInOut		_DialogInOut;

	/// <summary>
	/// Called with the dialog's name when its show or hide has finished.
	/// </summary>
	public Action<string>		EvDialogEndShowing;
	public Action<string>		EvDialogEndHiding;

	TDialogComponent			m_CoPadFocus		= null;
	bool						m_bHasFocus			= false;

	/// <summary>
	/// True while the GameObject is active and the show/hide animation, if any, counts as shown.
	/// Setting it activates the object before showing; hiding ends in EvEndHiding, which
	/// deactivates it.
	/// </summary>
	public virtual bool Visible
	{
		get
		{
			return gameObject.activeSelf && (_DialogInOut == null || _DialogInOut.Visible);
		}
		set
		{
			if(value)
			{
				gameObject.SetActive(true);
				TSingleton<DialogManager>.singleton.EvDialogShown(this);
			}

			if(_DialogInOut != null)
			{
				_DialogInOut.Visible = value;
			}
			else
			{
				// Without an animation the object is switched at once and the end events come
				// straight away, since nothing else will report them.
				gameObject.SetActive(value);

				if(value)
				{
					EvEndShowing();
				}
				else
				{
					EvEndHiding();
				}
			}
		}
	}

	/// <summary>
	/// Shows or hides at once, without the animation and without the end events.
	/// </summary>
	public void SetVisible(bool bVisible)
	{
		if(bVisible)
		{
			gameObject.SetActive(true);
			TSingleton<DialogManager>.singleton.EvDialogShown(this);
		}

		if(_DialogInOut != null)
		{
			_DialogInOut.SetVisible(bVisible);
		}

		if(!bVisible)
		{
			gameObject.SetActive(false);
		}
	}

	public virtual void Awake()
	{
		if(_DialogInOut != null)
		{
			_DialogInOut._EvEndShowing += EvEndShowing;
			_DialogInOut._EvEndHiding += EvEndHiding;
		}

		TSingleton<DialogManager>.singleton.AddDialog(this);
	}

	protected virtual void Start()
	{
	}

	public virtual void OnDestroy()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToStageSelect;
		if(_DialogInOut != null)
		{
			_DialogInOut._EvEndShowing -= EvEndShowing;
			_DialogInOut._EvEndHiding -= EvEndHiding;
		}

		// The static input events must not keep a destroyed dialog.
		if(m_bHasFocus)
		{
			EvLostFocus();
		}

		// The manager may already be gone when the scene is torn down; asking for it then would
		// create a new one.
		if(DialogManager.IsSingletonCreated)
		{
			TSingleton<DialogManager>.singleton.RemoveDialog(this);
		}
	}

	public virtual void EvEndShowing()
	{
		if(EvDialogEndShowing != null)
		{
			EvDialogEndShowing(name);
		}
	}

	public virtual void EvEndHiding()
	{
		gameObject.SetActive(false);

		if(EvDialogEndHiding != null)
		{
			EvDialogEndHiding(name);
		}
	}

	/// <summary>
	/// The action of a component press; dialogs switch on the component's GameObject name.
	/// </summary>
	protected virtual void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
	}

	public TDialogComponent GetDialogComponent(string strName)
	{
		for(int i = 0; i < _Components.Length; i++)
		{
			if(_Components[i] != null && _Components[i].name == strName)
			{
				return _Components[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Fades the screen in and calls evEndFading when it is covered. Removed before adding, so a
	/// second press during the fade keeps one subscription.
	/// </summary>
	protected void FadeTo(Action evEndFading)
	{
		FadeScreen.EventEndShowing -= evEndFading;
		FadeScreen.EventEndShowing += evEndFading;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	/// <summary>
	/// Fades the screen in, then loads the selected stage's level anew, which opens on its stage
	/// select.
	/// </summary>
	protected void FadeToStageSelect()
	{
		FadeTo(EvEndFadingToStageSelect);
	}

	void EvEndFadingToStageSelect()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToStageSelect;
		PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);
		TSingleton<LevelLoadingScreen>.singleton.Visible = true;
	}

	//================================================================
	#region Keys
	public virtual void EvKeyESCPressed()
	{
	}

	public virtual void EvKeyNextPressed()
	{
	}
	#endregion

	//================================================================
	#region Touch
	/// <summary>
	/// Returns true when one of the components took the touch.
	/// </summary>
	public virtual bool EvMouseButtonDown(int nID, Vector3 vPos, Camera coCamera)
	{
		return CheckMouseBtnDown(nID, vPos, coCamera);
	}

	/// <summary>
	/// A click is reported to the components before the release, so a click handler sees the
	/// values the drag left and the release handler sees what the click set.
	/// </summary>
	public virtual bool EvMouseButtonUp(int nID, Vector3 vPos, Camera coCamera, bool bClicked)
	{
		bool bResult = false;

		if(bClicked)
		{
			bResult = CheckMouseBtnClick(nID, vPos, coCamera);
		}

		return CheckMouseBtnUp(nID, vPos, coCamera) || bResult;
	}

	public virtual void EvMouseButton(int nID, Vector3 vPos, Camera coCamera)
	{
		InputData cInputData = new InputData(nID, vPos, coCamera);

		for(int i = 0; i < _Components.Length; i++)
		{
			if(_Components[i] != null)
			{
				_Components[i].EvBtn(cInputData);
			}
		}
	}

	/// <summary>
	/// Components under an inactive parent are skipped, as their colliders are out of the scene.
	/// </summary>
	protected bool CheckMouseBtnDown(int nID, Vector3 vPos, Camera coCamera)
	{
		Ray coRay = coCamera.ScreenPointToRay(vPos);

		for(int i = 0; i < _Components.Length; i++)
		{
			if(_Components[i] != null && _Components[i].gameObject.activeInHierarchy
				&& _Components[i].EvBtnDown(coRay, nID, vPos, coCamera, ButtonPressed))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Every component hears the release, since only the one holding this touch reacts.
	/// </summary>
	protected virtual bool CheckMouseBtnUp(int nID, Vector3 vPos, Camera coCamera)
	{
		Ray coRay = coCamera.ScreenPointToRay(vPos);
		bool bResult = false;

		for(int i = 0; i < _Components.Length; i++)
		{
			if(_Components[i] != null && _Components[i].EvBtnUp(coRay, nID, vPos, coCamera, ButtonPressed))
			{
				bResult = true;
			}
		}
		return bResult;
	}

	protected bool CheckMouseBtnClick(int nID, Vector3 vPos, Camera coCamera)
	{
		bool bResult = false;

		for(int i = 0; i < _Components.Length; i++)
		{
			if(_Components[i] != null && _Components[i].EvBtnClick(nID, vPos, coCamera, ButtonPressed))
			{
				bResult = true;
			}
		}
		return bResult;
	}
	#endregion

	//================================================================
	#region GamePad
	/// <summary>
	/// DialogManager calls this when the dialog becomes the topmost open one, and EvLostFocus when
	/// it stops being so.
	/// </summary>
	public virtual void EvGotFocus()
	{
		m_bHasFocus = true;
		GameInput.EventGamePadButtonPressed += EvGamePadButtonPressed;
		GameInput.EventGamePadButtonReleased += EvGamePadButtonReleased;
	}

	public virtual void EvLostFocus()
	{
		m_bHasFocus = false;
		GameInput.EventGamePadButtonPressed -= EvGamePadButtonPressed;
		GameInput.EventGamePadButtonReleased -= EvGamePadButtonReleased;
	}

	/// <summary>
	/// Start works as the next key; every other button goes to the focused component, which moves
	/// the focus with the D-pad and presses itself with A.
	/// </summary>
	public virtual void EvGamePadButtonPressed(GameInput.EGamePadButton eButton)
	{
		if(eButton == GameInput.EGamePadButton.ButtonStart)
		{
			EvKeyNextPressed();
		}
		else if(m_CoPadFocus != null)
		{
			m_CoPadFocus.EvGamePadButtonPressed(eButton, ButtonPressed);
		}
	}

	public virtual void EvGamePadButtonReleased(GameInput.EGamePadButton eButton)
	{
	}

	/// <summary>
	/// A press chosen by the GamePadGUIController; it carries no touch and no camera.
	/// </summary>
	public void EvGamePadGUIButtonSelected(TDialogComponent coDialogComponent)
	{
		ButtonPressed(coDialogComponent, -1, null);
	}

	/// <summary>
	/// Moves the pad selection; the focused component may hand it on through its
	/// EvSelectNextComponent. Setting the same component again changes nothing.
	/// </summary>
	public void GamePadSetFocus(TDialogComponent coDialogComponent)
	{
		if(m_CoPadFocus == coDialogComponent)
		{
			return;
		}

		if(m_CoPadFocus != null)
		{
			m_CoPadFocus.EvSelectNextComponent -= GamePadSetFocus;
			m_CoPadFocus.EvGamePadSelected(false);
		}

		m_CoPadFocus = coDialogComponent;

		if(m_CoPadFocus != null)
		{
			m_CoPadFocus.EvSelectNextComponent += GamePadSetFocus;
			m_CoPadFocus.EvGamePadSelected(true);
		}
	}
	#endregion
}
