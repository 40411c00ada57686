using System;
using System.Globalization;
using System.IO;
using RenreRia.GlobalCommon;
using UnityEngine;
using Xunit;

// The makeup scene played from the start: map → Map_Makeup, a category, an item, then the prop dragged onto the face.
public class MakeupSceneTests
{
	static void EnterMakeup()
	{
		GameHost.Start(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
		Run("frames 300", "click Main_Start");GameMainController.SharedController.WillSwitchNextScene(GameSceneId.MakeUp);
		// the level's prop root (see report: the host should build it)
		if (GameObject.FindWithTag("Scene_Prop_Root") == null)
		{
			GameObject tPropRoot = new GameObject("Scene_Prop_Root");
			tPropRoot.tag = "Scene_Prop_Root";
			tPropRoot.transform.parent = Camera.main.transform;
			tPropRoot.transform.localPosition = new Vector3(0, 0, 1);
		}
		Run("frames 700");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameMakeUpSceneManager>());
	}

	static void Run(params string[] pCommands)
	{
		foreach (string tCommand in pCommands)
		{
			string tResult = GameHost.Execute(tCommand);
			Assert.False(tResult.StartsWith("no active") || tResult.StartsWith("click refused"), tCommand + ": " + tResult);
		}
	}

	// a player taps the category button that shows this category's icon
	static void ChooseCategory(string pCategory)
	{
		foreach (GameUIDressCategoryFrameSpriteButton tButton in UnityEngine.Object.FindObjectsOfType<GameUIDressCategoryFrameSpriteButton>())
			if (tButton.target.spriteName == "category_" + pCategory)
				Assert.True(UICamera.Click(tButton.gameObject));
		Run("frames 60");
	}

	static Texture2D FaceTexture()
	{
		return (Texture2D)GameObject.Find("face").GetComponent<Renderer>().material.mainTexture;
	}

	// drags the shown prop to the lips (face-local y -0.25, the lipstick mask's rows)
	static void DragPropToLips(string pProp)
	{
		Camera tCamera = Camera.main;
		Vector3 tFrom = tCamera.WorldToScreenPoint(GameObject.Find(pProp + "(Clone)").transform.position);
		Vector3 tTo = tCamera.WorldToScreenPoint(GameObject.Find("face").transform.TransformPoint(new Vector3(0, -0.25f, 0.5f)));
		Run(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3} 30", tFrom.x, tFrom.y, tTo.x, tTo.y));
	}

	static Texture2D Mask(string pName)
	{
		return Resources.Load("Makeup/" + pName) as Texture2D;
	}

	[Fact]
	public void Lipstick_DraggedOverTheLips_PaintsInsideTheLipstickMaskOnly()
	{
		EnterMakeup();
		ChooseCategory("lipstick");
		Run("click _lipstick_01", "frames 90");
		Color[] tBefore = FaceTexture().GetPixels();

		DragPropToLips("prop_lipstick");

		Color[] tAfter = FaceTexture().GetPixels();
		Color[] tMask = Mask("lipstick_mask").GetPixels();
		int tPainted = 0;
		for (int i = 0; i < tAfter.Length; i++)
		{
			bool tChanged = tAfter[i] != tBefore[i];
			Assert.False(tChanged && tMask[i].a == 0, "pixel " + i + " outside the lipstick mask changed");
			if (tChanged)
			{
				tPainted++;
				Assert.True(tAfter[i].r > tAfter[i].b, "lipstick_01 paints red");
			}
		}
		Assert.True(tPainted > 0);
	}

	[Fact]
	public void SwitchingItem_SelectsItAndPaintsWithItsColour()
	{
		EnterMakeup();
		ChooseCategory("lipstick");
		Run("click _lipstick_01", "frames 90");
		DragPropToLips("prop_lipstick");
		Color[] tFirst = FaceTexture().GetPixels();

		Run("click _lipstick_02", "frames 90");
		Assert.True(GameObject.Find("_lipstick_02").GetComponent<GameUIDressIconSpriteButton>().Selected);
		Assert.False(GameObject.Find("_lipstick_01").GetComponent<GameUIDressIconSpriteButton>().Selected);
		Assert.Single(GameObject.FindWithTag("Scene_Prop_Root").GetComponentsInChildren<BoxCollider>());
		DragPropToLips("prop_lipstick");

		Color[] tSecond = FaceTexture().GetPixels();
		Color[] tMask = Mask("lipstick_mask").GetPixels();
		int tRecoloured = 0;
		for (int i = 0; i < tSecond.Length; i++)
		{
			if (tMask[i].a == 0)
				Assert.Equal(tFirst[i], tSecond[i]);
			else if (tSecond[i].b > tFirst[i].b)
				tRecoloured++;
		}
		Assert.True(tRecoloured > 0, "lipstick_02 (pink) paints over lipstick_01 (red)");
	}

	[Fact]
	public void MadeUpLook_IsKeptWhenLeavingAndComingBack_AndScored()
	{
		EnterMakeup();
		ChooseCategory("cheek");
		Run("click _cheek_01", "frames 90");
		Assert.NotNull(GameObject.Find("spa@saihong(Clone)"));
		ChooseCategory("lipstick");
		Run("click _lipstick_01", "frames 90");
		DragPropToLips("prop_lipstick");
		Color[] tMadeUp = FaceTexture().GetPixels();

		Run("click Common_Map", "frames 400");
		Assert.Null(UnityEngine.Object.FindObjectOfType<GameMakeUpSceneManager>());
		// lipstick 4 + cheek 3 chosen
		Assert.Equal(7, GameScoreManager.SharedScore.SceneScore(GameSceneNames.MakeUp));

		GameMainController.SharedController.WillSwitchNextScene(GameSceneId.MakeUp);
		UnityEngine.Object.FindObjectOfType<GameMapSceneManager>().SendMessage("PlayEnd");Run("frames 400");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameMakeUpSceneManager>());
		Assert.Equal(tMadeUp, FaceTexture().GetPixels());
	}
}
