// Stand-in for the Prime31 Facebook plugin, FacebookFriendsResult: the user's friends, as
// getFriends gives them.
using System.Collections.Generic;

namespace Prime31
{
	/// <summary>The user's friends.</summary>
	public class FacebookFriendsResult
	{
		public List<FacebookFriend> data;
	}
}
