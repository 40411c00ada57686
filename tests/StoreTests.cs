using System;
using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class StoreTests
{
	ITestOutputHelper mOut;
	public StoreTests(ITestOutputHelper pOut) { mOut = pOut; }

	[Fact]
	public void Explore()
	{
		StringWriter tOut = new StringWriter();
		Console.SetOut(tOut);
		GameHost.Start(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
		PlayerPrefs.SetInt("isFristOpenGame", 1);
		GameHost.Execute("frames 45");
		GameHost.Execute("click Main_Start");
		GameHost.Execute("frames 120");
		mOut.WriteLine(GameHost.Execute("click Map_Dressup"));
		GameHost.Execute("frames 300");
		mOut.WriteLine(GameHost.Execute("show"));
		mOut.WriteLine(tOut.ToString());
	}
}
