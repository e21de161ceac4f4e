/*
 * Lets a dialog entry change difficulty with the gamepad. D-pad left and L1 raise
 * EventSwitchDifficulty with false, D-pad right and R1 raise it with true, and D-pad up and down
 * move selection to the components in _PadData; other buttons do nothing. Selecting the entry
 * during a tournament stage can pass selection on to the log-in buttons.
 */
using UnityEngine;
using System;

public class GamePadDifficultySwitcher : TDialogComponent
{   
    public event Action<bool>   EventSwitchDifficulty;
    public TDialogComponent[] _BtnLogIn;

    public override bool IsSelected 
    {
        get
        {return base.IsSelected;}
        set
        { 
            // After the base selection is stored, selecting this entry in a tournament stage while
            // IsLoggingIn is false passes selection on to _BtnLogIn.
            base.IsSelected = value;

            if (value
                && GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT
                && false == TSingleton<IDGameCenterWrapper>.singleton.IsLoggingIn)
            {
                SetNextComponent(_BtnLogIn);
            }
        }
    }

    void Awake()
    {
        // This goes through the overriding setter, but with false the log-in redirect cannot fire.
        IsSelected = false;
    }

    void SwitchToNextDifficulty(bool bNext)
    {
        if (null != EventSwitchDifficulty)
        {
            EventSwitchDifficulty(bNext);
        }
    }

    public override void EvGamePadButtonPressed(GameInput.EGamePadButton eButton, 
        Action<TDialogComponent, int, Camera> performAction)
    {
        switch (eButton)
        {
        case GameInput.EGamePadButton.DPadLeft:
            {
                SwitchToNextDifficulty(false);
                break;
            }

        case GameInput.EGamePadButton.DPadRight:
            {
                SwitchToNextDifficulty(true);
                break;
            }

        case GameInput.EGamePadButton.DPadUp:
            {
                SetNextComponent(_PadData._OnPressedUp);
                break;
            }

        case GameInput.EGamePadButton.DPadDown:
            {
                SetNextComponent(_PadData._OnPressedDown);
                break;
            }

        case GameInput.EGamePadButton.ButtonL1:
            {
                SwitchToNextDifficulty(false);
                break;
            }

        case GameInput.EGamePadButton.ButtonR1:
            {
                SwitchToNextDifficulty(true);
                break;
            }
        }
    }
}
