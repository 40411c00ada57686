/*
 * Keeps one coverage buffer per layer id and composites them onto the target renderer's texture.
 * The constructor snapshots the source pixels, marks the whole canvas dirty and composites once.
 * SetCurrentCanvasLayer must then pick a layer before Paint does anything. Paint stamps the
 * current brush into that layer, shaped by the paint mask and coloured by the pattern, and grows a
 * dirty rectangle. UpdateCanvas recomposites that rectangle and then resets it to empty. PaintEnd
 * ends a stroke, so the next Paint stamps only its own point.
 */
using System.Collections.Generic;
using UnityEngine;


namespace RenreRia.MakeupSalon
{
	// Paints on canvas layers over the target's texture, in place (as the makeup scene keeps the made-up
	// texture to show it again later). Each layer keeps a colour and a
	// coverage (alpha) per pixel; the shown texture is the original pixels with the layers over them
	// in layer id order, so erasing coverage brings the original pixels back.
	public class TallenorMakeupPaintKit
	{
		public TallenorMakeupPaintKit(GameObject pTarget)
			: this(pTarget, null)
		{
		}

		public TallenorMakeupPaintKit(GameObject pTarget, string pTextureProperty)
		{
			mTarget		= pTarget;

			// Renderer.material gives this renderer its own material instance. The source must be
			// readable, since GetPixels32 reads it and, as it is painted in place, SetPixels
			// writes it.
			Material	tMaterial	= pTarget.GetComponent<Renderer>().material;
			Texture2D	tSource		= (string.IsNullOrEmpty(pTextureProperty) ? tMaterial.mainTexture : tMaterial.GetTexture(pTextureProperty)) as Texture2D;
			mWidth		= (tSource != null) ? tSource.width : cBlankCanvasSize;
			mHeight		= (tSource != null) ? tSource.height : cBlankCanvasSize;
			// Without a Texture2D source the canvas is a new 256 by 256 texture, and its origin
			// pixels are default Color32, which is transparent black.
			mOriginPixels	= (tSource != null) ? tSource.GetPixels32() : new Color32[mWidth * mHeight];

			mCanvas		= (tSource != null) ? tSource : new Texture2D(mWidth, mHeight, TextureFormat.RGBA32, false);
			mDirtyMinX	= 0;
			mDirtyMinY	= 0;
			mDirtyMaxX	= mWidth - 1;
			mDirtyMaxY	= mHeight - 1;
			UpdateCanvas();

			if (string.IsNullOrEmpty(pTextureProperty))
				tMaterial.mainTexture	= mCanvas;
			else
				tMaterial.SetTexture(pTextureProperty, mCanvas);
		}


		public GameObject Target
		{
			get
			{
				return mTarget;
			}
		}

		public TallenorMakeupBrush CurrentBrush
		{
			get; set;
		}

		public TallenorMakeupMask CurrentPaintMask
		{
			get; set;
		}

		public TallenorMakeupPattern CurrentPattern
		{
			get; set;
		}

		public bool IsEraseMode
		{
			get; set;
		}


		public void SetCurrentCanvasLayer(int pLayerId)
		{
			// A new layer starts with zero coverage. The dictionary holds the same array, so
			// painting into mCurrLayer changes the stored layer.
			if (!mLayers.TryGetValue(pLayerId, out mCurrLayer))
			{
				mCurrLayer	= new Color32[mWidth * mHeight];
				mLayers.Add(pLayerId, mCurrLayer);
			}
			// Ends any stroke, so the next Paint does not join a point on the old layer to one on
			// the new.
			PaintEnd();
		}

		// Stamps the brush at pUV; within a stroke, stamps also fill the gap from the previous point.
		public void Paint(Vector2 pUV)
		{
			if ((CurrentBrush == null) || (mCurrLayer == null))
				return;

			float	tX	= pUV.x * mWidth;
			float	tY	= pUV.y * mHeight;
			if (mIsStroking)
			{
				float	tDX		= tX - mLastX;
				float	tDY		= tY - mLastY;
				// Stamps are spaced no wider than BrushMaxPointSpacing. From (10,10) to (16,18) is
				// 10 pixels; with spacing 4 that is ceil(2.5) = 3 stamps, at one third, two thirds
				// and all of the way. The previous point is not stamped again, and an unmoved
				// point gives no stamp.
				int		tSteps	= (int)System.Math.Ceiling(System.Math.Sqrt(tDX * tDX + tDY * tDY) / CurrentBrush.BrushMaxPointSpacing);
				for (int tStep = 1; tStep <= tSteps; ++tStep)
					Stamp(mLastX + tDX * tStep / tSteps, mLastY + tDY * tStep / tSteps);
			}
			else
				Stamp(tX, tY);

			mLastX		= tX;
			mLastY		= tY;
			mIsStroking	= true;
			UpdateCanvas();
		}

		public void PaintEnd()
		{
			mIsStroking	= false;
		}


		private void Stamp(float pCenterX, float pCenterY)
		{
			float		tRadius		= CurrentBrush.Size;
			float		tLeft		= pCenterX - tRadius;
			float		tBottom		= pCenterY - tRadius;
			// This is the box of pixels the stamp square covers, with max exclusive and clamped to
			// the canvas. Centre 5.2 with radius 3 gives 2 to 9, so pixels 2 to 8 are covered.
			int			tMinX		= Mathf.Clamp((int)System.Math.Floor(tLeft), 0, mWidth);
			int			tMaxX		= Mathf.Clamp((int)System.Math.Ceiling(pCenterX + tRadius), 0, mWidth);
			int			tMinY		= Mathf.Clamp((int)System.Math.Floor(tBottom), 0, mHeight);
			int			tMaxY		= Mathf.Clamp((int)System.Math.Ceiling(pCenterY + tRadius), 0, mHeight);
			byte[]		tBrushPoints	= CurrentBrush.MaskPoints;
			int			tBrushWidth		= CurrentBrush.BrushMaskWidth;
			int			tBrushHeight	= CurrentBrush.BrushMaskHeight;
			bool		tBrushArea		= (CurrentPattern != null) && (CurrentPattern.Mode == TallenorMakeupPattern.FillMode.BrushArea);

			for (int tY = tMinY; tY < tMaxY; ++tY)
			{
				float	tStampV		= (tY + 0.5f - tBottom) / (2 * tRadius);
				float	tCanvasV	= (tY + 0.5f) / mHeight;
				int		tBrushRow	= Mathf.Clamp((int)(tStampV * tBrushHeight), 0, tBrushHeight - 1) * tBrushWidth;
				for (int tX = tMinX; tX < tMaxX; ++tX)
				{
					float	tStampU		= (tX + 0.5f - tLeft) / (2 * tRadius);
					float	tCanvasU	= (tX + 0.5f) / mWidth;
					int		tBrush		= tBrushPoints[tBrushRow + Mathf.Clamp((int)(tStampU * tBrushWidth), 0, tBrushWidth - 1)];
					int		tMask		= (CurrentPaintMask != null) ? CurrentPaintMask.AlphaAt(tCanvasU, tCanvasV) : 255;
					if ((tBrush == 0) || (tMask == 0))
						continue;

					int			tIndex	= tY * mWidth + tX;
					Color32		tOld	= mCurrLayer[tIndex];
					if (IsEraseMode)
					{
						// Erasing lowers coverage by brush times mask over 255 and keeps the
						// colour. Brush 255 with mask 128 takes 128 off, floored at 0.
						tOld.a	= (byte)System.Math.Max(0, tOld.a - tBrush * tMask / 255);
						mCurrLayer[tIndex]	= tOld;
						continue;
					}

					Color32		tColor	= (CurrentPattern == null) ? new Color32(255, 255, 255, 255)
						: (tBrushArea ? CurrentPattern.ColorAt(tStampU, tStampV) : CurrentPattern.ColorAt(tCanvasU, tCanvasV));
					// coverage builds up stamp over stamp, but never beyond what mask and pattern allow
					int			tLimit	= tMask * tColor.a / 255;
					float		tAdd	= tBrush * tLimit / (255.0f * 255.0f);
					float		tOldA	= tOld.a / 255.0f;
					// This is alpha over. Full brush, mask and pattern alpha give tAdd 1, so the
					// new colour replaces the old. With old alpha 128 and tAdd 0.5, the new alpha
					// is about 0.751 and the old colour keeps weight about 0.33.
					float		tNewA	= tAdd + tOldA * (1 - tAdd);
					// This is zero only when nothing is added to an uncovered pixel, for example
					// with pattern alpha 0; skipping it avoids dividing by zero.
					if (tNewA <= 0)
						continue;
					float		tKeep	= tOldA * (1 - tAdd) / tNewA;
					// While painting, alpha never drops, and it stays within tLimit unless it was
					// already above it.
					mCurrLayer[tIndex]	= new Color32(
						(byte)(tColor.r * (1 - tKeep) + tOld.r * tKeep),
						(byte)(tColor.g * (1 - tKeep) + tOld.g * tKeep),
						(byte)(tColor.b * (1 - tKeep) + tOld.b * tKeep),
						(byte)System.Math.Max(tOld.a, System.Math.Min(tLimit, System.Math.Round(tNewA * 255))));
				}
			}

			if (tMinX < tMaxX && tMinY < tMaxY)
			{
				mDirtyMinX	= System.Math.Min(mDirtyMinX, tMinX);
				mDirtyMinY	= System.Math.Min(mDirtyMinY, tMinY);
				mDirtyMaxX	= System.Math.Max(mDirtyMaxX, tMaxX - 1);
				mDirtyMaxY	= System.Math.Max(mDirtyMaxY, tMaxY - 1);
			}
		}

		// Lays every layer over the original pixels in the changed area and applies the texture.
		private void UpdateCanvas()
		{
			if ((mDirtyMaxX < mDirtyMinX) || (mDirtyMaxY < mDirtyMinY))
				return;

			int			tWidth		= mDirtyMaxX - mDirtyMinX + 1;
			int			tHeight		= mDirtyMaxY - mDirtyMinY + 1;
			Color[]		tColors		= new Color[tWidth * tHeight];
			for (int tY = 0; tY < tHeight; ++tY)
			{
				for (int tX = 0; tX < tWidth; ++tX)
				{
					int			tIndex	= (mDirtyMinY + tY) * mWidth + mDirtyMinX + tX;
					Color32		tOrigin	= mOriginPixels[tIndex];
					float		tR		= tOrigin.r;
					float		tG		= tOrigin.g;
					float		tB		= tOrigin.b;
					float		tA		= tOrigin.a;
					foreach (Color32[] tLayer in mLayers.Values)
					{
						Color32		tPaint	= tLayer[tIndex];
						if (tPaint.a == 0)
							continue;
						// Each layer pulls the colour toward its paint by its coverage and pulls
						// alpha toward opaque. Origin red 200 under paint red 0 at alpha 128 gives
						// 200 - 200 × 0.502 ≈ 100.
						float	tT	= tPaint.a / 255.0f;
						tR	+= (tPaint.r - tR) * tT;
						tG	+= (tPaint.g - tG) * tT;
						tB	+= (tPaint.b - tB) * tT;
						tA	+= (255 - tA) * tT;
					}
					tColors[tY * tWidth + tX]	= new Color(tR / 255.0f, tG / 255.0f, tB / 255.0f, tA / 255.0f);
				}
			}
			mCanvas.SetPixels(mDirtyMinX, mDirtyMinY, tWidth, tHeight, tColors);
			// Apply uploads the pixels to the GPU once per UpdateCanvas, so one Paint call costs
			// one upload however many stamps it made.
			mCanvas.Apply();

			// Resets to an inverted, empty rectangle, so Stamp's min and max take the first
			// stamp's box as it is.
			mDirtyMinX	= mWidth;
			mDirtyMinY	= mHeight;
			mDirtyMaxX	= -1;
			mDirtyMaxY	= -1;
		}


		private const int	cBlankCanvasSize	= 256;

		private GameObject		mTarget;
		private Texture2D		mCanvas;
		private int				mWidth;
		private int				mHeight;
		private Color32[]		mOriginPixels;

		private SortedDictionary<int, Color32[]>	mLayers	= new SortedDictionary<int, Color32[]>();
		private Color32[]		mCurrLayer;

		private bool			mIsStroking;
		private float			mLastX;
		private float			mLastY;

		private int				mDirtyMinX;
		private int				mDirtyMinY;
		private int				mDirtyMaxX;
		private int				mDirtyMaxY;
	}
}
