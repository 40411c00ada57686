/*
 * Copies a mask texture's alpha into a byte array once, so AlphaAt is a plain lookup by canvas UV.
 */
using UnityEngine;


namespace RenreRia.MakeupSalon
{
	// Where paint may go: the mask's alpha mapped over the whole canvas (no mask texture = everywhere).
	public class TallenorMakeupMask
	{
		public TallenorMakeupMask(Texture2D pMask)
		{
			if (pMask != null)
			{
				mWidth	= pMask.width;
				mHeight	= pMask.height;

				Color32[]	tPixels	= pMask.GetPixels32();
				mPoints		= new byte[tPixels.Length];
				for (int tIndex = 0; tIndex < tPixels.Length; ++tIndex)
					mPoints[tIndex]	= tPixels[tIndex].a;
			}
			else
			{
				mWidth	= 1;
				mHeight	= 1;
				mPoints	= new byte[] { 255, };
			}
		}


		/// <summary>
		/// Picks the nearest point and clamps to the edge: on a 4-wide mask U 1.0 gives 4, clamped
		/// to 3. V 0 is the bottom row, since GetPixels32 starts there.
		/// </summary>
		public int AlphaAt(float pU, float pV)
		{
			int		tX	= Mathf.Clamp((int)(pU * mWidth), 0, mWidth - 1);
			int		tY	= Mathf.Clamp((int)(pV * mHeight), 0, mHeight - 1);
			return mPoints[tY * mWidth + tX];
		}


		private int		mWidth;
		private int		mHeight;
		private byte[]	mPoints;
	}
}
