using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using RenreRia.DressOrganization;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Engine state is static: every test starts from a fresh world with its own persistent folder.
static class TestEngine
{
	public static string NewFolder()
	{
		// "N" gives 32 hex digits without dashes, one new folder per call under the temp folder.
		return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	}

	public static string Fresh()
	{
		string tDir = NewFolder();
		// This resets the engine for the new folder; GameHost.Start is still needed to run the
		// game.
		EngineHost.Reset(tDir);
		return tDir;
	}

	public static void RunUntil(Func<bool> pDone, string pWhat, int pMaxFrames = 600)
	{
		// pDone is checked before each frame, so a condition already true runs no frame. At most
		// pMaxFrames frames run, then the assert reports pWhat.
		for (int i = 0; i < pMaxFrames && !pDone(); i++)
			EngineHost.RunFrames(1);
		Assert.True(pDone(), pWhat);
	}

	// runs a game coroutine on a bare object; the returned function tells when it has finished
	public static Func<bool> Start(IEnumerator pRoutine)
	{
		bool tDone = false;
		// Runner is an empty MonoBehaviour that only hosts the coroutine; the closure sets tDone
		// when it ends.
		new GameObject("runner").AddComponent<Runner>().StartCoroutine(Wrap(pRoutine, () => tDone = true));
		return () => tDone;
	}

	// the host's typed commands; each must find its object. Returns the last one's answer
	public static string Run(params string[] pCommands)
	{
		string tResult = "";
		foreach (string tCommand in pCommands)
		{
			tResult = GameHost.Execute(tCommand);
			// Run checks only that the object was found. An empty command list returns "".
			Assert.DoesNotContain("no active object", tResult);
		}
		return tResult;
	}

	// as Run, and no click may be refused either
	public static void Do(params string[] pCommands)
	{
		foreach (string tCommand in pCommands)
		{
			string tResult = GameHost.Execute(tCommand);
			// Do also fails on a refused click and names the command in the message.
			Assert.False(tResult.StartsWith("no active") || tResult.StartsWith("click refused"), tCommand + ": " + tResult);
		}
	}

	public static bool Active(string pName)
	{
		return GameObject.Find(pName) != null;
	}

	// the scene that is current once its transition is over, then pFrames more
	public static void UntilScene(GameSceneId pSceneId, int pFrames = 60, string pMore = "")
	{
		GameMainController tMain = GameMainController.SharedController;
		// Both conditions are required because CurSceneId can already name the scene while its
		// transition is still running.
		RunUntil(() => tMain.SceneSwitchTransitionFinished && tMain.CurSceneId == pSceneId, "scene " + pSceneId + pMore, 1500);
		Run("frames " + pFrames);
	}

	// starts the game in a new folder; unless pFirstOpen, as a returning player who took today's daily present (no popups on the map)
	public static void StartGame(bool pFirstOpen = false)
	{
		GameHost.Start(NewFolder());
		if (!pFirstOpen)
		{
			PlayerPrefs.SetInt("isFristOpenGame", 1);
			PresentTakenDaysAgo(0);
		}
	}

	public static void PresentTakenDaysAgo(int pDays)
	{
		PlayerPrefs.SetString("record_daily_present_date", DateTime.Today.AddDays(-pDays).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
	}

	// the score manager keeps the dress controller of the first world this test process saw
	public static void ResetScoreManager()
	{
		// The field name must match exactly. Otherwise GetField returns null and SetValue throws a
		// NullReferenceException.
		typeof(GameScoreManager).GetField("mSharedInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// starts the game and runs until the main menu plays; returns the console output from then on
	public static StringWriter StartToMainMenu(string pFolder = null)
	{
		StringWriter tOut = new StringWriter();
		Console.SetOut(tOut);
		GameHost.Start(pFolder ?? NewFolder());
		GameHost.Execute("frames 45");
		return tOut;
	}

	// a returning player with the spa released in the record (as after a purchase): main menu, map, Map_SPA
	public static void StartToSpa()
	{
		string tDir = Fresh();
		// The record already holds the spa as released before the game starts.
		PlayerPrefs.SetString("record_released_scenes", "Spa");
		PlayerPrefs.SetInt("isFristOpenGame", 1);
		PlayerPrefs.Save();
		// the dress packs (and the face texture the spa paints) stay loaded for the whole process: a new game loads its own
		typeof(RenreRia.DressOrganization.TallenorDressAssetManager).GetField("mSharedManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		GameHost.Start(tDir);
		// the spa's marks lie at random places (GameData): one fixed layout keeps the tests repeatable
		UnityEngine.Random.InitState(1);
		GameHost.Execute("frames 300");
		GameHost.Execute("click Main_Start");
		GameHost.Execute("frames 300");
		// the daily present of a new day greets the player on the map
		if (GameObject.Find("Invitation_Later") != null)
			GameHost.Execute("click Invitation_Later");
		GameHost.Execute("frames 60");
		// The assert fails if the Map_SPA click was refused.
		Assert.Equal("clicked Map_SPA", GameHost.Execute("click Map_SPA"));
		GameHost.Execute("frames 400");
	}

	public static TallenorDressController Dress
	{
		get { return TallenorDressController.SharedController; }
	}

	// the name of the item dressed in that category
	public static string DressedIn(string pCategory)
	{
		// Returns the first dressed item whose category matches, or null when none does.
		foreach (string tKey in Dress.mDressedSytleItemLinkedRenderers.Keys)
			if (Dress.CurrStyleItemData(tKey).StyleItemInfo.category == pCategory)
				return tKey;
		return null;
	}

	// the dressed sparkle put under that dressed item's renderer, if one is there
	public static TallenorSkinnedMeshParticleEffect Sparkle(string pItemName)
	{
		// The indexer throws if that item is not dressed; the result is null when it has no
		// sparkle.
		return Dress.mDressedSytleItemLinkedRenderers[pItemName].GetComponentInChildren<TallenorSkinnedMeshParticleEffect>();
	}

	static IEnumerator Wrap(IEnumerator pRoutine, Action pDone)
	{
		// Unity runs a yielded IEnumerator as a nested coroutine to its end before pDone is
		// called.
		yield return pRoutine;
		pDone();
	}
}

public class Runner : MonoBehaviour { }
