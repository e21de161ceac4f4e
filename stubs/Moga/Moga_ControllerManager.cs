// Stand-in for the Moga game controller plugin, Moga_ControllerManager: the game only declares a
// field of this type (GameInput) and never reads it, so nothing more is needed.
using UnityEngine;

/// <summary>The Moga controller's manager component.</summary>
public class Moga_ControllerManager : MonoBehaviour
{
}
