using UnityEngine;


namespace RenreRia.MakeupSalon
{
	// A brush is a brush info without a pattern: the paint kit takes the pattern separately.
	public class TallenorMakeupBrush : TallenorMakeupBrushInfo
	{
		/// <summary>
		/// Built with a null pattern; the paint kit samples its own CurrentPattern instead.
		/// </summary>
		public TallenorMakeupBrush(Texture2D pBrushMask)
			: base(pBrushMask, null)
		{
		}


		public int MaskWidth
		{
			get
			{
				return BrushMaskWidth;
			}
		}

		// radius of a stamp in canvas pixels
		public float Size
		{
			set
			{
				BrushSize	= value;
			}
			get
			{
				return BrushSize;
			}
		}
	}
}
