/*
 * Drives gamepad navigation over a dialog's components. The components sit in groups: D-pad left
 * and right move the selection within the current group, up and down jump to the nearest reachable
 * group, and button A forwards the selection to the TDialog on the same GameObject. Input handlers
 * are attached only between EvGotFocus and EvLostFocus, and are detached again on destroy. After
 * every press the controller compares its highlighted component with the current group's selection
 * and moves the highlight. Selection changes from either axis are therefore all announced in one
 * place.
 */
using UnityEngine;

public class GamePadGUIController : MonoBehaviour 
{
	#region  -  Public Declarations  -

	[System.Serializable]
	public class DialogComponentsGroup
	{
		public string 			_Name; 
		public TDialogComponent[] 	_Components; 
		public bool				_AutoBtnDown; 
		public int 				_DefaultComponent; 

		private int 			m_nSelectedComponent; 
		private TDialogComponent	m_SelectedComponent; 

		//-----------------------------------------------------------
		public int SelectedComponentIdx
		{ 
			get 
			{ 
				return m_nSelectedComponent; 
			} 

			set
			{ 
				// The clamp needs a non-empty _Components, because with zero entries the upper
				// bound becomes -1. The clamped index may still point at a null or inactive entry;
				// for example, _DefaultComponent 7 on five components selects index 4.
				m_nSelectedComponent = Mathf.Clamp(value, 0, _Components.Length - 1); 				
				m_SelectedComponent = _Components[m_nSelectedComponent]; 
			} 
		} 

		//-----------------------------------------------------------
		public TDialogComponent SelectedComponent
		{ 
			get 
			{ 
				return m_SelectedComponent; 
			} 
		} 

		//-----------------------------------------------------------
		public void Next()
		{
			// Scans rightwards for the first non-null active entry. If there is none the selection
			// stays put, so movement stops at the end instead of wrapping; visibility is not
			// checked here.
			for (int i = m_nSelectedComponent + 1; i < _Components.Length; i++)
			{
				if (_Components[i] != null && _Components[i].IsActive)
				{
					SelectedComponentIdx = i;
					break;
				}
			}
		} 

		//-----------------------------------------------------------
		public void Prev()
		{
			// Mirror of Next: scans leftwards and stops at index 0 without wrapping.
			for (int i = m_nSelectedComponent - 1; i >= 0; i--)
			{
				if (_Components[i] != null && _Components[i].IsActive)
				{
					SelectedComponentIdx = i;
					break;
				}
			}
		} 

		//-----------------------------------------------------------
		public bool IsActive()
		{			
			bool	bRetVal = false;

			// A group counts as reachable only when at least one entry is non-null, active and
			// visible. PrevGroup and NextGroup rely on this to skip empty rows.
			for (int i = 0; i < _Components.Length; i++)
			{
				if (_Components[i] != null && _Components[i].IsActive && _Components[i].Visible)
				{
					bRetVal = true;
					break;
				}
			}

			return bRetVal;
		} 

		//-----------------------------------------------------------
		public void Init()
		{
			// Goes through the clamping setter so the cached SelectedComponent is filled as well.
			SelectedComponentIdx = _DefaultComponent;
		}

	} 
	#endregion -  Public Declarations  - 

	//-----------------------------------------------------------
	public DialogComponentsGroup[]  	_ComponentGroups; 
	public int 							_DefaultGroup; 
	/// <summary>
	/// OnPressed targets this component when the highlight is on it or when the current group has
	/// _AutoBtnDown.
	/// </summary>
	public TButton						_BtnStart; 

	#region  -  Private Declarations  -
	private int 						m_nSelectedGroup; 
	private DialogComponentsGroup 		m_SelectedGroup; 
	/// <summary>
	/// Component currently highlighted for the pad. It is null until the first press has been
	/// handled, so the first press of any button only highlights the group's selection.
	/// </summary>
	private TDialogComponent 			m_ActiveComponent; 

	/// <summary>
	/// Dialog on the same GameObject; every forwarded press goes to its EvGamePadGUIButtonSelected.
	/// </summary>
	private TDialog						m_coDialog; 

	/// <summary>
	/// Optional ButtonStartGame on _BtnStart. When present, its active flag and button state decide
	/// whether a start press is forwarded.
	/// </summary>
	private ButtonStartGame				m_BtnStartGame; 

	//-----------------------------------------------------------
	public int SelectedGroup
	{ 
		get 
		{ 
			return m_nSelectedGroup; 
		} 

		set 
		{ 			
			// Same clamp rule as for components, so _ComponentGroups must hold at least one group.
			m_nSelectedGroup = Mathf.Clamp(value, 0, _ComponentGroups.Length - 1); 
			m_SelectedGroup = _ComponentGroups[m_nSelectedGroup]; 
		} 
	} 
	#endregion -  Private Declarations  - 

	//##########################################################
	#region Component

	private void Awake() 
	{
		if (_BtnStart != null)
		{
			m_BtnStartGame = _BtnStart.GetComponent<ButtonStartGame>();
		}

		m_coDialog = GetComponent<TDialog>(); 

		// The group index is set before the groups run Init. Their component selections are only
		// cached by the loop below.
		SelectedGroup = _DefaultGroup; 

		for (int i = 0; i < _ComponentGroups.Length; i++)
		{
			_ComponentGroups[i].Init(); 
		}
	}

	//----------------------------------------------------------
	private void OnDestroy()
	{
		// Detaches the handlers in case the object is destroyed while focused. Removing handlers
		// that were never added leaves a C# event unchanged.
		UnregisterInputEvents(); 
	}

	#endregion Component

	//#########################################################
	#region - Events -
	//----------------------------------------------------------
	public void EvGotFocus()
	{
		RegisterInputEvents(); 
	}

	//----------------------------------------------------------
	public void EvLostFocus()
	{
		UnregisterInputEvents(); 
	}
	#endregion

	//##########################################################
	#region  -  Private Methods  -
	//-----------------------------------------------------------
	private void EvGamePadButtonPressed(GameInput.EGamePadButton eButton)
	{
		// Other buttons change nothing here, but they still reach the highlight check below.
		switch (eButton)
		{
			case GameInput.EGamePadButton.DPadLeft: 
				m_SelectedGroup.Prev(); 
				break;

			case GameInput.EGamePadButton.DPadRight: 
				m_SelectedGroup.Next(); 
				break;

			case GameInput.EGamePadButton.DPadUp: 
				PrevGroup(); 
				break;

			case GameInput.EGamePadButton.DPadDown: 
				NextGroup(); 
				break;

			case GameInput.EGamePadButton.ButtonA: 
				// A acts on the component highlighted before this press; the highlight update
				// below runs afterwards.
				OnPressed(); 				
				break;
		}

		//check if the current active component is changed ..
		if (m_ActiveComponent != m_SelectedGroup.SelectedComponent)
		{
			// The old component is told it lost the highlight before the new one is told it gained
			// it.
			if (m_ActiveComponent != null)
			{
				m_ActiveComponent.EvGamePadSelected(false); 
			}				

			m_ActiveComponent = m_SelectedGroup.SelectedComponent; 

			if (m_ActiveComponent != null)
			{						
				m_ActiveComponent.EvGamePadSelected(true); 

				//corner case we need to autoselect a new component (ex. change select stage when anwser question is shown)
				if (m_SelectedGroup._AutoBtnDown)
				{
					// The new highlight is forwarded to the dialog as a press in the same step,
					// without waiting for A.
					m_coDialog.EvGamePadGUIButtonSelected(m_ActiveComponent); 
				}				
			}
		}
	}

	//-----------------------------------------------------------
	private void EvGamePadButtonReleased(GameInput.EGamePadButton eButton)
	{
	}

	//-----------------------------------------------------------
	private void RegisterInputEvents()
	{
		// A fresh delegate is created here and in UnregisterInputEvents, and removal still matches
		// because delegate equality compares target and method. Registering twice without
		// unregistering in between attaches the handler twice.
		GameInput.EventGamePadButtonPressed += new System.Action<GameInput.EGamePadButton> (EvGamePadButtonPressed);
		GameInput.EventGamePadButtonReleased += new System.Action<GameInput.EGamePadButton> (EvGamePadButtonReleased);
	}

	//-----------------------------------------------------------
	private void UnregisterInputEvents()
	{
		GameInput.EventGamePadButtonPressed -= new System.Action<GameInput.EGamePadButton> (EvGamePadButtonPressed);
		GameInput.EventGamePadButtonReleased -= new System.Action<GameInput.EGamePadButton> (EvGamePadButtonReleased);
	}

	//-----------------------------------------------------------
	private void PrevGroup()
	{
		// Walks upwards to the nearest reachable group; if there is none the current group stays.
		// Each group keeps its own component index, so returning to a row restores its earlier
		// selection.
		for (int i = m_nSelectedGroup - 1; i >=0; i--)
		{
			if (_ComponentGroups[i] != null && _ComponentGroups[i].IsActive())
			{
				SelectedGroup = i; 					
				break; 
			}
		}
	}

	//-----------------------------------------------------------
	private void NextGroup()
	{
		// Same as PrevGroup but downwards, stopping after the last group.
		for (int i = m_nSelectedGroup + 1; i < _ComponentGroups.Length; i++)
		{
			if (_ComponentGroups[i] != null && _ComponentGroups[i].IsActive())
			{
				SelectedGroup = i; 					
				break; 
			}
		}
	}

	//-----------------------------------------------------------
	private void OnPressed()
	{
		//corner case - when the start button is clicked (in stage intro dialog - vehicle selection) for some reason it's .enabled state to false 
		//even when it's the only button to be selected on all the screen            
		if (m_SelectedGroup._AutoBtnDown || m_ActiveComponent == _BtnStart)
		{
			//offical way to check if the start button is active and the player can click it
			if (m_BtnStartGame != null)
			{
				// Forwards only when the start button is active and in BS_Normal; any other state
				// swallows the press.
				if (m_BtnStartGame.IsActive && m_BtnStartGame.State == TButtonBase.EButtonState.BS_Normal)
				{
					m_coDialog.EvGamePadGUIButtonSelected(m_BtnStartGame); 
				}
			}
			//done as hack for neon challenge when the button only exists as a component this deprecated way is applied ..
			else if (_BtnStart != null && _BtnStart.IsActive)
			{
				// Used when _BtnStart carries no ButtonStartGame, and forwarded only while active.
				// If both _BtnStart and the highlight are null, the outer branch is still entered
				// and nothing is sent.
				m_coDialog.EvGamePadGUIButtonSelected(_BtnStart); 
			}
		}
		else if (m_ActiveComponent != null && m_ActiveComponent.IsActive)
		{
			// The ordinary case: the highlighted component is forwarded only if it is still
			// active.
			m_coDialog.EvGamePadGUIButtonSelected(m_ActiveComponent); 
		}
	}
	#endregion -  Private Methods  -    
}
