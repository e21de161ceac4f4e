/*
 * Pad handler for the tournament leaderboard view. Left/L1 and right/R1 raise
 * EventSwitchLeaderboard for the previous or next board, while up and down move focus through this
 * component's own pad data.
 */
using System;
using UnityEngine;

public class GamePadTournamentMover : TDialogComponent
{	
	/// <summary>
	/// The argument is true for the next leaderboard and false for the previous one.
	/// </summary>
	public event Action<bool> EventSwitchLeaderboard;

	//----------------------------------------------------------
	private void Awake () 
	{
		IsSelected = false; //always set to false ..
	}
	
	//----------------------------------------------------------
	public override void EvGamePadButtonPressed(GameInput.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
	{		
		switch (eButton)
		{
			case GameInput.EGamePadButton.DPadLeft: 
			case GameInput.EGamePadButton.ButtonL1: //previous leaderboard
				SwitchToNextLeaderboard(false); 
				break; 

			case GameInput.EGamePadButton.DPadRight: 
			case GameInput.EGamePadButton.ButtonR1: //next leaderboard
				SwitchToNextLeaderboard(true); 
				break; 

			case GameInput.EGamePadButton.DPadUp: 
				SetNextComponent(_PadData._OnPressedUp); 
				break; 

			case GameInput.EGamePadButton.DPadDown: 
				SetNextComponent(_PadData._OnPressedDown); 
				break; 
		}
	} 

	//----------------------------------------------------------
	private void SwitchToNextLeaderboard(bool bNext)
	{
		// With no subscriber the press is dropped.
		if (EventSwitchLeaderboard != null)
		{
			EventSwitchLeaderboard(bNext);
		}
	} 
}
