using UnityEngine;

/// <summary>
/// Makes the intro boss's laser pulse: the renderer's alpha goes up and down every _FadeTime
/// seconds while the component is enabled.
/// </summary>
public class IntroBossLaserFade : MonoBehaviour
{
	public Renderer	_Renderer;
	public float	_FadeTime = 1f;
	public float	_MinAlpha = 0.2f;
	public float	_MaxAlpha = 1f;

	void Update()
	{
		if (_Renderer != null && _FadeTime > 0f)
		{
			Color color = _Renderer.material.color;
			color.a = Mathf.Lerp(_MinAlpha, _MaxAlpha, Mathf.PingPong(Time.time / _FadeTime, 1f));
			_Renderer.material.color = color;
		}
	}
}
