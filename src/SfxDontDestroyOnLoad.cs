/*
 * Keeps its object across scene loads and destroys it one second after _AuiodSource's clip length,
 * which must be assigned.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("PriraDex/SfxDontDestroyOnLoad")]
public class SfxDontDestroyOnLoad : MonoBehaviour 
{
	public AudioSource _AuiodSource;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		StartCoroutine(DestroySfx());
	}

	private IEnumerator DestroySfx()
	{
		yield return new WaitForSeconds(_AuiodSource.clip.length + 1);
		Destroy(gameObject);
	}
}
