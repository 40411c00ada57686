/*
 * Runs a rate-us flow on start: it reads a saved preference and either shows a rate-us popup or
 * destroys itself at once. The popup's buttons can close it, open the app link, or swap it for a
 * feedback popup. The switch button and those choices update mIsShowPopupLater, which is saved
 * when the rate-us popup disappears. Two flags, set by the popups' appeared and disappeared
 * callbacks, gate button input and hold back destroyRateUs, which fires onRateUsProcessFinished
 * and destroys this object once neither popup is showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RenreRia.GlobalCommon;

public class GameRateUs : MonoBehaviour {

	void Start () {
		
		mMainController = GameMainController.SharedController;

		#region Reset RateUs
		GameData lGameData = GameData.SharedData;

		// A missing key reads as 0, so a first run shows the popup; the value is stored inverted,
		// with 0 meaning show again and 1 meaning do not, as written in OnPreviewPopupDisappeared.
		mIsShowPopupLater = (PlayerPrefs.GetInt ("isShowPopupLater") == 0);
		Debug.LogWarning("mIsShowPopupLater :" + mIsShowPopupLater);
		
		// The first new-version check forces the popup once regardless of the saved choice and
		// clears the flag, so later starts go by the preference.
		if (lGameData.IsFristCheckNewVersion) {
			mIsShowPopupLater = true;
			lGameData.IsFristCheckNewVersion = false;
		} 

		if (mIsShowPopupLater) {
			showRateUsPopup ();
			
		} else {
			// With nothing showing, the coroutine finishes on its first pass, notifies the
			// listener and destroys this object.
			StartCoroutine (destroyRateUs ());
			
		}
		#endregion
	
	}
	
	void Update () {
	

	}
    

    /// <summary>
    /// Polls once per frame until both popups have fully disappeared, so the listener and Destroy
    /// run only after the disappear transitions and their cleanup callbacks have finished.
    /// </summary>
    IEnumerator destroyRateUs() {
        while (mRateUsPopupIsShowing || mFeedBackPopupIsShowing) {
            yield return new WaitForEndOfFrame();
        }
        
        if (onRateUsProcessFinished != null) {
            onRateUsProcessFinished();
        }
        Destroy(this.gameObject);
    }
    
    void showRateUsPopup()
    {
        // The popup is created under the main controller's screen root; the button handlers below
        // stay inactive until OnPreviewPopupAppeared sets mRateUsPopupIsShowing.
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
                // Button click sounds follow the main controller's music setting.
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
             
            // Enabling the mask collider blocks input to the screen behind while a 75% black fade
            // is shown over 0.3 seconds.
            mMainController.MainScreenMask.ColliderEnabled = true;
            mMainController.ScreenFadeMask(new Color(0f, 0f, 0f, 0.75f), 0.3f);
            mPreviewPopup.Appear();
        }
    }
    
    /// <summary>
    /// Undoes showRateUsPopup: it detaches the transition callbacks and sprite-button handlers,
    /// clears the mask and destroys the popup object. It is called from OnPreviewPopupDisappeared
    /// once the disappear transition ends.
    /// </summary>
    void HideRateUsPopup()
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
        mRateUsPopupIsShowing = true;
    }
    
    /// <summary>
    /// The showing flag is cleared last, after the preference is saved, so a waiting destroyRateUs
    /// or showFeedBackPopup resumes only once cleanup and saving are done.
    /// </summary>
    void OnPreviewPopupDisappeared(TallenorUITransitionPlayer pPanel)
    {
        HideRateUsPopup();
        
        Debug.LogWarning("SetInt :"+mIsShowPopupLater);
        // Example: after the feedback or store button, mIsShowPopupLater is false and 1 is saved,
        // so the next Start skips the popup.
        PlayerPrefs.SetInt("isShowPopupLater", (mIsShowPopupLater == true ? 0 : 1));
        PlayerPrefs.Save();
        
        mRateUsPopupIsShowing = false;
    }

    void OnPreviewPopupSwitchButtonClicked(TallenorUIWidget<TallenorUISwitchSpriteButtonData> pItem)
    {
        // Input is ignored before the appear transition completes and after the disappeared
        // callback.
        if (!mRateUsPopupIsShowing) {
            return;
        }
        
        GameUISwitchSpriteIDButton lButton = (GameUISwitchSpriteIDButton)pItem;
        switch (lButton.buttonId) {
        case GameButtonId.Gutaus_Point:
        {
                // The toggled state becomes the saved choice when the popup disappears: on means
                // show again later.
                lButton.IsOn = !lButton.isOn;

                mIsShowPopupLater = lButton.isOn;
                break;
        }
          
        }
    }

    void OnPreviewPopupSwitchButtonPressed(TallenorUIWidget<TallenorUISwitchSpriteButtonData> pItem, bool pIsDown)
    {
        if (!mRateUsPopupIsShowing) {
            return;
        }
        
        pItem.Pressed = pIsDown;
    }
    
    void OnPreviewPopupButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem)
    {
        if (!mRateUsPopupIsShowing) {
            return;
        }
        
        GameUISpriteIDButton lButton = (GameUISpriteIDButton)pItem;
        switch (lButton.buttonId) {
            // Close leaves mIsShowPopupLater as it is, so the switch or the starting value decides
            // whether the popup returns.
            case GameButtonId.Gutaus_Close:
            {
                mPreviewPopup.Disappear();
                StartCoroutine(destroyRateUs());
                break;
            }
            case GameButtonId.Gutaus_FeedBack:
            {
                
                // Choosing feedback counts as handled, so the popup will not show again; the
                // feedback popup opens only after this one has disappeared.
                mIsShowPopupLater = false;
                mPreviewPopup.Disappear();
                StartCoroutine(showFeedBackPopup());
                break;
            }           
            case GameButtonId.Gutaus_GoGutaus:
            {
                mIsShowPopupLater = false;
                mPreviewPopup.Disappear();
                // The store link opens right away while the disappear transition is still running;
                // destroyRateUs then waits for it to finish.
                Application.OpenURL(GamePluginManager.ShareManager.appLinkUrl);
                StartCoroutine(destroyRateUs ());
                break;
            }
        }
    }
    
    void OnPreviewPopupButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown)
    {
        if (!mRateUsPopupIsShowing) {
            return;
        }
        
        pItem.Pressed = pIsDown;
    }

    IEnumerator showFeedBackPopup()
    {
        // Waits for the rate-us popup's disappeared callback, so the two popups never overlap and
        // HideRateUsPopup's mask reset runs before this popup sets the mask again.
        while (mRateUsPopupIsShowing) {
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
    
    /// <summary>
    /// Mirrors HideRateUsPopup for the feedback popup and is driven by OnFeedBackPopupDisappeared.
    /// </summary>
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
    
    /// <summary>
    /// The only handled button closes the feedback popup and starts destroyRateUs, which waits
    /// until OnFeedBackPopupDisappeared clears mFeedBackPopupIsShowing.
    /// </summary>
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
                StartCoroutine(destroyRateUs());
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
    


    /// <summary>
    /// destroyRateUs invokes this just before the object is destroyed, and it may be left
    /// unassigned.
    /// </summary>
    public delegate void OnRateUsProcessFinished();
    public OnRateUsProcessFinished onRateUsProcessFinished; 

	public GameObject previewPopupObjectPrefab;
	public GameObject feedbackPopupObjectPrefab;
	bool mRateUsPopupIsShowing = false;
	bool mFeedBackPopupIsShowing = false;
	/// <summary>
	/// True means show the popup on a later start; it is written to PlayerPrefs inverted when the
	/// rate-us popup disappears.
	/// </summary>
	bool mIsShowPopupLater = true;
    GameMainController mMainController;
    TallenorUITransitionPlayer mPreviewPopup;
    GameObject previewPopupObj;
    TallenorUITransitionPlayer mFeedBackPopup;
    GameObject feedbackPopupObj;

    /// <summary>
    /// Handles the back action by closing whichever popup has finished appearing and starting
    /// destroyRateUs. Before an appear transition completes it does nothing, and closing this way
    /// leaves mIsShowPopupLater unchanged.
    /// </summary>
    public void ProcessBackEvent()
    {
        if (mRateUsPopupIsShowing) {
            mPreviewPopup.Disappear();
            StartCoroutine(destroyRateUs());
        } else if (mFeedBackPopupIsShowing) {
            mFeedBackPopup.Disappear();
            StartCoroutine(destroyRateUs());
        }
    }

}
