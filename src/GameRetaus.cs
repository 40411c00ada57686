using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RenreRia.GlobalCommon;

public class GameRetaus : MonoBehaviour {

	void Start () {
		
		mMainController = GameMainController.SharedController;

		#region Reset Ratus
		GameData mGameData = GameData.SharedData;

		string isShowPopupLaterValue = "isShowPopupLater";
		mIsShowPopupLater = (PlayerPrefs.GetInt (isShowPopupLaterValue) == 0);
		Debug.LogWarning("mIsShowPopupLater :" + mIsShowPopupLater);
		
		if (mGameData.IsFristCheckNewVersion) {
			mIsShowPopupLater = true;
			mGameData.IsFristCheckNewVersion = false;
		} 

		if (mIsShowPopupLater) {
			showRetausPopup ();
			
		} else {
			StartCoroutine (destroyRetaus ());
			
		}
		#endregion
	
	}
	
	void Update () {
	

	}
    

    IEnumerator destroyRetaus() {
        while (mRetausPopupIsShowing || mFeedBackPopupIsShowing) {
            yield return new WaitForEndOfFrame();
        }
        
        if (onRetausProcessFinished != null) {
            onRetausProcessFinished();
        }
        Destroy(this.gameObject);
    }
    
    void showRetausPopup()
    {
        previewPopupObj = TallenorGlobalDefs.AddChild(mMainController.ScreenRootTrans.gameObject, previewPopupObjectPrefab);
        mPreviewPopup = previewPopupObj.GetComponent<TallenorUITransitionPlayer>();
        mPreviewPopup.onUIAppeared += OnPreviewPopupAppeared;
        mPreviewPopup.onUIDisappeared += OnPreviewPopupDisappeared;
        
        GameUISpriteIDButton[] lButtons = mPreviewPopup.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton lButton in lButtons) {
            lButton.onWidgetClicked += OnPreviewPopupButtonClicked;
            lButton.onWidgetPressed += OnPreviewPopupButtonPressed;
            UIPlaySound lButtonSound = lButton.GetComponent<UIPlaySound>();
            if (lButtonSound != null) {
                lButtonSound.enabled = mMainController.MusicIsOn;
            }
        }

        {
            GameUISwitchSpriteIDButton[] lSwitchButtons = mPreviewPopup.GetComponentsInChildren<GameUISwitchSpriteIDButton>();
            foreach (GameUISwitchSpriteIDButton lSwitchButton in lSwitchButtons) {
                lSwitchButton.onWidgetClicked += OnPreviewPopupSwitchButtonClicked;
                lSwitchButton.onWidgetPressed += OnPreviewPopupSwitchButtonPressed;
                UIPlaySound lButtonSound = lSwitchButton.GetComponent<UIPlaySound>();
                if (lButtonSound != null) {
                    lButtonSound.enabled = mMainController.MusicIsOn;
                }
            }
             
            mMainController.MainScreenMask.ColliderEnabled = true;
            mMainController.ScreenFadeMask(new Color(0f, 0f, 0f, 0.75f), 0.3f);
            mPreviewPopup.Appear();
        }
    }
    
    void HideRetausPopup()
    {
        mPreviewPopup.onUIAppeared -= OnPreviewPopupAppeared;
        mPreviewPopup.onUIDisappeared -= OnPreviewPopupDisappeared;
        
        GameUISpriteIDButton[] lButtons = mPreviewPopup.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton lButton in lButtons) {
            lButton.onWidgetClicked -= OnPreviewPopupButtonClicked;
            lButton.onWidgetPressed -= OnPreviewPopupButtonPressed;
        }

        mMainController.MainScreenMask.ColliderEnabled = false;
        mMainController.ScreenFadeMask(Color.clear, 0.3f);
        Destroy(previewPopupObj);
    }
    
    void OnPreviewPopupAppeared(TallenorUITransitionPlayer pPanel)
    {
        mRetausPopupIsShowing = true;
    }
    
    void OnPreviewPopupDisappeared(TallenorUITransitionPlayer pPanel)
    {
        HideRetausPopup();
        
        Debug.LogWarning("SetInt :"+mIsShowPopupLater);
        PlayerPrefs.SetInt("isShowPopupLater", (mIsShowPopupLater == true ? 0 : 1));
        PlayerPrefs.Save();
        
        mRetausPopupIsShowing = false;
    }

    void OnPreviewPopupSwitchButtonClicked(TallenorUIWidget<TallenorUISwitchSpriteButtonData> pItem)
    {
        if (!mRetausPopupIsShowing) {
            return;
        }
        
        GameUISwitchSpriteIDButton lButton = (GameUISwitchSpriteIDButton)pItem;
        switch (lButton.buttonId) {
        case GameButtonId.Gutaus_Point:
        {
                lButton.IsOn = !lButton.isOn;

                mIsShowPopupLater = lButton.isOn;
                break;
        }
          
        }
    }

    void OnPreviewPopupSwitchButtonPressed(TallenorUIWidget<TallenorUISwitchSpriteButtonData> pItem, bool pIsDown)
    {
        if (!mRetausPopupIsShowing) {
            return;
        }
        
        pItem.Pressed = pIsDown;
    }
    
    void OnPreviewPopupButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem)
    {
        if (!mRetausPopupIsShowing) {
            return;
        }
        
        GameUISpriteIDButton lButton = (GameUISpriteIDButton)pItem;
        switch (lButton.buttonId) {
            case GameButtonId.Gutaus_Close:
            {
                mPreviewPopup.Disappear();
                StartCoroutine(destroyRetaus());
                break;
            }
            case GameButtonId.Gutaus_FeedBack:
            {
                
                mIsShowPopupLater = false;
                mPreviewPopup.Disappear();
                StartCoroutine(showFeedBackPopup());
                break;
            }           
            case GameButtonId.Gutaus_GoGutaus:
            {
                mIsShowPopupLater = false;
                mPreviewPopup.Disappear();
                Application.OpenURL(GamePluginManager.ShareManager.appLinkUrl);
                StartCoroutine(destroyRetaus ());
                break;
            }
        }
    }
    
    void OnPreviewPopupButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown)
    {
        if (!mRetausPopupIsShowing) {
            return;
        }
        
        pItem.Pressed = pIsDown;
    }

    IEnumerator showFeedBackPopup()
    {
        while (mRetausPopupIsShowing) {
            yield return new WaitForEndOfFrame();
        }
        feedbackPopupObj = TallenorGlobalDefs.AddChild(mMainController.ScreenRootTrans.gameObject, feedbackPopupObjectPrefab);
        mFeedBackPopup = feedbackPopupObj.GetComponent<TallenorUITransitionPlayer>();
        mFeedBackPopup.onUIAppeared += OnFeedBackPopupAppeared;
        mFeedBackPopup.onUIDisappeared += OnFeedBackPopupDisappeared;
        
        GameUISpriteIDButton[] lButtons = mFeedBackPopup.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton lButton in lButtons) {
            lButton.onWidgetClicked += OnFeedBackPopupButtonClicked;
            lButton.onWidgetPressed += OnFeedBackPopupButtonPressed;
            UIPlaySound lButtonSound = lButton.GetComponent<UIPlaySound>();
            if (lButtonSound != null) {
                lButtonSound.enabled = mMainController.MusicIsOn;
            }
        }
        
        mMainController.MainScreenMask.ColliderEnabled = true;
        mMainController.ScreenFadeMask(new Color(0f, 0f, 0f, 0.75f), 0.3f);
        mFeedBackPopup.Appear();

    }
    
    void hideFeedBackPopup()
    {
        mFeedBackPopup.onUIAppeared -= OnFeedBackPopupAppeared;
        mFeedBackPopup.onUIDisappeared -= OnFeedBackPopupDisappeared;
        
        GameUISpriteIDButton[] lButtons = mFeedBackPopup.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton lButton in lButtons) {
            lButton.onWidgetClicked -= OnFeedBackPopupButtonClicked;
            lButton.onWidgetPressed -= OnFeedBackPopupButtonPressed;
        }
        
        mMainController.MainScreenMask.ColliderEnabled = false;
        mMainController.ScreenFadeMask(Color.clear, 0.3f);
        Destroy(feedbackPopupObj);
    }
    
    void OnFeedBackPopupAppeared(TallenorUITransitionPlayer pPanel)
    {
        mFeedBackPopupIsShowing = true;
    }
    
    void OnFeedBackPopupDisappeared(TallenorUITransitionPlayer pPanel)
    {
        hideFeedBackPopup();
        mFeedBackPopupIsShowing = false;
    }
    
    void OnFeedBackPopupButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem)
    {
        if (!mFeedBackPopupIsShowing) {
            return;
        }
        
        GameUISpriteIDButton lButton = (GameUISpriteIDButton)pItem;
        switch (lButton.buttonId) {
        case GameButtonId.FeedBack_Close:
        {
                mFeedBackPopup.Disappear();
                StartCoroutine(destroyRetaus());
                break;
        }
        }
    }
    
    void OnFeedBackPopupButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown)
    {
        if (!mFeedBackPopupIsShowing) {
            return;
        }
        
        pItem.Pressed = pIsDown;
    }
    


    public delegate void OnRetausProcessFinished();
    public OnRetausProcessFinished onRetausProcessFinished; 

	public GameObject previewPopupObjectPrefab;
	public GameObject feedbackPopupObjectPrefab;
	bool mRetausPopupIsShowing = false;
	bool mFeedBackPopupIsShowing = false;
	bool mIsShowPopupLater = true;
    GameMainController mMainController;
    TallenorUITransitionPlayer mPreviewPopup;
    GameObject previewPopupObj;
    TallenorUITransitionPlayer mFeedBackPopup;
    GameObject feedbackPopupObj;

    public void ProcessBackEvent()
    {
        if (mRetausPopupIsShowing) {
            mPreviewPopup.Disappear();
            StartCoroutine(destroyRetaus());
        } else if (mFeedBackPopupIsShowing) {
            mFeedBackPopup.Disappear();
            StartCoroutine(destroyRetaus());
        }
    }

}
