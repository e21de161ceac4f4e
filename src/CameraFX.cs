using UnityEngine;

/// <summary>
/// Shakes the camera it sits on: a shake's strength depends on its type and falls off with the
/// distance of its source from the camera, then dies away over its time.
/// </summary>
public class CameraFX : MonoBehaviour
{
	public enum ShakeType
	{
		Small,
		Medium,
		Big,
	}

	/// <summary>
	/// Strength of each type, in ShakeType order.
	/// </summary>
	public float[]		_ShakeAmplitudes = new float[] { 0.05f, 0.15f, 0.4f };
	public float		_ShakeTime = 0.5f;

	/// <summary>
	/// Beyond this distance from the camera a shake is not felt.
	/// </summary>
	public float		_ShakeRange = 30f;

	static CameraFX		ms_Instance;

	Transform			m_COTransform;
	Vector3				m_vOffset;
	float				m_fAmplitude;
	float				m_fTime;

	void Awake()
	{
		ms_Instance = this;
		m_COTransform = transform;
	}

	void OnDestroy()
	{
		if (ms_Instance == this)
		{
			ms_Instance = null;
		}
	}

	public static void Shake(ShakeType eType, Vector3 vSourcePosition)
	{
		if (ms_Instance != null)
		{
			ms_Instance.StartShake(eType, vSourcePosition);
		}
	}

	void StartShake(ShakeType eType, Vector3 vSourcePosition)
	{
		int nType = (int)eType;
		float fAmplitude = (nType < _ShakeAmplitudes.Length) ? _ShakeAmplitudes[nType] : 0f;
		float fFalloff = (_ShakeRange > 0f) ? Mathf.Clamp01(1f - Vector3.Distance(vSourcePosition, m_COTransform.position) / _ShakeRange) : 1f;

		// A weaker shake does not cut a stronger one short.
		m_fAmplitude = Mathf.Max(m_fAmplitude * (_ShakeTime > 0f ? m_fTime / _ShakeTime : 0f), fAmplitude * fFalloff);
		m_fTime = _ShakeTime;
	}

	void LateUpdate()
	{
		// The last frame's offset is taken back first, so the camera's own motion is kept.
		m_COTransform.localPosition -= m_vOffset;
		m_vOffset = Vector3.zero;

		if (m_fTime > 0f)
		{
			m_fTime -= Time.deltaTime;
			float fStrength = (_ShakeTime > 0f) ? m_fAmplitude * Mathf.Clamp01(m_fTime / _ShakeTime) : 0f;
			m_vOffset = Random.insideUnitSphere * fStrength;
			m_COTransform.localPosition += m_vOffset;
		}
	}
}
