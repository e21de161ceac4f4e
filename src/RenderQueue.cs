/*
 * Sets this renderer's material render queue once in Start to _Type's base value plus _Offset, so
 * Transparent with offset 5 gives 3005.
 */
using UnityEngine;

[AddComponentMenu("PriraDex/RenderQueue")]
public class RenderQueue : MonoBehaviour 
{
	public enum RenderQueueType
	{
		Background = 1000,
		Geometry = 2000,
		AlphaTest = 2450,
		Transparent = 3000,
		Overlay = 4000,
	}

	// Public members.
	public int _Offset;
	public RenderQueueType _Type = RenderQueueType.Geometry;

	void Start()
	{
		renderer.material.renderQueue = (int)_Type + _Offset;
	}
}
