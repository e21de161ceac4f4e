using UnityEngine;

/// <summary>
/// A ring filled by shifting its renderer's texture offset; Fill(0) is empty, Fill(1) is full.
/// </summary>
public class ProgressRingOffset : MonoBehaviour
{
	public Renderer _Ring;

	public void Fill(float fFill)
	{
		_Ring.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + Mathf.Clamp01(fFill), 0.0f));
	}
}
