// Stand-in for the Unity engine (UnityEngine): AndroidJavaClass/AndroidJavaObject, the bridge to the
// Android device's Java side. There is no Java here: the few objects the game walks to (the activity,
// its resources, configuration and locale) are answered from this machine (its culture's country and
// language); anything else gives the default value.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>A Java object of the device, known by its class name.</summary>
	public class AndroidJavaObject : IDisposable
	{
		// What each known class answers: "Class.member" -> the value (objects by class name).
		static readonly Dictionary<string, Func<object>> ms_Members = new Dictionary<string, Func<object>>
		{
			{ "com.unity3d.player.UnityPlayer.currentActivity", () => new AndroidJavaObject("android.app.Activity") },
			{ "android.app.Activity.getResources", () => new AndroidJavaObject("android.content.res.Resources") },
			{ "android.content.res.Resources.getConfiguration", () => new AndroidJavaObject("android.content.res.Configuration") },
			{ "android.content.res.Configuration.locale", () => new AndroidJavaObject("java.util.Locale") },
			{ "java.util.Locale.getCountry", () => Country() },
			{ "java.util.Locale.getLanguage", () => CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "iv" ? "" : CultureInfo.CurrentCulture.TwoLetterISOLanguageName },
		};

		readonly string m_sClassName;

		public AndroidJavaObject(string className, params object[] args) { m_sClassName = className; }

		/// <summary>The machine's region (ISO 3166 two letters) from its culture; empty without one.</summary>
		static string Country()
		{
			string sCulture = CultureInfo.CurrentCulture.Name;
			if (sCulture.IndexOf('-') < 0) return "";
			try { return new RegionInfo(sCulture).TwoLetterISORegionName; }
			catch (ArgumentException) { return ""; }
		}

		internal static T Answer<T>(string sClassName, string sMember)
		{
			Func<object> answer;
			if (!ms_Members.TryGetValue(sClassName + "." + sMember, out answer)) return default(T);
			object value = answer();
			return value is T ? (T)value : default(T);
		}

		public T Call<T>(string methodName, params object[] args) { return Answer<T>(m_sClassName, methodName); }
		public void Call(string methodName, params object[] args) { }
		public T Get<T>(string fieldName) { return Answer<T>(m_sClassName, fieldName); }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(m_sClassName, methodName); }
		public void CallStatic(string methodName, params object[] args) { }
		public T GetStatic<T>(string fieldName) { return Answer<T>(m_sClassName, fieldName); }

		public void Dispose() { }
	}

	/// <summary>A Java class of the device, for its static members.</summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
