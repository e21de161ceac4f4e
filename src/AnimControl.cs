using System;
using UnityEngine;

/// <summary>
/// Plays the clip _ClipName of the object's animation each time the object is switched on and
/// raises EventEndAnimation once it has finished. FastForward speeds the running clip up.
/// </summary>
public class AnimControl : MonoBehaviour
{
	public string _ClipName;

	public event Action EventEndAnimation;

	bool m_bPlaying = false;

	void OnEnable()
	{
		if(animation != null)
		{
			animation.Play(_ClipName);
		}
		m_bPlaying = true;
	}

	/// <summary>
	/// The clip plays fSpeed times faster.
	/// </summary>
	public void FastForward(float fSpeed)
	{
		if(animation != null)
		{
			animation[_ClipName].speed *= fSpeed;
		}
	}

	void Update()
	{
		if(m_bPlaying && (animation == null || !animation.isPlaying))
		{
			m_bPlaying = false;
			if(EventEndAnimation != null)
			{
				EventEndAnimation();
			}
		}
	}
}
