/*
 * Drives the game from GameHost.Start through the splash into the main menu with the host's typed
 * commands, then checks the scene, music, screen mask and console output. Console output is
 * redirected into a StringWriter before the start so that startup log lines and any "Error:" line
 * can be searched. Each test uses a new persistent folder from NewFolder. The last test reuses one
 * folder across two starts to show that pause writes a record the next start reads back.
 */
using System;
using System.IO;
using UnityEngine;
using RenreRia.GlobalCommon;
using Xunit;
using static TestEngine;

// The start as a player starts it: GameHost.Start, then the host's typed commands (parallelization is off in TestEngine.cs).
public class StartTests
{
	/// <summary>
	/// Read from the AudioSource on the shared main controller's object, so it reflects whatever
	/// GameMainController does to playback.
	/// </summary>
	static AudioSource Music
	{
		get { return GameMainController.SharedController.GetComponent<AudioSource>(); }
	}

	[Fact]
	public void SplashLeadsToMainMenuWithMusicAndMaskFadedOut()
	{
		// Capturing the console before GameHost.Start keeps the lines written during startup in
		// tOut as well.
		StringWriter tOut = new StringWriter();
		Console.SetOut(tOut);
		GameHost.Start(NewFolder());
		// The splash exists right after Start. Forty-five frames later it must be gone with level
		// 1 loaded, so the splash takes fewer than 45 frames.
		Assert.NotNull(GameObject.Find("Splash"));
		GameHost.Execute("frames 45");

		Assert.Equal(1, Application.loadedLevel);
		Assert.Null(GameObject.Find("Splash"));
		Assert.Equal(GameSceneId.Main, GameMainController.SharedController.CurSceneId);
		// show lists the visible widgets, and this entry ties the Main_Start object to its sprite
		// and button names.
		Assert.Contains("Main_Start sprite=btn_start button=Main_Start", GameHost.Execute("show"));
		string tMusicName = GameData.SharedData.BgMusicResourceName(GameBgMusicType.MapAndHome).BgMusicName;
		// EndsWith takes the clip name as the expected suffix of the resource name, so the
		// resource name may carry a path in front of the clip name.
		Assert.EndsWith(Music.clip.name, tMusicName);
		Assert.True(Music.isPlaying && Music.loop);
		// Alpha 0 with the collider off means the mask neither shows nor catches clicks.
		Assert.Equal(0f, GameMainController.SharedController.MainScreenMask.MaskColor.a);
		Assert.False(GameMainController.SharedController.MainScreenMask.ColliderEnabled);
		Assert.DoesNotContain("Error:", tOut.ToString());
	}

	[Fact]
	public void MusicSwitchTurnsMusicOffAndOn()
	{
		StartToMainMenu(NewFolder());
		GameUISwitchSpriteIDButton tSwitch = GameObject.Find("Main_Music").GetComponent<GameUISwitchSpriteIDButton>();

		// The host answers "clicked <name>" when it delivered the click.
		Assert.Equal("clicked Main_Music", GameHost.Execute("click Main_Music"));
		Assert.False(GameMainController.SharedController.MusicIsOn);
		Assert.False(Music.isPlaying);
		// The switch flips its own IsOn and sprite. UIPlaySound staying enabled means the click
		// sound still plays with music off.
		Assert.False(tSwitch.IsOn);
		Assert.Equal("btn_music_off", tSwitch.GetComponent<UISprite>().spriteName);
		Assert.True(tSwitch.GetComponent<UIPlaySound>().enabled);

		// A second click restores MusicIsOn, playback, IsOn and the "on" sprite.
		GameHost.Execute("click Main_Music");
		Assert.True(GameMainController.SharedController.MusicIsOn);
		Assert.True(Music.isPlaying);
		Assert.True(tSwitch.IsOn);
		Assert.Equal("btn_music_on", tSwitch.GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void MainMenuButtonsDoTheirActions()
	{
		StringWriter tOut = StartToMainMenu(NewFolder());

		// on this platform the parental gate lets the action through without asking
		Assert.False(GamePluginManager.ShareManager.IsParentalGateEnabled);
		// Two frames after each click let that button's action run before the next click.
		GameHost.Execute("click Main_ForParents");
		GameHost.Execute("frames 2");
		GameHost.Execute("click Main_TermsOfUse");
		GameHost.Execute("frames 2");
		GameHost.Execute("click Main_Contest");
		// Each page opens through NativeWebView with its URL from Localization. No NativeAlertView
		// line appears, because the gate never asks.
		Assert.Contains("NativeWebView.Show: " + Localization.Get("url_for_parents"), tOut.ToString());
		Assert.Contains("NativeWebView.Show: " + Localization.Get("url_terms_of_use"), tOut.ToString());
		Assert.Contains("NativeWebView.Show: " + Localization.Get("url_contest"), tOut.ToString());
		Assert.DoesNotContain("NativeAlertView", tOut.ToString());

		GameHost.Execute("click Main_Start");
		GameHost.Execute("frames 5");
		// Five frames in, the switch to the map is still running and the loading screen shows its
		// progress label.
		Assert.False(GameMainController.SharedController.SceneSwitchTransitionFinished);
		Assert.Contains("Label_Progress label=\"", GameHost.Execute("show"));
		// 120 more frames cover the load and transition, after which the map is current and the
		// menu and progress label are gone.
		GameHost.Execute("frames 120");
		Assert.True(GameMainController.SharedController.SceneSwitchTransitionFinished);
		Assert.Equal(GameSceneId.Map, GameMainController.SharedController.CurSceneId);
		string tScreen = GameHost.Execute("show");
		Assert.Contains("Map_Role", tScreen);
		Assert.DoesNotContain("Main_Start", tScreen);
		Assert.DoesNotContain("Label_Progress", tScreen);
		Assert.DoesNotContain("Error:", tOut.ToString());
	}

	[Fact]
	public void BackAsksToQuitAndPauseSavesTheRecord()
	{
		string tFolder = NewFolder();
		StringWriter tOut = StartToMainMenu(tFolder);
		// back on the main menu asks to quit, which shows in the output as onGameQuit.
		GameHost.Execute("back");
		Assert.Contains("onGameQuit", tOut.ToString());

		// The face is saved as Face3 by pause, then set to Face1 in memory. The later check can
		// pass only if Face3 came back from the saved record.
		GameData.SharedData.SelectedFaceType = GameSelectFaceType.Face3;
		GameHost.Execute("pause");
		GameData.SharedData.SelectedFaceType = GameSelectFaceType.Face1;

		// Restarting in the same folder loads the record that pause wrote.
		StartToMainMenu(tFolder);
		Assert.Equal(GameSceneId.Main, GameMainController.SharedController.CurSceneId);
		Assert.Equal(GameSelectFaceType.Face3, GameData.SharedData.SelectedFaceType);
	}
}
