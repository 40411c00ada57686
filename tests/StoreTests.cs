/*
 * Plays the store, mini store, reward ads, app shelf and daily present from a started game. It
 * drives the game with GameHost commands and TestEngine's Do and Run helpers, then reads results
 * from widget labels, scene state, PlayerPrefs and the captured console, where NativeStoreKit and
 * NativeAlertView calls leave lines. StartToMap seeds PlayerPrefs right after GameHost.Start and
 * before any frame runs, so the first-visit flag and the present date are in place when the map
 * opens. Paid purchases are switched on with NativeStoreKit.SetProductPaid and off again in
 * finally, so the setting stays off for later tests even when an assertion fails. Tests that check
 * what is kept restart in the same folder.
 */
using System;
using System.Globalization;
using System.IO;
using RenreRia.DressOrganization;
using RenreRia.EmbeddedAdvertising;
using UnityEngine;
using Xunit;
using static TestEngine;

// The store, ads and the daily invitation, played from the start (parallelization is off in TestEngine.cs).
public class StoreTests
{
	// a returning player (no first-visit popups) reaches the map; pPresentDate is the day of the last daily present
	static StringWriter StartToMap(string pFolder, DateTime pPresentDate)
	{
		StringWriter tOut = new StringWriter();
		Console.SetOut(tOut);
		GameHost.Start(pFolder);
		// Both are written before any frame runs. The date uses the invariant culture, so its
		// yyyy-MM-dd text does not depend on the machine's locale.
		PlayerPrefs.SetInt("isFristOpenGame", 1);
		PlayerPrefs.SetString("record_daily_present_date", pPresentDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
		// Forty-five frames pass the splash. The 120 frames after Main_Start cover the load and
		// the transition to the map.
		GameHost.Execute("frames 45");
		GameHost.Execute("click Main_Start");
		GameHost.Execute("frames 120");
		Assert.Equal(GameSceneId.Map, GameMainController.SharedController.CurSceneId);
		return tOut;
	}

	static StringWriter StartToMap()
	{
		// Today's date means today's present was already taken, so no daily popup opens on the
		// map.
		return StartToMap(NewFolder(), DateTime.Today);
	}

	// what the scenes' Common_Store and the map's Map_Store buttons call
	static void OpenStore()
	{
		GameStoreController tStore = GameStoreController.SharedController;
		// The coroutine runs on the store controller itself with true, and five frames later the
		// store instance must exist.
		tStore.StartCoroutine(tStore.UpdateProductInfosAndEnterStore(true));
		GameHost.Execute("frames 5");
		Assert.NotNull(GameObject.Find("UI_Store(Clone)"));
	}

	static void OpenMiniStore(GameStoreProductId pProductId)
	{
		GameStoreController tStore = GameStoreController.SharedController;
		tStore.StartCoroutine(tStore.UpdateProductInfosAndShowMiniStore(pProductId));
		GameHost.Execute("frames 5");
		Assert.NotNull(GameObject.Find("UI_MiniStore(Clone)"));
	}

	static string Label(string pPath)
	{
		GameObject tLabel = GameObject.Find(pPath);
		// Returns null instead of throwing when no active object has that path.
		return tLabel == null ? null : tLabel.GetComponent<UILabel>().text;
	}

	static void StoreIsClosed()
	{
		// Closed means both store instances are gone, no store work is in progress, the popup flag
		// is clear and the screen mask no longer catches clicks.
		Assert.Null(GameObject.Find("UI_Store(Clone)"));
		Assert.Null(GameObject.Find("UI_MiniStore(Clone)"));
		Assert.False(GameStoreController.SharedController.StoreIsProcessing);
		Assert.False(GameMainController.SharedController.ScreenPopupIsShowing);
		Assert.False(GameMainController.SharedController.MainScreenMask.ColliderEnabled);
	}

	[Fact]
	public void Store_ShowsTitlesAndPricesAndLeavesByCloseOrBack()
	{
		StringWriter tOut = StartToMap();
		OpenStore();

		// All six product ids were requested from the native store and all six answered. The
		// titles and prices shown come from that answer.
		Assert.Contains("NativeStoreKit.RequestProductInfos: 6 of 6", tOut.ToString());
		Assert.Equal("Remove Ads", Label("Product_RemoveAds/Title"));
		Assert.Equal("$0.99", Label("Product_RemoveAds/Price"));
		Assert.Equal("Unlock Everything", Label("Product_Unlock_All/Title"));
		Assert.Equal("$5.99", Label("Product_Unlock_All/Price"));
		Assert.Equal("$1.99", Label("Product_SceneLimitation_Dance/Price"));
		// The full store offers Restore and has no Store_GodMode button.
		Assert.NotNull(GameObject.Find("Store_Restore"));
		Assert.Null(GameObject.Find("Store_GodMode"));
		Assert.True(GameMainController.SharedController.ScreenPopupIsShowing);

		Assert.Equal("clicked Store_Close", GameHost.Execute("click Store_Close"));
		GameHost.Execute("frames 3");
		StoreIsClosed();

		OpenStore();
		// back closes the store the same way as Store_Close and leaves the map current.
		GameHost.Execute("back");
		GameHost.Execute("frames 3");
		StoreIsClosed();
		Assert.Equal(GameSceneId.Map, GameMainController.SharedController.CurSceneId);
	}

	[Fact]
	public void Store_UnpaidPurchaseUnlocksNothingAndRestoreFindsNothing()
	{
		StringWriter tOut = StartToMap();
		OpenStore();

		// No product is marked paid, so the purchase fails and an alert says so. The scene stays
		// locked and its price is still shown.
		Do("click Product_SceneLimitation_Spa", "frames 5", "click Store_Preview_Buy", "frames 5");
		Assert.Contains("NativeStoreKit.Purchase: spasalon.scenelimitation_spa -> failed", tOut.ToString());
		Assert.Contains("NativeAlertView.Show: Info / The purchase was not completed.", tOut.ToString());
		Assert.False(GameData.SharedData.IsSceneAllowEnter(GameSceneId.Spa));
		Assert.Equal("$1.99", Label("Product_SceneLimitation_Spa/Price"));

		Do("click Store_Preview_Close", "frames 3");
		// With nothing paid, Restore reports nothing to restore and leaves ads on.
		GameHost.Execute("click Store_Restore");
		GameHost.Execute("frames 5");
		Assert.Contains("NativeAlertView.Show: Info / There was nothing to restore.", tOut.ToString());
		Assert.False(GameData.SharedData.AdsIsRemoved);

		// the store is still usable after both
		GameHost.Execute("click Store_Close");
		GameHost.Execute("frames 3");
		StoreIsClosed();
		// No purchase reached the record: the stored product list is an empty string.
		Assert.Equal(0, PlayerPrefs.GetString("record_purchased_products").Length);
	}

	[Fact]
	public void Store_PaidRemoveAdsIsKeptAndSkipsTheInterstitial()
	{
		string tFolder = NewFolder();
		StringWriter tOut = StartToMap(tFolder, DateTime.Today);
		// Marked paid before the store opens, so the Buy tap below succeeds.
		NativeStoreKit.SetProductPaid("spasalon.removeads");
		try
		{
			OpenStore();
			Do("click Product_RemoveAds", "frames 5", "click Store_Preview_Buy", "frames 5", "click Store_Preview_Close", "frames 5");
		}
		finally
		{
			NativeStoreKit.SetProductPaid("spasalon.removeads", false);
		}
		Assert.Contains("NativeStoreKit.Purchase: spasalon.removeads -> paid", tOut.ToString());
		Assert.True(GameData.SharedData.AdsIsRemoved);
		// A bought product loses its price label, while other products keep theirs.
		Assert.Null(GameObject.Find("Product_RemoveAds/Price"));
		Assert.Equal("$1.99", Label("Product_Dresses/Price"));

		// bought once: a second tap only says so
		GameHost.Execute("click Product_RemoveAds");
		GameHost.Execute("frames 3");
		Assert.Contains("NativeAlertView.Show: Info / You have already unlocked this.", tOut.ToString());
		GameHost.Execute("click Store_Close");
		GameHost.Execute("frames 3");

		// the record keeps it, and entering MakeUp goes straight in (no interstitial is asked for)
		StartToMap(tFolder, DateTime.Today);
		Assert.True(GameData.SharedData.AdsIsRemoved);
		// Three hundred frames cover the move to MakeUp. The scene is current and its transition
		// has finished.
		GameHost.Execute("click Map_Makeup");
		GameHost.Execute("frames 300");
		Assert.Equal(GameSceneId.MakeUp, GameMainController.SharedController.CurSceneId);
		Assert.True(GameMainController.SharedController.SceneSwitchTransitionFinished);
	}

	[Fact]
	public void MiniStore_BuyingTheSceneUnlocksItAndShopLeadsToTheStore()
	{
		StringWriter tOut = StartToMap();
		// The mini store for one product shows it as Product_Single next to the Unlock_All offer.
		OpenMiniStore(GameStoreProductId.SceneLimitation_Spa);
		Assert.Equal("Spa", Label("Product_Single/Title"));
		Assert.Equal("$1.99", Label("Product_Single/Price"));
		Assert.Equal("$5.99", Label("Product_Unlock_All/Price"));

		// Store_Shop replaces the mini store with the full store.
		GameHost.Execute("click Store_Shop");
		GameHost.Execute("frames 5");
		Assert.Null(GameObject.Find("UI_MiniStore(Clone)"));
		Assert.NotNull(GameObject.Find("UI_Store(Clone)"));
		GameHost.Execute("click Store_Close");
		GameHost.Execute("frames 3");
		StoreIsClosed();

		OpenMiniStore(GameStoreProductId.SceneLimitation_Spa);
		// Only the spa product is paid, so the purchase releases Spa and nothing else, as the
		// checks below show.
		NativeStoreKit.SetProductPaid("spasalon.scenelimitation_spa");
		try
		{
			Do("click Product_Single", "frames 5", "click Store_Preview_Buy", "frames 5", "click Store_Preview_Close", "frames 5");
		}
		finally
		{
			NativeStoreKit.SetProductPaid("spasalon.scenelimitation_spa", false);
		}
		// a mini store closes itself after a purchase
		StoreIsClosed();
		Assert.True(GameData.SharedData.IsSceneAllowEnter(GameSceneId.Spa));
		Assert.False(GameData.SharedData.IsSceneAllowEnter(GameSceneId.Photo));
	}

	[Fact]
	public void LockedScene_MiniStoreProductShowsItsPreview_BuyGoesToStoreKit_CloseOutsideAndBackLeaveIt()
	{
		StringWriter tOut = StartToMap();
		// Photo is still locked, and its scene's Common_Store opens the mini store whose single
		// product is Photo's.
		Do("click Map_Photo");
		UntilScene(GameSceneId.Photo);
		Do("click Common_Store", "frames 10", "click Product_Single", "frames 5");
		// The preview popup titles the product from the native store's answer.
		Assert.Equal("Photo Studio", Label("common_store_preview_popup(Clone)/Preview_Content/Title"));

		Do("click Store_Preview_Buy", "frames 5");
		Assert.Contains("NativeStoreKit.Purchase: spasalon.scenelimitation_photo -> failed", tOut.ToString());
		Assert.Contains("NativeAlertView.Show: Info / The purchase was not completed.", tOut.ToString());

		// the close button, a click outside and the back key each close it; the mini store stays
		foreach (string tClose in new[] { "click Store_Preview_Close", "click ScreenMask", "back" })
		{
			// The preview is opened again only when it is not showing, so each of the three
			// closings starts from an open preview.
			if (!Active("common_store_preview_popup(Clone)"))
				Do("click Product_Single", "frames 5");
			Do(tClose, "frames 5");
			Assert.False(Active("common_store_preview_popup(Clone)"));
			Assert.True(Active("UI_MiniStore(Clone)"));
		}
		// Exactly one purchase line means none of the closings started a purchase.
		Assert.Single(tOut.ToString().Split('\n'), pLine => pLine.StartsWith("NativeStoreKit.Purchase"));
		Do("click Store_Close", "frames 5");
		StoreIsClosed();
		Assert.False(GameData.SharedData.IsSceneAllowEnter(GameSceneId.Photo));
		// After the store closes, the Photo scene still shows its lock mask.
		Assert.True(Active("UI_SceneLockMask(Clone)"));
	}

	[Fact]
	public void Restore_GivesBackEveryContentOfAPaidUnlockAll()
	{
		StringWriter tOut = StartToMap();
		// The princess dress pack is locked before the restore.
		Assert.True(TallenorDressAssetManager.SharedManager.DressModelPackIsLocked("princess"));
		NativeStoreKit.SetProductPaid("spasalon.unlock_all");
		try
		{
			OpenStore();
			// Restoring with Unlock_All marked paid gives back all of its contents.
			GameHost.Execute("click Store_Restore");
			GameHost.Execute("frames 5");
		}
		finally
		{
			NativeStoreKit.SetProductPaid("spasalon.unlock_all", false);
		}
		Assert.Contains("NativeAlertView.Show: Info / Your purchases have been restored.", tOut.ToString());
		GameData tData = GameData.SharedData;
		// Unlock_All releases ads, the invitation limit, the princess pack and all five scenes.
		// The price labels of Unlock_All and of the products it covers are gone.
		Assert.True(tData.AdsIsRemoved);
		Assert.True(tData.InvitationTimesLimitationIsReleased);
		Assert.False(TallenorDressAssetManager.SharedManager.DressModelPackIsLocked("princess"));
		foreach (GameSceneId tScene in new[] { GameSceneId.Spa, GameSceneId.Photo, GameSceneId.Photo_02, GameSceneId.SelectPlace, GameSceneId.Dance })
			Assert.True(tData.IsSceneReleasedAllowEnter(tScene));
		foreach (string tProduct in new[] { "Unlock_All", "Dresses", "RemoveAds", "SceneLimitation_Photo" })
			Assert.Null(GameObject.Find("Product_" + tProduct + "/Price"));
	}

	[Fact]
	public void RewardAd_UnlocksOnlyWhenTheAdReportsItWatched()
	{
		StartToMap();
		// A bare item whose effect prefab carries a ParticleSystem, so an unlock shows as a
		// particle system under the item.
		GameUnlockItemController tItem = new GameObject("dress_icon").AddComponent<GameUnlockItemController>();
		tItem.unlockEffectObjectPrefab = new GameObject("unlock_effect", typeof(ParticleSystem));
		bool? tResult = null;
		tItem.StartCoroutine(tItem.ShowRewardAdsUnlockItem(pResult => tResult = pResult));
		TestEngine.RunUntil(() => tResult.HasValue, "the ad answers");
		// Unless the ad reports it was watched, the result is false and no effect is added.
		Assert.False(tResult.Value);
		Assert.Null(tItem.GetComponentInChildren<ParticleSystem>());

		// A static switch read through AndroidJavaObject. It is reset in finally so other tests
		// see unwatched ads.
		AndroidJavaObject.RewardAdIsWatched = true;
		try
		{
			tResult = null;
			tItem.StartCoroutine(tItem.ShowRewardAdsUnlockItem(pResult => tResult = pResult));
			TestEngine.RunUntil(() => tResult.HasValue, "the ad answers");
		}
		finally
		{
			AndroidJavaObject.RewardAdIsWatched = false;
		}
		Assert.True(tResult.Value);
		// On success the effect is spawned under the item and playing, and music is on afterwards.
		Assert.True(tItem.GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.True(GameMainController.SharedController.MusicIsOn);
	}

	static UITexture ShelfIcon
	{
		// The first slot of the app shelf.
		get { return GameObject.Find("Texture_MoreApp/0").GetComponent<UITexture>(); }
	}

	[Fact]
	public void AppShelf_ShowsTheIconsOfTheLocalAdIndexAndCachesThem()
	{
		string tFolder = NewFolder();
		StartToMap(tFolder, DateTime.Today);
		// Waits up to 900 frames for the shelf to show the first app's icon, then up to 900 more
		// for it to move on to the next one.
		TestEngine.RunUntil(() => ShelfIcon.mainTexture != null && ShelfIcon.mainTexture.name == "ballet_icon", "the first app's icon shows", 900);
		Assert.Equal(4, ShelfIcon.mainTexture.width);
		TestEngine.RunUntil(() => ShelfIcon.mainTexture.name == "bakery_icon", "the next app's icon shows", 900);

		string tIconUrl = "https://ads.tallenor.example/ballet_icon.png";
		// The cache name is the MD5 of the icon URL with the index 0 appended, the same scheme as
		// the image download test.
		string tCached = TallenorAdHelper.GetLocalFilePath(TallenorAdHelper.MD5String(tIconUrl + 0));
		// The cached bytes equal the copy under StreamingAssets/AdIndex.
		Assert.Equal(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "AdIndex", "ballet_icon.png")), File.ReadAllBytes(tCached));
		// The index's update time is kept in PlayerPrefs.
		Assert.Equal("2016-05-01 10:00:00", PlayerPrefs.GetString("tallenor_ad_update_time"));
	}

	[Fact]
	public void AppShelf_WithoutTheAdServerKeepsItsOwnIcon()
	{
		StringWriter tOut = new StringWriter();
		Console.SetOut(tOut);
		GameHost.Start(NewFolder());
		// Removing the ad server's entry from the host's URL map before any frame runs makes the
		// index download fail.
		EngineHost.UrlMap.Remove("https://ads.tallenor.example/");
		GameHost.Execute("frames 300");
		Assert.Contains("IndexDataDownloadFinished: index data download failed", tOut.ToString());
		// The shelf keeps its built-in icon and reports that no ad is displaying.
		Assert.Equal("app_shelf_icon_spasalon", ShelfIcon.mainTexture.name);
		Assert.False(TallenorAppShelfIconController.AdIsDisplaying);
	}

	[Fact]
	public void DailyPresent_AppearsOncePerDayAndGivesAnInvitation()
	{
		string tFolder = NewFolder();
		// A present taken yesterday means today's present popup opens on the map. SelectPlace is
		// still locked.
		StartToMap(tFolder, DateTime.Today.AddDays(-1));
		GameHost.Execute("frames 5");
		Assert.NotNull(GameObject.Find("UI_DailyPresent(Clone)"));
		Assert.False(GameData.SharedData.IsSceneAllowEnter(GameSceneId.SelectPlace));

		// Even Later grants the invitation: the popup closes, a card appears on Map_Prince,
		// invitations remain and SelectPlace can be entered.
		Assert.Equal("clicked Invitation_Later", GameHost.Execute("click Invitation_Later"));
		GameHost.Execute("frames 5");
		Assert.Null(GameObject.Find("UI_DailyPresent(Clone)"));
		Assert.NotNull(GameObject.Find("Map_Prince/Invitation_Card(Clone)"));
		Assert.True(GameData.SharedData.InvitationHasRemainingTimes);
		Assert.True(GameData.SharedData.IsSceneAllowEnter(GameSceneId.SelectPlace));
		Assert.False(GameMainController.SharedController.ScreenPopupIsShowing);

		// the same day: no present, the invitation card is still there
		GameHost.Execute("pause");
		GameHost.Start(tFolder);
		GameHost.Execute("frames 45");
		GameHost.Execute("click Main_Start");
		GameHost.Execute("frames 125");
		Assert.Null(GameObject.Find("UI_DailyPresent(Clone)"));
		Assert.NotNull(GameObject.Find("Map_Prince/Invitation_Card(Clone)"));
	}

	[Fact]
	public void DailyPresent_UsedUpTodayShowsTheTimeLeftAndGoEntersTheParty()
	{
		// today's present was taken and used: only the time to the next one shows
		StartToMap(NewFolder(), DateTime.Today);
		GameHost.Execute("frames 5");
		Assert.Null(GameObject.Find("UI_DailyPresent(Clone)"));
		// The label reads hh:mm:ss and must parse to between 0 and 86400 seconds, at most one day.
		string tLeft = Label("Invitation_RemainTime(Clone)/Label_RemainTime");
		TimeSpan tSpan = TimeSpan.ParseExact(tLeft, "hh\\:mm\\:ss", CultureInfo.InvariantCulture);
		Assert.InRange(tSpan.TotalSeconds, 0, 86400);

		// a day later: Go takes the new invitation straight to the party
		StartToMap(NewFolder(), DateTime.Today.AddDays(-2));
		// Two days back gives a new present, and Invitation_Go reaches SelectPlace within 300
		// frames.
		GameHost.Execute("frames 5");
		GameHost.Execute("click Invitation_Go");
		GameHost.Execute("frames 300");
		Assert.Equal(GameSceneId.SelectPlace, GameMainController.SharedController.CurSceneId);
	}
}
