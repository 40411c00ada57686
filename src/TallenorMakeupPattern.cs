using UnityEngine;


// The colours that paint fills with: mapped over the whole canvas or over each brush stamp.
public class TallenorMakeupPattern
{
	public enum FillMode
	{
		CanvasArea = 0,
		BrushArea,
	};


	public TallenorMakeupPattern(Texture2D pPattern, FillMode pFillMode)
	{
		Mode	= pFillMode;
		if (pPattern != null)
		{
			mWidth	= pPattern.width;
			mHeight	= pPattern.height;
			mPixels	= pPattern.GetPixels32();
		}
		else
		{
			// With no pattern there is one opaque white pixel, so ColorAt always returns white.
			mWidth	= 1;
			mHeight	= 1;
			mPixels	= new Color32[] { new Color32(255, 255, 255, 255), };
		}
	}


	public FillMode Mode
	{
		get; private set;
	}

	public Color32 ColorAt(float pU, float pV)
	{
		// UVs outside 0..1 clamp to the edge pixels. Example: u = 1.0 on width 64 gives 64, which
		// becomes 63.
		int		tX	= Mathf.Clamp((int)(pU * mWidth), 0, mWidth - 1);
		int		tY	= Mathf.Clamp((int)(pV * mHeight), 0, mHeight - 1);
		return mPixels[tY * mWidth + tX];
	}


	private int			mWidth;
	private int			mHeight;
	private Color32[]	mPixels;
}
