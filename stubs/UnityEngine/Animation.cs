// Stand-in for the Unity engine (UnityEngine): legacy animation as timing: AnimationClip (its length
// comes from its curves), AnimationState (time advances by Time.time times speed), Animation (plays a
// clip for its length, then stops unless it loops, sending the clip's AnimationEvents as it passes
// them) and WrapMode. No curve is applied to the object.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>What happens when a clip reaches its end.</summary>
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	/// <summary>A message the clip sends to its object's scripts when it passes the time.</summary>
	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	/// <summary>An animation: curves of values over time; it lasts until its last key.</summary>
	public sealed class AnimationClip : Object
	{
		float m_fLength;
		internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }

		public float length { get { return m_fLength; } }
		public WrapMode wrapMode { get; set; }

		public AnimationClip() { }

		/// <summary>Adds a curve for a property; the clip's length grows to the curve's last key.</summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (curve == null) return;
			foreach (Keyframe k in curve.keys) m_fLength = Math.Max(m_fLength, k.time);
		}
	}

	/// <summary>The playing state of one clip in an Animation.</summary>
	public sealed class AnimationState
	{
		internal AnimationClip m_Clip;
		internal string m_sName;
		internal bool m_bEnabled;
		internal float m_fEventTime;
		float m_fTime;
		float m_fLastUpdate;
		float m_fSpeed = 1f;

		public AnimationClip clip { get { return m_Clip; } }
		public string name { get { return m_sName; } }
		public float length { get { return m_Clip != null ? m_Clip.length : 0f; } }
		public WrapMode wrapMode { get; set; }

		public float speed
		{
			get { return m_fSpeed; }
			set
			{
				Advance();
				m_fSpeed = value;
			}
		}

		/// <summary>Seconds into the clip.</summary>
		public float time
		{
			get
			{
				Advance();
				return m_fTime;
			}
			set
			{
				Advance();
				m_fTime = value;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public bool enabled
		{
			get
			{
				Advance();
				return m_bEnabled;
			}
			set
			{
				Advance();
				m_bEnabled = value;
			}
		}

		/// <summary>Brings the time up to Time.time; a clip that does not loop stops (and rewinds) at its end.</summary>
		internal void Advance()
		{
			float fNow = Time.time;
			if (m_bEnabled)
			{
				m_fTime += (fNow - m_fLastUpdate) * m_fSpeed;
				WrapMode mode = wrapMode;
				bool bEnds = mode == WrapMode.Default || mode == WrapMode.Once;
				if (bEnds && (m_fSpeed >= 0f ? m_fTime >= length : m_fTime <= 0f))
				{
					m_bEnabled = false;
					m_fTime = 0f;
				}
			}
			m_fLastUpdate = fNow;
		}
	}

	/// <summary>Plays clips by name; isPlaying while a clip runs.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		static readonly List<Animation> ms_Playing = new List<Animation>();
		List<AnimationState> m_States = new List<AnimationState>();

		/// <summary>The default clip, played by Play().</summary>
		public AnimationClip clip { get; set; }
		/// <summary>The default clip plays as the component is enabled (as its object becomes active).</summary>
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_States)
					if (s.m_sName == name) return s;
				return null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState state = this[newName];
			if (state == null)
			{
				state = new AnimationState();
				state.m_sName = newName;
				state.wrapMode = clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode;
				m_States.Add(state);
			}
			state.m_Clip = clip;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States)
					if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		/// <summary>Plays the default clip.</summary>
		public bool Play()
		{
			if (clip == null) return false;
			if (this[clip.name] == null) AddClip(clip, clip.name);
			return Play(clip.name);
		}

		/// <summary>Plays the named clip from where it stands, stopping the others (Unity's StopSameLayer).</summary>
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null || !enabled || !gameObject.activeInHierarchy) return false;
			foreach (AnimationState s in m_States)
				if (s != state) s.enabled = false;
			state.enabled = true;
			state.m_fEventTime = state.time - 1e-4f;
			if (!ms_Playing.Contains(this)) ms_Playing.Add(this);
			return true;
		}

		/// <summary>The frame's animation step (after Update): each playing clip sends the events it passed.</summary>
		internal static void StepAll()
		{
			foreach (Animation anim in ms_Playing.ToArray())
			{
				bool bPlaying = false;
				if (anim)
					foreach (AnimationState s in anim.m_States.ToArray())
					{
						if (!s.m_bEnabled) continue;
						bool bEnabled = s.enabled;
						float fNow = bEnabled ? s.time : s.length;
						if (s.m_Clip != null)
							foreach (AnimationEvent evt in s.m_Clip.m_Events.ToArray())
								if (evt.time > s.m_fEventTime && evt.time <= fNow)
									anim.gameObject.SendMessage(evt.functionName, null, SendMessageOptions.DontRequireReceiver);
						s.m_fEventTime = fNow;
						bPlaying |= bEnabled;
					}
				if (!bPlaying) ms_Playing.Remove(anim);
			}
		}

		internal static void Clear() { ms_Playing.Clear(); }

		/// <summary>Stops every clip and rewinds it.</summary>
		public void Stop()
		{
			foreach (AnimationState s in m_States) StopState(s);
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) StopState(s);
		}

		static void StopState(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_States) s.time = 0f;
		}

		public void Rewind(string name)
		{
			AnimationState s = this[name];
			if (s != null) s.time = 0f;
		}

		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
	}
}
