using System;
using System.IO;
using UnityEngine;
using Xunit;
using static TestEngine;

// The dance scene, reached as a player does: start, main menu, map, Map_Prince, the second place of the select-place scene.
public class DanceTests : IDisposable
{
	// the store stand-in's paid list is static: no other test may see the dance product paid
	public void Dispose()
	{
		NativeStoreKit.SetProductPaid("spasalon.scenelimitation_dance", false);
	}

	static void Until(Func<bool> pDone, string pWhat, int pMaxFrames = 3000)
	{
		TestEngine.RunUntil(pDone, pWhat, pMaxFrames);
	}

	// the active button of that id, clicked by its name as the host's click command does
	static void Click(GameButtonId pId)
	{
		// FindObjectsOfType returns only active objects, so a hidden button with that id counts as
		// absent and the test fails.
		foreach (MonoBehaviour tButton in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			if (tButton is IGameUIButtonIdentifier && ((IGameUIButtonIdentifier)tButton).ButtonId == pId)
			{
				Assert.StartsWith("clicked", Run("click " + tButton.name));
				return;
			}
		Assert.Fail("no active button " + pId);
	}

	static int Score(string pDancer)
	{
		// A missing label or text that is not a whole number throws, which fails the test.
		return int.Parse(GameObject.Find("Label - " + pDancer + " - Score").GetComponent<UILabel>().text);
	}

	static GameDanceSceneManager Scene
	{
		// Null once the dance scene manager is gone, which is how the tests tell the dance was
		// left.
		get { return UnityEngine.Object.FindObjectOfType<GameDanceSceneManager>(); }
	}

	static string DanceProduct
	{
		// The id comes from the game's own product mapping, so these tests follow any change to
		// it.
		get { return GamePluginManager.ShareManager.StoreProductBundleIdentifier(GameStoreProductId.SceneLimitation_Dance); }
	}

	// pFirstOpen: a new player (the map's first-open popups lead to the dance); else a returning one.
	// pBuy: the dance product bought through the game's purchase call, the store stand-in answering paid.
	static void EnterDance(bool pFirstOpen, bool pBuy)
	{
		StartGame(pFirstOpen);
		ResetScoreManager();
		Run("frames 300");
		if (pBuy)
		{
			NativeStoreKit.SetProductPaid(DanceProduct);
			Until(TestEngine.Start(GamePluginManager.ShareManager.StoreKitPurchaseProduct(DanceProduct)), "purchase ends");
		}
		Run("click Main_Start");
		Until(() => Active("Map_Prince") && GameObject.FindWithTag("Player") != null, "map shown");
		Run("frames 300");
		if (pFirstOpen)
		{
			Run("back", "frames 100");
			Click(GameButtonId.Tutorial_GoDance);
		}
		else
			Run("click Map_Prince");
		Until(() => Active("Texture - Dance2"), "select place shown");
		Run("frames 100", "click Texture - Dance2");
		// A first opening expects the tutorial variant of the choice popup.
		Until(() => Active(pFirstOpen ? "UI Panel - Popup DanceHardSelect_Tutorial" : "UI Panel - Popup DanceHardSelect"), "dance choice shown");
	}

	static DanceSceneButtonClick NextButton()
	{
		// Waiting first keeps the lookup from returning null; with several buttons shown, any one
		// of them may come back.
		Until(() => UnityEngine.Object.FindObjectOfType<DanceSceneButtonClick>() != null, "a dance button appears");
		return UnityEngine.Object.FindObjectOfType<DanceSceneButtonClick>();
	}

	[Fact]
	public void BeginnerDance_TapInTimeScores_MissDoesNot()
	{
		EnterDance(true, true);
		Click(GameButtonId.Dance_Beginner);
		Assert.True(Active("dance_popup_tutorial(Clone)"));
		Click(GameButtonId.Dance_Tutorial_Close);
		Assert.False(Active("dance_popup_tutorial(Clone)"));

		// the first button grows for a second: tapped on the beat it scores a perfect 3
		DanceSceneButtonClick tButton = NextButton();
		Assert.Equal(new Vector3(-250, 120, 0), tButton.transform.localPosition);
		Run("frames 30");
		// The third argument compares to two decimal places, so 0.996 passes and 0.99 fails.
		Assert.Equal(1f, tButton.transform.localScale.x, 2);
		Run("click " + tButton.name);
		Assert.Equal(3, Score("Tallenor"));
		Assert.True(Score("Dancer1") > 3);

		// the second one is left to expire: the score stays
		tButton = NextButton();
		// Unity's == reports a destroyed object as null; Assert.Null checks the plain reference
		// and would fail here.
		Run("frames 60");
		Assert.True(tButton == null);
		Assert.Equal(3, Score("Tallenor"));
	}

	[Fact]
	public void PauseAndContinue_StopTimeAndMusicThenResume()
	{
		EnterDance(false, true);
		Click(GameButtonId.Dance_Master);
		DanceSceneButtonClick tButton = NextButton();
		AudioSource tMusic = GameMainController.SharedController.GetComponent<AudioSource>();
		Assert.Equal("bg_dance_music", tMusic.clip.name);

		Click(GameButtonId.Dance_Pause);
		Assert.True(Active("dance_popup_pause(Clone)"));
		Assert.Equal(0f, Time.timeScale);
		Assert.False(tMusic.isPlaying);
		// With the time scale at 0, these 100 frames must not let the shown button expire.
		Run("frames 100");
		Assert.True(tButton != null);

		Click(GameButtonId.Dance_Continue);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Active("dance_popup_pause(Clone)"));

		// the back key and a return from the background pause it too
		Run("back");
		Assert.True(Active("dance_popup_pause(Clone)"));
		Click(GameButtonId.Dance_Continue);
		Run("pause", "resume", "frames 1");
		Assert.True(Active("dance_popup_pause(Clone)"));
		Click(GameButtonId.Dance_Map);
		// Leaving through the pause menu must put the time scale back to 1.
		Assert.Equal(1f, Time.timeScale);
		Until(() => UnityEngine.Object.FindObjectOfType<GameMapSceneManager>() != null && Scene == null, "back on the map");
	}

	// three misses make the dancer angry; once the angry clip has played, taps on the beat score again
	[Fact]
	public void MasterDance_AfterThreeMissesTheAngryClipEndsAndTapsScoreAgain()
	{
		EnterDance(false, true);
		Click(GameButtonId.Dance_Master);
		// Each button is tapped as soon as it appears, too early to score, so all three are misses
		// and the score stays 0.
		for (int i = 0; i < 3; i++)
			Run("click " + NextButton().name);
		Assert.Equal(0, Score("Tallenor"));
		Animation tDancer = GameObject.FindWithTag("Player").GetComponent<Animation>();
		Until(() => tDancer.IsPlaying("angery"), "the dancer is angry");
		Until(() => !tDancer.IsPlaying("angery"), "the angry clip ends");
		Run("frames 60");
		DanceSceneButtonClick tButton = NextButton();
		Run("frames 30", "click " + tButton.name);
		Assert.Equal(3, Score("Tallenor"));
	}

	[Fact]
	public void DanceEnd_ShowsEachTotalScoreThenTheFinalMenu()
	{
		EnterDance(true, true);
		Click(GameButtonId.Dance_Beginner);
		Click(GameButtonId.Dance_Tutorial_Close);
		DanceSceneButtonClick tButton = NextButton();
		// 28 frames here and 30 elsewhere both land inside the window that scores 3.
		Run("frames 28", "click " + tButton.name);
		int tDanceScore = Score("Tallenor");
		Assert.Equal(3, tDanceScore);

		Until(() => Active("UI - GameObject - ScoreTotal - NO3(Clone)"), "total scores shown", 2400);
		bool tFound = false;
		// The player's place among the three is not fixed, so the dance score only has to show up
		// in one of them, while every total must equal its four parts.
		foreach (string tPlace in new[] { "NO1", "NO2", "NO3" })
		{
			Transform tTotal = GameObject.Find("UI - GameObject - ScoreTotal - " + tPlace + "(Clone)").transform;
			int tSum = 0;
			foreach (string tPart in new[] { "Spa", "MakeUp", "DressUp", "Dance" })
				tSum += int.Parse(tTotal.Find("UI - Label - Score" + tPart).GetComponent<UILabel>().text);
			Assert.Equal(tSum, int.Parse(tTotal.Find("UI - Label - ScoreTotal").GetComponent<UILabel>().text));
			tFound |= tTotal.Find("UI - Label - ScoreDance").GetComponent<UILabel>().text == tDanceScore.ToString();
		}
		Assert.True(tFound);

		// a first opening shows the _01 menu
		Until(() => Active("UI Panel - Popup DanceContinue_01"), "final menu shown", 600);
		Assert.False(Active("UI - GameObject - ScoreTotal - NO1(Clone)"));

		// bought: Dance_TryAgain starts the dance again from nothing
		Click(GameButtonId.Dance_TryAgain);
		Assert.False(Active("UI Panel - Popup DanceContinue_01") || Active("UI Panel - Popup DanceContinue"));
		tButton = NextButton();
		// Trying again must clear the previous 3 points.
		Assert.Equal(0, Score("Tallenor"));
		Run("frames 28", "click " + tButton.name);
		Assert.Equal(3, Score("Tallenor"));
		Click(GameButtonId.Dance_Pause);
		Click(GameButtonId.Dance_Map);
		Until(() => UnityEngine.Object.FindObjectOfType<GameMapSceneManager>() != null && Scene == null, "back on the map");
	}

	// the dance data server is the folder the streaming-assets setting names; data it cannot read starts no dance
	[Fact]
	public void DanceData_ComesFromTheDataFolderAndBadDataStartsNoDance()
	{
		string tFolder = NewFolder();
		Directory.CreateDirectory(tFolder);
		// The path is static, so the shipped one is kept and restored in finally for the other
		// tests.
		string tShipped = EngineHost.StreamingAssetsPath;
		try
		{
			EnterDance(false, true);
			// Switched only after entering, so start and map use the shipped data and only the
			// dance chosen below reads this folder.
			EngineHost.StreamingAssetsPath = tFolder;
			// One button at 2 seconds at (40, -60); the hard file below holds no buttons at all.
			File.WriteAllText(Path.Combine(tFolder, "dance.json"), "{\"danceDataUrl\":\"dance.json\",\"updateData\":{\"version\":\"0.1\",\"showButtonData\":["
				+ "{\"showtime\":2.0,\"oneButtonClick\":[{\"buttonPosX\":40,\"buttonPosY\":-60}]}]}}");
			File.WriteAllText(Path.Combine(tFolder, "dance_hard.json"), "{\"danceDataUrl\":\"dance_hard.json\",\"updateData\":{\"version\":\"0.2\",\"showButtonData\":[]}}");
			Click(GameButtonId.Dance_Beginner);
			Assert.Equal(new Vector3(40, -60, 0), NextButton().transform.localPosition);
			// One button worth at most 3 points gives a high score of 3.
			Assert.Equal(3, Scene.mDanceHighScore);

			EngineHost.StreamingAssetsPath = tShipped;
			// Re-entering needs the shipped data again; the folder is set back only for the master
			// dance.
			EnterDance(false, true);
			EngineHost.StreamingAssetsPath = tFolder;
			Click(GameButtonId.Dance_Master);
			Run("frames 600");
			// 600 frames pass with no button, no points and time still running.
			Assert.Null(UnityEngine.Object.FindObjectOfType<DanceSceneButton>());
			Assert.Equal(0, Score("Tallenor"));
			Assert.Equal(1f, Time.timeScale);
		}
		finally
		{
			EngineHost.StreamingAssetsPath = tShipped;
		}
	}
}
