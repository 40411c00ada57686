/*
 * Takes one screenshot per component instance and walks it through capture, flash, preview and
 * sharing in a single coroutine started from Start. CaptureScreenshot waits for the end of the
 * frame and calls CaptureScreen, which renders the main camera into a scaled texture and blends a
 * localized watermark into its bottom-right corner. It writes that texture as a PNG to the
 * controller's screenshot path, plays a sound and a flash, waits for any other popup to close, and
 * then shows a preview popup with share buttons. When OnPreviewPopupDisappeared clears
 * mPreviewPopupIsShowing, the coroutine unhooks every handler, destroys the popup and the texture,
 * invokes onScreenshotProcessFinished and destroys its own GameObject. Meanwhile
 * mPreviewPopupIsShowing and mContentIsShareing gate all button, mask and back-key input.
 */
using System.IO;
using System.Collections;
using RenreRia.GlobalCommon;

/// <summary>
/// CaptureScreenshot fetches both required components with GetComponent. The Animation must hold a
/// clip named ScreenshotCapture_Flash, and the AudioSource plays captureSound.
/// </summary>
[UnityEngine.AddComponentMenu("Game/Common/Screenshot Capture")]
[UnityEngine.RequireComponent(typeof(UnityEngine.Animation), typeof(UnityEngine.AudioSource))]
public class GameScreenshotCapture : UnityEngine.MonoBehaviour
{

    // 截屏处理完成或取消后的调用接口
    public delegate void OnScreenshotProcessFinished();


    // 可重载属性
    public string watermarkTextureName = "texture_photo_watermark_logo";         // 截屏水印贴图名称
    /// <summary>
    /// Applied through GUI.color in OnGUI each frame while mFlashIsShowing is true, tinting
    /// flashTexture stretched over the whole screen.
    /// </summary>
    public UnityEngine.Color flashColor = UnityEngine.Color.white;               // 闪屏颜色

    // 调用截屏处理完成或取消后的回调
    public OnScreenshotProcessFinished onScreenshotProcessFinished;

    // 需要预设的游戏对象资源(可在编辑器里预先指定)
    public UnityEngine.AudioClip captureSound;              // 截屏音效
    public UnityEngine.Texture2D flashTexture;              // 闪屏效果

    // 控制截屏闪屏效果标志属性(游戏内部生成，无需指定)
    private bool mFlashIsShowing;                         

    // 预览弹出界面相关属性(使用时必须预指定对象)
    public UnityEngine.GameObject previewPopupObjectPrefab; // 预览弹出框对象(含预览图、分享按钮)
    /// <summary>
    /// Transition player on the instantiated popup. Its Appear and Disappear drive the popup
    /// animations, and its onUIDisappeared event is what ends the wait loop in CaptureScreenshot.
    /// </summary>
    private TallenorUITransitionPlayer mPreviewPopup;           // 预览弹出框脚本
    /// <summary>
    /// Set just before Appear and cleared when the disappear animation finishes. CaptureScreenshot
    /// polls it each frame, and every input handler returns early while it is false.
    /// </summary>
    public bool mPreviewPopupIsShowing;                       
    /// <summary>
    /// True for the whole run of ShareContentByButton, including the parental gate. While it is
    /// set, clicks, presses and outside taps are ignored, and the back key cancels the share
    /// instead of closing the popup.
    /// </summary>
    private bool mContentIsShareing;                        // 分享中状态锁定

    // 游戏内部生成的属性
    private GameMainController mMainController;              // 指向场景主控对象
    /// <summary>
    /// Source of the scale ratio, the social and GFW flags, the app links and the share calls.
    /// </summary>
    private GamePluginManager mPluginManager;

    /// <summary>
    /// When true, OnGUI clears mPreviewPopupIsShowing on every GUI pass. It is set only by
    /// SavePhotoTip.
    /// </summary>
    private bool isAppear;

    private bool mNeedSaveToAlbum;
    /// <summary>
    /// When true, the photo is saved to the album once the popup's disappear animation completes.
    /// Start resets the backing field to false, so a value assigned before Start runs is
    /// overwritten.
    /// </summary>
    public bool IsSaveToAlbum
    {
        get { return mNeedSaveToAlbum; }
        set { mNeedSaveToAlbum = value; }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Start()
    {
        // Both singletons must already exist when Start runs, because every later step
        // dereferences them without checks.
        mPluginManager = GamePluginManager.ShareManager;
        mMainController = GameMainController.SharedController;

        mNeedSaveToAlbum = false;   // 默认不保存拍照到相册

        // 开启截屏处理
        StartCoroutine(CaptureScreenshot());
    }

    /// <summary>
    /// 绘制界面，支持闪屏和预览弹出框
    /// </summary>
    private void OnGUI()
    {
        // Drawing in OnGUI puts the flash over all camera output. The flag stays raised only for
        // the length of the flash clip.
        if (mFlashIsShowing)
        {
            UnityEngine.GUI.color = flashColor;
            UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(0.0f, 0.0f, UnityEngine.Screen.width, UnityEngine.Screen.height), flashTexture);
        }
        if (isAppear)
        {
            mPreviewPopupIsShowing = false;
        }
    }

    /// <summary>
    /// 协程:截屏处理过程
    /// </summary>
    /// <returns>The screenshot.</returns>
    private IEnumerator CaptureScreenshot()
    {
        // 等待Unity引擎渲染结束
        yield return new UnityEngine.WaitForEndOfFrame();

        #region 截取屏幕，得到预览图；保存到文件；

        // Scales the capture size and truncates it to int. For example, a 1920x1080 screen with a
        // ratio of 0.5 gives a 960x540 texture.
        float tempScreenshotScaleRatio = mPluginManager.ScreenshotScaleRatio;
        // 截取屏幕，得到预览图
        UnityEngine.Texture2D screenshot = CaptureScreen(mMainController.SceneMainCamera, (int)(UnityEngine.Screen.width * tempScreenshotScaleRatio), (int)(UnityEngine.Screen.height * tempScreenshotScaleRatio));
        // 保存预览图到文件中，供后续分享模块处理
        byte[] bytes = screenshot.EncodeToPNG();
        // Every later share and album save reads the image back from this path rather than from
        // the texture. WriteAllBytes replaces any earlier file at the same path.
        File.WriteAllBytes(mMainController.ScreenshotPath, bytes);
        UnityEngine.Debug.Log("GameScreenshotCapture->CaptureScreenshot: save screenshot to " + mMainController.ScreenshotPath);

        #endregion

        #region 截屏、闪屏处理

        // 播放截屏背景声响
        if (mMainController.MusicIsOn)
        {
            // PlayOneShot lets the shutter sound overlap other clips on this AudioSource. It is
            // skipped entirely when music is off.
            GetComponent<UnityEngine.AudioSource>().PlayOneShot(captureSound);
        }
        // 播放截屏效果(截屏的那一下闪，闪完会出现框)
        mFlashIsShowing = true;
        // The Animation must contain this clip. Its length decides how long mFlashIsShowing stays
        // true before the code moves on.
        UnityEngine.AnimationClip tFlashClip = GetComponent<UnityEngine.Animation>().GetClip("ScreenshotCapture_Flash");
        GetComponent<UnityEngine.Animation>().Play(tFlashClip.name);
        // 等待闪屏效果播放结束
        yield return new UnityEngine.WaitForSeconds(tFlashClip.length);
        mFlashIsShowing = false;

        // 若当前有其他弹出界面正在执行，则等待其他界面结束运转
        while (mMainController.ScreenPopupIsShowing)
        {
            // Polls once per frame until the shared controller flag clears. The next line then
            // claims the flag so no other popup opens over the preview, and it is released only
            // after the popup is destroyed.
            yield return new UnityEngine.WaitForEndOfFrame();
        }
        mMainController.ScreenPopupIsShowing = true;

        #endregion

        #region 预览弹出界面: 加载既有预览框界面并添加到屏幕中；截图贴上去；分享按钮绑定Action类型的回调函数来处理

        // 加载预览弹出框界面(会播放弹出动画)
        UnityEngine.GameObject previewPopupObj = mMainController.ScreenRootTrans.gameObject.AddChild(previewPopupObjectPrefab);
        // These handlers are removed again after the wait loop, before the popup is destroyed, so
        // the destroyed popup keeps no reference to this component.
        mPreviewPopup = previewPopupObj.GetComponent<TallenorUITransitionPlayer>();
        mPreviewPopup.onUIAppeared += OnPreviewPopupAppeared;
        mPreviewPopup.onUIDisappeared += OnPreviewPopupDisappeared;
        // 更新预览图
        mPreviewPopup.GetComponentInChildren <GameUIPopupPhotoContent>().TextureContent = screenshot;
        // 点击空白部分弹出框消失(含播放归位动画)
        mMainController.MainScreenMask.onMaskClicked += OnPopupOutsideClicked;
        // 显示分享按钮
        UIGrid tGrid = previewPopupObj.GetComponentInChildren<UIGrid>();
        // Facebook is shown only when social sharing is available and the build is not
        // GFW-customized, and Sina Weibo only when both flags are true. Every other button id is
        // always shown. Hidden buttons are deactivated and are not counted.
        bool isSocialAvailable = mPluginManager.IsSocialAvailable;
        bool isGFWCustomized = mPluginManager.IsGFWCustomized;
        bool musicIsOn = mMainController.MusicIsOn;
        int showButtonCount = 0;
        var buttons = mPreviewPopup.GetComponentsInChildren<GameUISpriteIDButton>();
        // Each shown button gets the click and press handlers, and its click sound is enabled only
        // when music is on.
        foreach (var button in buttons)
        {
            switch (button.buttonId)
            {
                case GameButtonId.Share_Facebook:
                    if (isSocialAvailable && !isGFWCustomized)
                    {
                        showButtonCount++;
                        button.onWidgetClicked += OnPreviewPopupButtonClicked;
                        button.onWidgetPressed += OnPreviewPopupButtonPressed;
                        UIPlaySound sound = button.GetComponent<UIPlaySound>();
                        if (sound != null)
                        {
                            sound.enabled = musicIsOn;
                        }
                    }
                    else
                    {
                        button.gameObject.SetActive(false);
                    }
                    break;
                case GameButtonId.Share_SinaWeibo:
                    if (isSocialAvailable && isGFWCustomized)
                    {
                        showButtonCount++;
                        button.onWidgetClicked += OnPreviewPopupButtonClicked;
                        button.onWidgetPressed += OnPreviewPopupButtonPressed;
                        UIPlaySound sound = button.GetComponent<UIPlaySound>();
                        if (sound != null)
                        {
                            sound.enabled = musicIsOn;
                        }
                    }
                    else
                    {
                        button.gameObject.SetActive(false);
                    }
                    break;
                default:
                    showButtonCount++;
                    button.onWidgetClicked += OnPreviewPopupButtonClicked;
                    button.onWidgetPressed += OnPreviewPopupButtonPressed;
                    UIPlaySound sound2 = button.GetComponent<UIPlaySound>();
                    if (sound2 != null)
                    {
                        sound2.enabled = musicIsOn;
                    }
                    break;
            }
        }
        if (tGrid != null)
        {
            UnityEngine.Vector3 tPosition = tGrid.transform.localPosition;
            // Shifts the grid left by half the width of the visible row. With 3 buttons and a
            // cellWidth of 100, x = -(3-1)*100/2 = -100, so cells at 0, 100 and 200 end up centred
            // on 0.
            tPosition.x = -(showButtonCount - 1) * tGrid.cellWidth / 2.0f;
            tGrid.transform.localPosition = tPosition;
        }

        // 标记常规遮罩模式(可点击)及透明度
        mMainController.MainScreenMask.ColliderEnabled = true;
        // Dims the screen to 75% black over 0.3 s behind the popup. Because the collider was
        // enabled on the previous line, taps on the mask reach OnPopupOutsideClicked.
        mMainController.ScreenFadeMask(new UnityEngine.Color(0.0f, 0.0f, 0.0f, 0.75f), 0.3f);

        #endregion
        #region 弹出界面播放弹出动画

        // 播放弹出动画
        mPreviewPopupIsShowing = true;
        // The flag is raised before Appear so that input arriving during the appear animation is
        // already accepted.
        mPreviewPopup.Appear();
        // 等待弹出框动画播放完毕
        while (mPreviewPopupIsShowing)
        {
            // Only OnPreviewPopupDisappeared, or isAppear through OnGUI, clears the flag. The
            // coroutine therefore stays here for as long as the preview is open, including any
            // sharing.
            yield return new UnityEngine.WaitForEndOfFrame();
        }

        #endregion

        #region 弹出框归位动画完成，恢复正常状态并释放各类资源

        // 卸载事件处理类
        mMainController.MainScreenMask.onMaskClicked -= OnPopupOutsideClicked;
        // Unhooks everything in the same set that was hooked above. The buttons array captured
        // earlier is reused, so even buttons that were deactivated are unhooked harmlessly.
        mPreviewPopup.onUIAppeared -= OnPreviewPopupAppeared;
        mPreviewPopup.onUIDisappeared -= OnPreviewPopupDisappeared;
        foreach (var button in buttons)
        {
            button.onWidgetClicked -= OnPreviewPopupButtonClicked;
            button.onWidgetPressed -= OnPreviewPopupButtonPressed;
        }

        // 弹出界面整体销毁
        UnityEngine.GameObject.Destroy(previewPopupObj);
        // Releases the controller-wide popup lock claimed before the preview opened, which lets
        // any waiting popup proceed.
        mMainController.ScreenPopupIsShowing = false;
        // 释放截屏预览图资源(已经保存到文件中了)
        UnityEngine.GameObject.Destroy(screenshot);
        
        // 调用返回界面
        if(onScreenshotProcessFinished != null)
        {
           // Invoked before this GameObject is destroyed, so the callback still runs while the
           // component exists.
           onScreenshotProcessFinished();
        }

        // 截屏组件对象销毁
        UnityEngine.GameObject.Destroy(gameObject);

        #endregion
    }

    private IEnumerator CaptureScreenWP8(UnityEngine.Camera pCamera, int pWidth, int pHeight)
    {
        UnityEngine.Application.CaptureScreenshot(UnityEngine.Application.temporaryCachePath + "/tempScreenshot.png");
        UnityEngine.Texture2D screenshotTexture = new UnityEngine.Texture2D(pWidth, pHeight, UnityEngine.TextureFormat.RGB24, false);

        UnityEngine.WWW www = new UnityEngine.WWW("file://" + UnityEngine.Application.temporaryCachePath + "/tempScreenshot.png");
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            screenshotTexture = www.texture;
        }
        #region import watermark

        UnityEngine.Texture2D watermarkTexture = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<UnityEngine.Texture2D>(Localization.Get(watermarkTextureName));
        // make sure watermark image will not bigger than half size of screen capture
        if (watermarkTexture != null && watermarkTexture.width * 2 <= screenshotTexture.width
            && watermarkTexture.height * 2 <= screenshotTexture.height)
        {
            int tWatermarkWidth = watermarkTexture.width;
            int tWatermarkHeight = watermarkTexture.height;
            int tCaptureX = screenshotTexture.width - tWatermarkWidth - screenshotTexture.width / 64;
            int tCaptureY = screenshotTexture.height / 64;

            UnityEngine.Color[] tWatermarkColors = watermarkTexture.GetPixels(0, 0, tWatermarkWidth, tWatermarkHeight);
            UnityEngine.Color[] tCaptureColors = screenshotTexture.GetPixels(tCaptureX, tCaptureY, tWatermarkWidth, tWatermarkHeight);
            for (int i = 0; i < tWatermarkColors.Length; ++i)
            {
                // set water color by alpha
                float tAlpha = tWatermarkColors[i].a;
                float tBackgroundAlpha = 1.0f - tAlpha;
                tCaptureColors[i].r = tWatermarkColors[i].r * tAlpha + tCaptureColors[i].r * tBackgroundAlpha;
                tCaptureColors[i].g = tWatermarkColors[i].g * tAlpha + tCaptureColors[i].g * tBackgroundAlpha;
                tCaptureColors[i].b = tWatermarkColors[i].b * tAlpha + tCaptureColors[i].b * tBackgroundAlpha;
                tCaptureColors[i].a = tAlpha + tCaptureColors[i].a * tBackgroundAlpha;
            }

            screenshotTexture.SetPixels(tCaptureX, tCaptureY, tWatermarkWidth, tWatermarkHeight, tCaptureColors);
        }

        UnityEngine.Resources.UnloadAsset(watermarkTexture);
        screenshotTexture.Apply();

        #endregion
    }

    // 截取屏幕
    private UnityEngine.Texture2D CaptureScreen(UnityEngine.Camera pCamera, int pWidth, int pHeight)
    {
        #region 截取屏幕
        // Uses RGB24 without mipmaps. The texture has no alpha channel, so in the blend below the
        // watermark's alpha only weights the colours.
        UnityEngine.Texture2D screenshotTexture = new UnityEngine.Texture2D(pWidth, pHeight, UnityEngine.TextureFormat.RGB24, false);
        // The 24-bit depth buffer lets the camera render with depth testing into the offscreen
        // target.
        UnityEngine.RenderTexture renderTexture = new UnityEngine.RenderTexture(pWidth, pHeight, 24);
        // 获取相机图像朝向
        pCamera.targetTexture = renderTexture;
        // Render draws this one camera once into the render texture. Only its view is captured,
        // not other cameras or OnGUI, so the flash never appears in the image.
        pCamera.Render();
        
        // 保存到纹理中
        UnityEngine.RenderTexture.active = renderTexture;
        // 复制像素信息
        screenshotTexture.ReadPixels(new UnityEngine.Rect(0, 0, pWidth, pHeight), 0, 0);

        // Release camera, and restore active RenderTexture
        pCamera.targetTexture = null;
        // Clearing targetTexture returns the camera to screen output. The render texture is
        // created for each capture, so it is released and destroyed here.
        UnityEngine.RenderTexture.active = null;
        renderTexture.Release();
        UnityEngine.GameObject.Destroy(renderTexture);

        #endregion
        #region attach watermark
        // The resource name is localized first and then loaded with a device-matched lookup. A
        // null result skips the blend.
        UnityEngine.Texture2D watermarkTexture = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<UnityEngine.Texture2D>(Localization.Get(watermarkTextureName));
        // make sure watermark image will not bigger than half size of screen capture
        if (watermarkTexture != null && watermarkTexture.width * 2 <= screenshotTexture.width 
            && watermarkTexture.height * 2 <= screenshotTexture.height)
        {
            // Reached only when the watermark is at most half the capture on each axis. For
            // example, a 200x80 mark on a 960x540 capture passes.
            int tWatermarkWidth = watermarkTexture.width;
            int tWatermarkHeight = watermarkTexture.height;
            // Places the mark bottom-right with a margin of width/64 on the right and height/64
            // from the bottom, because texture row 0 is the bottom row. For 960x540 with a 200x80
            // mark, x = 960-200-15 = 745 and y = 540/64 = 8.
            int tCaptureX = screenshotTexture.width - tWatermarkWidth- screenshotTexture.width / 64;
            int tCaptureY = screenshotTexture.height / 64;

            UnityEngine.Color[] tWatermarkColors = watermarkTexture.GetPixels(0, 0, tWatermarkWidth, tWatermarkHeight);
            UnityEngine.Color[] tCaptureColors = screenshotTexture.GetPixels(tCaptureX, tCaptureY, tWatermarkWidth, tWatermarkHeight);
            // Alpha-over blend per pixel: out = mark*a + capture*(1-a). Both GetPixels blocks have
            // the same size and row order, so index i is the same pixel in each. For example, a =
            // 0.5, mark r = 1 and capture r = 0.2 give 0.6.
            for (int i = 0; i < tWatermarkColors.Length; ++i)
            {
                // set water color by alpha
                float tAlpha = tWatermarkColors[i].a;
                float tBackgroundAlpha = 1.0f - tAlpha;
                tCaptureColors[i].r = tWatermarkColors[i].r * tAlpha + tCaptureColors[i].r * tBackgroundAlpha;
                tCaptureColors[i].g = tWatermarkColors[i].g * tAlpha + tCaptureColors[i].g * tBackgroundAlpha;
                tCaptureColors[i].b = tWatermarkColors[i].b * tAlpha + tCaptureColors[i].b * tBackgroundAlpha;
                tCaptureColors[i].a = tAlpha + tCaptureColors[i].a * tBackgroundAlpha;
            }

            screenshotTexture.SetPixels(tCaptureX, tCaptureY, tWatermarkWidth, tWatermarkHeight, tCaptureColors);
        }

        UnityEngine.Resources.UnloadAsset(watermarkTexture);
        // Apply uploads the pixels from ReadPixels and the blend to the GPU so the preview popup
        // shows them. EncodeToPNG in the caller reads the CPU copy.
        screenshotTexture.Apply();
        #endregion
        return screenshotTexture;
    }

    #region 预览图分享处理

    // 无需监听的预览弹出框弹出
    private void OnPreviewPopupAppeared(TallenorUITransitionPlayer pPanel)
    {
        
    }

    // 弹出框消失动画完成后，需要发送广播，令分享模块调起以图片形式分享给指定目标
    private void OnPreviewPopupDisappeared(TallenorUITransitionPlayer pPanel)
    {
        // 此时先保存图片到相册中，再处理是否分享至Facebook或是Sina微博
        if (IsSaveToAlbum)
        {
            // The album save runs only after the disappear animation and before the flag clears,
            // so the coroutine cannot destroy this component first.
            SavePhoto(mMainController.ScreenshotPath);
        }
        // Releases the wait loop in CaptureScreenshot, which then tears everything down.
        mPreviewPopupIsShowing = false;
    }

    /// <summary>
    /// 预览界面的分享按钮绑定(Action触发事件),进入PluginManager进行下一步处理
    /// </summary>
    /// <param name="pItem">P item.</param>
    private void OnPreviewPopupButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem)
    {
        if (!mPreviewPopupIsShowing) { return; }
        if (mContentIsShareing) { return; };
        GameUISpriteIDButton tUIButton = (GameUISpriteIDButton)pItem;
        // The close button behaves exactly like tapping outside the popup, including its guards.
        if (tUIButton.buttonId == GameButtonId.Share_Closed)
        {
            OnPopupOutsideClicked();
            return;
        }
        // Runs as a coroutine so that mContentIsShareing stays set while the plugin manager waits
        // on the parental gate and the share result.
        StartCoroutine(ShareContentByButton(tUIButton.buttonId));

    }

    private void OnPreviewPopupButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown)
    {
        if (!mPreviewPopupIsShowing) { return; }
        if (mContentIsShareing) { return; };

        // Pressed state reaches the widget only while input is accepted, so buttons do not look
        // pressed during a share or after closing.
        pItem.Pressed = pIsDown;
    }

    // 点击弹出界面外空白区域的，隐藏问题
    private void OnPopupOutsideClicked()
    {
        if (!mPreviewPopupIsShowing) { return; }
        if (mContentIsShareing) { return; };

        // 弹出框消失(含播放归位动画)
        mPreviewPopup.Disappear();

        // 设置常规透明遮罩(不可点击)，遮罩换颜色时会有一个渐变效果
        mMainController.MainScreenMask.ColliderEnabled = false;
        // Disabling the collider first stops further outside taps while the popup plays its
        // disappear animation. The mask then fades back to clear over 0.3 s.
        mMainController.ScreenFadeMask(UnityEngine.Color.clear, 0.3f);
    }

    // 根据分享选择进行分享请求
    private IEnumerator ShareContentByButton(GameButtonId pButtonId)
    {
        // Cleared after the switch whichever branch runs. A button id not listed here does nothing
        // and releases the flag at once.
        mContentIsShareing = true;
        switch (pButtonId)
        {
            // 不需要家长验证的操作
            case GameButtonId.Share_PhotoAlbum:
                {
                    // 保存图片到相册
                    SavePhoto(mMainController.ScreenshotPath);
                }
                break;
            
            // 需要家长验证的操作
            case GameButtonId.Share_Mail:
            case GameButtonId.Share_Contest:
            case GameButtonId.Share_Facebook:
            case GameButtonId.Share_SinaWeibo:
                {
                    // Waiting on the nested coroutine keeps mContentIsShareing set through the
                    // gate and the share call.
                    yield return StartCoroutine(VerifyParentalGateAndShareContentByButton(pButtonId));
                }
                break;

            // 系统给出选择菜单的操作

            // 点击后直接发送请求调用android自带的分享
            case GameButtonId.Share_Btn:
                {
                    TTUSingleton<ShareManager>.Instance.ShareScreenShot(mMainController.ScreenshotPath, "subject", "text", "choose share method");
                }
                break;
        }
        mContentIsShareing = false;
    }

    // 家长验证通过后，再调起邮件/Facebook/SinaWeibo分享模块
    private IEnumerator VerifyParentalGateAndShareContentByButton(GameButtonId pButtonId)
    {
        // If the gate is disabled, the share proceeds at once. Otherwise the callback writes the
        // result, and a rejected gate ends the coroutine without sharing.
        bool isVerifyed = !GamePluginManager.ShareManager.IsParentalGateEnabled;
        if (!isVerifyed)
        {
            yield return StartCoroutine(GamePluginManager.ShareManager.ShowParentalGate(
                (bool pIsverified) =>
                {
                    isVerifyed = pIsverified;
                }
                ));
        }
        if (isVerifyed)
        {
            string tShareContent = null;
            switch (pButtonId)
            {
                case GameButtonId.Share_Mail:
                    {
                        tShareContent = Localization.Get("txt_share_mail_content");
                        // The mail body is the localized text, a space, the app hyperlink and an
                        // HTML line break. The body is empty when the localized text is null or
                        // empty.
                        yield return StartCoroutine(mPluginManager.ShareContentByMail(mMainController.ScreenshotPath,
                                                                                       Localization.Get("txt_share_mail_title"),
                                                                                       string.IsNullOrEmpty(tShareContent) ? string.Empty : tShareContent + " " + mPluginManager.AppHyperlink + "<br>",
                                                                                       true));
                    }
                    break;
                case GameButtonId.Share_Contest:
                    {
                        tShareContent = Localization.Get("txt_share_contest_content");
                        // Unlike plain mail, no link is appended, and the mail goes to a localized
                        // recipient address.
                        yield return StartCoroutine(mPluginManager.ShareContentByMail(mMainController.ScreenshotPath,
                                                                                       Localization.Get("txt_share_contest_title"),
                                                                                       string.IsNullOrEmpty(tShareContent) ? string.Empty : tShareContent,
                                                                                       true,
                                                                                       Localization.Get("txt_share_contest_toaddress")));
                    }
                    break;
                case GameButtonId.Share_Facebook:
                    {
                        tShareContent = Localization.Get("txt_share_facebook_content");
                        // Facebook and Sina Weibo append the plain AppLink rather than the mail's
                        // AppHyperlink.
                        yield return StartCoroutine(mPluginManager.ShareContentByFacebook(mMainController.ScreenshotPath,
                                                                                            Localization.Get("txt_share_facebook_title"),
                                                                                            string.IsNullOrEmpty(tShareContent) ? string.Empty : tShareContent + " " + mPluginManager.AppLink));
                    }
                    break;
                case GameButtonId.Share_SinaWeibo:
                    {
                        tShareContent = Localization.Get("txt_share_sinaweibo_content");
                        yield return StartCoroutine(mPluginManager.ShareContentBySinaWeibo(mMainController.ScreenshotPath,
                                                                                            Localization.Get("txt_share_sinaweibo_title"),
                                                                                            string.IsNullOrEmpty(tShareContent) ? string.Empty : tShareContent + " " + mPluginManager.AppLink));
                    }
                    break;
                default:
                    {
                    }
                    break;
            }
        }
    }
    #endregion

    /// <summary>
    /// 前端业务层输入back指令(Android返回键)时，PluginManager.ShareManager相应处理
    /// </summary>
    public void ProcessBackEvent()
    {
        // 正在分享时(含家长验证及等待分享结果的中间状态)，取消分享处理过程
        if (mContentIsShareing)
        {
            // Cancels through the plugin manager while a share is running. mContentIsShareing
            // itself is cleared only when ShareContentByButton finishes.
            mPluginManager.ShareContentCancelledByUser();
        }
        else
        {
            // Otherwise closes the popup, subject to the same guards as an outside tap.
            OnPopupOutsideClicked();
        }
    }

    /// <summary>
    /// 过一会提示保存成功
    /// </summary>
    private IEnumerator SavePhotoTip()
    {
        // After 1.5 s, isAppear makes OnGUI clear mPreviewPopupIsShowing, which releases the wait
        // loop in CaptureScreenshot.
        yield return new UnityEngine.WaitForSeconds(1.5f);
        isAppear = true;
    }

    /// <summary>
    /// 保存图片到系统相册
    /// </summary>
    /// <param name="photoPath">Photo path.</param>
    private void SavePhoto(string photoPath)
    {
        UnityEngine.Debug.Log("注 GameScreenshotCapture->SavePhoto, photoPath:" + photoPath);

        if (photoPath.Length > -1)
        {
            StartCoroutine(SavePhotoByAndroid(photoPath));
            return;
        }
        // Saves through the share manager only when both storage permissions are already held.
        // Otherwise it asks for them, and LateUpdate performs the save after a grant.
        if (AndroidPermissionsWrapper.Instance.CheckSelfPermission("android.permission.READ_EXTERNAL_STORAGE") &&
            AndroidPermissionsWrapper.Instance.CheckSelfPermission("android.permission.WRITE_EXTERNAL_STORAGE"))
        {
            StartCoroutine(GamePluginManager.ShareManager.PhotoAlbumSaveImage(photoPath));
        }
        else
        {
            RequestCameraPermissions();
        }
    }

    /// <summary>
    /// 检测权限
    /// </summary>
    private void RequestCameraPermissions()
    {
        // Subscribes before requesting so the result cannot be missed. The handler unsubscribes
        // itself on the first result.
        AndroidPermissionsWrapper.Instance.OnRequestPermissionsResultEvent += HandlePermissionRequest;
        AndroidPermissionsWrapper.Instance.RequestPermissions(new string[] { "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE" });
    }

    /// <summary>
    /// 权限回调事件
    /// </summary>
    /// <param name="permissions">Permissions.</param>
    /// <param name="isGranted">Is granted.</param>
    private bool _savePhotoOnNextUpdate = false;
    private void HandlePermissionRequest(string[] permissions, bool[] isGranted)
    {
        AndroidPermissionsWrapper.Instance.OnRequestPermissionsResultEvent -= HandlePermissionRequest;

        // Both permissions must be granted. If either is denied, nothing is saved and nothing
        // retries.
        if (WasPermissionGranted("android.permission.READ_EXTERNAL_STORAGE", permissions, isGranted) &&
            WasPermissionGranted("android.permission.WRITE_EXTERNAL_STORAGE", permissions, isGranted))
        {
            lock (this) { _savePhotoOnNextUpdate = true; }
        }
    }

    /// <summary>
    /// 相机权限处理
    /// </summary>
    private void LateUpdate()
    {
        bool tryToSavePhoto = false;
        lock (this)
        {
            // Reads and clears the flag under the same lock the permission callback uses, so one
            // grant starts exactly one save, and the save coroutine is only started from here.
            tryToSavePhoto = _savePhotoOnNextUpdate;
            _savePhotoOnNextUpdate = false;
        }
        if (tryToSavePhoto)
        {
            StartCoroutine(GamePluginManager.ShareManager.PhotoAlbumSaveImage(mMainController.ScreenshotPath));
        }
    }

    /// <summary>
    /// 一个权限
    /// </summary>
    /// <returns><c>true</c>, if permission granted was wased, <c>false</c> otherwise.</returns>
    /// <param name="permission">Permission.</param>
    /// <param name="permissions">Permissions.</param>
    /// <param name="isGranted">Is granted.</param>
    private bool WasPermissionGranted(string permission, string[] permissions, bool[] isGranted)
    {
        // Returns the grant for the first matching name, and a permission absent from the result
        // counts as denied. isGranted must be at least as long as permissions.
        for (int i = 0; i < permissions.Length; i++)
        {
            if (permissions[i] == permission)
            {
                return isGranted[i];
            }
        }
        return false;
    }

    /// <summary>
    /// android调起相册的处理
    /// </summary>
    /// <returns>The photo album.</returns>
    /// <param name="photoPath">Photo path.</param>
    private IEnumerator SavePhotoByAndroid(string photoPath)
    {
        // Calls the static getHelper on the Java class, then savePhoto on the returned object. The
        // call is synchronous, so the coroutine ends without yielding a frame.
        UnityEngine.AndroidJavaObject jo = new UnityEngine.AndroidJavaClass("com.jalvivex.mhszd.UnityHelper");
        jo.CallStatic<UnityEngine.AndroidJavaObject>("getHelper").Call("savePhoto", photoPath);
        yield break;
    }

}
