using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the scene's dialogs, which register themselves in Awake, finds them by GameObject name,
/// and takes GameInput's back key and touches to the topmost open one (the most recently shown). The
/// topmost open dialog has the focus (and with it the gamepad).
/// </summary>
public class DialogManager : TSingleton<DialogManager>
{
	/// <summary>
	/// In the order the dialogs were last shown; the end of the list is the top.
	/// </summary>
	List<TDialog>	m_vDialogs				= new List<TDialog>();
	TDialog			m_CoFocusedDialog		= null;

	public int NumOpenedDialogs
	{
		get
		{
			int nNumOpened = 0;
			for(int i = 0; i < m_vDialogs.Count; i++)
			{
				if(m_vDialogs[i].Visible)
				{
					nNumOpened++;
				}
			}
			return nNumOpened;
		}
	}

	public void AddDialog(TDialog coDialog)
	{
		if(!m_vDialogs.Contains(coDialog))
		{
			m_vDialogs.Insert(0, coDialog);
		}
	}

	public void RemoveDialog(TDialog coDialog)
	{
		m_vDialogs.Remove(coDialog);

		if(m_CoFocusedDialog == coDialog)
		{
			m_CoFocusedDialog = null;
		}
	}

	/// <summary>
	/// Puts a dialog that is being shown on top of the others.
	/// </summary>
	public void EvDialogShown(TDialog coDialog)
	{
		m_vDialogs.Remove(coDialog);
		m_vDialogs.Add(coDialog);
	}

	public TDialog GetDialog(string strName)
	{
		for(int i = 0; i < m_vDialogs.Count; i++)
		{
			if(m_vDialogs[i].name == strName)
			{
				return m_vDialogs[i];
			}
		}
		return null;
	}

	public void ShowDialog(string strName)
	{
		TDialog coDialog = GetDialog(strName);

		if(coDialog != null)
		{
			coDialog.Visible = true;
		}
		else
		{
			Debug.LogError("DialogManager: no dialog " + strName);
		}
	}

	public void HideDialog(string strName)
	{
		TDialog coDialog = GetDialog(strName);

		if(coDialog != null)
		{
			coDialog.Visible = false;
		}
		else
		{
			Debug.LogError("DialogManager: no dialog " + strName);
		}
	}

	/// <summary>
	/// The open dialogs, topmost first.
	/// </summary>
	List<TDialog> GetOpenedDialogs()
	{
		List<TDialog> vOpened = new List<TDialog>();
		for(int i = m_vDialogs.Count - 1; i >= 0; i--)
		{
			if(m_vDialogs[i].Visible)
			{
				vOpened.Add(m_vDialogs[i]);
			}
		}
		return vOpened;
	}

	Camera GUICameraCamera
	{
		get { return TSingleton<GUICamera>.singleton._GUICamera; }
	}

	//================================================================
	#region GameInput
	/// <summary>
	/// Only the topmost open dialog hears the back key.
	/// </summary>
	public void EvKeyBackPressed()
	{
		List<TDialog> vOpened = GetOpenedDialogs();
		if(vOpened.Count > 0)
		{
			vOpened[0].EvKeyESCPressed();
		}
	}

	/// <summary>
	/// Returns true when the topmost open dialog, which has the focus, took the touch; the dialogs
	/// under it get none.
	/// </summary>
	public bool EvMouseButtonDown(int nID, Vector3 vPos)
	{
		List<TDialog> vOpened = GetOpenedDialogs();
		return vOpened.Count > 0 && vOpened[0].EvMouseButtonDown(nID, vPos, GUICameraCamera);
	}

	public void EvMouseButtonUp(int nID, Vector3 vPos, bool bClicked)
	{
		List<TDialog> vOpened = GetOpenedDialogs();
		for(int i = 0; i < vOpened.Count; i++)
		{
			if(vOpened[i].EvMouseButtonUp(nID, vPos, GUICameraCamera, bClicked))
			{
				return;
			}
		}
	}

	public void EvMouseButton(int nID, Vector3 vPos)
	{
		List<TDialog> vOpened = GetOpenedDialogs();
		for(int i = 0; i < vOpened.Count; i++)
		{
			vOpened[i].EvMouseButton(nID, vPos, GUICameraCamera);
		}
	}
	#endregion

	/// <summary>
	/// The focus follows the topmost open dialog, and the dialog's GamePadGUIController, when it has
	/// one, gets it as well. The calls are direct because a hidden dialog is inactive and would not
	/// receive a message.
	/// </summary>
	void Update()
	{
		List<TDialog> vOpened = GetOpenedDialogs();
		TDialog coTop = vOpened.Count > 0 ? vOpened[0] : null;

		if(coTop != m_CoFocusedDialog)
		{
			if(m_CoFocusedDialog != null)
			{
				m_CoFocusedDialog.EvLostFocus();
				GamePadGUIController coPadController = m_CoFocusedDialog.GetComponent<GamePadGUIController>();
				if(coPadController != null)
				{
					coPadController.EvLostFocus();
				}
			}

			m_CoFocusedDialog = coTop;

			if(m_CoFocusedDialog != null)
			{
				m_CoFocusedDialog.EvGotFocus();
				GamePadGUIController coPadController = m_CoFocusedDialog.GetComponent<GamePadGUIController>();
				if(coPadController != null)
				{
					coPadController.EvGotFocus();
				}
			}
		}
	}
}
