/*
 * Places a GameObject relative to the GUI camera's visible area in world space and can scale it to
 * a share of the screen. Awake captures the original scale, and Start fetches the camera from the
 * GUICamera singleton and does the first placement. Later enables and screen rotations place it
 * again. Enables before Start skip placement because the camera may not be assigned yet.
 */
using UnityEngine; 

//align GameObject in the world screen
public class IconAlign : MonoBehaviour
{
	public Camera		_GUICamera; 
	public Bounds		_VirtualBounds; 
	public Vector2		_ParentDelta = new Vector2(0.0f, 0.0f); 
	public Vector2		_LocalDelta = new Vector2(0.0f, 0.0f); 
	public float		_SizeX = 0.5f; 
	public float		_SizeY = 0.5f; 
	public bool			_ScaleX; 
	public bool			_ScaleY; 

	private Transform	m_COTransform; 
	/// <summary>
	/// Set at the end of Start; OnEnable places the object only after that.
	/// </summary>
	private bool		m_bWasStart; 
	private Vector3		m_vOriginalScale = Vector3.one; 

	//-----------------------------------------------------------
	private void Awake () 
	{
		m_COTransform = transform; 
		Init(); 
	}

	//-----------------------------------------------------------
	private void OnEnable()
	{		
		if (m_bWasStart)
		{
			UpdateLepy(_GUICamera); 
		}
		GameInput.EventScreenRotated += EvScreenRotated; 
	}

	//-----------------------------------------------------------
	private void Start()
	{
		_GUICamera = GUICamera.singleton._GUICamera; 
		UpdateLepy(_GUICamera);  
		m_bWasStart = true; 
	}

	//-----------------------------------------------------------
	private void OnDisable()
	{
		GameInput.EventScreenRotated -= EvScreenRotated; 
	}

	//-----------------------------------------------------------
	public void Init()
	{		
		// Scaling always starts from this captured scale, so repeated updates do not compound;
		// call Init again after changing the scale by hand.
		m_vOriginalScale = m_COTransform.localScale; 
	}

	//-----------------------------------------------------------
	public void UpdateLepy(Camera GUICamera)
	{
		Bounds		sOpenBounds = new Bounds(Vector3.zero, Vector3.zero); 
		// Viewport corners mapped to world space give the visible rectangle.
		sOpenBounds.SetMinMax(GUICamera.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, 0.0f)), 
							GUICamera.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, 0.0f))); 

		if (_ScaleX || _ScaleY)
		{
			// Ratio of the virtual layout to the visible area per axis, so scale = share / ratio.
			// With virtual width 10 and visible width 20 the ratio is 0.5, and _SizeX 0.5 gives
			// scale 1.
			float	fDelta1 = _VirtualBounds.size.x / sOpenBounds.size.x; 
			float	fDelta2 = _VirtualBounds.size.y / sOpenBounds.size.y; 

			// A large placeholder lets an unscaled axis drop out of the Min below, so the object
			// scales uniformly by the tighter enabled axis.
			float	fScale1 = 100000.0f; 
			float	fScale2 = 100000.0f; 
			if (_ScaleX)
			{
				fScale1 = _SizeX / fDelta1; 
			}
			if (_ScaleY)
			{
				fScale2 = _SizeY / fDelta2; 
			}

			m_COTransform.localScale = m_vOriginalScale * Mathf.Min(fScale1, fScale2); 
		}

		Vector3 vPos = m_COTransform.position; 
		Vector3 vMin = sOpenBounds.min; 
		// Depth stays the object's own.
		vMin.z = vPos.z; 

		//adjust size of camera
		vMin.x += sOpenBounds.size.x * _ParentDelta.x + _LocalDelta.x * 2.0f * _VirtualBounds.extents.x + _VirtualBounds.center.x; 
		vMin.y += sOpenBounds.size.y * _ParentDelta.y + _LocalDelta.y * 2.0f * _VirtualBounds.extents.y + _VirtualBounds.center.y; 
		m_COTransform.position = vMin; 
    }

	//-----------------------------------------------------------
	//events
	private void EvScreenRotated(ScreenOrientation eScreenOreintation)
	{		
		UpdateLepy(_GUICamera); 
	}
}
