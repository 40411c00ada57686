/*
 * Each test builds a bare object with one effect component, steps the engine frame by frame and
 * checks the value the component drives. The expected numbers hold only if one engine frame
 * advances about 1/30 s. RotateTransform's 90 degrees after 30 frames shows this, and every other
 * test leans on the same frame length.
 */
using System.Collections.Generic;
using RenreRia.GlobalCommon;
using UnityEngine;
using Xunit;

public class EffectComponentTests
{
	[Fact]
	public void RotateTransform_TurnsBySpeedTimesFrameTime()
	{
		TestEngine.Fresh();
		RotateTransform tRotate = new GameObject("fan").AddComponent<RotateTransform>();
		tRotate.rotateAxis = new Vector3(0, 0, 1);
		tRotate.rotateSpeed = 90;

		// At 90 degrees per second, 30 frames of about 1/30 s each add up to one second, which is
		// 90 degrees.
		EngineHost.RunFrames(30);

		Assert.Equal(90f, tRotate.transform.localEulerAngles.z, 1);
	}

	[Fact]
	public void ChangeUV_ScrollsOffsetThenWrapsAndPauses()
	{
		TestEngine.Fresh();
		GameObject tObj = new GameObject("water");
		tObj.AddComponent<MeshRenderer>();
		ChangeUV tUV = tObj.AddComponent<ChangeUV>();
		tUV.mDirection = ChangeUV.Direction.Right;
		tUV.mUVTime = 1f;
		tUV.mUVPauseTime = 0.5f;
		Material tMaterial = tObj.GetComponent<Renderer>().material;

		EngineHost.RunFrames(15);
		// 15 frames are 0.5 s, and with a cycle time of 1 s the offset reaches 0.5.
		Assert.Equal(0.5f, tMaterial.mainTextureOffset.x, 2);

		// past 1 it wraps to 0 and holds there for the pause time, then scrolls again
		EngineHost.RunFrames(16);
		Assert.Equal(0f, tMaterial.mainTextureOffset.x);
		// At 31 frames, about 1.03 s, the offset has wrapped to 0. The next 10 frames, about 0.33
		// s, are still inside the 0.5 s pause.
		EngineHost.RunFrames(10);
		Assert.Equal(0f, tMaterial.mainTextureOffset.x);
		EngineHost.RunFrames(15);
		// Another 15 frames end the pause, and about 0.33 s of scrolling follows.
		Assert.True(tMaterial.mainTextureOffset.x > 0.1f);
	}

	[Fact]
	public void ScreenMask_FadeMaskFollowsCurveOnRealTimeEvenWhenPaused()
	{
		TestEngine.Fresh();
		GameObject tObj = new GameObject("screen_mask");
		UITexture tTexture = tObj.AddComponent<UITexture>();
		tTexture.color = new Color(1, 1, 1, 0);
		TallenorUIScreenMask tMask = tObj.AddComponent<TallenorUIScreenMask>();
		tMask.fadeCurve = AnimationCurve.Linear(0, 0, 1, 1);
		// The time scale is zeroed so the fade can advance only on unscaled real time.
		Time.timeScale = 0f;

		tMask.StartCoroutine(tMask.FadeMask(Color.black, 1f));
		EngineHost.RunFrames(15);
		// With a linear curve, 15 frames of a 1 s fade gives alpha 0.5, and red has already moved
		// to black's 0.
		Assert.Equal(0.5f, tTexture.color.a, 1);
		Assert.Equal(0f, tTexture.color.r);

		// 35 frames in all pass the 1 s length, so the colour is black exactly.
		EngineHost.RunFrames(20);
		Assert.Equal(Color.black, tTexture.color);
	}

	[Fact]
	public void ChangeTextures_CyclesTexturesWithPauseAndDelay()
	{
		TestEngine.Fresh();
		GameObject tObj = new GameObject("sign");
		tObj.AddComponent<MeshRenderer>();
		ChangeTextures tChange = tObj.AddComponent<ChangeTextures>();
		Texture2D[] tTextures = { new Texture2D(2, 2) { name = "a" }, new Texture2D(2, 2) { name = "b" }, new Texture2D(2, 2) { name = "c" } };
		tChange.mTextures = tTextures;
		tChange.mPauseTime = 0.2f;
		tChange.mDelayTime = 0.1f;
		tChange.mTextureName = "_MainTex";
		Material tMaterial = tObj.GetComponent<Renderer>().material;

		List<string> tShown = new List<string>();
		List<int> tFrames = new List<int>();
		for (int i = 0; i < 40; i++)
		{
			EngineHost.RunFrames(1);
			Texture tCurrent = tMaterial.GetTexture("_MainTex");
			// A texture is recorded only when it differs from the last one recorded, so each
			// change shows up once with the frame it appeared on.
			if (tCurrent != null && (tShown.Count == 0 || tShown[tShown.Count - 1] != tCurrent.name))
			{
				tShown.Add(tCurrent.name);
				tFrames.Add(Time.frameCount);
			}
		}

		// the first pause passes before b; a new change starts only after pause + delay (about 9-10 frames)
		Assert.Equal(new[] { "b", "c", "a", "b" }, tShown.GetRange(0, 4));
		// The first change comes after the 0.2 s pause, about 6 frames. Later changes are about
		// 0.3 s apart, pause plus delay, which is about 9 frames.
		Assert.InRange(tFrames[0], 6, 8);
		Assert.InRange(tFrames[1] - tFrames[0], 9, 11);
	}
}
