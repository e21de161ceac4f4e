// Stand-in for the Unity engine (UnityEngine): ParticleSystem as a count of particles: Emit and the
// emission rate add particles that fly at the start speed along the system's forward axis and die after
// their lifetime, simulated in scaled time (Time.time) whenever the system is read. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Whether particles live in the system's local space or in the world.</summary>
	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1
	}

	/// <summary>Emits, moves and kills particles (Unity's defaults: 10 a second, 5 s life, speed 5, looping, playing from the start).</summary>
	public class ParticleSystem : Component
	{
		/// <summary>One particle.</summary>
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
			public float rotation { get; set; }
		}

		List<Particle> m_Particles = new List<Particle>();
		bool m_bPlaying;
		float m_fPlayStart;		// Time.time of Play (for duration)
		float m_fLastSim;		// Time.time simulated up to
		float m_fEmitDebt;		// fractional particles owed by the emission rate
		int m_nSimFor;			// instance id the state belongs to (a clone starts afresh)

		public bool playOnAwake { get; set; } = true;
		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startRotation { get; set; }
		public ParticleSystemSimulationSpace simulationSpace { get; set; }

		public ParticleSystem()
		{
			m_nSimFor = GetInstanceID();
			m_fLastSim = m_fPlayStart = Time.time;
			m_bPlaying = true;
		}

		public bool isPlaying
		{
			get
			{
				Simulate();
				return m_bPlaying;
			}
		}

		/// <summary>How many particles are alive now.</summary>
		public int particleCount
		{
			get
			{
				Simulate();
				return m_Particles.Count;
			}
		}

		public void Play()
		{
			Simulate();
			if (!m_bPlaying) m_fPlayStart = Time.time;
			m_bPlaying = true;
		}

		/// <summary>Stops emitting; the living particles live out their lifetime.</summary>
		public void Stop()
		{
			Simulate();
			m_bPlaying = false;
		}

		public void Clear()
		{
			Simulate();
			m_Particles.Clear();
		}

		/// <summary>Emits count particles at once with the start values.</summary>
		public void Emit(int count)
		{
			Simulate();
			for (int i = 0; i < count; i++) Spawn();
		}

		/// <summary>Copies the living particles into the array; returns how many it copied.</summary>
		public int GetParticles(Particle[] particles)
		{
			Simulate();
			int n = Math.Min(particles.Length, m_Particles.Count);
			for (int i = 0; i < n; i++) particles[i] = m_Particles[i];
			return n;
		}

		/// <summary>Replaces the particles with the first size of the array; those with no lifetime left die.</summary>
		public void SetParticles(Particle[] particles, int size)
		{
			Simulate();
			m_Particles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++)
				if (particles[i].lifetime > 0f) m_Particles.Add(particles[i]);
		}

		void Spawn()
		{
			bool bWorld = simulationSpace == ParticleSystemSimulationSpace.World;
			Particle p = new Particle();
			p.position = bWorld ? transform.position : Vector3.zero;
			p.velocity = (bWorld ? transform.forward : Vector3.forward) * startSpeed;
			p.lifetime = p.startLifetime = startLifetime;
			p.rotation = startRotation;
			m_Particles.Add(p);
		}

		/// <summary>Brings the particles up to Time.time: ages and moves them, emits by the rate while playing.</summary>
		void Simulate()
		{
			float fNow = Time.time;
			if (m_nSimFor != GetInstanceID())
			{
				// A copy made by Instantiate starts as a new system does.
				m_nSimFor = GetInstanceID();
				m_Particles = new List<Particle>();
				m_fLastSim = m_fPlayStart = fNow;
				m_fEmitDebt = 0f;
				m_bPlaying = playOnAwake;
			}
			float dt = fNow - m_fLastSim;
			if (dt <= 0f) return;
			m_fLastSim = fNow;

			for (int i = m_Particles.Count - 1; i >= 0; i--)
			{
				Particle p = m_Particles[i];
				p.lifetime -= dt;
				if (p.lifetime <= 0f)
				{
					m_Particles.RemoveAt(i);
					continue;
				}
				p.position += p.velocity * dt;
				m_Particles[i] = p;
			}

			if (m_bPlaying && enableEmission && emissionRate > 0f)
			{
				float fEmitTime = dt;
				if (!loop) fEmitTime = Math.Max(0f, Math.Min(fNow, m_fPlayStart + duration) - (fNow - dt));
				m_fEmitDebt += emissionRate * fEmitTime;
				int n = (int)m_fEmitDebt;
				m_fEmitDebt -= n;
				for (int i = 0; i < n; i++) Spawn();
			}
			if (m_bPlaying && !loop && fNow >= m_fPlayStart + duration && m_Particles.Count == 0) m_bPlaying = false;
		}
	}
}
