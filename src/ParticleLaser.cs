/*
 * Makes laser particles damage the player. While a collider is in the laser's trigger, the
 * component runs each LateUpdate. It copies the live particles, kills those within _TargetRadius
 * of the target and sends their summed damage to Player.TakeDamage. While any BulletWave exists,
 * tracked through static events, particles inside a wave's kill radius are removed instead, and
 * the player check is skipped. LaserEnabled switches the laser and optional glow emitters
 * together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ParticleLaser : MonoBehaviour
{
    public float _DamagePerParticle;
    public Transform _Target;
    public float _TargetRadius;
    public ParticleSystem _LaserEmitter;
    public ParticleSystem _GlowEmitter;
    /// <summary>
    /// -1 means no hit effect; any higher value is passed as the index to FXManager.HitFX.
    /// </summary>
    public int _HitFxIndex = -1;
    private ParticleSystem m_Shuriken;
    private Transform m_CoTransform;
    private ParticleSystem.Particle[] m_Particles;
    private float m_fSqrRadius;
    private float m_fFrameDamage;
    private bool m_AssignParticles;
    private bool m_UseWorldSpace;
    private bool m_bLaserEnabled;
    private Vector3 m_vLastHitPosition;
    /// <summary>
    /// Holds each BulletWave between its created and destroyed events.
    /// </summary>
    private List<BulletWave> m_MegaBombList = new List<BulletWave>();
    public bool LaserEnabled
    {
        get
        {
            return this.m_bLaserEnabled;
        }
        set
        {
            this.m_bLaserEnabled = value;
            this._LaserEmitter.enableEmission = this.m_bLaserEnabled;
            if (this._GlowEmitter)
            {
                this._GlowEmitter.enableEmission = this.m_bLaserEnabled;
            }
        }
    }
    private void Awake()
    {
        BulletWave.EventBulletWaveCreated += new Action<BulletWave>(this.EvBulletWaveCreated);
        BulletWave.EventBulletWaveDestroyed += new Action<BulletWave>(this.EvBulletWaveDestroyed);
    }
    private void OnDestroy()
    {
        // Delegate removal matches by target and method, so a new Action removes the one added in
        // Awake.
        BulletWave.EventBulletWaveCreated -= new Action<BulletWave>(this.EvBulletWaveCreated);
        BulletWave.EventBulletWaveDestroyed -= new Action<BulletWave>(this.EvBulletWaveDestroyed);
    }
    private void Start()
    {
        this.m_Shuriken = base.GetComponent<ParticleSystem>();
        this.m_CoTransform = base.transform;
        // Squared once here, so later changes to _TargetRadius have no effect; e.g. 1.5 gives
        // 2.25, compared with squared distances to avoid square roots.
        this.m_fSqrRadius = this._TargetRadius * this._TargetRadius;
        if (Player.singleton != null)
        {
            this._Target = Player.singleton.transform;
        }
        this.m_UseWorldSpace = (this.m_Shuriken.simulationSpace == ParticleSystemSimulationSpace.World);
        // Starts disabled; OnTriggerStay turns it on, so no particle checks run until something is
        // inside the trigger.
        base.enabled = false;
    }
    private void LateUpdate()
    {
        if (this._Target == null)
        {
            return;
        }

        this.m_fFrameDamage = 0f;
        // A new array sized to the current count each frame, so GetParticles fills exactly the
        // live particles.
        this.m_Particles = new ParticleSystem.Particle[this.m_Shuriken.particleCount];
        this.m_Shuriken.GetParticles(this.m_Particles);
        this.m_AssignParticles = false;

        // While any wave exists, no particle adds damage this frame. A particle inside two waves'
        // radii plays the hit effect twice.
        if (this.m_MegaBombList.Count > 0)
        {
            // particles caught by a bomb wave are removed without hurting the player
            for (int nParticle = 0; nParticle < this.m_Particles.Length; nParticle++)
            {
                for (int nBomb = 0; nBomb < this.m_MegaBombList.Count; nBomb++)
                {
                    Vector3 vParticlePos = this.m_UseWorldSpace
                        ? this.m_Particles[nParticle].position
                        : this.m_CoTransform.TransformPoint(this.m_Particles[nParticle].position);

                    if (Vector3.SqrMagnitude(vParticlePos - this.m_MegaBombList[nBomb].Position) < this.m_MegaBombList[nBomb].SqrBulletKillRadius)
                    {
                        // Lifetime 0 makes the particle die once the array is written back by
                        // SetParticles.
                        this.m_Particles[nParticle].lifetime = 0f;
                        this.m_AssignParticles = true;
                        if (this._HitFxIndex > -1)
                        {
                            TSingleton<FXManager>.singleton.HitFX(this._HitFxIndex, vParticlePos);
                        }
                    }
                }
            }
        }
        else
        {
            for (int nParticle = 0; nParticle < this.m_Particles.Length; nParticle++)
            {
                Vector3 vParticlePos = this.m_UseWorldSpace
                    ? this.m_Particles[nParticle].position
                    : this.m_CoTransform.TransformPoint(this.m_Particles[nParticle].position);

                if (Vector3.SqrMagnitude(vParticlePos - this._Target.position) < this.m_fSqrRadius)
                {
                    this.m_Particles[nParticle].lifetime = 0f;
                    // Damage adds up per particle: three hits at 2.5 give 7.5, reported at the
                    // last hit's position.
                    this.m_fFrameDamage += this._DamagePerParticle;
                    this.m_vLastHitPosition = vParticlePos;
                    this.m_AssignParticles = true;
                    if (this._HitFxIndex > -1)
                    {
                        TSingleton<FXManager>.singleton.HitFX(this._HitFxIndex, vParticlePos);
                    }
                }
            }
        }

        if (this.m_AssignParticles)
        {
            this.m_Shuriken.SetParticles(this.m_Particles, this.m_Particles.Length);
            // In the wave branch m_fFrameDamage is still 0 here. With no shield left, the
            // component switches off until the next OnTriggerStay.
            if (Player.singleton.Shield > 0f)
            {
                Player.singleton.TakeDamage(this.m_fFrameDamage, this.m_vLastHitPosition);
            }
            else
            {
                base.enabled = false;
            }
        }
    }
    private void OnTriggerStay(Collider other)
    {
        base.enabled = true;
    }
    private void OnTriggerExit(Collider other)
    {
        base.enabled = false;
    }
    private void EvBulletWaveCreated(BulletWave wave)
    {
        this.m_MegaBombList.Add(wave);
    }
    private void EvBulletWaveDestroyed(BulletWave wave)
    {
        this.m_MegaBombList.Remove(wave);
    }
}
