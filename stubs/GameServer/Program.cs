// Part of the stand-in for the game's own server (see GameServer.cs): the console program that runs it.
using System;
using System.IO;
using System.Threading;

static class Program
{
	/// <summary>Serves on 127.0.0.1 at the port of the first argument (8000 by default), with the data.json beside it, until stopped.</summary>
	static void Main(string[] args)
	{
		int nPort = args.Length > 0 ? int.Parse(args[0]) : 8000;
		new GameServer(Path.Combine(AppContext.BaseDirectory, "data.json")).Start(nPort);
		Console.WriteLine("Game server at http://127.0.0.1:" + nPort + "/api/ (GET /api/dump shows what it keeps)");
		Thread.Sleep(Timeout.Infinite);
	}
}
