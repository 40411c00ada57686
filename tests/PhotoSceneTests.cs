/*
 * Drives the photo scene end to end through the test host. Each test starts a game in a new or
 * given folder, walks from the main menu through Main_Start to the map, optionally buys the photo
 * product, then clicks Map_Photo and waits for the photo interface root. Helpers read back what
 * the scene shows: the centred background texture, console output captured around an action, and
 * reference counts on a background whose download is held back. A test that passes an earlier
 * folder back in starts from what the earlier run saved, so PlayerPrefs written there, such as the
 * background tip flag, carry over.
 */
using System;
using System.IO;
using RenreRia.GlobalCommon;
using UnityEngine;
using Xunit;
using static TestEngine;

// The photo scene, played from the start: main menu → Main_Start → map → Map_Photo.
public class PhotoSceneTests
{
	/// <summary>
	/// The same id is marked paid in the native store and then bought, so both uses must name the
	/// same product.
	/// </summary>
	const string cPhotoProduct = "spasalon.scenelimitation_photo";

	// to the map; when pBuy, the photo product is bought as the game does after a paid purchase
	static string StartAtMap(bool pBuy, string pDir = null)
	{
		string tDir = pDir;
		// With no folder given, a throwaway first start in a new folder only writes and saves
		// isFristOpenGame; the game is then started again so that run reads the flag as a
		// returning player's. With a folder given, its saved state is used as it is.
		if (tDir == null)
		{
			// a returning player: the map's first-open popups were closed in an earlier game
			tDir = NewFolder();
			GameHost.Start(tDir);
			PlayerPrefs.SetInt("isFristOpenGame", 1);
			PlayerPrefs.Save();
		}
		// This start is the one the test plays; after the priming start above it is a second start
		// in the same folder.
		GameHost.Start(tDir);
		TestEngine.RunUntil(() => GameObject.Find("Main_Start") != null, "main menu", 900);
		Do("frames 60");
		Do("click Main_Start");
		TestEngine.RunUntil(() => GameObject.Find("Map_Photo") != null, "map", 900);
		Do("frames 60");
		// The invitation popup does not show on every start, so it is closed only when present,
		// clearing the map before any later click.
		if (GameObject.Find("Invitation_Later") != null)
			Do("click Invitation_Later");
		Do("frames 30");
		if (pBuy)
		{
			// The store reports the product as paid only for this purchase. The finally clears the
			// flag even when the purchase wait fails, so later starts do not find the product
			// paid.
			NativeStoreKit.SetProductPaid(cPhotoProduct);
			try { TestEngine.RunUntil(TestEngine.Start(GamePluginManager.ShareManager.StoreKitPurchaseProduct(cPhotoProduct)), "purchase"); }
			finally { NativeStoreKit.SetProductPaid(cPhotoProduct, false); }
		}
		// Returned so a caller can start again later in the same saved state.
		return tDir;
	}

	/// <summary>
	/// Buys by default, because without the purchase the scene opens locked and most controls do
	/// nothing.
	/// </summary>
	static string EnterPhoto(bool pBuy = true, string pDir = null)
	{
		string tDir = StartAtMap(pBuy, pDir);
		Do("click Map_Photo");
		TestEngine.RunUntil(() => GameObject.Find("UI Root (2D) - Photo") != null, "photo scene", 900);
		Do("frames 60");
		return tDir;
	}

	// the background centred in front of the camera
	static string ShownBackground()
	{
		// Children of the background root sit side by side; the shown one is the active child at
		// local x within 0.01 of zero that has a texture. The result is null when no child is
		// centred, as in camera mode.
		foreach (Transform tChild in GameObject.FindWithTag("Scene_Background_Root").transform)
		{
			Texture tTexture = tChild.GetComponent<UITexture>().mainTexture;
			if (tChild.gameObject.activeSelf && Mathf.Abs(tChild.localPosition.x) < 0.01f && tTexture != null)
				return tTexture.name;
		}
		return null;
	}

	/// <summary>
	/// Console.Out is swapped for a StringWriter only while the action runs, and the finally
	/// restores it even if the action throws. The text returned is what the host printed for native
	/// calls during the action.
	/// </summary>
	static string Logged(Action pAction)
	{
		TextWriter tOut = Console.Out;
		StringWriter tLog = new StringWriter();
		Console.SetOut(tLog);
		try { pAction(); }
		finally { Console.SetOut(tOut); }
		return tLog.ToString();
	}

	static readonly string[] cShipped = { "bg_garden", "bg_beach", "bg_castle" };

	// a background that the server sends late: it arrives once mArrived is set
	class LateBackground : TallenorAssetBundleAssetRefData<Texture2D>
	{
		/// <summary>
		/// While false, data from the download is dropped before the base class sees it, so the
		/// asset never loads; setting it lets the data through.
		/// </summary>
		public bool mArrived;
		public LateBackground(string pFile) : base(Path.Combine(Application.streamingAssetsPath, "Dress/Backgrounds", pFile + ".texture"), -1) { }
		protected override void ObtainDatasFromWWW(WWW pWWW) { if (mArrived) base.ObtainDatasFromWWW(pWWW); }
		/// <summary>
		/// Counts the references the loaded asset holds, or 0 while nothing has loaded, so a test
		/// can tell how many background places took this texture.
		/// </summary>
		public int Uses { get { return mRCAssetObject == null ? 0 : mRCAssetObject.ReferenceCount; } }
	}

	// the scene with a fourth background, bg_lake, still on its way as the scene opens: it waits left of the first, bg_garden
	static void WithLateBackground(Action<LateBackground, LateBackground> pPlay)
	{
		StartAtMap(true);
		var tDatas = RenreRia.DressOrganization.TallenorDressAssetManager.SharedManager.BackgroundBundleDatas;
		// The shipped castle entry is kept so the finally can put it back and later tests see the
		// original dictionary.
		var tShipped = tDatas["bg_castle"];
		// bg_lake is built from bg_garden's file but stays held back; the castle replacement is
		// marked arrived from the start, so only its reference count differs from the shipped
		// entry.
		LateBackground tLake = new LateBackground("bg_garden"), tCastle = new LateBackground("bg_castle") { mArrived = true };
		tDatas["bg_castle"] = tCastle;
		tDatas["bg_lake"] = tLake;
		try
		{
			Do("click Map_Photo");
			TestEngine.RunUntil(() => GameObject.Find("UI Root (2D) - Photo") != null, "photo scene", 900);
			Do("frames 60");
			// The check sets tLake.mArrived itself at the moment it wants the late arrival.
			pPlay(tLake, tCastle);
		}
		finally { tDatas.Remove("bg_lake"); tDatas["bg_castle"] = tShipped; }
	}

	[Fact]
	public void LateBackground_IsNotTakenAfterTheCameraModeCleanedItsPlace()
	{
		WithLateBackground((tLake, tCastle) => {
			// The mode button is hidden in the shipped interface, so it is switched on by hand
			// before the click.
			GameObject.Find("UI Root (2D) - Photo").transform.Find("Photo_ModeSwitch").gameObject.SetActive(true);
			Do("click Photo_ModeSwitch", "frames 90");
			tLake.mArrived = true;
			Do("frames 5");
			// Camera mode has already cleared the late background's place, so the arrival must not
			// leave any reference on the texture.
			Assert.Equal(0, tLake.Uses);
		});
	}

	[Fact]
	public void LateBackgroundScrolledOut_ItsPlaceTakesTheNextBackgroundOnce()
	{
		WithLateBackground((tLake, tCastle) => {
			// A drag from x 900 to x 100 at the same height, in 20 steps, scrolls the background
			// sideways by 800 px.
			Do("drag 900 384 100 384 20", "frames 90");
			Assert.Equal(1, tCastle.Uses);
			tLake.mArrived = true;
			Do("frames 5");
			// Still one use after the late arrival, so that arrival did not make the castle fill a
			// place a second time.
			Assert.Equal(1, tCastle.Uses);
		});
	}

	[Fact]
	public void ImageButtons_CycleTheShippedBackgrounds()
	{
		EnterPhoto();
		string tFirst = ShownBackground();
		Assert.Contains(tFirst, cShipped);

		Do("click Photo_ImageNext");
		Do("frames 90");
		string tSecond = ShownBackground();
		Assert.Contains(tSecond, cShipped);
		// Next must show a different shipped background; Prev then has to bring back exactly the
		// first one.
		Assert.NotEqual(tFirst, tSecond);

		Do("click Photo_ImagePrev");
		Do("frames 90");
		Assert.Equal(tFirst, ShownBackground());
	}

	[Fact]
	public void PhotoGrid_PutsItsLinesOnTheThirds()
	{
		EnterPhoto();
		Transform tGrid = GameObject.Find("Photo_Grid").transform;
		// the interface is 768 high: each line lies a sixth of its width or height from the middle
		float tSixth = Screen.width * 768 / Screen.height / 6;
		Assert.Equal(new[] { -tSixth, tSixth, -128f, 128f }, new[] { tGrid.Find("LineLeft").localPosition.x, tGrid.Find("LineRight").localPosition.x,
			tGrid.Find("LineTop").localPosition.y, tGrid.Find("LineBottom").localPosition.y });
	}

	[Fact]
	public void DraggingTheBackground_ScrollsItAndHidesTheTipForGood()
	{
		string tDir = EnterPhoto();
		string tFirst = ShownBackground();
		Assert.NotNull(GameObject.FindWithTag("Tips_MoveBackground"));

		Do("drag 900 384 100 384 20");
		Do("frames 90");
		Assert.NotEqual(tFirst, ShownBackground());
		Assert.Null(GameObject.FindWithTag("Tips_MoveBackground"));
		// The drag hides the tip and saves moveBackgroundTip as 1.
		Assert.Equal(1, PlayerPrefs.GetInt("moveBackgroundTip"));

		// Entering again in the same folder reads that saved flag, so the tip must stay hidden.
		EnterPhoto(true, tDir);
		Assert.Null(GameObject.FindWithTag("Tips_MoveBackground"));
	}

	[Fact]
	public void PinchAndTwoFingerDrag_ScaleAndTurnTheCharacter()
	{
		EnterPhoto();
		Transform tRoot = GameObject.FindWithTag("Scene_Character_Root").transform;
		Transform tPlayer = GameObject.FindWithTag("Player").transform;
		float tScale = tRoot.localScale.x;

		// Two fingers start 24 px apart at x 500 and 524 and each moves 20 px outwards per frame;
		// at i = 10 they are at 300 and 724, 424 px apart, so this is a pinch outwards.
		for (int i = 0; i <= 10; i++)
		{
			EngineHost.SetTouches(new Vector2(500 - 20 * i, 384), new Vector2(524 + 20 * i, 384));
			EngineHost.RunFrames(1);
		}
		// No touches lifts both fingers; the two frames that follow let the release be handled
		// before the scale is read.
		EngineHost.SetTouches();
		EngineHost.RunFrames(2);
		Assert.True(tRoot.localScale.x > tScale, "pinched " + tRoot.localScale.x);

		float tYaw = tPlayer.localEulerAngles.y;
		for (int i = 0; i <= 10; i++)
		{
			// Both fingers sit one above the other (y 300 and 460) and move together from x 400 to
			// 600, a two-finger sideways drag that should turn the player.
			EngineHost.SetTouches(new Vector2(400 + 20 * i, 300), new Vector2(400 + 20 * i, 460));
			EngineHost.RunFrames(1);
		}
		EngineHost.SetTouches();
		EngineHost.RunFrames(2);
		Assert.NotEqual(tYaw, tPlayer.localEulerAngles.y);
	}

	[Fact]
	public void PhotoEffect_PlaysTheSceneParticles()
	{
		EnterPhoto();
		ParticleSystem tEffect = GameObject.FindWithTag("Scene_Character_ParticleEffect").GetComponent<ParticleSystem>();
		Assert.False(tEffect.isPlaying);

		Do("click Photo_Effect");
		// Checked with no frames run in between, so the click must start the particles at once.
		Assert.True(tEffect.isPlaying);
	}

	[Fact]
	public void EffectNextAndBack_SwitchTheEffectAndLeaveForSelectPlaceAndMainMenu()
	{
		string tDir = EnterPhoto();
		ParticleSystem tSuitEffect = GameObject.FindWithTag("Scene_Character_ParticleEffect").GetComponent<ParticleSystem>();

		// the suit effect (for five seconds), then the dressed effect, then the suit effect again
		Do("click Common_Effect");
		Assert.True(tSuitEffect.isPlaying);
		Do("frames 160");
		// After 160 frames the suit effect has stopped on its own.
		Assert.False(tSuitEffect.isPlaying);
		Do("click Common_Effect", "frames 1");
		Assert.False(tSuitEffect.isPlaying);
		// a sparkle burst on each dressed item, gone by itself when it is done
		Assert.NotNull(Sparkle(DressedIn("hair")));
		Assert.NotNull(Sparkle(DressedIn("dress")));
		Do("frames 90");
		// After 90 frames the dress sparkle has gone by itself.
		Assert.Null(Sparkle(DressedIn("dress")));
		Do("click Common_Effect");
		Assert.True(tSuitEffect.isPlaying);

		Do("click Common_Next");
		UntilScene(GameSceneId.SelectPlace);

		// Re-entering in the same folder puts the test back in the photo scene, this time to check
		// the back button.
		EnterPhoto(true, tDir);
		Do("click Common_Back");
		UntilScene(GameSceneId.Main);
		Assert.NotNull(GameObject.Find("Main_Start"));
	}

	[Fact]
	public void Shoot_WritesTheScreenAsPngAndShowsItInThePreview()
	{
		EnterPhoto();
		string tPath = GameMainController.SharedController.ScreenshotPath;
		// The file must not exist before shooting, so reading it afterwards proves this shot wrote
		// it.
		Assert.False(File.Exists(tPath));

		Do("click Common_Shoot");
		Do("frames 30");
		byte[] tBytes = File.ReadAllBytes(tPath);
		// The 2×2 size is only a starting size; LoadImage resizes the texture to the PNG's own
		// dimensions.
		Texture2D tShot = new Texture2D(2, 2);
		Assert.True(tShot.LoadImage(tBytes));
		Assert.Equal(Screen.width, tShot.width);
		Assert.Equal(Screen.height, tShot.height);
		// the watermark logo sits in the bottom-right corner, over a screen that renders black
		Assert.Equal(new Color32(255, 102, 178, 255), (Color32)tShot.GetPixel(Screen.width - Screen.width / 64 - 16, Screen.height / 64 + 8));
		Assert.Equal(new Color32(0, 0, 0, 255), (Color32)tShot.GetPixel(10, 10));

		Texture tShown = GameObject.Find("Photo").GetComponent<UITexture>().mainTexture;
		Assert.Equal(Screen.width, tShown.width);
		// The preview shows no share button of that name.
		Assert.Null(GameObject.Find("Share_Facebook"));

		Do("click Share_Closed");
		Do("frames 5");
		// Closing the preview removes both the popup and the Photo texture; the effect click that
		// follows shows the scene answers input again.
		Assert.Null(GameObject.Find("common_photo_preview_popup(Clone)"));
		Assert.Null(GameObject.Find("Photo"));
		Do("click Photo_Effect");
		Assert.True(GameObject.FindWithTag("Scene_Character_ParticleEffect").GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void ShareButtons_PassTheScreenshotOn()
	{
		EnterPhoto();
		string tPath = GameMainController.SharedController.ScreenshotPath;
		Do("click Common_Shoot");
		Do("frames 30");

		Do("click Share_Btn");
		// The share button passes the screenshot path to ShareManager.
		Assert.Equal(tPath, ShareManager.Instance.LastSharedPath);

		// Mail and album saving go through native calls, which the host only prints, so the test
		// inspects captured console text.
		string tLog = Logged(() => { Do("click Share_Mail"); Do("frames 3"); });
		Assert.Contains("NativeSharing.ShareByMail", tLog);
		Assert.Contains(tPath, tLog);

		tLog = Logged(() => { Do("click Share_PhotoAlbum"); Do("frames 3"); });
		Assert.Contains("com.jalvivex.mhszd.UnityHelper.getHelper.savePhoto", tLog);
	}

	[Fact]
	public void BackKey_ClosesThePreviewThenLeavesForTheMap()
	{
		EnterPhoto();
		Do("click Common_Shoot");
		Do("frames 30");
		Assert.NotNull(GameObject.Find("Share_Closed"));

		// The first back closes only the preview and the photo scene stays; the second leaves for
		// the map.
		Do("back");
		Do("frames 5");
		Assert.Null(GameObject.Find("Share_Closed"));
		Assert.NotNull(GameObject.Find("UI Root (2D) - Photo"));

		Do("back");
		TestEngine.RunUntil(() => GameObject.Find("Map_Photo") != null, "back on the map", 900);
	}

	[Fact]
	public void WithoutThePurchase_TheSceneIsLockedUntilBoughtInTheMiniStore()
	{
		// Entered without buying, the scene shows the Common_Store lock and the effect button must
		// not start the particles.
		EnterPhoto(false);
		Do("frames 30");
		Assert.NotNull(GameObject.Find("Common_Store"));
		Do("click Photo_Effect");
		Assert.False(GameObject.FindWithTag("Scene_Character_ParticleEffect").GetComponent<ParticleSystem>().isPlaying);

		// bought as a player buys it: the lock's unlock button, then the product in the mini store
		NativeStoreKit.SetProductPaid(cPhotoProduct);
		try
		{
			Do("click Common_Store");
			TestEngine.RunUntil(() => GameObject.Find("Product_Single") != null, "mini store");
			Do("click Product_Single", "frames 5", "click Store_Preview_Buy", "frames 5", "click Store_Preview_Close");
			// The scene counts as unlocked only once both the lock and the store product are gone.
			TestEngine.RunUntil(() => GameObject.Find("Common_Store") == null && GameObject.Find("Product_Single") == null, "unlocked");
		}
		finally { NativeStoreKit.SetProductPaid(cPhotoProduct, false); }
		Do("frames 30");
		Do("click Photo_Effect");
		Assert.True(GameObject.FindWithTag("Scene_Character_ParticleEffect").GetComponent<ParticleSystem>().isPlaying);
	}

	// the shipped interface hides Photo_ModeSwitch and Photo_ImageAlbum; shown again, they meet a device without camera or album picture
	[Fact]
	public void HiddenModeAndAlbumButtons_MeetNoCameraAndACancelledPick()
	{
		EnterPhoto();
		string tFirst = ShownBackground();
		GameObject tModeSwitch = GameObject.Find("UI Root (2D) - Photo").transform.Find("Photo_ModeSwitch").gameObject;
		GameObject tAlbum = GameObject.Find("UI Root (2D) - Photo").transform.Find("Photo_ImageAlbum").gameObject;
		Assert.False(tModeSwitch.activeSelf);
		Assert.False(tAlbum.activeSelf);

		tModeSwitch.SetActive(true);
		Do("click Photo_ModeSwitch");
		Do("frames 90");
		// In camera mode no background is centred, and with no camera on the host no camera switch
		// appears.
		Assert.Null(ShownBackground());
		Assert.Null(GameObject.Find("Photo_CameraSwitch"));

		Do("click Photo_ModeSwitch");
		Do("frames 60");
		// Switching back must restore the very background shown before.
		Assert.Equal(tFirst, ShownBackground());

		tAlbum.SetActive(true);
		Do("click Photo_ImageAlbum");
		Do("frames 3");
		// After a cancelled album pick the scene still answers the effect button and keeps its
		// background.
		Do("click Photo_Effect");
		Assert.True(GameObject.FindWithTag("Scene_Character_ParticleEffect").GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal(tFirst, ShownBackground());
	}
}
