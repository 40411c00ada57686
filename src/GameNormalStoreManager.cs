/*
 * Sets up and drives the full store screen. InitUI hides the restore button when the share manager
 * reports that restoring is not possible, and shows the god-mode button only in debug mode.
 * InitStoreProductItems fills every product button; in the same no-restore case it moves the
 * remove-ads button to x = 0. A restore click starts a restore coroutine on a new purchase object.
 * A god-mode click records an unlock-all purchase directly. Other clicks go to the base class.
 */
using UnityEngine;

using RenreRia;

public class GameNormalStoreManager : GameStoreManagerBase
{
    /// <summary>
    /// Only assigned here, as false, so the god-mode button stays hidden and the remove-ads move
    /// depends on restore support alone.
    /// </summary>
    private bool mStoreDebugMode = false;

    protected override void InitUI()
    {
        base.InitUI();

        GameUISpriteIDButton[] tSpriteButtons = mStoreObject.GetComponentsInChildren<GameUISpriteIDButton>();

        foreach (GameUISpriteIDButton tButton in tSpriteButtons)
        {
            if (tButton.buttonId == GameButtonId.Store_Restore)
            {
                if (GamePluginManager.ShareManager.StoreKitCanRestore == false)
                    tButton.gameObject.SetActive(false);
            }
            else if (tButton.buttonId == GameButtonId.Store_GodMode)
            {
                tButton.gameObject.SetActive(mStoreDebugMode);
            }
        }
    }

    protected override void InitStoreProductItems()
    {
        base.InitStoreProductItems();
        
        var tStoreProductsButtons = mStoreObject.GetComponentsInChildren<GameUIStoreProductSpriteButton>();
        foreach (var tStoreProductButton in tStoreProductsButtons)
        {
            UpdateProductButtonData(tStoreProductButton);

            if (tStoreProductButton.storeProductId == GameStoreProductId.RemoveAds)
            {
                // Once the restore button is hidden, remove-ads moves to x = 0 and keeps y and z.
                // For example, (-120, 40, 0) becomes (0, 40, 0).
                if (!mStoreDebugMode && !GamePluginManager.ShareManager.StoreKitCanRestore)
                {
                    Vector3 tPosition = tStoreProductButton.transform.localPosition;
                    tStoreProductButton.transform.localPosition = new Vector3(0, tPosition.y, tPosition.z);
                }
            }
        }
    }

    protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
    {
        bool tResult = true;
        switch (pButton.ButtonId)
        {
            case GameButtonId.Store_Restore:
                // Only one purchase object may exist at a time. A restore click while one exists
                // is ignored but still counts as handled.
                if (mGameStoreProductPurchase != null)
                    break;

                GameObject tStoreProductPurchaseObject = GameObject.Instantiate(storeProductPurchaseObjectPrefab);
                if (tStoreProductPurchaseObject != null)
                {
                    mGameStoreProductPurchase = tStoreProductPurchaseObject.GetComponent<GameStoreProductPurchase>();
                    // The finish handler is subscribed before the restore coroutine starts, so its
                    // completion event cannot be missed.
                    mGameStoreProductPurchase.onProcessFinished += OnStoreProductProcessFinished;

                    mPlayStatus = PlayStatus.StoreRestore;
                    StartCoroutine(mGameStoreProductPurchase.ProcessRestore());
                }

                break;

            case GameButtonId.Store_GodMode:
                // Records an Unlock_All purchase under the bundle identifier from the share
                // manager, bypassing the store, then reports BuySuccessful. StorePreview holds
                // only during these steps, and the status returns to StorePlay.
                mPlayStatus = PlayStatus.StorePreview;
                string tBundleIdentifier = GamePluginManager.ShareManager.StoreProductBundleIdentifier(GameStoreProductId.Unlock_All);
                GameData.SharedData.PurchaseStoreProduct(tBundleIdentifier);
                ProductProcessEvent(GameStoreController.EventState.BuySuccessful);
                mPlayStatus = PlayStatus.StorePlay;
                break;

            default:
                tResult = false;
                break;
        }
        if (tResult == false)
        {
            tResult = base.ProcessButtonClick(pButton);
        }
        return tResult;
    }

    protected override void OnStoreProductHasUnlocked()
    {
        base.OnStoreProductHasUnlocked();
    }
}
