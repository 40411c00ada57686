using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Engine state is static: every test starts from a fresh world with its own persistent folder.
static class TestEngine
{
	public static string Fresh()
	{
		string tDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		EngineHost.Reset(tDir);
		return tDir;
	}

	public static void RunUntil(Func<bool> pDone, string pWhat, int pMaxFrames = 600)
	{
		for (int i = 0; i < pMaxFrames && !pDone(); i++)
			EngineHost.RunFrames(1);
		Assert.True(pDone(), pWhat);
	}

	// runs a game coroutine on a bare object; the returned function tells when it has finished
	public static Func<bool> Start(IEnumerator pRoutine)
	{
		bool tDone = false;
		new GameObject("runner").AddComponent<Runner>().StartCoroutine(Wrap(pRoutine, () => tDone = true));
		return () => tDone;
	}

	static IEnumerator Wrap(IEnumerator pRoutine, Action pDone)
	{
		yield return pRoutine;
		pDone();
	}
}

public class Runner : MonoBehaviour { }
