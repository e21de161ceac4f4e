// Stand-in for the Unity engine (UnityEngine): coroutines (YieldInstruction, Coroutine,
// WaitForSeconds, WaitForEndOfFrame) and Invoke timers, run by the frame loop in UnityHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Base of the objects a coroutine yields to wait.</summary>
	public class YieldInstruction
	{
	}

	/// <summary>Waits the given seconds of scaled time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		/// <summary>
		/// Runs coroutines and Invoke timers for the frame loop. Coroutines.Start runs a routine to
		/// its first yield at once, and Resume records what each yield waits for. Coroutines.Step
		/// and EndOfFrame resume those whose wait is over, and a finished coroutine resumes any
		/// that yielded it. Invokes.Step calls due timers by reflection, and entries whose owner is
		/// destroyed are dropped.
		/// </summary>
		internal readonly float m_fSeconds;
		public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
	}

	/// <summary>Waits until the end of the frame, after LateUpdate.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>A running coroutine; yielding it waits until it has finished.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal enum EWait { Frame, Time, EndOfFrame, Child, IsDone }

		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_sMethodName;
		internal bool m_bDone;
		internal EWait m_eWait;
		internal float m_fResumeTime;
		internal int m_nYieldFrame;
		internal int m_nYieldSeq;
		internal Func<bool> m_IsDone;
		internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

		internal Coroutine() { }
	}

	/// <summary>All running coroutines, resumed by the frame loop.</summary>
	internal static class Coroutines
	{
		static readonly List<Coroutine> ms_All = new List<Coroutine>();
		static int ms_nSeq;
		static readonly Dictionary<Type, PropertyInfo> ms_IsDoneProps = new Dictionary<Type, PropertyInfo>();

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string sMethodName)
		{
			if (routine == null) return null;
			if (!owner || !owner.gameObject.activeInHierarchy || owner.gameObject.m_bAsset)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_sMethodName = sMethodName };
			ms_All.Add(c);
			Resume(c);
			return c;
		}

		/// <summary>Runs the coroutine to its next yield and notes what it waits for.</summary>
		static void Resume(Coroutine c)
		{
			while (true)
			{
				bool bMore;
				try
				{
					bMore = c.m_Routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					bMore = false;
				}
				if (c.m_bDone) return;	// stopped from inside
				if (!bMore) { Finish(c); return; }

				object current = c.m_Routine.Current;
				c.m_nYieldFrame = Time.frameCount;
				c.m_nYieldSeq = ++ms_nSeq;
				c.m_eWait = Coroutine.EWait.Frame;
				if (current is WaitForSeconds)
				{
					c.m_eWait = Coroutine.EWait.Time;
					c.m_fResumeTime = Time.time + ((WaitForSeconds)current).m_fSeconds;
				}
				else if (current is WaitForEndOfFrame) c.m_eWait = Coroutine.EWait.EndOfFrame;
				else if (current is Coroutine || current is IEnumerator)
				{
					Coroutine child = current as Coroutine ?? Start(c.m_Owner, (IEnumerator)current, null);
					if (child == null || child.m_bDone) continue;
					c.m_eWait = Coroutine.EWait.Child;
					child.m_Waiters.Add(c);
				}
				else if (current != null)
				{
					PropertyInfo p = IsDoneProperty(current.GetType());
					if (p != null)
					{
						c.m_eWait = Coroutine.EWait.IsDone;
						c.m_IsDone = () => (bool)p.GetValue(current);
					}
				}
				return;
			}
		}

		static PropertyInfo IsDoneProperty(Type type)
		{
			PropertyInfo p;
			if (!ms_IsDoneProps.TryGetValue(type, out p))
			{
				p = type.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
				if (p != null && p.PropertyType != typeof(bool)) p = null;
				ms_IsDoneProps[type] = p;
			}
			return p;
		}

		static void Finish(Coroutine c)
		{
			c.m_bDone = true;
			ms_All.Remove(c);
			foreach (Coroutine waiter in c.m_Waiters.ToArray())
				if (!waiter.m_bDone && waiter.m_Owner) Resume(waiter);
			c.m_Waiters.Clear();
		}

		public static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in ms_All.ToArray())
				if (ReferenceEquals(c.m_Owner, owner) && match(c))
				{
					c.m_bDone = true;
					ms_All.Remove(c);
				}
		}

		/// <summary>Resumes the coroutines whose wait is over (after Update).</summary>
		public static void Step()
		{
			foreach (Coroutine c in ms_All.ToArray())
			{
				if (c.m_bDone) continue;
				if (!c.m_Owner) { c.m_bDone = true; ms_All.Remove(c); continue; }
				if (c.m_nYieldFrame >= Time.frameCount) continue;
				bool bReady = false;
				switch (c.m_eWait)
				{
					case Coroutine.EWait.Frame: bReady = true; break;
					case Coroutine.EWait.Time: bReady = Time.time >= c.m_fResumeTime; break;
					case Coroutine.EWait.IsDone: bReady = c.m_IsDone(); break;
				}
				if (bReady) Resume(c);
			}
		}

		/// <summary>Resumes the coroutines that wait for the end of this frame.</summary>
		public static void EndOfFrame()
		{
			int nSeq = ms_nSeq;
			foreach (Coroutine c in ms_All.ToArray())
				if (!c.m_bDone && c.m_eWait == Coroutine.EWait.EndOfFrame && c.m_nYieldSeq <= nSeq && c.m_Owner)
					Resume(c);
		}

		public static void Clear() { ms_All.Clear(); }
	}

	/// <summary>Invoke and InvokeRepeating timers, in scaled time.</summary>
	internal static class Invokes
	{
		sealed class Timer
		{
			public MonoBehaviour m_Owner;
			public string m_sName;
			public MethodInfo m_Method;
			public float m_fTime;
			public float m_fRate;
			public bool m_bCancelled;
		}

		static readonly List<Timer> ms_All = new List<Timer>();

		public static void Add(MonoBehaviour owner, string sName, float fDelay, float fRate)
		{
			MethodInfo m = Messages.Find(owner.GetType(), sName, 0);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + sName + " couldn't be called.");
				return;
			}
			ms_All.Add(new Timer { m_Owner = owner, m_sName = sName, m_Method = m, m_fTime = Time.time + fDelay, m_fRate = fRate });
		}

		public static void Cancel(MonoBehaviour owner, string sName)
		{
			foreach (Timer t in ms_All.ToArray())
				if (ReferenceEquals(t.m_Owner, owner) && (sName == null || t.m_sName == sName))
				{
					t.m_bCancelled = true;
					ms_All.Remove(t);
				}
		}

		public static bool IsInvoking(MonoBehaviour owner, string sName)
		{
			foreach (Timer t in ms_All)
				if (ReferenceEquals(t.m_Owner, owner) && (sName == null || t.m_sName == sName)) return true;
			return false;
		}

		/// <summary>Calls the timers that are due; a repeating one may fire more than once in a long frame.</summary>
		public static void Step()
		{
			foreach (Timer t in ms_All.ToArray())
			{
				while (!t.m_bCancelled && t.m_Owner && Time.time >= t.m_fTime)
				{
					if (t.m_fRate < 0f) ms_All.Remove(t);
					else t.m_fTime += t.m_fRate;
					Messages.Invoke(t.m_Method, t.m_Owner, null);
					if (t.m_fRate <= 0f) break;
				}
				if (!t.m_Owner) ms_All.Remove(t);
			}
		}

		public static void Clear() { ms_All.Clear(); }
	}
}
