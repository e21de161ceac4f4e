// Stand-in for the GoKit tween library, Go: Go.to starts a tween of the target's named properties;
// the tweens advance in the frame loop by Time.deltaTime, from a hidden object made on demand that
// stays across levels (as GoKit's own Go object does). A tween whose target object is destroyed is
// dropped.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Starts tweens and runs them each frame.</summary>
public class Go : MonoBehaviour
{
	static Go ms_Instance;

	readonly List<GoTween> m_vTweens = new List<GoTween>();

	/// <summary>Tweens the target's properties named in the config to their end values over duration seconds.</summary>
	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		if (!ms_Instance)
		{
			GameObject go = new GameObject("GoKit");
			go.hideFlags = HideFlags.HideInHierarchy;
			DontDestroyOnLoad(go);
			ms_Instance = go.AddComponent<Go>();
		}
		ms_Instance.m_vTweens.Add(tween);
		return tween;
	}

	void Update()
	{
		foreach (GoTween tween in m_vTweens.ToArray())
		{
			Object targetObject = tween.Target as Object;
			if ((object)targetObject != null && !targetObject)
			{
				m_vTweens.Remove(tween);
			}
			else if (tween.Step(Time.deltaTime))
			{
				m_vTweens.Remove(tween);
			}
		}
	}
}
