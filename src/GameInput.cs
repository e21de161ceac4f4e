/*
 * Collects Unity touch, mouse, key, gamepad, orientation and accelerometer input and republishes
 * it through static events, with static helpers that treat the mouse as one more touch. Each frame
 * Update reports an orientation change. While IsActive is false it only turns mouse button 0 and
 * pad button A into skip events. Otherwise it handles Escape, maps joystick keys through the
 * static button mapping, reports the axes and their D-pad edges, and passes every touch, or the
 * mouse when none exist, to UpdatedTouch. The optional DialogManager sees each touch before or
 * beside the events, and per-ID press times decide clicks on release.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class GameInput: MonoBehaviour
{
    public enum EGamePadButton
    {
      None,
      ButtonA
      ,ButtonB
      ,ButtonX
      ,ButtonY
      ,DPadRight
      ,DPadLeft
      ,DPadUp
      ,DPadDown
      ,ButtonSelect
      ,ButtonStart
      ,ButtonL1
      ,ButtonR1
      ,ButtonL2
      ,ButtonR2
      ,ButtonL3
      ,ButtonR3
    }

    /// <summary>
    /// Longest gap in seconds between a touch's down and up that still counts as a click in
    /// OnTouchUp: a 0.15 s press is a click, a 0.25 s press is not.
    /// </summary>
    public const float TIME_CLICK = 0.19f;
    public DialogManager _DialogManager;
    /// <summary>
    /// Every Touch helper checks for this value before indexing Input.touches, and answers from
    /// mouse button 0 and Input.mousePosition instead.
    /// </summary>
    private static int m_nPenTouchID = 100;
    /// <summary>
    /// Shared by all instances. While false, Update emits only skip events, and the GetKey and
    /// GetMouseButton wrappers return false.
    /// </summary>
    private static bool m_bIsActive = true;
    private static bool m_bGamePadConnected = false;

    /// <summary>
    /// These events are static, so a subscriber stays referenced until it removes its handler. The
    /// int passed to the touch events is a finger ID, or 100 for the mouse.
    /// </summary>
    public static event System.Action<int>  EventTouchDown;
    public static event System.Action<int>  EventTouchUp;
    public static event System.Action<int>  EventTouchClicked;
    public static event System.Action<int>  EventTouchPressed;
    public static event System.Action       EventBtnBackPressed;
    public static event System.Action       EventBtnPausePressed;
    public static event System.Action<float>EventMouseScrolled;
    public static event System.Action<float, float, bool> EventAxisUpdated;
    public static event System.Action       EventGamePadConnected;
    public static event System.Action       EventGamePadDisconnected;
    public static event System.Action       EventGamePadActivated;
    public static event System.Action       EventGamePadDeactivated;
    public static event System.Action<EGamePadButton> EventGamePadButtonPressed;
    public static event System.Action<EGamePadButton> EventGamePadButtonReleased;
    /// <summary>
    /// The bool is true when mouse button 0 caused the skip and false when pad button A did. Both
    /// skip events are raised only while IsActive is false.
    /// </summary>
    public static event System.Action<bool> EventSkipPressed;
    public static event System.Action       EventSkipReleased;
    public static event System.Action<ScreenOrientation> EventScreenRotated;

    public static bool IsActive{
        get{ return m_bIsActive; }
        set{ 
            m_bIsActive = value; 
        }
    }
        
    public AnimationCurve   _GamePadeSensitivity;
    public static bool      _UseGamePadSensitivityCurve = false;

    /// <summary>
    /// Last D-pad state taken from each axis: 1, -1 or 0. UpdateDPad changes it so that presses and
    /// releases fire only when the state changes.
    /// </summary>
    private int             m_nGamePadVerticalDirection;
    private int             m_nGamePadHorizontalDirection;
    private ScreenOrientation
                            m_eCurrentScreenOrientation;

    
// GamePad multi support
    private Moga_ControllerManager              m_MogaManager;
    private static bool                         m_bMogaInitialized      = false;
    private static bool                         m_bMogaConnected        = false;
    private Dictionary<int, float>              m_vTimeButtonPressed    = new Dictionary<int, float>();
    /// <summary>
    /// Active KeyCode-to-button mapping. It is static, so it is shared across instances, and Awake
    /// fills it with the default table only when it is still null.
    /// </summary>
    private static Dictionary<KeyCode, EGamePadButton>
                                                m_vGamePadButtonsDictionary;
    /// <summary>
    /// Only Joystick1 keys are listed, so only the first joystick is read. Buttons 10 to 19 map to
    /// None, and Update still raises press and release events carrying None for them.
    /// </summary>
    private Dictionary<KeyCode, EGamePadButton> m_vGamePadButtonsDictionary_Default = new Dictionary<KeyCode, EGamePadButton>
    {
// Windows
        {KeyCode.Joystick1Button0, EGamePadButton.ButtonY},
        {KeyCode.Joystick1Button1, EGamePadButton.ButtonB},
        {KeyCode.Joystick1Button2, EGamePadButton.ButtonA},
        {KeyCode.Joystick1Button3, EGamePadButton.ButtonX},
        {KeyCode.Joystick1Button4, EGamePadButton.ButtonL1},
        {KeyCode.Joystick1Button5, EGamePadButton.ButtonR1},
        {KeyCode.Joystick1Button6, EGamePadButton.ButtonL2},
        {KeyCode.Joystick1Button7, EGamePadButton.ButtonR2},
        {KeyCode.Joystick1Button8, EGamePadButton.ButtonSelect},
        {KeyCode.Joystick1Button9, EGamePadButton.ButtonStart},
        {KeyCode.Joystick1Button10, EGamePadButton.None},
        {KeyCode.Joystick1Button11, EGamePadButton.None},
        {KeyCode.Joystick1Button12, EGamePadButton.None},
        {KeyCode.Joystick1Button13, EGamePadButton.None},
        {KeyCode.Joystick1Button14, EGamePadButton.None},
        {KeyCode.Joystick1Button15, EGamePadButton.None},
        {KeyCode.Joystick1Button16, EGamePadButton.None},
        {KeyCode.Joystick1Button17, EGamePadButton.None},
        {KeyCode.Joystick1Button18, EGamePadButton.None},
        {KeyCode.Joystick1Button19, EGamePadButton.None}
    };

    private Dictionary<KeyCode, EGamePadButton> m_vGamePadButtonsDictionary_iOS = new Dictionary<KeyCode, EGamePadButton>
    {
// iOS
        {KeyCode.Joystick1Button14, EGamePadButton.ButtonA},
        {KeyCode.Joystick1Button13, EGamePadButton.ButtonB},
        {KeyCode.Joystick1Button15, EGamePadButton.ButtonX},
        {KeyCode.Joystick1Button12, EGamePadButton.ButtonY},
        {KeyCode.Joystick1Button8, EGamePadButton.ButtonL1},
        {KeyCode.Joystick1Button9, EGamePadButton.ButtonR1},
        {KeyCode.Joystick1Button10, EGamePadButton.ButtonL2},
        {KeyCode.Joystick1Button11, EGamePadButton.ButtonR2},
        {KeyCode.Joystick1Button0, EGamePadButton.ButtonStart},
        {KeyCode.Joystick1Button6, EGamePadButton.DPadUp},
        {KeyCode.Joystick1Button7, EGamePadButton.DPadDown},
        {KeyCode.Joystick1Button4, EGamePadButton.DPadLeft},
        {KeyCode.Joystick1Button5, EGamePadButton.DPadRight}
    };

    private Dictionary<KeyCode, EGamePadButton> m_vGamePadButtonsDictionary_Android = new Dictionary<KeyCode, EGamePadButton>
    {  
// Android
        {KeyCode.Joystick1Button0, EGamePadButton.ButtonA},
        {KeyCode.Joystick1Button1, EGamePadButton.ButtonB},
        {KeyCode.Joystick1Button2, EGamePadButton.ButtonX},
        {KeyCode.Joystick1Button3, EGamePadButton.ButtonY},
        {KeyCode.Joystick1Button4, EGamePadButton.ButtonL1},
        {KeyCode.Joystick1Button5, EGamePadButton.ButtonR1},
        {KeyCode.Joystick1Button6, EGamePadButton.ButtonL2},
        {KeyCode.Joystick1Button7, EGamePadButton.ButtonR2},
        {KeyCode.Joystick1Button10, EGamePadButton.ButtonStart},
        {KeyCode.Joystick1Button11, EGamePadButton.ButtonSelect},
        {KeyCode.Joystick1Button15, EGamePadButton.DPadUp},
        {KeyCode.Joystick1Button16, EGamePadButton.DPadDown},
        {KeyCode.Joystick1Button17, EGamePadButton.DPadLeft},
        {KeyCode.Joystick1Button18, EGamePadButton.DPadRight}
    };

    private Dictionary<KeyCode, EGamePadButton> m_vGamePadButtonsDictionary_AndroidMoga = new Dictionary<KeyCode, EGamePadButton>
    {  
// Android Moga
        {KeyCode.Joystick1Button14, EGamePadButton.ButtonA},
        {KeyCode.Joystick1Button13, EGamePadButton.ButtonB},
        {KeyCode.Joystick1Button15, EGamePadButton.ButtonX},
        {KeyCode.Joystick1Button12, EGamePadButton.ButtonY},
        {KeyCode.Joystick1Button8, EGamePadButton.ButtonL1},
        {KeyCode.Joystick1Button9, EGamePadButton.ButtonR1},
        {KeyCode.Joystick1Button1,  EGamePadButton.ButtonSelect},
        {KeyCode.Joystick1Button0,  EGamePadButton.ButtonStart},
        {KeyCode.Joystick1Button2, EGamePadButton.ButtonL3},
        {KeyCode.Joystick1Button3, EGamePadButton.ButtonR3},
        {KeyCode.Joystick1Button10,  EGamePadButton.ButtonL2},
        {KeyCode.Joystick1Button11,  EGamePadButton.ButtonR2},
        {KeyCode.Joystick1Button6, EGamePadButton.DPadUp},
        {KeyCode.Joystick1Button7, EGamePadButton.DPadDown},
        {KeyCode.Joystick1Button4, EGamePadButton.DPadLeft},
        {KeyCode.Joystick1Button5, EGamePadButton.DPadRight}
    };

    /// <summary>
    /// Rotation applied by calibratedAcceleration. It stays identity until CalibrateAccelerometr
    /// runs, so calibrated and raw readings match before that.
    /// </summary>
    public static Quaternion m_vCalibrationQuaternion = Quaternion.identity;

    void Awake()
    {
        // Without multi-touch Unity reports only one touch, so the per-finger loop in Update would
        // never see a second finger.
        Input.multiTouchEnabled = true;

        // A static mapping already set by an earlier instance is kept, so a later instance does
        // not overwrite it.
        if (null == m_vGamePadButtonsDictionary)
        {
            m_vGamePadButtonsDictionary = m_vGamePadButtonsDictionary_Default;
        }
    }

    void Start()
    {
        // Cached here so the first Update does not report a rotation that never happened.
        m_eCurrentScreenOrientation = Screen.orientation;
    }

    /// <summary>
    /// Turns an analog axis into edge events for a pair of D-pad buttons. Past +0.5 the state is 1,
    /// past -0.5 it is -1, otherwise 0, and nothing fires unless that state changes. Moving from
    /// 0.7 to -0.8 in one frame releases ePositive and then presses eNegative; moving from 0.7 to
    /// 0.3 only releases ePositive.
    /// </summary>
    void UpdateDPad(float fAxis, ref int nDirection, EGamePadButton ePositive, EGamePadButton eNegative)
    {
        int nNewDirection = fAxis > 0.5f ? 1 : (fAxis < -0.5f ? -1 : 0);
        if (nNewDirection == nDirection) return;
        // The old direction is released before the new one is pressed, so listeners never see both
        // buttons of a pair down.
        if (nDirection != 0 && null != EventGamePadButtonReleased) EventGamePadButtonReleased(nDirection > 0 ? ePositive : eNegative);
        nDirection = nNewDirection;
        if (nDirection != 0 && null != EventGamePadButtonPressed) EventGamePadButtonPressed(nDirection > 0 ? ePositive : eNegative);
    }

    void Update()
    {
        // Checked before the IsActive gate, so rotations are reported even while input is
        // inactive.
        if (m_eCurrentScreenOrientation != Screen.orientation)
        {
            m_eCurrentScreenOrientation = Screen.orientation;

            if (null != EventScreenRotated)
            {
                EventScreenRotated(m_eCurrentScreenOrientation);
            }
        }

        if (false == m_bIsActive)
        {   
            
            // Down and up are exclusive branches, so a mouse press that starts and ends in the
            // same frame raises only the skip press.
            if (Input.GetMouseButtonDown(0))
            {
                if(null != EventSkipPressed)
                {
                    EventSkipPressed(true);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (null != EventSkipReleased)
                {
                    EventSkipReleased();
                }
            }

            // Every KeyCode mapped to ButtonA raises the skip events. All other pad buttons are
            // ignored while inactive.
            foreach (var kvp in m_vGamePadButtonsDictionary)
            {
                KeyCode button = kvp.Key;
                EGamePadButton padKey = kvp.Value;
                if (padKey == EGamePadButton.ButtonA)
                {
                    if (Input.GetKeyDown(button))
                    {
                        if (null != EventSkipPressed)
                        {
                            EventSkipPressed(false);
                        }
                    }
                    else if (Input.GetKeyUp(button))
                    {
                        if (null != EventSkipReleased)
                        {
                            EventSkipReleased();
                        }
                    }
                }
            }

            // Returning here skips Escape, pad, axis and touch handling, so no press times are
            // recorded while inactive.
            return;
        }

        if (GetKeyDown(KeyCode.Escape))
        {
            // The dialog manager hears Back first. The static event fires afterwards whatever the
            // dialog did.
            if(_DialogManager)
            {
                _DialogManager.EvKeyBackPressed();
            }

            if(null != EventBtnBackPressed)
            {
                EventBtnBackPressed();
            }
        }

        // Each mapped key is checked for both edges independently, so a tap that begins and ends
        // in one frame raises both a press and a release.
        foreach (var kvp in m_vGamePadButtonsDictionary)
        {
            if (Input.GetKeyDown(kvp.Key) && null != EventGamePadButtonPressed) EventGamePadButtonPressed(kvp.Value);
            if (Input.GetKeyUp(kvp.Key) && null != EventGamePadButtonReleased) EventGamePadButtonReleased(kvp.Value);
        }
        float fAxisHorizontal = Input.GetAxis("Horizontal"), fAxisVertical = Input.GetAxis("Vertical");
        // The third argument is true when either axis is non-zero, which tells listeners whether
        // the stick is off center.
        if (null != EventAxisUpdated) EventAxisUpdated(fAxisHorizontal, fAxisVertical, fAxisHorizontal != 0f || fAxisVertical != 0f);
        // The pad's D-pad comes as the axes (the default mapping has no D-pad buttons): a push past half
        // way presses the D-pad button of its side once, and its return releases it.
        UpdateDPad(fAxisHorizontal, ref m_nGamePadHorizontalDirection, EGamePadButton.DPadRight, EGamePadButton.DPadLeft);
        UpdateDPad(fAxisVertical, ref m_nGamePadVerticalDirection, EGamePadButton.DPadUp, EGamePadButton.DPadDown);

        // The loop value is a touch index, not a finger ID; UpdatedTouch converts it with
        // GetTouchID.
        for(int i = 0; i < Input.touchCount; ++i)
        {
            UpdatedTouch(i);
        }

        // The mouse is polled only when there are no touches, so a press is not reported both as a
        // touch and as a click where Unity mirrors touches to the mouse.
        if (Input.touchCount == 0)
        {
            UpdatedTouch(m_nPenTouchID);
        }
    }

    /// <summary>
    /// Finishes a touch by finger ID. It decides the click from the stored press time, tells the
    /// dialog manager, raises the click event and then the up event, and resets the stored time. A
    /// press at 10.00 released at 10.15 gives 0.15, which is a click.
    /// </summary>
    void OnTouchUp(int nTouchID, Vector3 vTouchPosition)
    {
        bool bClicked = (Time.time - GetTouchPressedTime(nTouchID) <= TIME_CLICK);
        if (_DialogManager)
        {
            _DialogManager.EvMouseButtonUp(nTouchID, vTouchPosition, bClicked);
        }

        if (null != EventTouchClicked)
        {
            if (bClicked)
            {
                EventTouchClicked (nTouchID);
            }
        }

        if (null != EventTouchUp)
        {
            EventTouchUp(nTouchID);
        }

        // Resetting to -1 means a later release with no new press measures from -1, for example 5
        // - (-1) = 6 seconds, so it never counts as a click.
        ResetTouchPressedTime(nTouchID);
    }

    /// <summary>
    /// Looks up a touch by finger ID. Any ID with no current touch, including the mouse's 100,
    /// falls back to the mouse position.
    /// </summary>
    public static Vector3 GetPosition(int nID)
    {
        for (int i = 0; i < Input.touchCount; ++i)
        {
            if (GetTouchID(i) == nID)
            {
                return GetTouchPositionByIndex(i);
            }
        }
        return Input.mousePosition;
    }
//================================================================
#region EventHandlers
    void UpdatedTouch(int nTouchID)
    {
        // The argument is a touch index, or 100 for the mouse. Exactly one branch runs per frame,
        // checked in the order down, up, held.
        if (GetTouchDownByIndex(nTouchID))
        {
            SetTouchPressedTime(GetTouchID(nTouchID), Time.time);
            // The press time is stored first, so the release can still be timed. If the dialog
            // manager returns true from EvMouseButtonDown it consumes the press, and
            // EventTouchDown is skipped.
            if (!_DialogManager
                || !_DialogManager.EvMouseButtonDown(GetTouchID(nTouchID), GetTouchPositionByIndex(nTouchID)))
            {
                if (null != EventTouchDown)
                {
                    EventTouchDown(GetTouchID(nTouchID));
                }
            }
        } 
        else if (GetTouchUpByIndex(nTouchID))
        {
            // A release cannot be consumed: the dialog manager, the click event and the up event
            // all get it.
            OnTouchUp(GetTouchID(nTouchID), GetTouchPositionByIndex(nTouchID));
        } 
        else if (GetTouchPressedByIndex(nTouchID))
        {
            // Held touches, whether moving or still, go to the dialog manager and to
            // EventTouchPressed every frame.
            if (_DialogManager)
            {
                _DialogManager.EvMouseButton(GetTouchID(nTouchID), GetTouchPositionByIndex(nTouchID));
            }

            if (null != EventTouchPressed)
            {
                EventTouchPressed (GetTouchID(nTouchID));
            }
        }
    }

#endregion
//================================================================
#region BasicInputSystem
    public static bool GetMouseButtonDown(int nID)
    {
        // Takes a finger ID and scans only real touches. It returns false when inactive or when no
        // touch has that ID.
        if (IsActive)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                if (GetTouchID(i) == nID)
                {
                    return GetTouchDownByIndex(i);
                }
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Same lookup as GetMouseButtonDown, but true while the touch is held (Stationary or Moved).
    /// </summary>
    public static bool GetMouseButton(int nID)
    {
        if (IsActive)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                if (GetTouchID(i) == nID)
                {
                    return GetTouchPressedByIndex(i);
                }
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Same lookup again, but true on the frame the touch ends or is canceled.
    /// </summary>
    public static bool GetMouseButtonUp(int nID)
    {
        if (IsActive)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                if (GetTouchID(i) == nID)
                {
                    return GetTouchUpByIndex(i);
                }
            }
            return false;
        }
        return false;
    }

    public static bool GetKeyUp(KeyCode key)
    {
        // Key wrappers gated by IsActive, so callers see no keys while input is inactive.
        return IsActive && Input.GetKeyUp(key);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return IsActive && Input.GetKeyDown(key);
    }

    public static bool GetKey(KeyCode key)
    {
        return IsActive && Input.GetKey(key);
    }

    public static Vector3 DeltaPosition(int nIndex)
    {
        // Passes a touch index straight to Input.GetTouch; there is no mouse case here.
        return Input.GetTouch(nIndex).deltaPosition;
    }


    public static bool Moved (int nID)
    {
        // The argument is passed on as a touch index, with 100 meaning the mouse. For the mouse,
        // the Moved phase is true whenever button 0 is held.
        return GetTouchPhaseByIndex(nID, TouchPhase.Moved);
    }
#endregion
//================================================================
#region TouchAPI
    void SetTouchPressedTime(int nTouchID, float fTime)
    {
        // Adds or overwrites, so a finger ID reused by a later touch simply gets the new time.
        if (m_vTimeButtonPressed.ContainsKey(nTouchID))
        {
            m_vTimeButtonPressed[nTouchID] = fTime;
        }
        else
        {
            m_vTimeButtonPressed.Add(nTouchID, fTime);
        }
    }

    float GetTouchPressedTime(int nTouchID)
    {
        if (m_vTimeButtonPressed.ContainsKey(nTouchID))
        {
            return m_vTimeButtonPressed[nTouchID];
        }
        // An ID that was never pressed reads as time 0.
        return 0f;
    }

    void ResetTouchPressedTime(int nTouchID)
    {
        if (m_vTimeButtonPressed.ContainsKey(nTouchID))
        {
            // The key is kept with -1 rather than removed, so the table holds one entry per
            // distinct finger ID.
            m_vTimeButtonPressed[nTouchID] = -1;
        }
    }

    /// <summary>
    /// The ByIndex helpers index Input.touches directly, so any index outside 0 to touchCount-1,
    /// other than 100, throws. The ByID helpers search by finger ID and return false or zero when
    /// it is absent.
    /// </summary>
    public static bool GetTouchDownByIndex(int nTouchIndex)
    {
        if(nTouchIndex == m_nPenTouchID)
        {
            return Input.GetMouseButtonDown(0);
        }
        
        return (Input.touches[nTouchIndex].phase == TouchPhase.Began);
    }
    public static bool GetTouchDownByID(int nTouchID)
    {
        if(nTouchID == m_nPenTouchID)
        {
            return Input.GetMouseButtonDown(0);
        }

        int nTouchIndex = GetTouchIndex(nTouchID);
        if (nTouchIndex != -1)
        {
            return (Input.touches[nTouchIndex].phase == TouchPhase.Began);
        }
        return false;
    }

    public static bool GetTouchPressedByIndex(int nTouchIndex)
    {
        if(nTouchIndex == m_nPenTouchID)
        {
            return Input.GetMouseButton(0);
        }
        // Began is not counted as pressed, so a touch reads as held only from its second frame.
        return (Input.touches[nTouchIndex].phase == TouchPhase.Stationary
                || Input.touches[nTouchIndex].phase == TouchPhase.Moved);
    }

    public static bool GetTouchPressedByID(int nTouchID)
    {
        if (nTouchID == m_nPenTouchID)
        {
            return Input.GetMouseButton(0);
        }

        int nTouchIndex = GetTouchIndex(nTouchID);
        if (nTouchIndex != -1)
        {
            return (Input.touches[nTouchIndex].phase == TouchPhase.Stationary
            || Input.touches[nTouchIndex].phase == TouchPhase.Moved);
        }
        return false;
    }

    public static int touchCount
    {
        get
        {
            return Input.touchCount;
        }
    }

    public static int NumTouchPressed
    {
        get
        {
            // Counts only Stationary and Moved touches. Touches in their Began, Ended or Canceled
            // frame are left out, and so is the mouse. Three fingers with one just landing give 2.
            int nNumTouchPressed = 0;

            for (int i = 0; i < Input.touchCount; ++i)
            {
                if(Input.touches[i].phase == TouchPhase.Stationary
                    || Input.touches[i].phase == TouchPhase.Moved)
                {   
                    ++nNumTouchPressed;
                }
            }

            return nNumTouchPressed;
        }
    }

    public static bool GetTouchUpByIndex(int nTouchIndex)
    {
        if(nTouchIndex == m_nPenTouchID)
        {
            return Input.GetMouseButtonUp(0);
        }
        
        // Canceled counts as up, so interrupted touches still end through OnTouchUp.
        return (Input.touches[nTouchIndex].phase == TouchPhase.Ended || Input.touches[nTouchIndex].phase == TouchPhase.Canceled);
    }

    public static bool GetTouchUpByID(int nTouchID)
    {
        if(nTouchID == m_nPenTouchID)
        {
            return Input.GetMouseButtonUp(0);
        }

        int nTouchIndex = GetTouchIndex(nTouchID);
        if (nTouchIndex != -1)
        {
            return (Input.touches[nTouchIndex].phase == TouchPhase.Ended || Input.touches[nTouchIndex].phase == TouchPhase.Canceled);
        }
        return false;
    }

    public static   bool GetTouchPhaseByIndex(int nTouchIndex, TouchPhase cPase)
    {
        if(nTouchIndex == m_nPenTouchID)
        {
            bool bReturn = false;

            // Mouse phases are approximated from button 0: down for Began, up for Ended or
            // Canceled, held for both Moved and Stationary. Any other phase gives false.
            switch (cPase)
            {
            case TouchPhase.Began:
                {
                    bReturn = Input.GetMouseButtonDown(0);
                }
                break;
            case TouchPhase.Ended:
            case TouchPhase.Canceled:
                {
                    bReturn = Input.GetMouseButtonUp(0);
                }
                break;
            case TouchPhase.Moved:
            case TouchPhase.Stationary:
                {
                    bReturn = Input.GetMouseButton(0);
                }
                break;
            }
            return bReturn;
        }
        
        return (Input.touches[nTouchIndex].phase == cPase);
    }

    public static bool GetTouchPhaseByID(int nTouchID, TouchPhase cPase)
    {
        if(nTouchID == m_nPenTouchID)
        {
            bool bReturn = false;
            
            // Same mouse phase mapping as GetTouchPhaseByIndex.
            switch (cPase)
            {
            case TouchPhase.Began:
                {
                    bReturn = Input.GetMouseButtonDown(0);
                }
                break;
            case TouchPhase.Ended:
            case TouchPhase.Canceled:
                {
                    bReturn = Input.GetMouseButtonUp(0);
                }
                break;
            case TouchPhase.Moved:
            case TouchPhase.Stationary:
                {
                    bReturn = Input.GetMouseButton(0);
                }
                break;
            }
            return bReturn;
        }

        int nTouchIndex = GetTouchIndex(nTouchID);
        if (nTouchIndex != -1)
        {
            return (Input.touches[nTouchIndex].phase == cPase);
        }
        return false;
    }

    public static   Vector3 GetTouchPositionByIndex(int nTouchIndex)
    {
        if(nTouchIndex == m_nPenTouchID)
        {
            return Input.mousePosition;
        }

        return Input.touches[nTouchIndex].position;
    }

    public static   Vector3 GetTouchPositionByID(int nTouchID)
    {
        if(nTouchID == m_nPenTouchID)
        {
            return Input.mousePosition;
        }
        
        int nTouchIndex = GetTouchIndex(nTouchID);
        if (nTouchIndex != -1)
        {
            return Input.touches[nTouchIndex].position;
        }
        // An unknown ID gives Vector3.zero here, unlike GetPosition, which falls back to the
        // mouse.
        return Vector3.zero;
    }

    public static   int GetTouchID(int nTouchIndex)
    {
        if(nTouchIndex == m_nPenTouchID)
        {
            return m_nPenTouchID;
        }
        
        // A Unity finger ID stays fixed for the life of a touch, while indices shift as other
        // touches end, which is why press times are keyed by ID.
        return Input.touches[nTouchIndex].fingerId;
    }

    public static   int GetTouchIndex(int nTouchID)
    {
        for (int i = 0; i < Input.touchCount; ++i)
        {
            if (Input.touches[i].fingerId == nTouchID)
            {
                return i;
            }
        }
        // Returns -1 when no touch has this finger ID; the ByID callers check for it before
        // indexing.
        return -1;
    }
#endregion
//================================================================
#region Accelerometer
public static void CalibrateAccelerometr()
{
    // Stores the current tilt as the reference for every later calibratedAcceleration read.
    m_vCalibrationQuaternion = GetCalibrateAccelerometer();
}

public static Quaternion GetCalibrateAccelerometer()
{
    // This rotation takes (0,0,-1) onto the current reading, so its inverse maps that reading back
    // onto (0,0,-1). Calibrate while reading (0,-1,0), and the device held the same way later
    // reports about (0,0,-1).
    Quaternion qFromTo = Quaternion.FromToRotation(new Vector3(0, 0, -1), Input.acceleration);
    return Quaternion.Inverse(qFromTo);
}

public static Vector3 acceleration
{
    get{ return Input.acceleration;}
}

public static Vector3 calibratedAcceleration
{
    get{ return GetFixAcceleration(Input.acceleration, m_vCalibrationQuaternion); }
}

public static Vector3 GetFixAcceleration(Vector3 acceleration, Quaternion calibrationQuaternion) 
{
    // Only rotates, so the vector's length, the total acceleration, is unchanged.
    return calibrationQuaternion * acceleration;
}
#endregion
//================================================================
#region GamePad
    public static bool GamePadConnected
    {
        get
        {
            return m_bGamePadConnected;
        }
    }

#endregion
//================================================================
    #region Debug 
    [Conditional("ENABLE_LOGS")]
    static void Log (string log)
    {
        // The Conditional attribute removes calls to Log unless ENABLE_LOGS is defined, so the
        // message string is not even built otherwise.
        UnityEngine.Debug.Log ("GameInput: " + log);
    }
    #endregion
}
