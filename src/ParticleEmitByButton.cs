using UnityEngine;

public class ParticleEmitByButton : MonoBehaviour 
{
	private ParticleSystem m_CoPSystem;

		// Use this for initialization
	void Start () 
	{
		m_CoPSystem = GetComponent<ParticleSystem>();	
	}

	// Update is called once per frame
	void Update () 
	{
		// Emits one particle per frame while the left button is held, so the rate follows the
		// frame rate.
		if (Input.GetMouseButton(0))
		{
			particleSystem.Emit(1);
		}
	}
}
