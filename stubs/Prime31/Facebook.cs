// Stand-in for the Prime31 Facebook plugin, Facebook (the Graph API client): answers for the one
// local player from memory. getMe gives the local player, getFriends the friends the host supplied
// through SetFriends (none by default). Graph requests: "me/scores" keeps (POST) and gives back
// (GET) the local player's score, "<app id>/scores" lists the kept scores, and the root path with an
// "ids" parameter gives the id and name of each known user. Callbacks run in the frame loop, after
// the call; without an open session they get an error.
using System;
using System.Collections.Generic;
using System.Globalization;
using Common;

namespace Prime31
{
	/// <summary>The Facebook Graph API client.</summary>
	public class Facebook
	{
		const string NO_SESSION = "An active access token must be used to query information about the current user.";

		static readonly Facebook ms_Instance = new Facebook();
		internal static readonly List<FacebookFriend> ms_vFriends = new List<FacebookFriend>();
		internal static readonly Dictionary<string, long> ms_vScores = new Dictionary<string, long>();

		public static Facebook instance
		{
			get { return ms_Instance; }
		}

		/// <summary>Host side: the user's friends that getFriends and the Graph requests know.</summary>
		public static void SetFriends(params FacebookFriend[] friends)
		{
			ms_vFriends.Clear();
			ms_vFriends.AddRange(friends);
		}

		public void getMe(Action<string, FacebookMeResult> completionHandler)
		{
			PluginDispatcher.Post(delegate
			{
				if (!FacebookAndroid.isSessionValid())
				{
					completionHandler(NO_SESSION, null);
					return;
				}
				FacebookMeResult me = new FacebookMeResult();
				me.id = FacebookAndroid.LOCAL_PLAYER_ID;
				me.name = FacebookAndroid.LOCAL_PLAYER_NAME;
				completionHandler(null, me);
			});
		}

		public void getFriends(Action<string, FacebookFriendsResult> completionHandler)
		{
			PluginDispatcher.Post(delegate
			{
				if (!FacebookAndroid.isSessionValid())
				{
					completionHandler(NO_SESSION, null);
					return;
				}
				FacebookFriendsResult result = new FacebookFriendsResult();
				result.data = new List<FacebookFriend>(ms_vFriends);
				completionHandler(null, result);
			});
		}

		public void graphRequest(string path, Action<string, object> completionHandler)
		{
			graphRequest(path, HTTPVerb.GET, null, completionHandler);
		}

		public void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler)
		{
			graphRequest(path, verb, null, completionHandler);
		}

		public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			PluginDispatcher.Post(delegate
			{
				string error = null;
				object result = null;
				if (!FacebookAndroid.isSessionValid())
				{
					error = NO_SESSION;
				}
				else
				{
					result = Answer(path.Trim('/'), verb, parameters, out error);
				}
				completionHandler(error, result);
			});
		}

		static object Answer(string path, HTTPVerb verb, Dictionary<string, object> parameters, out string error)
		{
			error = null;
			if (path == "me/scores" && verb == HTTPVerb.POST)
			{
				object score;
				long lScore;
				if (parameters == null || !parameters.TryGetValue("score", out score)
					|| !long.TryParse(Convert.ToString(score, CultureInfo.InvariantCulture), out lScore))
				{
					error = "(#100) Param score must be an integer";
					return null;
				}
				ms_vScores[FacebookAndroid.LOCAL_PLAYER_ID] = lScore;
				JsonObject success = new JsonObject();
				success["success"] = true;
				return success;
			}
			if (path.EndsWith("/scores") && verb == HTTPVerb.GET)
			{
				bool bOnlyMe = path == "me/scores";
				List<KeyValuePair<string, long>> vScores = new List<KeyValuePair<string, long>>(ms_vScores);
				vScores.Sort((a, b) => b.Value.CompareTo(a.Value));
				JsonArray data = new JsonArray();
				foreach (KeyValuePair<string, long> entry in vScores)
				{
					if (bOnlyMe && entry.Key != FacebookAndroid.LOCAL_PLAYER_ID)
					{
						continue;
					}
					JsonObject score = new JsonObject();
					score["user"] = User(entry.Key);
					score["score"] = entry.Value;
					data.Add(score);
				}
				JsonObject list = new JsonObject();
				list["data"] = data;
				return list;
			}
			if (path == string.Empty && verb == HTTPVerb.GET && parameters != null && parameters.ContainsKey("ids"))
			{
				JsonObject users = new JsonObject();
				foreach (string id in Convert.ToString(parameters["ids"], CultureInfo.InvariantCulture).Split(','))
				{
					JsonObject user = User(id);
					if (user != null)
					{
						users[id] = user;
					}
				}
				return users;
			}
			error = "Unsupported Graph request: " + verb + " /" + path;
			return null;
		}

		/// <summary>A known user (the local player or a friend) as the Graph gives it, or null.</summary>
		static JsonObject User(string id)
		{
			string name = null;
			if (id == FacebookAndroid.LOCAL_PLAYER_ID)
			{
				name = FacebookAndroid.LOCAL_PLAYER_NAME;
			}
			foreach (FacebookFriend friend in ms_vFriends)
			{
				if (friend.id == id)
				{
					name = friend.name;
				}
			}
			if (name == null)
			{
				return null;
			}
			JsonObject user = new JsonObject();
			user["id"] = id;
			user["name"] = name;
			return user;
		}
	}
}
