/*
 * Runs the in-game store screen from opening to teardown, and is specialised by subclasses through
 * InitUI, InitStoreProductItems, ProcessButtonClick and the purchase callbacks. Start launches the
 * ShowStore coroutine, which builds the store UI, plays its appear transition and then waits until
 * the disappear transition clears mStoreIsProcessing, before cleaning up and destroying itself.
 * mPlayStatus gates all button input: it becomes StorePlay only once the panel has appeared, and
 * switches to StorePreview while a purchase object is running. onStoreEvent fires after each
 * finished purchase process, and once more with the final state when the store closes.
 */
using UnityEngine;
using RenreRia.GlobalCommon;
using System.Collections.Generic;
using System.Text;
using System.Collections;

public abstract class GameStoreManagerBase : MonoBehaviour
{
    /// <summary>
    /// Receives store outcomes such as Closed, BuySuccessful, BuyFailed or Restored; subscribers
    /// may be called several times per store session.
    /// </summary>
    public delegate void OnStoreEvent(GameStoreController.EventState pState);
    protected enum PlayStatus
    {
        None,
        StorePlay,
        StorePreview,
        StoreRestore,
    }

    /// <summary>
    /// Every button handler ignores input unless this is StorePlay, which blocks clicks during the
    /// appear animation and while a purchase preview is open.
    /// </summary>
    protected PlayStatus mPlayStatus;
    
    public OnStoreEvent onStoreEvent;
    
    public string uiStoreUIAtlasResourceName;
    public GameObject uiStoreObjectPrefab;

    protected UIAtlas mStoreUIAtlas;
    protected GameMainController mMainController;
    protected GameObject mStoreObject;

    /// <summary>
    /// Stays true from the start of ShowStore until the panel's disappear transition finishes;
    /// ShowStore's wait loop polls it.
    /// </summary>
    bool mStoreIsProcessing;
    protected TallenorUITransitionPlayer mStoreTransition;

    protected List<GameUIStoreProductSpriteButton> mProductButtons;

    /// <summary>
    /// Holds the outcome that ShowStore reports to onStoreEvent at teardown, so each close path
    /// sets it before starting the disappear transition.
    /// </summary>
    protected GameStoreController.EventState mEventState;

    public GameObject storeProductPurchaseObjectPrefab;
    /// <summary>
    /// Non-null only while a purchase or preview is in progress; it also receives back presses in
    /// place of the store.
    /// </summary>
    protected GameStoreProductPurchase mGameStoreProductPurchase;
    protected TallenorStoreProductItemData mCurProductItemData;

    public bool StoreIsProcessing
    {
        get { return mStoreIsProcessing; }
    }

    #region Unity Functions
    void Start()
    {
        mMainController = GameMainController.SharedController;
        mStoreIsProcessing = false;
        mEventState = GameStoreController.EventState.None;
        StartCoroutine(ShowStore());
    }

    void Update()
    {
    }
    #endregion

    /// <summary>
    /// Routes the back key to an open purchase flow first; otherwise it closes the store, but only
    /// after ShowStore has built the UI.
    /// </summary>
    public void ProcessBackEvent()
    {
        if (mGameStoreProductPurchase != null)
        {
            mGameStoreProductPurchase.ProcessBackEvent();
        }
        else if (mStoreIsProcessing)
        {
            mEventState = GameStoreController.EventState.Closed;
            mStoreTransition.Disappear();
        }
    }

    #region Store Process
    /// <summary>
    /// Waits one frame before building, so this runs after Start. Reaching the end always tears
    /// down the store object and this manager.
    /// </summary>
    IEnumerator ShowStore()
    {
        yield return new WaitForEndOfFrame();

        if (!mStoreIsProcessing)
        {
            mStoreIsProcessing = true;

            if (mStoreObject != null)
            {
                Destroy(mStoreObject);
            }
            // The atlas is loaded before the prefab is instantiated and InitUI runs, so subclass
            // setup can use mStoreUIAtlas.
            mStoreUIAtlas = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<UIAtlas>(uiStoreUIAtlasResourceName);
            mStoreObject = TallenorGlobalDefs.AddChild(mMainController.ScreenRootTrans.gameObject, uiStoreObjectPrefab);
            mStoreTransition = mStoreObject.GetComponent<TallenorUITransitionPlayer>();
            mStoreTransition.onUIAppeared += OnPreviewPopupAppeared;
            mStoreTransition.onUIDisappeared += OnPreviewPopupDisappeared;

            // InitStoreProductItems runs after InitUI and creates mProductButtons, which
            // UpdateProductButtonData needs to already exist.
            InitUI();
            InitStoreProductItems();

            mStoreTransition.Appear();
        }

        // Waits here until OnPreviewPopupDisappeared clears the flag, which happens after any
        // close path calls Disappear.
        while (mStoreIsProcessing)
        {
            yield return new WaitForEndOfFrame();
        }

        // Unsubscribes before the store object is destroyed so the transition player keeps no
        // callbacks into this manager.
        mStoreTransition.onUIAppeared -= OnPreviewPopupAppeared;
        mStoreTransition.onUIDisappeared -= OnPreviewPopupDisappeared;
        CleanUI();
        Destroy(mStoreObject);
        if (onStoreEvent != null)
        {
            onStoreEvent(mEventState);
        }
        mPlayStatus = PlayStatus.None;
        Destroy(gameObject);
    }

    /// <summary>
    /// Wires every sprite-ID button in the store prefab to the generic click and press handlers,
    /// and turns each button's click sound on only when music is on.
    /// </summary>
    protected virtual void InitUI()
    {
        GameUISpriteIDButton[] widgets = mStoreObject.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton widget in widgets)
        {
            widget.onWidgetClicked += OnPreviewPopupButtonClicked;
            widget.onWidgetPressed += OnPreviewPopupButtonPressed;
            UIPlaySound effectSound = widget.GetComponent<UIPlaySound>();
            if (effectSound != null)
            {
                effectSound.enabled = mMainController.MusicIsOn;
            }
        }
    }

    /// <summary>
    /// Mirrors InitUI by removing the same handlers from the same child buttons; it runs while
    /// mStoreObject still exists.
    /// </summary>
    protected virtual void CleanUI()
    {
        GameUISpriteIDButton[] widgets = mStoreObject.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton widget in widgets)
        {
            widget.onWidgetClicked -= OnPreviewPopupButtonClicked;
            widget.onWidgetPressed -= OnPreviewPopupButtonPressed;
        }
    }

    /// <summary>
    /// Base version only creates an empty list; overrides are expected to call it before
    /// registering buttons with UpdateProductButtonData.
    /// </summary>
    protected virtual void InitStoreProductItems()
    {
        mProductButtons = new List<GameUIStoreProductSpriteButton>();
    }

    #region Event Proc


    /// <summary>
    /// Input is enabled only once the appear transition has completed.
    /// </summary>
    void OnPreviewPopupAppeared(TallenorUITransitionPlayer pPanel)
    {
        mPlayStatus = PlayStatus.StorePlay;
    }

    void OnPreviewPopupDisappeared(TallenorUITransitionPlayer pPanel)
    {
        mStoreIsProcessing = false;
    }

    /// <summary>
    /// Only buttons implementing IGameUIButtonIdentifier are dispatched; others are silently
    /// ignored.
    /// </summary>
    void OnPreviewPopupButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem)
    {
        if (mPlayStatus != PlayStatus.StorePlay)
        {
            return;
        }

        if (pItem is IGameUIButtonIdentifier)
        {
            ProcessButtonClick((IGameUIButtonIdentifier)pItem);
        }
    }

    void OnPreviewPopupButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown)
    {
        if (mPlayStatus != PlayStatus.StorePlay)
        {
            return;
        }

        pItem.Pressed = pIsDown;
    }

    /// <summary>
    /// Returns true when the button was handled here, letting overrides call the base and fall
    /// through to their own IDs on false. Only Store_Close is handled in the base.
    /// </summary>
    protected virtual bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
    {
        bool result = true;
        GameButtonId btnId = pButton.ButtonId;

        if (btnId == GameButtonId.Store_Close)
        {
            mEventState = GameStoreController.EventState.Closed;
            mStoreTransition.Disappear();

        }
        else
        {
            result = false;
        }

        return result;
    }
    #endregion

    #region Product Item Click
    /// <summary>
    /// Product buttons follow one of two paths: content already owned goes to the unlocked handler,
    /// optionally after an alert; otherwise a single purchase flow is started from
    /// storeProductPurchaseObjectPrefab.
    /// </summary>
    protected void OnStoreProductButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
    {
        if (mPlayStatus != PlayStatus.StorePlay)
        {
            return;
        }

        GameUIStoreProductSpriteButton btn = (GameUIStoreProductSpriteButton)pButton;
        Debug.Log("注 商店商品按钮被点击" + btn.name);

        StringBuilder sb = new StringBuilder();
        sb.AppendLine("注 商店商品按钮被点击");
        TallenorStoreProductItemData productData = btn.StoreProductData;
        sb.AppendLine(productData.BundleId);
        sb.AppendLine(productData.CurrencySymbol);
        sb.AppendLine(productData.IsContentsObtained ? "True" : "False");
        sb.AppendLine(productData.Price);
        sb.AppendLine(productData.Title);
        sb.AppendLine(productData.UIData.HasContent ? "True" : "False");
        sb.AppendLine(productData.UIPreviewTexture);
        sb.AppendLine("注 商店商品按钮被点击END");
        Debug.Log(sb.ToString());
        // Already-owned content needs no purchase; the alert callback ignores its result and
        // always continues to the unlocked handler.
        if (btn.StoreProductData.IsContentsObtained)
        {
            if (GamePluginManager.ShareManager.StoreKitShouldShowPrompt)
            {
                StartCoroutine(GamePluginManager.ShareManager.AlertViewShow(
                    Localization.Get("txt_prompt_title_info"),
                    Localization.Get("txt_prompt_info_store_unlocked"),
                    Localization.Get("txt_prompt_button_ok"),
                    null,
                    pResult =>
                    {
                        OnStoreProductHasUnlocked();
                    }));
            }
            else
            {
                OnStoreProductHasUnlocked();
            }
        }
        else
        {
            // Either guard stops a second purchase flow from starting while one is still in
            // progress.
            if (mGameStoreProductPurchase != null)
            {
                return;
            }

            if(mCurProductItemData != null)
            {
                return;
            }

            GameObject purchaseObj = Instantiate(storeProductPurchaseObjectPrefab);
            if (purchaseObj != null)
            {
                mGameStoreProductPurchase = purchaseObj.GetComponent<GameStoreProductPurchase>();
                mGameStoreProductPurchase.onProcessFinished += OnStoreProductProcessFinished;
                mCurProductItemData = btn.StoreProductData;
                // Switching to StorePreview disables all store button input until
                // OnStoreProductProcessFinished restores StorePlay.
                mPlayStatus = PlayStatus.StorePreview;
                StartCoroutine(mGameStoreProductPurchase.ProcessPreviewPurchase(btn.StoreProductData));
            }
        }
    }
    #endregion

    protected void OnStoreProductButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown)
    {
        if (mPlayStatus != PlayStatus.StorePlay)
        {
            return;
        }

        pButton.Pressed = pIsDown;
    }
    #region Store Product Purchase
    /// <summary>
    /// Derives the outcome after the purchase object reports completion. With a current item, it
    /// reports BuySuccessful if the item's contents are now obtained and BuyFailed otherwise. With
    /// no item and StoreRestore status, it reports Restored; in every other case, None.
    /// </summary>
    protected virtual void OnStoreProductProcessFinished()
    {
        if(mCurProductItemData != null)
        {
            mEventState = mCurProductItemData.IsContentsObtained ? GameStoreController.EventState.BuySuccessful : GameStoreController.EventState.BuyFailed;
        }
        else if(mPlayStatus == PlayStatus.StoreRestore)
        {
            mEventState = GameStoreController.EventState.Restored;
        }
        else
        {
            mEventState = GameStoreController.EventState.None;
        }
        // Clearing both references lets the guards in OnStoreProductButtonClicked accept a new
        // purchase.
        mGameStoreProductPurchase = null;
        mCurProductItemData = null;

        GameMainController.SharedController.RequestCleanAssets();
        mPlayStatus = PlayStatus.StorePlay;
        ProductProcessEvent(mEventState);
    }

    /// <summary>
    /// Price labels are refreshed before listeners are notified, so the UI already reflects
    /// ownership changes when subscribers run.
    /// </summary>
    protected void ProductProcessEvent(GameStoreController.EventState pState)
    {
        UpdateStoreProductItemPriceLabels();

        if (onStoreEvent != null)
        {
            onStoreEvent(pState);
        }
    }

    protected virtual void OnStoreProductHasUnlocked()
    {
        UpdateStoreProductItemPriceLabels();
        mPlayStatus = PlayStatus.StorePlay;
    }

    /// <summary>
    /// Does nothing if InitStoreProductItems has not created the list yet.
    /// </summary>
    public void UpdateStoreProductItemPriceLabels()
    {
        if(mProductButtons == null)
        {
            return ;
        }

        foreach(GameUIStoreProductSpriteButton button in mProductButtons)
        {
            button.UpdatePriceLabel();
        }
    }
    #endregion

    public void StartDisappear()
    {
        mEventState = GameStoreController.EventState.Closed;
        mStoreTransition.Disappear();
    }

    /// <summary>
    /// Links a product button to its store data. The button's product ID is mapped to a bundle ID,
    /// and the first entry in GameData with a matching BundleId is used. If no entry matches, the
    /// button gets an error log and is left without data, handlers or registration in
    /// mProductButtons.
    /// </summary>
    protected void UpdateProductButtonData(GameUIStoreProductSpriteButton button)
    {
        List<TallenorStoreProductItemData> storeProductList = GameData.SharedData.StoreProductDatas;
        GameStoreProductId storeId = button.storeProductId;
        string bundleId = GamePluginManager.ShareManager.StoreProductBundleIdentifier(storeId);
        TallenorStoreProductItemData storeProductData = null;
        foreach (TallenorStoreProductItemData item in storeProductList)
        {
            if (bundleId == item.BundleId)
            {
                storeProductData = item;
                break;
            }
        }

        if (storeProductData == null)
        {
            Debug.LogError("Find StoreProduct Failed : " + storeId);
            return;
        }

        button.StoreProductData = storeProductData;

        button.onWidgetClicked += OnStoreProductButtonClicked;
        button.onWidgetPressed += OnStoreProductButtonPressed;
        UIPlaySound effectSound = button.GetComponent<UIPlaySound>();
        if (effectSound != null)
        {
            effectSound.enabled = mMainController.MusicIsOn;
        }

        // Registration here is what lets UpdateStoreProductItemPriceLabels refresh this button
        // later.
        mProductButtons.Add(button);
    }
    #endregion
}
