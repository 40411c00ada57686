/*
 * Applies the download-and-release cycle to a texture: the downloaded texture is wrapped in a use
 * count, UseTexture and UnuseTexture raise and lower it, and cleanup drops the texture only once
 * the count is back at zero.
 */
using UnityEngine;
using RenreRia.GlobalCommon;


public class TallenorTextureRefData : TallenorAssetRefData
{
	protected TallenorRCObject<Texture2D>	mRCTexture;


	public TallenorTextureRefData(string pUrl, int pVersion)
		: base(pUrl, pVersion)
	{
		mRCTexture	= null;
	}


	protected override void ObtainDatasFromWWW(WWW pWWW)
	{
		base.ObtainDatasFromWWW(pWWW);

		mRCTexture	= new TallenorRCObject<Texture2D>(pWWW.texture);
	}


	protected override bool HasUsingDatas
	{
		get
		{
			if ((mRCTexture != null) && (mRCTexture.hasReferences == true))
				return true;

			return base.HasUsingDatas;
		}
	}

	protected override void CleanUnusedDatas()
	{
		if ((mRCTexture != null) && (mRCTexture.hasReferences == false))
			mRCTexture	= null;

		base.CleanUnusedDatas();
	}


	/// <summary>
	/// Returns null until the download completes.
	/// </summary>
	public Texture2D UseTexture()
	{
		if (mRCTexture == null)
			return null;

		mRCTexture.Reference();

		return mRCTexture.ObjectEnerty;
	}

	public void UnuseTexture()
	{
		if (mRCTexture == null)
			return;

		mRCTexture.Unreference();
	}
}
