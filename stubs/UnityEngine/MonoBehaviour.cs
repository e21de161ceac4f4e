// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, the base of the game's scripts
// (coroutines, Invoke timers, print), and the lookup of message methods by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Base class of scripts: gets Awake, Start, Update... by name from the frame loop.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool m_bStarted;

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
			if (m == null && value == null) m = Messages.Find(GetType(), methodName, 1);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			return Coroutines.Start(this, (IEnumerator)m.Invoke(this, args), methodName);
		}

		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.m_sMethodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.m_Routine == routine); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
		public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

		// ---- Invoke ----

		public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Invokes.Cancel(this, null); }
		public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }
		public bool IsInvoking() { return Invokes.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return Invokes.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	/// <summary>Finds and calls message methods by name: private and inherited ones too, cached per type.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> ms_Cache = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>The most derived instance method with this name and argument count, or null.</summary>
		public static MethodInfo Find(Type type, string name, int nArgs)
		{
			var key = (type, name, nArgs);
			MethodInfo found;
			if (ms_Cache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == nArgs && !m.ContainsGenericParameters) { found = m; break; }
				if (found != null) break;
			}
			ms_Cache[key] = found;
			return found;
		}

		/// <summary>Calls a message with no arguments if the component has it; an exception is logged, as Unity does.</summary>
		public static object Call(Component c, string name)
		{
			MethodInfo m = Find(c.GetType(), name, 0);
			return m == null ? null : Invoke(m, c, null);
		}

		public static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		/// <summary>SendMessage to one component: a method taking the value, else one taking nothing.</summary>
		public static bool SendWithValue(Component c, string name, object value)
		{
			MethodInfo m = Find(c.GetType(), name, 1);
			if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
			{
				Invoke(m, c, new object[] { value });
				return true;
			}
			m = Find(c.GetType(), name, 0);
			if (m == null) return false;
			Invoke(m, c, null);
			return true;
		}
	}
}
