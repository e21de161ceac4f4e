using UnityEngine;

/// <summary>
/// Base of the managers a scene may hold or not: the first instance to Awake is the singleton and
/// stays across levels; later ones destroy their own GameObject. Unlike TSingleton nothing is
/// created on demand, so the singleton is null while no scene holds one.
/// </summary>
public class TSceneSingleton<T> : MonoBehaviour
	where T : TSceneSingleton<T>
{
	public static T singleton;

	protected virtual void Awake()
	{
		if (singleton != null && singleton != this)
		{
			Destroy(gameObject);
			return;
		}

		singleton = (T)this;
		DontDestroyOnLoad(gameObject);
	}

	protected virtual void OnDestroy()
	{
		if (singleton == this)
		{
			singleton = null;
		}
	}
}
