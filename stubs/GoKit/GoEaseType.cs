// Stand-in for the GoKit tween library, GoEaseType: the easing of a tween (Linear is the default).
/// <summary>How a tween eases from start to end.</summary>
public enum GoEaseType
{
	Linear,
	SineOut
}
