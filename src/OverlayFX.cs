/*
 * Removes the overlay object at load when the selected quality setting turns vignette rendering
 * off; with no selection it stays.
 */
using UnityEngine;

public class OverlayFX : MonoBehaviour 
{
	//--------------------------
	//--	Unity functions		--
	//--------------------------

	void Awake()
	{
		if(QualityManager._Selected != null && !QualityManager._Selected._RenderVignette)
		{
			Destroy(gameObject);
		}
	}
}
