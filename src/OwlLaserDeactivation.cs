/*
 * Cuts short a running boss laser: on Start it speeds up its clip fivefold, stops its FX sequencer
 * and fades out its sound if playing.
 */
using UnityEngine;

public class OwlLaserDeactivation : MonoBehaviour 
{
	public GameObject 	_Target;
	public string 		_AnimClipName;
	
	//--------------------------
	//--	MonoBehaviour funcs	--
	
	void Start()
	{
		Animation anim = _Target.animation;
		if(anim.isPlaying)
			anim[_AnimClipName].speed = 5;
		
		IDT_FxSequencer fxSequencer = _Target.GetComponent<IDT_FxSequencer>();
		fxSequencer.enabled = false;
		// Disabling the sequencer does not stop its pending Invoke calls, so they are cancelled as
		// well.
		fxSequencer.CancelInvoke();
		
		AudioSource audioSource = _Target.audio;
		if(audioSource.isPlaying)
		{
			_Target.GetComponent<SfxFade>().Fade(0f, 1f, .25f);
			_Target.GetComponent<IntroBossLaserFade>().enabled = false;
		}
	}
}
