// Stand-in for the Prime31 Facebook plugin, FacebookMeResult: the signed-in user, as getMe gives it.
namespace Prime31
{
	/// <summary>The signed-in user.</summary>
	public class FacebookMeResult
	{
		public string id;
		public string name;
	}
}
