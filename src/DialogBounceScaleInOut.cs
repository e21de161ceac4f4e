using UnityEngine;

/// <summary>
/// Scales in with a bounce: the scale overshoots by up to _Bounce before settling at full size,
/// and scales out the same way reversed.
/// </summary>
public class DialogBounceScaleInOut : DialogScaleInOut
{
	public float _Bounce = 0.3f;

	protected override void SetScale(float fScale)
	{
		float fTime = Mathf.Clamp01(fScale);
		base.SetScale(fTime + Mathf.Sin(fTime * Mathf.PI) * _Bounce);
	}
}
