/*
 * Store content that removes ads. The check reads GameData's AdsIsRemoved flag, and Obtain calls
 * GameData's RemoveAds.
 */
using UnityEngine;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;

public class GameStoreProductItemContentRemoveAdsData : TallenorStoreProductItemContentBaseData
{
    public GameStoreProductItemContentRemoveAdsData()
    { }

    
    public override bool IsObtained()
    {
        return GameData.SharedData.AdsIsRemoved;
    }

    public override void Obtain(bool pIsPurchasedNew)
    {
        GameData.SharedData.RemoveAds();
    }
}
