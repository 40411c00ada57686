using System;
using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class SpaSceneTests
{
	readonly ITestOutputHelper mOut;
	public SpaSceneTests(ITestOutputHelper pOut) { mOut = pOut; }

	[Fact]
	public void Scratch()
	{
		string tDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		EngineHost.Reset(tDir);
		PlayerPrefs.SetString("record_released_scenes", "Spa");
		PlayerPrefs.Save();
		var tLog = new StringWriter();
		var tOld = Console.Out;
		Console.SetOut(tLog);
		try
		{
			GameHost.Start(tDir);
			foreach (string tCmd in new[] { "frames 300", "click Main_Start", "frames 300", "click Map_SPA", "frames 600", "show" })
				tLog.WriteLine("> " + tCmd + "\n" + GameHost.Execute(tCmd));
		}
		finally { Console.SetOut(tOld); mOut.WriteLine(tLog.ToString()); }
	}
}
