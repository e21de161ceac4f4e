/*
 * Reports each instance through static events. In Start it removes itself when the selected
 * quality disables shadows; EventCreated still fires then, since Destroy is deferred.
 */
using UnityEngine;

[AddComponentMenu("PriraDex/Shadow Caster")]
public class ShadowCaster : MonoBehaviour
{
	public static event System.Action<ShadowCaster> EventCreated;
	public static event System.Action<ShadowCaster> EventDestroyed;

	public void Start()
	{
		if(QualityManager._Selected != null && !QualityManager._Selected._RenderShadows)
		{
			Destroy(this);
		}

		if(EventCreated != null)
		{
			EventCreated(this);
		}
	}

	public void OnDestroy()
	{
		if(EventDestroyed != null)
		{
			EventDestroyed(this);
		}
	}
}
