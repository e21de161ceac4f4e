using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a reset world with an empty data folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		UnityHost.Reset();
		UnityHost.DataFolder = Path.Combine(Path.GetTempPath(), "gametests", Guid.NewGuid().ToString("N"));
		UnityHost.Reset();
	}

	public void Dispose()
	{
		UnityHost.Reset();
	}
}
