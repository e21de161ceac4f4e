// Stand-in for the Prime31 Facebook plugin (Android), FacebookAndroid: the Facebook session. A login
// signs in one local player at once with the permissions asked for; reauthorizing adds permissions
// to the open session. Answers come through FacebookManager's events in the frame loop, after the
// call; dialogs are logged. A login takes the friends of the STUB_FRIENDS file (FriendsFile), if one is named.
using System.Collections.Generic;
using Common;
using UnityEngine;

namespace Prime31
{
	/// <summary>The Facebook session on the device.</summary>
	public static class FacebookAndroid
	{
		/// <summary>The one local player a login signs in.</summary>
		internal const string LOCAL_PLAYER_ID = "100000000000001";
		internal const string LOCAL_PLAYER_NAME = "Local Player";

		internal static bool ms_bSessionOpen;
		internal static readonly List<object> ms_vPermissions = new List<object>();

		public static void init(bool printKeyHash)
		{
		}

		public static bool isSessionValid()
		{
			return ms_bSessionOpen;
		}

		/// <summary>The session's token; empty when no session is open.</summary>
		public static string getAccessToken()
		{
			return ms_bSessionOpen ? "local-access-token-" + LOCAL_PLAYER_ID : string.Empty;
		}

		public static List<object> getSessionPermissions()
		{
			return new List<object>(ms_vPermissions);
		}

		public static void loginWithReadPermissions(string[] permissions)
		{
			PluginDispatcher.Post(delegate
			{
				ms_bSessionOpen = true;
				AddPermissions(permissions);
				List<System.Text.Json.JsonElement> vFriends = FriendsFile.Load("facebook");
				if (vFriends != null)
				{
					Facebook.ms_vFriends.Clear();
					foreach (System.Text.Json.JsonElement f in vFriends)
					{
						Facebook.ms_vFriends.Add(new FacebookFriend { id = f.GetProperty("id").GetString(), name = f.GetProperty("name").GetString() });
					}
				}
				FacebookManager.FireSessionOpened();
			});
		}

		public static void reauthorizeWithReadPermissions(string[] permissions)
		{
			Reauthorize(permissions);
		}

		public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
		{
			Reauthorize(permissions);
		}

		public static void logout()
		{
			ms_bSessionOpen = false;
			ms_vPermissions.Clear();
		}

		/// <summary>A Facebook dialog (feed post, app request), logged.</summary>
		public static void showDialog(string dialogType, Dictionary<string, string> parameters)
		{
			Debug.Log("[Facebook dialog] " + dialogType + " " + Json.encode(parameters));
		}

		static void Reauthorize(string[] permissions)
		{
			PluginDispatcher.Post(delegate
			{
				if (ms_bSessionOpen)
				{
					AddPermissions(permissions);
					FacebookManager.FireReauthorizationSucceeded();
				}
				else
				{
					FacebookManager.FireReauthorizationFailed(new P31Error("No open Facebook session to reauthorize"));
				}
			});
		}

		static void AddPermissions(string[] permissions)
		{
			foreach (string permission in permissions)
			{
				if (!ms_vPermissions.Contains(permission))
				{
					ms_vPermissions.Add(permission);
				}
			}
		}
	}
}
