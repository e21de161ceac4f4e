using UnityEngine;
using System.Collections;

/// <summary>
/// Fades the object's AudioSource: after fDelay seconds its volume goes over fTime seconds to the
/// target level times the sfx volume of GameSettings. A new fade replaces a running one.
/// </summary>
public class SfxFade : MonoBehaviour
{
	public void Fade(float fTargetVolume, float fTime, float fDelay)
	{
		StopAllCoroutines();
		StartCoroutine(FadeVolume(fTargetVolume, fTime, fDelay));
	}

	private IEnumerator FadeVolume(float fTargetVolume, float fTime, float fDelay)
	{
		if (fDelay > 0f)
		{
			yield return new WaitForSeconds(fDelay);
		}

		float fFrom = audio.volume;
		float fPassed = 0f;

		while (fPassed < fTime)
		{
			fPassed += Time.deltaTime;
			audio.volume = Mathf.Lerp(fFrom, fTargetVolume * GameSettings.SfxVolume, fPassed / fTime);
			yield return null;
		}

		audio.volume = fTargetVolume * GameSettings.SfxVolume;
	}
}
