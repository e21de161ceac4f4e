// Stand-in for the Prime31 Play Game Services plugin, GPGLeaderboardTimeScope: the time span of a
// leaderboard.
namespace Prime31
{
	/// <summary>The time span of a leaderboard's scores.</summary>
	public enum GPGLeaderboardTimeScope
	{
		AllTime
	}
}
