/// <summary>
/// How the water is drawn: a plain surface or the detailed one with refraction.
/// </summary>
public enum WaterRenderMode
{
	Simple = 0,
	Detailed
}
