/*
 * Runs the photo scene: it shows the dressed character over a background that is either a
 * preloaded image or a live camera feed, lets the player move, scale and turn the character or
 * scroll the background with gestures, and captures screenshots. Setting MainController caches the
 * character transforms that Init, InitContent and the gesture handlers read later. A mode change
 * runs as a coroutine that sets the background controller to ModeSwitch, rotates the old
 * background out and the new one in, then sets ImageMode or CameraMode. While the mode is Non or
 * ModeSwitch, SceneIsIdling is false, so both scene and UI touch are refused. A camera permission
 * result arrives through a callback that sets a locked flag, and LateUpdate turns that flag into
 * the camera-mode coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RenreRia.SceneManagement;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;

public class GamePhotoSceneManager : GameSceneManagerBase
{
    private GamePluginManager mPluginManager;
    private GameData mData;
    private GamePhotoSceneBgController mBackgroundController;
    private Transform mCharacterRootTrans;

    private Transform mCharacterTrans;
    private TallenorRoleIdleAnimationPlayer mCharacterIdleAnimPlayer;
    
    /// <summary>
    /// Chooses which effect the Common_Effect button shows next. PlayStart sets it true and each
    /// press flips it, so presses alternate between the suit effect and the dressed effect.
    /// </summary>
    private bool mIsDressedEffectIsShowed;
    
    private GameObject mMoveBackgroundTips;
    /// <summary>
    /// Value read from the moveBackgroundTip preference; 1 means the player has already dragged the
    /// background and the tip stays hidden.
    /// </summary>
    private int mMoveBackgroundFlags;
    public Shader backCameraShader;
    public Shader frontCameraShader;

    /// <summary>
    /// Local position and scale recorded by RecordInitSceneInfos and written back by
    /// ResumeInitSceneInfos, which undoes the moves and scales made by drag and pinch gestures.
    /// </summary>
    private Vector3 mCharacterRootOriginPos;
    private Vector3 mCharacterRootOriginScale;
    
    /// <summary>
    /// Non-null while a screenshot capture object exists; a second Shoot press is ignored until
    /// OnScreenshotProcessFinished sets it back to null.
    /// </summary>
    private GameScreenshotCapture mGameScreenshotCapture;
    /// <summary>
    /// True from a successful Shoot press until the capture finishes; it blocks scene and UI touch
    /// and routes the back event to the capture object.
    /// </summary>
    private bool mScreenshotIsProcessing;
    
    /// <summary>
    /// Shared by the drag and pinch handlers, whose meaning changes per gesture: for a character
    /// drag or pinch they hold an anchor point and its offset from the character root, and for a
    /// background drag they hold the previous touch point in background-local space and the step
    /// since then.
    /// </summary>
    protected Vector3 mHitPointPos;
    protected Vector3 mHitPointOffset;
    /// <summary>
    /// Decided when a drag starts, from whether the touch picked the character root; the drag's
    /// return value and the swipe handler both read it.
    /// </summary>
    protected bool mIsDragCharacter;
    
    private GameUISpriteIDButton mImageAlbumButton;
    private GameUISpriteIDButton mCameraSwitchButton;
    private GameUISwitchSpriteIDButton mModeSwitchButton;
    
    private TallenorDressController mDressController;
    
    /// <summary>
    /// Tween on the focus effect object found by tag. A tap moves the object to the tapped point
    /// and plays the tween, and OnFocusEffectFinished rewinds and hides it.
    /// </summary>
    private TweenScale mFocusEffectTweenScale;
    
    private GameObject photoSceneEffect;
    private ParticleSystem mPhotoSceneEffect;
    
    /// <summary>
    /// Name of the Resources prefab instantiated when Common_Shoot is pressed.
    /// </summary>
    public string screenshotCaptureObjectPrefabName = "common_screenshot_capture";
    
    // method: set the info to controller
    public override ITallenorSceneManagerController MainController
    {
        set
        {
            // The base setter runs first because the fields below are read from
            // mGameMainController. Init and InitContent use the cached transforms and idle player
            // without null checks, so they depend on this setter having run with a non-null
            // controller.
            base.MainController = value;
            
            if (mGameMainController != null){
                mCharacterRootTrans = mGameMainController.SceneCharacterRootTrans;
                mCharacterTrans = mGameMainController.SceneCharacterTrans;
                mCharacterIdleAnimPlayer = mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
            }
        }
    }
    
    // method: init
    protected override void Init()
    {
        base.Init();
        
        mPluginManager = GamePluginManager.ShareManager;
        mData = GameData.SharedData;        
        
        mDressController = TallenorDressController.SharedController;
        
        // init background - controller
        if (mBackgroundController == null){
            // The background controller is looked up once on this GameObject and handed the
            // prefab, background root and both shaders it needs to build image and camera
            // backgrounds.
            mBackgroundController = GetComponent<GamePhotoSceneBgController>();
            
            if (mBackgroundController != null){
                mBackgroundController.sceneBackgroundObjectPrefab = sceneBackgroundObjectPrefab;
                mBackgroundController.mBackgroundRootTrans = mBackgroundRootTrans;
                mBackgroundController.backCameraShader = backCameraShader;
                mBackgroundController.frontCameraShader = frontCameraShader;
            }
        }
        
        // Starting in Non keeps SceneIsIdling false, so touch stays refused until
        // SwitchToImageMode finishes and sets ImageMode.
        mBackgroundController.CurrBackgroundMode = GamePhotoSceneBgController.BackgroundMode.Non;
        mBackgroundController.InitFirstImageBackground();
        
        // Clears any turn left on the character object by earlier two-finger drags, which rotate
        // this same transform.
        mCharacterIdleAnimPlayer.gameObject.transform.localRotation = Quaternion.identity;
    }
    
    protected override void InitBackground()
    {
        base.InitBackground();
        
        // Because the mode switch is a coroutine, CleanBackground stops it with StopAllCoroutines
        // if the scene is torn down while a switch is still running.
        StartCoroutine(SwitchToImageMode());
    }
    
    protected override void CleanBackground()
    {
        // Running mode-switch and camera coroutines are stopped before the backgrounds they
        // animate are cleaned, so they don't keep working on destroyed backgrounds.
        StopAllCoroutines();
        
        mBackgroundController.CleanImageBackground();
        mBackgroundController.CleanCameraBackground();
        
        base.CleanBackground();
    }
    
    // method: init scene element flags
    protected override void InitSceneElementTypes()
    {
        base.InitSceneElementTypes();
        
        // The bitwise OR keeps whatever flags the base set and adds UI, content and background.
        mOwnedSceneElementTypes |= SceneElementType.UI | SceneElementType.Content | SceneElementType.Background;
    }

    // method: init content 
    protected override void InitContent()
    {
        base.InitContent();
        
        mCharacterRootTrans.gameObject.SetActive(true);
        mCharacterTrans.gameObject.SetActive(true);
        
        // Refreshes the dressed style items before the character is posed.
        mDressController.UpdateStyleItems(true, true, true);
        
        // The dressing idle animation is stopped, then UpdateIdleAnimation loads the photo pose
        // data into the idle player and enables it.
        mDressController.StopCharacterIdleAnimation(false);
        UpdateIdleAnimation();
        
        if(mCharacterRootTrans!=null)
        {
            // Fixed photo pose: the root is slightly offset and turned, scaled to 1.2 on every
            // axis, and the character is tilted 8 degrees about X.
            mCharacterRootTrans.transform.position=new Vector3(0.09f,-0.125f,0.0f);
            mCharacterRootTrans.transform.eulerAngles=new Vector3(0.0f,-3.42f,0.0f);
            mCharacterRootTrans.transform.localScale=new Vector3(1.2f,1.2f,1.2f);
            mCharacterTrans.transform.localEulerAngles=new Vector3(8.0f,0,0);
        }
        
        // The particle effect is found by tag and stopped, so it stays idle until the Photo_Effect
        // button runs photoSceneEffectController.
        photoSceneEffect = GameObject.FindWithTag("Scene_Character_ParticleEffect");
        mPhotoSceneEffect = photoSceneEffect.GetComponent<ParticleSystem>();
        mPhotoSceneEffect.Stop();
    }
    
    protected override void CleanContent()
    {
        if (mCharacterIdleAnimPlayer != null){
            // Leaves the idle player enabled and the character at zero local rotation when the
            // content is cleaned, undoing the 8 degree tilt and any two-finger turns.
            mCharacterIdleAnimPlayer.enabled = true;
        }
        
        if (mCharacterTrans != null){
            mCharacterTrans.gameObject.SetActive(false);
            mCharacterTrans.transform.localEulerAngles=new Vector3(0.0f,0.0f,0.0f);
        }
        
        if (mCharacterRootTrans != null){
            mCharacterRootTrans.gameObject.SetActive(false);
        }
        
        if (photoSceneEffect != null){
            photoSceneEffect = null;
        }
        
        base.CleanContent();
    }
    
    // method: init ui
    protected override void InitUI()
    {
        base.InitUI();
        
        mUiRootTrans.gameObject.name = "UI Root (2D) - Photo";
        
        // This call only reads the saved preference and hides the tip if it was dismissed before;
        // nothing is written here.
        UpdateMoveBackgroundTips(true, true);
        
        /* button *****/
        {
            // Every sprite button and switch button under the UI root gets this scene's click and
            // press handlers, and InitButtonSettings keeps references to the mode switch, camera
            // switch and album buttons.
            GameUISpriteIDButton[] tButtons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
            foreach (GameUISpriteIDButton tButton in tButtons){
                tButton.onWidgetClicked += OnSpriteButtonClicked;
                tButton.onWidgetPressed += OnSpriteButtonPressed;
                
                InitButtonSettings(tButton);
            }
            
            GameUISwitchSpriteIDButton[] tSwitchButtons = mUiRootTrans.GetComponentsInChildren<GameUISwitchSpriteIDButton>();
            foreach (GameUISwitchSpriteIDButton tButton in tSwitchButtons){
                tButton.onWidgetClicked += OnSwitchSpriteButtonClicked;
                tButton.onWidgetPressed += OnSwitchSpriteButtonPressed;
                
                InitButtonSettings(tButton);
            }
            
            /* prompt: gesture *****/
            mGameMainController.GesturePromptResetIcons(SceneId,
                                                        TallenorGestureType.Drag,
                                                        TallenorGestureType.TwoFingerDrag,
                                                        TallenorGestureType.Pinch);
            
            /* effect ****/
            {
                // The focus effect starts hidden; the tween's onFinished callback hides it again
                // after each tap, and the gesture prompts set just above are marked used as each
                // gesture ends.
                GameObject tEffectGrid = GameObject.FindGameObjectWithTag("Photo_Focus_Effect");
                
                if (tEffectGrid != null){
                    tEffectGrid.SetActive(false);
                    
                    mFocusEffectTweenScale = tEffectGrid.GetComponent<TweenScale>();
                    
                    if (mFocusEffectTweenScale != null){
                        EventDelegate.Add(mFocusEffectTweenScale.onFinished, OnFocusEffectFinished);
                    }
                }
            }
        }
    }
    
    protected override void RecordInitSceneInfos()
    {
        base.RecordInitSceneInfos();
        
        // Stores the root's current local position and scale as the origin that
        // ResumeInitSceneInfos restores.
        mCharacterRootOriginPos = mCharacterRootTrans.localPosition;
        mCharacterRootOriginScale = mCharacterRootTrans.localScale;
    }
    
    protected override void ResumeInitSceneInfos()
    {
        if (mCharacterRootTrans != null){
            mCharacterRootTrans.localPosition = mCharacterRootOriginPos;
            mCharacterRootTrans.localScale = mCharacterRootOriginScale;
        }
        
        base.ResumeInitSceneInfos();
    }
    
    protected override void InitBackgroundDistance()
    {
        base.InitBackgroundDistance();
        
        // Scales down the distance set by the base; for example a base value of 3 becomes 2.
        mBackgroundDistance /= 1.5f;
    }
    
    // method: switch background scene music
    public override void SwitchSceneSound(bool pEnabled)
    {
        base.SwitchSceneSound(pEnabled);
    }
    
    /* other methods */
    protected override void PlayStart()
    {
        base.PlayStart();
        
        GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.PhotoAndStoreScene),
                                                        true);
        // Resets the effect toggle so the first Common_Effect press shows the suit effect.
        mIsDressedEffectIsShowed = true;
    }
    
    protected override void PlayEnd()
    {
        // Setting Non before ending makes SceneIsIdling false, which blocks further touches while
        // the scene exits.
        mBackgroundController.CurrBackgroundMode = GamePhotoSceneBgController.BackgroundMode.Non;
        
        base.PlayEnd();
    }
    
    protected override void PlayUpdate()
    {
        base.PlayUpdate();
        
        mBackgroundController.UpdateCameraBackgroundTextureDirection();
    }

    public override bool ProcessBackEvent()
    {
        // Order of handling: the base gets the event first. During a screenshot the event is
        // swallowed and forwarded to the capture object if one exists. While the mode is Non the
        // event is left unhandled. Otherwise the scene ends and heads to the map.
        if (base.ProcessBackEvent()) return true;
        
        if (mScreenshotIsProcessing){
            if (mGameScreenshotCapture != null){
                mGameScreenshotCapture.ProcessBackEvent();
            }
            
            return true;
        }
        
        if (mBackgroundController.CurrBackgroundMode == GamePhotoSceneBgController.BackgroundMode.Non) return false;
        
        // end
        mGameMainController.WillSwitchNextScene(GameSceneId.Map);
        PlayEnd();
        
        return true;
    }
    /* method: to image mode */
    IEnumerator SwitchToImageMode()
    {
        // Waits until the end of the frame before changing the mode.
        yield return new WaitForEndOfFrame();

        // Read before the mode is overwritten with ModeSwitch, because after that write the
        // starting mode would be lost.
        bool tFromCameraMode = mBackgroundController.CurrBackgroundMode == GamePhotoSceneBgController.BackgroundMode.CameraMode;
        
        Vector3 tEulerAngle = Vector3.zero;
        Vector3 tMiddleEulerAngle = Vector3.zero;
        // The old background rotates from 0 to 90 degrees about X, which turns it edge-on, and is
        // then replaced. The new one rotates from 90 back to 0, so the change looks like a flip.
        tMiddleEulerAngle.x = 90;
        
        mBackgroundController.CurrBackgroundMode = GamePhotoSceneBgController.BackgroundMode.ModeSwitch;
        
        // Hidden because it is shown again only in camera mode, and only when the controller can
        // switch cameras.
        mCameraSwitchButton.gameObject.SetActive(false);
        
        if (tFromCameraMode){
            yield return StartCoroutine(mBackgroundController.RotateBackground(mBackgroundController.CurrCameraBackgroundTrans, 1, tEulerAngle, tMiddleEulerAngle));
            
            mBackgroundController.CleanCameraBackground();
        }
        
        // On the first entry from InitBackground the mode is Non, so no camera background is
        // rotated out and only the image flips in.
        mBackgroundController.InitPreloadedImageBackground();
        
        yield return StartCoroutine(mBackgroundController.RotateBackground(mBackgroundController.CurrImageBackgroundTrans, 1, tMiddleEulerAngle, tEulerAngle));
        
        Debug.Log("注 删除按钮(原本Active=true)");
        mImageAlbumButton.gameObject.SetActive(false);
        
        // ImageMode is set only after both rotations finish, so touch stays blocked during the
        // whole flip; IsOn true marks image mode on the switch button.
        mBackgroundController.CurrBackgroundMode = GamePhotoSceneBgController.BackgroundMode.ImageMode;
        
        mModeSwitchButton.IsOn = true;
    }
    
    // method: switch to camera mode
    void SwitchToCameraMode()
    {
        // check if the permission is granted
        if (AndroidPermissionsWrapper.Instance.CheckSelfPermission("android.permission.CAMERA")){
            // if we have the permission we can switch to the camera mode
            StartCoroutine(SwitchToCameraModeCoroutine());
        }
        else{
            // in the other case we have to request the permission
            RequestCameraPermissions();
        }
        
    }
    
    /// <summary>
    /// Started directly when the camera permission is already granted, or from LateUpdate after a
    /// granted permission callback. If no camera device is available it shows an alert and stops
    /// before changing the mode, so the scene stays in its current mode.
    /// </summary>
    IEnumerator SwitchToCameraModeCoroutine()
    {
        // check if the camera is available on the device
        if (!TallenorPlatformSpecialSettings.CameraDeviceIsAvailable){
            
            yield return StartCoroutine(
                    mPluginManager.AlertViewShow(Localization.Get("txt_prompt_title_info"),
                                                 Localization.Get("txt_prompt_info_camera_not_available"),
                                                 Localization.Get("txt_prompt_button_ok"),
                                                 null,
                                                 null)
                    );
            yield break;
        }
        
        // switch from image to camera mode
        yield return new WaitForEndOfFrame();
        
        // Captured before the ModeSwitch write, for the same reason as in SwitchToImageMode.
        bool tFromImageMode = mBackgroundController.CurrBackgroundMode == GamePhotoSceneBgController.BackgroundMode.ImageMode;
        
        Vector3 tEulerAngle = Vector3.zero;
        Vector3 tMiddleEulerAngle = Vector3.zero;
        tMiddleEulerAngle.x = 90;
        
        mBackgroundController.CurrBackgroundMode = GamePhotoSceneBgController.BackgroundMode.ModeSwitch;
        
        // The album button is hidden for the switch and stays hidden in camera mode.
        mImageAlbumButton.gameObject.SetActive(false);
        
        if (tFromImageMode){
            yield return StartCoroutine(mBackgroundController.RotateBackground(mBackgroundController.CurrImageBackgroundTrans, 1, tEulerAngle, tMiddleEulerAngle));
            
            // The image background is cleaned only after it has rotated edge-on, so the player
            // never sees it vanish.
            mBackgroundController.CleanPreloadedImageBackground();
        }
        
        mBackgroundController.InitCameraBackground();
        
        yield return StartCoroutine(mBackgroundController.SwitchCamera(2, true));
        
        // The camera switch button appears only when the background controller reports that a
        // switch is possible.
        if (mBackgroundController.CanSwitchCamera){
            mCameraSwitchButton.gameObject.SetActive(true);
        }
        
        // CameraMode makes the scene idle again, and IsOn false marks camera mode on the switch
        // button.
        mBackgroundController.CurrBackgroundMode = GamePhotoSceneBgController.BackgroundMode.CameraMode;
        
        mModeSwitchButton.IsOn = false;
    }

    // method: request the required permissions
    void RequestCameraPermissions()
    {
        // The handler is subscribed before the request so the result is not missed. It
        // unsubscribes itself, so each request gets one callback.
        AndroidPermissionsWrapper.Instance.OnRequestPermissionsResultEvent += HandlePermissionRequest;

        AndroidPermissionsWrapper.Instance.RequestPermissions(
            new string[] { "android.permission.CAMERA" }
        );
    }
    
    void HandlePermissionRequest(string[] permissions, bool[] isGranted)
    {
        // Unsubscribing first keeps repeated requests from stacking handlers. A denied result
        // leaves the flag untouched, so the background mode stays as it was.
        AndroidPermissionsWrapper.Instance.OnRequestPermissionsResultEvent -= HandlePermissionRequest;
        
        // check if the callback contains the right permissions
        if (WasPermissionGranted("android.permission.CAMERA", permissions, isGranted))
        {
            // we received the camera permission now we can switch to the camera mode
            // we need to do this in the update method because the permission dialog
            // from android is modal and will destroy this context
            lock(this)
            {
                _switchToCameraModeOnNextUpdate = true;
            }
        }
    }
    
    /// <summary>
    /// Written by the permission callback and read and cleared by LateUpdate under the same lock,
    /// so one grant starts one camera switch.
    /// </summary>
    private bool _switchToCameraModeOnNextUpdate;
    private void LateUpdate()
    {
        bool switchToCameraMode = false;
        lock(this) // we need to do this because the callback runs on a android thread and we modify a variable
        {
            // The flag is copied and cleared together inside the lock, so a grant that arrives
            // after the copy waits for the next LateUpdate instead of being lost.
            switchToCameraMode = _switchToCameraModeOnNextUpdate;
            _switchToCameraModeOnNextUpdate = false;
        }

        // switch to the camera mode(if we could down the permission request we should have the right permissions here)
        if (switchToCameraMode)
        {
            StartCoroutine(SwitchToCameraModeCoroutine());
        }
    }

    // helper method to check the boolean flag of the permission request result for a certain permission 
    // more comfortably
    bool WasPermissionGranted(string permission, string[] permissions, bool[] isGranted)
    {
        // Walks the two parallel arrays and returns the granted flag at the index of the first
        // name that matches; if no name matches, the result is false.
        for(int i = 0; i < permissions.Length; i++)
        {
            if (permissions[i] == permission)
            {
                return isGranted[i];
            }
        }
        
        // not found -> not granted
        return false;
    }
    /// <summary>
    /// With bInit true it reads the moveBackgroundTip preference and hides the tip when the value
    /// is 1. Otherwise it stores 0 when showing and 1 when hiding, saves the record and sets the
    /// tip's visibility. The background drag end calls it with false and false, so after the first
    /// background drag the tip is hidden and stays hidden on later visits.
    /// </summary>
    void UpdateMoveBackgroundTips(bool bInit, bool bActive = true)
    {
        if (mMoveBackgroundTips == null){
            mMoveBackgroundTips = GameObject.FindWithTag("Tips_MoveBackground");
        }
        
        // With no tagged tip object there is nothing to do; because the cache is still null, the
        // lookup is tried again on the next call.
        if (mMoveBackgroundTips == null) return;
        
        if (bInit){
            mMoveBackgroundFlags = PlayerPrefs.GetInt("moveBackgroundTip");
            
            if (mMoveBackgroundFlags == 1){
                mMoveBackgroundTips.SetActive(false);
            }
        }
        else{
            PlayerPrefs.SetInt("moveBackgroundTip", (bActive) ? 0 : 1);
            mData.SaveRecord();
        
            mMoveBackgroundTips.SetActive(bActive);
        }
    }
    
    // method: init gesture types
    protected override void InitSceneGestureTypes()
    {
        base.InitSceneGestureTypes();
        
        // Adds Down, tap, swipe, drag, pinch and two-finger drag to the gestures the base already
        // allows.
        mValidGestureTypes |= TallenorGestureType.Down;
        mValidGestureTypes |= TallenorGestureType.Tap | TallenorGestureType.Swipe | TallenorGestureType.Drag | TallenorGestureType.Pinch | TallenorGestureType.TwoFingerDrag;
    }
    
    // method: init gesture maps
    protected override void InitSceneGestureMaps()
    {
        base.InitSceneGestureMaps();
        
        mInferiorityGestureMaps.Add(TallenorGestureType.Pinch, new TallenorGestureType[]{TallenorGestureType.TwoFingerDrag});
        mInferiorityGestureMaps.Add(TallenorGestureType.Swipe, new TallenorGestureType[]{TallenorGestureType.Drag});
    }
    
    protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture)
    {
        if (base.ProcessSceneTapAfterBase(pTapGesture)) return true;
        
        // Every tap the base leaves unhandled is consumed here. The focus effect is moved to the
        // tap position through the camera that renders its own layer, then played.
        if (mFocusEffectTweenScale != null){
            Camera tCamera = NGUITools.FindCameraForLayer(mFocusEffectTweenScale.gameObject.layer);
            
            if (tCamera != null){
                mFocusEffectTweenScale.gameObject.transform.position = tCamera.ScreenToWorldPoint(pTapGesture.Position);
            }
            
            mFocusEffectTweenScale.gameObject.SetActive(true);
            mFocusEffectTweenScale.PlayForward();
        }
        
        return true;
    }
    // method: process drag gesture
    protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture)
    {
        if (base.ProcessSceneDragAfterBase(pDragGesture)) return true;
        
        switch (pDragGesture.Phase)
        {
            case ContinuousGesturePhase.Started:
            {
                // What the drag starts on decides the mode for the whole drag: the character root
                // moves the character, and anything else scrolls the background.
                GameObject tPickedGameObject = TallenorGlobalDefs.PickObject(mMainCamera, pDragGesture.Position, mMainCamera.cullingMask);
                mIsDragCharacter = tPickedGameObject == mCharacterRootTrans.gameObject;
                
                if (mIsDragCharacter){
                    // The offset from the root to the touch point on the content plane is
                    // subtracted during updates, so the grabbed point stays under the finger. For
                    // example, a touch at x 1.0 with the root at 0.8 gives an offset of 0.2, and
                    // moving the touch to 1.5 puts the root at 1.3.
                    mHitPointPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mContentRootTrans.position.z);
                    mHitPointOffset = mHitPointPos - mCharacterRootTrans.position;
                }
                else{
                    mBackgroundController.OnGestureStartDrag();
                    
                    // Background drags track the touch in background-local space, with z flattened
                    // to 0.
                    mHitPointPos = mBackgroundRootTrans.InverseTransformPoint(TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mBackgroundRootTrans.position.z));
                    mHitPointPos.z = 0;
                }
            }
            break;
            
            case ContinuousGesturePhase.Updated:
            {
                if (mIsDragCharacter){
                    // position
                    mCharacterRootTrans.position = TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mContentRootTrans.position.z) - mHitPointOffset;
                }
                else{
                    // Each update measures the step since the previous touch, not since the drag
                    // started.
                    Vector3 tHitPoint = mBackgroundRootTrans.InverseTransformPoint(TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mBackgroundRootTrans.position.z));
                    tHitPoint.z = 0;
                    
                    // y is pinned to the previous value, so only horizontal motion reaches
                    // OnGestureDraging. For example, a previous local x of 2.0 and a new one of
                    // 2.3 send an offset of (0.3, 0, 0).
                    tHitPoint.y = mHitPointPos.y;
                    
                    mHitPointOffset = tHitPoint - mHitPointPos;
                    mHitPointPos = tHitPoint;
                    
                    mBackgroundController.OnGestureDraging(mHitPointOffset);
                }
            }
            break;
                
            case ContinuousGesturePhase.Ended:
            {
                if (mIsDragCharacter){
                    mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Drag);
                }
                else{
                    mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Drag);
                    mBackgroundController.OnGestureEndDrag();
                    
                    // Ending a background drag saves the tip as dismissed and hides it.
                    UpdateMoveBackgroundTips(false, false);
                }
            }
            break;
        }
        
        // Once the base declines, the result is true for a character drag and false for a
        // background drag.
        return mIsDragCharacter;
    }
    
    // method: process pinch gesture
    protected override bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture)
    {
        if (base.ProcessScenePinchAfterBase(pPinchGesture)) return true;
        
        switch (pPinchGesture.Phase)
        {
            case ContinuousGesturePhase.Started:
            {
                // The anchor lies on the character's depth plane, with x taken from the content
                // root. The offset stored from the root is what keeps this point fixed while
                // scaling.
                mHitPointPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pPinchGesture.Position, mCharacterRootTrans.position.z);
                mHitPointPos.x = mContentRootTrans.position.x;
                
                mHitPointOffset = mHitPointPos - mCharacterRootTrans.position;
            }
            break;
            
            case ContinuousGesturePhase.Updated:
            {
                // content
                Vector3 tContentRootScale = mCharacterRootTrans.localScale;
                // The new scale is the current x scale times (1 + delta × 0.008), clamped between
                // 0.5 and SceneContentScaleMaxRatio. For example, a scale of 1.2 with a delta of
                // 50 gives 1.2 × 1.4 = 1.68 if that is under the maximum. Only x is read because
                // the root is always set to a uniform scale.
                float tScale = Mathf.Clamp(tContentRootScale.x * (1f + pPinchGesture.Delta * 0.008f), 0.5f, mGameMainController.SceneContentScaleMaxRatio);
                
                // holded bottom left
                mHitPointOffset *= tScale / mCharacterRootTrans.localScale.x;
                mCharacterRootTrans.localScale = Vector3.one * tScale;
                
                // The offset was multiplied by the same ratio before the scale changed, so placing
                // the root at anchor minus offset keeps the anchor fixed. For example, a ratio of
                // 1.4 turns an offset of 0.5 into 0.7.
                mCharacterRootTrans.position = mHitPointPos - mHitPointOffset;
            }
            break;
            
            case ContinuousGesturePhase.Ended:
            {
                mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Pinch);
            }
            break;
        }
        
        return true;
    }
    
    // method: process swipe gesture
    protected override bool ProcessSceneSwipeAfterBase(SwipeGesture pSwipeGesture)
    {
        if (base.ProcessSceneSwipeAfterBase(pSwipeGesture)) return true;
        
        // A swipe counts only when it starts on the background root and no character drag is in
        // progress.
        GameObject tPickedGameObject = TallenorGlobalDefs.PickObject(mMainCamera, pSwipeGesture.StartPosition, mMainCamera.cullingMask);
        
        if (tPickedGameObject != mMainController.SceneBackgroundRootTrans.gameObject) return false;
        
        if (mIsDragCharacter) return false;
        
        // Left and right swipes go to the background controller; other directions are consumed
        // with no effect.
        switch(pSwipeGesture.Direction)
        {
            case FingerGestures.SwipeDirection.Left:
            case FingerGestures.SwipeDirection.Right:
            {
                mBackgroundController.OnGestureSwip(mMainCamera, pSwipeGesture);
            }
            break;
        }
        
        return true;
    }
    
    // method: process two finger drag gesture
    protected override bool ProcessSceneTwoFingerDragAfterBase(DragGesture pDragGesture)
    {
        if (base.ProcessSceneTwoFingerDragAfterBase(pDragGesture)) return true;
        
        switch (pDragGesture.Phase)
        {
            case ContinuousGesturePhase.Updated:
            {
                // Horizontal finger movement turns the character about its local Y axis by half
                // the movement, negated; for example, a DeltaMove.x of 20 turns it by -10 degrees.
                mCharacterTrans.Rotate(0, -pDragGesture.DeltaMove.x / 2, 0);
            }
            break;
            
            case ContinuousGesturePhase.Ended:
            {
                mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.TwoFingerDrag);
            }
            break;
        }
        
        return true;
    }
    
    // properties: process touch events
    protected override bool AllowSceneTouch
    {
        get{
            // Scene touch needs the play status, no screenshot in progress and an idle scene
            // before the base rules are asked.
            if (mSceneStatus != SceneStatus.ScenePlay || mScreenshotIsProcessing) return false;
            if (!SceneIsIdling) return false;
            
            return base.AllowSceneTouch;
        }
    }
    
    // method: init Button Settings
    protected void InitButtonSettings(IGameUIButtonIdentifier pButton)
    {
        // Keeps references to the three buttons the scene drives directly. The mode switch and
        // album buttons are deactivated here, and the mode switches deactivate the album button
        // again.
        switch(pButton.ButtonId)
        {
            case GameButtonId.Photo_ModeSwitch:
            {
                mModeSwitchButton = (GameUISwitchSpriteIDButton)pButton;
                
                Debug.Log("注 删除按钮");
                mModeSwitchButton.gameObject.SetActive(false);
            }
            break;
                
            case GameButtonId.Photo_CameraSwitch:
            {
                mCameraSwitchButton = (GameUISpriteIDButton)pButton;
            }
            break;
                
            case GameButtonId.Photo_ImageAlbum:
            {
                mImageAlbumButton = (GameUISpriteIDButton)pButton;
                
                Debug.Log("注 删除按钮");
                mImageAlbumButton.gameObject.SetActive(false);
            }
            break;
        }
    }
    
    // method: process button clicked
    protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
    {
        Debug.Log("注 GamePhotoSceneManager->ProcessButtonClick, pButton.buttonID=" + pButton.ButtonId);
        
        // tClicked starts true and only the default branch clears it, so buttons this scene
        // doesn't handle fall through to the base handler.
        bool tClicked = true;
        
        switch(pButton.ButtonId)
        {
            case GameButtonId.Photo_ModeSwitch:
            {
                // The mode switch acts only in ImageMode or CameraMode; during Non or ModeSwitch
                // the press does nothing but still counts as handled.
                switch(mBackgroundController.CurrBackgroundMode)
                {
                    case GamePhotoSceneBgController.BackgroundMode.ImageMode:
                    {
                        SwitchToCameraMode();
                    }
                    break;
                        
                    case GamePhotoSceneBgController.BackgroundMode.CameraMode:
                    {
                        StartCoroutine(SwitchToImageMode());
                    }
                    break;
                }
            }
            break;
                
            case GameButtonId.Photo_CameraSwitch:
            {
                StartCoroutine(mBackgroundController.SwitchCamera(2, false));
            }
            break;
                
            case GameButtonId.Photo_ImageAlbum:
            {
                SelectImageFromAlbum();
            }
            break;
                
            case GameButtonId.Photo_ImagePrev:
                {
                    mBackgroundController.SelectNextImage(false);
                }
                break;
                
            case GameButtonId.Photo_ImageNext:
                {
                    mBackgroundController.SelectNextImage(true);
                }
                break;
            
            case GameButtonId.Photo_Effect:
                {
                    photoSceneEffectController();
                }
                break;
            
            case GameButtonId.Common_Next:
            {
                mGameMainController.WillSwitchNextScene(GameSceneId.SelectPlace);
                
                PlayEnd();
            }
            break;
                
            case GameButtonId.Common_Back:
            {
                mGameMainController.WillSwitchNextScene(GameSceneId.Main);
                
                PlayEnd();
            }
            break;
                
            case GameButtonId.Common_Shoot:
            {
                // While a capture object exists, a second press is reported as handled and
                // ignored.
                if (mGameScreenshotCapture != null) return true;
                
                // The capture prefab is loaded by name and instantiated. Its finish event clears
                // the capture reference and the processing flag.
                GameObject tScreenshotCapture = Instantiate(Resources.Load(screenshotCaptureObjectPrefabName)) as GameObject;
                
                if (tScreenshotCapture != null){
                    mGameScreenshotCapture = tScreenshotCapture.GetComponent<GameScreenshotCapture>();
                    
                    mGameScreenshotCapture.onScreenshotProcessFinished += OnScreenshotProcessFinished;
                    
                    // Set only when the object was created, so a failed load leaves touch enabled.
                    mScreenshotIsProcessing = true;
                }
            }
            break;
            
            case GameButtonId.Common_Effect:
            {
                // Alternates on each press: suit effect when the flag is true, dressed effect when
                // it is false.
                if (mIsDressedEffectIsShowed){
                    TallenorDressController.SharedController.DressShowPhotoSuitEffect();
                }else{
                    TallenorDressController.SharedController.DressShowPhotoDressedEffect();
                }
            
                mIsDressedEffectIsShowed = !mIsDressedEffectIsShowed;
            }
            break;
            
            default:
            {
                tClicked = false;
            }
            break;
        }
        
        if (!tClicked){
            tClicked = base.ProcessButtonClick(pButton);
        }
        
        return tClicked;
    }
    
    // method: restart the scene particle effect
    void photoSceneEffectController()
    {
        Debug.LogWarning("photoSceneEffectController");
        Debug.LogWarning(mPhotoSceneEffect.isPaused);
        Debug.LogWarning(mPhotoSceneEffect.isPlaying);
        Debug.LogWarning(mPhotoSceneEffect.isStopped);
        
        // A playing effect is stopped first so Play starts a new cycle; an effect that is stopped
        // or paused is simply played.
        if (mPhotoSceneEffect.isPlaying){
            mPhotoSceneEffect.Stop();
        }
        
        Debug.LogWarning("photoSceneEffectController");
        mPhotoSceneEffect.Play();
    }
    
    // method: select image from album
    public void SelectImageFromAlbum()
    {
        // Marks the album pick as in progress, which makes SceneIsIdling false until
        // ImageBackgroundPickedFromPhotoAlbum clears it.
        mBackgroundController.AlbumPictureIsProcessing = true;
        
        // The picker gets the album button's screen position, or zero when the button or its
        // camera isn't found.
        Vector2 tViewPos = Vector2.zero;
        
        if (mImageAlbumButton != null){
            Camera tCamera = NGUITools.FindCameraForLayer(mImageAlbumButton.gameObject.layer);

            if (tCamera != null){
                tViewPos = tCamera.WorldToScreenPoint(mImageAlbumButton.transform.position);
            }
        }
        
        StartCoroutine(GamePluginManager.ShareManager.PhotoAlbumPickImage(tViewPos,
                                                                          ImageBackgroundPickedFromPhotoAlbum));
    }
    
    // method: photo album picked image
    void ImageBackgroundPickedFromPhotoAlbum(TallenorTextureRefData pTextureData)
    {
        // Callback from the picker: the texture goes to the background controller, then the
        // processing flag is cleared, which lets the scene become idle again.
        mBackgroundController.SetImage(pTextureData);
        mBackgroundController.AlbumPictureIsProcessing = false;
    }
    
    bool CanSwitchCamera
    {
        get{
            // True only when both the back and the front webcam device names are non-empty.
            return !string.IsNullOrEmpty( mPluginManager.BackWebCamDeviceName)
                && !string.IsNullOrEmpty(mPluginManager.ForeWebCamDeviceName);
        }
    }
    
    // methods
    void OnScreenshotProcessFinished()
    {
        // Clearing the reference lets Shoot work again, and clearing the flag lifts the screenshot
        // block on scene and UI touch.
        mGameScreenshotCapture = null;
        mGameMainController.RequestCleanAssets();
        
        mScreenshotIsProcessing = false;
    }
    
    // properties: process ui touch events
    protected override bool AllowUITouch{
        get{
            // Same conditions as AllowSceneTouch, checked in a different order, before the base
            // rules.
            if (!SceneIsIdling) return false;
            
            if (mSceneStatus != SceneStatus.ScenePlay || mScreenshotIsProcessing) return false;
            
            return base.AllowUITouch;
        }
    }
    
    // method: scene is ready
    protected override bool IsSceneReadyForInitialization
    {
        get{
            // Initialization waits until the background controller reports its image updated; with
            // no controller the base rule decides alone.
            if (mBackgroundController != null && !mBackgroundController.BackgroundImageIsUpdated) return false;
            
            return base.IsSceneReadyForInitialization;
        }
    }
    
    // properties: scene is idle
    bool SceneIsIdling
    {
        get{
            // The scene is idle when the mode is settled (neither Non nor ModeSwitch), no store
            // product update is running, and no album pick or camera switch is in progress.
            if (mBackgroundController.CurrBackgroundMode == GamePhotoSceneBgController.BackgroundMode.Non
             || mBackgroundController.CurrBackgroundMode == GamePhotoSceneBgController.BackgroundMode.ModeSwitch) return false;
            
            if (mStoreController.StoreProductInfoIsUpdating) return false;
            
            if (mBackgroundController.AlbumPictureIsProcessing || mBackgroundController.CameraIsSwitching) return false;
            
            return true;
        }
    }
    
    // methods: effect
    void OnFocusEffectFinished()
    {
        if (mFocusEffectTweenScale != null){
            // Rewinds and hides the effect so the next tap can play it again from the start.
            mFocusEffectTweenScale.ResetToBeginning();
            mFocusEffectTweenScale.gameObject.SetActive(false);
        }
    }
    
    /* idle animation */
    void UpdateIdleAnimation()
    {
        // Loads the photo pose data into the idle player and enables it.
        TallenorRoleIdleAnimPlayerData tData = mData.CharacterPhotoPoseAnimPlayerData;
        
        mCharacterIdleAnimPlayer.enabled = true;
        mCharacterIdleAnimPlayer.UpdateAnimationDatas(tData, true, true);
    }
    
    bool HasStick()
    {
        // Walks the dressed categories and looks up each one's current style item, skipping
        // categories with no current data. It returns true when any item's category equals the
        // name registered for Stick under the Dressup main category.
        Dictionary<GameDressSubCategory, string> tUiSubCategoryInfos = mData.DressUISubCategoryInfos(GameDressMainCategory.Dressup);
        
        foreach (var tStyle in mDressController.mDressedSytleItemLinkedRenderers){
            string tCategoryName = tStyle.Key;
            TallenorDressStyleCategoryItemData tStyleData = mDressController.CurrStyleItemData(tCategoryName);
            if (tStyleData == null) continue;
            
            string tCategory = tStyleData.StyleItemInfo.category;
            if (tCategory == tUiSubCategoryInfos[GameDressSubCategory.Stick]){
                return true;
            }
        }
        return false;
    }
}
