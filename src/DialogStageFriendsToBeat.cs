using UnityEngine;

/// <summary>
/// The summary's panel of friends to beat; the summary only holds a reference to it.
/// </summary>
public class DialogStageFriendsToBeat : MonoBehaviour
{
}
