/*
 * Checks the makeup paint kit on a plain 32×32 face. Spa items built by SpaPropManager paint only
 * inside their masks and erase back to skin. Pattern fill modes lay a pattern over the canvas or
 * over each stamp, and RingProgressBar times or counts a step. NewKit gives each test its own kit
 * and the texture it paints into. Item calls InitPaintKitData before the item's InitPaintKit is
 * used, and painting goes through Paint at UV points and then PaintEnd before the canvas is read.
 */
using System.Collections.Generic;
using RenreRia.MakeupSalon;
using UnityEngine;
using Xunit;

public class MakeupTests
{
	/// <summary>
	/// an opaque blue skin, so any painted pixel shows as a change in some channel.
	/// </summary>
	static readonly Color32 cSkin = new Color32(0, 0, 255, 255);

	// a face whose texture is one plain colour, painted through a kit as the spa scene makes it
	static TallenorMakeupPaintKit NewKit(out Texture2D pCanvas)
	{
		GameObject tFace = new GameObject("face");
		Material tMaterial = tFace.AddComponent<MeshRenderer>().material;
		Texture2D tSkin = new Texture2D(32, 32);
		tSkin.SetPixels32(Fill(32 * 32, cSkin));
		tMaterial.mainTexture = tSkin;
		TallenorMakeupPaintKit tKit = new TallenorMakeupPaintKit(tFace);
		// the canvas is read from the material after the kit is built, so the test inspects
		// whatever texture the material shows once the kit holds the face.
		pCanvas = (Texture2D)tMaterial.mainTexture;
		return tKit;
	}

	static Color32[] Fill(int pCount, Color32 pColor)
	{
		Color32[] tPixels = new Color32[pCount];
		for (int i = 0; i < pCount; i++)
			tPixels[i] = pColor;
		return tPixels;
	}

	/// <summary>
	/// compares the four channels one by one.
	/// </summary>
	static bool Same(Color32 a, Color32 b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }

	static SpaItemPropModel Item(SpaPropManager pProps, string pCategory, int pIndex)
	{
		// the category is found by name and the item by index; InitPaintKitData builds the item's
		// paint data before InitPaintKit can use it.
		SpaItemPropModel tItem = pProps.SpaCategoryPropModels().Find(c => c.category == pCategory).mItems[pIndex];
		tItem.InitPaintKitData();
		return tItem;
	}

	[Fact]
	public void SpaItemStroke_PaintsInsideItsMaskOnly_EraseRestores()
	{
		TestEngine.Fresh();
		Texture2D tCanvas;
		TallenorMakeupPaintKit tKit = NewKit(out tCanvas);
		SpaPropManager tProps = new SpaPropManager();
		// the mask's pixels are lined up index for index with the 1024 canvas pixels, so alpha 0
		// marks where the cleanser may not paint.
		Color32[] tMask = ((Texture2D)Resources.Load("Spa/cleanser_001")).GetPixels32();

		SpaItemPropModel tCleanser = Item(tProps, "cleanser", 0);
		tCleanser.InitPaintKit(tKit);
		// two points along x make one stroke, and PaintEnd finishes it before the canvas is read.
		tKit.Paint(new Vector2(0.5f, 0.5f));
		tKit.Paint(new Vector2(0.6f, 0.5f));
		tKit.PaintEnd();

		Color32[] tPainted = tCanvas.GetPixels32();
		int tInside = 0;
		for (int i = 0; i < tPainted.Length; i++)
		{
			if (tMask[i].a == 0)
				Assert.True(Same(cSkin, tPainted[i]), "pixel " + i + " outside the mask was painted");
			else if (!Same(cSkin, tPainted[i]))
				tInside++;
		}
		// more than 50 changed pixels shows the stroke really landed inside the mask.
		Assert.True(tInside > 50, "painted inside the mask: " + tInside);

		// an eraser on another layer (the pimple step) leaves the cleanser layer alone
		Item(tProps, "pimple", 0).InitPaintKit(tKit);
		Assert.True(tKit.IsEraseMode);
		tKit.Paint(new Vector2(0.5f, 0.5f));
		tKit.PaintEnd();
		Assert.Equal(tPainted, tCanvas.GetPixels32());

		// back on the cleanser's layer, erasing along the same two points returns every pixel to
		// skin.
		tCleanser.InitPaintKit(tKit);
		tKit.IsEraseMode = true;
		tKit.Paint(new Vector2(0.5f, 0.5f));
		tKit.Paint(new Vector2(0.6f, 0.5f));
		tKit.PaintEnd();
		Assert.All(tCanvas.GetPixels32(), p => Assert.True(Same(cSkin, p)));
	}

	// a spa item whose paint kit was let go builds its paint data again when it is set up again
	[Fact]
	public void SpaItem_PaintsAgainAfterItsPaintKitWasDestroyed()
	{
		TestEngine.Fresh();
		Texture2D tCanvas;
		TallenorMakeupPaintKit tKit = NewKit(out tCanvas);
		SpaItemPropModel tCleanser = Item(new SpaPropManager(), "cleanser", 0);
		tCleanser.InitPaintKit(tKit);
		// the same kit is reused afterwards; only the item's paint data is built again.
		tCleanser.DestoryPaintKit();

		tCleanser.InitPaintKitData();
		tCleanser.InitPaintKit(tKit);
		tKit.Paint(new Vector2(0.5f, 0.5f));
		tKit.PaintEnd();
		Assert.Contains(tCanvas.GetPixels32(), p => !Same(cSkin, p));
	}

	[Fact]
	public void PatternFillModes_MapOverCanvasOrOverEachStamp()
	{
		TestEngine.Fresh();
		Texture2D tPattern = new Texture2D(2, 1);
		// a 2×1 pattern, red on the left pixel and green on the right.
		tPattern.SetPixels32(new[] { new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 255) });

		foreach (TallenorMakeupPattern.FillMode tMode in new[] { TallenorMakeupPattern.FillMode.CanvasArea, TallenorMakeupPattern.FillMode.BrushArea })
		{
			Texture2D tCanvas;
			TallenorMakeupPaintKit tKit = NewKit(out tCanvas);
			tKit.SetCurrentCanvasLayer(1);
			// Size 4 keeps the stamp small around u 0.25, well inside the canvas' left half.
			tKit.CurrentBrush = new TallenorMakeupBrush(null) { Size = 4 };
			tKit.CurrentPattern = new TallenorMakeupPattern(tPattern, tMode);
			tKit.Paint(new Vector2(0.25f, 0.5f));  // a stamp wholly in the canvas' left (red) half

			HashSet<string> tColors = new HashSet<string>();
			foreach (Color32 p in tCanvas.GetPixels32())
				if (!Same(cSkin, p))
					tColors.Add(p.r > p.g ? "red" : "green");
			// CanvasArea spreads the pattern over the whole canvas, so a stamp at u 0.25 meets
			// only the red pixel; BrushArea spreads it over the stamp, which then shows both
			// colours, sorted green then red.
			Assert.Equal(tMode == TallenorMakeupPattern.FillMode.CanvasArea ? new[] { "red" } : new[] { "green", "red" }, new SortedSet<string>(tColors));
		}
	}

	[Fact]
	public void SpaPropManager_ReadsShippedConfig()
	{
		TestEngine.Fresh();
		SpaPropManager tProps = new SpaPropManager();

		// lipstick is not among these spa categories, so its item count is 0.
		Assert.Equal(new[] { "cleanser", "corneum", "pimple", "mask", "steam", "pouch", "concealer", "perfume" },
			tProps.SpaCategoryPropModels().ConvertAll(c => c.category));
		Assert.Equal(3, tProps.CategoryItemNum("cleanser"));
		Assert.Equal(4, tProps.CategoryItemNum("mask"));
		Assert.Equal(0, tProps.CategoryItemNum("lipstick"));

		// in the order above, index 2 is pimple, 3 mask, 0 cleanser and 4 steam.
		SpaCategoryPropModel tPimple = tProps.SpaCategoryPropModels()[2];
		Assert.Equal("Spa/pimple_001", tPimple.startMaskPath);
		SpaItemPropModel tItem = tPimple.mItems[1];
		Assert.True(tItem.eraseMode);
		Assert.Equal(103, tItem.layer);
		Assert.Equal(TallenorMakeupPattern.FillMode.BrushArea, tItem.mFillMode);
		Assert.Equal(OperateMode.add, tItem.operateMode);
		Assert.Equal(OperateMode.delete, tProps.SpaCategoryPropModels()[3].mItems[0].operateMode);
		Assert.Equal(new Vector3(-120, 0, 0), tProps.SpaCategoryPropModels()[0].mItems[0].texturePos);
		Assert.Equal(2f, tProps.SpaCategoryPropModels()[4].mItems[0].brushSize);
	}

	[Fact]
	public void RingProgressBar_CountsDownWhileWorkingAndFinishesOnce()
	{
		TestEngine.Fresh();
		GameObject tObj = new GameObject("ring");
		RingProgressBar tRing = tObj.AddComponent<RingProgressBar>();
		tRing.mRingSprite = tObj.AddComponent<UISprite>();
		tRing.mTotalTime = 1f;
		int tFinished = 0;
		tRing.RingProgressBarFinished += () => tFinished++;

		// frames advance 1/30 s each here: 15 working frames empty half of the 1 s ring, and
		// frames while stopped leave it where it was.
		EngineHost.RunFrames(30);  // stopped: no time counts
		Assert.Equal(1f, tRing.mRingSprite.fillAmount);
		tRing.Status = RingProgressBar.RingStatus.Work;
		EngineHost.RunFrames(15);
		Assert.Equal(0.5f, tRing.mRingSprite.fillAmount, 2);
		tRing.Status = RingProgressBar.RingStatus.Stop;
		EngineHost.RunFrames(30);
		Assert.Equal(0.5f, tRing.mRingSprite.fillAmount, 2);
		tRing.Status = RingProgressBar.RingStatus.Work;
		// 30 frames give more than the remaining 0.5 s; the fill stops at 0, the finish event
		// fires once and the status goes back to Stop.
		EngineHost.RunFrames(30);
		Assert.Equal(0f, tRing.mRingSprite.fillAmount);
		Assert.Equal(1, tFinished);
		Assert.Equal(RingProgressBar.RingStatus.Stop, tRing.Status);

		// by number: the perfume step counts sprays up to the total
		RingProgressBar tCount = new GameObject("count").AddComponent<RingProgressBar>();
		tCount.mType = RingProgressBar.CountType.NumCount;
		// this ring shares the counter with the first one, so its count starts at 1.
		tCount.RingProgressBarFinished += () => tFinished++;
		tCount.mStartNum = 2;
		EngineHost.RunFrames(5);
		Assert.Equal(1, tFinished);
		// a start number of 2 does not finish; 3 does, and the event fires once more.
		tCount.mStartNum = 3;
		EngineHost.RunFrames(5);
		Assert.Equal(2, tFinished);
	}
}
