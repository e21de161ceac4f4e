// Stand-in for the Unity engine (UnityEngine): the serialization attributes SerializeField (a private
// field is saved, cloned and filled like a public one) and HideInInspector.
using System;

namespace UnityEngine
{
	/// <summary>Makes a non-public field serialized (copied by Instantiate, filled by UnityHost.Place).</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	/// <summary>Hides a serialized field in the editor; it stays serialized.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}
}
