// Stand-in for the plugins' native side (shared by every plugin stand-in in stubs/): the device
// answers a plugin call later, through a message to Unity, so the results of the calls are queued
// here and handed out in the frame loop, never inside the call itself. It also plays a full-screen
// view (an ad) covering the game: the game gets OnApplicationPause(true), then (false) when it closes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common
{
	/// <summary>
	/// Runs the plugins' queued answers in its Update, from a hidden object made on demand that
	/// stays across levels.
	/// </summary>
	internal sealed class PluginDispatcher : MonoBehaviour
	{
		static PluginDispatcher ms_Instance;

		List<Action> m_vQueue = new List<Action>();

		/// <summary>Queues an answer; it runs in the dispatcher's next Update.</summary>
		public static void Post(Action action)
		{
			if (!ms_Instance)
			{
				GameObject go = new GameObject("PluginDispatcher");
				go.hideFlags = HideFlags.HideInHierarchy;
				DontDestroyOnLoad(go);
				ms_Instance = go.AddComponent<PluginDispatcher>();
			}
			ms_Instance.m_vQueue.Add(action);
		}

		/// <summary>
		/// A full-screen view opens over the game (the game is paused), and closes on the next
		/// frame (the game resumes); onClosed then runs.
		/// </summary>
		public static void ShowFullScreen(Action onClosed)
		{
			Post(delegate
			{
				UnityHost.SetPaused(true);
				Post(delegate
				{
					UnityHost.SetPaused(false);
					onClosed();
				});
			});
		}

		/// <summary>
		/// The host restarts the world (UnityHost.Reset): the plugins' device and account state
		/// (sign-ins, purchases, scores, friends, cloud slots, loaded ads, analytics sent) starts
		/// empty again.
		/// </summary>
		internal static void ResetPlugins()
		{
			GoogleIAB.ms_vPaid.Clear();
			FlurryAndroid.Sent.Clear();
			FlurryAndroid.ms_vFetchedSpaces.Clear();
			ChartboostAndroid.ms_vCached.Clear();
			Vungle.ms_bAdAvailable = false;
			Prime31.FacebookAndroid.ms_bSessionOpen = false;
			Prime31.FacebookAndroid.ms_vPermissions.Clear();
			Prime31.Facebook.ms_vFriends.Clear();
			Prime31.Facebook.ms_vScores.Clear();
			PlayGameServices.ms_bSignedIn = false;
			PlayGameServices.ms_vScores.Clear();
			PlayGameServices.ms_vAchievements.Clear();
			PlayGameServices.ms_vCloud.Clear();
			PlayGameServices.ms_vFriendScores.Clear();
		}

		void Update()
		{
			if (m_vQueue.Count == 0)
			{
				return;
			}
			// Answers queued while these run wait for the next frame.
			Action[] vBatch = m_vQueue.ToArray();
			m_vQueue.Clear();
			foreach (Action action in vBatch)
			{
				// Each answer is its own message to Unity: one that throws is logged and the
				// others still run.
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
				}
			}
		}
	}
}
