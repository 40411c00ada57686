/*
 * Bridges rewarded video ads between game code and an Android activity. PlayRewardVideo mutes game
 * music, asks the activity to show an ad and waits for the result, which comes back as a string
 * through AdFinish. The same lazily created shared object also receives ad location callbacks that
 * set flags, mute or restore audio and re-enable UI input. It also offers analytics and ad methods
 * whose bodies only log or return fixed values. InitAdReward must run on the shared instance
 * before a reward video is played, because it stores the game controller used for the music state.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class TallenorAdRewardController : MonoBehaviour
{
    /// <summary>
    /// Location names compared in the location callbacks; kInterstitialKey and kMoreAppsKey also
    /// serve as default arguments.
    /// </summary>
    public const string kSessionStartKey  = "sessionStart";
    public const string kInterstitialKey = "sceneTransitions";
    public const string kMoreAppsKey = "moreApps";

    #region Booleans
    private bool _bannerAdsShown = false;

    public bool BannerAdsShown
    {
        get { return _bannerAdsShown; }
    }

    public bool IsAppShelfLocationSucceed;
    public bool IsSessionStartLocationSucceed;
    public bool mInterstitialEnd;

    #endregion
    private static TallenorAdRewardController mTallenorAdRewardController = null;
    /// <summary>
    /// Creates a GameObject with this component on first access when none is stored; the field is
    /// only assigned here.
    /// </summary>
    public static TallenorAdRewardController SharedController
    {
        get
        {
            if (mTallenorAdRewardController == null)
            {
                mTallenorAdRewardController = new GameObject("TallenorAdRewardController").AddComponent<TallenorAdRewardController>();
            }
            return mTallenorAdRewardController;
        }
    }
    private bool _logMgrVisible = false;
    private GameMainController mGameMainController;
    /// <summary>
    /// Returns at once without calling pEndAction when a video is already playing. Otherwise the
    /// order is: save and turn off music, request the ad, wait for the close flag, restore music,
    /// wait for the result flag, then report mShouldReward.
    /// </summary>
    public IEnumerator PlayRewardVideo(Action<bool> pEndAction)
    {
        if (mIsAdPlaying)
        {
            yield break;
        }

        bool haveReward = false;
        if (IsAdReady())
        {
            mIsAdPlaying = true;
            bool recordMusicIsOn = mGameMainController.MusicIsOn;
            if (recordMusicIsOn)
            {
                mGameMainController.MusicIsOn = false;
            }
            Show();
            
            while (!mIsAdsClosed)
            {
                yield return new WaitForEndOfFrame();
            }
            
            // Music returns to the state saved before the ad, not simply to on.
            mGameMainController.MusicIsOn = recordMusicIsOn;
            
            while (!mResultNotified)
            {
                yield return new WaitForEndOfFrame();
            }
            
            mIsAdPlaying = false;
            haveReward = mShouldReward;
        }

        // pEndAction receives false when IsAdReady is false.
        if (pEndAction != null)
        {
            pEndAction(haveReward);
        }
    }

    /// <summary>
    /// Cleared by ResetAdsStatus at init and after each ad request; set by
    /// OnRewardedVideoClosedWithResult.
    /// </summary>
    private bool mIsAdsClosed = false;

    private bool mResultNotified = false;

    private bool mShouldReward = false;

    private bool mIsAdPlaying = false;

    public bool IsAdReady()
    {
        return true;
    }

    public bool IsAdPlaying()
    {
        return true;
    }

    private bool recordMusicIsOn = false;

    public void InitAdReward()
    {
        // The getter creates an instance when none exists, so any component other than the one
        // SharedController returns removes itself here.
        if (SharedController != null && SharedController != this)
        {
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(this);
        ResetAdsStatus();
        mGameMainController = GameMainController.SharedController;
        // Ensures an AudioSource for HandleAppShelfPlaySound and for
        // HandleAppShelfStartAnimationEnded, which reads it without a check.
        if (GetComponent<AudioSource>() == null)
        {
            gameObject.AddComponent<AudioSource>();
        }
    }

    /// <summary>
    /// Silences all audio and shows the game's screen mask; OnSplashRemoved undoes both.
    /// </summary>
    void OnSplashAdded()
    {
        AudioListener.volume = 0f;
        GameMainController.SharedController.ShowScreenMask(true);
    }


    void OnSplashRemoved()
    {
        AudioListener.volume = 1f;
        GameMainController.SharedController.ShowScreenMask(false);
    }

    void OnDisable()
    {
    }


    private void OnBlockTouchesEvent(bool pBlock)
    {
        Debug.Log("OnBlockTouchesEvent " + pBlock);
        // Applies to every UICamera present at the moment of the call; cameras created later keep
        // their own settings.
        foreach (UICamera uiCam in GameObject.FindObjectsOfType<UICamera>())
        {
            uiCam.useTouch = !pBlock;
            uiCam.useMouse = !pBlock;
        }
    }

    private void HandleAppShelfPlaySound(AudioClip ac)
    {
        if (ac == null)
        {
            return;
        }

        AudioSource audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        audioSource.clip = ac;
        audioSource.Play();
    }

    private void HandleAppShelfStartAnimationEnded()
    {
        GetComponent<AudioSource>().Stop();
    }

    public void pauseMusic(bool pPauseMusic)
    {
        // Pausing stores the current music state and turns music off, and unpausing restores the
        // stored state. Example: with music on, pauseMusic(true) stores true and turns it off,
        // then pauseMusic(false) turns it back on; if music was off, it stays off.
        recordMusicIsOn = pPauseMusic ? GameMainController.SharedController.MusicIsOn : recordMusicIsOn;
        GameMainController.SharedController.MusicIsOn = pPauseMusic ? false : recordMusicIsOn;
        Debug.Log("OnPauseGameMusicEvent " + pPauseMusic);
    }

    private Dictionary<string, string> empty = new Dictionary<string, string>();

    public void ActivitiesNumberCountNotWithPara(string pEvent)
    {
        Debug.Log("TallenorAdRewardController -> ActivitiesNumberCountNotWithPara");
    }
	
    public void ActivitiesTimeCountNotWithPara(string pEvent)
    {
        Debug.Log("TallenorAdRewardController -> ActivitiesTimeCountNotWithPara");
    }
	
    public void EndActivitiesTimeCountNotWithPara(string pEvent)
    {
        Debug.Log("TallenorAdRewardController -> EndActivitiesTimeCountNotWithPara");
    }

    public void ActivitiesNumberCount(string pEvent, Dictionary<string, string> pPara)
    {
        Debug.Log("TallenorAdRewardController -> ActivitiesNumberCountWithPara");
    }
	
    public void ActivitiesTimeCount(string pEvent, Dictionary<string, string> pPara)
    {
        Debug.Log("TallenorAdRewardController -> ActivitiesTimeCountWithPara");
    }

    public void EndActivitiesTimeCount(string pEvent, Dictionary<string, string> pPara)
    {
        Debug.Log("TallenorAdRewardController -> EndActivitiesTimeCountWithPara");
    }


    /// <summary>
    /// Sets both flags that PlayRewardVideo waits on. The close flag releases the music restore,
    /// and the result flag releases the callback.
    /// </summary>
    public void OnRewardedVideoClosedWithResult(bool shouldReward)
    {
        Debug.Log("ContinuePanel.OnRewardedVideoClosedWithResult " + shouldReward);
        mIsAdsClosed = true;
        Debug.Log("DemoRewardedAds::adDidClose !");
        if (shouldReward == true)
        {
            mResultNotified = true;
            mShouldReward = true;
            Debug.Log("DemoRewardedAds::adShouldReward !");
        }
        else
        {
            mResultNotified = true;
            mShouldReward = false;
            Debug.Log("DemoRewardedAds::adShouldNotReward !");
        }

    }

    private void Show()
    {
        Debug.Log("注 有奖励的广告，在这里必定执行成功");
        string callFun = null;
        // Walks frames from the innermost outward and takes the first declaring type whose name
        // contains Manager. The request is tagged with that type name, or with Unknown if none is
        // found.
        System.Diagnostics.StackTrace ss = new System.Diagnostics.StackTrace();
        for (int i = 0; i < ss.FrameCount; i++)
        {
            var f = ss.GetFrame(i).GetMethod();
            if (f.DeclaringType.Name.Contains("Manager"))
            {
                callFun = f.DeclaringType.Name;
                break;
            }
        }
        if (string.IsNullOrEmpty(callFun))
            callFun = "Unknown";
        //Request ad.
        var ad = new AndroidJavaClass("com.jalvivex.mhszd.UnityPlayerActivity");
        ad.GetStatic<AndroidJavaObject>("currentActivity").Call("rewardAd", callFun, gameObject.name);
        Debug.Log("注 奖励广告调用");

        // Clears the flags after the request, so PlayRewardVideo's wait loops start from false.
        ResetAdsStatus();
    }

    private void ResetAdsStatus()
    {
        mResultNotified = false;
        mIsAdsClosed = false;
        mShouldReward = false;
    }

    //app架相关

    public void AppShelfShow(string location = kMoreAppsKey)
    {
    }


    public void HideBannerAds()
    {
    }

    public bool InterstitialShow(string location = kInterstitialKey)
    {
        return false;
    }

    public void Show(string location)
    {
    }

    public void Close()
    {
    }

    public bool AppShelfLocationIsReady(string location = kMoreAppsKey)
    {
        return true;
    }

    /// <summary>
    /// A session start location triggers an interstitial request, and a more apps location marks
    /// the app shelf ready; other names only log.
    /// </summary>
    public void OnLocationLoaded(string location, long attributes)
    {
        Debug.Log("AppShelf : UnityLocationMgrDelegate::OnLocationLoaded " + location);
        Debug.LogError("LocationLoaded=" + location);
        if (location == kSessionStartKey)
        {
            Debug.LogError("SessionStartLoaded=");
            IsSessionStartLocationSucceed = true;
            InterstitialShow(kSessionStartKey);
        }
        if (location == kMoreAppsKey)
        {
            IsAppShelfLocationSucceed = true;
        }
    }

    /// <summary>
    /// A failed interstitial location sets mInterstitialEnd just as a normal interstitial close
    /// does.
    /// </summary>
    public void OnLocationFailed(string location, string message)
    {
        Debug.Log("AppShelf : UnityLocationMgrDelegate::OnLocationFailed " + location + ", msg:" + message);
        if (location == kSessionStartKey)
        {
            IsSessionStartLocationSucceed = false;
        }
        if (location == kMoreAppsKey)
        {
            IsAppShelfLocationSucceed = false;
        }
        if (location == kInterstitialKey)
        {
            mInterstitialEnd = true;
        }
    }

    // a video ad started to play.
    public void OnShown(string location, long attributes)
    {
        _logMgrVisible = true;

        AudioListener.volume = 0f;

        Debug.Log("AppShelf : UnityLocationMgrDelegate::OnShown " + location);
    }

    // a video ad closed.
    public void OnClosed(string location, long attributes)
    {
        AudioListener.volume = 1f;
        
        _logMgrVisible = false;

        Debug.Log("AppShelf : UnityLocationMgrDelegate::OnClosed " + location);
        if (location == kInterstitialKey)
        {
            mInterstitialEnd = true;
            // Stores in GameData a time one minute after this close.
            GameData.SharedData.mInterstitialsFinishedTime = Time.time + 60f;
        }
        
        if (location == kSessionStartKey)
        {
            // Closing the session start ad turns touch and mouse input back on for every UICamera.
            foreach (UICamera uiCam in GameObject.FindObjectsOfType<UICamera>())
            {
                uiCam.useTouch = true;
                uiCam.useMouse = true;
            }
        }
    }

    public void OnConfigurationLoaded()
    {
        Debug.Log("AppShelf : UnityLocationMgrDelegate::OnConfigurationLoaded ");
    }

    List<Action> _finishDelegates = new List<Action>();
    bool _showSessionStartCoroInProgress = false;
    /// <summary>
    /// While the in-progress flag is set, the delegate is queued and the coroutine ends. Otherwise
    /// it waits until the end of the frame, runs and clears all queued delegates, and resets the
    /// flag.
    /// </summary>
    IEnumerator showSessionStartCoro(Action finishDelegate)
    {
        if (_showSessionStartCoroInProgress)
        {
            if (finishDelegate != null)
            {
                _finishDelegates.Add(finishDelegate);
            }

            yield break;
        }

        yield return new WaitForEndOfFrame();

        foreach (Action item in _finishDelegates)
        {
            item();
        }

        _finishDelegates.Clear();

        _showSessionStartCoroInProgress = false;
    }

    public void AdFinish(String result)
    {
        Debug.Log("注 广告结束了"); 
        // Any result beginning with t or T counts as a reward: True gives true, while false or an
        // empty string gives false.
        OnRewardedVideoClosedWithResult(result.ToLower().StartsWith("t"));
    }
}
