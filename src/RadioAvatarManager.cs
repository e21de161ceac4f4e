using UnityEngine;
using System;

/// <summary>
/// Shows a pilot's face on the radio with a message for _ShowTime seconds, then hides it and calls
/// back.
/// </summary>
public class RadioAvatarManager : TSingleton<RadioAvatarManager>
{
	public GameObject[]	_Avatars;
	public TextMesh		_Text;
	public float		_ShowTime = 3f;

	int					m_nShownAvatar = -1;
	Action				m_OnHidden;

	/// <summary>
	/// Shows avatar nAvatarID with the localized text sTextID (none for null); onHidden (may be null)
	/// runs when it hides.
	/// </summary>
	public void ShowAvatar(int nAvatarID, string sTextID, Action onHidden)
	{
		HideAvatar();

		if (nAvatarID >= 0 && nAvatarID < _Avatars.Length && _Avatars[nAvatarID] != null)
		{
			_Avatars[nAvatarID].SetActive(true);
			m_nShownAvatar = nAvatarID;
		}

		if (_Text != null)
		{
			_Text.text = string.IsNullOrEmpty(sTextID) ? string.Empty : TSingleton<LocalizationManager>.singleton.GetText(sTextID);
		}

		m_OnHidden = onHidden;
		CancelInvoke("HideAvatar");
		Invoke("HideAvatar", _ShowTime);
	}

	void HideAvatar()
	{
		if (m_nShownAvatar >= 0 && _Avatars[m_nShownAvatar] != null)
		{
			_Avatars[m_nShownAvatar].SetActive(false);
		}
		m_nShownAvatar = -1;

		if (_Text != null)
		{
			_Text.text = string.Empty;
		}

		Action onHidden = m_OnHidden;
		m_OnHidden = null;
		if (onHidden != null)
		{
			onHidden();
		}
	}
}
