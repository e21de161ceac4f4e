/*
 * Animates a number on a TextMesh from a start value to an end value, with optional looping sound
 * and a progress ring. A caller runs Init to set the range and duration, then StartAnim to begin;
 * Update then eases the value along _Animation each frame until the duration ends. Every displayed
 * value goes through SetVal, which picks one of four formatters by _FormatType. On completion the
 * component disables itself, may swap _RootNotMax for _RootMax, and raises EventEndCounting.
 */
using UnityEngine;

public class ScoreCounter : MonoBehaviour
{
    public enum EFormatType
    {
        NUMBER = 0,
        PERCENT,
        ONE_OF_MANY,
        INVERT_PERCENT,
    }

    public TextMesh _TextMesh;
    public string _Format;
    public int _MaxVal = 1000;
    public AnimationCurve _TimeLerp;
    public Vector2 _MinMaxTime = new Vector2(0.5f, 2.0f);
    public float _Delay;
    public AnimationCurve _Animation;
    public AnimationCurve _PitchAnimation;
    public Vector2 _MinMaxPitch = new Vector2(1.0f, 1.5f);
    public AudioSource _Sfx;
    public EFormatType _FormatType;
    public GameObject _RootNotMax;
    public GameObject _RootMax;
    public Renderer _ProgressRing;

    // events
    public event System.Action EventEndCounting;

    // cache
    private int m_nStartVal;
    private int m_nEndVal;
    private int m_nMaxVal;
    private int m_nDelta;
    private float m_fTimer;
    private float m_fTime = 0.5f;
    private float m_fDelay;

    /// <summary>
    /// Disabled at start so Update does not tick until StartAnim turns it on.
    /// </summary>
    void Awake()
    {
        enabled = false;
        if (_RootMax)
            _RootMax.SetActive(false);
    }

    void Update()
    {
        if (m_fDelay <= 0.0f)
        {
            m_fTimer += Time.unscaledDeltaTime;

            // Completing first clamps m_fTimer to m_fTime, so the lines below draw the curve's
            // value at 1 and the final number shows on the last frame.
            if (m_fTimer >= m_fTime)
                EvAnimationCompleted();

            // value lerp
            float fLerpVal = _Animation.Evaluate(m_fTimer / m_fTime);
            // Example: start 200, end 700, curve value 0.5 gives 200 + RoundToInt(500 * 0.5) =
            // 450.
            SetVal(m_nStartVal + Mathf.RoundToInt(m_nDelta * fLerpVal), fLerpVal);

            // sfx and pitch
            if (_Sfx)
                UpdatePitch(m_fTimer / _MinMaxTime.y);
        }
        else
            m_fDelay -= Time.unscaledDeltaTime;
    }

    public void Init(int nStartVal, int nEndVal)
    {
        m_nStartVal = nStartVal;
        m_nEndVal = nEndVal;
        // Duration grows with the end value measured against the _MaxVal field, clamped to 0..1.
        // Example: end 500, _MaxVal 1000 gives 0.5; with a linear _TimeLerp that is Lerp(0.5, 2.0,
        // 0.5) = 1.25 seconds.
        m_fTime = Mathf.Lerp(
            _MinMaxTime.x, 
            _MinMaxTime.y,
            _TimeLerp.Evaluate(Mathf.Clamp01((float)nEndVal / (float)_MaxVal)));

        m_nDelta = m_nEndVal - m_nStartVal;
        SetVal(m_nStartVal, 0.0f);
    }

    /// <summary>
    /// Same as the two-argument Init, but also stores nMaxVal as the denominator shown by
    /// ONE_OF_MANY; the duration still scales by the _MaxVal field.
    /// </summary>
    public void Init(int nStartVal, int nEndVal, int nMaxVal)
    {
        m_nStartVal = nStartVal;
        m_nEndVal = nEndVal;
        m_nMaxVal = nMaxVal;
        m_fTime = Mathf.Lerp(
            _MinMaxTime.x,
            _MinMaxTime.y,
            _TimeLerp.Evaluate(Mathf.Clamp01((float)nEndVal / (float)_MaxVal)));

        m_nDelta = m_nEndVal - m_nStartVal;
        SetVal(m_nStartVal, 0.0f);
    }

    public void StartAnim()
    {
        // An equal start and end skip animation and sound and complete at once, so
        // EventEndCounting still fires.
        if(m_nStartVal != m_nEndVal)
        { 
            m_fTimer = 0.0f;
            m_fDelay = _Delay;
            enabled = true;

            // sfx
            if (_Sfx)
            {
                UpdatePitch(0.0f);
                _Sfx.loop = true;
                _Sfx.Play();
            }
        }
        else
            EvAnimationCompleted();
    }

    /// <summary>
    /// t is a fraction of the longest duration, _MinMaxTime.y, so a short count ends at a lower
    /// pitch than a long one.
    /// </summary>
    private void UpdatePitch(float t)
    {
        if (_Sfx)
        {
            float fT = Mathf.Clamp01(_PitchAnimation.Evaluate(t));
            _Sfx.pitch = Mathf.Lerp(_MinMaxPitch.x, _MinMaxPitch.y, fT);
        }
    }

    private void SetVal(int nCurrentVal, float fProgress)
    {
        switch (_FormatType)
        {
            case EFormatType.NUMBER:
                SetNumber(nCurrentVal);
                break;

            case EFormatType.PERCENT:
                SetPercent(nCurrentVal);
                break;

            case EFormatType.ONE_OF_MANY:
                SetOneOfMany(nCurrentVal, fProgress);
                break;

            case EFormatType.INVERT_PERCENT:
                SetInvertPercent(nCurrentVal);
                break;
        }
    }

    private void SetNumber(int nCurrentVal)
    {
        if (_Format.Length == 0)
            _TextMesh.text = nCurrentVal.ToString();
        else if (_Format == "D9")
        {
            string strVal = nCurrentVal.ToString(_Format);

            // D9 pads to nine digits and splits them in threes: 1234567 becomes "001234567", then
            // "001 234567", then "001 234 567".
            strVal = strVal.Insert(3, " ");
            strVal = strVal.Insert(7, " ");

            _TextMesh.text = strVal;
        }
        else
            _TextMesh.text = nCurrentVal.ToString(_Format);

        if(_ProgressRing)
            _ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + Mathf.Clamp01((float)nCurrentVal / Mathf.Max(1f, m_nEndVal)), 0.0f));
    }

    private void SetPercent(int nCurrentVal)
    {
        if (_Format.Length == 0)
            _TextMesh.text = nCurrentVal.ToString() + "%";
        else
            _TextMesh.text = nCurrentVal.ToString(_Format) + "%";

        if (_ProgressRing)
        { 
            // The ring is hidden at 0% so no sliver shows.
            _ProgressRing.enabled = nCurrentVal > 0;
            _ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + Mathf.Clamp01((float)nCurrentVal / 100.0f), 0.0f));
        }
    }

    private void SetInvertPercent(int nCurrentVal)
    {
        if (_TextMesh)
        {
            if (_Format.Length == 0)
                _TextMesh.text = (100 - nCurrentVal).ToString() + "%";
            else
                _TextMesh.text = (100 - nCurrentVal).ToString(_Format) + "%";
        }

        if (_ProgressRing)
        {
            _ProgressRing.enabled = nCurrentVal > 0;
            _ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + Mathf.Clamp01((float)nCurrentVal / 100.0f), 0.0f));
        }
    }

    private void SetOneOfMany(int nCurrentVal, float fProgress)
    {
        if (_Format.Length == 0)
            _TextMesh.text = nCurrentVal.ToString() + "/" + m_nMaxVal.ToString();
        else
            _TextMesh.text = nCurrentVal.ToString(_Format) + "/" + m_nMaxVal.ToString();

        if(_ProgressRing)
            _ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.51f + Mathf.Clamp01(((float)m_nEndVal / (float)m_nMaxVal + 0.01f)*fProgress), 0.0f));
    }

    public void FastForward(float fSpeed)
    {
        // Shortens the remaining run; speed 2 halves the duration. _Delay is read only in
        // StartAnim, so zeroing it applies from the next StartAnim.
        m_fTime /= fSpeed;
        _Delay = 0.0f;
    }

    private void EvAnimationCompleted()
    {
        m_fTimer = m_fTime;
        enabled = false;

        //sfx
        if (_Sfx)
            _Sfx.loop = false;

        if (_RootNotMax && _RootMax)
        {
            // NUMBER always switches to the max root; the others switch only when the end reaches
            // 100 or m_nMaxVal.
            switch(_FormatType)
            {
                case EFormatType.NUMBER:
                    _RootNotMax.SetActive(false);
                    _RootMax.SetActive(true);
                    break;

                case EFormatType.PERCENT:
                    if (m_nEndVal == 100)
                    {
                        _RootNotMax.SetActive(false);
                        _RootMax.SetActive(true);
                    }
                    break;

                case EFormatType.ONE_OF_MANY:
                    if (m_nEndVal == m_nMaxVal)
                    {
                        _RootNotMax.SetActive(false);
                        _RootMax.SetActive(true);
                    }
                    break;

                case EFormatType.INVERT_PERCENT:
                    if (m_nEndVal == 100)
                    {
                        _RootNotMax.SetActive(false);
                        _RootMax.SetActive(true);
                    }
                    break;
            }
        }

        if (EventEndCounting != null)
            EventEndCounting();
    }
}
