using System;
using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MakeupTests
{
	readonly ITestOutputHelper mOut;
	public MakeupTests(ITestOutputHelper pOut) { mOut = pOut; }

	[Fact]
	public void Scratch()
	{
		GameHost.Start(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
		foreach (string tCmd in new[] { "frames 300", "click Main_Start" })
			mOut.WriteLine("> " + tCmd + "\n" + GameHost.Execute(tCmd));
		GameMainController.SharedController.WillSwitchNextScene(GameSceneId.MakeUp);
		foreach (string tCmd in new[] { "frames 400", "show" })
			mOut.WriteLine("> " + tCmd + "\n" + GameHost.Execute(tCmd));
	}
}
