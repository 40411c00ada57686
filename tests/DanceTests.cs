using System;
using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class DanceTests
{
	readonly ITestOutputHelper mOut;
	public DanceTests(ITestOutputHelper pOut) { mOut = pOut; }

	string Run(string pCmd) { string r = GameHost.Execute(pCmd); mOut.WriteLine("> " + pCmd + "\n" + r); return r; }

	[Fact]
	public void Scratch()
	{
		GameHost.Start(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
		EngineHost.RegisterLevel(2, "Dance", () => UnityEngine.Object.Instantiate(Resources.Load("level_dance")));
		EngineHost.RegisterLevel(3, "Empty", () => { });
		Run("frames 300");
		GameData.SharedData.ReleaseSceneAllowEnter(new[] { GameSceneId.SelectPlace, GameSceneId.Dance }, false);
		foreach (string tCmd in new[] { "click Main_Start", "frames 300", "click Map_Prince", "frames 400", "show", "click Texture - Dance2", "frames 400", "show" })
			Run(tCmd);
	}
}
