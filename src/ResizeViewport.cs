/*
 * Exposes viewport bounds taken from ScreenManager and can add a background camera that clears the
 * screen behind this camera's reduced rect.
 */
using UnityEngine;

[AddComponentMenu("PriraDex/Resize Viewport")]
public class ResizeViewport : MonoBehaviour
{
	private Camera m_CameraClear;
	private static int m_nWidth;
	private static float m_fLeft;
	private static float m_fRight;
	private static float _TargetAspect = 0.75f;
	
	public static float Width { get { return ScreenManager.Width; } }
	public static float Right { get { return ScreenManager.Width; } }
	public static float Left { get { return 0f;} }
	
	void Awake()
	{
	}
	
	void OnDestroy()
	{
		m_CameraClear = null;
	}
	
	/// <summary>
	/// Centres a 4:3-wide region when the screen is wider than 0.75. For example, 1280x720 gives
	/// ratio 0.4219 and margin 0.2891, so left is about 370 pixels and right about 910.
	/// </summary>
	static private void RecalculateMargins()
	{
		float nCurrentWidth = Screen.width;
		float nCurrentHeight = Screen.height;
		float fAspect = nCurrentWidth / (float)nCurrentHeight;

		if (fAspect > _TargetAspect)
		{
			nCurrentWidth = nCurrentHeight / fAspect;
			float fAspectRatio = (1f / fAspect) / (4f / 3f);
			float fMarginPercentage = (0.5f - (fAspectRatio * 0.5f));
			float fRight = (fAspectRatio + fMarginPercentage);
			m_fLeft = fMarginPercentage * Screen.width;
			m_fRight = fRight * Screen.width;
		}
		else
		{
			m_fLeft = 0;
			m_fRight = Screen.width;
		}
	}
	
	/// <summary>
	/// The clear camera renders no layers (culling mask 0) and has depth -100, so it draws first
	/// and fills the area outside this camera's rect with dark grey. The rect is set only when the
	/// clear camera is first created.
	/// </summary>
	private void ReduceViewport()
	{
		if(!m_CameraClear)
		{
			GameObject go = new GameObject();
			m_CameraClear = (Camera)go.AddComponent<Camera>();
			m_CameraClear.backgroundColor = new Color(0.1f, 0.1f, 0.1f);
			m_CameraClear.cullingMask = 0;
			m_CameraClear.depth = -100f;
			m_CameraClear.clearFlags = CameraClearFlags.SolidColor;
			m_CameraClear.name = "cameraClear";
			
			float fLeft = Left / Screen.width;
			float fWidth = Width / Screen.width;
			
			if(camera)
			{
				camera.rect = new Rect(fLeft, 0f, fWidth, 1f);
			}
		}
	}
}
