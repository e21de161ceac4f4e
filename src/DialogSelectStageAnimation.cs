using UnityEngine;

/// <summary>
/// The stage select's intro animation; _BtnCaptureInputFromStages is the invisible button laid
/// over the stage map, shown to keep touches off the stages while a start is held.
/// </summary>
public class DialogSelectStageAnimation : MonoBehaviour
{
	public TButton _BtnCaptureInputFromStages;
}
