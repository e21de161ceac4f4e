using UnityEngine;

/// <summary>
/// Base of the pressable buttons: the states a button with an availability (ButtonStartGame) can
/// be in.
/// </summary>
public class TButtonBase : TDialogComponent
{
	/// <summary>
	/// ACTIVE takes presses; NOT_AVAILABLE (e.g. an empty hangar) and DISABLED do not. The values
	/// 0 and 1 are cast from ints by DialogSelectStage.
	/// </summary>
	public enum EState
	{
		ACTIVE = 0,
		NOT_AVAILABLE,
		DISABLED
	}

	/// <summary>
	/// The same states under the names the gamepad controller reads them by.
	/// </summary>
	public static class EButtonState
	{
		public const EState BS_Normal = EState.ACTIVE;
	}
}
