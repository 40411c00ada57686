/*
 * Runs one store purchase or restore as a coroutine on a throwaway component, which destroys its
 * own GameObject when it finishes. ProcessPreviewPurchase either shows a preview popup or goes
 * straight to the plugin purchase. The popup shows the product's texture and localized title, and
 * the coroutine waits until the popup reports it has disappeared. Popup buttons, taps on the
 * screen mask and the back key all route to buy or close, and mIsProcessing blocks closing and
 * other input while a purchase coroutine runs. onProcessFinished fires at the end of either path,
 * just before the object is destroyed.
 */
using UnityEngine;
using System.Collections;

using RenreRia.GlobalCommon;

[AddComponentMenu("Game/Common/StoreProduct Purchase")]
public class GameStoreProductPurchase : MonoBehaviour
{
    public delegate void OnProcessFinished();
    public OnProcessFinished onProcessFinished;

    public GameObject previewPopupObjectPrefab;

    TallenorUITransitionPlayer mPreviewPopup = null;
    bool mPreviewPopupIsShowing = false;

    bool mIsProcessing = false;

    GameMainController mMainController;
    GamePluginManager mPluginManager;
    
    TallenorStoreProductItemData mProductItemData;

    /// <summary>
    /// 处理购买流程
    /// </summary>
    /// <returns></returns>  
    public IEnumerator ProcessPreviewPurchase(TallenorStoreProductItemData pProductData)
    {
        mMainController = GameMainController.SharedController;
        mPluginManager = GamePluginManager.ShareManager;
        mProductItemData = pProductData;

        // Lets the current frame finish before the popup is built or the purchase starts.
        yield return new WaitForEndOfFrame();
        // The popup is skipped if prompting is off, no prefab is assigned or the product has no
        // preview texture, and the purchase then starts immediately.
        if (mPluginManager.StoreKitShouldShowPrompt &&
            previewPopupObjectPrefab != null &&
            !string.IsNullOrEmpty(mProductItemData.UIPreviewTexture))
        {
            // This texture is released with Resources.UnloadAsset after the popup is destroyed.
            Texture popupTexture = Resources.Load(
                        mProductItemData.UIPreviewTexture, typeof(Texture2D)) as Texture2D;
            string popupTitle = Localization.Get(mProductItemData.Title);

            mMainController.ScreenPopupIsShowing = true;
            GameObject popupObject = TallenorGlobalDefs.AddChild(mMainController.ScreenRootTrans.gameObject,
                                                             previewPopupObjectPrefab);
            mPreviewPopup = popupObject.GetComponent<TallenorUITransitionPlayer>();
            // OnPreviewPopupDisappeared clears mPreviewPopupIsShowing, and that is the only thing
            // that ends the wait loop below.
            mPreviewPopup.onUIAppeared += OnPreviewPopupAppeared;
            mPreviewPopup.onUIDisappeared += OnPreviewPopupDisappeared;

            GameUIPopupStoreProductContent popupContent = mPreviewPopup.GetComponentInChildren<GameUIPopupStoreProductContent>();
            popupContent.ContentTexture = popupTexture;
            popupContent.ContentTitle = popupTitle;

            // A tap on the dimmed mask outside the popup closes it, just like the close button.
            mMainController.MainScreenMask.onMaskClicked += OnPopupOutsideClicked;
            
            // Button click sounds follow the music setting as it is at the moment the popup opens.
            bool playSoundIsOn = mMainController.MusicIsOn;
            GameUISpriteIDButton[] previewPopupButtons = mPreviewPopup.GetComponentsInChildren<GameUISpriteIDButton>();
            foreach (GameUISpriteIDButton button in previewPopupButtons)
            {
                button.onWidgetClicked += OnPreviewPopupButtonClicked;
                button.onWidgetPressed += OnPreviewPopupButtonPressed;
                UIPlaySound buttonSound = button.GetComponent<UIPlaySound>();
                if (buttonSound != null)
                {
                    buttonSound.enabled = playSoundIsOn;
                }
            }

            mMainController.MainScreenMask.ColliderEnabled = true;
            mMainController.ScreenFadeMask(new Color(0f, 0f, 0f, 0.75f), 0.3f);

            mPreviewPopupIsShowing = true;
            mPreviewPopup.Appear();

            while (mPreviewPopupIsShowing)
            {
                yield return new WaitForEndOfFrame();
            }

            // Every subscription made above is removed, so the shared mask and buttons stop
            // calling into this component before it is destroyed.
            mMainController.MainScreenMask.onMaskClicked -= OnPopupOutsideClicked;
            mPreviewPopup.onUIAppeared -= OnPreviewPopupAppeared;
            mPreviewPopup.onUIDisappeared -= OnPreviewPopupDisappeared;
            foreach (GameUISpriteIDButton button in previewPopupButtons)
            {
                button.onWidgetClicked -= OnPreviewPopupButtonClicked;
                button.onWidgetPressed -= OnPreviewPopupButtonPressed;
            }
            
            // The widget's reference to the texture is cleared before the asset is unloaded.
            popupContent.ContentTexture = null;
            Destroy(popupObject);
            mMainController.ScreenPopupIsShowing = false;
            Resources.UnloadAsset(popupTexture);
        }
        else
        {
            // With no popup, this coroutine waits for the purchase to complete before finishing.
            yield return StartCoroutine(PurchaseProduct());
        }

        if (onProcessFinished != null)
        {
            onProcessFinished();
        }
        Destroy(gameObject);
    }

    void OnPreviewPopupAppeared(TallenorUITransitionPlayer pPanel)
    {
    }

    void OnPreviewPopupDisappeared(TallenorUITransitionPlayer pPanel)
    {
        mPreviewPopupIsShowing = false;
    }
        
    void OnPreviewPopupButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
    {
        // Clicks are ignored once closing has begun or while a purchase is in progress.
        if (!mPreviewPopupIsShowing) { return; }

        if (mIsProcessing) { return; }

        GameUISpriteIDButton controlButton = (GameUISpriteIDButton)pButton;
        
        GameButtonId controlId = controlButton.buttonId;
        switch (controlId)
        {
            case GameButtonId.Store_Preview_Buy:
                {
                    // Buying leaves the popup open, and it stays up until the user closes it.
                    StartCoroutine(PurchaseProduct());
                }
                break;
            case GameButtonId.Store_Close:
                {
                    OnPopupOutsideClicked();
                }
                break;
        }
    }

    void OnPreviewPopupButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown)
    {
        if (!mPreviewPopupIsShowing) { return; }

        if (mIsProcessing) { return; }
        
        // The pressed visual only changes while input is being accepted.
        pButton.Pressed = pIsDown;
    }

    void OnPopupOutsideClicked()
    {
        // The same guards apply when this is reached through the close button or the back key.
        if (!mPreviewPopupIsShowing) { return; }

        if (mIsProcessing) { return; }
        
        mPreviewPopup.Disappear();
        // Closing finishes later, when the disappear callback clears mPreviewPopupIsShowing.
        mMainController.MainScreenMask.ColliderEnabled = false;
        mMainController.ScreenFadeMask(Color.clear, 0.3f);
    }

    IEnumerator PurchaseProduct()
    {
        // The flag only brackets the plugin coroutine, and the purchase result is not inspected
        // here.
        mIsProcessing = true;
        yield return StartCoroutine(mPluginManager.StoreKitPurchaseProduct(mProductItemData.BundleId));
        mIsProcessing = false;
    }

    public IEnumerator ProcessRestore()
    {
        mMainController = GameMainController.SharedController;
        mPluginManager = GamePluginManager.ShareManager;

        yield return new WaitForEndOfFrame();

        // Restore shows no popup and goes straight to the plugin.
        mIsProcessing = true;
        yield return StartCoroutine(mPluginManager.StoreKitRestore());
        mIsProcessing = false;

        // 结束处理
        if (onProcessFinished != null)
        {
            onProcessFinished();
        }
        Destroy(gameObject);
    }

    //处理返回键
    public void ProcessBackEvent()
    {
        // The back key acts like a tap outside the popup and does nothing if no popup is showing.
        OnPopupOutsideClicked();
    }
}
