/*
 * Plays the spa scene's treatment steps through the test host. Each test starts the game into the
 * spa, then drags tray props over the stooge's face at texture coordinates, washes with the
 * showerhead, and checks the per-step flags in mOperationsResults, pixels of the face textures and
 * which props the tray offers next. Target points come from the mark tables in GameData, so each
 * test aims wherever this run placed the marks. PropMove and Wash turn a point on the face into a
 * screen drag, and Shown counts sprite names in the host's show output.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static TestEngine;

// The spa scene, entered as a player does: main menu, map, Map_SPA (the scene released in the game's record, as after a purchase).
public class SpaSceneTests
{
	static GameSpaSceneManager EnterSpa()
	{
		// The scene manager is looked up right after entering, and the assert makes a failed entry
		// stop here rather than in a later step.
		StartToSpa();
		GameSpaSceneManager tSpa = UnityEngine.Object.FindObjectOfType<GameSpaSceneManager>();
		Assert.NotNull(tSpa);
		return tSpa;
	}

	static string F(float pValue)
	{
		// Invariant culture keeps the decimal point a dot in drag commands on every machine, so
		// 12.5 is never written as 12,5.
		return pValue.ToString(CultureInfo.InvariantCulture);
	}

	static void ChooseCategory(string pName)
	{
		// The host's reply must start with "clicked", so a missing category button fails at once;
		// the 30 frames let the tray refill.
		Assert.StartsWith("clicked", GameHost.Execute("click category_" + pName));
		GameHost.Execute("frames 30");
	}

	static GameUIDragButton Prop(string pName)
	{
		// Returns the first tray button whose item name matches and throws when the tray does not
		// hold that prop.
		foreach (GameUIDragButton tProp in UnityEngine.Object.FindObjectsOfType<GameUIDragButton>())
			if (tProp.ItemData.name == pName)
				return tProp;
		throw new Exception("no prop " + pName);
	}

	static Collider Face
	{
		get { return GameObject.Find("stooge").GetComponentInChildren<MegaMorph>().GetComponent<Collider>(); }
	}

	static Vector3 FacePoint(Vector2 pUV)
	{
		// Maps a texture point to the face collider's local space: UV (0.5, 0.5) becomes local (0,
		// 0, −0.5), and (1, 1) becomes (0.5, 0.5, −0.5), before it is turned into world space.
		return Face.transform.TransformPoint(new Vector3(pUV.x - 0.5f, pUV.y - 0.5f, -0.5f));
	}

	static float[,] Marks
	{
		// Each row holds a mark's u and v on the face.
		get { return GameData.SharedData.mRandMaskMarkPos; }
	}

	// the move that brings the prop's working point from the tray over the face at pUV
	static Vector2 PropMove(GameUIDragButton pProp, Vector2 pUV)
	{
		// The prop's start is measured on its own UI camera, the target on the main camera. The
		// move subtracts resPointPos so the prop's working point, not its centre, lands on the
		// face.
		Vector2 tStart = NGUITools.FindCameraForLayer(pProp.gameObject.layer).WorldToScreenPoint(pProp.transform.position);
		// For example, a prop at screen (100, 50), a face point at (500, 400) and resPointPos (20,
		// 10) give a move of (380, 340).
		return (Vector2)Camera.main.WorldToScreenPoint(FacePoint(pUV)) - (Vector2)pProp.ItemData.resPointPos - tStart;
	}

	// drags the prop (by its shown sprite) over the face at pUV, then lets it go back to the tray
	static void DragProp(string pName, Vector2 pUV, int pSteps = 4)
	{
		GameUIDragButton tProp = Prop(pName);
		Vector2 tMove = PropMove(tProp, pUV);
		// The drag grabs the prop by its icon sprite's name and moves it by the offset in pSteps
		// steps; the host must reply "dragged".
		Assert.StartsWith("dragged", GameHost.Execute("drag " + tProp.IconSprite.spriteName + " " + F(tMove.x) + " " + F(tMove.y) + " " + pSteps));
	}

	// a prop held over the face: one step there, then resting pFrames frames before it is let go
	static void HoldProp(string pName, Vector2 pUV, int pFrames)
	{
		GameUIDragButton tProp = Prop(pName);
		Vector2 tMove = PropMove(tProp, pUV);
		// One step takes the prop there, and pFrames then counts the frames it rests over the face
		// before release.
		Assert.StartsWith("dragged", GameHost.Execute("drag " + tProp.IconSprite.spriteName + " " + F(tMove.x) + " " + F(tMove.y) + " 1 " + pFrames));
	}

	// takes the showerhead by its handle and moves it until its water (aimed at the look-at point) lands on the face at pUV and a bit beyond
	static void Wash(Vector2 pUV)
	{
		Transform tNozzle = GameObject.Find("nozzle_001(Clone)").transform;
		Vector3 tLookAt = GameObject.Find("nozzleLookAt").transform.position, tHit = FacePoint(pUV);
		// The aim lies on the line from the look-at point through the face point, at the nozzle's
		// depth: with look-at z 0, face z 10 and nozzle z 5 the factor is 0.5, so the aim is the
		// midpoint.
		Vector3 tAim = tLookAt + (tHit - tLookAt) * ((tNozzle.position.z - tLookAt.z) / (tHit.z - tLookAt.z));
		Vector2 tFrom = Camera.main.WorldToScreenPoint(tNozzle.position);
		// The drag goes 1.2 times the screen distance to the aim, so the water runs a bit past the
		// mark.
		Vector2 tTo = tFrom + ((Vector2)Camera.main.WorldToScreenPoint(tAim) - tFrom) * 1.2f;
		Assert.Equal("dragged", GameHost.Execute("drag " + F(tFrom.x) + " " + F(tFrom.y) + " " + F(tTo.x) + " " + F(tTo.y) + " 40"));
		// The 20 frames after each wash let the wash act on the face before the next check.
		GameHost.Execute("frames 20");
	}

	static void Smear(string pProp, float[,] pMarks)
	{
		// One drag per mark row, with 15 frames between drags so each smear is applied before the
		// next.
		for (int i = 0; i < pMarks.GetLength(0); i++)
		{
			DragProp(pProp, new Vector2(pMarks[i, 0], pMarks[i, 1]));
			GameHost.Execute("frames 15");
		}
	}

	// the showerhead over every mark, until the step is done
	static void WashUntilDone(GameSpaSceneManager pSpa, string pStep)
	{
		// Washes at most the first six marks and stops as soon as the step's flag turns true.
		for (int i = 0; i < 6 && !pSpa.mOperationsResults[pStep]; i++)
			Wash(new Vector2(Marks[i, 0], Marks[i, 1]));
	}

	// how many active sprites of that name the host shows
	static int Shown(string pSprite)
	{
		// The \b keeps longer names from counting: sign_yandai does not match sign_yandai_x, since
		// the underscore is a word character.
		return Regex.Matches(GameHost.Execute("show"), "sprite=" + pSprite + @"\b").Count;
	}

	static Color FacePixel(string pTexture, Vector2 pUV)
	{
		Material tMaterial = Face.GetComponent<Renderer>().material;
		// A null name reads the main texture; other names read that texture slot of the face
		// material.
		Texture2D tCanvas = (Texture2D)(pTexture == null ? tMaterial.mainTexture : tMaterial.GetTexture(pTexture));
		// The UV is scaled and truncated to a pixel: u 0.5 on a 512-wide texture reads column 256.
		return tCanvas.GetPixel((int)(pUV.x * tCanvas.width), (int)(pUV.y * tCanvas.height));
	}

	[Fact]
	public void Cleanser_DraggedOverTheFace_PaintsTheFaceCanvas()
	{
		EnterSpa();
		Vector2 tUV = new Vector2(0.5f, 0.5f);
		Color tBefore = FacePixel("_DetailTex1", tUV);

		DragProp("spa_01_cleanser_01", tUV);

		// The cleanser raises the alpha of the face's _DetailTex1 canvas at the point it touched.
		Assert.True(FacePixel("_DetailTex1", tUV).a > tBefore.a);
		Assert.True(GameObject.Find("stooge").GetComponent<Animation>().IsPlaying("spa_open_eyes"));
		// the stooge wears the towel of the hidden "towel" category, which has no button in the panel
		Assert.Contains(GameObject.Find("stooge").GetComponentsInChildren<SkinnedMeshRenderer>(), r => r.name.StartsWith("towel_01"));
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<GameUIDressCategoryFrameSpriteButton>(), b => b.ItemData.Name == "towel");
	}

	[Fact]
	public void Showerhead_WashesOffTheCleanser_ThenTheCorneum_AndTheSpaMovesOnToThePimples()
	{
		GameSpaSceneManager tSpa = EnterSpa();
		Vector2 tMark = new Vector2(Marks[0, 0], Marks[0, 1]);
		Smear("spa_01_cleanser_01", Marks);
		float tSmeared = FacePixel("_DetailTex1", tMark).a;
		Assert.False(tSpa.mOperationsResults["cleanser"]);

		Wash(tMark);
		// One wash already lowers the alpha; washing until the step is done clears it to zero.
		Assert.True(FacePixel("_DetailTex1", tMark).a < tSmeared);
		WashUntilDone(tSpa, "cleanser");
		Assert.Equal(0f, FacePixel("_DetailTex1", tMark).a);
		// The 40 frames let the spa move on to the next step before the corneum is smeared.
		GameHost.Execute("frames 40");

		Smear("spa_01_corneum_01", Marks);
		WashUntilDone(tSpa, "corneum");
		GameHost.Execute("frames 40");

		Assert.True(tSpa.mOperationsResults["corneum"]);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<GameUIDragButton>(), p => p.ItemData.name == "spa_01_pimple_01");
	}

	[Fact]
	public void Mask_WashesOffOnlyOnceBothCucumbersLayOnTheEyes()
	{
		GameSpaSceneManager tSpa = EnterSpa();
		ChooseCategory("mask");
		Smear("spa_01_mask_01", Marks);
		WashUntilDone(tSpa, "mask");
		// The smeared mask does not count as washed off while no cucumbers lie on the eyes.
		Assert.False(tSpa.mOperationsResults["mask"]);

		// Three drags of the cucumber prop: only two may be placed.
		for (int i = 0; i < 3; i++)
		{
			DragProp("spa_01_mask_04", new Vector2(0.5f, 0.6f));
			GameHost.Execute("frames 20");
		}
		// two cucumbers lie on the eyes and the plate is empty: a third is refused
		Assert.Equal(2, Shown("party_spa_ui_huanggua"));
		Assert.Equal(1, Shown("party_spa_ui_tuopan_panzi"));

		WashUntilDone(tSpa, "mask");
		GameHost.Execute("frames 40");

		Assert.True(tSpa.mOperationsResults["mask"]);
		Assert.Equal(0, Shown("party_spa_ui_huanggua"));
		// Finishing the mask removes the cucumbers and offers the steam prop next.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<GameUIDragButton>(), p => p.ItemData.name == "spa_01_steam_01");
	}

	[Fact]
	public void PimpleProps_RemoveEveryPimple_AndTheSpaMovesOnToTheMask()
	{
		GameSpaSceneManager tSpa = EnterSpa();
		ChooseCategory("pimple");
		float[,] tPimples = GameData.SharedData.mRandPimplePos;
		Vector2 tFirst = new Vector2(tPimples[0, 0], tPimples[0, 1]);
		Color tBefore = FacePixel(null, tFirst);

		for (int i = 0; i < 6; i++)
		{
			DragProp("spa_01_pimple_01", new Vector2(tPimples[i, 0], tPimples[i, 1]));
			// The pain animation is checked right after the first pimple, before any frames pass.
			if (i == 0)
				Assert.True(GameObject.Find("stooge").GetComponent<Animation>().IsPlaying("spa_pain"));
			GameHost.Execute("frames 20");
		}
		// The first pimple prop alone does not finish the step; the second must cover every pimple
		// spot as well.
		Assert.False(tSpa.mOperationsResults["pimple"]);
		Smear("spa_01_pimple_02", tPimples);
		GameHost.Execute("frames 40");

		Assert.True(tSpa.mOperationsResults["pimple"]);
		// The main face texture under the first pimple has changed once the step is done.
		Assert.NotEqual(tBefore, FacePixel(null, tFirst));
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<GameUIDragButton>(), p => p.ItemData.name == "spa_01_mask_01");
	}

	[Fact]
	public void Steam_HeldOverTheFace_FinishesWhenTheRingRunsOut()
	{
		GameSpaSceneManager tSpa = EnterSpa();
		ChooseCategory("steam");

		// one second over the face: the ring (3 s) is not through
		HoldProp("spa_01_steam_01", new Vector2(0.5f, 0.5f), 30);
		GameHost.Execute("frames 20");
		// Held 30 frames, then 20 more, is not enough; the 100-frame hold below finishes the step.
		Assert.False(tSpa.mOperationsResults["steam"]);

		HoldProp("spa_01_steam_01", new Vector2(0.5f, 0.5f), 100);
		GameHost.Execute("frames 20");
		Assert.True(tSpa.mOperationsResults["steam"]);
	}

	[Fact]
	public void PouchAndConcealer_ShowTheirSigns_AndAreDoneOnceEveryMarkIsCovered()
	{
		GameSpaSceneManager tSpa = EnterSpa();
		ChooseCategory("pouch");
		// The pouch sign shows on entering the category and is gone once the pouch marks are
		// covered, when the concealer sign appears.
		Assert.Equal(1, Shown("sign_yandai"));

		Smear("spa_01_pouch_01", GameData.SharedData.mRandPouchMarkPos);
		GameHost.Execute("frames 40");

		Assert.True(tSpa.mOperationsResults["pouch"]);
		Assert.Equal(0, Shown("sign_yandai"));
		Assert.Equal(1, Shown("sign_queban"));
		Smear("spa_01_concealer_01", GameData.SharedData.mRandconcealerMarkPos);
		GameHost.Execute("frames 40");

		Assert.True(tSpa.mOperationsResults["concealer"]);
		Assert.Equal(0, Shown("sign_queban"));
		// After the concealer, the perfume prop is offered.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<GameUIDragButton>(), p => p.ItemData.name == "spa_01_perfume_01");
	}

	[Fact]
	public void Perfume_SprayedThreeTimesInOneGo_FinishesTheSpa()
	{
		GameSpaSceneManager tSpa = EnterSpa();
		ChooseCategory("perfume");

		// a short spray (0.5 s) is not enough
		DragProp("spa_01_perfume_01", new Vector2(0.5f, 0.5f), 10);
		GameHost.Execute("frames 20");
		Assert.False(tSpa.mOperationsResults["perfume"]);

		// The shine effect is absent before the perfume step finishes.
		Assert.Null(Face.transform.Find("spa_effect(Clone)"));

		// the third spray runs the ring out: the face shines
		DragProp("spa_01_perfume_01", new Vector2(0.5f, 0.5f), 40);
		GameHost.Execute("frames 20");
		Assert.True(tSpa.mOperationsResults["perfume"]);
		// Once the perfume step finishes, the shine effect hangs under the face.
		Assert.NotNull(Face.transform.Find("spa_effect(Clone)"));
	}

	[Fact]
	public void Next_ScoresFivePerFinishedStep_AndGoesToTheDressScene()
	{
		EnterSpa();
		ChooseCategory("steam");
		HoldProp("spa_01_steam_01", new Vector2(0.5f, 0.5f), 100);
		GameHost.Execute("frames 40");
		ChooseCategory("perfume");
		DragProp("spa_01_perfume_01", new Vector2(0.5f, 0.5f), 40);
		GameHost.Execute("frames 40");

		Assert.Equal("clicked Common_Next", GameHost.Execute("click Common_Next"));
		GameHost.Execute("frames 400");

		// Only the steam and perfume steps were finished, so 2 × 5 = 10.
		Assert.Equal(10, GameScoreManager.SharedScore.SceneScore(GameSceneNames.SPA));
		Assert.Equal(GameSceneId.Dress, UnityEngine.Object.FindObjectOfType<GameSceneManagerBase>().SceneId);
	}

	[Fact]
	public void MapOrBack_LeaveWithoutAScoreWhenNothingWasFinished()
	{
		// Both ways out are checked, each from a fresh start.
		foreach (string tLeave in new[] { "click Common_Map", "back" })
		{
			EnterSpa();
			// The spa score is set to 0 first, so a leftover score cannot hide a leak; the
			// cleanser drag then starts a step without finishing it.
			GameScoreManager.SharedScore.setModelWithoutItem(GameSceneNames.SPA, 0);
			DragProp("spa_01_cleanser_01", new Vector2(0.5f, 0.5f));
			GameHost.Execute("frames 20");

			GameHost.Execute(tLeave);
			GameHost.Execute("frames 400");

			Assert.Equal(0, GameScoreManager.SharedScore.SceneScore(GameSceneNames.SPA));
			Assert.Equal(GameSceneId.Map, UnityEngine.Object.FindObjectOfType<GameSceneManagerBase>().SceneId);
			// Leaving removes the stooge along with the scene.
			Assert.Null(GameObject.Find("stooge"));
		}
	}

	// the spa listens to finger down and up; once it is left the detectors no longer hold it
	[Fact]
	public void Leaving_LetsGoOfTheFingerDownAndUpHandlers()
	{
		EnterSpa();
		GameHost.Execute("click Common_Map");
		GameHost.Execute("frames 400");
		RenreRia.SceneManagement.ITallenorSceneManagerController tMain = GameMainController.SharedController;
		// The private delegate fields of both recognizers are read by reflection. The check passes
		// when a field is empty or when none of its handlers has a GameSpaSceneManager as target.
		foreach (Delegate tHandlers in new Delegate[] {
			(Delegate)typeof(FingerDownDetector).GetField("OnFingerDown", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tMain.GestureFingerDownRecognizer),
			(Delegate)typeof(FingerUpDetector).GetField("OnFingerUp", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tMain.GestureFingerUpRecognizer) })
			Assert.True(tHandlers == null || Array.TrueForAll(tHandlers.GetInvocationList(), h => !(h.Target is GameSpaSceneManager)));
	}
}
