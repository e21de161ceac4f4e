// Stand-in for the Unity engine (UnityEngine): colliders (sphere and box shapes), Rigidbody as a
// marker, ray casts against the shapes, and the trigger overlap step (OnTriggerEnter/Stay/Exit).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Base of the collision shapes; a plain Collider has no shape and is never hit.</summary>
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		/// <summary>The Rigidbody on this object or the nearest parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		/// <summary>World-space box around the shape.</summary>
		public Bounds bounds { get { return WorldBounds(); } }

		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
		internal virtual bool HasShape { get { return false; } }

		/// <summary>Distance along the ray (from outside the shape) and the surface normal there.</summary>
		internal virtual bool RayShape(Ray ray, out float fDistance, out Vector3 vNormal)
		{
			fDistance = 0f;
			vNormal = Vector3.zero;
			return false;
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float fDistance;
			Vector3 vNormal;
			if (!enabled || !gameObject.activeInHierarchy || !RayShape(ray, out fDistance, out vNormal) || fDistance > maxDistance)
				return false;
			hitInfo.point = ray.GetPoint(fDistance);
			hitInfo.normal = vNormal;
			hitInfo.distance = fDistance;
			hitInfo.collider = this;
			return true;
		}

		internal static float MaxAbs(Vector3 v) { return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z))); }
		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
	}

	/// <summary>A sphere of radius around center (local space; scaled by the largest axis of the scale).</summary>
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;

		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal float WorldRadius { get { return radius * MaxAbs(transform.lossyScale); } }
		internal override bool HasShape { get { return true; } }

		internal override Bounds WorldBounds()
		{
			float r = WorldRadius;
			return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f);
		}

		internal override bool RayShape(Ray ray, out float fDistance, out Vector3 vNormal)
		{
			fDistance = 0f;
			vNormal = Vector3.zero;
			Vector3 c = WorldCenter;
			float r = WorldRadius;
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float cc = oc.sqrMagnitude - r * r;
			if (cc <= 0f) return false;			// the ray starts inside
			float disc = b * b - cc;
			if (b > 0f || disc < 0f) return false;
			fDistance = -b - (float)Math.Sqrt(disc);
			vNormal = (ray.GetPoint(fDistance) - c).normalized;
			return true;
		}
	}

	/// <summary>A box of size around center (local space), turned and scaled with its transform.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal Vector3 WorldHalfSize { get { return Vector3.Scale(size * 0.5f, Abs(transform.lossyScale)); } }
		internal override bool HasShape { get { return true; } }

		internal override Bounds WorldBounds()
		{
			Quaternion q = transform.rotation;
			Vector3 h = WorldHalfSize;
			Vector3 e = Abs(q * new Vector3(h.x, 0f, 0f)) + Abs(q * new Vector3(0f, h.y, 0f)) + Abs(q * new Vector3(0f, 0f, h.z));
			return new Bounds(WorldCenter, e * 2f);
		}

		internal override bool RayShape(Ray ray, out float fDistance, out Vector3 vNormal)
		{
			fDistance = 0f;
			vNormal = Vector3.zero;
			Quaternion q = transform.rotation, qInv = Quaternion.Inverse(q);
			Vector3 o = qInv * (ray.origin - WorldCenter), d = qInv * ray.direction, h = WorldHalfSize;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int nAxis = -1;
			float fSign = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < -h[i] || o[i] > h[i]) return false;
					continue;
				}
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				float fNear = Math.Min(t1, t2), fFar = Math.Max(t1, t2);
				if (fNear > tMin) { tMin = fNear; nAxis = i; fSign = d[i] > 0f ? -1f : 1f; }
				tMax = Math.Min(tMax, fFar);
				if (tMin > tMax) return false;
			}
			if (nAxis < 0 || tMin < 0f) return false;	// the ray starts inside or points away
			fDistance = tMin;
			Vector3 n = Vector3.zero;
			n[nAxis] = fSign;
			vNormal = q * n;
			return true;
		}
	}

	/// <summary>Marks the body a collider belongs to (Collider.attachedRigidbody); no dynamics.</summary>
	public class Rigidbody : Component
	{
	}

	/// <summary>Ray casts against every enabled collider, and the trigger step of the frame loop.</summary>
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool bHit = false;
			foreach (Collider c in ActiveColliders())
			{
				RaycastHit hit;
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.Raycast(ray, out hit, distance)) continue;
				if (!bHit || hit.distance < hitInfo.distance) hitInfo = hit;
				bHit = true;
			}
			return bHit;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		static List<Collider> ActiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in UnityHost.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
				{
					Collider col = c as Collider;
					if (col != null && col.enabled && col.HasShape && !col.m_bDestroyed) list.Add(col);
				}
			}
			return list;
		}

		// ---- triggers ----

		static Dictionary<(int, int), (Collider, Collider)> ms_Touching = new Dictionary<(int, int), (Collider, Collider)>();

		internal static void ClearTriggers() { ms_Touching.Clear(); }

		/// <summary>One physics step: overlap tests of all pairs with a trigger, then Enter/Stay/Exit.</summary>
		internal static void StepTriggers()
		{
			List<Collider> cols = ActiveColliders();
			var now = new Dictionary<(int, int), (Collider, Collider)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					// In this stub, a pair that overlaps with a trigger on either side counts even
					// when neither collider has a Rigidbody. Unity sends trigger messages only
					// when at least one collider of the pair has a Rigidbody attached.
					if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !Overlap(a, b)) continue;
					if (a.GetInstanceID() > b.GetInstanceID()) { Collider t = a; a = b; b = t; }
					now[(a.GetInstanceID(), b.GetInstanceID())] = (a, b);
				}
			var before = ms_Touching;
			ms_Touching = now;
			foreach (var pair in now)
				Send(pair.Value.Item1, pair.Value.Item2, before.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter");
			// A pair that ends because a collider was disabled, deactivated or destroyed gets no
			// OnTriggerExit (as in Unity 4); one whose shapes moved apart does.
			foreach (var pair in before)
				if (!now.ContainsKey(pair.Key) && cols.Contains(pair.Value.Item1) && cols.Contains(pair.Value.Item2))
					Send(pair.Value.Item1, pair.Value.Item2, "OnTriggerExit");
		}

		static void Send(Collider a, Collider b, string sMessage)
		{
			SendTo(a, b, sMessage);
			SendTo(b, a, sMessage);
		}

		/// <summary>To every script (disabled ones too) of the collider's object and of its rigidbody's object.</summary>
		static void SendTo(Collider self, Collider other, string sMessage)
		{
			GameObject go = self.gameObject;
			Rigidbody body = self.attachedRigidbody;
			SendToObject(go, other, sMessage);
			if (body != null && body.gameObject != go) SendToObject(body.gameObject, other, sMessage);
		}

		static void SendToObject(GameObject go, Collider other, string sMessage)
		{
			if (!go || !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_bDestroyed) continue;
				var m = Messages.Find(c.GetType(), sMessage, 1);
				if (m != null) Messages.Invoke(m, c, new object[] { other });
			}
		}

		// ---- overlap tests ----

		static bool Overlap(Collider a, Collider b)
		{
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			BoxCollider ba = a as BoxCollider, bb = b as BoxCollider;
			if (sa != null && sb != null)
			{
				float r = sa.WorldRadius + sb.WorldRadius;
				return (sa.WorldCenter - sb.WorldCenter).sqrMagnitude <= r * r;
			}
			if (sa != null) return SphereBox(sa, bb);
			if (sb != null) return SphereBox(sb, ba);
			return BoxBox(ba, bb);
		}

		static bool SphereBox(SphereCollider s, BoxCollider b)
		{
			Vector3 p = Quaternion.Inverse(b.transform.rotation) * (s.WorldCenter - b.WorldCenter);
			Vector3 h = b.WorldHalfSize;
			Vector3 closest = new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z));
			float r = s.WorldRadius;
			return (p - closest).sqrMagnitude <= r * r;
		}

		/// <summary>Separating-axis test of two oriented boxes.</summary>
		static bool BoxBox(BoxCollider a, BoxCollider b)
		{
			Quaternion qa = a.transform.rotation, qb = b.transform.rotation;
			Vector3[] ax = { qa * Vector3.right, qa * Vector3.up, qa * Vector3.forward };
			Vector3[] bx = { qb * Vector3.right, qb * Vector3.up, qb * Vector3.forward };
			Vector3 ha = a.WorldHalfSize, hb = b.WorldHalfSize;
			Vector3 d = b.WorldCenter - a.WorldCenter;
			List<Vector3> axes = new List<Vector3>(ax);
			axes.AddRange(bx);
			foreach (Vector3 u in ax)
				foreach (Vector3 v in bx)
				{
					Vector3 c = Vector3.Cross(u, v);
					if (c.sqrMagnitude > 1e-8f) axes.Add(c.normalized);
				}
			foreach (Vector3 n in axes)
			{
				float ra = ha.x * Math.Abs(Vector3.Dot(ax[0], n)) + ha.y * Math.Abs(Vector3.Dot(ax[1], n)) + ha.z * Math.Abs(Vector3.Dot(ax[2], n));
				float rb = hb.x * Math.Abs(Vector3.Dot(bx[0], n)) + hb.y * Math.Abs(Vector3.Dot(bx[1], n)) + hb.z * Math.Abs(Vector3.Dot(bx[2], n));
				if (Math.Abs(Vector3.Dot(d, n)) > ra + rb) return false;
			}
			return true;
		}
	}
}
