// Stand-in for the Unity engine (UnityEngine): AnimationCurve and Keyframe; Evaluate interpolates between
// keys with Hermite tangents and clamps outside the keys, as Unity's default wrap.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>One key of an AnimationCurve: time, value and the slopes in and out.</summary>
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
		public int tangentMode;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; tangentMode = 0; }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; tangentMode = 0;
		}
	}

	/// <summary>A curve of keys, evaluated with Hermite interpolation. Serializable, so a scene gives every
	/// AnimationCurve field an empty curve.</summary>
	[Serializable]
	public class AnimationCurve
	{
		readonly List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		/// <summary>A copy of the keys, sorted by time; setting replaces them all.</summary>
		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys.Clear();
				if (value != null) m_Keys.AddRange(value);
				m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length { get { return m_Keys.Count; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		/// <summary>Adds a key with smooth tangents, as Unity; returns its index, or -1 when a key already sits at
		/// that time.</summary>
		public int AddKey(float time, float value)
		{
			int index = AddKey(new Keyframe(time, value));
			if (index != -1) RecalculateSplineSlope(index);
			return index;
		}

		public int AddKey(Keyframe key)
		{
			int index = 0;
			while (index < m_Keys.Count && m_Keys[index].time < key.time) index++;
			if (index < m_Keys.Count && m_Keys[index].time == key.time) return -1;
			m_Keys.Insert(index, key);
			return index;
		}

		public void RemoveKey(int index) { m_Keys.RemoveAt(index); }

		/// <summary>Unity's smooth tangent for the key: toward the neighbour at the ends, else the mean of the
		/// slopes to both neighbours.</summary>
		void RecalculateSplineSlope(int index)
		{
			if (m_Keys.Count < 2) return;
			Keyframe k = m_Keys[index];
			float m;
			if (index == 0)
			{
				m = Slope(m_Keys[0], m_Keys[1]);
			}
			else if (index == m_Keys.Count - 1)
			{
				m = Slope(m_Keys[index - 1], m_Keys[index]);
			}
			else
			{
				m = 0.5f * Slope(m_Keys[index - 1], k) + 0.5f * Slope(k, m_Keys[index + 1]);
			}
			k.inTangent = m;
			k.outTangent = m;
			m_Keys[index] = k;
		}

		static float Slope(Keyframe a, Keyframe b)
		{
			float dx = b.time - a.time;
			if (Math.Abs(dx) < 1E-07f) return 0f;
			return (b.value - a.value) / dx;
		}

		/// <summary>The curve's value at time.</summary>
		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
			int i = 0;
			while (i < n - 2 && time >= m_Keys[i + 1].time) i++;
			Keyframe lhs = m_Keys[i], rhs = m_Keys[i + 1];
			float dx = rhs.time - lhs.time;
			if (dx <= 0f) return lhs.value;
			if (float.IsInfinity(lhs.outTangent) || float.IsInfinity(rhs.inTangent)) return lhs.value;
			float t = (time - lhs.time) / dx;
			float m0 = lhs.outTangent * dx;
			float m1 = rhs.inTangent * dx;
			float t2 = t * t, t3 = t2 * t;
			float a = 2f * t3 - 3f * t2 + 1f;
			float b = t3 - 2f * t2 + t;
			float c = t3 - t2;
			float d = -2f * t3 + 3f * t2;
			return a * lhs.value + b * m0 + c * m1 + d * rhs.value;
		}
	}
}
