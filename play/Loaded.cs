using UnityEngine;

/// <summary>
/// The host's carrier for a serialized value: placed on an object, the loader fills _Value as a
/// scene fills a field of that type (placeholders for its object references). Levels takes the
/// value and removes the carrier at once.
/// </summary>
public class Loaded<T> : MonoBehaviour
{
	public T _Value;
}
