using System;

/// <summary>
/// What a difficulty changes: the scroll speed, the damage the enemies deal, the points and the
/// stars they give, as multipliers of the normal values.
/// </summary>
[Serializable]
public class DifficultyLevel
{
	public float scrollMultiplier	= 1f;
	public float damageMultiplier	= 1f;
	public float scoreMultiplier	= 1f;
	public float starsMultiplier	= 1f;

	public DifficultyLevel()
	{
	}

	public DifficultyLevel(float fScroll, float fDamage, float fScore, float fStars)
	{
		scrollMultiplier	= fScroll;
		damageMultiplier	= fDamage;
		scoreMultiplier		= fScore;
		starsMultiplier		= fStars;
	}
}
