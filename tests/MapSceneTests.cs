using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestEngine;

// The map and select-place scenes, played from the start: main menu → Main_Start → map, then the map's buttons and popups.
public class MapSceneTests
{
	/// <summary>
	/// Replaced on every StartToMap. Tail reads only the current game's output.
	/// </summary>
	static StringWriter mOut;

	static void Run(params string[] pCommands)
	{
		foreach (string tCommand in pCommands)
			Console.WriteLine("> " + tCommand + ": " + GameHost.Execute(tCommand));
	}

	static GameMainController Main
	{
		get { return GameMainController.SharedController; }
	}

	// with the end of the console output when it fails
	static void UntilScene(GameSceneId pSceneId)
	{
		TestEngine.UntilScene(pSceneId, 30, "\n" + Tail());
	}

	static void UntilEntered<T>() where T : GameSceneManagerBase
	{
		TestEngine.RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null, typeof(T).Name + "\n" + Tail(), 1500);
	}

	// a first start, or a returning player who took today's daily present (no popup on the map)
	// pRecord: more of the record, set before the game reads it
	static void StartToMap(bool pFirstOpen, Action pRecord = null)
	{
		StartGame(pFirstOpen);
		// Captured before pRecord and the first frames, so everything from the main menu on is in
		// the log.
		mOut = new StringWriter();
		Console.SetOut(mOut);
		if (pRecord != null)
			pRecord();
		Run("frames 45");
		Run("click Main_Start");
		UntilScene(GameSceneId.Map);
	}

	static string Tail()
	{
		string tOut = mOut.ToString();
		// The last 3000 characters. Math.Max keeps the start at 0 when the log is shorter.
		return tOut.Substring(Math.Max(0, tOut.Length - 3000));
	}

	static T Field<T>(object pTarget, string pName)
	{
		// A private instance field of the runtime type. A missing name gives null and throws here.
		return (T)pTarget.GetType().GetField(pName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pTarget);
	}

	static GameMapSceneManager Map
	{
		get { return UnityEngine.Object.FindObjectOfType<GameMapSceneManager>(); }
	}

	[Fact]
	public void FirstStart_ChosenFaceIsKept_ThenTheDanceTutorialLeadsToTheParty()
	{
		StartToMap(true);
		Assert.True(Active("SelectFacePopup(Clone)"));
		// While the face popup is up, tapping the map must not leave it.
		Run("click Map_Makeup", "frames 130");
		Assert.Equal(GameSceneId.Map, Main.CurSceneId);

		Run("click Face3", "frames 10");
		Assert.False(Active("SelectFacePopup(Clone)"));
		Assert.Equal(GameSelectFaceType.Face3, GameData.SharedData.SelectedFaceType);
		Assert.Equal((int)GameSelectFaceType.Face3, PlayerPrefs.GetInt("record_selected_face"));
		TestEngine.RunUntil(() => GameFaceController.SharedController.mPlayStatus == GameFaceController.PlayStatus.Playing, "face given");

		// the dance tutorial, with the chosen face
		GameUITutorialPopupData tTutorial = UnityEngine.Object.FindObjectOfType<GameUITutorialPopupData>();
		Assert.Equal(GameTutorialType.Tutorial_1, tTutorial.TutorialType);
		Assert.Equal("tutorial_face_3", tTutorial.uiCharacterTexture.mainTexture.name);
		Assert.Equal(Localization.Get("txt_tutorial_go_dance"), tTutorial.uiPromptLabel.text);
		Assert.Equal(GameButtonId.Tutorial_GoDance, tTutorial.uiCloseButton.buttonId);
		Assert.True(GameData.SharedData.mFristTutorialShowed);

		Run("click Tutorial_Go");
		UntilScene(GameSceneId.SelectPlace);
		// no invitation yet: the party is locked
		Assert.True(Active("UI_SceneLockMask(Clone)"));
		// isFristOpenGame stays 0 through the first visit. It becomes 1 only on the second visit.
		Assert.Equal(0, PlayerPrefs.GetInt("isFristOpenGame"));
		Assert.False(mOut.ToString().Contains("Exception"), Tail());
	}

	[Fact]
	public void FirstStart_BackClosesTheFacePopupAndTheTutorials()
	{
		StartToMap(true);
		Run("back", "frames 5");
		Assert.False(Active("SelectFacePopup(Clone)"));
		Assert.True(Active("Popup_Tutorial(Clone)"));
		Assert.False(mOut.ToString().Contains("Exception"), Tail());

		// back on the dance tutorial goes dancing; the lock mask's back returns to the map
		Run("back");
		UntilScene(GameSceneId.SelectPlace);
		Run("click Common_Back");
		UntilScene(GameSceneId.Map);

		// the second visit asks about the face; back closes it and the first start is over
		Run("frames 30");
		// Returning to the map shows the second tutorial, not the face popup.
		Assert.Equal(GameTutorialType.Tutorial_2, UnityEngine.Object.FindObjectOfType<GameUITutorialPopupData>().TutorialType);
		Assert.False(Active("SelectFacePopup(Clone)"));
		Run("back", "frames 5");
		Assert.False(Active("Popup_Tutorial(Clone)"));
		Assert.Equal(1, PlayerPrefs.GetInt("isFristOpenGame"));
		// the first start is over: the first daily present follows
		Assert.True(Active("UI_DailyPresent(Clone)"));
	}

	[Fact]
	public void SecondTutorial_GoFaceLeadsToTheDressScene()
	{
		// With the first tutorial marked shown, the map opens straight on the second one.
		StartToMap(true, () => PlayerPrefs.SetInt("record_first_tutorial_showed", 1));
		Run("frames 30");
		Assert.False(Active("SelectFacePopup(Clone)"));
		Assert.Equal(GameButtonId.Tutorial_GoFace, UnityEngine.Object.FindObjectOfType<GameUITutorialPopupData>().uiGoButton.buttonId);
		Assert.Equal(Localization.Get("txt_tutorial_go_face"), GameObject.Find("Label_Prompt").GetComponent<UILabel>().text);

		Run("click Tutorial_Go");
		UntilEntered<GameDressSceneManager>();
		Assert.Equal(1, PlayerPrefs.GetInt("isFristOpenGame"));
	}

	[Fact]
	public void MapButtons_LeadWhereTheCodeSendsThem()
	{
		// Map_Store is switched off in the map's code (it returns before its case)
		StartToMap(false);
		// Stays on the map after 130 frames.
		Run("click Map_Store", "frames 130");
		Assert.False(Active("UI_Store(Clone)"));
		Assert.Equal(GameSceneId.Map, Main.CurSceneId);

		// the map zooms into the button, then its scene follows; the locked ones come up under the lock mask
		foreach (object[] tCase in new object[][] {
			new object[] { "Map_Makeup", GameSceneId.MakeUp, false }, new object[] { "Map_Dressup", GameSceneId.Dress, false },
			new object[] { "Map_SPA", GameSceneId.Spa, true }, new object[] { "Map_Photo", GameSceneId.Photo, true },
			new object[] { "Map_Prince", GameSceneId.SelectPlace, true } })
		{
			StartToMap(false);
			// The sprite's '_locked' suffix must match whether the game lets the scene in.
			Assert.Equal(GameData.SharedData.IsSceneAllowEnter((GameSceneId)tCase[1]), !GameObject.Find((string)tCase[0]).GetComponent<UISprite>().spriteName.EndsWith("_locked"));
			Run("click " + tCase[0], "frames 60");
			Assert.True(GameObject.Find("Map").transform.localScale.x > 1f);
			// the scene's manager is made (its level objects are its own helper's concern); a locked one gets the lock mask
			TestEngine.RunUntil(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<GameSceneManagerBase>(), m => m.SceneId == (GameSceneId)tCase[1]), tCase[0] + "\n" + Tail(), 1500);
			// The unlocked scenes get 300 frames so that a late lock mask would still show before
			// the check.
			if ((bool)tCase[2])
				TestEngine.RunUntil(() => Active("UI_SceneLockMask(Clone)"), "lock mask", 600);
			else
				Run("frames 300");
			Assert.Equal((bool)tCase[2], Active("UI_SceneLockMask(Clone)"));
		}
	}

	[Fact]
	public void LockedScene_LockMaskOpensTheMiniStore_UnpaidStaysLocked_PaidUnlocks()
	{
		StartToMap(false);
		Assert.Equal("map_spa_locked", GameObject.Find("Map_SPA").GetComponent<UISprite>().spriteName);
		Run("click Map_SPA");
		UntilScene(GameSceneId.Spa);
		Assert.True(Active("UI_SceneLockMask(Clone)"));

		Run("click Common_Store", "frames 10");
		Assert.True(Active("UI_MiniStore(Clone)"));
		Assert.Equal(Localization.Get("txt_store_product_scenelimitation_spa"), GameObject.Find("Product_Single/Title").GetComponent<UILabel>().text);
		// the store answers unpaid: still locked; back closes the preview, then the mini store, the lock mask stays
		Run("click Product_Single", "frames 10", "click Store_Preview_Buy", "frames 10", "back", "frames 10", "back", "frames 10");
		Assert.False(Active("UI_MiniStore(Clone)"));
		Assert.True(Active("UI_SceneLockMask(Clone)"));
		Assert.False(GameData.SharedData.IsSceneAllowEnter(GameSceneId.Spa));

		// once the store answers the product paid, the lock mask lets the player in
		string tProduct = GamePluginManager.ShareManager.StoreProductBundleIdentifier(GameStoreProductId.SceneLimitation_Spa);
		// Reset in finally so that later tests meet a store that answers unpaid.
		NativeStoreKit.SetProductPaid(tProduct);
		try
		{
			Run("click Common_Store", "frames 10", "click Product_Single", "frames 10", "click Store_Preview_Buy", "frames 10", "click Store_Preview_Close", "frames 10");
		}
		finally
		{
			NativeStoreKit.SetProductPaid(tProduct, false);
		}
		Assert.True(GameData.SharedData.IsSceneAllowEnter(GameSceneId.Spa));
		Assert.False(Active("UI_SceneLockMask(Clone)"));
		Assert.Equal(GameSceneId.Spa, Main.CurSceneId);
	}

	[Fact]
	public void DailyPresent_KeepsTheMapStillUntilBackClosesIt()
	{
		StartToMap(false, () => PresentTakenDaysAgo(1));
		Assert.True(Active("UI_DailyPresent(Clone)"));
		Run("click Map_Makeup", "frames 200");
		Assert.Equal(GameSceneId.Map, Main.CurSceneId);

		Run("back", "frames 10");
		Assert.False(Active("UI_DailyPresent(Clone)"));
		// With the present closed the invitation has uses left, so the party opens without the
		// lock mask.
		Assert.True(GameData.SharedData.InvitationHasRemainingTimes);
		Run("click Map_Prince");
		UntilScene(GameSceneId.SelectPlace);
		Assert.False(Active("UI_SceneLockMask(Clone)"));
	}

	// the game reads the clock through DateTime.Now: a local time zone of one offset (a TZif file named by TZ) sets it
	static void UseTimeZone(int pOffsetMinutes)
	{
		// A minimal TZif file: magic, a zeroed version and reserved bytes, six big-endian counts,
		// one time type and its abbreviation.
		string tFile = NewFolder() + ".tzif";
		using (BinaryWriter tWriter = new BinaryWriter(File.Create(tFile)))
		{
			// The six counts are 0, 0, 0, 0, 1, 4 (no transitions, one type, 4 abbreviation
			// bytes), then the offset. Shifts with byte casts write negative offsets in two's
			// complement.
			tWriter.Write("TZif".ToCharArray());
			tWriter.Write(new byte[16]);
			// no transition, one type (its offset in seconds, big-endian) and its 4-byte abbreviation
			foreach (int tValue in new[] { 0, 0, 0, 0, 1, 4, pOffsetMinutes * 60 })
				tWriter.Write(new[] { (byte)(tValue >> 24), (byte)(tValue >> 16), (byte)(tValue >> 8), (byte)tValue });
			// The type's dst flag 0 and abbreviation index 0, then the 4 abbreviation bytes the
			// count promised.
			tWriter.Write("\0\0TST\0".ToCharArray());
		}
		Environment.SetEnvironmentVariable("TZ", tFile);
		// Without clearing the cache, TimeZoneInfo.Local and DateTime.Now would keep the old zone.
		TimeZoneInfo.ClearCachedData();
	}

	[Fact]
	public void Countdown_EndsAtMidnightWithThePresent_LaterPlacesTheCard()
	{
		string tZone = Environment.GetEnvironmentVariable("TZ");
		// the local clock at 23:58 and some seconds
		int tOffset = 1438 - (int)DateTime.UtcNow.TimeOfDay.TotalMinutes;
		tOffset = tOffset >= 720 ? tOffset - 1440 : tOffset;
		try
		{
			UseTimeZone(tOffset);
			StartToMap(false);
			Assert.True(Active("Label_RemainTime"));
			Assert.False(Active("UI_DailyPresent(Clone)"));

			// two minutes later the day has changed: the countdown ends with the day's present
			UseTimeZone(tOffset + 2);
			// The zone moved 2 minutes later puts local time past midnight, and the countdown must
			// end with the present.
			TestEngine.RunUntil(() => Active("Invitation_Later"), "present shown\n" + Tail());
			Run("click Invitation_Later", "frames 60");
			Assert.True(Active("Invitation_Card(Clone)"));
			Run("click Map_Prince");
			UntilScene(GameSceneId.SelectPlace);
		}
		finally
		{
			// A null value removes TZ again when it was unset before.
			Environment.SetEnvironmentVariable("TZ", tZone);
			TimeZoneInfo.ClearCachedData();
		}
	}

	[Fact]
	public void Gestures_DragMovesAndPinchScalesTheMapWithinItsEdges()
	{
		StartToMap(false);
		Transform tMap = GameObject.Find("Map").transform;
		Run("drag 600 400 500 350 10");
		// the first step starts the drag, the nine others move the map
		Assert.Equal(new Vector3(-90f, -45f, 0f), tMap.localPosition);

		// the map (2048×1536 on a 1024×768 screen) stops at its edge
		Run("drag 100 400 1000 400 10");
		// (2048 - 1024) / 2 = 512 is the furthest the map may move from the centre.
		Assert.Equal(512f, tMap.localPosition.x, 2);

		// pinching in shrinks it only down to the screen's size
		EngineHost.SetTouches(new Vector2(112, 400), new Vector2(912, 400));
		Run("frames 2");
		// The fingers start 800 apart and close by 76 per frame to 40 apart. The scale stops at
		// 0.5, since 1024 / 2048 keeps the map filling the screen.
		for (int i = 1; i <= 10; i++)
		{
			EngineHost.SetTouches(new Vector2(112 + i * 38, 400), new Vector2(912 - i * 38, 400));
			Run("frames 1");
		}
		EngineHost.SetTouches();
		Run("frames 2");
		Assert.Equal(0.5f, tMap.localScale.x, 3);
	}

	[Fact]
	public void HomeBackAndParentsButtons()
	{
		StartToMap(false);
		Run("click Main_ForParents", "frames 2", "click Main_TermsOfUse", "frames 2");
		// The web views appear only as lines in the console log.
		Assert.Contains("NativeWebView.Show: " + Localization.Get("url_for_parents"), mOut.ToString());
		Assert.Contains("NativeWebView.Show: " + Localization.Get("url_terms_of_use"), mOut.ToString());

		Run("click Common_Home");
		UntilScene(GameSceneId.Main);
		Run("click Main_Start");
		UntilScene(GameSceneId.Map);
		Run("back");
		UntilScene(GameSceneId.Main);
	}

	[Fact]
	public void RateUs_PointSwitchKeepsTheLaterFlag()
	{
		// the map clears GameData.CanShowRateUsPopup before it asks, so play never shows it: the map's own call is made here
		StartToMap(false);
		// A private method looked up by name. A rename makes GetMethod return null, and Invoke
		// then throws.
		MethodInfo tShow = typeof(GameMapSceneManager).GetMethod("showRateUs", BindingFlags.NonPublic | BindingFlags.Instance);
		tShow.Invoke(Map, null);
		Run("frames 2");
		Assert.True(Active("Popup_Retaus(Clone)"));
		Assert.True(Field<bool>(Map, "mRateUsIsProcessing"));

		Run("click Gutaus_Point");
		Assert.Equal("btn_retaus_point_off", GameObject.Find("Gutaus_Point").GetComponent<UISprite>().spriteName);
		Run("back", "frames 5");
		Assert.False(Active("Popup_Retaus(Clone)"));
		Assert.False(Field<bool>(Map, "mRateUsIsProcessing"));
		// Switching the point off does not clear the later flag.
		Assert.Equal(1, PlayerPrefs.GetInt("isShowPopupLater"));

		// "later" switched off: no popup again
		tShow.Invoke(Map, null);
		Run("frames 5");
		Assert.False(Active("Popup_Retaus(Clone)"));
		Assert.False(Field<bool>(Map, "mRateUsIsProcessing"));

		// feedback leads to its own popup, whose close ends the process
		PlayerPrefs.SetInt("isShowPopupLater", 0);
		// The flag is cleared here only so the popup may show again.
		tShow.Invoke(Map, null);
		Run("frames 2", "click Gutaus_FeedBack", "frames 2");
		Assert.True(Active("Popup_FeedBack(Clone)"));
		Run("click FeedBack_Close", "frames 5");
		Assert.False(Active("Popup_FeedBack(Clone)"));
		Assert.False(Field<bool>(Map, "mRateUsIsProcessing"));
		Assert.Equal(1, PlayerPrefs.GetInt("isShowPopupLater"));
	}

	[Fact]
	public void SelectPlace_PressHighlightsAPlace_FirstLeadsToTheSecondDance_MapAndBackReturn()
	{
		// Released scenes are stored as one '|'-separated list.
		StartToMap(false, () => PlayerPrefs.SetString("record_released_scenes", "SelectPlace|Dance|Dance_02"));
		Run("click Map_Prince");
		UntilScene(GameSceneId.SelectPlace);
		Assert.False(Active("UI_SceneLockMask(Clone)"));
		Assert.False(Active("Texture - Dance1Select"));

		GameObject tPlace = GameObject.Find("Texture - Dance1");
		// Pressed directly, so the highlight and the stopped tweener are seen while the press is
		// held.
		UICamera.Press(tPlace, true);
		Assert.True(Active("Texture - Dance1Select"));
		Assert.False(tPlace.GetComponent<UITweener>().enabled);
		UICamera.Press(tPlace, false);
		Assert.False(Active("Texture - Dance1Select"));

		Run("click UI - Sprite Button (map)");
		UntilScene(GameSceneId.Map);
		Run("click Map_Prince");
		UntilScene(GameSceneId.SelectPlace);
		Run("back");
		UntilScene(GameSceneId.Map);
		Run("click Map_Prince");
		UntilScene(GameSceneId.SelectPlace);
		Run("click Texture - Dance1");
		UntilScene(GameSceneId.Dance_02);
		UntilEntered<GameDanceSceneManager>();
	}
}
