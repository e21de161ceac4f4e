/// <summary>
/// Stage difficulty; the int values index the difficulty columns of the save data (0 to 3).
/// </summary>
public enum EGameDifficulty
{
	Default = 0,
	Hard = 1,
	Insane = 2,
	Nightmare = 3
}
