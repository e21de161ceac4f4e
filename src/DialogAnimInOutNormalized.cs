using UnityEngine;

/// <summary>
/// A popup shown and hidden by scaling, where the normalized animation time is eased (smooth
/// start and stop) before it becomes the scale. IsActive is true only once fully shown. It runs on
/// real time, as the pause dialog shows it while the game is stopped (time scale 0).
/// </summary>
public class DialogAnimInOutNormalized : DialogScaleInOut
{
	protected override void SetScale(float fScale)
	{
		float fTime = Mathf.Clamp01(fScale);
		base.SetScale(fTime * fTime * (3.0f - 2.0f * fTime));
	}

	/// <summary>
	/// The base steps the timer by the scaled frame time; the difference to the real one is added
	/// first.
	/// </summary>
	protected override void UpdateScaleIn()
	{
		m_fTimer += Time.unscaledDeltaTime - Time.deltaTime;
		base.UpdateScaleIn();
	}

	protected override void UpdateScaleOut()
	{
		m_fTimer -= Time.unscaledDeltaTime - Time.deltaTime;
		base.UpdateScaleOut();
	}
}
