// Stand-in for the Unity engine (UnityEngine): Transform, the position, rotation and scale of a
// GameObject in its parent's space, the parent/child hierarchy and the space conversions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>The coordinate space Translate and Rotate work in.</summary>
	public enum Space
	{
		World = 0,
		Self = 1
	}

	/// <summary>Pose of a GameObject relative to its parent, and the hierarchy.</summary>
	public class Transform : Component, IEnumerable
	{
		Vector3 m_vLocalPosition = Vector3.zero;
		Quaternion m_qLocalRotation = Quaternion.identity;
		Vector3 m_vLocalScale = Vector3.one;
		Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform() { }

		// ---- local pose ----

		public Vector3 localPosition { get { return m_vLocalPosition; } set { m_vLocalPosition = value; } }
		public Quaternion localRotation { get { return m_qLocalRotation; } set { m_qLocalRotation = value; } }
		public Vector3 localScale { get { return m_vLocalScale; } set { m_vLocalScale = value; } }

		public Vector3 localEulerAngles
		{
			get { return m_qLocalRotation.eulerAngles; }
			set { m_qLocalRotation = Quaternion.Euler(value); }
		}

		// ---- world pose ----

		public Vector3 position
		{
			get { return m_Parent != null ? m_Parent.TransformPoint(m_vLocalPosition) : m_vLocalPosition; }
			set { m_vLocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_Parent != null ? m_Parent.rotation * m_qLocalRotation : m_qLocalRotation; }
			set { m_qLocalRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// This stub multiplies the parents' local scales axis by axis and ignores their
			// rotations. Under a rotated parent whose axes are scaled unequally, that differs from
			// Unity, whose lossyScale is taken from the world rotation-and-scale matrix.
			get { return m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_vLocalScale) : m_vLocalScale; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		// ---- conversions ----

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 v = m_vLocalPosition + m_qLocalRotation * Vector3.Scale(m_vLocalScale, position);
			return m_Parent != null ? m_Parent.TransformPoint(v) : v;
		}

		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 v = m_Parent != null ? m_Parent.InverseTransformPoint(position) : position;
			v = Quaternion.Inverse(m_qLocalRotation) * (v - m_vLocalPosition);
			return new Vector3(Div(v.x, m_vLocalScale.x), Div(v.y, m_vLocalScale.y), Div(v.z, m_vLocalScale.z));
		}

		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

		static float Div(float a, float b) { return b != 0f ? a / b : 0f; }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }

		// ---- movement ----

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) m_qLocalRotation = m_qLocalRotation * q;
			else rotation = q * rotation;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) m_qLocalRotation = m_qLocalRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 vDir = worldPosition - position;
			if (vDir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(vDir, worldUp);
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_Parent) return;
			for (Transform t = parent; t != null; t = t.m_Parent)
				if (t == this) return;
			Vector3 vPos = position;
			Quaternion qRot = rotation;
			Vector3 vScale = lossyScale;
			bool bWasActive = m_GameObject.activeInHierarchy;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = parent;
			if (parent != null) parent.m_Children.Add(this);
			if (worldPositionStays)
			{
				position = vPos;
				rotation = qRot;
				Vector3 vParentScale = parent != null ? parent.lossyScale : Vector3.one;
				m_vLocalScale = new Vector3(Div(vScale.x, vParentScale.x), Div(vScale.y, vParentScale.y), Div(vScale.z, vParentScale.z));
			}
			UnityHost.ParentChanged(this, bWasActive);
		}

		internal void DetachRaw()
		{
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = null;
		}

		internal void AttachRaw(Transform parent)
		{
			m_Parent = parent;
			parent.m_Children.Add(this);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index) { return m_Children[index]; }

		public void DetachChildren()
		{
			foreach (Transform child in m_Children.ToArray()) child.parent = null;
		}

		/// <summary>The child with this name, or along a path of names ("a/b"); inactive ones too.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string sPart in name.Split('/'))
			{
				if (sPart.Length == 0) continue;
				Transform found = null;
				foreach (Transform child in t.m_Children)
					if (child.name == sPart) { found = child; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
	}
}
