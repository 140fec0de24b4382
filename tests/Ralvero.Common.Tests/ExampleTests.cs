/*
 * Runs the built example game as a separate dotnet process and drives it with xdotool. The test
 * expects the game to stay up once its window shows and to exit with code 0 after Escape.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Ralvero.Common.Tests
{
	public class ExampleTests
	{
		static void Xdotool(string arguments)
		{
			using var xdotool = Process.Start("xdotool", arguments);
			Assert.True(xdotool.WaitForExit(30000));
			Assert.Equal(0, xdotool.ExitCode);
		}

		[Fact]
		public void ExampleShowsItsScreenAndExitsOnEscape()
		{
			// The example's build folder is this test's output path with the test project path
			// swapped for "example".
			string folder = AppContext.BaseDirectory.Replace(Path.Combine("tests", "Ralvero.Common.Tests"), "example");
			using var example = Process.Start(new ProcessStartInfo("dotnet", "Example.dll") { WorkingDirectory = folder });
			try
			{
				Xdotool("search --sync --onlyvisible --name Example mousemove --window %1 10 10");
				Thread.Sleep(1000);
				Assert.False(example.HasExited);
				Xdotool("keydown Escape sleep 0.5 keyup Escape");
				Assert.True(example.WaitForExit(30000));
				Assert.Equal(0, example.ExitCode);
			}
			finally
			{
				if (!example.HasExited) example.Kill();
			}
		}
	}
}
