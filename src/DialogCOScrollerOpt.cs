using UnityEngine;

/// <summary>
/// A vertical list: SetItems takes the rows (laid out _ItemExt.y apart) and
/// the content root _AllItems moves between the first and the last row. _Slider is the scroll bar
/// beside the list.
/// </summary>
public class DialogCOScrollerOpt : MonoBehaviour
{
	public Transform		_AllItems;
	public Vector2			_ItemExt		= new Vector2(1.0f, 1.0f);
	public int				_NumVisibleItems = 5;
	public TDialogComponent	_Slider;

	Transform[]	m_vItems		= new Transform[0];
	float		m_fInitY;
	bool		m_bInitialized	= false;

	void Init()
	{
		if(!m_bInitialized)
		{
			m_bInitialized = true;
			m_fInitY = _AllItems.localPosition.y;
		}
	}

	/// <summary>
	/// How far the content can scroll: the rows beyond the visible ones.
	/// </summary>
	float MaxScroll
	{
		get { return Mathf.Max(0, m_vItems.Length - _NumVisibleItems) * _ItemExt.y; }
	}

	public void SetItems(Transform[] vItems)
	{
		Init();
		m_vItems = vItems;
		_Slider.Visible = MaxScroll > 0.0f;
		SetScroll(0.0f);
	}

	/// <summary>
	/// Scrolls so the item is the top row, as far as the list allows.
	/// </summary>
	public void SetFocusOnItemNoOffset(int nIndex)
	{
		Init();
		SetScroll(nIndex * _ItemExt.y);
	}

	void SetScroll(float fScroll)
	{
		Vector3 vPos = _AllItems.localPosition;
		vPos.y = m_fInitY + Mathf.Clamp(fScroll, 0.0f, MaxScroll);
		_AllItems.localPosition = vPos;
	}
}
