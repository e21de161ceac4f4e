using UnityEngine;

/// <summary>
/// Grows a bullet from _StartScale of its size to the set Scale over _GrowTime seconds after it is
/// fired.
/// </summary>
public class BulletScaleAnimation : MonoBehaviour
{
	public float	_GrowTime = 0.1f;
	public float	_StartScale = 0.5f;

	Transform		m_COTransform;
	Vector3			m_vBaseScale;
	float			m_fScale = 1f;
	float			m_fTime;

	/// <summary>
	/// The bullet's size as a multiple of the prefab's scale.
	/// </summary>
	public float Scale
	{
		set
		{
			m_fScale = value;
			ApplyScale();
		}
	}

	void Awake()
	{
		m_COTransform = transform;
		m_vBaseScale = m_COTransform.localScale;
		ApplyScale();
	}

	void Update()
	{
		if (m_fTime < _GrowTime)
		{
			m_fTime += Time.deltaTime;
			ApplyScale();
		}
	}

	void ApplyScale()
	{
		float fGrow = (_GrowTime > 0f) ? Mathf.Lerp(_StartScale, 1f, m_fTime / _GrowTime) : 1f;
		m_COTransform.localScale = m_vBaseScale * (m_fScale * fGrow);
	}
}
