/// <summary>
/// A damped spring integrated with fourth-order Runge-Kutta: the value is pulled toward the
/// target with stiffness k and damped by b (x'' = k (target - x) - b x').
/// </summary>
public class RK4
{
	public float k = 100.0f;
	public float b = 10.0f;

	float m_fTarget		= 0.0f;
	float m_fValue		= 0.0f;
	float m_fVelocity	= 0.0f;

	public void setTarget(float fTarget)
	{
		m_fTarget = fTarget;
	}

	public float getValue()
	{
		return m_fValue;
	}

	float Acceleration(float fValue, float fVelocity)
	{
		return k * (m_fTarget - fValue) - b * fVelocity;
	}

	public void Update(float fDeltaTime)
	{
		float fX1 = m_fValue;
		float fV1 = m_fVelocity;
		float fA1 = Acceleration(fX1, fV1);

		float fX2 = m_fValue + fV1 * fDeltaTime * 0.5f;
		float fV2 = m_fVelocity + fA1 * fDeltaTime * 0.5f;
		float fA2 = Acceleration(fX2, fV2);

		float fX3 = m_fValue + fV2 * fDeltaTime * 0.5f;
		float fV3 = m_fVelocity + fA2 * fDeltaTime * 0.5f;
		float fA3 = Acceleration(fX3, fV3);

		float fX4 = m_fValue + fV3 * fDeltaTime;
		float fV4 = m_fVelocity + fA3 * fDeltaTime;
		float fA4 = Acceleration(fX4, fV4);

		m_fValue += fDeltaTime / 6.0f * (fV1 + 2.0f * fV2 + 2.0f * fV3 + fV4);
		m_fVelocity += fDeltaTime / 6.0f * (fA1 + 2.0f * fA2 + 2.0f * fA3 + fA4);
	}
}
