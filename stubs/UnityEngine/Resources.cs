// Stand-in for the Unity engine (UnityEngine): Resources, the assets the host registered by path
// (UnityHost.RegisterResource).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Loads the assets the host registered under a path, as from a Resources folder.</summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> ms_Assets = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			Object asset;
			return ms_Assets.TryGetValue(path, out asset) && asset ? asset : null;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset = Load(path);
			return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
	}
}
