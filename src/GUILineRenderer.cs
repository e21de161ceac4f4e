using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line through points given in the object's local space, each with its own width. SetPoints
/// takes a copy of the points; the line is stretched from the first point to the last by scaling
/// and turning the object's child _Line.
/// </summary>
public class GUILineRenderer : MonoBehaviour
{
	/// <summary>
	/// A class, not a struct, so a point in a list can be moved in place.
	/// </summary>
	public class GUILinePoint
	{
		public Vector3	pos;
		public float	width;

		public GUILinePoint(Vector3 vPos, float fWidth)
		{
			pos		= vPos;
			width	= fWidth;
		}
	}

	public Transform _Line;

	List<GUILinePoint> m_vPoints = new List<GUILinePoint>();

	public void SetPoints(List<GUILinePoint> vPoints)
	{
		m_vPoints.Clear();
		for(int i = 0; i < vPoints.Count; i++)
		{
			m_vPoints.Add(new GUILinePoint(vPoints[i].pos, vPoints[i].width));
		}

		if(m_vPoints.Count > 1)
		{
			Vector3 vFrom = m_vPoints[0].pos;
			Vector3 vTo = m_vPoints[m_vPoints.Count - 1].pos;
			Vector3 vDir = vTo - vFrom;

			_Line.localPosition = (vFrom + vTo) * 0.5f;
			_Line.localScale = new Vector3(vDir.magnitude, m_vPoints[0].width, 1.0f);
			if(vDir.sqrMagnitude > 0.0f)
			{
				_Line.localRotation = Quaternion.FromToRotation(Vector3.right, vDir);
			}
		}
	}
}
