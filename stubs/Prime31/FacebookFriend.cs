// Stand-in for the Prime31 Facebook plugin, FacebookFriend: one friend of the user.
namespace Prime31
{
	/// <summary>A friend: id and name.</summary>
	public class FacebookFriend
	{
		public string id;
		public string name;
	}
}
