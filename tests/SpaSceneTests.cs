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
		// the daily present of a new day greets the player on the map
		if (GameObject.Find("Invitation_Later") != null)
			GameHost.Execute("click Invitation_Later");
		GameHost.Execute("frames 60");
		// the character stands at z 0: the camera looks at it from the front (see /work/requests-host.md)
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
		Assert.StartsWith("clicked", GameHost.Execute("click category_" + pName));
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
		Assert.Contains(GameObject.Find("stooge").GetComponentsInChildren<SkinnedMeshRenderer>(), r => r.name.StartsWith("towel_01"));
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
			GameHost.Execute("frames 20");
		}
		Assert.False(tSpa.mOperationsResults["pimple"]);
		for (int i = 0; i < 6; i++)
		{
			DragProp(Prop("spa_01_pimple_02"), new Vector2(tPimples[i, 0], tPimples[i, 1]));
			GameHost.Execute("frames 20");
		}
		GameHost.Execute("frames 40");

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
		GameHost.Execute("frames 20");
		Assert.False(tSpa.mOperationsResults["steam"]);

		DragProp(Prop("spa_01_steam_01"), new Vector2(0.5f, 0.5f), 1, 100);
		GameHost.Execute("frames 20");
		Assert.True(tSpa.mOperationsResults["steam"]);
	}

	[Fact]
	public void Next_ScoresTheFinishedSteps_AndGoesToTheDressScene()
	{
		GameSpaSceneManager tSpa = EnterSpa();
		ChooseCategory("steam");
		DragProp(Prop("spa_01_steam_01"), new Vector2(0.5f, 0.5f), 1, 100);
		GameHost.Execute("frames 40");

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
