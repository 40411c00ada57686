/*
 * Splash scene controller. On Start it fits a background texture chosen for the device to the
 * screen. A coroutine then waits for the expansion download, optionally plays a video, and loads
 * scene index 1. The loaded texture is unloaded when the object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class TallenorGlobalSplash : MonoBehaviour
{
    private UITexture mBgUiTexture = null;
    public string bgResourceName = "texture_fade_white";
    public string videoPath = "videos/splash.mp4";

    private void Start()
    {
        InitUI();

        StartCoroutine(ShowSplash());
    }

    private void OnDestroy()
    {
        CleanUI();
    }

    private IEnumerator ShowSplash()
    {
        // Platform is fixed to GooglePlay, so this check always passes. A false download result
        // quits the app before the next scene loads.
        if (RenreRia.GlobalCommon.TallenorPlatformSpecialSettings.Platform == RenreRia.GlobalCommon.TallenorPlatform.GooglePlay)
        {
            bool isDownloadFinished = false;
            yield return StartCoroutine(RenreRia.GlobalCommon.TallenorPlatformSpecialSettings.DownloadExpansion((pResult) => { isDownloadFinished = pResult; }));
            if (!isDownloadFinished)
            {
                Application.Quit();
                yield break;
            }
        }

        // IsVideoSupported returns false, so the video branch is skipped and the next scene loads
        // straight away.
        if (RenreRia.GlobalCommon.TallenorPlatformSpecialSettings.IsVideoSupported)
        {
            yield return new WaitForEndOfFrame();
            if (!string.IsNullOrEmpty(videoPath))
            {
                Handheld.PlayFullScreenMovie(videoPath, Color.white, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
            }
        }

        Application.LoadLevel(1);
    }

    private void InitUI()
    {
        mBgUiTexture = GetComponentInChildren<UITexture>();
        if (mBgUiTexture == null)
        {
            return;
        }

        mBgUiTexture.width = Screen.width;
        mBgUiTexture.height = Screen.height;
        mBgUiTexture.transform.localScale = Vector3.one;

        var resTexture = RenreRia.GlobalCommon.TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture2D>(bgResourceName);
        if (resTexture == null)
        {
            return;
        }
        mBgUiTexture.mainTexture = resTexture;

        // Crops through uvRect so the texture fills the screen without stretching. For example, a
        // 1920x1080 screen (ratio 1.78) with a square texture (ratio 1.0) gives h = 0.5625, which
        // shows the middle horizontal band starting at 0.21875. A taller screen crops the sides in
        // the same way.
        var nativeRatio = Mathf.Abs((float)mBgUiTexture.width / mBgUiTexture.height);
        var resRatio = (float)resTexture.width / resTexture.height;
        if (nativeRatio > resRatio)
        {
            var h = resRatio / nativeRatio;
            mBgUiTexture.uvRect = new Rect(0, (1.0f - h) / 2, 1.0f, h);
        }
        else
        {
            var w = nativeRatio / resRatio;
            mBgUiTexture.uvRect = new Rect((1.0f - w) / 2, 0, w, 1.0f);
        }
    }

    private void CleanUI()
    {
        if (mBgUiTexture == null)
        {
            return;
        }

        // The texture is detached from the widget before it is unloaded, so the widget no longer
        // refers to the released asset.
        var texture = mBgUiTexture.mainTexture;
        mBgUiTexture.mainTexture = null;
        Resources.UnloadAsset(texture);
    }
}
