// Stand-in for the Unity engine (UnityEngine): Camera (no drawing): its projection from fieldOfView or
// orthographicSize, aspect, clip planes and viewport rect, its pose from its transform, and the
// world/viewport/screen conversions as Unity computes them (OpenGL-style projection, the camera looks
// down +z of its transform, z of a screen or viewport point is the distance along the view axis).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>How a camera clears the screen before drawing.</summary>
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	/// <summary>A camera: projection and the conversions between world, viewport and screen space.</summary>
	public class Camera : Behaviour
	{
		float m_fAspect;
		bool m_bCustomAspect;

		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0.0196078438f);
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }

		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The viewport rect, in 0..1 of the screen (or target texture).</summary>
		public Rect rect
		{
			get { return m_Rect; }
			set { m_Rect = value; }
		}

		float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		/// <summary>The viewport rect in pixels (the normalized rect clamped to 0..1).</summary>
		public Rect pixelRect
		{
			get
			{
				float x0 = Mathf.Clamp01(m_Rect.xMin), y0 = Mathf.Clamp01(m_Rect.yMin);
				float x1 = Mathf.Clamp01(m_Rect.xMax), y1 = Mathf.Clamp01(m_Rect.yMax);
				float w = TargetWidth, h = TargetHeight;
				return new Rect(x0 * w, y0 * h, Math.Max(0f, x1 - x0) * w, Math.Max(0f, y1 - y0) * h);
			}
			set
			{
				float w = TargetWidth, h = TargetHeight;
				m_Rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}

		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		/// <summary>Width over height of the pixel rect, unless set.</summary>
		public float aspect
		{
			get
			{
				if (m_bCustomAspect) return m_fAspect;
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set { m_fAspect = value; m_bCustomAspect = true; }
		}

		public void ResetAspect() { m_bCustomAspect = false; }

		/// <summary>World to camera space: camera space is right-handed, the camera looking down -z.</summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Quaternion qInv = Quaternion.Inverse(transform.rotation);
				Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, qInv, Vector3.one);
				Vector3 t = -(qInv * transform.position);
				m.m03 = t.x; m.m13 = t.y; m.m23 = t.z;
				// Flip z: Unity's view space looks down -z.
				m.m20 = -m.m20; m.m21 = -m.m21; m.m22 = -m.m22; m.m23 = -m.m23;
				return m;
			}
		}

		public Matrix4x4 cameraToWorldMatrix
		{
			get { return Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one) * Matrix4x4.Scale(new Vector3(1f, 1f, -1f)); }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (orthographic)
				{
					float h = orthographicSize, w = h * aspect;
					return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
		}

		// ---- conversions ----

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 vCam = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(vCam.x, vCam.y, vCam.z, 1f);
			return new Vector3((clip.x / clip.w + 1f) * 0.5f, (clip.y / clip.w + 1f) * 0.5f, -vCam.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		/// <summary>The world point at viewport (x, y), z world units in front of the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return cameraToWorldMatrix.MultiplyPoint3x4(ViewportToCameraPoint(position.x, position.y, position.z));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		/// <summary>The ray from the near plane through viewport (x, y).</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 vNear = ViewportToCameraPoint(position.x, position.y, nearClipPlane);
			Vector3 vFar = ViewportToCameraPoint(position.x, position.y, farClipPlane);
			Matrix4x4 m = cameraToWorldMatrix;
			Vector3 vOrigin = m.MultiplyPoint3x4(vNear);
			return new Ray(vOrigin, m.MultiplyPoint3x4(vFar) - vOrigin);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		/// <summary>Unprojects viewport (x, y) through the projection onto the near and far planes, then takes the
		/// point of that line at depth z (camera space, so its z is -depth).</summary>
		Vector3 ViewportToCameraPoint(float x, float y, float z)
		{
			Matrix4x4 inv = projectionMatrix.inverse;
			float nx = x * 2f - 1f, ny = y * 2f - 1f;
			Vector3 vNear = inv.MultiplyPoint(new Vector3(nx, ny, -1f));
			Vector3 vFar = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
			float dNear = -vNear.z, dFar = -vFar.z;
			float t = (z - dNear) / (dFar - dNear);
			return vNear + (vFar - vNear) * t;
		}

		// ---- the cameras of the scene ----

		/// <summary>The first enabled camera on an active object tagged "MainCamera", else null.</summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		/// <summary>The enabled cameras on active objects, by depth.</summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
				}
				return list.OrderBy(c => c.depth).ToArray();
			}
		}
	}
}
