using UnityEngine;
using System;

/// <summary>
/// A bonus on the stage: picked up when the ship's collider touches it, which raises EventCollected
/// and the bonus's own event; it leaves once it has been on screen and falls out of the camera
/// frustum.
/// </summary>
public class Bonus : MonoBehaviour
{
	public static event Action<Bonus>	EventCollected;
	public static event Action<Bonus>	EventCreated;
	public static event Action<Bonus>	EventDestroyed;

	public eBonusType	_Type;

	/// <summary>
	/// The magnet's pull is divided by it.
	/// </summary>
	public float		_Mass = 1f;

	/// <summary>
	/// Radius used for the frustum test.
	/// </summary>
	public float		_Radius = 0.5f;

	public GameObject	_SfxCollected;

	protected Transform	m_COTransform;

	bool				m_bCreated;
	bool				m_bCollected;
	bool				m_bWasVisible;

	public eBonusType Type
	{
		get { return _Type; }
	}

	public Vector3 Position
	{
		get { return m_COTransform.position; }
		set { m_COTransform.position = value; }
	}

	protected virtual void Awake()
	{
		m_COTransform = transform;
	}

	protected virtual void Start()
	{
		m_bCreated = true;
		if (EventCreated != null)
		{
			EventCreated(this);
		}
	}

	protected virtual void Update()
	{
		bool bVisible = GameCamera.singleton.IsInsideFrustrum(m_COTransform.position, _Radius);
		if (bVisible)
		{
			m_bWasVisible = true;
		}
		else if (m_bWasVisible)
		{
			Destroy(gameObject);
		}
	}

	protected virtual void OnDestroy()
	{
		if (m_bCreated && EventDestroyed != null)
		{
			EventDestroyed(this);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (!m_bCollected && Player.singleton != null && other == Player.singleton._ShipCollider)
		{
			Collect();
		}
	}

	void Collect()
	{
		m_bCollected = true;

		if (_SfxCollected)
		{
			TSingleton<SfxManager>.singleton.Play(_SfxCollected);
		}

		if (EventCollected != null)
		{
			EventCollected(this);
		}

		OnCollected();

		Destroy(gameObject);
	}

	/// <summary>
	/// Each kind of bonus raises its own event here.
	/// </summary>
	protected virtual void OnCollected()
	{
	}
}
