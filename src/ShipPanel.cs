/*
 * Shows a floating panel near the player's ship with health percent and laser energy, and hides it
 * again after a while. Awake detaches the panel and subscribes to static player, stage, laser and
 * dialog events; OnDestroy removes them. Each health or laser event makes the panel visible and
 * restarts a DelayHide coroutine, which hides it only while health is above
 * _MinHealthPercentToAlwaysShow and the laser button is not held. Low health starts a blink
 * animation and a looping warning sound, which stop once health rises again or reaches zero.
 * GameInput touch-up is subscribed only while the laser button is held.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class ShipPanel : MonoBehaviour
{
    public DialogFadeInOut _FadeInOut;
    public TextMesh _TextHealthPercent;
    public IDT_MeshQuad _LaserEnergyBar;
    public GUILineRenderer _LineToShip;
    public Color _ColorHealthWarning;
    public Animation _AnimHealthWarning;
    public Renderer _RendererTextHealth;
    public Renderer _RendererIconHealth;
    public GameObject _LaserData;
    public GameObject _SfxHealthLow;
    public AudioSource _SfxHealthLowLoop;
    public float _PositionLerp = 0.9f;

    public float _MinHealthPercentToAlwaysShow = 50.0f;
    public float _MinHealthPercentToBlink = 25.0f;
    public float _ActiveTime = 2.0f;

    private float m_fLaserEnergyBarSizeX = 1.0f;
    private bool m_bPauseEnabled = false;
    private bool m_bLaserIsPressed = false;
    private bool m_bHealthWarning = false;

    private float m_fHealthPercent = 100.0f;
    private float m_fLaserPercent = 0.0f;
    private Color m_vColorInitHealthText;
    private Vector3 m_vInitLocalPos = Vector3.zero;

    private Transform m_COTransform;
    private Transform m_COTransformLineToShip;

    private List<GUILineRenderer.GUILinePoint> m_LinePoints = new List<GUILineRenderer.GUILinePoint>();

    public bool Visible
    {
        get { return _FadeInOut.Visible; }
        // Becoming visible from hidden snaps the panel to the ship, so it does not lerp in from an
        // old spot; laser data stays hidden until the next laser event.
        set
        {
            if(value && !_FadeInOut.Visible)
            {
                m_COTransform.position = Player.singleton.Position + m_vInitLocalPos;
                _LaserData.SetActive(false);
            }

            _FadeInOut.Visible = value;
        }
    }
    
    private void Awake()
    {
        m_COTransform = transform;
        m_fLaserEnergyBarSizeX = _LaserEnergyBar._QuadSize.x;
        // Read before detaching, so the local offset from the ship becomes a world-space offset
        // added to the player position.
        m_vInitLocalPos = m_COTransform.localPosition;
        m_COTransformLineToShip = _LineToShip.transform;

        // detach from ship
        m_COTransform.parent = null;

        // cache init values
        m_vColorInitHealthText = _TextHealthPercent.color;

        // init line points
        m_LinePoints.Add(new GUILineRenderer.GUILinePoint(Vector3.zero, 1.0f));
        // Point 0 stays at the line's origin; Update moves point 1 to the ship each frame.
        m_LinePoints.Add(new GUILineRenderer.GUILinePoint(Vector3.zero, 1.0f));

        // init events
        Player.EventHealthChanged += EvHealthChanged;
        Player.EventPlayerDestroyed += EvPlayerDestroyed;
        Stage.EventGameOver += EvGameOver;
        Stage.EventGameCompleted += EvGameCompleted;
        Stage.EventQuitGame += EvQuitGame;

        // events in fade panel
        DialogGamePanel.EventPauseFadeVisible += EvPauseFadeVisible;
        Weapon_Laser.EventLaserStopped += EvLaserEnergyChanged;
        DialogGamePanel.EventBtnLaserPressed += EvBtnLaserPressed;
    }

    private void OnDestroy()
    {
        // deinit events
        Player.EventHealthChanged -= EvHealthChanged;
        Player.EventPlayerDestroyed -= EvPlayerDestroyed;
        Stage.EventGameOver -= EvGameOver;
        Stage.EventGameCompleted -= EvGameCompleted;
        Stage.EventQuitGame -= EvQuitGame;
        // The release handler may never have been added; removing an absent delegate is harmless.
        Weapon_Laser.EventLaserStopped -= EvLaserEnergyChanged;
        DialogGamePanel.EventBtnLaserPressed -= EvBtnLaserPressed;
        GameInput.EventTouchUp -= EvBtnLaserUp;
        DialogGamePanel.EventPauseFadeVisible -= EvPauseFadeVisible;
    }

    private void Update()
    {
        // update pos
        m_COTransform.position = Vector3.Lerp(m_COTransform.position, Player.singleton.Position + m_vInitLocalPos, _PositionLerp * Time.deltaTime);

        // update line pos
        if (m_LinePoints.Count > 1)
        {
            Vector3 vDir = Player.singleton.Position - m_COTransformLineToShip.position;
            // Flattened to the ground plane so the line ignores height differences.
            vDir.y = 0.0f;
            m_LinePoints[1].pos = vDir;
            _LineToShip.SetPoints(m_LinePoints);
        }

        // billboarding if bonus stage
        if(Stage.singleton._BonusStage)
            m_COTransform.rotation = GameCamera.singleton.Rotation;
    }

    /// <summary>
    /// fPercent is a 0..1 fraction. Any health change shows the panel unless the pause fade is up.
    /// </summary>
    private void EvHealthChanged(float fPercent)
    {
        if(!m_bPauseEnabled)
            Visible = true;

        m_fHealthPercent = fPercent * 100.0f;
        // Ceiling below 99 keeps a live ship from showing 0% (0.4 shows "1%"); flooring above it
        // makes 99.5 show "99%", so "100%" appears only at full health.
        if (m_fHealthPercent <= 99.0f)
            _TextHealthPercent.text = Mathf.CeilToInt(m_fHealthPercent) + "%";
        else
            _TextHealthPercent.text = Mathf.FloorToInt(m_fHealthPercent) + "%";

        if (m_fHealthPercent <= _MinHealthPercentToBlink)
        {
            if(m_fHealthPercent > 0.0f)
            {
                // The warning, its sound and animation start once per drop below the threshold,
                // not on every hit.
                if (!m_bHealthWarning)
                {
                    m_bHealthWarning = true;

                    if(!_AnimHealthWarning.isPlaying)
                        _AnimHealthWarning.Play();

                    _TextHealthPercent.color = _ColorHealthWarning;

                    TSingleton<SfxManager>.singleton.Play(_SfxHealthLow);
                    _SfxHealthLowLoop.loop = true;

                    if(!_SfxHealthLowLoop.isPlaying)
                        _SfxHealthLowLoop.Play();
                }
            } 
            else
            {
                if(m_bHealthWarning)
                {
                    m_bHealthWarning = false;

                    _SfxHealthLowLoop.loop = false;
                    _SfxHealthLowLoop.Stop();

                    if(_AnimHealthWarning.isPlaying)
                        _AnimHealthWarning.Stop();

                    _RendererTextHealth.enabled = true;
                    _RendererIconHealth.enabled = true;
                }

                // At zero health the warning sound and blink stop, but the text keeps the warning
                // colour.
                _TextHealthPercent.color = _ColorHealthWarning;
            }
        }
        else
        {
            if(m_bHealthWarning)
            {
                m_bHealthWarning = false;

                _SfxHealthLowLoop.loop = false;
                _SfxHealthLowLoop.Stop();

                if(_AnimHealthWarning.isPlaying)
                    _AnimHealthWarning.Stop();

                _RendererTextHealth.enabled = true;
                _RendererIconHealth.enabled = true;
            }
        
            _TextHealthPercent.color = m_vColorInitHealthText;
        }

        // Restarting the hide coroutine makes every health change reset the hide timer.
        StopAllCoroutines();
        if(!m_bPauseEnabled && CanHide())
            StartCoroutine(DelayHide(_ActiveTime));
    }

    /// <summary>
    /// Restores both renderers on re-enable and resumes the blink if the warning is still active.
    /// </summary>
    private void OnEnable()
    {
        _RendererTextHealth.enabled = true;
        _RendererIconHealth.enabled = true;

        if(m_bHealthWarning && !_AnimHealthWarning.isPlaying)
            _AnimHealthWarning.Play();
    }

    private void SetLaserEnergyBar(float fPercent)
    {
        // Shrinks the bar and shows the right-hand part of its texture: 0.25 gives a quarter width
        // with UVs from 0.75, width 0.25.
        _LaserEnergyBar._QuadSize.x = m_fLaserEnergyBarSizeX * fPercent;
        _LaserEnergyBar._UVs.x = 1.0f - fPercent;
        _LaserEnergyBar._UVs.width = fPercent;
        _LaserEnergyBar.GenerateQuad();
    }

    private void EvGameOver()
    {
        Visible = false;
        // Zero health makes CanHide false and makes EvPauseFadeVisible ignore later pause changes.
        m_fHealthPercent = 0.0f;

        if(m_bLaserIsPressed)
        {
            // A held laser button leaves a touch-up handler subscribed, so it is removed here.
            GameInput.EventTouchUp -= EvBtnLaserUp;
            m_bLaserIsPressed = false;
        }

        if(m_bHealthWarning)
        {
            _SfxHealthLowLoop.loop = false;
            _SfxHealthLowLoop.Stop();
        }
    }

    private void EvGameCompleted()
    {
        if (m_bHealthWarning)
        {
            _SfxHealthLowLoop.loop = false;
            _SfxHealthLowLoop.Stop();
        }
    }

    private void EvQuitGame()
    {
        if (m_bHealthWarning)
        {
            _SfxHealthLowLoop.loop = false;
            _SfxHealthLowLoop.Stop();
        }
    }

    private void EvPlayerDestroyed()
    {
        StopAllCoroutines();
        Visible = false;
        m_fHealthPercent = 0.0f;

        if(m_bLaserIsPressed)
        {
            GameInput.EventTouchUp -= EvBtnLaserUp;
            m_bLaserIsPressed = false;
        }
    }

    /// <summary>
    /// Holding the laser keeps the panel shown and cancels any pending hide until the touch-up
    /// handler runs.
    /// </summary>
    private void EvBtnLaserPressed(int nTouchID)
    {
        GameInput.EventTouchUp += EvBtnLaserUp;
        m_bLaserIsPressed = true;
        Visible = true;
        StopAllCoroutines();
    }

    /// <summary>
    /// The touch id is not checked, so the next touch-up event releases the button.
    /// </summary>
    private void EvBtnLaserUp(int nTouchID)
    {
        m_bLaserIsPressed = false;

        if (CanHide())
            StartCoroutine(DelayHide(_ActiveTime));

        GameInput.EventTouchUp -= EvBtnLaserUp;
    }

    /// <summary>
    /// Receives the laser that raised EventLaserStopped; laser data is hidden when energy is zero.
    /// </summary>
    private void EvLaserEnergyChanged(Weapon_Laser coLaser)
    {
        m_fLaserPercent = coLaser.energyPercent;
        _LaserData.SetActive(m_fLaserPercent > 0.0f);
        SetLaserEnergyBar(m_fLaserPercent);

        // While the button is held the panel is already shown and must not be scheduled to hide.
        if(!m_bLaserIsPressed)
        {
            StopAllCoroutines();
            Visible = true;

            if(CanHide())
                StartCoroutine(DelayHide(_ActiveTime));
        }
    }

    private IEnumerator DelayHide(float fTime)
    {
        if (fTime > 0.0f)
            yield return new WaitForSeconds(fTime);

        // Health is checked again after the wait, since it may have dropped below the threshold
        // meanwhile.
        if (m_fHealthPercent > _MinHealthPercentToAlwaysShow)
            Visible = false;
    }

    private bool CanHide()
    {
        return m_fHealthPercent > _MinHealthPercentToAlwaysShow && !m_bLaserIsPressed;
    }

    /// <summary>
    /// Hides the panel while the pause fade is up; when it closes, the panel returns only if it
    /// would not auto-hide. Nothing changes once health is zero.
    /// </summary>
    private void EvPauseFadeVisible(bool bVisible)
    {
        m_bPauseEnabled = bVisible;

        if (m_fHealthPercent > 0.0f)
        {
            if (bVisible)
            {
                StopAllCoroutines();
                Visible = false;
            }
            else if (!CanHide())
            {
                StopAllCoroutines();
                Visible = true;
            }
        }
    }
}
