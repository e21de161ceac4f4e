/*
 * Plays random sound prefabs at random volume and pitch, re-invoking itself after random intervals
 * until the time budget is spent.
 */
using UnityEngine;

public class PlayRandomSounds : MonoBehaviour {
	
	public GameObject[]	_SfxPrefabs;
	
	public float		_TotalTime;
	public float		_MinInterval	= 0.5f;
	public float		_MaxInterval	= 1f;
	public float		_MinVolume		= 1f;
	public float		_MaxVolume		= 1f;
	public float		_MinPitch		= 1f;
	public float		_MaxPitch		= 1f;
	
	public bool			_Autoplay		= true;
	
	void Start() {
		if(_Autoplay && _TotalTime>0f) {
			PlayRandomSound();
		}
	}
	
	void PlayRandomSound() {
		// The integer Random.Range excludes its upper bound, so any array index can be chosen.
		TSingleton<SfxManager>.singleton.Play(_SfxPrefabs[Random.Range(0,_SfxPrefabs.Length)],Random.Range(_MinVolume,_MaxVolume),Random.Range(_MinPitch,_MaxPitch));
		if(_TotalTime > 0f) {
			float interval = Random.Range(_MinInterval,_MaxInterval);
			Invoke ("PlayRandomSound",interval);
			// The budget is reduced only after scheduling, so the last sound can fall past it: 1
			// left, gaps 0.8 and 0.7, three sounds play.
			_TotalTime -= interval;
		}
	}
}
