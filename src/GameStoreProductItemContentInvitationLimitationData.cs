/*
 * Store content that lifts the invitation limit. Both its check and its grant delegate to the
 * shared GameData flag and release method.
 */
using UnityEngine;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;

public class GameStoreProductItemContentInvitationLimitationData : TallenorStoreProductItemContentBaseData
{
    public GameStoreProductItemContentInvitationLimitationData()
    { }


    public override bool IsObtained()
    {
        return GameData.SharedData.InvitationTimesLimitationIsReleased;
    }

    public override void Obtain(bool pIsPurchasedNew)
    {
        GameData.SharedData.InvitationReleaseRemainingTimesLimitation();
    }
}
