/*
 * Runs a tutorial countdown from _Seconds, shown as mm:ss text and a progress ring. After 2 s,
 * _Info2 appears and the count can be skipped by clicking _SpeedUpBtn or any gamepad face button.
 * Both a timeout and a skip switch to _Info3. After 0.5 s, the button is deselected, the component
 * is disabled and EventCounterFinished fires. A skip also raises EventBtnSpeedUpPressed and asks
 * UpgradeManager to speed up "Shield". Both events are static, so listeners hear every instance.
 */
using System;
using UnityEngine;
using System.Collections;

public class TutorialDialogTimer : MonoBehaviour 
{
    #region Member Fields
    

    public TextMesh _TextMesh;
    public GameObject _Info1;
    public GameObject _Info2;
    public GameObject _Info3;
    

    public Renderer _ProgressRing;
    public TButton _SpeedUpBtn;
    public float _Seconds = 15f;
    public float _DelayEnableSpeedUpBlinkig = 2f;
    public GameObject _BlinkBtnSpeedUp;

    private float m_fSeconds;
    private float m_fDelayEnableSpeedUpBlinkig;
    #endregion

    #region Member Properties
    #endregion

    #region Public Events
    public static event Action EventCounterFinished;
    public static event Action EventBtnSpeedUpPressed;
    #endregion

    #region Unity
    void Awake()
    {
        m_fSeconds = _Seconds;
        m_fDelayEnableSpeedUpBlinkig = _DelayEnableSpeedUpBlinkig;
        _Info3.SetActive(false);
        _Info2.SetActive(false);
    }
    void OnDestroy() {
        // Removes the gamepad handler if the object is destroyed while subscribed.
        GameInput.EventGamePadButtonPressed -= EventGamePadButtonPressed;
    }
    void Start()
    {
        StartCoroutine(DelaysShowSpeedUp(2f));
    }
    void Update()
    {
        if (m_fSeconds > 0)
        {
            m_fSeconds -= Time.deltaTime;
            if (m_fSeconds <= 0f)
            {
                m_fSeconds = 0f;
                _Info1.SetActive(false);
                _Info2.SetActive(false);
                _Info3.SetActive(true);
                StartCoroutine(DelaysShowPressBack(0.5f));
            }
            // Rounded up, so 14.2 s left shows 00:15, and 00:00 appears only when the count ends.
            TimeSpan Timer = new TimeSpan(0, 0, Mathf.CeilToInt(m_fSeconds));
            _TextMesh.text = Timer.Minutes.ToString("D2") + ":" + Timer.Seconds.ToString("D2");
            // The offset moves from -0.5 at the start to 0.5 at the end. With _Seconds 15 and 7.5
            // left it is 0.
            _ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(0.5f - m_fSeconds / _Seconds, 0));

            CheckSpeedUpPressed();
        }
    }    

    #endregion
    #region IEnumerator
    private IEnumerator DelaysShowSpeedUp(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        // Removing before adding avoids a double subscription.
        GameInput.EventGamePadButtonPressed -= EventGamePadButtonPressed;
        GameInput.EventGamePadButtonPressed += EventGamePadButtonPressed;
        _Info2.SetActive(true);
    }
    #endregion
    #region Functions
    private IEnumerator DelaysShowPressBack(float fDelay)
    {
        // Unsubscribed as the count ends, so a face button in the delay cannot speed it up again.
        GameInput.EventGamePadButtonPressed -= EventGamePadButtonPressed;
        yield return new WaitForSeconds(fDelay);
        // Removed again in case DelaysShowSpeedUp subscribed during the wait.
        GameInput.EventGamePadButtonPressed -= EventGamePadButtonPressed;
        _SpeedUpBtn.IsSelected = false;
        // Disabling stops Update, so neither the count nor CheckSpeedUpPressed runs again.
        enabled = false;
        if (EventCounterFinished != null)
        {
            EventCounterFinished();
        }
    }
    private void CheckSpeedUpPressed()
    {
        if (_Info2.activeSelf && m_fSeconds > 0)
        {
            // The speed-up button starts blinking once _Info2 has been shown for
            // _DelayEnableSpeedUpBlinkig seconds.
            if (m_fDelayEnableSpeedUpBlinkig > 0)
            {
                m_fDelayEnableSpeedUpBlinkig -= Time.deltaTime;
                if (m_fDelayEnableSpeedUpBlinkig <= 0)
                {                    
                    _BlinkBtnSpeedUp.SetActive(true);
                }
            }
            if (Input.GetMouseButtonDown(0))
            {
                // The click is tested straight against the button's collider through the GUI
                // camera, not through TDialogComponent's touch handling.
                Ray oGUIRay = TSingleton<GUICamera>.singleton._GUICamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (_SpeedUpBtn._Collider.Raycast(oGUIRay, out hit, Mathf.Infinity))
                {
                    EvBtnSpeedUpPressed();
                }
            }
        }
    }    
    private void EvBtnSpeedUpPressed()
    {
        m_fSeconds = 0f;
        _Info1.SetActive(false);
        _Info2.SetActive(false);
        _Info3.SetActive(true);
        StartCoroutine(DelaysShowPressBack(0.5f));
        // With m_fSeconds at 0 this shows 00:00 and sets the ring to its end offset of 0.5.
        TimeSpan Timer = new TimeSpan(0, 0, Mathf.CeilToInt(m_fSeconds));
        _TextMesh.text = Timer.Minutes.ToString("D2") + ":" + Timer.Seconds.ToString("D2");
        _ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(0.5f - m_fSeconds / _Seconds, 0));

        if (EventBtnSpeedUpPressed != null)
        {
            EventBtnSpeedUpPressed();
        }
        TSingleton<UpgradeManager>.singleton.SpeedUpProduction("Shield");
    }
    #endregion

    #region Public Functions
    #endregion

    private void EventGamePadButtonPressed(GameInput.EGamePadButton ePadButton) {
        switch(ePadButton) {
            case GameInput.EGamePadButton.ButtonA:
            case GameInput.EGamePadButton.ButtonB:
            case GameInput.EGamePadButton.ButtonX:
            case GameInput.EGamePadButton.ButtonY:
                // Unsubscribed first so further face-button presses cannot trigger the skip again.
                GameInput.EventGamePadButtonPressed -= EventGamePadButtonPressed;
                EvBtnSpeedUpPressed();
                break;
        }
    }
}
