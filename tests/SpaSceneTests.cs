using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using RenreRia.DressOrganization;
using Xunit;

// The spa scene, entered as a player does: main menu, map, Map_SPA (the scene released in the game's record, as after a purchase).
public class SpaSceneTests
{
	static GameSpaSceneManager EnterSpa()
	{
		string tDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		EngineHost.Reset(tDir);
		PlayerPrefs.SetString("record_released_scenes", "Spa");
		PlayerPrefs.SetInt("isFristOpenGame", 1);
		PlayerPrefs.Save();
		GameHost.Start(tDir);
		GameHost.Execute("frames 300");
		GameHost.Execute("click Main_Start");
		GameHost.Execute("frames 300");
		// level objects the spa looks up (see /work/requests-host.md), only when the start does not build them yet
		Transform tSceneRoot = GameObject.FindWithTag("Scene_Root").transform;
		foreach (string tTag in new[] { "Scene_Prop_Root", "Scene_Nozzle_Root" })
			if (GameObject.FindWithTag(tTag) == null) { GameObject tGo = new GameObject(tTag); tGo.tag = tTag; tGo.transform.parent = tSceneRoot; }
		if (Camera.main.transform.position == Vector3.zero)
			Camera.main.transform.position = new Vector3(0, 0, -10);
		Assert.Equal("clicked Map_SPA", GameHost.Execute("click Map_SPA"));
		GameHost.Execute("frames 400");
		GameSpaSceneManager tSpa = UnityEngine.Object.FindObjectOfType<GameSpaSceneManager>();
		Assert.NotNull(tSpa);
		return tSpa;
	}

	static void ChooseCategory(string pName)
	{
		foreach (GameUIDressCategoryFrameSpriteButton tButton in UnityEngine.Object.FindObjectsOfType<GameUIDressCategoryFrameSpriteButton>())
			if (tButton.ItemData.Name == pName)
				Assert.True(UICamera.Click(tButton.gameObject));
		GameHost.Execute("frames 30");
	}

	static GameUIDragButton Prop(string pName)
	{
		foreach (GameUIDragButton tProp in UnityEngine.Object.FindObjectsOfType<GameUIDragButton>())
			if (tProp.ItemData.name == pName)
				return tProp;
		throw new Exception("no prop " + pName);
	}

	static Collider Face
	{
		get { return GameObject.Find("stooge").GetComponentInChildren<MegaMorph>().GetComponent<Collider>(); }
	}

	// drags the prop from the tray until its working point is over the face at pUV, resting pFramesPerStep frames on the way
	static void DragProp(GameUIDragButton pProp, Vector2 pUV, int pSteps = 4, int pFramesPerStep = 0)
	{
		Camera tUICamera = NGUITools.FindCameraForLayer(pProp.gameObject.layer);
		Vector2 tStart = tUICamera.WorldToScreenPoint(pProp.transform.position);
		Vector2 tFace = Camera.main.WorldToScreenPoint(Face.transform.TransformPoint(new Vector3(pUV.x - 0.5f, pUV.y - 0.5f, -0.5f)));
		Vector2 tTarget = tFace - (Vector2)pProp.ItemData.resPointPos;
		Assert.True(UICamera.Drag(pProp.gameObject, tTarget - tStart, pSteps, pFramesPerStep));
		GameHost.Execute("frames 20");
	}

	static Color FacePixel(string pTexture, Vector2 pUV)
	{
		Material tMaterial = Face.GetComponent<Renderer>().material;
		Texture2D tCanvas = (Texture2D)(pTexture == null ? tMaterial.mainTexture : tMaterial.GetTexture(pTexture));
		return tCanvas.GetPixel((int)(pUV.x * tCanvas.width), (int)(pUV.y * tCanvas.height));
	}

	[Fact]
	public void Cleanser_DraggedOverTheFace_PaintsTheFaceCanvas()
	{
		GameSpaSceneManager tSpa = EnterSpa();
		Vector2 tUV = new Vector2(0.5f, 0.5f);
		Color tBefore = FacePixel("_DetailTex1", tUV);

		DragProp(Prop("spa_01_cleanser_01"), tUV);

		Assert.True(FacePixel("_DetailTex1", tUV).a > tBefore.a);
		Assert.True(GameObject.Find("stooge").GetComponent<Animation>().IsPlaying("spa_open_eyes"));
		// the stooge wears the towel of the hidden "towel" category, which has no button in the panel
		Assert.Equal("towel_01", TallenorDressController.SharedController.CurrStyleItemData("towel").StyleItemInfo.name);
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<GameUIDressCategoryFrameSpriteButton>(), b => b.ItemData.Name == "towel");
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
			DragProp(Prop("spa_01_pimple_01"), new Vector2(tPimples[i, 0], tPimples[i, 1]));
			if (i == 0)
				Assert.True(GameObject.Find("stooge").GetComponent<Animation>().IsPlaying("spa_pain"));
		}
		Assert.False(tSpa.mOperationsResults["pimple"]);
		for (int i = 0; i < 6; i++)
			DragProp(Prop("spa_01_pimple_02"), new Vector2(tPimples[i, 0], tPimples[i, 1]));
		GameHost.Execute("frames 60");

		Assert.True(tSpa.mOperationsResults["pimple"]);
		Assert.NotEqual(tBefore, FacePixel(null, tFirst));
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<GameUIDragButton>(), p => p.ItemData.name == "spa_01_mask_01");
	}

	[Fact]
	public void Steam_HeldOverTheFace_FinishesWhenTheRingRunsOut()
	{
		GameSpaSceneManager tSpa = EnterSpa();
		ChooseCategory("steam");

		// one second over the face: the ring (3 s) is not through
		DragProp(Prop("spa_01_steam_01"), new Vector2(0.5f, 0.5f), 1, 30);
		Assert.False(tSpa.mOperationsResults["steam"]);

		DragProp(Prop("spa_01_steam_01"), new Vector2(0.5f, 0.5f), 1, 100);
		Assert.True(tSpa.mOperationsResults["steam"]);
	}

	[Fact]
	public void Next_ScoresTheFinishedSteps_AndGoesToTheDressScene()
	{
		GameSpaSceneManager tSpa = EnterSpa();
		ChooseCategory("steam");
		DragProp(Prop("spa_01_steam_01"), new Vector2(0.5f, 0.5f), 1, 100);

		Assert.Equal("clicked Common_Next", GameHost.Execute("click Common_Next"));
		GameHost.Execute("frames 400");

		Assert.Equal(5, GameScoreManager.SharedScore.SceneScore(GameSceneNames.SPA));
		Assert.Equal(GameSceneId.Dress, UnityEngine.Object.FindObjectOfType<GameSceneManagerBase>().SceneId);
	}

	[Fact]
	public void Map_LeavesWithoutAScoreWhenNothingWasFinished()
	{
		GameSpaSceneManager tSpa = EnterSpa();
		GameScoreManager.SharedScore.setModelWithoutItem(GameSceneNames.SPA, 0);
		DragProp(Prop("spa_01_cleanser_01"), new Vector2(0.5f, 0.5f));

		Assert.Equal("clicked Common_Map", GameHost.Execute("click Common_Map"));
		GameHost.Execute("frames 400");

		Assert.Equal(0, GameScoreManager.SharedScore.SceneScore(GameSceneNames.SPA));
		Assert.Equal(GameSceneId.Map, UnityEngine.Object.FindObjectOfType<GameSceneManagerBase>().SceneId);
		Assert.Null(GameObject.Find("stooge"));
	}
}
