/*
 * Turns touch, mouse and gamepad input into actions for one dialog element. On a press, EvBtnDown
 * raycasts against _Collider and stores the touch ID. EvBtnUp and EvBtnClick then respond only to
 * that same ID, and _ReactionType picks which of the three phases calls performAction. On a
 * gamepad, the D-pad moves selection to the first selectable entry in the matching PadData array
 * by raising EvSelectNextComponent. Button A performs the action and then moves selection through
 * _OnActionPerform. Visibility goes through _ComponentInOut when it is set; otherwise the
 * GameObject is toggled and the end-of-show or end-of-hide event fires at once.
 */
using System;
using UnityEngine;

public class TDialogComponent: MonoBehaviour {
	public enum EReactionType {OnTouchDown = 0, OnTouchUp, OnClick};
	
	/// <summary>
	/// Raised with the GameObject's name by EvEndShowing. This class only calls that from Visible
	/// or SetVisible when _ComponentInOut is unset.
	/// </summary>
	public Action<string> EvComponentEndShowing;
	public Action<string> EvComponentEndHiding;
	/// <summary>
	/// Receives the neighbour chosen by SetNextComponent; the listener is expected to move the
	/// gamepad selection to it.
	/// </summary>
	public Action<TDialogComponent> EvSelectNextComponent;
	
	public Collider _Collider;
	public DialogInOut _ComponentInOut;
	public EReactionType _ReactionType = EReactionType.OnTouchDown;
	public PadData _PadData;
	
	public bool _LockInput = true;
	
	/// <summary>
	/// -1 means no touch is captured. Otherwise this holds the ID that hit the collider in
	/// EvBtnDown, so up and click events can be matched to it.
	/// </summary>
	protected int m_nTouchID = -1;
	
	[Serializable]
	public class PadData{
		public TDialogComponent[] _OnPressedRight;
		public TDialogComponent[] _OnPressedLeft;
		
		public TDialogComponent[] _OnPressedUp;
		public TDialogComponent[] _OnPressedDown;
		
		public TDialogComponent[] _OnActionPerform;
		public DialogInOut _InOutSelected;
		public GameObject _Selected;
		
		
		/// <summary>
		/// Starts true, so the first assignment of false actually hides the highlight; assigning a
		/// value it already holds does nothing.
		/// </summary>
		bool m_bSelected = true;
		
		public bool Selected {
			get {return m_bSelected;}
			set {
				if(m_bSelected != value) {
					m_bSelected = value;
					
					if(_InOutSelected != null) {
						_InOutSelected.Visible = m_bSelected;
					} else if(_Selected != null) {
						_Selected.SetActive(m_bSelected);
					}
				}
			}
		}
	}
	
	public virtual bool IsSelected{
		get {
			return _PadData.Selected;
		}
		set {
			_PadData.Selected = value;
		}
	}
	
	/// <summary>
	/// Without a DialogInOut this reads activeInHierarchy, so it is false whenever a parent is
	/// inactive, even if this object is active itself.
	/// </summary>
	public virtual bool Visible {
		get {
			if(_ComponentInOut) {
				return _ComponentInOut.Visible;
			} else {
				return gameObject.activeInHierarchy;
			}
		}
		set {
			if(_ComponentInOut) {
				_ComponentInOut.Visible = value;
			} else {
				gameObject.SetActive(value);

                if (value)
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
	/// Unlike Visible, the fallback uses activeSelf, which ignores parent state.
	/// </summary>
	public virtual bool IsActive {
		get {
			if(_ComponentInOut) {
				return _ComponentInOut.IsActive;
			} else {
				return gameObject.activeSelf;
			}
		}
	}

    /// <summary>
    /// Always true here and the setter ignores its value; CanBeSelected and button A still check
    /// it, so subclasses can override it.
    /// </summary>
    public virtual bool Enabled
    {
        get
        {
            return true;
        }
        set
        {

        }
    }
	
	public virtual bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction) {
		// Cleared on every press, so a press that misses the collider drops any earlier capture.
		// The return value tells the caller whether this component took the touch.
		m_nTouchID = -1;
		RaycastHit oHit;
		if((IsActive) && (_Collider.Raycast(coRay, out oHit, Mathf.Infinity))) {
			m_nTouchID = nID;
			if(_ReactionType == EReactionType.OnTouchDown) {
				if(performAction != null) {
					performAction(this, nID, coCamera);
				}
			}
		}
		
		return (m_nTouchID != -1);
	}

	public virtual void EvBtn(TDialog.InputData cInputData) {
	}
	
	public virtual bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction) {
		// Returns true for the captured ID even if the release misses the collider, so the touch
		// counts as consumed. The action runs only if the ray still hits.
		if(m_nTouchID == nID) {
			m_nTouchID = -1;
			
			RaycastHit oHit;
			if((_ReactionType == EReactionType.OnTouchUp) && (performAction!=null) && (_Collider.Raycast(coRay, out oHit, Mathf.Infinity))) {
				performAction(this, nID, coCamera);
			}
			
			return true;
		}
		return false;
	}
	
	public virtual bool EvBtnClick(int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction) {
		// Does not clear m_nTouchID or raycast again; it only checks that the click belongs to the
		// captured touch.
		if(m_nTouchID == nID) {
			if(_ReactionType == EReactionType.OnClick) {
				if(performAction!=null) {
					performAction(this, nID, coCamera);
				}
			}
			
			return true;
		}
		return false;
	}
	
	public virtual void EvGamePadSelected(bool bSelected) {
		_PadData.Selected = bSelected;
	}
	
	public virtual void EvGamePadButtonPressed(GameInput.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction) {
		switch(eButton) {
			case GameInput.EGamePadButton.DPadLeft:
				SetNextComponent(_PadData._OnPressedLeft);
				break;
			case GameInput.EGamePadButton.DPadRight:
				SetNextComponent(_PadData._OnPressedRight);
				break;
			case GameInput.EGamePadButton.DPadUp:
				SetNextComponent(_PadData._OnPressedUp);
				break;
			case GameInput.EGamePadButton.DPadDown:
				SetNextComponent(_PadData._OnPressedDown);
				break;
			case GameInput.EGamePadButton.ButtonA:
				if(performAction != null && Enabled && Visible) {
					// Gamepad actions have no touch, so -1 and a null camera are passed.
					performAction(this, -1, null);
					SetNextComponent(_PadData._OnActionPerform);
				}
				break;
		}
	}
	
	/// <summary>
	/// Picks the first entry that passes CanBeSelected. For example, [null, hidden, B] selects B.
	/// An empty array selects nothing; a null array is not checked.
	/// </summary>
	public void SetNextComponent(TDialogComponent[] tComponents) {
		for(int i = 0; i<tComponents.Length; i++) {
			if(CanBeSelected(tComponents[i])){
				if(EvSelectNextComponent!=null) {
					EvSelectNextComponent(tComponents[i]);
				}
				break;
			}
		}
	}

	protected bool CanBeSelected(TDialogComponent coComponent) {
		// All five checks must pass; the last one also rejects components whose parent is inactive
		// when Visible comes from a DialogInOut.
		return (coComponent != null) && coComponent.Visible && coComponent.IsActive && coComponent.Enabled && coComponent.gameObject.activeInHierarchy;
	}

	public virtual void EvGamePadBtnDown(Action<TDialogComponent> performAction) {
		if(Visible && IsActive) {
			if(performAction!=null) {
				performAction(this);
			}
		}
	}
	
	public virtual void EvEndShowing() 
    {
        if (EvComponentEndShowing != null)
        {
            EvComponentEndShowing(name);
        }
	}
	
	public virtual void EvEndHiding() 
    {
        if (EvComponentEndHiding != null)
        {
            EvComponentEndHiding(name);
        }
	}
	
	/// <summary>
	/// Same branching as the Visible setter, but it calls DialogInOut.SetVisible instead of
	/// assigning its Visible property.
	/// </summary>
	public virtual void SetVisible(bool bVisible){
		if(_ComponentInOut) {
			_ComponentInOut.SetVisible(bVisible);
		} else {
			gameObject.SetActive(bVisible);

            if (bVisible)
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
