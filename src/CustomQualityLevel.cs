/// <summary>
/// The game's own quality levels, lowest first.
/// </summary>
public enum CustomQualityLevel
{
	VeryLow = 0,
	Low,
	Medium,
	High
}
