// Stand-in for the Prime31 Play Game Services plugin, GPGScore: one player's score on a leaderboard.
namespace Prime31
{
	/// <summary>A leaderboard entry.</summary>
	public class GPGScore
	{
		public string leaderboardId;
		public string playerId;
		public string displayName;
		public string avatarUrl;
		public long value;
		public int rank;
	}
}
