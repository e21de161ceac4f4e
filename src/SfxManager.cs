using UnityEngine;

/// <summary>
/// Plays sound prefabs: each Play makes a copy of the prefab, plays its AudioSource at the given
/// volume times the sfx volume of GameSettings and at the given pitch, and removes the copy when
/// the clip has played.
/// </summary>
public class SfxManager : TSingleton<SfxManager>
{
	public void Play(GameObject goSfxPrefab)
	{
		Play(goSfxPrefab, 1f, 1f);
	}

	/// <summary>
	/// Volume and pitch scale the prefab's own.
	/// </summary>
	public void Play(GameObject goSfxPrefab, float fVolume, float fPitch)
	{
		GameObject goSfx = (GameObject)Instantiate(goSfxPrefab);
		AudioSource sfx = goSfx.GetComponent<AudioSource>();

		float fLength = 0f;
		if (sfx != null)
		{
			sfx.volume	*= fVolume * GameSettings.SfxVolume;
			sfx.pitch	*= fPitch;
			sfx.Play();

			if (sfx.clip != null)
			{
				fLength = sfx.clip.length / Mathf.Max(Mathf.Abs(sfx.pitch), 0.01f);
			}
		}

		Destroy(goSfx, fLength);
	}
}
