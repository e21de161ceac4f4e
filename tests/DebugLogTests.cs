/*
 * Checks that IDebug.log and IDebug.error write formatted text to the console, with errors
 * prefixed "Error: ", by capturing Console.Out and restoring it in finally.
 */
using System;
using System.IO;
using Xunit;

public class DebugLogTests : GameTest
{
	[Fact]
	public void IDebugWritesFormattedLinesToTheLogWhenLogsAreEnabled()
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			IDebug.log("stage {0} of {1}", 3, 8);
			IDebug.error("no ad {0}", 1);
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Contains("stage 3 of 8", log.ToString());
		Assert.Contains("Error: no ad 1", log.ToString());
	}
}
