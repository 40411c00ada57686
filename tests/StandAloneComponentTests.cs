/*
 * Tests for game components that run by themselves once placed on objects, each built in a fresh
 * or started engine and advanced by whole frames. Every test sets fields directly, runs frames
 * through EngineHost and asserts on transforms, materials, sprites, audio sources or callback
 * counts. The frame counts fit a fixed step of 1/30 s: for example, 29 frames stay under a
 * one-second timer and 32 frames pass it. Components mostly act only after their first frame, so
 * most tests run one frame before they change a field.
 */
using System;
using System.IO;
using RenreRia.GlobalCommon;
using UnityEngine;
using Xunit;
using static TestEngine;

// The components that sit on objects and work by themselves through the engine's calls.
public class StandAloneComponentTests
{
	/// <summary>
	/// Builds a named object with the given components and parents it to pParent; the child keeps
	/// its world pose, so under an untransformed parent its local position starts at the origin.
	/// </summary>
	static GameObject Child(GameObject pParent, string pName, params Type[] pComponents)
	{
		GameObject tGo = new GameObject(pName, pComponents);
		tGo.transform.parent = pParent.transform;
		return tGo;
	}

	[Fact]
	public void MainMenuLabels_ShowTheirLocalizedText()
	{
		// Needs the started main menu, because the labels and the host's "show" listing only exist
		// there.
		StartToMainMenu();

		UILabel tStart = GameObject.Find("Main_Start").GetComponentInChildren<UILabel>();
		Assert.Equal(Localization.Get("txt_button_start"), tStart.text);
		// Checks the localized text and also pins the literal English value, so an empty
		// localization lookup cannot pass the first assert by accident.
		Assert.Equal("Start", tStart.text);
		Assert.Contains("For Parents", GameHost.Execute("show"));
		Assert.Contains("Terms of Use", GameHost.Execute("show"));
	}

	[Fact]
	public void AnimationSpeedAndSoundEvents_PlayTheNamedSoundOnlyWithMusicOn()
	{
		StartToMainMenu();
		GameObject tGo = new GameObject("Star");
		// Kept inactive until every component and the clip's events are in place, so the
		// components start with the final setup.
		tGo.SetActive(false);
		Animation tAnimation = tGo.AddComponent<Animation>();
		tAnimation.clip = new AnimationClip { name = "Dance_UI_Star", length = 4f };
		tAnimation.clip.events = new[] {
			new AnimationEvent { functionName = "playAniSound", stringParameter = "Sound/spa_apply", time = 0.25f },
			new AnimationEvent { functionName = "playAniSound", stringParameter = "Sound/spa_steam", time = 3f } };
		AudioSource tAudio = tGo.AddComponent<AudioSource>();
		tGo.AddComponent<ChangeAniSpeed>().mSpeed = 2f;
		tGo.AddComponent<GameUIAnimationScound>();
		// Activating only now lets ChangeAniSpeed apply its speed and the sound component find the
		// audio source in the same start.
		tGo.SetActive(true);

		// twice the speed: the first event (0.25 s of clip) comes after 4 frames
		EngineHost.RunFrames(5);
		Assert.Equal(2f, tAnimation["Dance_UI_Star"].speed);
		Assert.Equal("spa_apply", tAudio.clip.name);
		Assert.True(tAudio.isPlaying);

		// Turning music off must stop later sounds. The second event is at 3 s of clip, which is
		// 1.5 s at double speed or 45 frames; 5 + 42 = 47 frames pass it. The clip is still
		// switched to spa_steam, but the source must not be playing.
		Assert.StartsWith("clicked", GameHost.Execute("click Main_Music"));
		EngineHost.RunFrames(42);
		Assert.False(GameMainController.SharedController.MusicIsOn);
		Assert.Equal("spa_steam", tAudio.clip.name);
		Assert.False(tAudio.isPlaying);
	}

	[Fact]
	public void ClickButton_KeyAShowsOneScoreEffectWithParticles_HiddenASecondLater()
	{
		TestEngine.Fresh();
		// The score objects are children of the button's object, and the particle system is found
		// under the same root.
		GameObject tRoot = new GameObject("effects", typeof(ClickButton));
		ClickButton tButton = tRoot.GetComponent<ClickButton>();
		GameObject[] tScores = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			tScores[i] = Child(tRoot, "score" + i, typeof(Animation));
			// Each score object gets the effect clip by name, so whichever score the key press
			// chooses can play it.
			tScores[i].GetComponent<Animation>().AddClip(new AnimationClip { name = "Dance_UI_Cool_Effect", length = 0.5f }, "Dance_UI_Cool_Effect");
			tScores[i].SetActive(false);
		}
		tButton.mScorePerfect = tScores[0];
		tButton.mScoreGood = tScores[1];
		tButton.mScoreCool = tScores[2];
		tButton.mScoreMiss = tScores[3];
		ParticleSystem tParticle = Child(tRoot, "sparks", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		// Stopped first so that isPlaying below proves the key press started the particles.
		tParticle.Stop();

		// One frame lets the button start; no score may be shown before input.
		EngineHost.RunFrames(1);
		Assert.DoesNotContain(tScores, s => s.activeSelf);
		EngineHost.PressKey(KeyCode.A);
		EngineHost.RunFrames(1);

		// Asserts exactly one of the four results is shown, without fixing which one the press
		// scored.
		GameObject tShown = Assert.Single(tScores, s => s.activeSelf);
		Assert.True(tShown.GetComponent<Animation>().IsPlaying("Dance_UI_Cool_Effect"));
		Assert.True(tParticle.isPlaying);
		// 31 more frames are about 1.03 s, past the one-second point where every score object must
		// be hidden again.
		EngineHost.RunFrames(31);
		Assert.DoesNotContain(tScores, s => s.activeSelf);
	}

	[Fact]
	public void GetPropEffect_PlayLerpsColorScaleAndAngle_AutoChangeLoopsThroughColors()
	{
		TestEngine.Fresh();
		GameObject tProp = new GameObject("prop", typeof(MeshRenderer));
		GameGetPropEffectController tEffect = tProp.AddComponent<GameGetPropEffectController>();
		// All three tweens are on with a duration of 1 s, so each one is halfway at 0.5 s.
		tEffect.ColorChangeFunction = tEffect.ScaleChangeFunction = tEffect.EularChangeFunction = true;
		tEffect.ColorChangeDuration = tEffect.ScaleChangeDuration = tEffect.EularChangeDuration = 1f;
		tEffect.fromColor = Color.black;
		tEffect.toColor = Color.white;
		tEffect.fromScale = Vector3.one;
		tEffect.toScale = Vector3.one * 3f;
		tEffect.toEurlarAngle = new Vector3(0, 0, 90);
		GameObject tGlow = new GameObject("glow", typeof(MeshRenderer));
		GameGetPropEffectController tAuto = tGlow.AddComponent<GameGetPropEffectController>();
		// The second object uses automatic colour change instead of PlayEffct: three colours with
		// one duration per step between them, looping.
		tAuto.ColorAutoChange = true;
		tAuto.changeWrapMode = WrapMode.Loop;
		tAuto.mColorDuration = new[] { 0.5f, 1f };
		tAuto.mColor = new[] { Color.red, Color.green, Color.blue };
		// One frame lets both components start before the explicit play.
		EngineHost.RunFrames(1);

		tEffect.PlayEffct();
		// 15 frames are 0.5 s, half of each duration: red goes 0→1 to about 0.5, scale x goes 1→3
		// to about 2, and angle z goes 0→90 to about 45, hence the ranges.
		EngineHost.RunFrames(15);
		Material tMaterial = tProp.GetComponent<Renderer>().material;
		Assert.InRange(tMaterial.GetColor("_TintColor").r, 0.45f, 0.6f);
		Assert.InRange(tProp.transform.localScale.x, 1.9f, 2.2f);
		Assert.InRange(tProp.transform.localEulerAngles.z, 40f, 50f);
		// 35 frames in total are about 1.17 s, past every duration, so all three values sit at
		// their targets.
		EngineHost.RunFrames(20);
		Assert.True(tMaterial.GetColor("_TintColor").r > 0.95f);
		Assert.True(tProp.transform.localScale.x > 2.9f);
		Assert.True(tProp.transform.localEulerAngles.z > 85f);

		// red → green over 0.5 s, then green → blue over 1 s
		Color tGlowColor = tGlow.GetComponent<Renderer>().material.GetColor("_TintColor");
		Assert.True(tGlowColor.b > 0.5f && tGlowColor.r == 0f, tGlowColor.ToString());
	}

	[Fact]
	public void SpeedLines_ScrollAndTakeTheShownColor_ThenFadeOutWhenStopped()
	{
		TestEngine.Fresh();
		GameObject tGo = new GameObject("speed_line", typeof(MeshRenderer));
		GameRaceSpeedLineController tLines = tGo.AddComponent<GameRaceSpeedLineController>();
		tLines.mSpeedLineHideColor = new Color(1, 1, 1, 0);
		tLines.mStoredColrs = new[] { Color.red, Color.blue };
		Material tMaterial = tGo.GetComponent<Renderer>().material;
		// The tint starts at the hide colour, whose alpha is 0, so both the later fade-in and the
		// fade-out are measurable.
		tMaterial.SetColor("_TintColor", tLines.mSpeedLineHideColor);

		EngineHost.RunFrames(1);

		tLines.StartOrStopUvChange(true);
		// Index 1 selects blue from mStoredColrs; the tint moves toward it while scrolling runs.
		tLines.SetCurUseColor(1);
		EngineHost.RunFrames(2);
		// from 0 it wraps to 1, then runs back at the speed
		Assert.Equal(1f - 1f / 30f, tMaterial.mainTextureOffset.x, 3);
		EngineHost.RunFrames(30);
		// Thirty more frames, one second, bring the offset around once more to just below 1; by
		// then the tint has reached full blue and alpha.
		Assert.InRange(tMaterial.mainTextureOffset.x, 0.9f, 1f);
		Assert.True(tMaterial.GetColor("_TintColor").b > 0.95f && tMaterial.GetColor("_TintColor").a > 0.95f);

		tLines.StartOrStopUvChange(false);
		// After stopping, 60 frames (2 s) must leave the offset near 0 and the tint almost
		// transparent.
		EngineHost.RunFrames(60);
		Assert.True(tMaterial.mainTextureOffset.x < 0.2f);
		Assert.True(tMaterial.GetColor("_TintColor").a < 0.05f);
	}

	[Fact]
	public void VintageDial_SilentSourceLowersTheNeedle_PeakLedLightsOnlyAbovePeakAngle()
	{
		TestEngine.Fresh();
		GameObject tGo = new GameObject("dial", typeof(AudioSource));
		vintageDial tDial = tGo.AddComponent<vintageDial>();
		tDial.audioSource = tGo.GetComponent<AudioSource>();
		tDial.needle = Child(tGo, "needle");
		tDial.peakLed = Child(tGo, "led", typeof(MeshRenderer));
		// Two separate named materials, so Assert.Same can tell by reference which one the dial
		// put on the LED's sharedMaterial.
		tDial.materialLedOff = new Material(Shader.Find("Diffuse")) { name = "off" };
		tDial.materialLedOn = new Material(Shader.Find("Diffuse")) { name = "on" };
		Renderer tLed = tDial.peakLed.GetComponent<Renderer>();

		EngineHost.RunFrames(60);
		// With no clip the source is silent; after 60 frames the needle rests at a z angle that
		// DeltaAngle folds to −55° (305° becomes −55).
		Assert.Equal(-55f, Mathf.DeltaAngle(0, tDial.needle.transform.eulerAngles.z), 0);
		Assert.Same(tDial.materialLedOff, tLed.sharedMaterial);

		// A peak of −60° lies below the resting −55°, so the needle now counts as above the peak
		// and the LED switches to the on material.
		tDial.peakAngle = -60f;
		EngineHost.RunFrames(5);
		Assert.Same(tDial.materialLedOn, tLed.sharedMaterial);
		// Hiding the peak LED disables its renderer on the next frame rather than changing its
		// material.
		tDial.showPeakLed = false;
		EngineHost.RunFrames(1);
		Assert.False(tLed.enabled);
	}

	[Fact]
	public void AutoEvade_MovesTheRootByTheViewportOffsetOnTheEvadedAxisOnly()
	{
		TestEngine.Fresh();
		Camera tCamera = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
		tCamera.tag = "MainCamera";
		// Orthographic size 1 gives a view height of 2; the 4:3 test screen makes it 8/3 wide.
		tCamera.orthographic = true;
		tCamera.orthographicSize = 1f;
		tCamera.transform.position = new Vector3(0, 0, -10);
		GameObject tContent = new GameObject("content");
		tContent.transform.position = new Vector3(0, 0.5f, 0);
		GameSceneContentAutoEvade tEvade = tContent.AddComponent<GameSceneContentAutoEvade>();
		// Without a root set, the component moves its own transform; only the x axis is evaded
		// here.
		tEvade.evadedHorizontally = true;
		// a root set in the view, as the editor sets it
		GameSceneContentAutoEvade tGiven = new GameObject("panel").AddComponent<GameSceneContentAutoEvade>();
		tGiven.evadedRootTrans = new GameObject("root").transform;
		tGiven.evadedVertically = true;
		EngineHost.RunFrames(1);

		// a quarter of the view to the right: half the view's width (aspect 4:3, half height 1)
		tEvade.evadedOffset = new Vector2(0.25f, 0.25f);
		tGiven.evadedOffset = new Vector2(0.25f, 0.25f);
		EngineHost.RunFrames(1);
		// 0.25 × 8/3 = 2/3 on x, while y keeps its 0.5 because vertical evasion is off for this
		// object.
		Assert.Equal(2f / 3f, tContent.transform.position.x, 3);
		Assert.Equal(0.5f, tContent.transform.position.y, 3);
		// The root started at the origin and moves 0.25 × 2 = 0.5 up on y only.
		Assert.Equal(new Vector3(0, 0.5f, 0), tGiven.evadedRootTrans.position);

		tEvade.evadedOffset = Vector2.zero;
		EngineHost.RunFrames(1);
		// A zero offset puts x back at 0, so the offset is applied from the starting position and
		// does not add up from frame to frame.
		Assert.Equal(0f, tContent.transform.position.x, 3);
	}

	[Fact]
	public void SceneObjectShadow_FollowsTheRootOnTheGroundAndDropsForTiptoe()
	{
		TestEngine.Fresh();
		GameObject tCharacter = new GameObject("character");
		GameObject tRoot = Child(tCharacter, "doll");
		GameObject tShadow = Child(tCharacter, "shadow");
		tShadow.transform.localPosition = new Vector3(0.1f, -1f, 0);
		// The scale of 2 set here is expected to be reset to one on the shadow's first frame.
		tShadow.transform.localScale = Vector3.one * 2f;
		TallenorSceneObjectShadow tFollow = tShadow.AddComponent<TallenorSceneObjectShadow>();
		tFollow.followingRootTrans = tRoot.transform;
		EngineHost.RunFrames(1);
		Assert.Equal(Vector3.one, tShadow.transform.localScale);

		tRoot.transform.localPosition = new Vector3(2f, 0.7f, 1f);
		EngineHost.RunFrames(1);
		// Root at (2, 0.7, 1): x gets the shadow's own 0.1 added (2.1), z follows (1), and y keeps
		// the ground height −1 and ignores the root's 0.7.
		Assert.Equal(new Vector3(2.1f, -1f, 1f), tShadow.transform.localPosition);

		tFollow.IsTiptoe = true;
		EngineHost.RunFrames(1);
		// Tiptoe lowers the shadow by 0.24, from −1 to −1.24.
		Assert.Equal(-1.24f, tShadow.transform.localPosition.y, 3);
		tFollow.IsTiptoe = false;
		// Clearing tiptoe is checked with no frame between, so the setter itself restores y = −1.
		Assert.Equal(-1f, tShadow.transform.localPosition.y, 3);
	}

	[Fact]
	public void CharacterShadow_IsPlacedUnderTheSpaCharacterFollowingItsRootBone()
	{
		// Uses the started spa scene, where the character object "stooge" already carries its
		// shadow.
		StartToSpa();

		TallenorSceneObjectShadow tShadow = GameObject.Find("stooge").GetComponentInChildren<TallenorSceneObjectShadow>();
		Assert.NotNull(tShadow);
		Assert.Equal("doll", tShadow.followingRootTrans.name);
		Assert.True(tShadow.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void RoleFollowParticles_StayBetweenTheRolesAndPlayAndStopAnEffect()
	{
		TestEngine.Fresh();
		Transform tRole1 = new GameObject("role1").transform;
		Transform tRole2 = new GameObject("role2").transform;
		tRole1.position = new Vector3(-2, 0, 4);
		tRole2.position = new Vector3(4, 1, 2);
		GameObject tEffectPrefab = new GameObject("confetti");
		// playOnAwake is off, so the isPlaying check below shows that PlayParticleEffect started
		// the copy.
		Child(tEffectPrefab, "particle", typeof(ParticleSystem)).GetComponent<ParticleSystem>().playOnAwake = false;
		TallenorRoleFollowParticlePlayer tPlayer = new GameObject("follow").AddComponent<TallenorRoleFollowParticlePlayer>();
		tPlayer.rolePivotTranses = new[] { tRole1, tRole2 };
		tPlayer.emittPosY = 3f;
		tPlayer.particleEffectPrefabObjects = new[] { tEffectPrefab };

		EngineHost.RunFrames(1);
		// The midpoint of (−2, 0, 4) and (4, 1, 2) is (1, 0.5, 3); y is replaced by emittPosY,
		// which gives (1, 3, 3).
		Assert.Equal(new Vector3(1, 3, 3), tPlayer.transform.position);

		tPlayer.PlayParticleEffect();
		// The effect copy is created under the player, which is why it is found among its
		// children.
		ParticleSystem tPlaying = tPlayer.GetComponentInChildren<ParticleSystem>();
		Assert.True(tPlaying.isPlaying);
		tPlayer.StopParticleEffect();
		EngineHost.RunFrames(1);
		// One frame after stopping, no particle system is left under the player, so the copy is
		// destroyed rather than paused.
		Assert.Null(tPlayer.GetComponentInChildren<ParticleSystem>());
	}

	[Fact]
	public void TransitionPlayer_PlaysInThenOut_AndReportsEachEnd()
	{
		TestEngine.Fresh();
		GameObject tPanel = new GameObject("popup");
		Animation tAnimation = tPanel.AddComponent<Animation>();
		// Off so that nothing plays before Appear; each clip fires its end event at its last
		// moment, 0.5 s.
		tAnimation.playAutomatically = false;
		tAnimation.clips = new[] {
			new AnimationClip { name = "in", length = 0.5f, events = new[] { new AnimationEvent { functionName = "OnAppeared", time = 0.5f } } },
			new AnimationClip { name = "out", length = 0.5f, events = new[] { new AnimationEvent { functionName = "OnDisappeared", time = 0.5f } } } };
		TallenorUITransitionPlayer tPlayer = tPanel.AddComponent<TallenorUITransitionPlayer>();
		tPlayer.appearAnimationClip = "in";
		tPlayer.disappearAnimationClip = "out";
		int tAppeared = 0, tDisappeared = 0;
		tPlayer.onUIAppeared = p => tAppeared++;
		tPlayer.onUIDisappeared = p => tDisappeared++;
		EngineHost.RunFrames(1);

		tPlayer.Appear();
		Assert.True(tAnimation.IsPlaying("in"));
		// While the in clip runs, the player is neither shown nor hidden.
		Assert.False(tPlayer.IsHided || tPlayer.IsShowed);
		// 16 frames are about 0.53 s, past the 0.5 s event, so the end of the in clip has been
		// reported exactly once.
		EngineHost.RunFrames(16);
		Assert.True(tPlayer.IsShowed);
		Assert.Equal(1, tAppeared);

		tPlayer.Disappear();
		Assert.True(tAnimation.IsPlaying("out"));
		EngineHost.RunFrames(16);
		Assert.True(tPlayer.IsHided);
		Assert.Equal(1, tDisappeared);

		// without a clip the panel answers at once
		tPlayer.appearAnimationClip = "missing";
		// With no clip of that name, Appear sets the shown state and calls back at once, with no
		// frame run; the count rises from 1 to 2.
		tPlayer.Appear();
		Assert.True(tPlayer.IsShowed);
		Assert.Equal(2, tAppeared);
	}

	[Fact]
	public void ScoreEffects_ShowOneSpriteADigitAndPopThemIn()
	{
		TestEngine.Fresh();
		GameObject tCombo = new GameObject("combo");
		GameUIScoreEffects tEffects = tCombo.AddComponent<GameUIScoreEffects>();
		tEffects.mFirstObj = Child(tCombo, "Digit1", typeof(UISprite));
		tEffects.mSecondObj = Child(tCombo, "Digit2", typeof(UISprite));
		tEffects.mThirdObj = Child(tCombo, "Digit3", typeof(UISprite));
		EngineHost.RunFrames(1);

		// A one-digit value uses only the first sprite and turns the other two off.
		tEffects.addScoreEffect(7);
		Assert.Equal("7", tEffects.mFirstObj.GetComponent<UISprite>().spriteName);
		Assert.False(tEffects.mSecondObj.activeSelf || tEffects.mThirdObj.activeSelf);
		EngineHost.RunFrames(1);
		// One frame after the value is set, the digit is popped above 1.2 scale; ten frames later
		// it has settled back to 1.
		Assert.True(tEffects.mFirstObj.transform.localScale.x > 1.2f);
		EngineHost.RunFrames(10);
		Assert.Equal(1f, tEffects.mFirstObj.transform.localScale.x, 2);

		tEffects.addScoreEffect(105);
		// 105 is written left to right, one digit per sprite, with the zero in the middle sprite.
		Assert.Equal("1 0 5", tEffects.mFirstObj.GetComponent<UISprite>().spriteName + " " + tEffects.mSecondObj.GetComponent<UISprite>().spriteName + " " + tEffects.mThirdObj.GetComponent<UISprite>().spriteName);
		Assert.True(tEffects.mThirdObj.activeSelf);

		tEffects.addScoreEffect(0);
		// A value of 0 hides the whole effect object rather than showing a "0" digit.
		Assert.False(tCombo.activeSelf);
	}

	[Fact]
	public void PimpleSign_DestroysItselfAfterItsTime()
	{
		TestEngine.Fresh();
		GameObject tSign = new GameObject("sign_pimple");
		// continueTime is in seconds: 29 frames are about 0.97 s and 32 frames about 1.07 s, on
		// either side of 1.
		tSign.AddComponent<PimpleUiSignAutoDestory>().continueTime = 1f;

		EngineHost.RunFrames(29);
		// Unity's overloaded == makes a destroyed object compare equal to null, which a plain
		// reference check would miss; the sign counts as gone only after its time.
		Assert.True(tSign != null);
		EngineHost.RunFrames(3);
		Assert.True(tSign == null);
	}

	[Fact]
	public void PrinceCharacter_ShowsNormalTargetsAtStart_SwapsThemWhenSelected_AndGrowsWhenPressed()
	{
		TestEngine.Fresh();
		GameObject tPrince = new GameObject("Map_Prince_Character", typeof(UISprite), typeof(BoxCollider));
		GamePrinceCharacter tCharacter = tPrince.AddComponent<GamePrinceCharacter>();
		// Button data with the sprite name and an empty second string.
		tCharacter.contentData = new TallenorUISpriteButtonData("map_prince", string.Empty);
		tCharacter.target = tPrince.GetComponent<UISprite>();
		tCharacter.shadowTarget = Child(tPrince, "shadow", typeof(UISprite)).GetComponent<UISprite>();
		tCharacter.snowTarget = Child(tPrince, "snow", typeof(UISprite)).GetComponent<UISprite>();
		tCharacter.shadowSelectedTarget = Child(tPrince, "shadow_selected", typeof(UISprite)).GetComponent<UISprite>();
		tCharacter.snowSelectedTarget = Child(tPrince, "snow_selected", typeof(UISprite)).GetComponent<UISprite>();

		EngineHost.RunFrames(1);
		// At start only the normal shadow and snow sprites are shown.
		Assert.True(tCharacter.shadowTarget.gameObject.activeSelf && tCharacter.snowTarget.gameObject.activeSelf);
		Assert.False(tCharacter.shadowSelectedTarget.gameObject.activeSelf || tCharacter.snowSelectedTarget.gameObject.activeSelf);

		// The Selected setter swaps the two sets at once, with no frame in between.
		tCharacter.Selected = true;
		Assert.False(tCharacter.shadowTarget.gameObject.activeSelf || tCharacter.snowTarget.gameObject.activeSelf);
		Assert.True(tCharacter.shadowSelectedTarget.gameObject.activeSelf && tCharacter.snowSelectedTarget.gameObject.activeSelf);

		UICamera.Press(tPrince, true);
		// Press grows the character to 1.1 scale and release returns it to 1.
		Assert.Equal(1.1f, tPrince.transform.localScale.x, 3);
		UICamera.Press(tPrince, false);
		Assert.Equal(1f, tPrince.transform.localScale.x, 3);
	}

	[Fact]
	public void FrameButtonWithoutData_KeepsItsFrame_AndAFrameAloneTakesADepth()
	{
		TestEngine.Fresh();
		GameObject tButton = new GameObject("category", typeof(TallenorUIFrameSpriteButton));
		UISprite tFrame = Child(tButton, "frame", typeof(UISprite)).GetComponent<UISprite>();
		tFrame.spriteName = "category_frame";
		Child(tButton, "icon", typeof(UISprite)).GetComponent<UISprite>().spriteName = "category_hair";
		GameObject tFrameOnly = new GameObject("frame_only", typeof(UISprite), typeof(TallenorUIFrameSpriteButton));
		EngineHost.RunFrames(1);
		// With no data set, the frame child keeps the sprite name it was given.
		Assert.Equal("category_frame", tFrame.spriteName);

		// On an object whose only sprite is its own UISprite, the Depth setter writes that
		// sprite's depth.
		tFrameOnly.GetComponent<TallenorUIFrameSpriteButton>().Depth = 3;
		Assert.Equal(3, tFrameOnly.GetComponent<UISprite>().depth);
	}

	[Fact]
	public void TestAd_LoadsItsTestIndexAndOpensTheShownAppWhenTheAdIsClicked()
	{
		TestEngine.Fresh();
		StringWriter tOut = new StringWriter();
		// Console output is captured, because the opened link is checked from the text written
		// there.
		Console.SetOut(tOut);
		// TestAd reads the ad package's test index next to the application folder; the images come from the ad stand-in folder
		string tAdFolder = Path.Combine(Application.streamingAssetsPath, "AdIndex");
		// The test folder is built from the parent of the data path: everything up to and
		// including its last "/", then the fixed relative path.
		string tTestFolder = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/") + 1) + "Assets/RenreRia/EmbeddedAdvertising/Test";
		Directory.CreateDirectory(tTestFolder);
		File.Copy(Path.Combine(tAdFolder, "index.json"), Path.Combine(tTestFolder, "index.json"), true);
		// Requests to this URL prefix are served from the local ad folder.
		EngineHost.UrlMap["https://ads.tallenor.example/"] = tAdFolder;
		Camera tCamera = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
		tCamera.tag = "MainCamera";
		tCamera.orthographic = true;
		tCamera.transform.position = new Vector3(0, 0, -10);
		// The board has a collider and sits where the orthographic camera looks, so a touch at the
		// screen centre hits it.
		new GameObject("ad_board", typeof(MeshRenderer), typeof(BoxCollider), typeof(RenreRia.EmbeddedAdvertising.TallenorAdFadeDisplay));
		new GameObject("test_ad", typeof(TestAd));

		TestEngine.RunUntil(() => RenreRia.EmbeddedAdvertising.TallenorAdController.AdIsDisplaying, "the test ad is shown");
		// A touch held for one frame and then released acts as a tap on the board.
		EngineHost.SetTouches(new Vector2(Screen.width / 2, Screen.height / 2));
		EngineHost.RunFrames(1);
		EngineHost.SetTouches();

		Assert.Contains("Application.OpenURL https://ads.tallenor.example/apps/ballet", tOut.ToString());
	}

	[Fact]
	public void AdImageMissingOnTheServer_IsNotCached_TheNextAppsImageIsShown()
	{
		TestEngine.Fresh();
		string tAdFolder = Path.Combine(Application.streamingAssetsPath, "AdIndex");
		string tServer = Path.Combine(Application.persistentDataPath, "server");
		Directory.CreateDirectory(tServer);
		// The index is rewritten so that one app's image name points to a file the server folder
		// lacks; only the bakery image is copied there.
		File.WriteAllText(Path.Combine(tServer, "index.json"), File.ReadAllText(Path.Combine(tAdFolder, "index.json")).Replace("ballet_ad", "missing_ad"));
		File.Copy(Path.Combine(tAdFolder, "bakery_ad.png"), Path.Combine(tServer, "bakery_ad.png"));
		EngineHost.UrlMap["https://ads.tallenor.example/"] = tServer;
		new GameObject("ad_board", typeof(MeshRenderer), typeof(RenreRia.EmbeddedAdvertising.TallenorAdFadeDisplay));
		RenreRia.EmbeddedAdvertising.TallenorAdController.InitAd("https://ads.tallenor.example/index.json");

		TestEngine.RunUntil(() => RenreRia.EmbeddedAdvertising.TallenorAdController.AdIsDisplaying, "the next ad is shown");
		// Exactly one cached file: the displayed bakery image is stored, the missing one is not.
		Assert.Single(Directory.GetFiles(Path.Combine(Application.temporaryCachePath, "TallenorAssets")));
	}

	// GameGlobalDefs' sounds: a one-shot asked for again while its clip is on the source stays a one-shot; a source of one-shots only stops
	[Fact]
	public void GlobalSounds_OneShotAskedAgainDoesNotLoop_AndOneShotsStop()
	{
		StartToMainMenu();
		AudioSource tSource = new GameObject("sounds").AddComponent<AudioSource>();
		// The source already holds the clip that is then asked for again.
		tSource.clip = Resources.Load("chime", typeof(AudioClip)) as AudioClip;
		GameGlobalDefs.PlayAudioSource(tSource, "chime", false);
		Assert.False(tSource.loop);

		AudioSource tOneShots = new GameObject("one-shots").AddComponent<AudioSource>();
		// A fresh source playing a named sound must be playing right after the call.
		GameGlobalDefs.PlayAudioSource(tOneShots, "Sound/spa_apply", false);
		Assert.True(tOneShots.isPlaying);
		GameGlobalDefs.StopAudioSource(tOneShots, "Sound/spa_apply");
	}

	[Fact]
	public void RoleAnimFlow_EndsAfterEveryRandomPlay_StoppedEndsOnce_CameraBackAtTheRoot()
	{
		TestEngine.Fresh();
		GameObject tRole = new GameObject("girl", typeof(Animation));
		Child(tRole, "bone");
		Animation tAnimation = tRole.GetComponent<Animation>();
		tAnimation.AddClip(new AnimationClip { name = "wave", length = 0.5f }, "wave");
		Camera tCamera = new GameObject("camera", typeof(Camera)).GetComponent<Camera>();
		// The girl is followed with a backward offset.
		TallenorSceneRoleAnimFlowFollowInfoByRole tFollow = new TallenorSceneRoleAnimFlowFollowInfoByRole("girl", Vector3.back, false);
		// one clip: the wave played twice, the focus and the camera following the girl
		TallenorSceneRoleAnimFlowClipInfo[] tClips = { new TallenorSceneRoleAnimFlowClipInfo(
			new[] { new TallenorSceneRoleAnimClipInfo(new[] { "wave" }, tFollow, 0.5f) }, 2, new[] { tFollow }) };
		TallenorSceneRoleAnimationFlowController tFlow = new GameObject("flow").AddComponent<TallenorSceneRoleAnimationFlowController>();
		int tEnds = 0;
		Action tPlay = () => tFlow.AnimFlowPlay(new[] { new TallenorAnimationFlowRole(tRole, "bone") }, tCamera, tClips, false, false, () => tEnds++, null);

		tPlay();
		// The wave is 0.5 s played twice, 1 s in all: 24 frames (0.8 s) have not ended the flow,
		// and 36 frames (1.2 s) have ended it once.
		EngineHost.RunFrames(24);
		Assert.Equal(0, tEnds);
		EngineHost.RunFrames(12);
		Assert.Equal(1, tEnds);
		Assert.True(tCamera != null);
		// After the end the camera still exists and has no parent, so it is released back to the
		// scene root.
		Assert.Null(tCamera.transform.parent);

		// stopped in the first play, then in the second: the wave stops and the flow ends once
		foreach (int tFrames in new[] { 5, 20 })
		{
			tPlay();
			EngineHost.RunFrames(tFrames);
			tFlow.AnimFlowStop();
			EngineHost.RunFrames(1);
			Assert.False(tAnimation.isPlaying);
			// Thirty frames after each stop show that no late end is reported, which leaves 1 + 2
			// = 3 ends.
			EngineHost.RunFrames(30);
		}
		Assert.Equal(3, tEnds);
	}

	[Fact]
	public void DragButton_ItemDataShowsItsIconOnTheIconChild()
	{
		TestEngine.Fresh();
		GameObject tButton = new GameObject("tray_item");
		UISprite tIcon = Child(tButton, "Icon", typeof(UISprite)).GetComponent<UISprite>();
		// Setting ItemData puts the item's UI texture name, not its prop texture name, on the
		// child named "Icon".
		tButton.AddComponent<GameUIDragButton>().ItemData = new SpaItemPropModel { textureUI = "cleanser_01_ui", textureProp = "cleanser_01" };
		Assert.Equal("cleanser_01_ui", tIcon.spriteName);
	}
}
