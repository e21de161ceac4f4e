/// <summary>
/// The player's achievements, held by the game service; a reset of the progress resets them there.
/// </summary>
public class AchievementsManager : TSingleton<AchievementsManager>
{
	public void Reset()
	{
		TSingleton<IDGameCenterWrapper>.singleton.ResetAchievements();
	}
}
