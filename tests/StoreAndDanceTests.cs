/*
 * Exercises the embedded download managers, the store product record and the dance tap buttons
 * directly, without going through the menus. The download managers are found and created by
 * reflection. Their coroutines run on a bare object through TestEngine.Start and RunUntil, and
 * results reach locals through callbacks. Each test begins from TestEngine.Fresh, so engine state
 * comes from a new folder. The dance-button test subscribes to the static sendScore event and
 * unsubscribes in finally, so no later test keeps its handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Boomlagoon.JSON;
using RenreRia.EmbeddedAdvertising;
using RenreRia.GlobalCommon;
using UnityEngine;
using Xunit;

public class StoreAndDanceTests
{
	// the download managers are internal to the game: reached as the game calls them
	static IEnumerator CallManager<T>(string pType, string pMethod, params object[] pArgs)
	{
		// The type is looked up by name in the assembly that holds TallenorDanceButtonIndexData,
		// under the RenreRia.EmbeddedAdvertising namespace.
		Type tType = typeof(TallenorDanceButtonIndexData).Assembly.GetType("RenreRia.EmbeddedAdvertising." + pType);
		// A new instance is made with the parameterless constructor, and the named public method
		// is invoked with pArgs. The returned IEnumerator does nothing until something runs it.
		return (IEnumerator)tType.GetMethod(pMethod).Invoke(Activator.CreateInstance(tType), pArgs);
	}

	static TallenorDanceButtonIndexData DownloadDance(string pPath)
	{
		// The callback stores the parsed data, so tResult stays null when the manager reports
		// null. RunUntil fails the test if the coroutine has not ended within its default 600
		// frames.
		TallenorDanceButtonIndexData tResult = null;
		Action<TallenorDanceButtonIndexData> tDone = d => tResult = d;
		TestEngine.RunUntil(TestEngine.Start(CallManager<TallenorDanceButtonIndexData>("TallenorDanceDataManager", "DownloadDanceData", pPath, tDone)), "dance download ends");
		return tResult;
	}

	[Fact]
	public void DanceData_ShippedJsonParsesIntoButtonTimings()
	{
		string tDir = TestEngine.Fresh();
		// The dance.json shipped in streaming assets. DanceDataUrl holds just the file name
		// "dance.json".
		TallenorDanceButtonIndexData tData = DownloadDance(Path.Combine(Application.streamingAssetsPath, "dance.json"));

		Assert.Equal("dance.json", tData.DanceDataUrl);
		// Twelve steps. Step 0 shows at time 6 with one button at (-250, 120). Step 3 is a
		// two-button step, so its one-button list is null rather than empty.
		Assert.Equal(12, tData.AppDatas.Length);
		Assert.Equal(6f, tData.AppDatas[0].ShowTime);
		Assert.Equal(-250f, tData.AppDatas[0].oneButtonClickDatas[0].ButtonPosX);
		Assert.Equal(120f, tData.AppDatas[0].oneButtonClickDatas[0].ButtonPosY);
		Assert.Null(tData.AppDatas[3].oneButtonClickDatas);
		TallenorDanceTwoButtonClickData tTwo = tData.AppDatas[3].twoButtonClickDatas[0];
		Assert.Equal(new[] { -220f, 0f, 220f, 0f }, new[] { tTwo.Button1PosX, tTwo.Button1PosY, tTwo.Button2PosX, tTwo.Button2PosY });

		// another data version, a file without update data, or no file at all give nothing
		string tOld = Path.Combine(tDir, "old.json");
		// Version "0.0" is not accepted, so the download reports null even though showButtonData
		// is present.
		File.WriteAllText(tOld, "{\"danceDataUrl\":\"x\",\"updateData\":{\"version\":\"0.0\",\"showButtonData\":[{\"showtime\":1}]}}");
		Assert.Null(DownloadDance(tOld));
		// A file with no updateData also reports null.
		File.WriteAllText(tOld, "{\"danceDataUrl\":\"x\"}");
		Assert.Null(DownloadDance(tOld));
		// A missing file reports null instead of failing the coroutine.
		Assert.Null(DownloadDance(Path.Combine(tDir, "missing.json")));

		TallenorDanceButtonIndexData tInit = new TallenorDanceButtonIndexData();
		// Calling Init directly with version "0.1" succeeds and reads showtime 2.5 into the first
		// step.
		Assert.True(tInit.Init("u", JSONObject.Parse("{\"version\":\"0.1\",\"showButtonData\":[{\"showtime\":2.5,\"oneButtonClick\":[{\"buttonPosX\":1,\"buttonPosY\":2}]}]}")));
		Assert.Equal(2.5f, tInit.AppDatas[0].ShowTime);
		// With the version but no showButtonData, Init returns false.
		Assert.False(new TallenorDanceButtonIndexData().Init("u", JSONObject.Parse("{\"version\":\"0.1\"}")));
	}

	[Fact]
	public void AdImageDownload_IsSavedUnderItsMD5NameInTheCache()
	{
		string tDir = TestEngine.Fresh();
		string tUrl = "file://" + Path.Combine(EngineHost.ResourcesPath, "brush", "brush.png");
		Texture2D tTexture = null;
		Action<Texture2D> tDone = t => tTexture = t;
		// The arguments are the URL, the index 3 and the callback. The index matters for the cache
		// name checked below.
		TestEngine.RunUntil(TestEngine.Start(CallManager<Texture2D>("TallenorAdDownloadManager", "DownloadImage", tUrl, 3, tDone)), "image download ends");

		Assert.Equal(32, tTexture.width);
		// MD5String gives the lowercase hex MD5 digest, shown on the standard "abc" input.
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", TallenorAdHelper.MD5String("abc"));
		// The cache name is the MD5 of the URL with "3" appended. Its path lies under
		// temporaryCachePath, and its bytes equal the source file's.
		string tSaved = TallenorAdHelper.GetLocalFilePath(TallenorAdHelper.MD5String(tUrl + 3));
		Assert.StartsWith(Application.temporaryCachePath, tSaved);
		Assert.Equal(File.ReadAllBytes(Path.Combine(EngineHost.ResourcesPath, "brush", "brush.png")), File.ReadAllBytes(tSaved));

		// an index that cannot be fetched reports null
		bool tReported = false;
		TallenorAdIndexData tIndex = null;
		Action<TallenorAdIndexData> tIndexDone = d => { tIndex = d; tReported = true; };
		// An index file that does not exist still calls the callback, with null.
		TestEngine.RunUntil(TestEngine.Start(CallManager<TallenorAdIndexData>("TallenorAdDownloadManager", "DownloadIndexData", "file://" + Path.Combine(tDir, "none.json"), tIndexDone)), "index download ends");
		Assert.True(tReported);
		Assert.Null(tIndex);
	}

	[Fact]
	public void RemoveAdsProduct_ObtainedByPurchaseAndKept()
	{
		string tDir = TestEngine.Fresh();
		GameData tData = GameData.SharedData;
		// Init loads the record of the fresh folder. Before any purchase, neither the remove-ads
		// content nor AdsIsRemoved is set.
		tData.Init();
		GameStoreProductItemContentRemoveAdsData tContent = new GameStoreProductItemContentRemoveAdsData();
		string tBundle = GamePluginManager.ShareManager.StoreProductBundleIdentifier(GameStoreProductId.RemoveAds);
		// The Unlock_All product is kept to show that buying RemoveAds does not mark other
		// products.
		TallenorStoreProductItemData tAll = tData.StoreProductDatas.Find(p => p.BundleId == GamePluginManager.ShareManager.StoreProductBundleIdentifier(GameStoreProductId.Unlock_All));
		Assert.False(tContent.IsObtained());
		Assert.False(tData.AdsIsRemoved);

		// Purchasing by bundle id marks only that product's contents as obtained.
		tData.PurchaseStoreProduct(tBundle);
		Assert.True(tContent.IsObtained());
		Assert.True(tData.StoreProductDatas.Find(p => p.BundleId == tBundle).IsContentsObtained);
		Assert.False(tAll.IsContentsObtained);

		// Resetting the engine on the same folder and calling Init again reloads the record.
		// AdsIsRemoved coming back true shows the purchase was stored.
		EngineHost.Reset(tDir);
		tData.Init();
		Assert.True(tData.AdsIsRemoved);
	}

	/// <summary>
	/// Buttons start at scale 2. The test can then see setButtonPosition reset the scale to 1 and
	/// the button grow back to 2 over 30 frames.
	/// </summary>
	static T NewDanceButton<T>(string pName) where T : DanceSceneButton
	{
		GameObject tObj = new GameObject(pName);
		tObj.transform.localScale = new Vector3(2, 2, 2);
		return tObj.AddComponent<T>();
	}

	[Fact]
	public void DanceButtons_TapInTimeScores_LateOrBlockedDoNot()
	{
		TestEngine.Fresh();
		List<int> tScores = new List<int>();
		Action<int> tOnScore = s => tScores.Add(s);
		// sendScore is static, so every button made here reports into tScores.
		DanceSceneButton.sendScore += tOnScore;
		try
		{
			// One step with a single button at (10, 20) and a pair at x -5 and 5.
			TallenorDanceButtonData tStep = TallenorDanceButtonData.PhaseData(JSONObject.Parse(
				"{\"showtime\":1,\"oneButtonClick\":[{\"buttonPosX\":10,\"buttonPosY\":20}],\"twoButtonClick\":[{\"button1PosX\":-5,\"button1PosY\":0,\"button2PosX\":5,\"button2PosY\":0}]}"));

			DanceSceneButtonClick tInTime = NewDanceButton<DanceSceneButtonClick>("in_time");
			tInTime.init();
			// true lets taps score. The position is taken from the step's first one-button entry.
			tInTime.setButtonPosition(tStep.oneButtonClickDatas[0], true);
			Assert.Equal(new Vector3(10, 20, 0), tInTime.transform.localPosition);
			Assert.Equal(1f, tInTime.transform.localScale.x);
			// After 30 frames the button is full size. A tap then sends 3, and within one frame
			// the button is destroyed; Unity's == reports destroyed objects as null.
			EngineHost.RunFrames(30);
			Assert.Equal(2f, tInTime.transform.localScale.x);
			UICamera.Click(tInTime.gameObject);
			EngineHost.RunFrames(1);
			Assert.Equal(new[] { 3 }, tScores);
			Assert.True(tInTime == null);

			// not tapped: it expires as a miss, once
			DanceSceneButtonClick tLate = NewDanceButton<DanceSceneButtonClick>("late");
			tLate.init();
			tLate.setButtonPosition(tStep.oneButtonClickDatas[0], true);
			// Left untapped for 60 frames, it sends 0 once and is gone, so the host no longer
			// delivers a click to it.
			EngineHost.RunFrames(60);
			Assert.Equal(new[] { 3, 0 }, tScores);
			Assert.False(UICamera.Click(tLate.gameObject));

			// while the dancer is angry taps count for nothing
			DanceSceneButtonClick tBlocked = NewDanceButton<DanceSceneButtonClick>("blocked");
			tBlocked.init();
			// false blocks scoring: neither the tap nor the expiry 60 frames later adds a score,
			// leaving the count at 2.
			tBlocked.setButtonPosition(tStep.oneButtonClickDatas[0], false);
			EngineHost.RunFrames(30);
			UICamera.Click(tBlocked.gameObject);
			EngineHost.RunFrames(60);
			Assert.Equal(2, tScores.Count);

			// two targets: the first tap hides it, the second scores the worse of both
			GameObject tObj = new GameObject("double");
			DanceSceneButtonDoubleClick tDouble = tObj.AddComponent<DanceSceneButtonDoubleClick>();
			tDouble.button1 = new GameObject("b1");
			tDouble.button2 = new GameObject("b2");
			// Both targets are children of the holder, which positions them from the two-button
			// data, button1 at x -5.
			tDouble.button1.transform.parent = tDouble.button2.transform.parent = tObj.transform;
			tDouble.init();
			tDouble.setButtonPosition(tStep.twoButtonClickDatas[0], true);
			Assert.Equal(-5f, tDouble.button1.transform.localPosition.x);
			EngineHost.RunFrames(30);
			// The first tap only hides button1 and sends nothing. The single score, 2, comes from
			// the tap on button2 five frames later.
			UICamera.Click(tDouble.button1);
			Assert.False(tDouble.button1.activeSelf);
			Assert.Equal(2, tScores.Count);
			EngineHost.RunFrames(5);
			UICamera.Click(tDouble.button2);
			Assert.Equal(new[] { 3, 0, 2 }, tScores);
		}
		finally
		{
			// Removing the handler keeps a static subscriber from outliving this test.
			DanceSceneButton.sendScore -= tOnScore;
		}
	}
}
