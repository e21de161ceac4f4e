// Stand-in for the Unity engine (UnityEngine): sound as data: AudioClip (a length), AudioSource (plays
// a clip for its length at its pitch, in real time, as a sound card would), AudioListener (master
// volume, pause). Nothing is heard.
using System;

namespace UnityEngine
{
	/// <summary>A sound: its samples per channel and rate give its length.</summary>
	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;

		/// <summary>Seconds.</summary>
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		/// <summary>A blank clip of no length (what stands in for a sound the scene does not have).</summary>
		public AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.channels = channels;
			clip.frequency = frequency;
			return clip;
		}
	}

	/// <summary>The ear of the scene: master volume and pause.</summary>
	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	/// <summary>Plays clips: isPlaying while the clip lasts (at its pitch) or forever when looping.</summary>
	public class AudioSource : Behaviour
	{
		bool m_bPlaying;
		float m_fStartReal;			// real time the position was last anchored
		float m_fStartPosition;		// clip position at that moment
		float m_fOneShotEnd;		// real time the last PlayOneShot ends

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }

		float m_fPitch = 1f;
		public float pitch
		{
			get { return m_fPitch; }
			set
			{
				Anchor();
				m_fPitch = value;
			}
		}

		static float Now { get { return Time.realtimeSinceStartup; } }

		/// <summary>How far into the clip it has played, unbounded.</summary>
		float Position { get { return m_bPlaying ? m_fStartPosition + (Now - m_fStartReal) * Math.Abs(m_fPitch) : m_fStartPosition; } }

		void Anchor()
		{
			m_fStartPosition = Position;
			m_fStartReal = Now;
		}

		/// <summary>The playback position in seconds.</summary>
		public float time
		{
			get
			{
				float fLength = clip != null ? clip.length : 0f;
				float fPos = Position;
				if (fLength <= 0f) return 0f;
				return loop ? fPos % fLength : Math.Min(fPos, fLength);
			}
			set
			{
				m_fStartPosition = Math.Max(0f, value);
				m_fStartReal = Now;
			}
		}

		public bool isPlaying
		{
			get
			{
				if (Now < m_fOneShotEnd) return true;
				if (!m_bPlaying || clip == null) return false;
				if (loop) return true;
				if (Position < clip.length) return true;
				m_bPlaying = false;
				m_fStartPosition = 0f;
				return false;
			}
		}

		/// <summary>Plays the clip from the start (or from where time was set while stopped).</summary>
		public void Play()
		{
			if (clip == null) return;
			if (m_bPlaying) m_fStartPosition = 0f;
			m_bPlaying = true;
			m_fStartReal = Now;
		}

		public void Stop()
		{
			m_bPlaying = false;
			m_fStartPosition = 0f;
			m_fOneShotEnd = 0f;
		}

		/// <summary>Plays a clip over whatever plays; it lasts the clip's length at the source's pitch.</summary>
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			float fEnd = Now + clip.length / Math.Max(Math.Abs(m_fPitch), 0.01f);
			if (fEnd > m_fOneShotEnd) m_fOneShotEnd = fEnd;
		}

		/// <summary>Plays a clip at a point from a new object named "One shot audio", destroyed when it ends.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null) return;
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
		}
	}
}
