/*
 * Drives the dress scene through host commands the way a player reaches and uses it, then checks
 * the results in the dress state, in the icons' Selected, Locked and IsNew flags, in the DressUp
 * scene score and in PlayerPrefs records. EnterDress runs start, main menu, map and Map_Dressup,
 * and each test then clicks icons and categories by object name and waits whole frames for the
 * scene to react. Several tests share knowledge of the shipped data: the basic hair, the sweet
 * suit (dress_02 and hair_04), and hair_03 as a locked item.
 */
using System;
using UnityEngine;
using Xunit;
using static TestEngine;

// The dress scene, reached as a player does: start, main menu, map, Map_Dressup.
public class DressSceneTests
{
	// a returning player who took today's daily present; pPrefs: key, value pairs of the record before the game reads it
	static void EnterDress(params string[] pPrefs)
	{
		StartGame();
		// The arguments are read in pairs, key then value. An odd count reaches pPrefs[i + 1] past
		// the end and throws IndexOutOfRangeException.
		for (int i = 0; i < pPrefs.Length; i += 2)
			PlayerPrefs.SetString(pPrefs[i], pPrefs[i + 1]);
		ResetScoreManager();
		Run("frames 45", "click Main_Start");
		UntilScene(GameSceneId.Map);
		Run("click Map_Dressup");
		UntilScene(GameSceneId.Dress);
	}

	// the category buttons share one name: the click goes to the one showing that category's sprite
	static void ClickCategory(string pName)
	{
		Do("click category_" + pName, "frames 60");
	}

	static GameUIDressIconSpriteButton Icon(string pName)
	{
		// GameObject.Find gives null when no active object has that name, so asking for an icon
		// that is not on screen fails here with a NullReferenceException, not a failed assertion.
		return GameObject.Find(pName).GetComponent<GameUIDressIconSpriteButton>();
	}

	static GameUIDressCategoryFrameSpriteButton SelectedCategory()
	{
		// Gives the first selected category frame in find order, or null when none is selected.
		// Callers then read ItemData from it, so null ends the test with a NullReferenceException.
		foreach (GameUIDressCategoryFrameSpriteButton tButton in UnityEngine.Object.FindObjectsOfType<GameUIDressCategoryFrameSpriteButton>())
			if (tButton.Selected)
				return tButton;
		return null;
	}

	[Fact]
	public void OpenCategoryAndTapIcon_DressesTheItem_ClearRemovesIt()
	{
		EnterDress();
		// The scene opens on the hair category.
		Assert.Equal("hair", SelectedCategory().ItemData.Name);

		ClickCategory("stick");
		Assert.Equal("stick", SelectedCategory().ItemData.Name);
		Assert.NotNull(GameObject.Find("__Clear"));
		Run("click _stick_01", "frames 60");
		Assert.True(Dress.StyleItemIsDressed("stick_01"));
		// A dressed item's renderer is attached under the object tagged Player, so it moves with
		// the character.
		Assert.Equal(GameObject.FindWithTag("Player").transform, Dress.mDressedSytleItemLinkedRenderers["stick_01"].transform.parent);
		Assert.True(Icon("_stick_01").Selected);

		// Clear empties the slot of the open category and also drops the icon's selection.
		Run("click icon_clear", "frames 60");
		Assert.False(Dress.StyleItemIsDressed("stick_01"));
		Assert.False(Icon("_stick_01").Selected);
	}

	[Fact]
	public void TapAnotherInSameSlot_Replaces_TapAgain_BringsBackTheBasicOne()
	{
		EnterDress();
		string tBasicHair = DressedIn("hair");
		// The other hair is always one that is not already dressed: a basic hair_01 gives hair_02,
		// and any other basic hair gives hair_01.
		string tOtherHair = tBasicHair == "hair_01" ? "hair_02" : "hair_01";

		Run("click _" + tOtherHair, "frames 60");
		Assert.Equal(tOtherHair, DressedIn("hair"));
		Assert.False(Dress.StyleItemIsDressed(tBasicHair));
		Assert.True(Icon("_" + tOtherHair).Selected);
		Assert.False(Icon("_" + tBasicHair).Selected);

		// A second tap on the dressed item takes it off, and the slot falls back to the basic hair
		// recorded at entry.
		Run("click _" + tOtherHair, "frames 60");
		Assert.Equal(tBasicHair, DressedIn("hair"));
	}

	[Fact]
	public void NewCategoryOfTwoRows_SlidesInFromTwoRowsBelow()
	{
		EnterDress();
		Transform tPanel = GameObject.FindWithTag("UIPanel_DressIcon").transform;
		float tRest = tPanel.localPosition.y;
		float tHighest = tRest;
		Run("click category_dress");
		// The peak height over 60 frames is kept because the assertion is about how far the panel
		// rose, not where it rests afterwards.
		for (int i = 0; i < 60; i++)
		{
			EngineHost.RunFrames(1);
			tHighest = Math.Max(tHighest, tPanel.localPosition.y);
		}
		// dress_01, dress_02 and dress_princess in rows of two, 110 high
		Assert.Equal(tRest + 2 * 110f, tHighest);
	}

	[Fact]
	public void LockedItem_AdReportsNoAd_StaysLocked()
	{
		EnterDress();
		// hair_03 is locked for a player with no purchase record and no reward record.
		GameUIDressIconSpriteButton tIcon = Icon("_hair_03");
		Assert.True(tIcon.Locked);
		// TallenorAdRewardController.IsAdReady always answers true: the icon offers the reward ad, not the store
		Assert.True(tIcon.IsGetFreeShowed);

		Run("click _hair_03", "frames 60");
		Assert.True(tIcon.Locked);
		Assert.False(Dress.StyleItemIsDressed("hair_03"));
		// No hair_03 key means no reward was recorded. RewardRecord_UnlocksItsItem shows that this
		// key is what unlocks the item.
		Assert.False(PlayerPrefs.HasKey("hair_03"));
		Assert.Null(GameObject.Find("common_mini_store(Clone)"));
		// a watched ad would play the scene's unlock effect
		Assert.NotNull(tIcon.GetComponent<GameUnlockItemController>().unlockEffectObjectPrefab.GetComponent<ParticleSystem>());
	}

	[Fact]
	public void SkinCategory_SwitchesTheSkin()
	{
		EnterDress();
		ClickCategory("skin");
		// the first skin is a random basic one
		string tOther = Dress.StyleItemIsSkinned("skin_tan") ? "skin_light" : "skin_tan";

		// The icon of the other skin is tapped so that the switch is visible whichever basic skin
		// was drawn.
		Do("click " + tOther, "frames 60");
		Assert.True(Dress.StyleItemIsSkinned(tOther));
		Assert.True(Icon("_" + tOther).Selected);
	}

	[Fact]
	public void FullSuit_RaisesScoreByItsSuitScore_AndPlaysSuitEffect()
	{
		EnterDress();
		int tBefore = GameScoreManager.SharedScore.SceneScore(GameSceneNames.DressUp);
		// The score of the basic dress alone, before any suit is worn.
		Assert.Equal(5 + 10, tBefore);

		ClickCategory("suit");
		// The princess suit stays locked because this record has no Dresses purchase.
		Assert.True(Icon("_suit_princess").Locked);
		Run("click _suit_sweet", "frames 30");
		Assert.Equal("dress_02", DressedIn("dress"));
		Assert.Equal("hair_04", DressedIn("hair"));
		// Wearing the whole sweet suit adds its suit score: 15 + 15 = 30.
		Assert.Equal(5 + 10 + 15, GameScoreManager.SharedScore.SceneScore(GameSceneNames.DressUp));
		Assert.True(GameObject.FindWithTag("Scene_Character_ParticleEffect").GetComponent<ParticleSystem>().isPlaying);
		Assert.NotNull(Sparkle("dress_02"));
	}

	[Fact]
	public void TappingTheDressedHair_SparklesOnIt_AndOpensItsCategory()
	{
		EnterDress();
		ClickCategory("suit");
		// 90 frames let the suit finish dressing before the screen tap at the point where its hair
		// is expected.
		Run("click _suit_sweet", "frames 90", "tap 512 400");
		Assert.NotNull(Sparkle("hair_04"));
		Do("frames 60");
		Assert.Equal("hair", SelectedCategory().ItemData.Name);
	}

	[Fact]
	public void ColorSlider_TintsTheDressedHair_HiddenForTheDress()
	{
		EnterDress();
		string tHair = DressedIn("hair");
		GameObject tSlider = GameObject.Find("ColorSlider");
		Assert.NotNull(tSlider);

		// the bar is 300 wide: dragged halfway along it
		Do("drag ColorSlider 150 0", "frames 5");
		// The tint is read from the hair renderer's _Graycolor material property, so only that
		// renderer's material is checked.
		Color tColor = Dress.mDressedSytleItemLinkedRenderers[tHair].material.GetColor("_Graycolor");
		Assert.Equal(0.765f, tColor.r, 3);
		Assert.Equal(0.51f, tColor.g, 3);
		Assert.Equal(0.315f, tColor.b, 3);

		ClickCategory("dress");
		// The slider exists only while a category that takes a tint is open.
		Assert.Null(GameObject.Find("ColorSlider"));
	}

	[Fact]
	public void MapButton_LeavesWithCrossPromo_AndRecordsPopularValues()
	{
		EnterDress();
		GameObject tCrossPromo = GameObject.Find("CpButton(Clone)");
		Transform tButton = tCrossPromo.transform.Find("CrossPromoButton");
		Assert.False(tButton.gameObject.activeSelf);
		// The cross promo button is laid out on the background's follower point, and it starts
		// inactive.
		Assert.Equal(GameObject.Find("background(Clone)/follower").transform.position, tButton.position);

		Run("click Button_Map");
		UntilScene(GameSceneId.Map);
		// Pausing after the map has loaded lets the check below see the record as it was saved on
		// leaving the scene.
		Run("pause");
		Assert.Null(UnityEngine.Object.FindObjectOfType<GameDressSceneManager>());
		Assert.Null(GameObject.Find("CpButton(Clone)"));
		// Each category dressed once counts 1 under Dress/<category>.
		string tPopular = PlayerPrefs.GetString("record_popular_values");
		Assert.Contains("Dress/hair=1", tPopular);
		Assert.Contains("Dress/dress=1", tPopular);
	}

	[Fact]
	public void NextButton_GoesOnToMakeup_BackKeyToMap()
	{
		EnterDress();
		// The back key from the dress scene goes to the map. Next, tried on a second entry, goes
		// on to makeup.
		Run("back");
		UntilScene(GameSceneId.Map);

		Run("click Map_Dressup");
		UntilScene(GameSceneId.Dress);
		Run("click Button_Next", "frames 300");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameMakeUpSceneManager>());
		Assert.Null(UnityEngine.Object.FindObjectOfType<GameDressSceneManager>());
	}

	[Fact]
	public void BoughtPack_ShowsNewFlag_ClearedWhenDressed()
	{
		// the Dresses product bought, hair_03 (item 4 of style_basic) flagged new
		EnterDress("record_purchased_products", "spasalon.dresses", "new_unlock_flag_style_basic", Convert.ToBase64String(new byte[] { 1 << 4 }));
		// The flag record is one byte, Base64 encoded. 1 << 4 = 16 sets bit 4 for hair_03, and the
		// purchase record unlocks it.
		GameUIDressIconSpriteButton tIcon = Icon("_hair_03");
		Assert.False(tIcon.Locked);
		Assert.True(tIcon.IsNew);

		Run("click _hair_03", "frames 60");
		Assert.True(Dress.StyleItemIsDressed("hair_03"));
		Assert.False(tIcon.newTarget.gameObject.activeSelf);
		// After dressing, bit 4 is cleared and no other bit was set, so the stored byte is 0.
		Assert.Equal(Convert.ToBase64String(new byte[] { 0 }), PlayerPrefs.GetString("new_unlock_flag_style_basic"));
	}

	[Fact]
	public void RewardRecord_UnlocksItsItem()
	{
		EnterDress();
		Run("click Button_Map");
		UntilScene(GameSceneId.Map);
		// a reward earned earlier is kept under the model item's name
		PlayerPrefs.SetInt("hair_03", 1);
		// The key is written while on the map, so the icons are built from the record when the
		// scene is entered again.
		Run("click Map_Dressup");
		UntilScene(GameSceneId.Dress);
		GameUIDressIconSpriteButton tIcon = Icon("_hair_03");
		Assert.False(tIcon.Locked);
		Assert.False(tIcon.lockTarget.gameObject.activeSelf);
		Run("click _hair_03", "frames 60");
		Assert.True(Dress.StyleItemIsDressed("hair_03"));
	}
}
