/*
 * Single persistent entry point for opening the in-game store. Callers run
 * UpdateProductInfosAndShowMiniStore or UpdateProductInfosAndEnterStore as coroutines, and both go
 * through ShowStore. ShowStore waits for any earlier store to finish and checks store limits. It
 * then instantiates the mini or normal store prefab from Resources, subscribes to its events,
 * waits until the store is closed, and destroys it. Store events arrive in OnStoreProcessEvent,
 * which can chain from the mini store into the normal store and forwards every event to
 * onStoreEvent listeners.
 */
using System.Collections;
using UnityEngine;

using RenreRia;

public class GameStoreController : MonoBehaviour
{
    public enum EventState
    {
        None,
        Closed,
        EnterStore,
        BuySuccessful,
        BuyFailed,
        Restored,
    }

    public delegate void OnStoreEvent(EventState pState);

    /// <summary>
    /// Set by the first instance to run Awake; later instances remove themselves.
    /// </summary>
    private static GameStoreController mSharedController;
    public static GameStoreController SharedController
    {
        get
        {
            return mSharedController;
        }
    }

    public OnStoreEvent onStoreEvent;

    public string miniStoreObjectPrefabName = "common_mini_store";
    public string normalStoreObjectPrefabName = "common_normal_store";

    private GameMainController mMainController;

    /// <summary>
    /// Each is true while its public coroutine runs, and StoreIsProcessing combines them.
    /// </summary>
    private bool mMiniStoreIsProcessing;
    private bool mNormalStoreIsProcessing;

    private GameStoreManagerBase mStoreManager;
    /// <summary>
    /// True from store creation until OnStoreProcessEvent clears it on Closed or EnterStore, which
    /// releases the wait inside ShowStore.
    /// </summary>
    private bool mStoreIsProcessing;

    private bool mIsUpdatingStoreProductInfo;

    /// <summary>
    /// Kept from the latest ShowStore call, so a chained EnterStore opens the normal store with the
    /// same popup setting.
    /// </summary>
    private bool mShouldCheckScenePopup;

    // Use this for initialization
    private void Awake()
    {
        if (mSharedController != null)
        {
            // Destroy(this) removes only this duplicate component, not its GameObject.
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(this);

        mSharedController = this;
    }

    // Use this for initialization
    private void Start()
    {
        mIsUpdatingStoreProductInfo = false;

        mMainController = GameMainController.SharedController;
    }

    // Update is called once per frame
    private void Update()
    {

    }

    /// <summary>
    /// The flag stays set for the whole call, even when the limit check fails and no store appears.
    /// </summary>
    public IEnumerator UpdateProductInfosAndShowMiniStore(GameStoreProductId pProductId, bool pCheckScenePopup = true)
    {
        mMiniStoreIsProcessing = true;

        yield return StartCoroutine(ShowStore(false, pProductId, pCheckScenePopup));

        mMiniStoreIsProcessing = false;
    }

    public IEnumerator UpdateProductInfosAndEnterStore(bool pCheckScenePopup = true)
    {
        mNormalStoreIsProcessing = true;

        yield return StartCoroutine(ShowStore(true, GameStoreProductId.Unlock_All, pCheckScenePopup));

        mNormalStoreIsProcessing = false;
    }

    public void UpdateStoreProductItemPriceLabels()
    {
        if (mStoreManager != null)
        {
            mStoreManager.UpdateStoreProductItemPriceLabels();
        }
    }
    public bool StoreProductInfoIsUpdating
    {
        get
        {
            return mIsUpdatingStoreProductInfo;
        }
    }

    public bool StoreIsProcessing
    {
        get
        {
            return mMiniStoreIsProcessing || mNormalStoreIsProcessing;
        }
    }

    public void StartDisappearStore()
    {
        if (mStoreManager != null)
        {
            mStoreManager.StartDisappear();
        }
    }

    public bool ProcessBackEvent()
    {
        // While product info loads, back is swallowed. While a store is open, back is passed to
        // the manager only if it is busy, and is reported as handled either way.
        if (mIsUpdatingStoreProductInfo)
        {
            return true;
        }

        if (mStoreIsProcessing)
        {
            if (mStoreManager != null)
            {
                if (mStoreManager.StoreIsProcessing)
                {
                    mStoreManager.ProcessBackEvent();
                }
                
            }

            return true;
        }

        return false;
    }

    private IEnumerator ShowStore(bool pNormalStore, GameStoreProductId pProductId, bool pCheckScenePopup)
    {
        mShouldCheckScenePopup = pCheckScenePopup;
        // Waits for the previous store's teardown to clear mStoreManager, so two stores never
        // overlap.
        while (mStoreManager != null)
        {
            yield return new WaitForEndOfFrame();
        }

        mIsUpdatingStoreProductInfo = true;
        bool tProductInfoIsUpdated = false;
        // tProductInfoIsUpdated becomes true only if CheckStoreLimit's callback passes true;
        // otherwise nothing is shown.
        yield return StartCoroutine(GameGlobalDefs.CheckStoreLimit( (bool pResult) => {
            if (pResult)
                tProductInfoIsUpdated = true;
        }));
        mIsUpdatingStoreProductInfo = false;

        if (tProductInfoIsUpdated == false)
        {
            yield break;
        }

        if (mStoreIsProcessing == false)
        {
            mStoreIsProcessing = true;

            Vector3 hideAdWidgetPos = Vector3.zero;
            // Waits for any screen popup to close before showing the mask; the mask is removed
            // again after the store is destroyed.
            if (mShouldCheckScenePopup)
            {
                while (mMainController.ScreenPopupIsShowing)
                {
                    yield return new WaitForEndOfFrame();
                }

                mMainController.ShowScreenMask(true);
            }

            GameObject tStoreObject = null;
            if (pNormalStore)
            {
                tStoreObject = Object.Instantiate(Resources.Load(normalStoreObjectPrefabName)) as GameObject;
                if (tStoreObject != null)
                {
                    var tNormalStore = tStoreObject.GetComponent<GameNormalStoreManager>();
                    tNormalStore.onStoreEvent += OnStoreProcessEvent;

                    mStoreManager = tNormalStore;
                }
            }
            else
            {
                tStoreObject = Object.Instantiate(Resources.Load(miniStoreObjectPrefabName)) as GameObject;
                if (tStoreObject != null)
                {
                    var tMiniStore = tStoreObject.GetComponent<GameMiniStoreManager>();
                    tMiniStore.SingleStoreProductId = pProductId;
                    tMiniStore.onStoreEvent += OnStoreProcessEvent;

                    mStoreManager = tMiniStore;
                }
            }
            // First waits for Closed or EnterStore to clear the flag, then for the manager to stop
            // processing, so its disappearance finishes before the object is destroyed.
            while (mStoreIsProcessing)
            {
                yield return new WaitForEndOfFrame();
            }

            while (mStoreManager != null && mStoreManager.StoreIsProcessing)
            {
                yield return new WaitForEndOfFrame();
            }

            GameObject.Destroy(tStoreObject);

            if (mShouldCheckScenePopup)
            {
                mMainController.ShowScreenMask(false);
            }
            // Clearing the manager releases any ShowStore waiting at its start, such as the normal
            // store chained from EnterStore.
            mStoreManager = null;
            mStoreIsProcessing = false;
        }
    }

    private void OnStoreProcessEvent(EventState pState)
    {
        switch (pState)
        {
            case EventState.EnterStore:
                // The new normal-store coroutine waits until this mini store is torn down.
                // Clearing mStoreIsProcessing here lets that teardown go ahead.
                StartCoroutine(UpdateProductInfosAndEnterStore(mShouldCheckScenePopup));
                mStoreIsProcessing = false;
                break;
            case EventState.BuySuccessful:
                // A purchase closes the store only while the mini-store coroutine is still
                // running; the normal store stays open.
                if (mMiniStoreIsProcessing)
                {
                    StartDisappearStore();
                }
                break;
            case EventState.BuyFailed:
                break;
      
            case EventState.Closed:
                mStoreIsProcessing = false;
                break;
        }
        // After local handling, every event is forwarded to subscribers, including None and
        // Restored, which are not handled above.
        if (onStoreEvent != null)
        {
            onStoreEvent(pState);
        }
    }
}
