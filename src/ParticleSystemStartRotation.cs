/*
 * Emits one particle at a time on a timer, cycling its start rotation through _Angles given in
 * degrees.
 */
using UnityEngine;

public class ParticleSystemStartRotation : MonoBehaviour {

	public float[] _Angles;
	public float _TimeInterval;
	
	private int m_nAngleIndex;
	private ParticleSystem m_PSystem;
	
	void Start()
	{
		m_PSystem = GetComponent<ParticleSystem>();
		if(m_PSystem)
			EmitParticle();
	}

	void EmitParticle()
	{
		m_PSystem.startRotation = _Angles[m_nAngleIndex]*Mathf.Deg2Rad;
		m_PSystem.Emit(1);
		
		m_nAngleIndex++;
		// The index wraps, so angles {0, 90} give 0°, 90°, 0°, and so on, one every _TimeInterval
		// seconds.
		if(m_nAngleIndex == _Angles.Length)
			m_nAngleIndex = 0;
		
		Invoke("EmitParticle",_TimeInterval);
	}
}
