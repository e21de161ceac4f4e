using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// The game's server for the mend tests, on this machine (the WWW stand-in sends the game's
/// requests to it through UNITY_STUB_SERVER while it runs): each command gets its set answer
/// (an empty JSON list when none is set), and a held command gets no answer until Release.
/// </summary>
internal sealed class MendServer : IDisposable
{
	readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
	readonly Dictionary<string, string> m_vAnswers = new Dictionary<string, string>();
	readonly List<Socket> m_vHeld = new List<Socket>();
	/// <summary>Each command received, with its JSON ("command json").</summary>
	public readonly List<string> Received = new List<string>();
	readonly string m_sOldServer;
	readonly string m_sHeld;

	public MendServer(string sHeldCommand)
	{
		m_sHeld = sHeldCommand;
		m_Listener.Start();
		m_sOldServer = Environment.GetEnvironmentVariable("UNITY_STUB_SERVER");
		Environment.SetEnvironmentVariable("UNITY_STUB_SERVER", "http://127.0.0.1:" + ((IPEndPoint)m_Listener.LocalEndpoint).Port);
		new Thread(Serve) { IsBackground = true }.Start();
	}

	/// <summary>How many requests wait for Release.</summary>
	public int NumHeld
	{
		get { lock (m_vHeld) return m_vHeld.Count; }
	}

	/// <summary>
	/// Runs the game's frames until done() (the answers come in real time, which the frame loop
	/// does not wait for); false if it does not happen within five seconds.
	/// </summary>
	public static bool RunUntil(Func<bool> done, double fSeconds = 5)
	{
		DateTime end = DateTime.Now.AddSeconds(fSeconds);
		while (!done())
		{
			if (DateTime.Now > end) return false;
			UnityEngine.UnityHost.RunFrames(1);
			Thread.Sleep(5);
		}
		return true;
	}

	public void Answer(string sCommand, string sJson)
	{
		lock (m_vAnswers) m_vAnswers[sCommand] = sJson;
	}

	void Serve()
	{
		try
		{
			while (true)
			{
				Socket client = m_Listener.AcceptSocket();
				string sHead = ReadHead(client);
				string sPath = sHead.Split(' ')[1];
				string sCommand = sPath.Split('?')[0];
				sCommand = sCommand.Substring(sCommand.LastIndexOf('/') + 1);
				lock (Received) Received.Add(sCommand + " " + Uri.UnescapeDataString(sPath.Contains("json=") ? sPath.Substring(sPath.IndexOf("json=") + 5) : ""));
				if (sCommand == m_sHeld)
				{
					lock (m_vHeld) m_vHeld.Add(client);
					continue;
				}
				string sAnswer;
				lock (m_vAnswers) if (!m_vAnswers.TryGetValue(sCommand, out sAnswer)) sAnswer = "[]";
				Reply(client, sAnswer);
			}
		}
		catch (Exception)
		{
			// The listener stopped.
		}
	}

	static string ReadHead(Socket client)
	{
		StringBuilder head = new StringBuilder();
		byte[] buffer = new byte[4096];
		while (!head.ToString().Contains("\r\n\r\n"))
		{
			int n = client.Receive(buffer);
			if (n <= 0) break;
			head.Append(Encoding.ASCII.GetString(buffer, 0, n));
		}
		return head.ToString();
	}

	static void Reply(Socket client, string sBody)
	{
		byte[] body = Encoding.UTF8.GetBytes(sBody);
		client.Send(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
		client.Send(body);
		client.Close();
	}

	/// <summary>The held requests get their answers (an empty JSON list).</summary>
	public void Release()
	{
		lock (m_vHeld)
		{
			foreach (Socket client in m_vHeld) Reply(client, "[]");
			m_vHeld.Clear();
		}
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("UNITY_STUB_SERVER", m_sOldServer);
		Release();
		m_Listener.Stop();
	}
}
