// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object; a destroyed
// object compares equal to null, Instantiate clones a hierarchy, Destroy acts at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Bit mask that controls object destruction, saving and visibility.</summary>
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSave = 4,
		NotEditable = 8,
		HideAndDontSave = 13
	}

	/// <summary>Base class of everything the engine holds; destroyed objects equal null.</summary>
	public class Object
	{
		static int ms_nNextId;
		int m_nId = ++ms_nNextId;
		string m_sName = "";
		internal bool m_bDestroyed;
		internal bool m_bDestroyQueued;

		public HideFlags hideFlags { get; set; }

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_sName; }
		internal virtual void SetName(string sName) { m_sName = sName; }

		public int GetInstanceID() { return m_nId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return m_nId; }
		public override bool Equals(object o) { return Compare(this, o as Object) && (o == null || o is Object); }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_bDestroyed; }

		static bool Compare(Object a, Object b)
		{
			bool bANull = IsNull(a), bBNull = IsNull(b);
			if (bANull || bBNull) return bANull && bBNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b) { return Compare(a, b); }
		public static bool operator !=(Object a, Object b) { return !Compare(a, b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return SceneCopy.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return SceneCopy.Instantiate(original, true, position, rotation);
		}

		/// <summary>Field-for-field copy with its own id (the start of cloning a material, a texture...).</summary>
		internal Object ShallowClone()
		{
			Object o = (Object)MemberwiseClone();
			o.m_nId = ++ms_nNextId;
			return o;
		}

		// ---- Destroy ----

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			UnityHost.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			UnityHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.m_bDontDestroyOnLoad = true;
		}

		// ---- Find ----

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in UnityHost.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}
	}
}
