/*
 * Covers the screen root with a lock mask prefab on Start and waits until the player leaves or
 * unlocks the scene. It then reports the outcome through onSceneLockMaskProcessFinished and
 * destroys itself. Map and back buttons end with Common_Map; the store button opens the mini store
 * for the scene's limitation product. A store event that leaves the scene enterable ends with
 * Store_Mini_BuySucceed. OwenerSceneId must be set before the store is used, since both the
 * product id and the unlock check read it.
 */
using UnityEngine;
using System;
using RenreRia.GlobalCommon;

// Covers a scene that is not unlocked yet: the player goes back to the map, or unlocks the scene in the mini store.
[AddComponentMenu("Game/Global/Scene Lock Mask")]
public class GameSceneLockMask : MonoBehaviour
{
	public GameObject uiLockMaskObjectPrefab;

	public Action<GameButtonId> onSceneLockMaskProcessFinished;

	private GameObject mLockMaskObject = null;
	private bool mIsProcessing = false;

	public GameSceneId OwenerSceneId { get; set; }

	public bool SceneLockMaskIsProcessing
	{
		get { return mIsProcessing; }
	}

	void Start()
	{
		mIsProcessing = true;
		mLockMaskObject = TallenorGlobalDefs.AddChild(GameMainController.SharedController.ScreenRootTrans.gameObject, uiLockMaskObjectPrefab);
		// Without a mask object no buttons are wired, so only the back key or a store event can
		// finish.
		GameUISpriteIDButton[] tButtons = mLockMaskObject != null ? mLockMaskObject.GetComponentsInChildren<GameUISpriteIDButton>() : new GameUISpriteIDButton[0];
		foreach (GameUISpriteIDButton tButton in tButtons)
		{
			tButton.onWidgetClicked += OnLockMaskButtonClicked;
			UIPlaySound tSound = tButton.GetComponent<UIPlaySound>();
			if (tSound != null)
				tSound.enabled = TallenorGlobalDefs.Settings_MusicIsOn;
		}

		GameStoreController.SharedController.onStoreEvent += OnStoreEvent;
	}

	void OnDestroy()
	{
		if (GameStoreController.SharedController != null)
			GameStoreController.SharedController.onStoreEvent -= OnStoreEvent;

		if (mLockMaskObject != null)
			Destroy(mLockMaskObject);
	}

	public bool ProcessBackEvent()
	{
		if (!mIsProcessing)
			return false;

		// An open store gets the back key first; otherwise the player leaves to the map. True is
		// returned while processing so the caller stops handling the key.
		if (!GameStoreController.SharedController.ProcessBackEvent())
			Finish(GameButtonId.Common_Map);

		return true;
	}

	private void OnLockMaskButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
	{
		if (!mIsProcessing || GameStoreController.SharedController.StoreIsProcessing)
			return;

		switch (((IGameUIButtonIdentifier)pButton).ButtonId)
		{
			case GameButtonId.Common_Map:
			case GameButtonId.Common_Back:
				Finish(GameButtonId.Common_Map);
				break;

			case GameButtonId.Common_Store:
				StartCoroutine(GameStoreController.SharedController.UpdateProductInfosAndShowMiniStore(GameData.SharedData.SceneLimitationProductId(OwenerSceneId)));
				break;
		}
	}

	private void OnStoreEvent(GameStoreController.EventState pState)
	{
		if (mIsProcessing && GameData.SharedData.IsSceneAllowEnter(OwenerSceneId))
			Finish(GameButtonId.Store_Mini_BuySucceed);
	}

	private void Finish(GameButtonId pButtonId)
	{
		// Cleared first, so clicks, back keys and store events arriving before destruction are
		// ignored.
		mIsProcessing = false;

		if (onSceneLockMaskProcessFinished != null)
			onSceneLockMaskProcessFinished(pButtonId);

		Destroy(gameObject);
	}
}
