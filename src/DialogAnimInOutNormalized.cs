using UnityEngine;

/// <summary>
/// A popup shown and hidden by scaling, where the normalized animation time is eased (smooth
/// start and stop) before it becomes the scale. IsActive is true only once fully shown.
/// </summary>
public class DialogAnimInOutNormalized : DialogScaleInOut
{
	protected override void SetScale(float fScale)
	{
		float fTime = Mathf.Clamp01(fScale);
		base.SetScale(fTime * fTime * (3.0f - 2.0f * fTime));
	}
}
