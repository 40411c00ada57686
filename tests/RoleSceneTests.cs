using System;
using System.Collections.Generic;
using System.IO;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using UnityEngine;
using Xunit;
using static TestEngine;

// The Role scene (the face designer), reached as a player does: start, main menu, map, Map_Role.
public class RoleSceneTests
{
	/// <summary>
	/// Returns only the last command's output, or "" when no command is given. Each command's
	/// output is checked for "no active object" and "refused", so a click on a missing or blocked
	/// object fails at that command.
	/// </summary>
	static string Run(params string[] pCommands)
	{
		string tResult = "";
		foreach (string tCommand in pCommands)
		{
			tResult = GameHost.Execute(tCommand);
			Assert.DoesNotContain("no active object", tResult);
			Assert.DoesNotContain("refused", tResult);
		}
		return tResult;
	}

	// starts (a returning player: no first-visit tutorial) and goes to the map; returns the console output
	static StringWriter StartToMap(string pFolder)
	{
		StringWriter tOut = new StringWriter();
		// Console output is redirected before the start, so what the game writes from its first
		// frame is caught and can be searched for "Error:" and "Exception" afterwards.
		Console.SetOut(tOut);
		GameHost.Start(pFolder);
		// Set before Main_Start is clicked, so that click already takes the returning-player path.
		PlayerPrefs.SetInt("isFristOpenGame", 1);
		Run("frames 300", "click Main_Start", "frames 300");
		// the daily present of a new day greets the player on the map
		if (GameObject.Find("Invitation_Later") != null)
			Run("click Invitation_Later", "frames 30");
		return tOut;
	}

	static StringWriter EnterRole(string pFolder)
	{
		StringWriter tOut = StartToMap(pFolder);
		Run("click Map_Role", "frames 300");
		// After 300 frames the scene must have switched; a slower switch fails here rather than in
		// a later lookup.
		Assert.Equal(GameSceneId.Role, GameMainController.SharedController.CurSceneId);
		return tOut;
	}

	static MegaMorph FaceMorph
	{
		get { return Dress.mDressedSytleItemLinkedRenderers[DressedIn("face")].GetComponent<MegaMorph>(); }
	}

	static Material HairMaterial
	{
		get { return Dress.mDressedSytleItemLinkedRenderers[DressedIn("hair")].material; }
	}

	static UISlider Slider(int pIndex)
	{
		return GameObject.Find("Slider_" + pIndex).GetComponent<UISlider>();
	}

	static GameObject Thumb(int pIndex)
	{
		return Slider(pIndex).transform.Find("Thumb").gameObject;
	}

	static Transform Player
	{
		get { return GameObject.FindWithTag("Player").transform; }
	}

	static void ChooseFace(string pFace)
	{
		Run("click Role_Plastic", "frames 30", "click " + pFace, "frames 30");
	}

	[Fact]
	public void ChoosingAFaceType_GivesTheFaceItsMorphsSkinAndSliders_AndSavesIt()
	{
		StringWriter tOut = EnterRole(NewFolder());
		// the first start gives the record's face type (Face1: eyeWidth 20, noseNarrow 10, mouthThin 10)
		Assert.Equal(GameSelectFaceType.Face1, GameData.SharedData.SelectedFaceType);
		// A feature slider v drives the channel pair (v−2)·2 and (v−2)·2+1. Slider 4 drives
		// channels 4 and 5: eyeWidth 20 on channel 4 gives 0.5 − 20/200 = 0.4.
		Assert.Equal(20f, FaceMorph.GetPercent(4), 3);
		Assert.Equal(0.4f, Slider(4).value, 3);

		Run("click Role_Plastic", "frames 30");
		Assert.Contains("Face1 texture=select_face_bg_selected", Run("show"));
		Assert.True(GameMainController.SharedController.MainScreenMask.ColliderEnabled);
		Run("click Face3");
		// the face controller first waits for the face's dress items, then changes the face
		Assert.Equal(GameFaceController.PlayStatus.WaitLoadAssets, GameFaceController.SharedController.mPlayStatus);
		Assert.Equal(20f, FaceMorph.GetPercent(4), 3);
		Run("frames 30");
		Assert.Equal(GameFaceController.PlayStatus.Playing, GameFaceController.SharedController.mPlayStatus);

		// Face3: faceBig 20, noseUp 20, mouthWidth 20, skin at 0.6
		Assert.Equal(new float[] { 20, 0, 0, 0, 0, 0, 0, 20, 0, 0, 0, 0, 0, 0, 20, 0, 0, 0 }, FaceMorph.chanBank.ConvertAll(c => (float)Math.Round(c.Percent, 2)).ToArray());
		Assert.Equal(0.4f, Slider(2).value, 3);
		Assert.Equal(0.6f, Slider(5).value, 3);
		Assert.Equal(0.6f, Slider(1).value, 3);
		Color tSkin = FaceMorph.GetComponent<SkinnedMeshRenderer>().material.color;
		Assert.Equal(235f / 255f, tSkin.r, 2);
		Assert.Equal(160f / 255f, tSkin.b, 2);
		Assert.Null(GameObject.Find("SelectFacePopup(Clone)"));
		Assert.False(GameMainController.SharedController.MainScreenMask.ColliderEnabled);
		// The record keeps the face type as its enum's int value.
		Assert.Equal((int)GameSelectFaceType.Face3, PlayerPrefs.GetInt("record_selected_face"));

		// a mode given through the property is the one the face takes
		GameFaceController.SharedController.SelectFaceMode = GameData.SharedData.SelectFaceModes(GameSelectFaceType.Face1);
		Run("frames 30");
		Assert.Equal(20f, FaceMorph.GetPercent(4), 3);
		Assert.DoesNotContain("Error:", tOut.ToString());
		Assert.DoesNotContain("Exception", tOut.ToString());
	}

	[Fact]
	public void MovingASlider_MorphsItsFeature_ChoosingTheFaceTypeAgainRestoresIt()
	{
		EnterRole(NewFolder());
		GameObject tThumb = Thumb(2);
		// The thumb sits at 280·value + 12, so 0.5 gives 152.
		Assert.Equal(152f, tThumb.transform.localPosition.x);

		// 56 px to the left: 0.5 → 0.3, the face grows by 40
		Assert.True(UICamera.Drag(tThumb, new Vector2(-56f, 0f), 4));
		Run("frames 1");
		Assert.Equal(0.3f, Slider(2).value, 3);
		Assert.Equal(96f, tThumb.transform.localPosition.x, 3);
		Assert.Equal(40f, FaceMorph.GetPercent(0), 3);
		Assert.Equal(0f, FaceMorph.GetPercent(1));
		Assert.Equal(0.3f, GameData.SharedData.mUisliderValue[2], 3);

		// the thumb stops at the slider's end; the other channel of the pair takes over
		UICamera.Drag(tThumb, new Vector2(400f, 0f), 4);
		Assert.Equal(1f, Slider(2).value);
		Assert.Equal(292f, tThumb.transform.localPosition.x);
		Assert.Equal(0f, FaceMorph.GetPercent(0));
		Assert.Equal(100f, FaceMorph.GetPercent(1), 3);

		// an upright drag scrolls the slider panel instead
		Vector3 tPanel = GameObject.FindWithTag("UIPanel_Slider").transform.localPosition;
		UICamera.Drag(tThumb, new Vector2(0f, -60f), 2);
		Assert.NotEqual(tPanel.y, GameObject.FindWithTag("UIPanel_Slider").transform.localPosition.y);
		Assert.Equal(1f, Slider(2).value);

		ChooseFace("Face1");
		Assert.Equal(0.5f, Slider(2).value, 3);
		Assert.Equal(152f, tThumb.transform.localPosition.x, 3);
		Assert.Equal(0f, FaceMorph.GetPercent(1));
		Assert.Equal(20f, FaceMorph.GetPercent(4));
	}

	// the game's Role_Reset (RandRoleStatus) gives every slider a random value; the face follows
	[Fact]
	public void RoleReset_GivesEverySliderARandomValue_TheFaceFollows()
	{
		EnterRole(NewFolder());
		Run("click Role_Reset");
		int tChanged = 0;
		// Sliders 0 and 1 are hair and skin; only 2 to 10 drive morph channels.
		for (int i = 0; i < 11; i++)
		{
			float tValue = Slider(i).value;
			tChanged += Mathf.Abs(tValue - GameFaceControllerDefaults[i]) > 0.001f ? 1 : 0;
			Assert.Equal(tValue, GameData.SharedData.mUisliderValue[i]);
			Assert.Equal(280f * tValue + 12f, Thumb(i).transform.localPosition.x, 3);
			if (i >= 2)
			{
				Assert.Equal(tValue < 0.5f ? (0.5f - tValue) * 200f : 0f, FaceMorph.GetPercent((i - 2) * 2), 2);
				Assert.Equal(tValue < 0.5f ? 0f : tValue * 200f - 100f, FaceMorph.GetPercent((i - 2) * 2 + 1), 2);
			}
		}
		// A random value may land within 0.001 of its default, so up to two unchanged sliders are
		// tolerated.
		Assert.True(tChanged >= 9);
	}

	// Face1's slider values (hair 0.5, skin 0.2, eyeWidth 20 → 0.4, noseNarrow 10 → 0.55, mouthThin 10 → 0.55)
	static readonly float[] GameFaceControllerDefaults = { 0.5f, 0.2f, 0.5f, 0.5f, 0.4f, 0.5f, 0.55f, 0.5f, 0.55f, 0.5f, 0.5f };

	[Fact]
	public void DraggingTheCharacter_TurnsItOrMakesItLookUp_TapsAndTheSliderSideDoNot()
	{
		EnterRole(NewFolder());
		Animation tAnimation = Player.GetComponent<Animation>();
		Run("tap 300 400");
		Assert.Equal(0f, Player.localEulerAngles.y);
		Assert.False(tAnimation.IsPlaying("spa_lookup") || tAnimation.IsPlaying("spa_bow"));

		// sideways: turns by half the finger's way after the start (200 px, started 20 px in)
		Run("drag 200 400 400 400");
		// (200 − 20) / 2 = 90°. The turn reads as 270 because Euler angles are reported in 0..360.
		Assert.Equal(270f, Player.localEulerAngles.y, 1);
		Assert.True(GameData.SharedData.GestureIconIsUsed(GameSceneId.Role, TallenorGestureType.Drag));
		// a drag that starts over the slider side leaves the character alone
		Run("drag 700 400 900 400");
		Assert.Equal(270f, Player.localEulerAngles.y, 1);

		// upwards: looks up while the finger moves, then looks back and idles again
		Run("drag 300 300 300 500");
		Assert.True(tAnimation.IsPlaying("spa_relookup"));
		TallenorRoleIdleAnimationPlayer tIdle = Player.GetComponent<TallenorRoleIdleAnimationPlayer>();
		// The idle player is off while spa_relookup plays and must be back on within 40 frames.
		Assert.False(tIdle.enabled);
		Run("frames 40");
		Assert.True(tIdle.enabled);
		Assert.False(tAnimation.IsPlaying("spa_relookup"));
	}

	[Fact]
	public void BackClosesTheFacePopupFirst_ThenGoesToTheMap_CommonNextGoesToTheSpa()
	{
		EnterRole(NewFolder());
		// With the popup open, back only closes it; the face type and scene stay.
		Run("click Role_Plastic", "frames 30", "back", "frames 30");
		Assert.Null(GameObject.Find("SelectFacePopup(Clone)"));
		Assert.Equal(GameSelectFaceType.Face1, GameData.SharedData.SelectedFaceType);
		Assert.Equal(GameSceneId.Role, GameMainController.SharedController.CurSceneId);
		Run("back", "frames 300");
		Assert.Equal(GameSceneId.Map, GameMainController.SharedController.CurSceneId);
		Assert.Null(GameObject.Find("Slider_0"));

		Run("click Map_Role", "frames 300", "click Common_Next", "frames 300");
		Assert.Equal(GameSceneId.Spa, GameMainController.SharedController.CurSceneId);
		Assert.Null(GameObject.Find("Slider_0"));
	}

	// a suit (the work clothes) keeps the hair slider greyed and untouchable, also after the face popup
	[Fact]
	public void SuitDressed_LocksTheHairSlider()
	{
		StartToMap(NewFolder());
		TallenorDressController tDress = TallenorDressController.SharedController;
		tDress.PrepareDesignStyleItems(new Dictionary<string, string> { { "suit", "suit_sweet" } });
		// Frames for the suit's items to load before UpdateStyleItems dresses them.
		Run("frames 30");
		tDress.UpdateStyleItems(false, false, true);
		Run("click Map_Role", "frames 300");

		Assert.False(Thumb(0).GetComponent<Collider>().enabled);
		Assert.Equal(Color.gray, Slider(0).transform.Find("Bar").GetComponent<UISprite>().color);
		Assert.True(Thumb(1).GetComponent<Collider>().enabled);
		ChooseFace("Face2");
		// Choosing a face must not re-enable the hair thumb while the suit is worn.
		Assert.False(Thumb(0).GetComponent<Collider>().enabled);
		Assert.Equal(GameSelectFaceType.Face2, GameData.SharedData.SelectedFaceType);
	}

	[Fact]
	public void ChosenFace_IsKeptInTheRecordAndGivenAgainOnTheNextStart()
	{
		string tFolder = NewFolder();
		EnterRole(tFolder);
		ChooseFace("Face4");

		// Same folder, so this start reads the record the first run wrote.
		StartToMap(tFolder);
		Assert.Equal(GameSelectFaceType.Face4, GameData.SharedData.SelectedFaceType);
		// Face4: eyeDown 20, noseHigh 20, chinLong 20, given on the map already
		Assert.Equal(GameFaceController.PlayStatus.Playing, GameFaceController.SharedController.mPlayStatus);
		Assert.Equal(new float[] { 0, 0, 0, 20, 0, 0, 0, 0, 0, 0, 20, 0, 0, 0, 0, 0, 20, 0 }, FaceMorph.chanBank.ConvertAll(c => (float)Math.Round(c.Percent, 2)).ToArray());
		Run("click Map_Role", "frames 300");
		// Face4's channels 3, 10 and 16 map to slider 3 (odd: 0.6), slider 7 (even: 0.4) and
		// slider 10 (even: 0.4).
		Assert.Equal(0.6f, Slider(3).value, 3);
		Assert.Equal(0.4f, Slider(10).value, 3);
		Run("click Role_Plastic", "frames 30");
		Assert.Contains("Face4 texture=select_face_bg_selected", Run("show"));
	}

	// the hair slider's saved value tints the hair again when the role scene opens after a new start
	[Fact]
	public void HairSliderValue_IsKept_AndTintsTheHairOnTheNextStart()
	{
		string tFolder = NewFolder();
		EnterRole(tFolder);
		// −400 px clamps the hair slider to 0.
		UICamera.Drag(Thumb(0), new Vector2(-400f, 0f), 4);
		Run("frames 1", "pause");

		EnterRole(tFolder);
		Assert.Equal(0f, Slider(0).value);
		// the darkest of the hair slider's colours
		Color tHair = HairMaterial.GetColor("_Graycolor");
		// Exact float comparison, so these colour values must be stored as written.
		Assert.Equal(new float[] { 0.12f, 0.1f, 0.1f }, new float[] { tHair.r, tHair.g, tHair.b });
	}
}
