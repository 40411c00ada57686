/*
 * Drives the makeup scene end to end through TestEngine's command strings. EnterMakeup starts the
 * game and walks the menus to the scene. ChooseCategory and item clicks pick what to apply, and
 * DragPropToLips turns face-local points into screen coordinates for a drag command. The face's
 * texture is read before and after each step and compared pixel by pixel with a mask from
 * Resources, so mask and face texture must share size and pixel order. Scores are read from
 * GameScoreManager after leaving the scene, and Dress tells which style items are worn.
 */
using System.Globalization;
using RenreRia.GlobalCommon;
using UnityEngine;
using Xunit;
using static TestEngine;

// The makeup scene played from the start: map → Map_Makeup, a category, an item, then the prop dragged onto the face.
public class MakeupSceneTests
{
	// a returning player who took today's daily present: main menu → Main_Start → map → Map_Makeup
	static void EnterMakeup()
	{
		// the score is reset before play so the exact makeup scores the tests check come from this
		// run; the frame counts give each scene change time to finish.
		StartGame();
		ResetScoreManager();
		Do("frames 300", "click Main_Start", "frames 300", "click Map_Makeup", "frames 400");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameMakeUpSceneManager>());
	}

	// a player taps the category button that shows this category's icon
	static void ChooseCategory(string pCategory)
	{
		// the category button is named category_ plus the category, e.g. category_lipstick; 60
		// frames let the item list change before an item is clicked.
		Do("click category_" + pCategory, "frames 60");
	}

	/// <summary>
	/// counts pixels that differ at the same index; pAfter must be at least as long as pBefore, and
	/// 0 means the step changed nothing.
	/// </summary>
	static int Changed(Color[] pBefore, Color[] pAfter)
	{
		int tChanged = 0;
		for (int i = 0; i < pBefore.Length; i++)
			if (pBefore[i] != pAfter[i])
				tChanged++;
		return tChanged;
	}

	static Texture2D FaceTexture()
	{
		// reads the texture the face renderer's material shows, so it sees paint the scene has put
		// on it; the cast throws if that texture is not a Texture2D.
		return (Texture2D)GameObject.Find("face").GetComponent<Renderer>().material.mainTexture;
	}

	// drags the shown prop to the lips (face-local y -0.25, the lipstick mask's rows)
	static void DragPropToLips(string pProp)
	{
		Camera tCamera = Camera.main;
		// the shown prop is the instance whose name ends in (Clone); both ends of the drag go from
		// world to screen points through the main camera.
		Vector3 tFrom = tCamera.WorldToScreenPoint(GameObject.Find(pProp + "(Clone)").transform.position);
		Vector3 tTo = tCamera.WorldToScreenPoint(GameObject.Find("face").transform.TransformPoint(new Vector3(0, -0.25f, 0.5f)));
		// InvariantCulture keeps a dot as the decimal mark, so the command reads the same under
		// any culture.
		Do(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3} 30", tFrom.x, tFrom.y, tTo.x, tTo.y));
	}

	static Texture2D Mask(string pName)
	{
		// as gives null when the asset is missing or not a Texture2D, so a wrong name fails at
		// GetPixels.
		return Resources.Load("Makeup/" + pName) as Texture2D;
	}

	[Fact]
	public void Lipstick_DraggedOverTheLips_PaintsInsideTheLipstickMaskOnly()
	{
		EnterMakeup();
		ChooseCategory("lipstick");
		Do("click _lipstick_01", "frames 90");
		Color[] tBefore = FaceTexture().GetPixels();

		DragPropToLips("prop_lipstick");

		Color[] tAfter = FaceTexture().GetPixels();
		Color[] tMask = Mask("lipstick_mask").GetPixels();
		int tPainted = 0;
		for (int i = 0; i < tAfter.Length; i++)
		{
			bool tChanged = tAfter[i] != tBefore[i];
			// a pixel may change only where the mask's alpha is not 0; since mask and face are
			// indexed alike, each index is the same spot on both.
			Assert.False(tChanged && tMask[i].a == 0, "pixel " + i + " outside the lipstick mask changed");
			if (tChanged)
			{
				tPainted++;
				// every changed pixel must be redder than it is blue, which tells lipstick_01's
				// red apart from other paint.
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
		Do("click _lipstick_01", "frames 90");
		DragPropToLips("prop_lipstick");
		Color[] tFirst = FaceTexture().GetPixels();

		Do("click _lipstick_02", "frames 90");
		Assert.True(GameObject.Find("_lipstick_02").GetComponent<GameUIDressIconSpriteButton>().Selected);
		Assert.False(GameObject.Find("_lipstick_01").GetComponent<GameUIDressIconSpriteButton>().Selected);
		// a single BoxCollider under the prop root means the second item's prop took the first
		// one's place rather than being added beside it.
		Assert.Single(GameObject.FindWithTag("Scene_Prop_Root").GetComponentsInChildren<BoxCollider>());
		DragPropToLips("prop_lipstick");

		Color[] tSecond = FaceTexture().GetPixels();
		Color[] tMask = Mask("lipstick_mask").GetPixels();
		int tRecoloured = 0;
		for (int i = 0; i < tSecond.Length; i++)
		{
			// outside the mask nothing may change between the two strokes; inside, a rise in blue
			// marks a pixel the pink lipstick_02 painted over the red.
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
		Do("click _cheek_01", "frames 90");
		// choosing a cheek item puts its spa@saihong object in the scene at once, with no drag.
		Assert.NotNull(GameObject.Find("spa@saihong(Clone)"));
		ChooseCategory("eyelash");
		Do("click _eyelash_02", "frames 90");
		Assert.True(Dress.StyleItemIsDressed("eyelash_02"));
		ChooseCategory("lipstick");
		Do("click _lipstick_01", "frames 90");
		DragPropToLips("prop_lipstick");
		// the whole face texture is kept to check that coming back shows exactly the same paint.
		Color[] tMadeUp = FaceTexture().GetPixels();

		Do("click Common_Map", "frames 400");
		Assert.Equal(GameSceneId.Map, GameMainController.SharedController.CurSceneId);
		Assert.Null(UnityEngine.Object.FindObjectOfType<GameMakeUpSceneManager>());
		// lipstick 4 + cheek 3 + eyelash 5 chosen
		Assert.Equal(12, GameScoreManager.SharedScore.SceneScore(GameSceneNames.MakeUp));

		Do("click Map_Makeup", "frames 400");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameMakeUpSceneManager>());
		// the pixels after returning must equal those from before leaving, so the scene brings the
		// painted face back rather than a clean one.
		Assert.Equal(tMadeUp, FaceTexture().GetPixels());
		Assert.True(Dress.StyleItemIsDressed("eyelash_02"));
		ChooseCategory("eyelash");
		Assert.True(GameObject.Find("_eyelash_02").GetComponent<GameUIDressIconSpriteButton>().Selected);
	}

	// face painting lists its item, is put on the face and adds its 2 points (eyelash 5 more) when leaving
	[Fact]
	public void FacePainting_IsListedPutOnAndScored()
	{
		EnterMakeup();
		ChooseCategory("painting");
		// only 10 frames, so the laugh animation is caught while it plays; the 80 that follow let
		// the item be dressed.
		Do("click _facepainting_01", "frames 10");
		// the character laughs at it
		Assert.True(GameObject.FindWithTag("Player").GetComponent<Animation>().IsPlaying("makeup_left_right"));
		Do("frames 80");
		Assert.True(Dress.StyleItemIsDressed("facepainting_01"));
		ChooseCategory("eyelash");
		Do("click _eyelash_02", "frames 90", "click Common_Map", "frames 400");
		Assert.Equal(7, GameScoreManager.SharedScore.SceneScore(GameSceneNames.MakeUp));
	}

	[Fact]
	public void Clear_StopsThePropPainting_AndTakesOffTheDressedItem()
	{
		EnterMakeup();
		ChooseCategory("lipstick");
		// after Clear the prop is still dragged over the lips, but the face pixels must not change
		// at all.
		Do("click _lipstick_01", "frames 90", "click __Clear", "frames 60");
		Color[] tBefore = FaceTexture().GetPixels();
		DragPropToLips("prop_lipstick");
		Assert.Equal(tBefore, FaceTexture().GetPixels());

		// a dressed eyelash is taken off; the basic one comes back in its slot
		ChooseCategory("eyelash");
		Do("click _eyelash_02", "frames 60");
		// eyelash_02 replaces eyelash_01 in its slot, which is why the basic one is checked as off
		// before Clear.
		Assert.False(Dress.StyleItemIsDressed("eyelash_01"));
		Do("click __Clear", "frames 60");
		Assert.False(Dress.StyleItemIsDressed("eyelash_02"));
		Assert.True(Dress.StyleItemIsDressed("eyelash_01"));
	}

	// eyeliner and eyeshadow show how they are put on the first time only; the course ends when the drag starts or the category changes
	[Fact]
	public void PropAnimations_ShowTheCourseOnce()
	{
		EnterMakeup();
		TallenorRoleIdleAnimationPlayer tIdle = GameObject.FindWithTag("Player").GetComponent<TallenorRoleIdleAnimationPlayer>();
		ChooseCategory("eyeliner");
		Do("click _eyeliner_01", "frames 30");
		GameObject tCourse = GameObject.Find("spa@yanxian(Clone)");
		Assert.True(tCourse.GetComponent<Animation>().isPlaying);
		// the course object sits under the Player; the idle player is off while it plays and back
		// on once the drag has removed it.
		Assert.Equal("Player", tCourse.transform.parent.name);
		Assert.False(tIdle.enabled);
		DragPropToLips("prop_eyeliner");
		Assert.Null(GameObject.Find("spa@yanxian(Clone)"));
		Assert.True(tIdle.enabled);

		ChooseCategory("eyeshadow");
		Do("click _eyeshadow_01", "frames 30");
		Assert.NotNull(GameObject.Find("spa@yanying(Clone)"));
		ChooseCategory("cheek");
		Assert.Null(GameObject.Find("spa@yanying(Clone)"));
		ChooseCategory("eyeshadow");
		// the category change removed the eyeshadow course, and the second eyeshadow item does not
		// bring it back since it was shown once.
		Do("click _eyeshadow_02", "frames 30");
		Assert.Null(GameObject.Find("spa@yanying(Clone)"));
	}

	// lip gloss is put on at once when chosen: no prop, only inside the lips' mask
	[Fact]
	public void LipGloss_IsPutOnAtOnce()
	{
		EnterMakeup();
		Color[] tBefore = FaceTexture().GetPixels();
		ChooseCategory("lip_gloss");
		Do("click _lip_gloss_01", "frames 60");
		Color[] tAfter = FaceTexture().GetPixels();
		Color[] tMask = Mask("lipstick_mask").GetPixels();
		for (int i = 0; i < tAfter.Length; i++)
			Assert.False(tAfter[i] != tBefore[i] && tMask[i].a == 0, "pixel " + i + " outside the lips changed");
		Assert.True(Changed(tBefore, tAfter) > 0);
		// no BoxCollider under the prop root means lip gloss made no prop to drag.
		Assert.Empty(GameObject.FindWithTag("Scene_Prop_Root").GetComponentsInChildren<BoxCollider>());
	}

	[Fact]
	public void Next_LeadsToThePhotoScene()
	{
		EnterMakeup();
		Do("click Common_Next", "frames 400");
		Assert.Equal(GameSceneId.Photo, GameMainController.SharedController.CurSceneId);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<GamePhotoSceneManager>());
	}

	// a score of 5 or less (one blush) is not kept
	[Fact]
	public void Home_LeadsToTheMainMenu_AndALittleMakeupIsNotScored()
	{
		EnterMakeup();
		ChooseCategory("cheek");
		Do("click _cheek_01", "frames 90", "click Common_Home", "frames 400");
		Assert.Equal(GameSceneId.Main, GameMainController.SharedController.CurSceneId);
		Assert.NotNull(GameObject.Find("Main_Start"));
		Assert.Equal(0, GameScoreManager.SharedScore.SceneScore(GameSceneNames.MakeUp));
	}
}
