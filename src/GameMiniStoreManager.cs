/*
 * Builds a store screen for one product. After the base setup, it fills in the first product
 * button found under the store object. It then picks a prefab by SingleStoreProductId and adds it
 * beside that button, at the position of the scene object named "UnlockSingle-Position". The new
 * button is bound to the same product id. A shop click and an unlock both record an event state
 * and start the store transition's disappearance; other clicks go to the base class.
 */
using UnityEngine;

using RenreRia;
using GlobalCommon = RenreRia.GlobalCommon;

public class GameMiniStoreManager : GameStoreManagerBase
{
    public GameObject dressesProductPrefab;
    public GameObject partyProductPrefab;
    public GameObject photoProductPrefab;
    public GameObject spaProductPrefab;


    /// <summary>
    /// GameStoreController sets this right after it instantiates the mini store prefab; it decides
    /// which product prefab InitStoreProductItems adds.
    /// </summary>
    public GameStoreProductId SingleStoreProductId { get; set; }

    protected override void InitStoreProductItems()
    {
        base.InitStoreProductItems();

        var tStoreProductButton = mStoreObject.GetComponentInChildren<GameUIStoreProductSpriteButton>();
        UpdateProductButtonData(tStoreProductButton);

        // Stays null for any id other than the four listed. That case logs an error and leaves
        // only the first button set up.
        GameObject tLimitationObjectPrefab = null;
        switch (SingleStoreProductId)
        {
            case GameStoreProductId.Dresses:
                tLimitationObjectPrefab = dressesProductPrefab;
                break;
            case GameStoreProductId.SceneLimitation_Dance:
                tLimitationObjectPrefab = partyProductPrefab;
                break;
            case GameStoreProductId.SceneLimitation_Photo:
                tLimitationObjectPrefab = photoProductPrefab;
                break;
            case GameStoreProductId.SceneLimitation_Spa:
                tLimitationObjectPrefab = spaProductPrefab;
                break;
            default:
                Debug.LogError("Invalid ProductId : " + SingleStoreProductId);
                break;
        }
        if (tLimitationObjectPrefab == null)
        {
            return;
        }

        // Parenting to the button's parent makes the new object a sibling of the existing button.
        // GameObject.Find only finds active objects, so the position object must be active in the
        // scene.
        GameObject tChildParentObject = tStoreProductButton.transform.parent.gameObject;
        var tLimitationObject = GlobalCommon.TallenorGlobalDefs.AddChild(tChildParentObject, null, tLimitationObjectPrefab);
        GameObject tPositionObject = GameObject.Find("UnlockSingle-Position");
        tLimitationObject.transform.localPosition = tPositionObject.transform.localPosition;
        var tLimitationObjectSpriteButton = tLimitationObject.GetComponentInChildren<GameUIStoreProductSpriteButton>();
        // Overwrites whatever id the prefab's button held, so it sells the product chosen here.
        tLimitationObjectSpriteButton.storeProductId = SingleStoreProductId;
        UpdateProductButtonData(tLimitationObjectSpriteButton);
    }

    protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
    {
        bool tResult = true;
        switch (pButton.ButtonId)
        {
            // EnterStore reaches GameStoreController.OnStoreProcessEvent, which responds by
            // opening the normal store.
            case GameButtonId.Store_Shop:
                mEventState = GameStoreController.EventState.EnterStore;
                mStoreTransition.Disappear();
                break;
            default:
                tResult = false;
                break;
        }
        // Any button not handled here goes to the base class, and its result is returned.
        if (tResult == false)
        {
            tResult = base.ProcessButtonClick(pButton);
        }
        return tResult;
    }

    protected override void OnStoreProductHasUnlocked()
    {
        base.OnStoreProductHasUnlocked();

        // After the base handling, marks the purchase as successful and closes the mini store.
        mEventState = GameStoreController.EventState.BuySuccessful;
        mStoreTransition.Disappear();
    }
}
