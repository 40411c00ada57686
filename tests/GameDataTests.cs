/*
 * Exercises the game's shared state against fresh engine directories from TestEngine.Fresh. The
 * saved record goes through SaveRecord, then EngineHost.Reset and Init. Store purchases and
 * restores unlock a scene only when NativeStoreKit answers paid. The plugin manager's parental
 * gate and back key flag are checked, then the ID button's click and pressed sprite, then the idle
 * animation player's switching. GameData.SharedData is taken before each reset and Init is called
 * again after it, so the object reloads whatever was saved.
 */
using System.Collections.Generic;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using UnityEngine;
using Xunit;

public class GameDataTests
{
	[Fact]
	public void SaveRecord_IsReadBackByTheNextStart()
	{
		string tDir = TestEngine.Fresh();
		GameData tData = GameData.SharedData;
		tData.Init();
		// with no record in the fresh directory the version counts as changed; after the save and
		// restart below it no longer does.
		Assert.True(tData.RecordVersionIsChanged);
		Assert.False(tData.IsSceneAllowEnter(GameSceneId.Spa));
		Assert.True(tData.IsSceneAllowEnter(GameSceneId.Dress));

		// each change below is a different kind of recorded state, so the restart can check that
		// each one was written and read back.
		tData.ReleaseSceneAllowEnter(new[] { GameSceneId.Spa }, false);
		tData.InvitationAddRemainingTimes(2);
		tData.SelectedFaceType = GameSelectFaceType.Face3;
		tData.mUisliderValue[2] = 0.8f;
		tData.GestureIconUsed(GameSceneId.Map, TallenorGestureType.Tap);
		tData.DailyPresentSaveDate();
		tData.SaveRecord();

		// restarting on the same directory keeps what SaveRecord wrote, and Init reads it back
		// into the shared data.
		EngineHost.Reset(tDir);
		tData.Init();
		Assert.False(tData.RecordVersionIsChanged);
		Assert.True(tData.IsSceneAllowEnter(GameSceneId.Spa));
		// Dance was never released, so entering it rests only on the 2 invitation times added
		// before the save.
		Assert.False(tData.IsSceneReleasedAllowEnter(GameSceneId.Dance));
		Assert.True(tData.IsSceneAllowEnter(GameSceneId.Dance));  // by invitation
		Assert.False(tData.IsSceneAllowEnter(GameSceneId.Photo));
		Assert.Equal(GameSelectFaceType.Face3, tData.SelectedFaceType);
		Assert.Equal(0.8f, tData.mUisliderValue[2]);
		Assert.True(tData.GestureIconIsUsed(GameSceneId.Map, TallenorGestureType.Tap));
		Assert.False(tData.GestureIconIsUsed(GameSceneId.Spa, TallenorGestureType.Tap));
		// the present date was stored before the save, so a start on the same day measures 0 days
		// since it.
		Assert.Equal(0d, tData.DailyPresentIntervalDays);

		// an invitation used up locks the dance scene again
		tData.InvitationAddRemainingTimes(-5);
		// 5 is more than the 2 times added, and Dance has no release of its own to fall back on,
		// so it closes.
		Assert.False(tData.IsSceneAllowEnter(GameSceneId.Dance));
	}

	[Fact]
	public void StorePurchase_UnlocksSceneOnlyWhenPaid()
	{
		string tDir = TestEngine.Fresh();
		GameData tData = GameData.SharedData;
		tData.Init();
		GamePluginManager tPlugins = GamePluginManager.ShareManager;
		// the scene's limitation product id becomes the store's bundle identifier, the key that
		// both NativeStoreKit and StoreProductDatas are matched on here.
		string tSpa = tPlugins.StoreProductBundleIdentifier(tData.SceneLimitationProductId(GameSceneId.Spa));
		// the product data is looked up by that identifier so its IsContentsObtained flag can be
		// checked after each purchase.
		TallenorStoreProductItemData tProduct = tData.StoreProductDatas.Find(p => p.BundleId == tSpa);

		// before SetProductPaid the store answers unpaid, so this purchase runs to its end without
		// unlocking Spa or marking the product obtained.
		TestEngine.RunUntil(TestEngine.Start(tPlugins.StoreKitPurchaseProduct(tSpa)), "unpaid purchase ends");
		Assert.False(tData.IsSceneAllowEnter(GameSceneId.Spa));
		Assert.False(tProduct.IsContentsObtained);

		NativeStoreKit.SetProductPaid(tSpa);
		try
		{
			TestEngine.RunUntil(TestEngine.Start(tPlugins.StoreKitPurchaseProduct(tSpa)), "paid purchase ends");
			Assert.True(tData.IsSceneAllowEnter(GameSceneId.Spa));
			Assert.True(tProduct.IsContentsObtained);
			// the purchase unlocks only its own scene; Photo stays locked.
			Assert.False(tData.IsSceneAllowEnter(GameSceneId.Photo));

			// the unlock is still there after a restart on the same directory, so the purchase was
			// written to the record.
			EngineHost.Reset(tDir);
			tData.Init();
			Assert.True(tData.IsSceneAllowEnter(GameSceneId.Spa));

			// a restore on another device gives the paid product back
			TestEngine.Fresh();
			tData.Init();
			// Fresh gave a directory with no record, so only the restore, answered paid by
			// NativeStoreKit, can open Spa again.
			TestEngine.RunUntil(TestEngine.Start(tPlugins.StoreKitRestore()), "restore ends");
			Assert.True(tData.IsSceneAllowEnter(GameSceneId.Spa));
		}
		finally
		{
			// the paid flag is reset in finally so a failed assert does not leave Spa paid for the
			// tests that follow.
			NativeStoreKit.SetProductPaid(tSpa, false);
		}
	}

	[Fact]
	public void PluginManager_ParentalGateRefusedOnCancel_BackKeyBelongsToIndicator()
	{
		TestEngine.Fresh();
		GamePluginManager tPlugins = GamePluginManager.ShareManager;
		List<bool> tAnswers = new List<bool>();
		// the gate's answer arrives through the callback; collecting answers shows it was called
		// exactly once, with false for the cancel.
		TestEngine.RunUntil(TestEngine.Start(tPlugins.ShowParentalGate(b => tAnswers.Add(b))), "parental gate ends");
		Assert.Equal(new[] { false }, tAnswers);

		// one frame lets the manager read the Escape press and set the flag; starting the activity
		// indicator clears it, and it stays clear after the indicator stops and another frame
		// runs.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFrames(1);
		Assert.True(tPlugins.BackKeyIsTouched);
		tPlugins.StartActivityIndicator("wait");
		Assert.False(tPlugins.BackKeyIsTouched);
		tPlugins.StopActivityIndicator();
		EngineHost.RunFrames(1);
		Assert.False(tPlugins.BackKeyIsTouched);
	}

	[Fact]
	public void SpriteIDButton_ClickReachesHandlerWithItsId_PressSwitchesSprite()
	{
		TestEngine.Fresh();
		GameUISpriteIDButton tButton = NewButton("map", GameButtonId.Common_Map);
		List<GameButtonId> tClicked = new List<GameButtonId>();
		// the handler gets the widget, not the id, so it casts to IGameUIButtonIdentifier to read
		// the ButtonId the button was made with.
		tButton.onWidgetClicked += w => tClicked.Add(((IGameUIButtonIdentifier)w).ButtonId);

		GameUISpriteIDButton tPlain = NewButton("store", GameButtonId.Common_Store);
		// only this button gets normal and pressed sprite names; its normal name matches the child
		// sprite NewButton made, btn_store.
		tPlain.contentData = new TallenorUISpriteButtonData("btn_store", "btn_store_down");
		// one frame lets both new buttons start before UICamera sends them events.
		EngineHost.RunFrames(1);

		Assert.True(UICamera.Click(tButton.gameObject));
		Assert.Equal(new[] { GameButtonId.Common_Map }, tClicked);

		// a button nobody listens to shows its pressed sprite while held
		UICamera.Press(tPlain.gameObject, true);
		Assert.Equal("btn_store_down", tPlain.GetComponentInChildren<UISprite>().spriteName);
		UICamera.Press(tPlain.gameObject, false);
		Assert.Equal("btn_store", tPlain.GetComponentInChildren<UISprite>().spriteName);

		// an inactive object takes no click: Click returns false and the handler list keeps its
		// single entry.
		tButton.gameObject.SetActive(false);
		Assert.False(UICamera.Click(tButton.gameObject));
		Assert.Single(tClicked);
	}

	/// <summary>
	/// builds a button object with a child UISprite named btn_ plus the name, e.g. map gives
	/// btn_map, and sets the id that the click handler reads back.
	/// </summary>
	static GameUISpriteIDButton NewButton(string pName, GameButtonId pId)
	{
		GameObject tObj = new GameObject(pName);
		GameObject tSprite = new GameObject("sprite");
		tSprite.transform.parent = tObj.transform;
		tSprite.AddComponent<UISprite>().spriteName = "btn_" + pName;
		GameUISpriteIDButton tButton = tObj.AddComponent<GameUISpriteIDButton>();
		tButton.buttonId = pId;
		return tButton;
	}

	[Fact]
	public void RoleIdleAnimationPlayer_PlaysBasicAndSwitchesToSpecial()
	{
		TestEngine.Fresh();
		GameData.SharedData.Init();
		GameObject tRole = new GameObject("role");
		Animation tAnimation = tRole.AddComponent<Animation>();
		// clips are made with only a name, length and wrap mode, enough for Animation to play them
		// by name.
		tAnimation.clips = new[] { Clip("idle", 1f, WrapMode.Loop), Clip("spa_pain", 0.5f, WrapMode.Once), Clip("idle_spa_eye", 0.5f, WrapMode.Loop) };
		TallenorRoleIdleAnimationPlayer tPlayer = tRole.AddComponent<TallenorRoleIdleAnimationPlayer>();

		TallenorRoleIdleAnimData tPain = GameData.SharedData.mCharacterPain;
		tPlayer.UpdateAnimationDatas(new TallenorRoleIdleAnimPlayerData(TallenorRoleIdleAnimSwitchMode.Random, 1f,
			new TallenorRoleIdleAnimData("idle"), new List<TallenorRoleIdleAnimData> { tPain }, null, null), true, false);
		Assert.True(tAnimation.IsPlaying("idle"));

		// at the 1/30 s frame step the ring progress test also shows, 32 frames pass the 1 s given
		// to the player data, so the special clip starts; 16 more cover its 0.5 s and idle
		// returns.
		EngineHost.RunFrames(32);
		Assert.True(tAnimation.IsPlaying("spa_pain"));
		Assert.NotNull(tRole.GetComponent<AudioSource>());  // its sound was started
		EngineHost.RunFrames(16);
		Assert.True(tAnimation.IsPlaying("idle"));

		// the game's spa eye data never switches; a basic clip the role lacks stops the player
		tPlayer.UpdateAnimationDatas(GameData.SharedData.CharacterSpaEyeAnimPlayerData, true, true);
		EngineHost.RunFrames(60);
		Assert.True(tAnimation.IsPlaying("idle_spa_eye"));
		tAnimation.Stop();
		tPlayer.UpdateAnimationDatas(GameData.SharedData.CharacterDressPoseAnimPlayerData, true, false);
		EngineHost.RunFrames(60);
		Assert.False(tAnimation.isPlaying);

		// a looped sound (loaded from a folder) stops when its animation ends
		tAnimation.clips = new[] { Clip("idle", 1f, WrapMode.Loop), Clip("spa_steam", 0.5f, WrapMode.Once) };
		tPlayer.UpdateAnimationDatas(new TallenorRoleIdleAnimPlayerData(TallenorRoleIdleAnimSwitchMode.Random, 1f, new TallenorRoleIdleAnimData("idle"),
			new List<TallenorRoleIdleAnimData> { new TallenorRoleIdleAnimData("spa_steam", new TallenorRoleIdleAnimAudioData("Sound/spa_steam", true)) }, null, null), true, false);
		// the same 32 and 16 frame steps as above: the looped source plays while spa_steam runs
		// and is stopped once the 0.5 s clip is over.
		EngineHost.RunFrames(32);
		AudioSource tAudio = tRole.GetComponent<AudioSource>();
		Assert.True(tAudio.isPlaying && tAudio.loop);
		EngineHost.RunFrames(16);
		Assert.False(tAudio.isPlaying);
	}

	/// <summary>
	/// only the name, length and wrap mode are set, which is what these tests' timing and
	/// play-by-name checks use.
	/// </summary>
	static AnimationClip Clip(string pName, float pLength, WrapMode pMode)
	{
		return new AnimationClip { name = pName, length = pLength, wrapMode = pMode };
	}
}
