using UnityEngine;

/// <summary>
/// The Android display metrics: the density of the screen in dots per inch.
/// </summary>
public static class DisplayMetricsAndroid
{
	public static float DensityDPI
	{
		get { return Screen.dpi; }
	}
}
