// Stand-in for the GoKit tween library, GoTweenConfig: what a tween changes (float properties by
// name and their end values), its delay, ease and onComplete handler, set by chained calls.
using System;
using System.Collections.Generic;

/// <summary>The settings of a tween.</summary>
public class GoTweenConfig
{
	internal readonly List<KeyValuePair<string, float>> m_vFloatProps = new List<KeyValuePair<string, float>>();
	internal float m_fDelay;
	internal GoEaseType m_eEaseType = GoEaseType.Linear;
	internal Action<AbstractGoTween> m_OnComplete;

	/// <summary>Tweens the float property of this name to endValue.</summary>
	public GoTweenConfig floatProp(string propertyName, float endValue)
	{
		m_vFloatProps.Add(new KeyValuePair<string, float>(propertyName, endValue));
		return this;
	}

	/// <summary>Seconds to wait before the tween starts.</summary>
	public GoTweenConfig setDelay(float seconds)
	{
		m_fDelay = seconds;
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		m_eEaseType = easeType;
		return this;
	}

	/// <summary>Called with the tween when it ends.</summary>
	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		m_OnComplete = onComplete;
		return this;
	}
}
