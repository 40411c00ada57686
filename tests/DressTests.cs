using System.Collections.Generic;
using RenreRia.DressOrganization;
using UnityEngine;
using Xunit;
using static TestEngine;

public class DressTests
{
	TallenorDressController mController;
	TallenorDressAssetManager mAssets;

	// the dress scene's start: configuration, shipped pack data, then the character's basic dress
	void PrepareBasicDress()
	{
		TestEngine.Fresh();
		GameData.SharedData.Init();
		mController = new GameObject("dress_controller").AddComponent<TallenorDressController>();
		mAssets = TallenorDressAssetManager.SharedManager;
		GameObject tCharacter = new GameObject("character");
		tCharacter.AddComponent<Animation>();
		new GameObject("doll").transform.parent = tCharacter.transform;
		EngineHost.RunFrames(1);

		mController.PrepareDressDatas();
		TestEngine.RunUntil(() => mController.AllsDressDataPrepareIsReady, "dress data ready");
		mController.SetDressCharacter(tCharacter.transform, GameData.SharedData.CharacterRootBoneName);
		mController.PrepareBasicDress();
		TestEngine.RunUntil(() => mController.AllBasicDressPrepareIsReady, "basic dress ready");
		mController.UpdateStyleItems(false, false, true);
	}

	void Add(params string[] pNames)
	{
		foreach (string tName in pNames)
		{
			string tCategory = tName.Substring(0, tName.LastIndexOf('_'));
			mController.PrepareAddStyleItem(tName, (TallenorDressStyleCategoryItemData)mAssets.StyleCategoryData(tCategory).ItemDatas[tName]);
		}
		TestEngine.RunUntil(() => mController.AllWillAddedStyleItemsIsReady, "items ready");
		mController.UpdateStyleItems(false, false, true);
	}

	[Fact]
	public void PrepareBasicDress_FromShippedPacks_DressesTheBasicItems()
	{
		PrepareBasicDress();

		Assert.True(mController.StyleItemIsDressed("face_01"));
		Assert.True(mController.StyleItemIsDressed("body_01"));
		Assert.True(mController.StyleItemIsDressed("dress_01"));
		Assert.False(mController.StyleItemIsDressed("suit_sweet"));
		Assert.NotNull(GameObject.Find("character").GetComponentInChildren<SkinnedMeshRenderer>());
		// the princess pack stays locked until the Dresses product is bought
		Assert.True(mAssets.DressModelPackIsLocked("princess"));
	}

	[Fact]
	public void StyleItems_ReplaceOnlyWhatShareTheirSlot()
	{
		PrepareBasicDress();

		Add("lipstick_01", "lip_gloss_01");
		Assert.True(mController.StyleItemIsDressed("lipstick_01"));
		Assert.True(mController.StyleItemIsDressed("lip_gloss_01"));

		Add("lipstick_02");
		Assert.False(mController.StyleItemIsDressed("lipstick_01"));
		Assert.True(mController.StyleItemIsDressed("lipstick_02"));
		Assert.True(mController.StyleItemIsDressed("lip_gloss_01"));

		Add("dress_02");
		Assert.False(mController.StyleItemIsDressed("dress_01"));

		mController.PrepareRemoveStyleItem("lip_gloss_01", mController.CurrStyleItemData("lip_gloss_01"));
		mController.UpdateStyleItems(false, false, false);
		Assert.False(mController.StyleItemIsDressed("lip_gloss_01"));
		Assert.False(mController.mDressedSytleItemLinkedRenderers.ContainsKey("lip_gloss_01"));
		Assert.True(mController.StyleItemIsDressed("lipstick_02"));
	}

	[Fact]
	public void CompleteSuit_ScoresItsSuitScore()
	{
		PrepareBasicDress();
		// the score manager keeps the controller it first saw; this world has a new one
		ResetScoreManager();
		GameScoreManager tScore = GameScoreManager.SharedScore;

		try
		{
			Add("dress_02", "hair_04");
			Assert.True(mController.CurrStyleItemData("dress_02").linkedSuitDatas[0].AllItemIsDressed);
			Assert.Equal(10 + 5 + 15, tScore.SceneScore(GameSceneNames.DressUp));

			mController.PrepareRemoveStyleItem("hair_04", mController.CurrStyleItemData("hair_04"));
			mController.UpdateStyleItems(false, false, true);
			Assert.False(mController.CurrStyleItemData("dress_02").linkedSuitDatas[0].AllItemIsDressed);
			Assert.Equal(10 + 5, tScore.SceneScore(GameSceneNames.DressUp));
		}
		finally
		{
			ResetScoreManager();
		}
	}
}
