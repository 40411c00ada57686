/*
 * Store content that opens a set of scenes for entry. It counts as obtained only when every listed
 * scene is already allowed; a null or empty list counts as obtained.
 */
using UnityEngine;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;

public class GameStoreProductItemContentSceneLimitationData : TallenorStoreProductItemContentBaseData
{
	private GameSceneId[] mSceneIds;
	
	public GameStoreProductItemContentSceneLimitationData(params GameSceneId[] sceneIds)
	{
		mSceneIds = sceneIds;
	}
	
	public override bool IsObtained()
	{
		if (mSceneIds != null)
		{
			foreach (GameSceneId tSceneId in mSceneIds)
			{
				if (!GameData.SharedData.IsSceneReleasedAllowEnter(tSceneId))
				{
					return false;
				}
			}
		}
		return true;
	}

	public override void Obtain(bool pIsPurchasedNew)
	{
		// Passes true as the second argument whatever pIsPurchasedNew is.
		GameData.SharedData.ReleaseSceneAllowEnter(mSceneIds, true);
	}
}
