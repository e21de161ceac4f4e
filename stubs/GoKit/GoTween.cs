// Stand-in for the GoKit tween library, GoTween: tweens float properties of a target object, found
// by name through reflection, from their values when the tween starts to the config's end values.
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>A tween of a target's float properties.</summary>
public class GoTween : AbstractGoTween
{
	readonly object m_Target;
	readonly List<PropertyInfo> m_vProperties = new List<PropertyInfo>();
	readonly List<float> m_vEndValues = new List<float>();
	readonly List<float> m_vStartValues = new List<float>();

	internal GoTween(object target, float duration, GoTweenConfig config) : base(duration, config)
	{
		m_Target = target;
		foreach (KeyValuePair<string, float> prop in config.m_vFloatProps)
		{
			PropertyInfo property = target.GetType().GetProperty(prop.Key, BindingFlags.Instance | BindingFlags.Public);
			if (property == null || property.PropertyType != typeof(float) || !property.CanRead || !property.CanWrite)
			{
				throw new ArgumentException("GoTween: " + target.GetType().Name + " has no float property " + prop.Key);
			}
			m_vProperties.Add(property);
			m_vEndValues.Add(prop.Value);
		}
	}

	internal object Target
	{
		get { return m_Target; }
	}

	protected override void Begin()
	{
		foreach (PropertyInfo property in m_vProperties)
		{
			m_vStartValues.Add((float)property.GetValue(m_Target));
		}
	}

	protected override void Apply(float fEased)
	{
		for (int i = 0; i < m_vProperties.Count; i++)
		{
			m_vProperties[i].SetValue(m_Target, m_vStartValues[i] + (m_vEndValues[i] - m_vStartValues[i]) * fEased);
		}
	}
}
