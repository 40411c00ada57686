/*
 * Tests the dress controller and the asset manager directly on a bare character, without loading
 * the scene. PrepareBasicDress reproduces the scene's start order: it loads the pack data, waits
 * for it, sets the character, prepares the basic dress, waits again and applies it. Every change
 * after that follows the same shape: queue it with a Prepare call, wait on the matching ready flag
 * where anything loads, then apply it with UpdateStyleItems or UpdateDressSkin. Some tests change
 * shared pack data objects reached through Item, and restore them in finally, because the asset
 * manager is shared across tests.
 */
using System.Collections.Generic;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using UnityEngine;
using Xunit;
using static TestEngine;

public class DressTests
{
	/// <summary>
	/// Both are set by PrepareBasicDress, so every test must call it first.
	/// </summary>
	TallenorDressController mController;
	TallenorDressAssetManager mAssets;

	// the dress scene's start: configuration, shipped pack data, then the character's basic dress
	void PrepareBasicDress()
	{
		// Starts from an empty world. The game data is then initialised again, because the
		// controller needs the configuration and the character's root bone name.
		TestEngine.Fresh();
		GameData.SharedData.Init();
		mController = new GameObject("dress_controller").AddComponent<TallenorDressController>();
		mAssets = TallenorDressAssetManager.SharedManager;
		GameObject tCharacter = new GameObject("character");
		tCharacter.AddComponent<Animation>();
		// The character has an Animation and a child named doll, the shape SetDressCharacter is
		// given here.
		new GameObject("doll").transform.parent = tCharacter.transform;
		EngineHost.RunFrames(1);

		// Loading is asynchronous: the character can only be set once AllsDressDataPrepareIsReady
		// turns true.
		mController.PrepareDressDatas();
		TestEngine.RunUntil(() => mController.AllsDressDataPrepareIsReady, "dress data ready");
		mController.SetDressCharacter(tCharacter.transform, GameData.SharedData.CharacterRootBoneName);
		mController.PrepareBasicDress();
		TestEngine.RunUntil(() => mController.AllBasicDressPrepareIsReady, "basic dress ready");
		// The third argument asks for basic items. Add(params) passes true and Remove passes
		// false.
		mController.UpdateStyleItems(false, false, true);
	}

	TallenorDressStyleCategoryItemData Item(string pName)
	{
		// The category is the name up to its last underscore: lipstick_01 gives lipstick, and
		// lip_gloss_01 gives lip_gloss. A name with no underscore gives Substring(0, -1), which
		// throws ArgumentOutOfRangeException.
		return (TallenorDressStyleCategoryItemData)mAssets.StyleCategoryData(pName.Substring(0, pName.LastIndexOf('_'))).ItemDatas[pName];
	}

	void Add(params string[] pNames)
	{
		Add(true, false, pNames);
	}

	void Add(bool pAddBasic, bool pUpdateAnimation, params string[] pNames)
	{
		foreach (string tName in pNames)
			mController.PrepareAddStyleItem(tName, Item(tName));
		// Items are queued one by one, and none is applied until all of them have loaded.
		TestEngine.RunUntil(() => mController.AllWillAddedStyleItemsIsReady, "items ready");
		mController.UpdateStyleItems(false, pUpdateAnimation, pAddBasic);
	}

	void Remove(string pName)
	{
		// Nothing is waited for: a removal loads nothing. No basic item is added back, so the slot
		// is left empty.
		mController.PrepareRemoveStyleItem(pName, mController.CurrStyleItemData(pName));
		mController.UpdateStyleItems(false, false, false);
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

		// Lipstick and lip gloss share no slot, so both stay on.
		Add("lipstick_01", "lip_gloss_01");
		Assert.True(mController.StyleItemIsDressed("lipstick_01"));
		Assert.True(mController.StyleItemIsDressed("lip_gloss_01"));

		// lipstick_02 shares lipstick_01's slot, so it replaces only that item and leaves the
		// gloss.
		Add("lipstick_02");
		Assert.False(mController.StyleItemIsDressed("lipstick_01"));
		Assert.True(mController.StyleItemIsDressed("lipstick_02"));
		Assert.True(mController.StyleItemIsDressed("lip_gloss_01"));

		Add("dress_02");
		Assert.False(mController.StyleItemIsDressed("dress_01"));

		// A removal also drops the item's entry from the renderer table.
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
		// The sum starts from the basic dress: 10 + 5.
		GameScoreManager tScore = GameScoreManager.SharedScore;

		try
		{
			Add("dress_02", "hair_04");
			Assert.True(mController.CurrStyleItemData("dress_02").linkedSuitDatas[0].AllItemIsDressed);
			// dress_02 and hair_04 complete the sweet suit, so 10 + 5 + 15 = 30.
			Assert.Equal(10 + 5 + 15, tScore.SceneScore(GameSceneNames.DressUp));

			mController.PrepareRemoveStyleItem("hair_04", mController.CurrStyleItemData("hair_04"));
			// With basic items added back, hair_04's slot returns to basic hair, the suit breaks
			// and the score goes back to 15.
			mController.UpdateStyleItems(false, false, true);
			Assert.False(mController.CurrStyleItemData("dress_02").linkedSuitDatas[0].AllItemIsDressed);
			Assert.Equal(10 + 5, tScore.SceneScore(GameSceneNames.DressUp));
		}
		finally
		{
			ResetScoreManager();
		}
	}

	[Fact]
	public void SkinSwitch_ReachesEveryMaterial_StaysWithTheCharacter_CleanedItIsForgotten()
	{
		PrepareBasicDress();
		Transform tCharacter = GameObject.Find("character").transform;
		string tBone = GameData.SharedData.CharacterRootBoneName;
		// The target is whichever skin is not on now, so the switch is always visible.
		string tSkin = mController.StyleItemIsSkinned("skin_tan") ? "skin_light" : "skin_tan";
		TallenorDressModelItemInfo tBody = Item("body_01").linkedModelItemInfo;
		TallenorDressMaterialInfo[] tInfos = tBody.materialInfos;
		try
		{
			// a body of two skinned materials
			Remove("body_01");
			// The first material info is used twice, which gives the body two skinned materials.
			tBody.materialInfos = new[] { tInfos[0], tInfos[0] };
			Add("body_01");
			mController.PrepareSwitchSkin((TallenorDressSkinCategoryItemData)mAssets.SkinCategoryData.ItemDatas[tSkin]);
			TestEngine.RunUntil(() => mController.AllWillSwitchSkinItemsIsReady, "skin ready");
			mController.UpdateDressSkin();
			Material[] tMaterials = Dress.mDressedSytleItemLinkedRenderers["body_01"].materials;
			Assert.Equal(2, tMaterials.Length);
			// The body texture is named after the skin: skin_tan expects body_tan, and skin_light
			// expects body_light.
			Assert.Equal(tSkin.Replace("skin", "body"), tMaterials[1].GetTexture("_MainTex").name);
		}
		finally
		{
			// Restored because the info belongs to the shared pack data that later tests read.
			tBody.materialInfos = tInfos;
		}

		// another character dressed, then this one again
		mController.SetDressCharacter(new GameObject("other", typeof(Animation)).transform, tBone);
		// Changing to another character and back keeps this one's skin.
		mController.SetDressCharacter(tCharacter, tBone);
		Assert.True(mController.StyleItemIsSkinned(tSkin));

		// cleaned while it is the dress character, then dressed again: a new character to the controller
		mController.CleanDressCharacter(tCharacter);
		EngineHost.RunFrames(1);
		// After CleanDressCharacter and a frame, the character counts as new: it gets an idle
		// player again, and none of the earlier items stays dressed.
		mController.SetDressCharacter(tCharacter, tBone);
		Assert.NotNull(tCharacter.GetComponent<TallenorRoleIdleAnimationPlayer>());
		Assert.False(mController.StyleItemIsDressed("body_01"));
	}

	[Fact]
	public void AdditionalItem_OfTwoFaceMaterialsIsDressed_WithoutTheFaceItIsNot()
	{
		PrepareBasicDress();
		TallenorDressModelItemInfo tLipstick = Item("lipstick_01").linkedModelItemInfo;
		TallenorDressMaterialInfo[] tInfos = tLipstick.materialInfos;
		try
		{
			// a lipstick that glosses too: both its materials go on the face's
			tLipstick.materialInfos = new[] { tInfos[0], Item("lip_gloss_01").linkedModelItemInfo.materialInfos[0] };
			// The lipstick's second material is the gloss's. It still dresses while the face is
			// on.
			Add("lipstick_01");
			Assert.True(mController.StyleItemIsDressed("lipstick_01"));
			Remove("lipstick_01");
		}
		finally
		{
			tLipstick.materialInfos = tInfos;
		}

		// the face taken off and none put on
		Remove("face_01");
		// false keeps the basic face from being put back, so lipstick_02 has no face to go on and
		// is not dressed.
		Add(false, false, "lipstick_02");
		Assert.False(mController.StyleItemIsDressed("lipstick_02"));
	}

	[Fact]
	public void DressedStick_LeavesOnlyItsOwnSpecialIdles_NoneOfTheDressPose()
	{
		PrepareBasicDress();
		Animation tAnimation = GameObject.Find("character").GetComponent<Animation>();
		// Short dress-pose clips are added so that, if they were queued, they would run within the
		// 90 frames watched below.
		tAnimation.AddClip(new AnimationClip { name = "idle_dress", length = 0.1f }, "idle_dress");
		tAnimation.AddClip(new AnimationClip { name = "idle_dress_01", length = 0.1f }, "idle_dress_01");

		Add(true, true, "stick_01");
		// The second argument updates the animation with the stick. Each frame, idle_dress_01 must
		// not be playing.
		for (int i = 0; i < 90; i++)
		{
			EngineHost.RunFrames(1);
			Assert.False(tAnimation.IsPlaying("idle_dress_01"));
		}
	}

	[Fact]
	public void PackData_SuitItemListedTwice_SlotMergedIntoOneWithoutLayerCodes()
	{
		PrepareBasicDress();
		TallenorDressStylePackInfo tPack = (TallenorDressStylePackInfo)Item("hair_04").linkedIconPackBundleData.IconPackInfo;
		TallenorDressStyleItemInfo[] tItems = tPack.items;
		try
		{
			// hair_04 of the sweet suit listed twice: every relationship is built, the skins' last
			tPack.items = new List<TallenorDressStyleItemInfo>(tItems) { Item("hair_04").StyleItemInfo }.ToArray();
			// The relationships are rebuilt from the list that has hair_04 twice. The skin
			// category must still hold two items, not a doubled count.
			mAssets.CreatePackDataRelationships();
			Assert.Equal(2, mAssets.SkinCategoryData.ItemDatas.Count);
		}
		finally
		{
			tPack.items = tItems;
		}

		// the hair slot has no layer codes (every layer); merged with the lipstick's, it takes the lipstick's layer only
		TallenorDressSlotItemInfo tDressed = new TallenorDressSlotItemInfo { slotMaskCode = Item("hair_01").linkedSlotItemInfo.slotMaskCode };
		// Merging the lipstick slot into a copy of the hair slot's mask code gives a slot on the
		// lipstick's layer only.
		tDressed.AddSlotItemInfo(Item("lipstick_01").linkedSlotItemInfo);
		// Against the merged slot, another lipstick and another hair do not fit, while the gloss
		// does.
		Assert.False(tDressed.IsCompatible(Item("lipstick_02").linkedSlotItemInfo));
		Assert.True(tDressed.IsCompatible(Item("lip_gloss_01").linkedSlotItemInfo));
		Assert.False(tDressed.IsCompatible(Item("hair_02").linkedSlotItemInfo));
	}
}
