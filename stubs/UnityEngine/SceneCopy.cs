// Stand-in for the Unity engine (UnityEngine): what Unity's serializer does for Instantiate (clone a
// hierarchy, copy serialized fields, point inner references at the clones) and for a scene load
// (UnityHost.Place: fill unset serialized fields with empty values and placeholder objects).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>Cloning and field filling by Unity's serialization rules.</summary>
	internal static class SceneCopy
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxPlaceholderDepth = 2;
		const int MaxDataDepth = 10;
		static readonly Assembly ms_Engine = typeof(Object).Assembly;

		// ---- which fields Unity serializes ----

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object);
		}

		/// <summary>A field the game declares that Unity saves: public or [SerializeField], not [NonSerialized], of a savable type.</summary>
		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return IsSerializableType(f.FieldType, true);
		}

		static bool IsSerializableType(Type t, bool bAllowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return bAllowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return bAllowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType) return false;
			if (t.Assembly == ms_Engine) return true;		// Vector3, Color, AnimationCurve...
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsDataClass(Type t)
		{
			return !t.IsValueType && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
				&& !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t, false);
		}

		static object CreateBlank(Type t)
		{
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original, bool bPose, Vector3 vPosition, Quaternion qRotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if (srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
			if (srcGo == null) return CloneAsset(original);

			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(srcGo, null, map);
			root.name = srcGo.name + "(Clone)";
			Transform t = root.transform, st = srcGo.transform;
			t.localPosition = bPose ? vPosition : st.position;
			t.localRotation = bPose ? qRotation : st.rotation;
			t.localScale = st.localScale;

			var copied = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			foreach (var pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map, copied, 0);
			UnityHost.AddTreeToScene(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, false);
			go.layer = src.layer;
			go.tag = src.tag;
			go.hideFlags = src.hideFlags;
			go.m_bActiveSelf = src.m_bActiveSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			if (parent != null) go.transform.AttachRaw(parent.transform);
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_bDestroyed) continue;
				Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
				clone.m_GameObject = go;
				if (c is Behaviour) ((Behaviour)clone).SetEnabledRaw(((Behaviour)c).enabled);
				go.m_Components.Add(clone);
				map[c] = clone;
			}
			foreach (Transform child in src.transform.m_Children)
				CloneTree(child.gameObject, go, map);
			return go;
		}

		/// <summary>Copies the fields of one object into its clone: all of the engine's own, the serialized ones of the game's.</summary>
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, Dictionary<object, object> copied, int nDepth)
		{
			for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool bEngine = t.Assembly == ms_Engine;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsStatic || f.IsLiteral || (!bEngine && !IsSerialized(f))) continue;
					f.SetValue(dst, Copy(f.GetValue(src), bEngine, map, copied, nDepth));
				}
			}
		}

		static object Copy(object value, bool bEngine, Dictionary<Object, Object> map, Dictionary<object, object> copied, int nDepth)
		{
			if (value == null) return null;
			Object obj = value as Object;
			if (obj != null)
			{
				Object clone;
				return map.TryGetValue(obj, out clone) ? clone : obj;
			}
			Type t = value.GetType();
			if (t.IsValueType || value is string || value is Delegate || value is Type) return value;
			// A data-class object reached twice within one Instantiate gets one shared clone here,
			// and cycles are followed. Unity's serializer stores plain serializable classes
			// inline, so each field ends up with its own separate copy. A null field stays null
			// here, where Unity gives such a field a new blank instance.
			object prev;
			if (copied.TryGetValue(value, out prev)) return prev;
			if (nDepth > MaxDataDepth) return null;

			if (value is Array)
			{
				Array src = (Array)value;
				Array arr = (Array)src.Clone();
				copied[value] = arr;
				for (int i = 0; i < arr.Length; i++) arr.SetValue(Copy(src.GetValue(i), bEngine, map, copied, nDepth + 1), i);
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)value, list = (IList)Activator.CreateInstance(t);
				copied[value] = list;
				foreach (object item in src) list.Add(Copy(item, bEngine, map, copied, nDepth + 1));
				return list;
			}
			if (bEngine && value is IDictionary && t.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary src = (IDictionary)value, dict = (IDictionary)Activator.CreateInstance(t);
				copied[value] = dict;
				foreach (DictionaryEntry e in src) dict[e.Key] = Copy(e.Value, bEngine, map, copied, nDepth + 1);
				return dict;
			}
			if ((bEngine && t.Assembly == ms_Engine) || IsDataClass(t))
			{
				object copy = CreateBlank(t);
				copied[value] = copy;
				CopyFields(value, copy, map, copied, nDepth + 1);
				return copy;
			}
			return value;
		}

		/// <summary>A copy of an asset (material, texture...): its own lists and engine data, shared sub-assets.</summary>
		static Object CloneAsset(Object original)
		{
			Object clone = original.ShallowClone();
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var copied = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			for (Type t = original.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (!f.IsStatic && !f.IsLiteral)
						f.SetValue(clone, Copy(f.GetValue(original), true, map, copied, 0));
			clone.name = original.name + "(Clone)";
			return clone;
		}

		// ---- Place: fill unset serialized fields as a scene load would ----

		/// <summary>Gives every unset serialized field of target what Unity's loader gives; placeholder
		/// components made on the way are added to placeholders (deepest first) for the caller to wake.</summary>
		public static void Fill(object target, GameObject owner, int nDepth, List<Component> placeholders)
		{
			for (Type t = target.GetType(); t != null && !IsEngineBase(t) && t.Assembly != ms_Engine; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (!IsSerialized(f)) continue;
					object value = f.GetValue(target);
					Type ft = f.FieldType;
					if (value != null)
					{
						if (IsDataClass(value.GetType()) && value.GetType().Assembly != ms_Engine && nDepth < MaxDataDepth)
							Fill(value, owner, nDepth + 1, placeholders);
						continue;
					}
					if (ft == typeof(string)) value = "";
					else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft.IsGenericType) value = Activator.CreateInstance(ft);
					else if (typeof(Object).IsAssignableFrom(ft)) value = Placeholder(ft, f.Name, owner, nDepth, placeholders);
					else if (IsDataClass(ft) && nDepth < MaxDataDepth)
					{
						value = CreateBlank(ft);
						if (ft.Assembly != ms_Engine) Fill(value, owner, nDepth + 1, placeholders);
					}
					if (value != null) f.SetValue(target, value);
				}
		}

		/// <summary>Whether a serialized field of target (through arrays, lists and data classes) holds go or one of its components.</summary>
		public static bool References(object target, GameObject go, int nDepth)
		{
			for (Type t = target.GetType(); t != null && !IsEngineBase(t) && t.Assembly != ms_Engine; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (IsSerialized(f) && Holds(f.GetValue(target), go, nDepth)) return true;
			return false;
		}

		static bool Holds(object value, GameObject go, int nDepth)
		{
			if (value == null) return false;
			if (value is GameObject) return (GameObject)value == go;
			if (value is Component) return ((Component)value).m_GameObject == go;
			if (value is IList && !(value is string))
			{
				foreach (object item in (IList)value)
					if (Holds(item, go, nDepth)) return true;
				return false;
			}
			return IsDataClass(value.GetType()) && value.GetType().Assembly != ms_Engine && nDepth < MaxDataDepth && References(value, go, nDepth + 1);
		}

		/// <summary>
		/// An unset GameObject or component field gets a new child object carrying that component.
		/// An unset asset field gets a new asset named after the field. Unity's scene loader leaves
		/// unassigned object references null, so code that relies on null checks behaves
		/// differently here.
		/// </summary>
		static Object Placeholder(Type ft, string sName, GameObject owner, int nDepth, List<Component> placeholders)
		{
			bool bSceneObject = ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft);
			if (bSceneObject)
			{
				if (ft.IsAbstract || nDepth >= MaxPlaceholderDepth) return null;
				GameObject go = new GameObject(sName);
				go.transform.SetParent(owner.transform, false);
				if (ft == typeof(GameObject)) return go;
				if (ft.IsAssignableFrom(typeof(Transform))) return go.transform;
				Component c = (Component)Activator.CreateInstance(ft, true);
				c.m_GameObject = go;
				go.m_Components.Add(c);
				Fill(c, go, nDepth + 1, placeholders);
				placeholders.Add(c);
				return c;
			}
			if (ft.IsAbstract) return null;
			ConstructorInfo ctor = ft.GetConstructor(Type.EmptyTypes);
			Object asset = null;
			if (ctor != null) asset = (Object)ctor.Invoke(null);
			else
			{
				ctor = ft.GetConstructor(new[] { typeof(string) });
				if (ctor != null) asset = (Object)ctor.Invoke(new object[] { sName });
			}
			if (asset != null) asset.name = sName;
			return asset;
		}
	}
}
