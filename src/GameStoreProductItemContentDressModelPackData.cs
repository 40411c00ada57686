/*
 * Store content that unlocks one or more dress model packs. It counts as obtained only when none
 * of its packs is still locked; a null or empty pack list counts as obtained.
 */
using UnityEngine;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;

public class GameStoreProductItemContentDressModelPackData : TallenorStoreProductItemContentBaseData
{
	private string[] mModelPacks;
	
	public GameStoreProductItemContentDressModelPackData(params string[] pModelPacks)
	{
		mModelPacks = pModelPacks;
	}
	
	public override bool IsObtained()
	{
		if (mModelPacks != null)
		{
			TallenorDressAssetManager tDressAssetManager = TallenorDressAssetManager.SharedManager;
			foreach (string tModelPack in mModelPacks)
			{
				// One locked pack is enough to make the whole content count as not obtained.
				if (tDressAssetManager.DressModelPackIsLocked(tModelPack))
				{
					return false;
				}
			}
		}
		return true;
	}
	
	public override void Obtain(bool pIsPurchasedNew)
	{
		// The whole pack array and the purchase flag are handed to the asset manager in a single
		// call.
		TallenorDressAssetManager.SharedManager.UnlockDressModelPack(mModelPacks, pIsPurchasedNew);
	}
}
