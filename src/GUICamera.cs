using UnityEngine;

/// <summary>
/// The camera the dialogs are drawn with and touched through, and the vignette over the game.
/// aspectMultiplier is how much wider the screen is than the layout's _ReferenceAspect (width over
/// height); art that must reach the screen edges is widened by it.
/// </summary>
public class GUICamera : TSingleton<GUICamera>
{
	public Camera		_GUICamera;
	public GameObject	_Vignette;
	public float		_ReferenceAspect	= 16.0f / 9.0f;

	static float		ms_fAspectMultiplier = 1.0f;

	public static float aspectMultiplier
	{
		get { return ms_fAspectMultiplier; }
	}

	protected override void Awake()
	{
		base.Awake();
		ms_fAspectMultiplier = ((float)Screen.width / (float)Screen.height) / _ReferenceAspect;
	}

	public void ShowVignette(bool bShow)
	{
		_Vignette.SetActive(bShow);
	}
}
