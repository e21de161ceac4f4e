/*
 * Stops a particle trail once its object stops moving, and can keep the object's facing level.
 */
using UnityEngine;

public class ParticleEmissionStop : MonoBehaviour
{
	//--------------------------
	//--	Public attributes	--
	public bool _FixUpOrientation;

	//--------------------------
	//--	Private attributes	--
	private Vector3 m_vLastPos;
	private Transform m_CoTransform;
	
	//--------------------------
	//--	MonoBehaviour funcs	--
	//--------------------------
		
	// Use this for initialization
	void Start () 
	{
		m_CoTransform = transform;
	}
	
	void LateUpdate()
	{
		// m_vLastPos starts at Vector3.zero, so an object at the origin on its first LateUpdate
		// stops at once. Emission stops for good, since the component disables itself.
		if(m_CoTransform.position == m_vLastPos)
		{
			particleSystem.enableEmission = false;
			enabled = false;
		}
		
		m_vLastPos = m_CoTransform.position;
		
		if(_FixUpOrientation)
		{
			Vector3 vForward = m_CoTransform.forward;
			// Dropping the vertical part keeps only the heading: forward (0.6, 0.8, 0) becomes (1,
			// 0, 0) after normalising.
			vForward.y = 0f;
			m_CoTransform.rotation = Quaternion.LookRotation(vForward.normalized);
		}
	}
}
