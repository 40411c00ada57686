/*
 * Holds the prepared data for makeup painting. TallenorMakeupBrushInfo reduces a mask texture to
 * one alpha byte per pixel and a pattern texture to its pixels, turning a null texture into a
 * single opaque pixel. It also derives point spacing from the brush size. TallenorMakeupPaintInfo
 * keeps a mask in the same byte form, a copy of the origin pixels, and one paint alpha per origin
 * pixel, with a running count of pixels whose alpha is above zero.
 */
using UnityEngine;


namespace RenreRia.MakeupSalon
{
	# region class - TallenorMakeupBrushInfo

	public class TallenorMakeupBrushInfo
	{
		public enum PatternFillMode
		{
			Area = 0,
			Point,
		};


		public TallenorMakeupBrushInfo(Texture2D pBrushMask, Texture2D pBrushPattern, PatternFillMode pBrushPatternFillMode = PatternFillMode.Area)
		{
			BrushMask				= pBrushMask;
			BrushPattern			= pBrushPattern;
			BrushPatternFillMode	= pBrushPatternFillMode;

			// BrushMask is assigned first, so its width is already known here. Integer division
			// gives 5 for a 9-pixel-wide mask and 1 for the 1x1 fallback mask.
			BrushSize				= (BrushMaskWidth + 1) / 2;
			BrushColor				= Color.gray;
		}


		public float BrushSize
		{
			set
			{
				mSize = value;
				// Sizes below 1 are raised to 1.
				if (mSize < 1.0f)
					mSize = 1.0f;

				// Spacing is 1 up to size 8 and one eighth of the size beyond that: size 40 gives
				// 5.
				mMaxSpacing = (mSize <= 8) ? 1.0f : (mSize / 8.0f);
			}
			get
			{
				return mSize;
			}
		}

		public float BrushMaxPointSpacing
		{
			get
			{
				return mMaxSpacing;
			}
		}

		public Color32 BrushColor
		{
			set
			{
				mColor	= value;
			}
			get
			{
				return mColor;
			}
		}

		public Texture2D BrushMask
		{
			set
			{
				if (value != null)
				{
					mMaskWidth	= value.width;
					mMaskHeight	= value.height;

					// Only the alpha of each pixel is kept, in the order GetPixels32 returns them,
					// row by row from the bottom.
					Color32[]	maskPixels	= value.GetPixels32();
					mMaskPoints		= new byte[maskPixels.Length];
					int			iMask;
					for (iMask = 0; iMask < maskPixels.Length; ++iMask)
						mMaskPoints[iMask]	= maskPixels[iMask].a;
				}
				else
				{
					// A null mask becomes a single fully opaque point.
					mMaskWidth		= 1;
					mMaskHeight		= 1;

					mMaskPoints		= new byte[] { 255, };
				}
			}
		}

		public int BrushMaskWidth
		{
			get
			{
				return mMaskWidth;
			}
		}

		public int BrushMaskHeight
		{
			get
			{
				return mMaskHeight;
			}
		}

		public byte[] MaskPoints
		{
			get
			{
				return mMaskPoints;
			}
		}


		public Texture2D BrushPattern
		{
			set
			{
				if (value != null)
				{
					mPatternPixels	= value.GetPixels32();
					mPatternWidth	= value.width;
					mPatternHeight	= value.height;
				}
				else
				{
					// A null pattern becomes one opaque white pixel.
					mPatternPixels	= new Color32[] { new Color32(255, 255, 255, 255), };
					mPatternWidth	= 1;
					mPatternHeight	= 1;
				}
			}
		}

		public int BrushPatternWidth
		{
			get
			{
				return mPatternWidth;
			}
		}

		public int BrushPatternHeight
		{
			get
			{
				return mPatternHeight;
			}
		}

		public Color32[] BrushPatternPixels
		{
			get
			{
				return mPatternPixels;
			}
		}


		public PatternFillMode BrushPatternFillMode
		{
			get; set;
		}


		private float		mSize;
		private float		mMaxSpacing;
		private Color32		mColor;

		private int			mMaskWidth;
		private int			mMaskHeight;
		private byte[]		mMaskPoints;

		private int			mPatternWidth;
		private int			mPatternHeight;
		private Color32[]	mPatternPixels;
	}

	# endregion


	# region class - TallenorMakeupPaintInfo

	public class TallenorMakeupPaintInfo
	{
		public TallenorMakeupPaintInfo(int pPaintTypeId, Texture2D pPaintMask, Color32[] pPaintOriginPixels)
		{
			mTypeId				= pPaintTypeId;

			if (pPaintMask != null)
			{
				mMaskWidth	= pPaintMask.width;
				mMaskHeight	= pPaintMask.height;

				Color32[]	maskPixels	= pPaintMask.GetPixels32();
				mMaskPoints		= new byte[maskPixels.Length];
				int			iMask;
				for (iMask = 0; iMask < maskPixels.Length; ++iMask)
					mMaskPoints[iMask]	= maskPixels[iMask].a;
			}
			else
			{
				mMaskWidth		= 1;
				mMaskHeight		= 1;

				mMaskPoints		= new byte[] { 255, };
			}

			// pPaintOriginPixels must not be null. The clone gives this object its own copy, and
			// the paint alpha array matches its length, with every entry starting at 0.
			mOriginPixels		= (Color32[])pPaintOriginPixels.Clone();
			mPaintAlphas		= new byte[mOriginPixels.Length];
			mPaintPixelCount	= 0;
		}


		public int PaintTypeId
		{
			get
			{
				return mTypeId;
			}
		}

		public int PaintMaskWidth
		{
			get
			{
				return mMaskWidth;
			}
		}

		public int PaintMaskHeight
		{
			get
			{
				return mMaskHeight;
			}
		}

		public byte[] PaintMaskPoints
		{
			get
			{
				return mMaskPoints;
			}
		}

		public Color32[] PaintOriginPixels
		{
			get
			{
				return mOriginPixels;
			}
		}

		public bool IsPainted
		{
			get
			{
				return mPaintPixelCount > 0;
			}
		}


		/// <summary>
		/// Adds pDeltaAlpha to one pixel's alpha, clamps the result to 0..pMaxAlpha, stores it and
		/// returns it; an out-of-range index changes nothing and returns 0. pMaxAlpha must stay
		/// within 0..255 for the byte to hold the clamped value. For example, alpha 250 with delta
		/// 20 gives 255. The painted count rises when a pixel leaves 0 and falls when one returns
		/// to 0.
		/// </summary>
		public int UpdatePaintAlpha(int pIndex, int pDeltaAlpha, int pMaxAlpha = 255)
		{
			if ((pIndex < 0) || (pIndex >= mPaintAlphas.Length))
				return 0;

			byte	alpha	= mPaintAlphas[pIndex];
			int		newAlpha;
			newAlpha			= Mathf.Clamp(alpha + pDeltaAlpha, 0, pMaxAlpha);
			mPaintAlphas[pIndex]	= (byte)newAlpha;

			if ((newAlpha > alpha) && (alpha == 0))
				++mPaintPixelCount;
			else if ((newAlpha < alpha) && (newAlpha == 0))
				--mPaintPixelCount;

			return newAlpha;
		}

		/// <summary>
		/// Clears every paint alpha and the painted count, leaving the mask and the origin pixels
		/// as they are.
		/// </summary>
		public void CleanPaintAlpha()
		{
			int		iAlpha;
			for (iAlpha = 0; iAlpha < mPaintAlphas.Length; ++iAlpha)
				mPaintAlphas[iAlpha]	= 0;

			mPaintPixelCount	= 0;
		}


		private int			mTypeId;

		private int			mMaskWidth;
		private int			mMaskHeight;
		private byte[]		mMaskPoints;

		private Color32[]	mOriginPixels;

		private byte[]		mPaintAlphas;
		private int			mPaintPixelCount;
	}

	# endregion
}
