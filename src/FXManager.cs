using UnityEngine;

/// <summary>
/// Spawns the hit effects by index, each removed after _HitFxLifeTime seconds, and switches effect
/// objects on and off.
/// </summary>
public class FXManager : TSingleton<FXManager>
{
	public GameObject[]	_HitFxPrefabs;
	public float		_HitFxLifeTime = 1f;

	public void HitFX(int nIndex, Vector3 vPosition)
	{
		if (nIndex >= 0 && nIndex < _HitFxPrefabs.Length && _HitFxPrefabs[nIndex] != null)
		{
			GameObject go = (GameObject)Instantiate(_HitFxPrefabs[nIndex], vPosition, Quaternion.identity);
			Destroy(go, _HitFxLifeTime);
		}
	}

	public static void SetFxEnabled(bool bEnabled, GameObject goFx)
	{
		if (goFx != null)
		{
			goFx.SetActive(bEnabled);
		}
	}
}
