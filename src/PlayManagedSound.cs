/*
 * On start, asks the shared SfxManager to play the assigned prefab if autoplay is set.
 */
using UnityEngine;

public class PlayManagedSound : MonoBehaviour {
	
	public GameObject	_SfxPrefab;
	public bool			_Autoplay = true;
	
	
	void Start() {
		if(_Autoplay) {
			TSingleton<SfxManager>.singleton.Play(_SfxPrefab);
		}
	}
}
