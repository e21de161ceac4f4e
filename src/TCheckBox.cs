using UnityEngine;

/// <summary>
/// A button with a check mark: Selected shows or hides _Check.
/// </summary>
public class TCheckBox : TButton
{
	public GameObject _Check;

	bool m_bSelected = false;

	public bool Selected
	{
		get
		{
			return m_bSelected;
		}
		set
		{
			m_bSelected = value;
			_Check.SetActive(value);
		}
	}
}
