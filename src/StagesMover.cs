using UnityEngine;

/// <summary>
/// Scrolls the stage map (this object, the parent of the stage tiles) so that a tile at the given
/// local position comes to _FocusPoint: SetFocus jumps there, MoveTo glides there at _Speed.
/// </summary>
public class StagesMover : MonoBehaviour
{
	public Vector3	_FocusPoint	= Vector3.zero;
	public float	_Speed		= 5.0f;

	Vector3			m_vTarget;
	bool			m_bMoving	= false;

	Vector3 GetMapPosition(Vector3 vStageLocalPos)
	{
		Vector3 vPos = _FocusPoint - Vector3.Scale(vStageLocalPos, transform.localScale);
		vPos.z = transform.localPosition.z;
		return vPos;
	}

	public void SetFocus(Vector3 vStageLocalPos)
	{
		m_bMoving = false;
		transform.localPosition = GetMapPosition(vStageLocalPos);
	}

	public void MoveTo(Vector3 vStageLocalPos)
	{
		m_vTarget = GetMapPosition(vStageLocalPos);
		m_bMoving = true;
	}

	void Update()
	{
		if(m_bMoving)
		{
			transform.localPosition = Vector3.Lerp(transform.localPosition, m_vTarget, Mathf.Clamp01(_Speed * Time.deltaTime));
			if((transform.localPosition - m_vTarget).sqrMagnitude < 0.0001f)
			{
				transform.localPosition = m_vTarget;
				m_bMoving = false;
			}
		}
	}
}
