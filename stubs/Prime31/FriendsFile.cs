// Part of the stand-ins for the sign-in services (Play Game Services, Facebook): the friends (and
// the Play Games friends' scores) that a run gives them, as the services would hold them, read at each sign-in from
// the JSON file named by the environment variable STUB_FRIENDS (no file, no change), e.g.
// {"playgames": [{"leaderboard": "LEADERBOARD_ID_GLOBALHS", "id": "friend-ann", "name": "Ann", "score": 5000}],
//  "facebook": [{"id": "fb-bob", "name": "Bob"}]}
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Prime31
{
	internal static class FriendsFile
	{
		/// <summary>The service's friends in the file, or null when no file is named.</summary>
		public static List<JsonElement> Load(string sService)
		{
			string sPath = Environment.GetEnvironmentVariable("STUB_FRIENDS");
			if (string.IsNullOrEmpty(sPath))
			{
				return null;
			}
			List<JsonElement> vFriends = new List<JsonElement>();
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(sPath)))
			{
				JsonElement list;
				if (doc.RootElement.TryGetProperty(sService, out list))
				{
					foreach (JsonElement friend in list.EnumerateArray())
					{
						vFriends.Add(friend.Clone());
					}
				}
			}
			return vFriends;
		}
	}
}
