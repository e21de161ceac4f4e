// Stand-in for the Unity engine (UnityEngine): WWW, a download started at construction that runs on a
// background task (System.Net.Http for http/https, the file system for file://). When the environment
// variable UNITY_STUB_SERVER is set (e.g. http://127.0.0.1:8000), every http(s) request goes to that
// server instead, keeping its path and query. A failed download ends with `error` set.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>A download; a coroutine that yields it resumes once isDone.</summary>
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient ms_Client = new HttpClient();
		static int ms_nPending;

		/// <summary>Downloads started and not done yet (the host may let real time pass for them).</summary>
		internal static bool AnyPending { get { return ms_nPending > 0; } }

		readonly string m_sUrl;
		byte[] m_Bytes = new byte[0];
		string m_sError;
		volatile bool m_bDone;

		public WWW(string url)
		{
			m_sUrl = url;
			System.Threading.Interlocked.Increment(ref ms_nPending);
			Task.Run(() => Fetch(url));
		}

		public string url { get { return m_sUrl; } }
		public bool isDone { get { return m_bDone; } }

		/// <summary>Null while loading and after success; the reason after a failure.</summary>
		public string error { get { return m_bDone ? m_sError : null; } }

		public byte[] bytes { get { return m_bDone ? m_Bytes : new byte[0]; } }

		public string text { get { return m_bDone ? System.Text.Encoding.UTF8.GetString(m_Bytes) : ""; } }

		/// <summary>A new texture made from the downloaded image each time it is read.</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2);
				if (m_bDone) tex.LoadImage(m_Bytes);
				return tex;
			}
		}

		public void Dispose() { }

		/// <summary>Where an http(s) request really goes: the UNITY_STUB_SERVER's scheme and host with the url's path and query.</summary>
		internal static string Target(string url)
		{
			string sServer = Environment.GetEnvironmentVariable("UNITY_STUB_SERVER");
			Uri uri;
			if (string.IsNullOrEmpty(sServer) || !Uri.TryCreate(url, UriKind.Absolute, out uri)
				|| (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
				return url;
			return sServer.TrimEnd('/') + uri.PathAndQuery;
		}

		async Task Fetch(string url)
		{
			try
			{
				Uri uri;
				if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
				{
					m_Bytes = File.ReadAllBytes(uri.LocalPath);
				}
				else
				{
					using (HttpResponseMessage response = await ms_Client.GetAsync(Target(url)))
					{
						m_Bytes = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode)
							m_sError = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception ex)
			{
				m_Bytes = new byte[0];
				m_sError = ex.Message;
			}
			m_bDone = true;
			System.Threading.Interlocked.Decrement(ref ms_nPending);
		}
	}
}
