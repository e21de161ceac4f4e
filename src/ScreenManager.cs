/*
 * Tracks the native screen size and DPI alongside the current render resolution and a DPI scaled
 * to match it, all in static fields. Scale requests pass through ChangeScreenScale to
 * SetResolution. SetResolution starts the ChangeResolution coroutine, which shows the clear
 * camera, resizes the screen and then raises ResolutionChangedEvent. Static entry points need the
 * singleton to exist and otherwise do nothing.
 */
using UnityEngine;
using System.Collections;
using System;

public class ScreenManager : TSingleton<ScreenManager> 
{
	public static event Action<int, int> ResolutionChangedEvent;

	private Camera m_CoClearCamera;

	// Private members.
	private static int m_nWidth;
	private static int m_nHeight;
	private static float m_fDPI;
	private static float m_fAspectRatio;

	private static int m_nScreenWidth;
	private static int m_nScreenHeight;
	private static float m_fScreenDPI;
	private static float m_fScreenScaleLow;
	private static float m_fScreenScale;
	
	/// <summary>
	/// Captures the screen size when the type is first used; that size is the reference for every
	/// later scale.
	/// </summary>
	static ScreenManager()
	{
		m_fAspectRatio = 1f;
		m_fScreenScaleLow = 1f;
		m_fScreenScale = 1f;
		m_nWidth = m_nScreenWidth = Screen.width;
		m_nHeight = m_nScreenHeight = Screen.height;
		m_fAspectRatio = (float)m_nWidth / (float) m_nHeight;
	}

	public static bool FixedResolution
	{
		get
		{
			// Screens at 300 DPI or more refuse resolution changes unless forced.
			return m_fScreenDPI >= 300f;
		}
	}

	public static int Width
	{
		get { return m_nWidth; }
	}

	public static int Height
	{
		get { return m_nHeight; }
	}
	
	public static float Aspect
	{
		get { return m_fAspectRatio; }
	}

	public static float DPI
	{
		get { return m_fDPI; }
	}

	public static int ScreenWidth
	{
		get { return m_nScreenWidth; }
	}

	public static int ScreenHeight
	{
		get { return m_nScreenHeight; }
	}

	public static float ScreenDPI
	{
		get { return m_fScreenDPI; }
	}

	public static float ScreenScale
	{
		get { return m_fScreenScale; }
	}

	public static float ScreenScaleLow
	{
		get { return m_fScreenScaleLow; }
		set { m_fScreenScaleLow = value; }
	}

	protected override void Awake()
	{
		base.Awake();

		DontDestroyOnLoad(gameObject);

		m_CoClearCamera = camera;

		if (m_CoClearCamera) m_CoClearCamera.enabled = false;

		// Retrieves the screen DPI.
		m_fDPI = m_fScreenDPI = Screen.dpi;

		// We use the dpi sure way.
		m_fDPI = m_fScreenDPI = DisplayMetricsAndroid.DensityDPI;
	}

	/// <summary>
	/// Forcing bypasses the FixedResolution check but leaves ScreenScale unchanged; for example
	/// scale 0.7 on 1920x1080 requests 1344x756.
	/// </summary>
	public static void SetLowResolution(bool bForce = false)
	{
		if (bForce)
		{
			if (ScreenManager.singleton)
			{
				ScreenManager.singleton.SetResolution(
					Mathf.RoundToInt(m_fScreenScaleLow * m_nScreenWidth),
					Mathf.RoundToInt(m_fScreenScaleLow * m_nScreenHeight),
					true);
			}
		}
		else
		{
			SetScreenScale(m_fScreenScaleLow);
		}
	}

	public static void SetFullResolution()
	{
		m_fScreenScale = 1f;

		if (ScreenManager.singleton)
		{
			ScreenManager.singleton.SetResolution(m_nScreenWidth, m_nScreenHeight);
		}
	}

	public static void SetScreenScale(float fScale)
	{
		if (ScreenManager.singleton)
		{
			ScreenManager.singleton.ChangeScreenScale(fScale);
		}
	}

	private void ChangeScreenScale(float fScale)
	{
		m_fScreenScale = fScale;

		int nWidth = Mathf.RoundToInt(m_nScreenWidth * fScale);
		int nHeight = Mathf.RoundToInt(m_nScreenHeight * fScale);
		
		SetResolution(nWidth, nHeight);
	}

	/// <summary>
	/// Sizes of 128 or less fall back to the native size. An unchanged size does nothing and fires
	/// no event. DPI scales with width, so half width at 400 DPI gives 200.
	/// </summary>
	private void SetResolution(int nWidth, int nHeight, bool bForce = false)
	{
		if (!FixedResolution || bForce)
		{
			// If resolution is invalid, we use the screen's by default.
			if (nWidth <= 128 || nHeight <= 128)
			{
				nWidth = m_nScreenWidth;
				nHeight = m_nScreenHeight;
			}

			if (m_nWidth != nWidth || m_nHeight != nHeight)
			{
				m_nWidth = nWidth;
				m_nHeight = nHeight;

				float fMeasureMult = (float)nWidth / (float)m_nScreenWidth;
				
				// Affect the m_fDPI depending on the resolution.
				m_fDPI = m_fScreenDPI * fMeasureMult;

				// Without a camera on this object the stored size and DPI change, but Screen is
				// not resized and no event fires.
				if (m_CoClearCamera != null)
				{
					StartCoroutine(ChangeResolution(nWidth, nHeight));
				}
			}
		}
	}

	/// <summary>
	/// The clear camera stays on for the frames around Screen.SetResolution. ResolutionChangedEvent
	/// fires only after it is hidden and one more frame has ended.
	/// </summary>
	private IEnumerator ChangeResolution(int nWidth, int nHeight)
	{
		m_CoClearCamera.enabled = true;

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Screen.SetResolution(nWidth, nHeight, true);

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		m_CoClearCamera.enabled = false;

		yield return new WaitForEndOfFrame();

		if (ResolutionChangedEvent != null)
		{
			ResolutionChangedEvent(nWidth, nHeight);
		}
	}
}
