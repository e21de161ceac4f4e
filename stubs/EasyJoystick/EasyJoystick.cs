// Stand-in for the EasyTouch plugin's virtual joystick (EasyJoystick), in this game's build, where
// the joystick is started by a touch (Enable with the touch's id) and put away (Disable). The ship
// itself reads its direction from the input axes; the joystick keeps whether it is on and the touch
// that holds it, readable by the host.
using UnityEngine;

/// <summary>An on-screen joystick held by one touch.</summary>
public class EasyJoystick : MonoBehaviour
{
	bool m_bActivated;
	int m_nTouchID = -1;

	/// <summary>Host side: whether a touch holds the joystick.</summary>
	public bool isActivated
	{
		get { return m_bActivated; }
	}

	/// <summary>Host side: the id of the touch holding the joystick, -1 when off.</summary>
	public int touchID
	{
		get { return m_nTouchID; }
	}

	/// <summary>The joystick appears under the touch of this id and follows it.</summary>
	public void Enable(int nTouchID)
	{
		m_bActivated = true;
		m_nTouchID = nTouchID;
	}

	public void Disable()
	{
		m_bActivated = false;
		m_nTouchID = -1;
	}
}
