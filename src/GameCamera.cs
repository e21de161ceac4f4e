/*
 * Moves the gameplay camera rig forward along world z at a smoothed speed scaled by difficulty. It
 * also slides the rig sideways to follow the player's viewport x, or, in bonus stages, yaws it and
 * narrows the field of view instead. Awake caches the main camera and fits its clip planes, FOV
 * and height to the screen. It also takes from the main camera's frustum the planes and the z
 * extent that IsInsideFrustrum, IsInsideBox and IsBehindPlayer test against, and Update refreshes
 * that box every frame. Stage, Player and Intro events switch speed targets and smoothing, and
 * scrolling waits for EvStartGame except on the first stage.
 */
using System;
using UnityEngine;

public class GameCamera : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so the last instance to wake is the one reachable here.
	/// </summary>
	public  static GameCamera                   singleton               = null;
	
	public  float                               Speed;
	public  float                               _GameOverSpeed              = 0.5f;
	public  float                               _GameOverSmoothTime         = 1f;
	public  float                               _IntroSmoothTime            = 3f;
	
	public  float                               LevelWidth;

	public  Camera                              _BulletsCamera;
	public  Camera                              _CubeFontsCamera;
	
	public  Transform                           _Pivot;
	public  GameObject                          _StartChmuryPrefab;
	public  Vector3                             _StartCloudsOffset;
	
	public  Vector3                             offset = new Vector3(0f, 0f, 2f);
	public  Vector3                             range = new Vector3(7.5f, 2.5f, 6f);
	
    public  float                               _BonusRotationSpeed = 20f;
    public  float                               _BonusRotationMargin = 0.25f;

    public  float                               _BonusMinFovMultiplier = 0.7f;
	
	[HideInInspector]
	public  int                                 fast_pos                = 0;
	
	private float                               m_fSpeedMultiplier      = 1f;

	/// <summary>
	/// Up to four planes taken once in Awake while the rig sat at frustrumOffset's z;
	/// wideFrustrumPlanes holds only the first two whose normals lie mostly along world z.
	/// </summary>
	private Plane[]                             frustrumPlanes;
	private Plane[]                             wideFrustrumPlanes;
	private float                               frustrumOffset;
	
	private Camera                              mainCamera;
	private Plane                               mainPlane;
	/// <summary>
	/// Static so the static CameraPosition can reach it; it is only set in Awake.
	/// </summary>
	private static Transform                    mainCameraTransform;			    // Main camera, cached transform

	/// <summary>
	/// m_fCurrentSpeed eases toward m_fTargetSpeed through SmoothDamp, with m_fAccel as its
	/// velocity state and m_fSmoothTime as its time.
	/// </summary>
	private float                               m_fCurrentSpeed;
	private float                               m_fAccel;
	public  float                               m_fTargetSpeed;
	private float                               m_fSmoothTime           = 1f;

	/// <summary>
	/// Rebuilt on every main-path Update from the rig position with x forced to 0, plus offset and
	/// range; zero until then.
	/// </summary>
	private Vector3                             m_vBoxMin;
	private Vector3                             m_vBoxMax;
	
	private Vector2                             m_vScreenSize;
	
	private Vector3                             m_vPrevPosition;
	/// <summary>
	/// Follows Position while scrolling, but keeps advancing on its own in the pre-start branch
	/// once the stage reports game over.
	/// </summary>
	private Vector3                             m_vPrzyklejonaPosition;

	/// <summary>
	/// World-space scroll velocity, written only on the main Update path, so it keeps its last
	/// value while that path is skipped.
	/// </summary>
	public  static Vector3                      scrollSpeed             = Vector3.zero;
	
	private float                               m_fStartFOV;
	/// <summary>
	/// Reset to m_fStartFOV at the end of each main-path Update, so a SetFov request lasts one
	/// frame.
	/// </summary>
	private float                               m_fTargetFOV;
	private float                               m_fFovChangeVelocity;
	private float                               m_fFovChangeSmoothTime  = 0.5f;
	
    private GameObject                          m_WaveDir;
    private GameObject                          m_BackgroundDir;
    private GameObject                          m_TerrainDir;

    private float                               m_fFastPosStep;
    
    private Transform                           m_COTransform;
    private Quaternion                          m_qInverseRotation;
    private int                                 camera_licznik          = 0;
	
	public  static event                        Action<bool>                EventGameCameraEnabled;

	public Vector3 PivotPosition
	{
		get { return _Pivot.position; }
	}

	public Vector3 Position
    {
        get { return m_COTransform.position; }
        set { m_COTransform.position = value; }
    }
	
	public Vector3 LocalPosition
    {
        get { return m_COTransform.localPosition; }
        set { m_COTransform.localPosition = value; }
    }
	
    public Vector3 PositionPrzyklejona
    {
        get { return m_vPrzyklejonaPosition; }
    }

    public Quaternion Rotation
    {
        get { return m_COTransform.rotation; }
    }

    public Quaternion InverseRotation
    {
        get { return m_qInverseRotation; }
    }

	public static Vector3 CameraPosition
	{
		get { return mainCameraTransform.position; }
		set { mainCameraTransform.position = value; }
	}
	
	public Camera MainCamera
    {
        get { return mainCamera; }
    }

    public Transform MainCameraTransform
    {
        get { return mainCameraTransform; }
    }

	private void Awake()
	{
		// With a step of 0, DistanceToFastPos always yields 0 in bonus stages; otherwise fast_pos
		// starts at -100 until the first Update overwrites it with the rounded z.
		if (GameSettings.IsSelectedBonusStage)
		{
			m_fFastPosStep = 0f;
			fast_pos = 0;
		}
		else
		{
			m_fFastPosStep = 1f;
			fast_pos = -100;
		}

        m_WaveDir = GameObject.Find("Wave");
        m_BackgroundDir = GameObject.Find("Bkg");
        m_TerrainDir = GameObject.Find("Terrain");

		m_fCurrentSpeed = m_fTargetSpeed = Speed;
		
		// This level-name test only decides the aspect scaling and the derived box below; Update
		// and IsInsideFrustrum check Stage.singleton._BonusStage instead.
		bool bonus = Application.loadedLevelName.ToLower().Contains("bonus");
	
		singleton = this;
        m_COTransform = transform;
		
		// Without an assigned pivot, PivotPosition reports the rig's own position.
		if (!_Pivot)
		{
			_Pivot = m_COTransform;
		}
		
        m_qInverseRotation = Quaternion.Inverse(m_COTransform.rotation);

		mainCamera = Camera.main;
		mainCameraTransform = mainCamera.transform;
		
		mainPlane = new Plane(Vector3.up, Vector3.zero);

		if (GameSettings.LandscapeMode)
		{
			mainCamera.farClipPlane = 40f;
			mainCamera.fieldOfView = 35f;
			
			Vector3 v3 = mainCameraTransform.localPosition;
			v3.y = 14.4604f;
			mainCameraTransform.localPosition = v3;
		}
		
		Vector3 cameraPosition = mainCameraTransform.position;
		float screenRatio = ScreenManager.Aspect;
		
		// Keeps the three cameras' projections identical, and runs after the landscape override so
		// that override is copied too.
		_BulletsCamera.fieldOfView = mainCamera.fieldOfView;
		_BulletsCamera.nearClipPlane = mainCamera.nearClipPlane;
		_BulletsCamera.farClipPlane = mainCamera.farClipPlane;
		
		_CubeFontsCamera.fieldOfView = mainCamera.fieldOfView;
		_CubeFontsCamera.nearClipPlane = mainCamera.nearClipPlane;
		_CubeFontsCamera.farClipPlane = mainCamera.farClipPlane;
		
		m_fStartFOV = m_fTargetFOV = mainCamera.fieldOfView;
		
		// Lifts the camera with wider screens: an aspect of 1.5 raises it by 2.5 units, and an
		// aspect of 1 leaves it unchanged.
		cameraPosition.y += (screenRatio - 1f) * 5f;
		
		mainCameraTransform.position = cameraPosition;

		if (!bonus)
		{
			// Scales the sideways follow range by the aspect squared, e.g. 1.5 gives 2.25 times
			// the inspector width.
			LevelWidth *= screenRatio * screenRatio;
			range.z *= screenRatio;
		}
		
		m_vScreenSize = new Vector2(ScreenManager.Width, ScreenManager.Height);
		
        // Left disabled except on stage 0 or the "Stage_0" scene; otherwise Update does not run
        // until EvStartGame enables it.
        enabled = (GameSettings.SelectedStage == 0 || Application.loadedLevelName == "Stage_0");

		// Unity returns six planes with inward normals. Planes whose normal lies mostly along
		// world z (|dot| > 0.5) go into both arrays. Planes mostly along world x go only into
		// frustrumPlanes, pushed out by raising distance by 1 so that points up to a unit outside
		// still pass. Which planes qualify depends on the camera's tilt.
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(mainCamera);
		frustrumPlanes = new Plane[4];
		wideFrustrumPlanes = new Plane[2];
		
		int index = 0;
		int wide_index = 0;
		foreach (Plane plane in planes) 
		{	
			float d = Vector3.Dot(plane.normal, Vector3.forward);
			if (Mathf.Abs(d) > 0.5f && index < 4)
			{
				frustrumPlanes[index++] = plane;
                
                if (wide_index < 2)
                {
                    wideFrustrumPlanes[wide_index++] = plane;
                }
			}
			else
			{
				d = Vector3.Dot(plane.normal, Vector3.right);
				
				if (Mathf.Abs(d) > 0.5f && index < 4)
				{
					frustrumPlanes[index] = plane;
					frustrumPlanes[index].distance += 1f;
					++index;
				}
			}
		}

		// A ray from z = -100 along +z hits the two wide planes. Half the gap becomes range.z and
		// the midpoint becomes the box centre; e.g. hits at 110 and 130 give range.z 10 and centre
		// z 20, so offset.z = 20 - Position.z.
		Ray ray = new Ray(new Vector3(0f, 0f, -100f), Vector3.forward);
		float dist_min = 0;
		float dist_max = 0;
		
		wideFrustrumPlanes[0].Raycast(ray, out dist_min);
		wideFrustrumPlanes[1].Raycast(ray, out dist_max);
		
		if (!bonus)
		{
			range.z = (dist_max - dist_min) * 0.5f;
			dist_min += (float) -100 + range.z;
			offset.z = dist_min - Position.z;
		}

		// IsInsideFrustrum shifts test points back by how far the rig has moved from this z.
		frustrumOffset = m_COTransform.position.z;
		
		// Subscribes events here //

		Stage.EventStartGame		+= EvStartGame;
		Stage.EventGameOver			+= EvGameOver;
		// Completion reuses the game-over handler, so finishing also slows the scroll to
		// _GameOverSpeed.
		Stage.EventGameCompleted	+= EvGameOver;
		Stage.EventQuitGame			+= EvQuitGame;

		Player.EventEndAnimFlyIntoStage += EvEndAnimFlyIntoStage;
		
		Intro.EventIntroStarted += EvIntroStarted;
		Intro.EventIntroFlightFinished += EvIntroFlightFinished;
		Intro.EventIntroFlyInto += EvIntroFlyInto;
		
		ScreenManager.ResolutionChangedEvent += EvResolutionChanged;
		
		// Parented to the rig so the clouds travel with it at _StartCloudsOffset.
		if (_StartChmuryPrefab)
		{
			GameObject obj = (GameObject) Instantiate(_StartChmuryPrefab);
			obj.transform.parent = transform;
			obj.transform.localPosition = _StartCloudsOffset;
			obj.transform.rotation = Quaternion.identity;
		}
	}
	
	private void Grab()
	{
		string screenshotName;
		// Names are numbered with four zero-padded digits (grab_0000.png, grab_0001.png…),
		// captured at twice the screen resolution.
		screenshotName = "grab_" + camera_licznik.ToString("0000") + ".png";
		camera_licznik++;
		Application.CaptureScreenshot(screenshotName, 2);
	}

	private void OnDestroy()
	{
		Stage.EventStartGame		-= EvStartGame;
		Stage.EventGameOver			-= EvGameOver;
		Stage.EventGameCompleted	-= EvGameOver;
		Stage.EventQuitGame			-= EvQuitGame;
		
		Player.EventEndAnimFlyIntoStage -= EvEndAnimFlyIntoStage;
		
		Intro.EventIntroStarted			-= EvIntroStarted;
		Intro.EventIntroFlightFinished	-= EvIntroFlightFinished;
		Intro.EventIntroFlyInto			-= EvIntroFlyInto;
		
		ScreenManager.ResolutionChangedEvent -= EvResolutionChanged;
	}
	
	private void Update()
	{
		// Viewport coordinates run 0 to 1 across the view; x drives the sideways follow or bonus
		// yaw, and y drives the bonus FOV.
		Vector3 viewPos = mainCamera.WorldToViewportPoint(Player.singleton.Position);
        float x = viewPos.x;
		float y = viewPos.y;

		float dTime = Time.deltaTime;
		
		// Camera smoothing

		if (Stage.singleton._BonusStage)
		{
			// A player at the top of the view narrows the FOV to _BonusMinFovMultiplier of the
			// start value; e.g. start 35 with y 0.5 gives 35 × 0.85 = 29.75. Lerp clamps y, and
			// only the bullets camera follows the main one.
			m_fTargetFOV = m_fStartFOV * Mathf.Lerp(1f, _BonusMinFovMultiplier, y);
			
			float curr_fov = mainCamera.fieldOfView;
			curr_fov = Mathf.SmoothDamp(curr_fov, m_fTargetFOV, ref m_fFovChangeVelocity, m_fFovChangeSmoothTime);

			_BulletsCamera.fieldOfView = mainCamera.fieldOfView = curr_fov;
		}
		else if (Mathf.Abs(m_fTargetFOV - m_fStartFOV) > 0.01f || Mathf.Abs(m_fTargetFOV - mainCamera.fieldOfView) > 0.01f)
		{
			float curr_fov = mainCamera.fieldOfView;

			if (m_fFovChangeSmoothTime > 0.01f)
			{
				curr_fov = Mathf.SmoothDamp(curr_fov, m_fTargetFOV, ref m_fFovChangeVelocity, m_fFovChangeSmoothTime);
			}
			else
			{
				curr_fov = m_fTargetFOV;
			}

			_BulletsCamera.fieldOfView = mainCamera.fieldOfView = curr_fov;
		}
		
		// update camera speed
		if (!Stage.singleton.isStarted() || (Stage.singleton._BonusStage && Player.singleton.IsFlyingInto))
		{
			if (dTime > float.Epsilon)
			{
				// Dividing by the multiplier gives the same units as m_fCurrentSpeed, and only
				// values strictly between 5 and 6 are kept; e.g. 0.1 units in 0.018 s at
				// multiplier 1 is about 5.56, so it is kept.
				float curr_speed = (Position.z - m_vPrevPosition.z) / (m_fSpeedMultiplier * dTime);
				
				if (curr_speed > 5f && curr_speed < 6f)
				{
					m_fCurrentSpeed = curr_speed;
				}
			}
			
			m_vPrevPosition = Position;
			
			fast_pos = DistanceToFastPos(Position.z);
			
			if (Stage.singleton.isGameOver())
				m_vPrzyklejonaPosition += Vector3.forward * (m_fCurrentSpeed * m_fSpeedMultiplier * dTime);

			Vector3 position = LocalPosition;
			
			if (!Stage.singleton._BonusStage)
			{
				// The sideways follow is scaled by FlyingIntoNormalizedTime during the fly-in.
				position.x = Mathf.Lerp(-LevelWidth, LevelWidth, x) * Player.singleton.FlyingIntoNormalizedTime;
			}
			
			LocalPosition = position;
			
			return;
		}

		// Advances by speed × difficulty multiplier × frame time, e.g. 5 × 1.2 × 0.02 = 0.12
		// units.
		Position += Vector3.forward * (m_fCurrentSpeed * m_fSpeedMultiplier * dTime);
		m_vPrzyklejonaPosition = Position;
		Vector3 newPlayerPosition = LocalPosition;
		
		fast_pos = DistanceToFastPos(Position.z);
		
		if (WrecksManager.singleton)
		{
			WrecksManager.singleton.AddDistance(m_fCurrentSpeed * m_fSpeedMultiplier * dTime);
		}
		
		scrollSpeed =  Vector3.forward * (m_fCurrentSpeed * m_fSpeedMultiplier);
		
		if (Stage.singleton._BonusStage)
        {
            // posX maps viewport x from 0..1 to +1..-1. Inside the ±margin dead zone there is no
            // yaw, and beyond it the value is remapped to 0..1. E.g. x 0.1 gives posX 0.8, then
            // (0.8 - 0.25) / 0.75 ≈ 0.73, which is about 14.7 degrees per second at speed 20.
            float posX = (-x) * 2f + 1f;
			
			if (Mathf.Abs(posX) > _BonusRotationMargin)
            {
                float sign = Mathf.Sign(posX);
                posX = (Mathf.Abs(posX) - _BonusRotationMargin) / (1f - _BonusRotationMargin);
                float angle = sign * posX * dTime;
				angle *= _BonusRotationSpeed;
				Quaternion rot = Quaternion.Euler(0f, angle, 0f);
            	m_COTransform.rotation = m_COTransform.rotation * rot;
            }
        }
        else
        {
            // Maps viewport x 0..1 to -LevelWidth..LevelWidth; e.g. LevelWidth 3 and x 0.75 give
            // 1.5.
            newPlayerPosition.x = Mathf.Lerp(-LevelWidth, LevelWidth, x);
        }
			
		LocalPosition = newPlayerPosition;
		
		// Eased after this frame's step, so a new target first affects the next frame's movement.
		m_fCurrentSpeed = Mathf.SmoothDamp(m_fCurrentSpeed, m_fTargetSpeed, ref m_fAccel, m_fSmoothTime);

		Vector3 center = m_COTransform.position;
		center.x = 0f;	// camera shake when player in the middle of the screen sometimes
		
		m_vBoxMin = center + offset - range;
		m_vBoxMax = center + offset + range;

        // Re-cached after any bonus yaw so InverseRotation matches this frame.
        m_qInverseRotation = Quaternion.Inverse(m_COTransform.rotation);
		
		// Cleared each frame, so a narrower FOV holds only while SetFov keeps being called.
		m_fTargetFOV = m_fStartFOV;
	}
	
	/// <summary>
	/// A step of 1 gives the rounded z (12.6 → 13); a step of 0 always gives 0.
	/// </summary>
	public int DistanceToFastPos(float distance)
    {
        return Mathf.RoundToInt(distance * m_fFastPosStep);
    }

	/// <summary>
	/// Only z movement since Awake is compensated: a rig moved from z 10 to 35 tests a point at z
	/// 40 as z 15. A point fails only when it lies more than radius behind some plane. Bonus stages
	/// always pass, and calls before Awake always fail.
	/// </summary>
	public bool IsInsideFrustrum(Vector3 point, float radius = 0.0f, bool wide = false)
	{
		// EXIT //
		
		if (Stage.singleton._BonusStage)
		{
			return true;
		}
		
		if (frustrumPlanes == null || wideFrustrumPlanes == null)
		{
			return false;
		}
		
		// INIT //
		
		bool result =  true;
		
		float z = m_COTransform.position.z - frustrumOffset;
		point.z -= z;
		
		// SEARCH //
		
		Plane[] planes = frustrumPlanes;
		
		if (wide)
		{
			planes = wideFrustrumPlanes;
		}
		
		foreach (Plane plane in planes)
		{
			if (plane.GetDistanceToPoint(point) < -radius)
			{
				result = false;
				
				break;
			}
		}
		
		// EXIT //
		
		return result;
	}

	/// <summary>
	/// Tests x and z only, with inclusive bounds; y is ignored.
	/// </summary>
	public bool IsInsideBox(Vector3 point)
	{
		if (point.z > m_vBoxMax.z || point.z < m_vBoxMin.z ||
			point.x < m_vBoxMin.x || point.x > m_vBoxMax.x)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// The same box, grown by radius on both axes.
	/// </summary>
	public bool IsInsideBox(Vector3 point, float radius)
	{
		if (point.z > m_vBoxMax.z + radius || point.z < m_vBoxMin.z - radius ||
			point.x < m_vBoxMin.x - radius || point.x > m_vBoxMax.x + radius)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// True only when the point lies more than radius beyond the box's low z edge.
	/// </summary>
	public bool IsBehindPlayer(Vector3 point, float radius)
	{
		if (point.z < m_vBoxMin.z - radius)
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Slides pos along the camera ray through it down to y = 0; e.g. a camera at (0,10,0) and pos
	/// (0,5,5) give (0,0,10).
	/// </summary>
	public Vector3 GetMainPlanePosition(Vector3 pos)
	{
		Vector3 cameraDirection = (pos - mainCameraTransform.position).normalized;
		float distance = -pos.y / cameraDirection.y;
		
		return pos + cameraDirection * distance;
	}
	
	public Vector3 ClampScreenPosition(Vector3 pos)
	{
		return ClampScreenPosition(pos, 0.02f);
	}
	
	/// <summary>
	/// The point goes to the ground plane first, then its screen x is clamped inside the
	/// ResizeViewport band, inset by margin × viewport width. Its y is kept within margin of the
	/// screen height (height 1000 and margin 0.02 give 20..980). ScreenToWorldPoint reuses the
	/// screen depth, so a clamped point generally no longer lies on y = 0.
	/// </summary>
	public Vector3 ClampScreenPosition(Vector3 pos, float margin)
	{
		Vector3 cameraDirection = (pos - mainCameraTransform.position).normalized;
		float distance = -pos.y / cameraDirection.y;
        
		Vector3 gpos = pos + cameraDirection * distance;
		Vector3 spos = mainCamera.WorldToScreenPoint(gpos);

        float w = ResizeViewport.Width * margin;

		spos.x = Mathf.Clamp(spos.x, ResizeViewport.Left + w, ResizeViewport.Right - w);
		spos.y = Mathf.Clamp(spos.y, ScreenManager.Height * margin, ScreenManager.Height * (1f - margin));
		
		gpos = mainCamera.ScreenToWorldPoint(spos);
		
		return gpos;
	}
	
	/// <summary>
	/// Flips x velocity when within margin of the left or right edge and moving outward, and flips
	/// z velocity when near the bottom edge with negative z; m_vScreenSize follows resolution
	/// changes.
	/// </summary>
	public Vector3 FixPopupVelocity(Vector3 position, Vector3 velocity, float margin)
	{
		Vector3 newVelocity = velocity;
		
		Vector3 screenPos = mainCamera.WorldToScreenPoint(position);
		
		if ((screenPos.x <= m_vScreenSize.x * margin && velocity.x < 0f) ||
			(screenPos.x >= m_vScreenSize.x * (1f - margin) && velocity.x > 0f))
		{
			newVelocity.x *= -1f;
		}
		
		if (screenPos.y <= m_vScreenSize.y* margin && velocity.z < 0f)
		{
			newVelocity.z *= -1f;
		}
		
		return newVelocity;
	}

	/// <summary>
	/// Expects at least two elements: speed, then smooth time.
	/// </summary>
	private void SetScrollSpeed(float[] param)
	{
		SetScrollSpeed(param[0], param[1]);
	}

	private void SetScrollSpeed(float speed, float smoothTime = 1)
	{
        m_fTargetSpeed = speed;
        m_fSmoothTime = smoothTime;
	}

	/// <summary>
	/// The target is clamped to 0..2, so 1.8 + 0.5 gives 2.
	/// </summary>
	public void AddScrollSpeed(float add)
	{
		m_fTargetSpeed += add;
		m_fTargetSpeed = Mathf.Clamp(m_fTargetSpeed, 0f, 2f);
	}

    /// <summary>
    /// The event is raised before anything toggles. Deactivating this GameObject also stops Update.
    /// With bCreateAudioListener, each call adds a new AudioListener to the GUI camera.
    /// </summary>
    public void EnableCameras(bool bEnable = true, bool bCreateAudioListener = false)
	{
        if (EventGameCameraEnabled != null)
        {
            EventGameCameraEnabled(bEnable);
        }

        mainCamera.enabled = bEnable;
		_BulletsCamera.enabled = bEnable;
		_CubeFontsCamera.enabled = bEnable;
		
        if (m_WaveDir)
        {
            m_WaveDir.SetActive(bEnable);
        }

        if (m_BackgroundDir)
        {
            m_BackgroundDir.SetActive(bEnable);
        }
        
        if (m_TerrainDir)
        {
            m_TerrainDir.SetActive(bEnable);
        }

        gameObject.SetActive(bEnable);

        if (bCreateAudioListener)
        {
            GUICamera.singleton.gameObject.AddComponent<AudioListener>();
        }
	}

	/// <summary>
	/// Lerp clamps fTime to 0..1, and a request is taken only if it is no wider than the current
	/// target, so the narrowest call in a frame wins; e.g. start 35, target 25 and fTime 0.5 give
	/// 30.
	/// </summary>
	public void SetFov(float fTargetFOV, float fTime, float fSmoothTime)
	{
		float fNow = Mathf.Lerp(m_fStartFOV, fTargetFOV, fTime);
		
		if (fNow <= m_fTargetFOV + float.Epsilon)
		{
			m_fTargetFOV = fNow;
			m_fFovChangeSmoothTime = fSmoothTime;
		}
	}

	private void EvStartGame()
	{
		DifficultyLevel dl = GlobalGameData.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty);
		// The multiplier scales the main-path motion and the pre-start speed measurement, and
		// enabling is needed because Awake may have disabled the component.
		m_fSpeedMultiplier = dl.scrollMultiplier;
		enabled = true;
	}

	private void EvQuitGame()
	{
		EnableCameras(false, true);
		_BonusRotationSpeed = 0f;
	}
	
	private void EvGameOver()
	{
		// Restores normal time, eases the scroll toward _GameOverSpeed over _GameOverSmoothTime
		// and stops bonus yaw.
		Time.timeScale = 1f;
		m_fTargetSpeed = _GameOverSpeed;
		m_fSmoothTime = _GameOverSmoothTime;
		_BonusRotationSpeed = 0f;
	}
	
	private void EvEndAnimFlyIntoStage()
	{
	}
	
	private void EvIntroStarted()
	{
	}
	private void EvIntroFlyInto()
	{
	}
	
	private void EvIntroFlightFinished()
	{
		// Later speed changes ease over _IntroSmoothTime until another handler replaces
		// m_fSmoothTime.
		m_fSmoothTime = _IntroSmoothTime;
        Stage.singleton.enabled = true;
	}
	
	private void EvResolutionChanged(int nWidth, int nHeight)
	{
		// Keeps FixPopupVelocity's edge tests matched to the current resolution.
		m_vScreenSize = new Vector2(nWidth, nHeight);
	}
	
	private void OnDrawGizmos()
	{
		if (m_COTransform != null)
		{
			Vector3 pos = m_COTransform.position;
			pos.x = 0f;
			
			Gizmos.color = Color.yellow;
			// Draws the same x-centred box that Update computes, using the full extents.
			Gizmos.DrawWireCube(pos + offset, range * 2f);
		}
	}
}
