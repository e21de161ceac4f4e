using UnityEngine;

/// <summary>
/// A ring filled by shifting its texture: progress 0 is empty, 1 is full.
/// </summary>
public class ProgressRing : MonoBehaviour
{
	public Renderer _Ring;

	public void SetProgress(float fProgress)
	{
		_Ring.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + Mathf.Clamp01(fProgress), 0.0f));
	}
}
