/*
 * Turns gamepad left and right into actions on two chosen components. D-pad left or L1 raises
 * EventPerformAction for _LeftComponent, D-pad right or R1 raises it for _RightComponent, and
 * D-pad up and down move selection through _PadData; other buttons are ignored.
 */
using UnityEngine;
using System;

public class GamePadGUIBtnLeftRight : TDialogComponent
{
    public event Action<TDialogComponent, int, Camera>  EventPerformAction;
    public TDialogComponent             _LeftComponent;
    public TDialogComponent             _RightComponent;
 
    void Awake()
    {
        IsSelected = false;
    }

    public override void EvGamePadButtonPressed(GameInput.EGamePadButton eButton, 
        Action<TDialogComponent, int, Camera> performAction)
    {
        switch (eButton)
        {
        case GameInput.EGamePadButton.DPadLeft:
        case GameInput.EGamePadButton.ButtonL1:
            {
                PerformAction(_LeftComponent);
                break;
            }

        case GameInput.EGamePadButton.DPadRight:
        case GameInput.EGamePadButton.ButtonR1:
            {
                PerformAction(_RightComponent);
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
        }
    }

    void PerformAction(TDialogComponent coDialogComponent)
    {
        if (null != EventPerformAction)
        {
            // The other two arguments are fixed at -1 and null here, and nothing fires when the
            // event has no subscribers.
            EventPerformAction(coDialogComponent, -1, null);
        }
    }
}
