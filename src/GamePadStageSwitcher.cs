/*
 * Turns pad presses on the stage-selection screen into stage switches. It finds the stage button
 * that matches the current selection in GameSettings and reads that button's pad-neighbour lists.
 * It then raises EventSwitchToStage with the first visible neighbour. When the stage button has no
 * neighbour up or down, those presses fall back to this component's own pad navigation.
 */
using System;
using UnityEngine;

public class GamePadStageSwitcher : TDialogComponent
{	
	/// <summary>
	/// Carries the stage button to switch to; it is raised only when a listener is attached.
	/// </summary>
	public event Action<TDialogComponent> EventSwitchToStage;

	//General Stuff
	public DialogSelectStage 		_DialogSelectStage; 

	//----------------------------------------------------------
	private void Awake () 
	{
		IsSelected = false; //always set to false ..
	}
	
	//----------------------------------------------------------
	public override void EvGamePadButtonPressed(GameInput.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
	{
		string	strCompName = GameSettings.SelectedStageName;

		// The button name is built from the stage number: stage 3 gives btnstage_3 when normal and
		// btnstage_b3 when bonus, while a tournament uses one fixed name. A stage type not listed
		// here ignores the press.
		switch (GameSettings.SelectedStageType)
		{
			case GameSettings.EStageType.NORMAL:
				MoveToNextStage("btnstage_" + GameSettings.SelectedStage, eButton);
				break; 

			case GameSettings.EStageType.BONUS:
				MoveToNextStage("btnstage_b" + GameSettings.SelectedStage, eButton);
				break; 

			case GameSettings.EStageType.TOURNAMENT:
				MoveToNextStage("btnstage_tournament", eButton);
				break; 
		}
	}

	//----------------------------------------------------------
	private void MoveToNextStage(string strComponentName, GameInput.EGamePadButton eButton)
	{
		TDialogComponent	coDC;

		coDC = _DialogSelectStage.GetDialogComponent(strComponentName);

		// A name with no matching component drops the press.
		if (coDC != null)
		{
			switch (eButton)
			{
				// L1 and R1 act like left and right. An empty neighbour list makes horizontal
				// presses do nothing.
				case GameInput.EGamePadButton.DPadLeft: 
				case GameInput.EGamePadButton.ButtonL1: 
				{
					if (coDC._PadData._OnPressedLeft.Length > 0)
					{
						MoveToStage(coDC._PadData._OnPressedLeft); 
					}
				}
				break; 

				case GameInput.EGamePadButton.DPadRight: 
				case GameInput.EGamePadButton.ButtonR1: 
				{
					if (coDC._PadData._OnPressedRight.Length > 0)
					{
						MoveToStage(coDC._PadData._OnPressedRight); 
					}
				}
				break; 

				case GameInput.EGamePadButton.DPadUp: 
				{	
					if (coDC._PadData._OnPressedUp.Length > 0)
					{
						MoveToStage(coDC._PadData._OnPressedUp); 
					}
					else
					{
						// With no stage neighbour, vertical presses leave stage selection and move
						// pad focus through this component's own _PadData, not the stage button's.
						SetNextComponent(_PadData._OnPressedUp); 
					}
				}
				break; 

				case GameInput.EGamePadButton.DPadDown: 
				{
					if (coDC._PadData._OnPressedDown.Length > 0)
					{
						MoveToStage(coDC._PadData._OnPressedDown); 
					}
					else
					{
						SetNextComponent(_PadData._OnPressedDown); 
					}
				}
				break; 
			}
		}
	} 

	//----------------------------------------------------------
	public void MoveToStage(TDialogComponent[] coDialogComponent)
	{
		// Candidates are tried in order and the first non-null visible one wins, so hidden entries
		// are skipped. Without a listener nothing is raised.
		for (int i = 0; i < coDialogComponent.Length; i++)
		{
			if (coDialogComponent[i] != null)
			{
				if (coDialogComponent[i].Visible && EventSwitchToStage != null)
				{					
					EventSwitchToStage(coDialogComponent[i]);
					break;
				}
			}
		}
	}
}
