// Stand-in for the Prime31 Facebook plugin, FacebookSessionDefaultAudience: who sees what the game
// publishes.
namespace Prime31
{
	/// <summary>The audience of published posts.</summary>
	public enum FacebookSessionDefaultAudience
	{
		Everyone
	}
}
