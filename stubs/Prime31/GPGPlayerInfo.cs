// Stand-in for the Prime31 Play Game Services plugin, GPGPlayerInfo: a player's id, name and avatar.
namespace Prime31
{
	/// <summary>A Play Games player.</summary>
	public class GPGPlayerInfo
	{
		public string playerId;
		public string name;
		public string avatarUrl;
	}
}
