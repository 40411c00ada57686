/*
 * Runs the makeup scene of a dress-up game: the player picks a makeup category and an item, and
 * the item's color is painted onto the character's face texture, either by dragging a prop tool
 * whose tip is raycast onto the face or in one automatic stroke. Lifecycle overrides build and
 * tear down the background, the character, the UI panels and the paint kit. Click handlers set the
 * current category or item and a waiting state. PlayUpdate polls each frame until assets are
 * ready, rebuilds panels or applies the item, then returns to DressPlay, the only state that
 * accepts touch. On exit, the picked categories are summed into a score.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using RenreRia.DressOrganization;
using RenreRia.SceneManagement;
using RenreRia.GlobalCommon;
using RenreRia.MakeupSalon;



// 场景Make UP对应的场景管理类
public class GameMakeUpSceneManager : GameSceneManagerBase
{
    /// <summary>
    /// Layer ids handed to the paint kit by SwitchMakeupStep. Several members share a value:
    /// LipGloss and LipStick both resolve to 1, Rouge to 2, EyeShadow to 3, EyeLine to 4, EyeBrow
    /// to 5, FacePainting to 6 and Foundation to 0. So lip gloss and lipstick paint into the same
    /// canvas layer.
    /// </summary>
    public enum MakeupLayerId
    {
        LayerId_LipGloss = 1,
        LayerId_Rouge,
        LayerId_EyeShadow,
        LayerId_LipStick = 1,
        LayerId_EyeLine = 4,
        LayerId_EyeBrow,
        LayerId_FacePainting,
        LayerId_Foundation = 0,
    }
    
    /// <summary>
    /// Member order gives LipGloss = 0 through Foundation = 7. This matches the step indices that
    /// initMakeUpStepData and initMakeUpBrushSize switch on; for example, index 3 is LipStick in
    /// both.
    /// </summary>
    public enum MakeupStepType
    {
        LipGloss,
        Rouge,
        EyeShadow,
        LipStick,
        EyeLine,
        EyeBrow,
        FacePainting,
        Foundation,
    }
    
    /// <summary>
    /// Holds the textures and layer of the active makeup step. A single instance is created in
    /// InitContent and refilled in place by initMakeUpStepData on every step change. Its texture
    /// fields are set to null whenever they are unloaded.
    /// </summary>
    public class MakeupStepData
    {
        public MakeupStepType stepType;
        public string stepName;
        public int layerId; // Layer Id for this make up step
        
        public Texture2D brushMask;
        public Texture2D eraseMask;
        public Texture2D canvasMask;
        public Texture2D patternMask; // Color Pattern Mask
        public TallenorMakeupPattern.FillMode patternFillMode;
    };
    
    /// <summary>
    /// States of the PlayUpdate loop. DressPrepare, DressIconPrepare and DressSkinSwitch wait for
    /// loading and then fall back to DressPlay, the state in which AllowUITouch and AllowSceneTouch
    /// can return true.
    /// </summary>
    private enum PlayStatus
    {
        None,
        DressPrepare,
        DressIconPrepare,
        DressPlay,
        DressSkinSwitch,
        DressMakeUpMode
    };
    
    // 声明场景专门控制器的属性，用于属性初始化处理
    public override ITallenorSceneManagerController MainController
    {
        // Besides storing the controller, caches the character root and character transforms from
        // it and looks up the prop root by tag. Init and InitContent dereference these fields, so
        // the setter must have run with a controller present before them.
        set
        {
            base.MainController = value;
            if (mGameMainController != null)
            {
                mCharacterRootTrans = mGameMainController.SceneCharacterRootTrans;
                mCharacterTrans     = mGameMainController.SceneCharacterTrans;
                // GameObject.FindWithTag returns null when no active object carries the tag, and
                // reading .transform would then throw, so the prop root must be active in the
                // scene when the controller is assigned.
                mPropRootTrans      = GameObject.FindWithTag("Scene_Prop_Root").transform;
            }
        }
    }
    
    // 初始化
    protected override void Init()
    {
        // Reads the shared singletons and reactivates the character objects that CleanContent
        // deactivates on exit, then prepares the score table and the score manager.
        base.Init();
        
        // The dress controller and asset manager are used by nearly every handler below. mData is
        // the shared GameData, which also keeps the face texture between visits (see InitContent).
        mDressController      = TallenorDressController.SharedController;
        mDressAssetManager    = TallenorDressAssetManager.SharedManager;
        mData                 = GameData.SharedData;
        
        mCharacterRootTrans.gameObject.SetActive(true);
        mCharacterTrans.gameObject.SetActive(true);
        
        // 初始化游戏分数记录
        mMakeupOptionResult  = new Dictionary<string, bool>();
        // One entry per makeup category name, all starting false. OnDressIconItemClicked flips an
        // entry to true when an item of that category is picked, and CleanContent turns the true
        // entries into the score. Dictionary.Add throws on a repeated key, so the category list
        // must not contain a name twice.
        foreach (var category in mData.DressStepCategoryNames(GameDressMainCategory.Makeup))
        {
            mMakeupOptionResult.Add(category, false);
        }
        
        mGameScore = GameScoreManager.SharedScore;
    }
    
    // 场景是否准备好自身的初始化
    protected override bool IsSceneReadyForInitialization
    {
        // Initialization waits until the dress controller reports its basic dress preparation
        // ready, and only then defers to the base checks.
        get
        {
            if (!mDressController.AllBasicDressPrepareIsReady)
            {
                return false;
            }
            
            return base.IsSceneReadyForInitialization;
        }
    }
    
    // 初始化场景的元素类型（决定了场景下转需要的预加载）
    protected override void InitSceneElementTypes()
    {
        // The OR keeps whatever flags the base class set and adds UI, content and background.
        base.InitSceneElementTypes();
        mOwnedSceneElementTypes |= SceneElementType.UI | SceneElementType.Content | SceneElementType.Background;
    }
    
    // 初始化背景能放置到的距离
    protected override void InitBackgroundDistance()
    {
        // Divides the base distance by 1.5; for example, a base value of 30 becomes 20.
        base.InitBackgroundDistance();
        mBackgroundDistance /= 1.5f;
    }
    
    // 初始化背景
    protected override void InitBackground()
    {
        // Two mirrored copies of the same background resource, the boolean choosing the left or
        // the right one. Both are destroyed and nulled in CleanBackground.
        base.InitBackground();
        mLeftBgTexture  = GenerateMirrorBackgroundUiTexture(new Vector3(1, 1, 1), 0, true, backgroundResourceName);
        mRightBgTexture = GenerateMirrorBackgroundUiTexture(new Vector3(1, 1, 1), 0, false, backgroundResourceName);
    }
    
    // 关闭背景
    protected override void CleanBackground()
    {
        // Each object is destroyed and its field nulled before the base cleanup runs, so a
        // repeated call finds nulls and skips them.
        if (mBackground != null)
        {
            Destroy(mBackground.gameObject);
            mBackground = null;
        }
        
        if (mLeftBgTexture != null)
        {
            Destroy(mLeftBgTexture.gameObject);
            mLeftBgTexture = null;
        }
        
        if (mRightBgTexture != null)
        {
            Destroy(mRightBgTexture.gameObject);
            mRightBgTexture = null;
        }
        
        base.CleanBackground();
    }
    
    /// <summary>
    /// Sets up the paintable face: it applies the dress, finds the face mesh, restores or records
    /// its texture, gives it a mesh collider and a paint kit, hides items that cover the face, and
    /// places the character in the makeup framing.
    /// </summary>
    protected override void InitContent()
    {
        base.InitContent();
        
        // StopCharacterIdleAnimation(false) here pairs with StopCharacterIdleAnimation(true) in
        // CleanContent.
        mDressController.UpdateStyleItems(true, true, true);
        mDressController.StopCharacterIdleAnimation(false);
        
        mCharacterAnimationPlayer = mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
        
        // The first child carrying a MegaMorph component is taken as the face mesh that receives
        // paint. The character prefab must therefore have the face as its first MegaMorph carrier.
        var megaMorph = mCharacterAnimationPlayer.GetComponentInChildren<MegaMorph>();
        makeupTarget = megaMorph.gameObject;
        
        SkinnedMeshRenderer MakeUpMeshRenderer = makeupTarget.GetComponent<SkinnedMeshRenderer>();
        
        // The first visit records the face material's main texture in the shared GameData. Later
        // visits put that stored texture back onto the material, so the face starts from whatever
        // GameData holds.
        if (mData.mMakeupTexture == null)
        {
            mData.mMakeupTexture = new Texture();
            mData.mMakeupTexture = MakeUpMeshRenderer.material.mainTexture;
        }
        else
        {
            MakeUpMeshRenderer.material.mainTexture = mData.mMakeupTexture;
        }
        
        // A MeshCollider built from the skinned mesh lets raycasts against the face return
        // RaycastHit.textureCoord, which the drag handler uses as the paint UV. The collider uses
        // the shared mesh, not the animated pose, and CleanContent destroys it.
        mMeshCollider = makeupTarget.AddComponent<MeshCollider>();
        // Set make up target  and  MeshColloder
        SkinnedMeshRenderer smr = makeupTarget.GetComponent<SkinnedMeshRenderer>();
        MeshCollider curCollider = makeupTarget.GetComponent<MeshCollider>();
        curCollider.sharedMesh = smr.sharedMesh;
        // The paint kit draws on makeupTarget. The same instance is published through the
        // MakeupKit property, and CleanContent clears both references together.
        mMakeupKit = new TallenorMakeupPaintKit(makeupTarget, null);
        this.MakeupKit = mMakeupKit;
        // Puts the character into the makeup pose data. The drag handler switches to the eye
        // animation data while face areas are painted and back to this data when the drag ends.
        mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterMakeupPoseAnimPlayerData, true, true);
        
        // This single step-data object is what initMakeUpStepData fills, so it must exist before
        // any SwitchMakeupStep call.
        mCurrMakeupStepData = new GameMakeUpSceneManager.MakeupStepData();
        
        // ^@^ 隐藏 面具，翅膀
        mVmaskSkinRenderer = FindCurDressedStyleMeshRenderer("vmask");
        // Masks, accessories, wings and glasses are hidden during makeup, each one only if such an
        // item is currently dressed. The renderers are kept in fields so CleanContent can show
        // them again.
        if (mVmaskSkinRenderer != null)
        {
            mVmaskSkinRenderer.gameObject.SetActive(false);
        }
        
        mAccessoriesSkinRenderer = FindCurDressedStyleMeshRenderer("accessories");
        if (mAccessoriesSkinRenderer != null)
        {
            mAccessoriesSkinRenderer.gameObject.SetActive(false);
        }
        
        mWingsSkinRenderer = FindCurDressedStyleMeshRenderer("wings");
        if (mWingsSkinRenderer != null)
        {
            mWingsSkinRenderer.gameObject.SetActive(false);
        }
        
        mGlassesSkinRenderer = FindCurDressedStyleMeshRenderer("glasses");
        if (mGlassesSkinRenderer != null)
        {
            mGlassesSkinRenderer.gameObject.SetActive(false);
        }
        
        // Same position and scale that resetCharacterPos later animates toward; the character
        // faces forward with zero local rotation.
        mCharacterRootTrans.transform.position = new Vector3(0.13f, -3.2f, 0);
        mCharacterRootTrans.transform.localScale = new Vector3(6, 6, 6);
        mCharacterTrans.transform.localEulerAngles = Vector3.zero;
    }
    
    /// <summary>
    /// Scores the categories used, removes the leftover animation object, shows the hidden
    /// accessories again, puts the character back to unit scale and hides it, and then releases the
    /// paint kit, collider, props and item textures before the base cleanup.
    /// </summary>
    protected override void CleanContent()
    {
        // Weights: eyeliner and eyelash give 5; eyebrow, lipstick, lip_gloss, eyeshadow and
        // eyecolor give 4; cheek gives 3; painting gives 2; any other key gives nothing. For
        // example, eyeliner plus cheek totals 8.
        int score = 0;
        foreach (KeyValuePair<string, bool> item in mMakeupOptionResult)
        {
            if (item.Value)
            {
                if (item.Key == "eyeliner" || item.Key == "eyelash")
                {
                    score += 5;
                }
                else if (item.Key == "eyebrow" ||
                         item.Key == "lipstick" ||
                         item.Key == "lip_gloss" ||
                         item.Key == "eyeshadow" ||
                         item.Key == "eyecolor")
                {
                    score += 4;
                }
                else if (item.Key == "cheek")
                {
                    score += 3;
                }
                else if (item.Key == "painting")
                {
                    score += 2;
                }
            }
        }
        
        // A total of 5 or less is not recorded. Cheek plus painting (3 + 2 = 5) stores nothing,
        // while eyeliner plus painting (5 + 2 = 7) is stored. No single category exceeds 5 on its
        // own.
        if (score > 5)
        {
            mGameScore.setModelWithoutItem(GameSceneNames.MakeUp, score);
        }
        
        Debug.LogWarning("makeup score : " + mGameScore.SceneScore(GameSceneNames.MakeUp));
        
        // Only the animation object of the category open at exit is destroyed here.
        // SwitchUiDressIconButtons already destroys the object of a category when the panel
        // switches away from it.
        if (mCurrItemDataName == "eyeliner")
        {
            if (mEyelineAni != null)
            {
                Destroy(mEyelineAni);
            }
        }
        else if (mCurrItemDataName == "eyeshadow")
        {
            if (mEyeshadowAni != null)
            {
                Destroy(mEyeshadowAni);
            }
        }
        else if (mCurrItemDataName == "cheek")
        {
            if (mRougeAni != null)
            {
                Destroy(mRougeAni);
            }
        }
        
        // Restores the four renderers hidden in InitContent, each only if one was found there.
        if (mWingsSkinRenderer != null)
        {
            mWingsSkinRenderer.gameObject.SetActive(true);
        }
        
        if (mVmaskSkinRenderer != null)
        {
            mVmaskSkinRenderer.gameObject.SetActive(true);
        }
        
        if (mAccessoriesSkinRenderer != null)
        {
            mAccessoriesSkinRenderer.gameObject.SetActive(true);
        }
        
        if (mGlassesSkinRenderer != null)
        {
            mGlassesSkinRenderer.gameObject.SetActive(true);
        }
        
        if (mDressController != null)
        {
            mDressController.StopCharacterIdleAnimation(true);
        }
        
        if (mCharacterTrans != null)
        {
            mCharacterTrans.gameObject.SetActive(false);
        }
        
        if (mCharacterRootTrans != null)
        {
            mCharacterRootTrans.transform.position = Vector3.zero;
            mCharacterRootTrans.transform.localScale = new Vector3(1, 1, 1);
            mCharacterRootTrans.gameObject.SetActive(false);
        }
        
        // Both paint-kit references are dropped before CleanAssets unloads the step textures the
        // kit was using.
        MakeupKit = null;
        mMakeupKit = null;
        CleanAssets();
        
        // The mesh is detached before the collider added in InitContent is destroyed, so the next
        // InitContent starts by adding a fresh one.
        mMeshCollider.sharedMesh = null;
        Destroy(mMeshCollider);
        mMeshCollider            = null;
        makeupTarget             = null;
        
        // Clears every icon prefab reference, including the inspector-assigned ones, so this
        // object no longer holds those assets when unused assets are cleaned below.
        mCurrUiIconItemObjectPrefab = null;
        uiIconItemObjectPrefab_eyebrows_shap = null;
        uiIconItemObjectPrefab_eyelash = null;
        uiIconItemObjectPrefab_eyeline = null;
        uiIconItemObjectPrefab_eyeshadow = null;
        uiIconItemObjectPrefab_lip_gloss = null;
        uiIconItemObjectPrefab_lipstick = null;
        uiIconItemObjectPrefab_painting = null;
        uiIconItemObjectPrefab_pupil = null;
        uiIconItemObjectPrefab_rouge = null;
        uiIconClearItemObjectPrefab = null;
        
        if (mPropRootTrans != null)
        {
            // Destroys each GameObject under the prop root that has a BoxCollider and drops
            // resTarget. The same sweep runs wherever the prop tool is discarded.
            var collider = mPropRootTrans.GetComponentsInChildren<BoxCollider>();
            
            foreach (BoxCollider item in collider)
            {
                Destroy(item.gameObject);
            }
            
            if (resTarget != null)
            {
                resTarget = null;
            }
            
            TallenorGlobalDefs.CleanUnusedAssets();
        }
        
        // In makeup mode, the selected item's textures were taken with UseTexture in
        // initMakeUpStepData. Releasing each with UnuseTexture lets CleanAllUnusedDatas free them.
        // The same release block appears in OnDressIconItemClicked and SwitchUiDressIconButtons.
        if ((mCurStyleItemData != null) && mMakeUpMode)
        {
            var packData = mCurStyleItemData.linkedModelPackBundleData;
            foreach (var info in mCurStyleItemData.linkedModelItemInfo.materialInfos)
            {
                packData.UnuseTexture(info.commonPropertyInfo.textures [0]);
            }
            packData.CleanAllUnusedDatas();
            
            mDressAssetManager.CleanAllUnusedModelDatas();
        }
        mCurStyleItemData = null;
        
        base.CleanContent();
    }
    
    // 初始化UI
    protected override void InitUI()
    {
        // Renames the UI root, gives unassigned sprites the device atlas, finds both dress panels,
        // hooks the icon panel transition and wires every sprite button and the mini store event.
        base.InitUI();
        
        mUiRootTrans.gameObject.name = "UI Root (2D) - MakeUp";
        // Loads the atlas variant matching the device. It is then given to every sprite under the
        // UI root that has no atlas yet, including inactive ones, since the search passes true.
        mNeedMatchedUIAtlas = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<UIAtlas>(needMatchedUIAtlasResourceName);
        
        var sprites = mUiRootTrans.GetComponentsInChildren<UISprite>(true);
        if ((sprites != null) && (sprites.Length > 0))
        {
            foreach (var sprite in sprites)
            {
                if (sprite.atlas == null)
                {
                    sprite.atlas = mNeedMatchedUIAtlas;
                }
            }
        }
        
        // The panels are found by tag, and their starting Y positions are stored so that
        // SwitchDressUiCategoryButtons and SwitchUiDressIconButtons can put them back after
        // scrolling.
        var dressCategoryPanel = GameObject.FindWithTag("UIPanel_DressCategory");
        mUiDressCategoryPanel = dressCategoryPanel.GetComponent<UIPanel>();
        mUiDressCategoryPanelOriginPosY = mUiDressCategoryPanel.transform.localPosition.y;
        
        var dressIconPanel = GameObject.FindWithTag("UIPanel_DressIcon");
        mUiDressIconPanel = dressIconPanel.GetComponentInChildren<UIPanel>();
        mUiDressIconPanelOriginPosY = mUiDressIconPanel.transform.localPosition.y;
        // Showing and hiding the icon panel run through DressIconPanelAppear and
        // DressIconPanelDisappear, which animate a spring and call the end action when it stops.
        // PlayUpdate waits for IsHided before rebuilding icons.
        mUiDressIconTransition = dressIconPanel.GetComponent<TallenorUITransitionPlayer>();
        mUiDressIconTransition.onUIAppeared    += OnDressIconPanelAppeared;
        mUiDressIconTransition.onUIDisappeared += OnDressIconPanelDisappeared;
        // 渐变（可根据需要进行特化）
        mUiDressIconTransition.appearCoroutneFunc    = DressIconPanelAppear;
        mUiDressIconTransition.disappearCoroutneFunc = DressIconPanelDisappear;
        
        // Each button's click sound is enabled or disabled from the music setting read once here.
        var musicOn = mMainController.MusicIsOn;
        
        var buttons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
        
        foreach (var button in buttons)
        {
            button.onWidgetClicked += OnSpriteButtonClicked;
            button.onWidgetPressed += OnSpriteButtonPressed;
            
            var buttonSoundPlayer = button.GetComponent<UIPlaySound>();
            if (buttonSoundPlayer != null)
            {
                buttonSoundPlayer.enabled = musicOn;
            }
        }
        
        var switchButtons = mUiRootTrans.GetComponentsInChildren<GameUISwitchSpriteIDButton>();
        
        foreach (var button in switchButtons)
        {
            button.onWidgetClicked += OnSwitchSpriteButtonClicked;
            button.onWidgetPressed += OnSwitchSpriteButtonPressed;
            
            var buttonSoundPlayer = button.GetComponent<UIPlaySound>();
            if (buttonSoundPlayer != null)
            {
                buttonSoundPlayer.enabled = musicOn;
            }
        }
        
        // Mini商店
        mStoreController.onStoreEvent += OnMiniStoreFinished;
    }
    
    // 卸载UI
    protected override void CleanUI()
    {
        // Tears down in reverse: icons and then category buttons are destroyed, and the store
        // event subscribed in InitUI is removed.
        if (mNeedMatchedUIAtlas != null)
        {
            mNeedMatchedUIAtlas = null;
        }
        
        // Passing a null category makes SwitchUiDressIconButtons release item textures and destroy
        // the icons without building new ones.
        if (mUiDressIconPanel != null)
        {
            SwitchUiDressIconButtons(mUiDressIconPanel, null);
            mUiDressIconPanel = null;
        }
        
        if (mUiDressCategoryPanel != null)
        {
            // New category buttons are built only when the step index is in range. So once PlayEnd
            // has set it to -1, this call just removes the old buttons.
            SwitchDressUiCategoryButtons(mUiDressCategoryPanel);
            mUiDressCategoryPanel = null;
        }
        
        // Mini商店
        mStoreController.onStoreEvent -= OnMiniStoreFinished;
        
        base.CleanUI();
    }
    
    // 场景是否准备好自身的卸载
    protected override bool IsSceneReadyForExit
    {
        get
        {
            if (!base.IsSceneReadyForExit)
            {
                return false;
            }
            
            return true;
        }
    }
    
    // 初始化场景内容
    protected override void ProcessWhenSceneInited()
    {
        base.ProcessWhenSceneInited();
    }
    
    public override void SwitchSceneSound(bool pEnabled)
    {
        base.SwitchSceneSound(pEnabled);
        
    }
    
    /// <summary>
    /// Starts the loop of category steps after base setup and the scene music.
    /// </summary>
    protected override void PlayStart()
    {
        base.PlayStart();
        // Plays the makeup scene's background music; the second argument is passed as true.
        GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.MakeUpScene), true);
        
        // Starting from -1, the step switch below increments to step 0, builds that step's data
        // and selects its first category.
        mCurrDressUICategoryStepIndex = -1;
        SwitchDressUICategoryStep(true);
    }
    
    protected override void PlayUpdate()
    {
        // A waiting state stays set, and this switch re-runs on each call, until its readiness
        // check passes. Every branch that completes ends with ResumeDressPlayStatus, which reopens
        // touch input.
        switch (mPlayStatus)
        {
        case PlayStatus.DressIconPrepare:
            // Rebuilding needs both the category's icon atlases and a fully hidden icon panel.
            // Hiding is started by UpdateDressPanel calling Disappear.
            if (!mDressController.UiCategoryIconUiAtlasesIsReady(mCurrUICategoryData))
            {
                break;
            }
            else if (!mUiDressIconTransition.IsHided)
            {
                break;
            }
            
            // Unloads the previous step's textures and resets the step index to -1 before the new
            // category's icons are built, which may set up a new step.
            CleanAssets();
            
            SwitchUiDressIconButtons(mUiDressIconPanel, mCurrUICategoryData);
            
            if (mUICategoryPanelShouldUpdated)
            {
                SwitchDressUiCategoryButtons(mUiDressCategoryPanel);
                mUICategoryPanelShouldUpdated = false;
            }
            
            mUiDressIconTransition.Appear();
            
            // Style categories animate the character back to its default framing, undoing any
            // category focus.
            if (mCurrUICategoryData is TallenorUIDressStyleCategoryData)
            {
                resetCharacterPos();
            }
            
            ResumeDressPlayStatus();
            break;
            
        case PlayStatus.DressPrepare:
            
            // Waits until the style items queued by the icon or clear handlers are loaded.
            if (!mDressController.AllWillAddedStyleItemsIsReady)
            {
                break;
            }
            
            
            // The morph reset runs as its own coroutine and completes at the end of the frame,
            // after the rest of this branch.
            StartCoroutine(ResetEyelashAndEyeMorph());
            
            // In makeup mode, the item is painted rather than dressed: iconClick re-applies the
            // step and withdraws the queued add. Otherwise UpdateStyleItems applies the queued
            // change to the model.
            if (mMakeUpMode)
            {
                iconClick();
            }
            else
            {
                mDressController.UpdateStyleItems(true, false, true);
            }
            
            mGameMainController.RequestCleanAssets();
            ResumeDressPlayStatus();
            break;
            
        case PlayStatus.DressSkinSwitch:
            // A queued skin switch is applied once all its items are ready.
            if (!mDressController.AllWillSwitchSkinItemsIsReady)
            {
                break;
            }
            
            mDressController.UpdateDressSkin();
            mGameMainController.RequestCleanAssets();
            ResumeDressPlayStatus();
            break;
        }
    }
    
    /// <summary>
    /// Unloads the four step masks and marks that no step is loaded.
    /// </summary>
    private void CleanAssets()
    {
        // An index of -1 means no step textures are held. Because the index is reset to -1 at the
        // end, a second call does nothing.
        if (mCurrMakeupStepIndex != -1)
        {
            Resources.UnloadAsset(mCurrMakeupStepData.brushMask);
            mCurrMakeupStepData.brushMask = null;
            Resources.UnloadAsset(mCurrMakeupStepData.eraseMask);
            mCurrMakeupStepData.eraseMask = null;
            Resources.UnloadAsset(mCurrMakeupStepData.canvasMask);
            mCurrMakeupStepData.canvasMask = null;
            Resources.UnloadAsset(mCurrMakeupStepData.patternMask);
            mCurrMakeupStepData.patternMask = null;
        }
        
        mCurrMakeupStepIndex = -1;
        
    }
    
    /// <summary>
    /// Called from PlayUpdate once the picked item is loaded. It re-runs SwitchMakeupStep for the
    /// step index chosen in OnDressIconItemClicked, reloading the masks and the item's pattern.
    /// </summary>
    private void iconClick()
    {
        SwitchMakeupStep(mCurrMakeupStepIndex);
        // For once-makeup categories, the brush is widened to the screen width. A single dab at UV
        // (0.4, 0.3), ended at once, then applies the item without any dragging.
        if (mData.DressUICategoryAllowOnceMakeup(mCurrUICategoryData.Name))
        {
            mMakeupKit.CurrentBrush.Size = Screen.width;
        }
        
        if (mData.DressUICategoryAllowOnceMakeup(mCurrUICategoryData.Name))
        {
            Vector2 onceMakeTarget;
            onceMakeTarget.x = 0.4f;
            onceMakeTarget.y = 0.3f;
            MakeupKit.Paint(onceMakeTarget);
            MakeupKit.PaintEnd();
        }
        
        // Withdraws the add queued for this item in OnDressIconItemClicked, so the item reaches
        // the face only as paint. The key is cleared so it is not withdrawn twice.
        mDressController.removePrepareAddStyleItem(mCurItemDataKey);
        mCurItemDataKey = null;
    }
    // 当前场景结束处理
    protected override void PlayEnd()
    {
        // Clears the step and category and sets status None, so PlayUpdate stops acting. The icon
        // panel is then hidden with a category rebuild flagged.
        mCurrDressUICategoryStepIndex = -1;
        mCurrUICategoryData           = null;
        mPlayStatus                   = PlayStatus.None;
        
        UpdateDressPanel(true);
        
        base.PlayEnd();
    }
    
    // 覆写Content可接受的手势种类
    protected override void InitSceneGestureTypes()
    {
        base.InitSceneGestureTypes();
        // Adds tap, drag, pinch and two-finger drag to the base set. Drag drives painting,
        // rotation and poses; tap can cancel or move the prop.
        mValidGestureTypes |= 
            TallenorGestureType.Tap |
				TallenorGestureType.Drag |
				TallenorGestureType.Pinch |
				TallenorGestureType.TwoFingerDrag;
    }
    
    // 初始化优先级替代表
    protected override void InitSceneGestureMaps()
    {
        base.InitSceneGestureMaps();
        // Registers TwoFingerDrag against Pinch in the base class's inferiority map.
        mInferiorityGestureMaps.Add(TallenorGestureType.Pinch, new TallenorGestureType[]{TallenorGestureType.TwoFingerDrag});
    }
    
    protected override bool AllowSceneTouch
    {
        get
        {
            // Scene touches are refused outside DressPlay and while the store is updating product
            // info.
            if ((mPlayStatus != PlayStatus.DressPlay) ||
                mStoreController.StoreProductInfoIsUpdating)
            {
                return false;
            }
            
            return base.AllowSceneTouch;
        }
    }
    
    protected override bool ProcessScenePress(FingerDownEvent pDownEvent)
    {
        if (!AllowSceneTouch)
        {
            return false;
        }
        
        // The ray comes from Input.mousePosition, not from the event.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        
        // For drag-painted makeup categories, pressing on the prop in makeup mode plays the prop's
        // AudioSource if music is on. The press is reported as handled whenever touch is allowed.
        if (resTarget != null)
        {
            if (mData.DressUICategoryAllowMakeup(mCurrItemDataName))
            {
                if (!mData.DressUICategoryAllowOnceMakeup(mCurrItemDataName))
                {
                    RaycastHit hit;
                    Collider cltResTarget = resTarget.GetComponent<Collider>();
                    if (mMakeUpMode && cltResTarget.Raycast(ray, out hit, float.PositiveInfinity))
                    {
                        if (mMainController.MusicIsOn)
                        {
                            cltResTarget.gameObject.GetComponent<AudioSource>().Play();
                        }
                    }
                }
            }
        }
        return true;
    }
    
    // 场景的单点触摸处理
    protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture)
    {
        // Handles a tap that the base class left unhandled.
        if (base.ProcessSceneTapAfterBase(pTapGesture))
        {
            return true;
        }
        
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        
        RaycastHit hit;
        if (resTarget != null)
        {
            
            if (mData.DressUICategoryAllowMakeup(mCurrItemDataName))
            {
                if (!mData.DressUICategoryAllowOnceMakeup(mCurrItemDataName))
                {
                    Collider cltResTarget      = resTarget.GetComponent<Collider>();
                    Collider cltMakeupTarget   = makeupTarget.GetComponent<Collider>();
                    
                    // A tap that hits neither the prop nor the face cancels the current tool. The
                    // icon is deselected, the prop objects are destroyed, resTarget is dropped,
                    // and the character returns to the default framing. mMakeUpMode keeps its
                    // value.
                    if (!cltResTarget.Raycast(ray, out hit, float.PositiveInfinity)
                        && !cltMakeupTarget.Raycast(ray, out hit, float.PositiveInfinity))
                    {
                        if (mCurStyleItemData != null)
                        {
                            mCurStyleItemData.linkedUiIconItem.Selected = false;
                        }

                        var collider1 = mPropRootTrans.GetComponentsInChildren<BoxCollider>();
                        
                        foreach (BoxCollider item in collider1)
                        {
                            Destroy(item.gameObject);
                        }
                        
                        if (resTarget != null)
                        {
                            resTarget = null;
                        }
                        
                        TallenorGlobalDefs.CleanUnusedAssets();
                        
                        resetCharacterPos();
                    }
                }
            }
        }
        
        // If a prop is still out in makeup mode, a tap on the face moves the prop to the tap point
        // at the prop's current depth. A tap off the face returns false.
        if (mMakeUpMode && resTarget != null)
        {
            //取得绘图点
            hit = pTapGesture.Raycast.Hit3D;
            // Compares the object hit by the gesture's own raycast with the paint kit's target.
            if ((hit.collider == null) || (hit.collider.gameObject != MakeupKit.Target))
            {
                return false;
            }
            
            Vector3 resTargetPos = resTarget.transform.position;
            Vector3 mouseWorldPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pTapGesture.Position, resTargetPos.z);
            resTarget.transform.position = mouseWorldPos;
        }
        
        return true;
    }

    
    private void onMakeUpBGPanelAppeared(TallenorUITransitionPlayer pPanel)
    {
    }
    
    
    private void onMakeUpBGPanelDisappeared(TallenorUITransitionPlayer pPanel)
    {
    }
    
    
    /// <summary>
    /// When the category panel finishes appearing, the icon panel is shown if it is still hidden.
    /// </summary>
    private void OnDressCategoryPanelAppeared(TallenorUITransitionPlayer pPanel)
    {
        if (mUiDressIconTransition.IsHided)
        {
            mUiDressIconTransition.Appear();
        }
    }
    
    
    private void OnDressCategoryPanelDisappeared(TallenorUITransitionPlayer pPanel)
    {
    }
    
    // UI Category的被点击处理，点击后要进行的是切换方案
    private void OnDressCategoryButtonClicked(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem)
    {
        // The click is accepted only in DressPlay, through AllowUITouch.
        Debug.Log("注 OnDressCategoryButtonClicked");
        if (!AllowUITouch)
        {
            return;
        }
        
        // A click on the already selected category is ignored. Otherwise the button becomes
        // selected and the icon panel hides without a category rebuild. PlayUpdate rebuilds the
        // icons once the panel is hidden.
        if (pItem == mCurrSelectedCategoryButton)
        {
            return;
        }
        
        SwitchUICategoryButton(pItem as GameUIDressCategoryFrameSpriteButton);
        UpdateDressPanel(false);
        
        mPlayStatus = PlayStatus.DressIconPrepare;
    }
    
    
    // UI Category的被按下处理
    private void OnDressCategoryButtonPressed(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem, bool pIsDown)
    {
    }
    
    
    private void OnDressIconPanelAppeared(TallenorUITransitionPlayer pPanel)
    {
    }
    
    
    private void OnDressIconPanelDisappeared(TallenorUITransitionPlayer pPanel)
    {
    }
    
    // UI Icon item被点击
    private void OnDressIconItemClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem)
    {
        // Picks an icon: locked icons lead to an ad or the store. Unlocked style items are queued
        // for add or removal and may set up the paint step and prop. Skin items queue a skin
        // switch. The view then focuses on the category.
        Debug.Log("注 OnDressIconItemClicked");
        
        if (!AllowUITouch)
        {
            return;
        }
        
        // Icon clicks are ignored unless the icon panel is fully shown.
        if (!mUiDressIconTransition.IsShowed)
        {
            return;
        }
        
        // Locked icons start a rewarded ad when the free-get badge is showing, and open the mini
        // store for dresses otherwise. A GameUnlockItemController is added to the icon on first
        // use.
        GameUIDressIconSpriteButton iconItem = pItem as GameUIDressIconSpriteButton;
        // 如果解锁那么解锁
        if (iconItem.Locked)
        {
            // 获取到Ad Button
            if (iconItem.IsGetFreeShowed)
            {
                var unlockItemController = iconItem.GetComponent<GameUnlockItemController>();
                if (unlockItemController == null)
                {
                    unlockItemController = iconItem.gameObject.AddComponent<GameUnlockItemController>();
                    unlockItemController.unlockEffectObjectPrefab = unlockEffectPrefab;
                }
                StartCoroutine(unlockItemController.ShowRewardAdsUnlockItem(
                    delegate(bool pResult)
                    {
                        // Runs when the ad flow finishes. The lock flags of all icons in the same
                        // grid are refreshed whatever the result. On success, this icon is
                        // unlocked and its model item is recorded as reward-unlocked.
                        UIGrid iconUiGrid = iconItem.GetComponentInParent<UIGrid>();
                        if (iconUiGrid != null)
                        {
                            foreach (var widget in iconUiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>())
                            {
                                widget.UpdateLockFlag();
                            }
                        }
                        
                        if (pResult)
                        {
                            // 以解锁
                            iconItem.Locked = false;
                            var itemData = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
                            mDressController.AddRewardUnlockDressItem(itemData.StyleItemInfo.modelItem);
                        }
                    })
                                 );
            }
            else
            {
                StartCoroutine(mStoreController.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Dresses, true));
            }
        }
        else // 如果已解锁并且不是ad button那么处理dress下载和dress更新
        {
            if (iconItem.ItemData is TallenorDressStyleCategoryItemData)
            {
                TallenorDressStyleCategoryItemData dressItemData = (TallenorDressStyleCategoryItemData)iconItem.ItemData;
                
                // Deselects the previous item and, in makeup mode, releases its pattern textures
                // before the new item becomes mCurStyleItemData.
                if (mCurStyleItemData != null)
                {
                    mCurStyleItemData.linkedUiIconItem.Selected = false;
                }
                
                // remove remaining dress item asset data
                if ((mCurStyleItemData != null) && mMakeUpMode)
                {
                    var packData = mCurStyleItemData.linkedModelPackBundleData;
                    foreach (var info in mCurStyleItemData.linkedModelItemInfo.materialInfos)
                    {
                        packData.UnuseTexture(info.commonPropertyInfo.textures [0]);
                    }
                    packData.CleanAllUnusedDatas();
                    
                    mDressAssetManager.CleanAllUnusedModelDatas();
                }
                mCurStyleItemData = dressItemData;
                
                
                mCurStyleItemData.linkedUiIconItem.Selected = true;
                
                // Icons of unlocked items are named with a leading underscore in
                // SwitchUiDressIconButtons. Stripping it gives the name the dress controller uses;
                // for example, "_red01" becomes "red01".
                var itemName = iconItem.name;
                if (itemName.StartsWith("_"))
                {
                    itemName = itemName.Remove(0, 1);
                }
                // Clicking an already dressed item queues its removal. Otherwise the new-unlock
                // flag is cleared, the name is kept in mCurItemDataKey for iconClick, and the add
                // is queued.
                if (mDressController.StyleItemIsDressed(itemName))
                {
                    mDressController.PrepareRemoveStyleItem(itemName, dressItemData);
                }
                else
                {
                    mDressAssetManager.DressStylePackCancelNewUnlockFlag((TallenorDressStylePackInfo)(dressItemData.linkedIconPackBundleData.IconPackInfo), dressItemData.StyleItemInfo.id);
                    iconItem.IsNew = false;
                    
                    mCurItemDataKey = itemName;
                    mDressController.PrepareAddStyleItem(itemName, dressItemData);
                }
                
                // Marks the item's category as used for the exit score. Categories missing from
                // the dictionary are ignored, and repeated picks leave it true.
                if (mMakeupOptionResult.ContainsKey(dressItemData.StyleItemInfo.category))
                {
                    if (mMakeupOptionResult[dressItemData.StyleItemInfo.category] == false)
                    {
                        mMakeupOptionResult[dressItemData.StyleItemInfo.category] = true;
                    }
                }
                
                // PlayUpdate finishes this pick once the queued items are loaded.
                mPlayStatus = PlayStatus.DressPrepare;
            }
            else if (iconItem.ItemData is TallenorDressSkinCategoryItemData)
            {
                TallenorDressSkinCategoryItemData skinItemData = (TallenorDressSkinCategoryItemData)iconItem.ItemData;
                // Picking the current skin again does nothing. Otherwise the switch is queued for
                // PlayUpdate.
                if (mDressController.StyleItemIsSkinned(skinItemData.SkinItemInfo.name))
                {
                    return;
                }
                mDressController.PrepareSwitchSkin(skinItemData);
                mPlayStatus = PlayStatus.DressSkinSwitch;
            }
            // Popularity is counted against the current category name, for both style and skin
            // picks.
            mData.AddPopularValue(SceneId, mCurrItemDataName);
            
            // Any previous prop is swept away before a new one may be spawned below.
            var collider = mPropRootTrans.GetComponentsInChildren<BoxCollider>();
            
            foreach (BoxCollider item in collider)
            {
                Destroy(item.gameObject);
            }
            
            if (resTarget != null)
            {
                resTarget = null;
            }
            
            TallenorGlobalDefs.CleanUnusedAssets();
            
            // For makeup categories, the step for this category is set up at once from the
            // selected item. Drag-painted categories also get a prop tool; once-makeup categories
            // are painted later by iconClick. The step index comes from GameData and is ignored
            // when negative.
            if (mData.DressUICategoryAllowMakeup(mCurrItemDataName))
            {
                int index = mData.GetDressMakeUpIndex(mCurrItemDataName);
                SwitchMakeupStep(index);
                if (!mData.DressUICategoryAllowOnceMakeup(mCurrItemDataName))
                {
                    // These face categories switch the character to the eye animation data while
                    // the prop is out.
                    if (mCurrItemDataName == "eyeliner" || mCurrItemDataName == "eyeshadow" || mCurrItemDataName == "cheek" ||
                        mCurrItemDataName == "lipstick" || mCurrItemDataName == "lip_gloss")
                    {
                        mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterSpaEyeAnimPlayerData, true, true);
                    }
                    
                    // The prop prefab is loaded by the name GameData returns for the category and
                    // parented under the prop root. Its texture comes from "Prop/textures/" plus
                    // the item's first material texture name, and stays unchanged if that load
                    // returns null.
                    resTarget = TallenorGlobalDefs.AddChild(mPropRootTrans.gameObject, Resources.Load(mData.GetDressMakeUpPropName(mCurrItemDataName)) as GameObject);
                    
                    TallenorDressMaterialInfo materialInfo = mCurStyleItemData.linkedModelItemInfo.materialInfos [0];
                    Debug.LogWarning("Prop/textures/" + materialInfo.commonPropertyInfo.textures [0]);
                    Texture curTargetTexture = Resources.Load("Prop/textures/" + materialInfo.commonPropertyInfo.textures [0]) as Texture2D;
                    if (curTargetTexture != null)
                    {
                        resTarget.GetComponent<Renderer>().material.mainTexture = curTargetTexture;
                    }
                    
                    // The prop starts at local (-0.2, 0, 0), turned 90 degrees about X. It then
                    // tweens in half a second to (-0.06, -0.018, 0), the same rest point the drag
                    // end tweens back to.
                    resTarget.transform.localPosition = new Vector3(-0.2f, 0, 0);
                    resTarget.transform.Rotate(new Vector3(90f, 0, 0));
                    // The child tagged "Res_Point" is the tip whose screen position picks the
                    // paint UV. If several children carry the tag, the last one found wins.
                    var transfersource = resTarget.GetComponentsInChildren<Transform> ();
                    for (int i = 0; i < transfersource.Length; i++)
                    {
                        if (transfersource[i].tag == "Res_Point")
                        {
                            resPoint = transfersource[i].gameObject;
                        }
                    }
                    
                    // The first eyeliner, eyeshadow or cheek pick of this scene manager spawns an
                    // animation object on the character and disables the idle player. The flag
                    // stops it from spawning again, and a drag start or a category switch destroys
                    // it.
                    if (mCurrItemDataName == "eyeliner")
                    {
                        if (!mEyelineCourse)
                        {
                            mEyelineCourse = true;
                            mEyelineAni = TallenorGlobalDefs.AddChild(mCharacterTrans.gameObject, Resources.Load("Prop/spa@yanxian") as GameObject);
                            mCharacterAnimationPlayer.enabled = false;
                        }
                    }
                    else if (mCurrItemDataName == "eyeshadow")
                    {
                        if (!mEyeshadowCourse)
                        {
                            mEyeshadowCourse = true;
                            mEyeshadowAni = TallenorGlobalDefs.AddChild(mCharacterTrans.gameObject, Resources.Load("Prop/spa@yanying") as GameObject);
                            mCharacterAnimationPlayer.enabled = false;
                        }
                    }
                    else if (mCurrItemDataName == "cheek")
                    {
                        if (!mRougeCourse)
                        {
                            mRougeCourse = true;
                            mRougeAni = TallenorGlobalDefs.AddChild(mCharacterTrans.gameObject, Resources.Load("Prop/spa@saihong") as GameObject);
                            mCharacterAnimationPlayer.enabled = false;
                        }
                    }
                    
                    // res Tween
                    Vector3[] path = new Vector3[]{ new Vector3(-0.2f, 0, 0), new Vector3(-0.06f, -0.018f, 0) };
                    iTween.MoveTo(resTarget, iTween.Hash("path", path, "movetopath", false, "islocal", true, "time", 0.5f));
                }
                
                // Makeup mode enables prop taps, painting drags and the texture release on item
                // change.
                mMakeUpMode = true;
            }
            else
            {
                // Non-makeup categories leave makeup mode. Painting plays the character's side
                // animation with its audio; because the coroutine is started by name,
                // StopCoroutine with that name can restart it cleanly.
                if (mCurrItemDataName == "painting")
                {
                    StopCoroutine("StopPalyOperationAnimation");
                    StartCoroutine("StopPalyOperationAnimation", mData.mCharacterLeftORRight.AnimName);
                    
                    PlayAudio(mData.mCharacterLeftORRight.AnimAudioData);
                }
                mMakeUpMode = false;
            }
            
            {
                
                // The view focuses on the first category name of the current UI category, using
                // that category's focus data. A duration of -1 lets FocusSceneContent compute one.
                string categoryName = mCurrUICategoryData.Categories [0];
                
                {
                    var dressCategoryInfo = mDressAssetManager.GetDressCategoryInfo(categoryName);
                    
                    StartCoroutine(FocusSceneContent(dressCategoryInfo.focusPos,
                                                     Vector3.one * dressCategoryInfo.focusScale, 
                                                     dressCategoryInfo.focusAngle,
                                                     -1));
                }
            }
            
        }
    }
    
    
    private void OnMiniStoreFinished(GameStoreController.EventState pState)
    {
        // After a purchase, each style icon in the grid recomputes Locked. An icon stays locked
        // only while its model pack is locked and the item is not reward-unlocked. Icons without
        // style data are skipped.
        if (pState == GameStoreController.EventState.BuySuccessful)
        {
            UIGrid iconUiGrid = mUiDressIconPanel.GetComponentInChildren<UIGrid>();
            if (iconUiGrid != null)
            {
                GameUIDressIconSpriteButton[] iconItems = iconUiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
                foreach (var iconItem in iconItems)
                {
                    var itemData = iconItem.ItemData as TallenorDressStyleCategoryItemData;
                    if (itemData == null)
                    {
                        continue;
                    }
                    
                    var dressItem  = itemData.StyleItemInfo;
                    var modelPack  = dressItem.modelPack;
                    iconItem.Locked = mDressAssetManager.DressModelPackIsLocked(modelPack) && !mDressController.DressItemIsRewardUnlocked(itemData.StyleItemInfo.modelItem);
                }
            }
        }
    }
    
    /// <summary>
    /// Animates toward the InitContent framing: position (0.13, -3.2, 0), scale 6 and angle 0.
    /// FocusSceneContent keeps the current X, so only Y and Z of the position change.
    /// </summary>
    private void resetCharacterPos()
    {
        StartCoroutine(FocusSceneContent(new Vector3(0.13f, -3.2f, 0),
                                         Vector3.one * 6,
                                         0,
                                         -1));
    }
    
    /// <summary>
    /// Shows the pressed look only while UI touch is allowed and the panel is fully shown.
    /// </summary>
    private void OnDressIconItemPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown)
    {
        if (!AllowUITouch)
        {
            return;
        }
        
        if (!mUiDressIconTransition.IsShowed)
        {
            return;
        }
        
        if (pItem is GameUIDressIconSpriteButton)
        {
            GameUIDressIconSpriteButton iconItem = pItem as GameUIDressIconSpriteButton;
            iconItem.Pressed = pIsDown;
        }
    }
    
    
    private void OnDressIconClearItemPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, bool pIsDown)
    {
        if (!AllowUITouch)
        {
            return;
        }
        
        if (!mUiDressIconTransition.IsShowed)
        {
            return;
        }
        
        if (pItem is GameUIDressIconSpriteButton)
        {
            GameUIDressIconSpriteButton iconItem = pItem as GameUIDressIconSpriteButton;
            iconItem.Pressed = pIsDown;
        }
    }
    
    private void OnDressIconClearItemClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem)
    {
        if (!AllowUITouch)
        {
            return;
        }
        
        if (!mUiDressIconTransition.IsShowed)
        {
            return;
        }
        
        // Clear queues removal of every dressed item in the current category and leaves makeup
        // mode. PlayUpdate applies the removal when ready.
        mDressController.PrepareRemoveStyleItemsByUICategory(mCurrUICategoryData);
        mMakeUpMode = false;
        mPlayStatus = PlayStatus.DressPrepare;
    }
    
    protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
    {
        bool ret = true;
        // Back returns to the Dress scene and Next goes to Photo, both ending play. Any other
        // button is passed to the base class.
        switch (pButton.ButtonId)
        {
        case GameButtonId.Common_Back:
            GameMainController.SharedController.WillSwitchNextScene(GameSceneId.Dress);
            PlayEnd();
            break;
        case GameButtonId.Common_Next:
            GameMainController.SharedController.WillSwitchNextScene(GameSceneId.Photo);
            PlayEnd();
            break;
        default:
            ret = false;
            break;
        }
        
        if (!ret)
        {
            ret = base.ProcessButtonClick(pButton);
        }
        
        return ret;
    }
    
    public override bool ProcessBackEvent()
    {
        if (base.ProcessBackEvent())
        {
            return true;
        }
        
        // Back is handled here only in DressPlay. It steps back one category step, and from step 0
        // that leads to the Map scene.
        if (mPlayStatus != PlayStatus.DressPlay)
        {
            return false;
        }
        SwitchDressUICategoryStep(false);
        
        return true;
    }
    
    
    // 初始化当前UI Category Step Data
    private void InitUICategoryStepData()
    {
        #region 检查
        
        // Nothing is built for an index at or past the step count. The array is sized to that
        // count on first use and keeps earlier slots across steps.
        if (mCurrDressUICategoryStepIndex >= mData.DressCategoryStepOrders.Length)
        {
            return;
        }
        #endregion
        
        #region 初始化结构
        
        if (mDressUICategoryStepDatas == null)
        {
            mDressUICategoryStepDatas = new GameDressUICategoryStepData [mData.DressCategoryStepOrders.Length];
        }
        #endregion
        // Each step starts with the dressed slots recorded for the step before it. Step 0 has no
        // predecessor and starts empty.
        var stepData = new GameDressUICategoryStepData();
        
        // 继承当前Step之前的Dress信息
        if (mCurrDressUICategoryStepIndex > 0)
        {
            stepData.AddDressedSlotInfo(mDressUICategoryStepDatas [mCurrDressUICategoryStepIndex - 1].DressedSlotInfo);
        }
        
        // Walks every makeup sub-category. Categories that are missing, hidden from the panel or
        // without item packs are skipped.
        var subCategoryInfos = mData.DressUISubCategoryInfos(GameDressMainCategory.Makeup);
        foreach (string subCategoryName in subCategoryInfos.Values)
        {
            // 初始化UI Category Data
            var uiCategoryData = mDressAssetManager.DressUICategoryData(subCategoryName);
            
            if ((uiCategoryData == null) || !uiCategoryData.ShouldShowInPanel)
            {
                continue;
            }
            
            var itemPackDatas = uiCategoryData.CategoryItemPackDatas;
            
            if (itemPackDatas == null || itemPackDatas.Count <= 0)
            {
                continue;
            }
            
            var itemDatas             = new List<TallenorDressIconCategoryItemData>();
            
            foreach (var itemPackData in itemPackDatas)
            {
                // Packs and items must pass the step's compatibility checks. Items also need both
                // an icon name and an atlas icon name, and style items from hidden model packs are
                // left out.
                if (!stepData.IsCompatibleWithCategoryData(itemPackData))
                {
                    continue;
                }
                var curItemDataLs = itemPackData.ItemDatas;
                foreach (var itemData in curItemDataLs.Values)
                {
                    // 筛选条件，是否存在icon名称
                    if (string.IsNullOrEmpty(itemData.itemInfo.icon) || string.IsNullOrEmpty(itemData.itemInfo.iconInUiAtlas))
                    {
                        continue;
                    }
                    
                    // 判断是否符合当前选中所有物品信息
                    if (!stepData.IsCompatibleWithIconItemData(itemData))
                    {
                        continue;
                    }
                    
                    if (itemData is TallenorDressStyleCategoryItemData && mDressAssetManager.DressModelPackIsHidden(((TallenorDressStyleCategoryItemData)itemData).StyleItemInfo.modelPack))
                    {
                        continue;
                    }
                    
                    itemDatas.Add(itemData);
                }
                
                // itemDatas is created once per category and grows across its packs, so each call
                // passes every item gathered so far for that category.
                stepData.AddAvailableIconItemDatas(uiCategoryData, itemDatas);
            }
        }
        
        // Stored at the current index, where SwitchDressUiCategoryButtons,
        // SwitchUiDressIconButtons and SwitchDressUICategoryStep read it.
        mDressUICategoryStepDatas [mCurrDressUICategoryStepIndex] = stepData;
    }
    
    // 切换指定UI Category Step对应的UI Category
    private void SwitchDressUiCategoryButtons(UIPanel pUIPanel)
    {
        // Destroy takes effect at the end of the frame, so old buttons are deactivated first to
        // vanish at once.
        UIGrid uiGrid = pUIPanel.GetComponentInChildren<UIGrid>();
        
        // Destroy Old Buttons
        GameUIDressCategoryFrameSpriteButton[] oldButtons = uiGrid.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
        
        foreach (var button in oldButtons)
        {
            button.gameObject.SetActive(false);
            Destroy(button.gameObject);
        }
        
        
        // Buttons are built only for a valid step index. Each is wired to the category handlers,
        // and the one whose data equals mCurrUICategoryData is selected.
        if (mCurrDressUICategoryStepIndex >= 0 && mCurrDressUICategoryStepIndex < mData.DressCategoryStepOrders.Length)
        {
            
            var musicOn   = mMainController.MusicIsOn;
            
            List<TallenorUIDressCategoryData> availableCategoryDatas = mDressUICategoryStepDatas [mCurrDressUICategoryStepIndex].AvailableUICategoryDatas;
            
            for (int i = 0; i < availableCategoryDatas.Count; i++)
            {
                var uiCategoryData = availableCategoryDatas [i];
                
                // Add New Button
                GameObject categoryItemObject = TallenorGlobalDefs.AddChild(uiGrid.gameObject, uiCategoryButtonObjectPrefab);
                
                if (categoryItemObject == null)
                {
                    continue;
                }
                
                GameUIDressCategoryFrameSpriteButton itemButton = categoryItemObject.GetComponent<GameUIDressCategoryFrameSpriteButton>();
                
                itemButton.onWidgetClicked += OnDressCategoryButtonClicked;
                itemButton.onWidgetPressed += OnDressCategoryButtonPressed;

                
                itemButton.ItemUiAtlas = mNeedMatchedUIAtlas;
                itemButton.ItemData    = uiCategoryData;
                
                
                var buttonSoundPlayer = itemButton.GetComponent<UIPlaySound>();
                if (buttonSoundPlayer != null)
                {
                    buttonSoundPlayer.enabled = musicOn;
                }
                
                // 切换当前Category按钮的选择状态
                if (mCurrUICategoryData == uiCategoryData)
                {
                    SwitchUICategoryButton(itemButton);
                }
                
            }

            
            // 对Category Panel进行重置
            Vector3 currUiPos = pUIPanel.transform.localPosition;
            // The panel returns to its recorded Y with a zero clip offset, undoing any scroll, and
            // the grid lays the buttons out again.
            currUiPos.y = mUiDressCategoryPanelOriginPosY;
            pUIPanel.transform.localPosition = currUiPos;
            
            pUIPanel.clipOffset = Vector2.zero;
            
            uiGrid.repositionNow = true;
        }
    }
    
    // 切换指定Category对应的UI界面
    private void SwitchUiDressIconButtons(UIPanel pUIPanel, TallenorUIDressCategoryData pUICategoryData)
    {
        // Replaces the icons with those of the given category, or just removes them when it is
        // null. It releases the old item's textures, switches the current category name, clears
        // props, builds new icons with lock, new and selection flags, and sets up the tool for an
        // item already dressed.
        if ((mCurStyleItemData != null) && mMakeUpMode)
        {
            var packData = mCurStyleItemData.linkedModelPackBundleData;
            foreach (var info in mCurStyleItemData.linkedModelItemInfo.materialInfos)
            {
                packData.UnuseTexture(info.commonPropertyInfo.textures [0]);
            }
            packData.CleanAllUnusedDatas();

            mDressAssetManager.CleanAllUnusedModelDatas();
        }
        mCurStyleItemData = null;
        
        UIGrid uiGrid = pUIPanel.GetComponentInChildren<UIGrid>();
        
        // Destory Old Icon items
        List<TallenorAssetBundleRefData> oldUiIconItemPacks = new List<TallenorAssetBundleRefData>();
        // The old icons' pack references are collected and their ItemData cleared. The packs are
        // cleaned only at the end, after the new icons have taken what they need.
        GameUIDressIconSpriteButton[] oldIconItems = uiGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>();
        
        foreach (var iconItem in oldIconItems)
        {
            if (iconItem.ItemData != null && iconItem.ItemData.linkedIconPackBundleData != null)
            {
                oldUiIconItemPacks.Add(iconItem.ItemData.linkedIconPackBundleData);
                iconItem.ItemData = null;
            }
            
            iconItem.gameObject.SetActive(false);
            Destroy(iconItem.gameObject);
        }
        
        // 设置panel的位置
        if (pUICategoryData != null)
        {
            // Lipstick, lip gloss and eyeliner panels sit at x = -205, all others at -215.
            if (pUICategoryData.Categories [0] == "lipstick" || pUICategoryData.Categories [0] == "lip_gloss" || pUICategoryData.Categories [0] == "eyeliner")
            {
                Vector3 currUiPos = pUIPanel.transform.localPosition;
                currUiPos.x = -205f;
                pUIPanel.transform.localPosition = currUiPos;
            }
            else
            {
                Vector3 currUiPos = pUIPanel.transform.localPosition;
                currUiPos.x = -215f;
                pUIPanel.transform.localPosition = currUiPos;
            }
        }
        
        // Add New Icon items
        if (pUICategoryData != null)
        {
            
            // 生成当前按钮  
            var musicOn = mMainController.MusicIsOn;
            
            // Categories that allow clearing get a "__Clear" button wired to the clear handlers.
            if (mData.DressUICategoryAllowCleaned(pUICategoryData.Name))
            {
                GameObject clearItemObject       = TallenorGlobalDefs.AddChild(uiGrid.gameObject, uiIconClearItemObjectPrefab);
                clearItemObject.name = "__" + "Clear";
                
                GameUIDressIconSpriteButton clearItemButton = clearItemObject.GetComponent<GameUIDressIconSpriteButton>();
                Vector3 newPostion             = clearItemObject.transform.position;
                newPostion.y = 50f;
                clearItemButton.onWidgetClicked += OnDressIconClearItemClicked;
                clearItemButton.onWidgetPressed += OnDressIconClearItemPressed;
                
                var buttonSoundPlayer = clearItemButton.GetComponent<UIPlaySound>();
                if (buttonSoundPlayer != null)
                {
                    buttonSoundPlayer.enabled = musicOn;
                }
            }
            
            // Leaving eyeliner, eyeshadow or cheek re-enables the idle player and destroys that
            // category's animation object if it still exists.
            if (mCurrItemDataName == "eyeliner")
            {
                mCharacterAnimationPlayer.enabled = true;
                if (mEyelineAni != null)
                {
                    Destroy(mEyelineAni);
                }
            }
            else if (mCurrItemDataName == "eyeshadow")
            {
                mCharacterAnimationPlayer.enabled = true;
                if (mEyeshadowAni != null)
                {
                    Destroy(mEyeshadowAni);
                }
            }
            else if (mCurrItemDataName == "cheek")
            {
                mCharacterAnimationPlayer.enabled = true;
                if (mRougeAni != null)
                {
                    Destroy(mRougeAni);
                }
            }
            
            // From here on, mCurrItemDataName holds the new category name. The click, drag and
            // cleanup code compare this name against literal strings.
            mCurrItemDataName = pUICategoryData.Name;
            Debug.LogWarning(mCurrItemDataName);
            var collider = mPropRootTrans.GetComponentsInChildren<BoxCollider>();
            
            foreach (BoxCollider item in collider)
            {
                Destroy(item.gameObject);
            }
            
            if (resTarget != null)
            {
                resTarget = null;
            }
            
            // The prefab is reset and then chosen by category name. A name with no case leaves it
            // null.
            mCurrUiIconItemObjectPrefab = null;
            TallenorGlobalDefs.CleanUnusedAssets();
            getCurUiIconItemObject(mCurrItemDataName);
            
            // The icons come from the data InitUICategoryStepData prepared for the current step.
            List<TallenorDressIconCategoryItemData> availableItemDatas = mDressUICategoryStepDatas [mCurrDressUICategoryStepIndex].GetAvailableIconItemDatas(pUICategoryData);
            
			foreach (var itemData in availableItemDatas)
            {
                // Add New Item
                
                GameObject iconItemObject       = TallenorGlobalDefs.AddChild(uiGrid.gameObject, mCurrUiIconItemObjectPrefab);
                
                if (iconItemObject == null)
                {
                    continue;
                }
                
                GameUIDressIconSpriteButton iconItemButton = iconItemObject.GetComponent<GameUIDressIconSpriteButton>();
                iconItemButton.onWidgetClicked += OnDressIconItemClicked;
                iconItemButton.onWidgetPressed += OnDressIconItemPressed;
                
                iconItemButton.ItemData = itemData;
                
                //任何不锁定的Icon按钮名字以'_'开头，锁定的则不加前缀
                iconItemObject.name = (iconItemButton.Locked ? string.Empty : "_") + itemData.itemInfo.name;
                
                // Style Item的处理

                if (itemData is TallenorDressStyleCategoryItemData)
                {
                    TallenorDressStyleCategoryItemData dressItemData = (TallenorDressStyleCategoryItemData)itemData;
                    var dressItem = dressItemData.StyleItemInfo;
                    
                    // 设置所有按钮的选择状态ok
                    iconItemButton.Selected = mDressController.StyleItemIsDressed(itemData.itemInfo.name);
                    
                    // A dressed item becomes the current item. For makeup categories, its step and
                    // prop are set up again, so the tool for the already chosen item is ready
                    // without another click.
                    if (iconItemButton.Selected)
                    {
                        mCurStyleItemData = dressItemData;
                        
                        if (mData.DressUICategoryAllowMakeup(mCurrItemDataName))
                        {
                            int index = mData.GetDressMakeUpIndex(mCurrItemDataName);
                            SwitchMakeupStep(index);

                            if (!mData.DressUICategoryAllowOnceMakeup(mCurrItemDataName))
                            {
                                resTarget = TallenorGlobalDefs.AddChild(mPropRootTrans.gameObject, Resources.Load(mData.GetDressMakeUpPropName(pUICategoryData.Name)) as GameObject);
                                resTarget.transform.localPosition = new Vector3(-0.2f, 0, 0);
                                
                                var transfersource = resTarget.GetComponentsInChildren<Transform>();
                                for (int i = 0; i < transfersource.Length; i++)
                                {
                                    if (transfersource [i].tag == "Res_Point")
                                    {
                                        resPoint = transfersource [i].gameObject;
                                    }
                                }
                                // res Tween
                                Vector3[] path = new Vector3[]{ new Vector3(-0.2f, 0, 0), new Vector3(-0.06f, -0.018f, 0) };
                                iTween.MoveTo(resTarget, iTween.Hash("path", path, "movetopath", false, "islocal", true, "time", 0.5f));
                            }
                            mMakeUpMode = true;
                        }
                        else
                        {
                            mMakeUpMode = false;
                        }
                    }
                    
                    // Locked while the model pack is locked, unless the item is reward-unlocked.
                    // IsNew is shown only on unlocked items that their pack marks as newly
                    // unlocked.
                    iconItemButton.Locked = mDressAssetManager.DressModelPackIsLocked(dressItem.modelPack) && !mDressController.DressItemIsRewardUnlocked(dressItemData.StyleItemInfo.modelItem);
                    iconItemButton.IsNew  = !iconItemButton.Locked && mDressAssetManager.DressStylePackIsItemNewUnlocked((TallenorDressStylePackInfo)(dressItemData.linkedIconPackBundleData.IconPackInfo), dressItem.id); 
                }
                else if (itemData is TallenorDressSkinCategoryItemData)
                {
                    iconItemButton.Selected = mDressController.StyleItemIsSkinned(itemData.itemInfo.name);
                }
                
                // Every icon's collider becomes a 200 by 114 box centred on the button.
                var buttonCollider = iconItemButton.gameObject.GetComponent<BoxCollider>();
                buttonCollider.center = new Vector3(0, 0, 0);
                buttonCollider.size   = new Vector3(200, 114, 0);
                
                var buttonSoundPlayer = iconItemButton.GetComponent<UIPlaySound>();
                if (buttonSoundPlayer != null)
                {
                    buttonSoundPlayer.enabled = musicOn;
                }
                
            }
            
            // 排序
            uiGrid.sorting = UIGrid.Sorting.Alphabetic;
            
            // Sorting is alphabetic by object name, and the grid lays the icons out again.
            uiGrid.repositionNow = true;
            // 对Icon Panel进行重置
            Vector3 currUiPos = pUIPanel.transform.localPosition;
            currUiPos.y = mUiDressIconPanelOriginPosY;
            pUIPanel.transform.localPosition = currUiPos;
            
            pUIPanel.clipOffset = Vector2.zero;
            
            // A new category starts scrolled, so the appear spring slides the icons in. For
            // example, 7 items at 3 per line give (7 + 3 - 1) / 3 = 3 lines. With a cell height of
            // 100, the panel moves up 300 and the clip offset down 300. DressIconPanelAppear then
            // springs to y + clipOffset.y, which is back at the origin.
            if (pUICategoryData.IsNew)
            {
                int gridLines = (availableItemDatas.Count + uiGrid.maxPerLine - 1) / uiGrid.maxPerLine;
                float offsetYForGridLines = gridLines * uiGrid.cellHeight;
                pUIPanel.transform.localPosition  += new Vector3(0, offsetYForGridLines, 0);
                pUIPanel.clipOffset               -= new Vector2(0, offsetYForGridLines);
            }
        }
        
        // 在重置之后，清除无用数据
        foreach (var packData in oldUiIconItemPacks)
        {
            // Cleaned only now, so data shared with the new icons is still in use and survives.
            packData.CleanAllUnusedDatas();
        }
        
        mDressAssetManager.CleanAllUnusedUiAtlasDatas();
        
        mGameMainController.RequestCleanAssets();
        
	}

	/// <summary>
	/// Maps a category name to its icon prefab; for example, "eyecolor" uses the pupil prefab and
	/// "cheek" the rouge prefab. Unknown names leave mCurrUiIconItemObjectPrefab unchanged.
	/// </summary>
	private void getCurUiIconItemObject(string pItemDataName)
	{
		switch(pItemDataName)
		{
			case "eyebrow": mCurrUiIconItemObjectPrefab = uiIconItemObjectPrefab_eyebrows_shap; break;
		    case "eyelash": mCurrUiIconItemObjectPrefab = uiIconItemObjectPrefab_eyelash; break;
		    case "eyeliner": mCurrUiIconItemObjectPrefab = uiIconItemObjectPrefab_eyeline; break;
		    case "eyeshadow": mCurrUiIconItemObjectPrefab = uiIconItemObjectPrefab_eyeshadow; break;
		    case "lip_gloss": mCurrUiIconItemObjectPrefab = uiIconItemObjectPrefab_lip_gloss; break;
		    case "lipstick": mCurrUiIconItemObjectPrefab = uiIconItemObjectPrefab_lipstick; break;
		    case "painting": mCurrUiIconItemObjectPrefab = uiIconItemObjectPrefab_painting; break;
		    case "eyecolor": mCurrUiIconItemObjectPrefab = uiIconItemObjectPrefab_pupil; break;
		    case "cheek": mCurrUiIconItemObjectPrefab = uiIconItemObjectPrefab_rouge; break;
		}
	}
    
    // 切换UI Category按钮
    private bool SwitchUICategoryButton(GameUIDressCategoryFrameSpriteButton pCategoryButton)
    {
        
        // Deselects the old button and clears the current category. A non-null new button is
        // selected and its data becomes mCurrUICategoryData, so passing null leaves no category.
        // The method returns true in every case.
        if (mCurrSelectedCategoryButton != null)
        {
            mCurrSelectedCategoryButton.Selected = false;
            mCurrUICategoryData                  = null;
        }
        
        // 设置当前选择为选中状态
        mCurrSelectedCategoryButton = pCategoryButton;
        
        if (mCurrSelectedCategoryButton != null)
        {
            mCurrSelectedCategoryButton.Selected = true;
            mCurrUICategoryData                  = mCurrSelectedCategoryButton.ItemData;
        }
        return true;
        
    }
    
    private void UpdateIdleAnimation()
    {
    }
    
    // 切换浏览到不同dress的步骤
    private void SwitchDressUICategoryStep(bool pToNext)
    {
        
        // Moving forward builds the next step's data before use, and going past the last step ends
        // play. Stepping back below 0 queues the Map scene and ends play.
        if (pToNext)
        {
            ++mCurrDressUICategoryStepIndex;
            
            if (mCurrDressUICategoryStepIndex < mData.DressCategoryStepOrders.Length)
            {
                InitUICategoryStepData();
            }
            
            // 切换到下一步时，判断是否已经切换到最后一步
            if (mCurrDressUICategoryStepIndex >= mData.DressCategoryStepOrders.Length)
            {
                PlayEnd();
                return;
            }
        }
            
        else
        {
            // Going back reuses the step data already built for that index.
            --mCurrDressUICategoryStepIndex;
            
            // 切换到前一步时，判断是否已经从第一步切换出来
            if (mCurrDressUICategoryStepIndex < 0)
            {
                mGameMainController.WillSwitchNextScene(GameSceneId.Map);
                PlayEnd();
                return;
            }
        }
        
        // The step's first available category becomes current, so the step must have at least one,
        // or the index 0 access throws. Clearing the selected button lets the rebuild in
        // PlayUpdate select the matching new button.
        List<TallenorUIDressCategoryData> availableCategoryDatas = mDressUICategoryStepDatas [mCurrDressUICategoryStepIndex].AvailableUICategoryDatas;
        mCurrUICategoryData                = availableCategoryDatas [0];
        mCurrSelectedCategoryButton        = null;
        
        // 切换按钮状态和面板显示状态
        mPlayStatus = PlayStatus.DressIconPrepare;
        
        UpdateDressPanel(true);
        
        UpdateIdleAnimation();
    }
    
    // 更新两个Dress Panel
    private void UpdateDressPanel(bool pUpdateCategory)
    {
        // Records whether the category buttons must be rebuilt too, then hides the icon panel.
        // PlayUpdate sees it hidden and does the rebuild.
        mUICategoryPanelShouldUpdated = pUpdateCategory;
        mUiDressIconTransition.Disappear();
    }
    
    /// <summary>
    /// Scrolling is off during the animation. The panel springs at strength 13 to its position plus
    /// the clip offset's Y. The loop checks once per frame; when the spring reports finished, the
    /// end action runs and scrolling resumes.
    /// </summary>
    private IEnumerator DressIconPanelAppear(float pNormalizedTime, System.Action pEndAction)
    {
        
        var scrollView = mUiDressIconTransition.GetComponent<UIScrollView>();
        scrollView.enabled = false;
        var uiPanel    = mUiDressIconTransition.GetComponent<UIPanel>();
        
        var initLocalPos = uiPanel.transform.localPosition;
        initLocalPos.y += uiPanel.clipOffset.y;
        var cltSpringPanel = SpringPanel.Begin(mUiDressIconTransition.gameObject, initLocalPos, 13.0f);
        
        var isFinished = false;
        cltSpringPanel.onFinished = delegate()
        {
            isFinished = true;
        };
        
        while (!isFinished)
        {
            yield return new WaitForEndOfFrame();
        }
        
        if (pEndAction != null)
        {
            pEndAction();
        }
        
        scrollView.enabled = true;
    }
    
    private IEnumerator DressIconPanelDisappear(float pNormalizedTime, System.Action pEndAction)
    {
        
        var scrollView = mUiDressIconTransition.GetComponent<UIScrollView>();
        scrollView.enabled = false;
        var uiPanel    = mUiDressIconTransition.GetComponent<UIPanel>();
        
        var initLocalPos = uiPanel.transform.localPosition;
        // The target lies further down by the clip region height. For example, y 0, clip offset 0
        // and a height of 400 give -400, moving the icons out of the clipped area.
        initLocalPos.y += (uiPanel.clipOffset.y -  uiPanel.baseClipRegion.w);
        var cltSpringPanel = SpringPanel.Begin(mUiDressIconTransition.gameObject, initLocalPos, 13.0f);
        
        var isFinished = false;
        cltSpringPanel.onFinished = delegate()
        {
            isFinished = true;
        };
        
        while (!isFinished)
        {
            yield return new WaitForEndOfFrame();
        }
        
        if (pEndAction != null)
        {
            pEndAction();
        }
        
        scrollView.enabled = true;
    }
    
    /// <summary>
    /// Only one focus runs at a time. A new call sets the force-stop flag and waits until the
    /// running one clears mContentIsFocusing, then takes over.
    /// </summary>
    private IEnumerator FocusSceneContent(Vector3 pPosition, Vector3 pScale, float pCharacterAngle, float pDuration)
    {
        if (mContentIsFocusing)
        {
            mContentFocusForceStop = true;
        }

        while (mContentIsFocusing)
        { 
            yield return new WaitForEndOfFrame(); 
        }

        mContentIsFocusing = true;

        // The target X is replaced by the current X, so only Y and Z of the position move.
        pPosition.x       = mCharacterRootTrans.localPosition.x;
        var dressAngle       = mCharacterTrans.localEulerAngles;
        dressAngle.y         = TallenorGlobalDefs.WrapAngle(dressAngle.y);
        pCharacterAngle      = TallenorGlobalDefs.WrapAngle(pCharacterAngle);

        var deltaAngle       = TallenorGlobalDefs.WrapAngle(pCharacterAngle - dressAngle.y);
        
        // A negative duration means automatic: position distance / 4, plus scale distance, plus
        // the absolute angle change / 90, clamped to 1..2 seconds. Moving 2 units (0.5) at equal
        // scale (0) while turning 45 degrees (0.5) gives 1.0. Growing from scale 1 to 6 alone adds
        // about 8.66 and clamps to 2.
        if (pDuration < 0)
        {
            pDuration = Vector3.Distance(pPosition, mCharacterRootTrans.localPosition) / 4
                            + Vector3.Distance(pScale, mCharacterRootTrans.localScale);
            pDuration += Mathf.Abs(deltaAngle) / 90.0f;
            pDuration = Mathf.Clamp(pDuration, 1, 2);
        }

        var deltaTime = 0.0f;
        
        // lerp location角度
        while (deltaTime < pDuration)
        {
            // Each frame lerps from the current value toward the target with t = elapsed /
            // duration, so the motion slows as it nears the target. The values are snapped exactly
            // after the loop. A force stop leaves the pose where it is and clears both flags.
            deltaTime += Time.deltaTime;
            pPosition.x = mCharacterRootTrans.localPosition.x;
            mCharacterRootTrans.localPosition = Vector3.Lerp(mCharacterRootTrans.localPosition, pPosition, deltaTime / pDuration);
            mCharacterRootTrans.localScale    = Vector3.Lerp(mCharacterRootTrans.localScale, pScale, deltaTime / pDuration);
            
            // Only the Y angle is interpolated; X and Z are copied from the current rotation each
            // frame.
            dressAngle.y     = Mathf.Lerp(dressAngle.y, pCharacterAngle, deltaTime / pDuration);
            dressAngle.x     = mCharacterTrans.localEulerAngles.x;
            dressAngle.z     = mCharacterTrans.localEulerAngles.z;
            mCharacterTrans.localEulerAngles = dressAngle;
			
            FitToBackgroundEdges();

            if (mContentFocusForceStop)
            {
                mContentFocusForceStop = false;
                mContentIsFocusing = false;

                yield break;
            }
            
            yield return new WaitForEndOfFrame();
        }

        pPosition.x = mCharacterRootTrans.localPosition.x;
        mCharacterRootTrans.localPosition = pPosition;
        mCharacterRootTrans.localScale    = pScale;
        
        dressAngle.y     = pCharacterAngle;
        dressAngle.x     = mCharacterTrans.localEulerAngles.x;
        dressAngle.z     = mCharacterTrans.localEulerAngles.z;
        mCharacterTrans.localEulerAngles = dressAngle;
		
        FitToBackgroundEdges();
        
        mContentIsFocusing = false;
    }
    
    /// <summary>
    /// Keeps the background edge band in view. If the upper edge projects below
    /// mBackgroundUpperEdgeScreenPosY, the character root is moved vertically by the world offset
    /// that brings it to that line. Otherwise the lower edge is checked against
    /// mBackgroundLowerEdgeScreenPosY. At most one edge is corrected per call.
    /// </summary>
    void FitToBackgroundEdges()
    {
        if (mBackgroundTrans == null || mCharacterRootTrans == null)
        {
            return;
        }

        // Half the background height scaled by the edge ratio; for example, local scale 1, height
        // 1000 and ratio 0.5 give 250.
        float dHalfHeight = mBackgroundTrans.localScale.y * mBackground.height * mBackgroundEdgeRatio / 2;
        Vector3 offset; // world offset

        // Upper Edge
        Vector3 targetPos = mBackgroundTrans.localPosition;
        targetPos.y += dHalfHeight;
        targetPos = mBackgroundRootTrans.TransformPoint(targetPos); // local -> world

        Vector3 targetScreenPos = mMainCamera.WorldToScreenPoint(targetPos);
        if (targetScreenPos.y < mBackgroundUpperEdgeScreenPosY)
        {
            offset = TallenorGlobalDefs.GetWorldPos(mMainCamera, new Vector2(Screen.width / 2, mBackgroundUpperEdgeScreenPosY), targetPos.z) - targetPos;
            offset.x = 0;
            offset.z = 0;

            mCharacterRootTrans.position += offset;
            return;
        }

        // Lower Edge
        targetPos = mBackgroundTrans.localPosition;
        targetPos.y -= dHalfHeight;
        targetPos = mBackgroundRootTrans.TransformPoint(targetPos);

        targetScreenPos = mMainCamera.WorldToScreenPoint(targetPos);
        if (targetScreenPos.y > mBackgroundLowerEdgeScreenPosY)
        {
            offset = TallenorGlobalDefs.GetWorldPos(mMainCamera, new Vector2(Screen.width / 2, mBackgroundLowerEdgeScreenPosY), targetPos.z) - targetPos;
            offset.x = 0;
            offset.z = 0;

            mCharacterRootTrans.position += offset;
        }
    }
    
    /// <summary>
    /// DressPlay reopens UI and scene touch.
    /// </summary>
    private void ResumeDressPlayStatus()
    {
        mPlayStatus = PlayStatus.DressPlay;
    }
    
    /// <summary>
    /// Negative indices are ignored. Otherwise the step data is loaded and the index recorded, and
    /// the kit receives the layer, a brush from the brush mask, a paint mask from the canvas mask,
    /// and a pattern from the item texture.
    /// </summary>
    private void SwitchMakeupStep(int pStepIndex)
    {
        if (pStepIndex < 0)
        {
            return;
        }
        initMakeUpStepData(pStepIndex);
        mCurrMakeupStepIndex = pStepIndex;
        
        mMakeupKit.SetCurrentCanvasLayer(mCurrMakeupStepData.layerId);
        mMakeupKit.CurrentBrush       = new TallenorMakeupBrush(mCurrMakeupStepData.brushMask);
        // Default size is (MaskWidth + 1) / 2 / 4; for a MaskWidth of 63, that is 64 / 2 / 4 = 8.
        // initMakeUpBrushSize overrides it for most steps.
        mMakeupKit.CurrentBrush.Size  = (mMakeupKit.CurrentBrush.MaskWidth + 1) / 2 / 4;
        mMakeupKit.CurrentPaintMask   = new TallenorMakeupMask(mCurrMakeupStepData.canvasMask);
        mMakeupKit.CurrentPattern     = new TallenorMakeupPattern(mCurrMakeupStepData.patternMask, mCurrMakeupStepData.patternFillMode);
        initMakeUpBrushSize(pStepIndex);
    }
    
    private void initMakeUpBrushSize(int pStepIndex)
    {
        Debug.LogWarning("pStepIndex" + pStepIndex);
        // With a MaskWidth of 63, steps 0, 2, 3 and 4 use (63 + 1) / 2 = 32, steps 1 and 7 use 63,
        // and steps 5 and 6 keep the default of 8.
        switch (pStepIndex)
        {
        case 0:
            mMakeupKit.CurrentBrush.Size = (mMakeupKit.CurrentBrush.MaskWidth + 1) / 2;
            break;
        case 1:
            mMakeupKit.CurrentBrush.Size = mMakeupKit.CurrentBrush.MaskWidth;
            break;
        case 2:
            mMakeupKit.CurrentBrush.Size = (mMakeupKit.CurrentBrush.MaskWidth + 1) / 2;
            break;
        case 3:
            mMakeupKit.CurrentBrush.Size = (mMakeupKit.CurrentBrush.MaskWidth + 1) / 2;
            break;
        case 4:
            mMakeupKit.CurrentBrush.Size = (mMakeupKit.CurrentBrush.MaskWidth + 1) / 2;
            break;
        case 5:
            // nothing
            break;
        case 6:
            // nothing
            break;
        case 7:
            mMakeupKit.CurrentBrush.Size = mMakeupKit.CurrentBrush.MaskWidth;
            break;
        default:
            break;



		}
    }

    /// <summary>
    /// Unloads the previous step's masks, then loads the masks for steps 0 to 4 from Resources. The
    /// pattern is taken through the pack's UseTexture from the current item's first material
    /// texture, so mCurStyleItemData must be set. Other indices have no case.
    /// </summary>
    private void initMakeUpStepData(int pStepIndex)
    {
        // 销毁原笔刷、吸管内存
        if (mCurrMakeupStepIndex != -1)
        {
            Resources.UnloadAsset(mCurrMakeupStepData.brushMask);
            mCurrMakeupStepData.brushMask = null;
            Resources.UnloadAsset(mCurrMakeupStepData.eraseMask);
            mCurrMakeupStepData.eraseMask = null;
            Resources.UnloadAsset(mCurrMakeupStepData.canvasMask);
            mCurrMakeupStepData.canvasMask = null;
            Resources.UnloadAsset(mCurrMakeupStepData.patternMask);
            mCurrMakeupStepData.patternMask = null;
        }
        // 加载新内存
        TallenorDressModelPackBundleRefData packData;
        TallenorDressMaterialInfo materialInfo;
        Texture2D patternTexture;
		switch (pStepIndex)
		{
			case 0:// 唇彩
				mCurrMakeupStepData.stepType       = GameMakeUpSceneManager.MakeupStepType.LipGloss;
				mCurrMakeupStepData.layerId        = (int)GameMakeUpSceneManager.MakeupLayerId.LayerId_LipGloss;
				// Brush and erase masks are the same texture in every case.
				mCurrMakeupStepData.brushMask      = Resources.Load("brush/brush") as Texture2D;
				mCurrMakeupStepData.eraseMask      = Resources.Load("brush/brush") as Texture2D;
				// Lip gloss uses the lipstick canvas mask, and its layer resolves to 1 like
				// lipstick's.
				mCurrMakeupStepData.canvasMask     = Resources.Load("Makeup/lipstick_mask") as Texture2D;
				
				packData                           = mCurStyleItemData.linkedModelPackBundleData;
				materialInfo                       = mCurStyleItemData.linkedModelItemInfo.materialInfos [0];
				// This UseTexture is balanced by the UnuseTexture calls made when the item is
				// replaced, the icons are rebuilt, or the scene is cleaned.
				patternTexture                     = (Texture2D)packData.UseTexture(materialInfo.commonPropertyInfo.textures [0]);
				mCurrMakeupStepData.patternMask    = patternTexture;
				mCurrMakeupStepData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				break;
			case 1:// 腮红
				mCurrMakeupStepData.stepType       = GameMakeUpSceneManager.MakeupStepType.Rouge;
				mCurrMakeupStepData.layerId        = (int)GameMakeUpSceneManager.MakeupLayerId.LayerId_Rouge;
				mCurrMakeupStepData.brushMask      = Resources.Load("brush/brush") as Texture2D;
				mCurrMakeupStepData.eraseMask      = Resources.Load("brush/brush") as Texture2D;
				mCurrMakeupStepData.canvasMask     = Resources.Load("Makeup/cheek_mask") as Texture2D;
				
				packData                           = mCurStyleItemData.linkedModelPackBundleData;
				materialInfo                       = mCurStyleItemData.linkedModelItemInfo.materialInfos [0];
				patternTexture                     = (Texture2D)packData.UseTexture(materialInfo.commonPropertyInfo.textures [0]);
				mCurrMakeupStepData.patternMask    = patternTexture;
				mCurrMakeupStepData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				break;
			case 2:// 眼影
				mCurrMakeupStepData.stepType       = GameMakeUpSceneManager.MakeupStepType.EyeShadow;
				mCurrMakeupStepData.layerId        = (int)GameMakeUpSceneManager.MakeupLayerId.LayerId_EyeShadow;
				mCurrMakeupStepData.brushMask      = Resources.Load("brush/brush_a10") as Texture2D;
				mCurrMakeupStepData.eraseMask      = Resources.Load("brush/brush_a10") as Texture2D;
				mCurrMakeupStepData.canvasMask     = Resources.Load("Makeup/eyeshadow_mask") as Texture2D;
				
				packData                           = mCurStyleItemData.linkedModelPackBundleData;
				materialInfo                       = mCurStyleItemData.linkedModelItemInfo.materialInfos [0];
				patternTexture                     = (Texture2D)packData.UseTexture(materialInfo.commonPropertyInfo.textures [0]);
				mCurrMakeupStepData.patternMask    = patternTexture;
				mCurrMakeupStepData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				break;
			case 3:// 口红
				mCurrMakeupStepData.stepType       = GameMakeUpSceneManager.MakeupStepType.LipStick;
				mCurrMakeupStepData.layerId        = (int)GameMakeUpSceneManager.MakeupLayerId.LayerId_LipStick;
				mCurrMakeupStepData.brushMask      = Resources.Load("brush/brush") as Texture2D;
				mCurrMakeupStepData.eraseMask      = Resources.Load("brush/brush") as Texture2D;
				mCurrMakeupStepData.canvasMask     = Resources.Load("Makeup/lipstick_mask") as Texture2D;
				
				packData                           = mCurStyleItemData.linkedModelPackBundleData;
				materialInfo                       = mCurStyleItemData.linkedModelItemInfo.materialInfos [0];
				patternTexture                     = (Texture2D)packData.UseTexture(materialInfo.commonPropertyInfo.textures [0]);
				mCurrMakeupStepData.patternMask    = patternTexture;
				mCurrMakeupStepData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				break;
			case 4:// 眼线
				mCurrMakeupStepData.stepType       = GameMakeUpSceneManager.MakeupStepType.EyeLine;
				mCurrMakeupStepData.layerId        = (int)GameMakeUpSceneManager.MakeupLayerId.LayerId_EyeLine;
				mCurrMakeupStepData.brushMask      = Resources.Load("brush/brush") as Texture2D;
				mCurrMakeupStepData.eraseMask      = Resources.Load("brush/brush") as Texture2D;
				mCurrMakeupStepData.canvasMask     = Resources.Load("Makeup/eyeline_mask") as Texture2D;
				
				packData                           = mCurStyleItemData.linkedModelPackBundleData;
				materialInfo                       = mCurStyleItemData.linkedModelItemInfo.materialInfos [0];
				patternTexture                     = (Texture2D)packData.UseTexture(materialInfo.commonPropertyInfo.textures [0]);
				mCurrMakeupStepData.patternMask    = patternTexture;
				mCurrMakeupStepData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				break;
			default:
				break;
		}
    }
    
    /// <summary>
    /// Set to mMakeupKit in InitContent and cleared in CleanContent. iconClick and the tap and drag
    /// handlers paint through it.
    /// </summary>
    public TallenorMakeupPaintKit MakeupKit { get; set; }
    
    /// <summary>
    /// Plays a named clip on the character's Animation, waits the clip length, then re-enables the
    /// idle player and restarts its animation. The drag end uses it for the return from looking up
    /// or bowing.
    /// </summary>
    private IEnumerator PalyOperationAnimation(string pAnimationName)
    {
        Debug.LogWarning("PalyOperationAnimation");
        mCharacterTrans.GetComponent<Animation>().Play(pAnimationName);
        var animationClip = mCharacterTrans.GetComponent<Animation>().GetClip(pAnimationName);
        yield return new WaitForSeconds(animationClip.length);
        mCharacterAnimationPlayer.enabled = true;
        mCharacterAnimationPlayer.SwitchAnimation(true);
    }

    /// <summary>
    /// The idle player is stopped and disabled before the clip plays. It stays off until something
    /// re-enables it, such as the drag end's return animation.
    /// </summary>
    private void StopAniPlayOperationAni(string pAnimationName)
    {
        mCharacterAnimationPlayer.StopAnimation();
        mCharacterAnimationPlayer.enabled = false;
        mCharacterTrans.GetComponent<Animation>().Play(pAnimationName);
    }
    
    /// <summary>
    /// Combines StopAniPlayOperationAni with the wait and restart of PalyOperationAnimation. It is
    /// started by name so a repeated painting pick can stop the running one first.
    /// </summary>
    private IEnumerator StopPalyOperationAnimation(string pAnimationName)
    {
        Debug.LogWarning("StopPalyOperationAnimation");
        mCharacterAnimationPlayer.StopAnimation();
        mCharacterAnimationPlayer.enabled = false;
        mCharacterTrans.GetComponent<Animation>().Play(pAnimationName);
        var animationClip = mCharacterTrans.GetComponent<Animation>().GetClip(pAnimationName);
        yield return new WaitForSeconds(animationClip.length);
        mCharacterAnimationPlayer.enabled = true;
        mCharacterAnimationPlayer.SwitchAnimation(true);
    }
    
    /// <summary>
    /// Returns a dressed renderer whose item category equals the name, ignoring case. It returns
    /// null for an empty name or no match, and the first match in the dictionary's enumeration
    /// order otherwise.
    /// </summary>
    private SkinnedMeshRenderer FindCurDressedStyleMeshRenderer(string categoryName)
    {
        if (string.IsNullOrEmpty(categoryName))
        {
            return null;
        }
        
        foreach (var kv in mDressController.mDressedSytleItemLinkedRenderers)
        {
            var curRenderer = kv.Value;
            if (curRenderer != null)
            {
                var curDataDescription = mDressController.GetDressStyleCategoryItemData(curRenderer.gameObject);
                if (curDataDescription != null && curDataDescription.StyleItemInfo.category.Equals(categoryName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return curRenderer;
                }
            }
        }
        return null;
    }
    
    // 场景的手势处理
    
    protected override bool AllowUITouch
    {
        // UI touch is likewise refused outside DressPlay.
        get
        {
            if (mPlayStatus != PlayStatus.DressPlay)
            {
                return false;
            }
            return base.AllowUITouch;
        }
    }
    
    /// <summary>
    /// Handles drags by phase. A drag that starts on the prop paints through the prop's tip; other
    /// drags rotate the character or play a look-up or bow pose. Face categories also swap pose
    /// data and lash transparency for the drag's length.
    /// </summary>
    protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture)
    {
        if (base.ProcessSceneDragAfterBase(pDragGesture))
        {
            return true;
        }
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // The eyelash material is fetched on every drag event. Renderer.material returns this
        // renderer's own material instance, so the alpha change touches only the lashes.
        eyeLashMaterial = FindCurDressedStyleMeshRenderer(mData.GetCategoryName(GameDressSubCategory.eyelash)). material;
        RaycastHit hit;
        
        switch (pDragGesture.Phase)
        {
        case ContinuousGesturePhase.Started://初始状态
            // These face categories switch to the eye animation data for the drag; the Ended phase
            // switches back.
            if (mCurrItemDataName == "eyeliner" || mCurrItemDataName == "eyeshadow" || mCurrItemDataName == "cheek" ||
                mCurrItemDataName == "lipstick" || mCurrItemDataName == "lip_gloss")
            {
                mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterSpaEyeAnimPlayerData, true, true);
                
            }
            
            // A drag start removes the category's one-time animation object and re-enables the
            // idle player. Eyeliner and eyeshadow also make the lashes 30% opaque until the drag
            // ends.
            if (mCurrItemDataName == "eyeliner")
            {
                mCharacterAnimationPlayer.enabled = true;


                Destroy(mEyelineAni);

                Color curColor = eyeLashMaterial.color;
                curColor.a = 0.3f;
                eyeLashMaterial.color = curColor;
            }
            else if (mCurrItemDataName == "eyeshadow")
            {
                mCharacterAnimationPlayer.enabled = true;


                Destroy(mEyeshadowAni);
                Color curColor = eyeLashMaterial.color;
                curColor.a = 0.3f;
                eyeLashMaterial.color = curColor;
            }
            else if (mCurrItemDataName == "cheek")
            {
                mCharacterAnimationPlayer.enabled = true;

                
                Destroy(mRougeAni);
            }
			// 判断是崇妆还是旋转
			if (resTarget != null)
			{
				// Painting starts only when a prop is out for a drag-painted makeup category,
				// makeup mode is on, and the press hits the prop. Every other case becomes a
				// rotate-or-pose drag.
				if (mData.DressUICategoryAllowMakeup(mCurrItemDataName))
				{
					if (!mData.DressUICategoryAllowOnceMakeup(mCurrItemDataName))
					{
						Collider cltResTarget = resTarget.GetComponent<Collider>();

						if (mMakeUpMode && cltResTarget.Raycast(ray, out hit, float.PositiveInfinity))
						{
							mIsMakeuping = true;

							Vector3 resTargetPos = resTarget.transform.position;
							Vector3 mouseWorldPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, resTargetPos.z);
							// The finger-to-prop offset is stored so the prop keeps its grab point
							// while moving. A finger at x 1.2 on a prop at 1.0 gives 0.2, and a
							// later finger x of 2.0 puts the prop at 1.8. The assignment below
							// leaves the prop where it was.
							mResTargetOffsetX   = mouseWorldPos.x - resTargetPos.x;
							mResTargetOffsetY   = mouseWorldPos.y - resTargetPos.y;
							resTarget.transform.position = new Vector3(mouseWorldPos.x - mResTargetOffsetX, mouseWorldPos.y - mResTargetOffsetY, mouseWorldPos.z);
							
							// The Res_Point tip is projected to the screen, and a ray through that
							// point is cast at the face collider. A hit paints at the face UV
							// under the tip, not under the finger.
							Vector3 targetPosition = resPoint.transform.position;           
							Vector3 screenTargetPosition = mMainCamera.WorldToScreenPoint(targetPosition);
							
							var cltMakeupTarget = makeupTarget.GetComponent<MeshCollider>();
							Ray makeUpPointray = Camera.main.ScreenPointToRay(screenTargetPosition);
							if (cltMakeupTarget.Raycast(makeUpPointray, out hit, float.PositiveInfinity))
							{
								MakeupKit.Paint(hit.textureCoord);
							}
						}
						else
						{
							if (mContentIsFocusing)
							{
								mContentFocusForceStop = true;
							}
							
							// A drag starting more horizontal than vertical rotates the character;
							// otherwise it becomes a pose. The sign of the starting vertical delta
							// is kept, and mAniPlayed is reset so the pose plays once per drag.
							mIsDragRotating = Mathf.Abs(pDragGesture.DeltaMove.x) > Mathf.Abs(pDragGesture.DeltaMove.y);
							mDelataMoveY = pDragGesture.DeltaMove.y;
							mAniPlayed = false;
						}
					}
					else
					{
						if (mContentIsFocusing)
						{
							mContentFocusForceStop = true;
						}
						
						mIsDragRotating = Mathf.Abs(pDragGesture.DeltaMove.x) > Mathf.Abs(pDragGesture.DeltaMove.y);
						mDelataMoveY = pDragGesture.DeltaMove.y;
						mAniPlayed = false;
					}
				}
				else
				{
					if (mContentIsFocusing)
					{
						mContentFocusForceStop = true;
					}
					
					mIsDragRotating = Mathf.Abs(pDragGesture.DeltaMove.x) > Mathf.Abs(pDragGesture.DeltaMove.y);
					mDelataMoveY = pDragGesture.DeltaMove.y;
					mAniPlayed = false;
				}
			}
			else
			{
				if (mContentIsFocusing)
				{
					mContentFocusForceStop = true;
				}
				
				mIsDragRotating = Mathf.Abs(pDragGesture.DeltaMove.x) > Mathf.Abs(pDragGesture.DeltaMove.y);
				mDelataMoveY = pDragGesture.DeltaMove.y;
				mAniPlayed = false;
			}  
			break;
        case ContinuousGesturePhase.Updated://拖拽中
			// While painting, the prop follows the finger with the stored offset and paints when
			// its tip is over the face. When the tip leaves the face, PaintEnd is called instead.
			if (mMakeUpMode && mIsMakeuping)
			{
				//口红移动
				
				Vector3 resTargetPosnew = resTarget.transform.position;
				Vector3 mouseWorldPosnew = TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, resTargetPosnew.z);
				resTarget.transform.position = new Vector3(mouseWorldPosnew.x - mResTargetOffsetX, mouseWorldPosnew.y - mResTargetOffsetY, mouseWorldPosnew.z);
				// makeup
				Vector3 targetPositionnew = resPoint.transform.position;           
				Vector3 screenTargetPositionnew = mMainCamera.WorldToScreenPoint(targetPositionnew);
				
				var cltMakeupTarget2 = makeupTarget.GetComponent<MeshCollider>();
				Ray makeUpPointray = Camera.main.ScreenPointToRay(screenTargetPositionnew);
				
				if (cltMakeupTarget2.Raycast(makeUpPointray, out hit, float.PositiveInfinity))
				{
					MakeupKit.Paint(hit.textureCoord);
				}
				else
				{
					MakeupKit.PaintEnd();
				}
			}
            else if(mIsDragRotating)
            {
                // Rotates about Y by half the horizontal delta, in the opposite direction; a
                // DeltaMove.x of 40 turns the character -20 degrees.
                mCharacterTrans.Rotate(0, -pDragGesture.DeltaMove.x / 2, 0);
            }else if(!mAniPlayed){
                // For a vertical drag, the first Updated event plays the look-up clip for a
                // non-negative starting delta and the bow clip otherwise. mAniPlayed blocks
                // repeats until the next drag.
                if(mDelataMoveY >= 0){
                     StopAniPlayOperationAni(mData.mCharacterLookUp.AnimName);
                }else
                {
                    StopAniPlayOperationAni(mData.mCharacterBow.AnimName);
                }
                mAniPlayed = true;
            }
            break;
            
        case ContinuousGesturePhase.Ended://结束
            
            // The drag end restores the makeup pose data and, for eyeliner and eyeshadow, full
            // lash opacity.
            if (mCurrItemDataName == "eyeliner" || mCurrItemDataName == "eyeshadow" || mCurrItemDataName == "cheek" ||
                mCurrItemDataName == "lipstick" || mCurrItemDataName == "lip_gloss")
            {
                mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterMakeupPoseAnimPlayerData, true, true);
                
            }
            
            if (mCurrItemDataName == "eyeliner")
            {
                Color curColor = eyeLashMaterial.color;
                curColor.a = 1f;
                eyeLashMaterial.color = curColor;
            }
            else if (mCurrItemDataName == "eyeshadow")
            {
                Color curColor = eyeLashMaterial.color;
                curColor.a = 1f;
                eyeLashMaterial.color = curColor;
            }
			// A painting drag ends its stroke and tweens the prop back to (-0.06, -0.018, 0) in
			// 0.5 seconds. Other drags that were not rotations play the matching return clip,
			// which re-enables the idle player when done. Every non-painting drag is reported as a
			// used drag gesture.
			if (mMakeUpMode && mIsMakeuping)
			{
				MakeupKit.PaintEnd();
				mIsMakeuping = false;
                iTween.MoveTo(resTarget, iTween.Hash("position", new Vector3(-0.06f, -0.018f, 0), "movetopath", false, "islocal", true, "time", 0.5f));
			}
			else
			{
                if(!mIsDragRotating)
                {
                    
                    if(mDelataMoveY >= 0){
                        StartCoroutine(PalyOperationAnimation(mData.mCharacterReLookUp.AnimName));
                    }else
                    {
                        StartCoroutine(PalyOperationAnimation(mData.mCharacterReBow.AnimName));
                    }
                    
                }
				mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Drag);
			}   
						
			break;
        }
        return true;
    }
    
    // 场景的缩放处理
    protected override bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture)
    {
        // The pinch is reported as handled whatever the base returns, so nothing else acts on it.
        if (base.ProcessScenePinchAfterBase(pPinchGesture))
        {
            return true;
        }
        
        return true;
    }
    
    
    /// <summary>
    /// True while the current category is a makeup category. It gates prop taps, painting drags and
    /// the texture release blocks.
    /// </summary>
    private bool mMakeUpMode;
    /// <summary>
    /// State read by PlayUpdate each frame; touch is accepted only in DressPlay.
    /// </summary>
    private PlayStatus mPlayStatus;
    private GameData mData;
    private TallenorDressController mDressController;
    private TallenorDressAssetManager mDressAssetManager;
    private Transform mCharacterRootTrans;
    private Transform mCharacterTrans;
    private Transform mPropRootTrans;
    private TallenorRoleIdleAnimationPlayer mCharacterAnimationPlayer;
    private UITexture mBackground;
    private Transform mBackgroundTrans;
    private UIAtlas mNeedMatchedUIAtlas;
    public GameObject uiCategoryButtonObjectPrefab;
    
    // 保存所有的dress Category面板
    private UIPanel mUiDressCategoryPanel;
    private GameUIDressCategoryFrameSpriteButton mCurrSelectedCategoryButton;
    /// <summary>
    /// Set by UpdateDressPanel. PlayUpdate rebuilds the category buttons only when it is true, then
    /// clears it.
    /// </summary>
    private bool mUICategoryPanelShouldUpdated = false;
    private float mUiDressCategoryPanelOriginPosY;
    
    // iconItemObject对应的按钮们，发生点击后切换到当前dress
    public GameObject uiIconItemObjectPrefab_eyebrows_shap;
    
    public GameObject uiIconItemObjectPrefab_eyelash;
    
    public GameObject uiIconItemObjectPrefab_eyeline;
    
    public GameObject uiIconItemObjectPrefab_eyeshadow;

    public GameObject uiIconItemObjectPrefab_lip_gloss;
    
    public GameObject uiIconItemObjectPrefab_lipstick;

    public GameObject uiIconItemObjectPrefab_painting;
    
    public GameObject uiIconItemObjectPrefab_pupil;

    public GameObject uiIconItemObjectPrefab_rouge;

    // 取消
    public GameObject uiIconClearItemObjectPrefab;
    /// <summary>
    /// Prefab chosen per category by getCurUiIconItemObject; it is reset to null before each
    /// choice.
    /// </summary>
    private GameObject mCurrUiIconItemObjectPrefab;
    
    // 保存所有的Dress icon面板
    private TallenorUITransitionPlayer mUiDressIconTransition;
    private UIPanel mUiDressIconPanel;
    private float mUiDressIconPanelOriginPosY;
    
    /// <summary>
    /// Decided at drag start: true for mostly horizontal drags that rotate the character.
    /// </summary>
    private bool mIsDragRotating = false;
    private Vector3 mHitPointPos;
    private Vector3 mHitPointOffset;
    
    /// <summary>
    /// Fraction of the background height that FitToBackgroundEdges treats as the edge band.
    /// </summary>
    private float mBackgroundEdgeRatio;     // 0, 1
    
    // edge between background and ground
    private float mBackgroundUpperEdgeScreenPosY;
    private float mBackgroundLowerEdgeScreenPosY; 

    // 判断当前动作指令是否在初始状态，如果不是则需要强制退出一次动画，瞬间移动到地面并结束动画，然后开启动作
    private bool mContentIsFocusing;
    /// <summary>
    /// Set by a new FocusSceneContent call or a drag start while a focus runs. The running focus
    /// stops at its next frame and clears it.
    /// </summary>
    private bool mContentFocusForceStop;
    
    // 根据Step骤来获取每一步骤的数据
    private int mCurrDressUICategoryStepIndex;
    /// <summary>
    /// Indexed by mCurrDressUICategoryStepIndex, which is -1 before the first step and after
    /// PlayEnd. Its length is the number of category steps.
    /// </summary>
    private GameDressUICategoryStepData[] mDressUICategoryStepDatas;
    private TallenorUIDressCategoryData mCurrUICategoryData;

	private TallenorUITransitionPlayer mMakeUpBGPanelTransition;
	
    // 获取化妆效果
    private GameObject makeupTarget;
    private TallenorMakeupPaintKit mMakeupKit;
    
    private MakeupStepData mCurrMakeupStepData;
    /// <summary>
    /// -1 means no step textures are loaded; CleanAssets and initMakeUpStepData check it before
    /// unloading.
    /// </summary>
    private int mCurrMakeupStepIndex = -1;
    
    /// <summary>
    /// True from a drag start on the prop until the drag ends.
    /// </summary>
    private bool mIsMakeuping        = false;
    /// <summary>
    /// The spawned prop tool, or null when none is out; resPoint is its tagged tip.
    /// </summary>
    private GameObject resTarget    = null;
    private GameObject resPoint     = null;
    
    /// <summary>
    /// Vertical delta at drag start; its sign picks look-up or bow.
    /// </summary>
    private float mDelataMoveY;
    private bool mAniPlayed = false;
    /// <summary>
    /// The item selected in the icon panel. Its pack textures feed the paint pattern and are
    /// released when it changes.
    /// </summary>
    private TallenorDressStyleCategoryItemData mCurStyleItemData;
    
    // 记录偏移量
    private float mResTargetOffsetX;
    private float mResTargetOffsetY;
    private SkinnedMeshRenderer mGlassesSkinRenderer; // 眼镜
    private SkinnedMeshRenderer mVmaskSkinRenderer; // 面具
    private SkinnedMeshRenderer mAccessoriesSkinRenderer; // 头饰
    private SkinnedMeshRenderer mWingsSkinRenderer; // 翅膀
    private GameObject mEyelineAni; // 眼线
    private GameObject mEyeshadowAni; // 眼影
    private GameObject mRougeAni; // 腮红
    /// <summary>
    /// Set when each animation object first spawns and never cleared in this class, so each spawns
    /// at most once per scene manager instance.
    /// </summary>
    private bool mEyelineCourse = false;// 眼线
    private bool mEyeshadowCourse = false;// 眼影
    private bool mRougeCourse = false;// 腮红
    private Material eyeLashMaterial;
    /// <summary>
    /// Item name whose queued add iconClick withdraws; null once that is done.
    /// </summary>
    private string mCurItemDataKey;
    
    private MeshCollider mMeshCollider;    
    
    /// <summary>
    /// Maps each makeup category name to whether an item of it was picked during the visit.
    /// </summary>
    private Dictionary<string, bool> mMakeupOptionResult;
    
    private GameScoreManager mGameScore;
    
    public GameObject unlockEffectPrefab;
    private UITexture mLeftBgTexture;
    private UITexture mRightBgTexture;
    /// <summary>
    /// Four face morph percentages captured once by ResetEyelashAndEyeMorph.
    /// </summary>
    private float[] mFaceMegaMorphVal;
    
    public string backgroundResourceName = "princess_makeup_background_back";
    public string needMatchedUIAtlasResourceName = "uiatlas_party_makeup";
    /// <summary>
    /// Current UI category name, empty until the first icon panel is built.
    /// </summary>
    private string mCurrItemDataName = string.Empty;
    
    //重置eyelash和face的值
    private IEnumerator ResetEyelashAndEyeMorph()
    {
        // On the first call, reads face morph channels 2 to 5 into the snapshot, which is not
        // retaken later. After the end of the frame, writes them into channels 0 to 3 of the
        // dressed eye color and eyelash morphs; face channel 2 goes to channel 0 of both. Face,
        // eye color and eyelash items must all be dressed.
        if (mFaceMegaMorphVal == null)
        {
            GameObject faceObj = FindCurDressedStyleMeshRenderer("face").gameObject;
            MegaMorph faceMorph = faceObj.GetComponent<MegaMorph>();
            mFaceMegaMorphVal = new float[4];
            for (int i = 0; i < mFaceMegaMorphVal.Length; i++)
            {
                mFaceMegaMorphVal[i] = faceMorph.GetPercent(i + 2);
            }
        }
        yield return new WaitForEndOfFrame();
        
        GameObject eyecolorObj = FindCurDressedStyleMeshRenderer(mData.GetCategoryName(GameDressSubCategory.eyecolor)).gameObject;
        GameObject eyelashObj = FindCurDressedStyleMeshRenderer(mData.GetCategoryName(GameDressSubCategory.eyelash)).gameObject;
        MegaMorph eyecolorMorph = eyecolorObj.GetComponent<MegaMorph>();
        MegaMorph eyelashMorph = eyelashObj.GetComponent<MegaMorph>();
        
        for (int i = 0; i < mFaceMegaMorphVal.Length; i++)
        {
            Debug.LogWarning("mFaceMegaMorphVal[i] : " + mFaceMegaMorphVal[i]);
            eyecolorMorph.SetPercent(i, mFaceMegaMorphVal[i]);
            eyelashMorph.SetPercent(i, mFaceMegaMorphVal[i]);
        }
    }
}
