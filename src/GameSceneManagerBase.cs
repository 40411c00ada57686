/*
 * Base for the game's scene managers: it adds a scene lock mask, scene time tracking, shared
 * button handling, back-key routing, tracked child objects, clip playback and mirrored background
 * textures on top of TallenorSceneManagerBase. The MainController setter must run first, because
 * most other members read the cached game controller or store controller. PlayStart starts a
 * coroutine that decides whether the scene is locked and, if so, spawns the lock mask once the
 * scene switch transition ends. PlayUpdate starts a time count keyed by scene name and lock state,
 * and PlayEnd ends the count under the key matching the current lock state.
 */
using System.Collections;
using System.Collections.Generic;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using UnityEngine;

public abstract class GameSceneManagerBase : TallenorSceneManagerBase
{
    #region MainController (GameMainController)

        /// <summary>
        /// Typed copy of mMainController, set only when the assigned controller is a
        /// GameMainController; it stays null otherwise.
        /// </summary>
        protected GameMainController mGameMainController = null;
        protected GameStoreController mStoreController = null;
        
        /// <summary>
        /// Only the setter is overridden; it also refreshes mStoreController from the shared store
        /// controller each time a controller is assigned.
        /// </summary>
        public override ITallenorSceneManagerController MainController
        {
            set
            {
                base.MainController = value;

                if(mMainController != null && mMainController is GameMainController)
                {
                    mGameMainController = (GameMainController)mMainController;
                }

                mStoreController = GameStoreController.SharedController;
            }
        }
    
    #endregion

    #region Scene Lock

		/// <summary>
		/// Live lock mask instance; it is non-null only between its creation and its finish
		/// callback, which lets CheckCreateSceneLockMask skip a second spawn.
		/// </summary>
		private GameSceneLockMask mGameSceneLockMask = null;
        protected string sceneLockMaskObjectPrefabName = "common_scene_lock_mask";

		public GameSceneId SceneId{ get; set;}
		public string mSceneName;
		/// <summary>
		/// Set from ShouldLockScene at PlayStart and cleared after a successful purchase; it blocks
		/// UI and scene touch and picks the "_locked" or "_unlocked" time-count suffix.
		/// </summary>
		private bool mSceneIsLocking = false;

        /// <summary>
        /// StartCoroutine runs this synchronously up to its first yield, so mSceneIsLocking is
        /// already set when the first PlayUpdate reads it. When the scene must lock and no mask
        /// exists yet, it polls at the end of each frame until the switch transition finishes, then
        /// instantiates the mask prefab and subscribes to its finish event.
        /// </summary>
        private IEnumerator  CheckCreateSceneLockMask()
        {
            mSceneIsLocking = ShouldLockScene;

            if (! mSceneIsLocking)
            {
                yield break;
            }

            if (mGameSceneLockMask != null)
            {
                yield break;
            }

            while (!mGameMainController.SceneSwitchTransitionFinished)
            {
                yield return new WaitForEndOfFrame();
            }

            GameObject tempPrefab = Instantiate(Resources.Load(sceneLockMaskObjectPrefabName)) as GameObject;
            
            if (tempPrefab != null)
            {
                mGameSceneLockMask = tempPrefab.GetComponent<GameSceneLockMask>();
                
                // The mask gets this scene's id, and its finish callback arrives in
                // OnSceneLockMaskProcessFinished.
                mGameSceneLockMask.OwenerSceneId = SceneId;
                mGameSceneLockMask.onSceneLockMaskProcessFinished += OnSceneLockMaskProcessFinished;
            }
        }

        /// <summary>
        /// Receives the button that closed the lock mask. A purchase unlocks the scene and moves
        /// the time count from the locked key to the unlocked key; for scene name "X", it ends
        /// "X_duration_locked" and starts "X_duration_unlocked". A scene with no entry or an empty
        /// name gets no count switch.
        /// </summary>
        protected virtual void OnSceneLockMaskProcessFinished(GameButtonId pButtonId)
        {
            mGameSceneLockMask = null;
            
            // Clean asset.
            mGameMainController.RequestCleanAssets();
			
            switch (pButtonId)
            {
					case GameButtonId.Common_Map:
					{
					EnterGameScene(GameSceneId.Map);
					}
					break;
					
                case GameButtonId.Store_Mini_BuySucceed:
					// Record this data.
                    mSceneIsLocking = false;
					GameData.SharedData.mSceneName.TryGetValue(SceneId, out mSceneName);

                    if (string.IsNullOrEmpty(mSceneName))
						break;

					mSceneName = GameData.SharedData.mSceneName[SceneId] + "_duration_locked";
					TallenorAdRewardController.SharedController.EndActivitiesTimeCountNotWithPara(mSceneName);

					mSceneName = GameData.SharedData.mSceneName[SceneId] + "_duration_unlocked";
					TallenorAdRewardController.SharedController.ActivitiesTimeCountNotWithPara(mSceneName);
                    break;
            }
        }

        /// <summary>
        /// Tells the main controller which scene comes next, then runs PlayEnd, so the current
        /// scene's time count is closed before the switch.
        /// </summary>
        protected virtual void EnterGameScene(GameSceneId pSceneId)
        {
		GameMainController.SharedController.WillSwitchNextScene(pSceneId);

		PlayEnd();
        }
    
    #endregion

    #region Touch && UI
        
        protected bool IsUIButtonClick {get; set;}
    
        /// <summary>
        /// UI is blocked while the scene is locked or while the store is updating product info;
        /// mStoreController must already be set by the MainController setter.
        /// </summary>
        protected virtual bool AllowUITouch { get { return !mSceneIsLocking && ! mStoreController.StoreProductInfoIsUpdating; } }
        
        protected override bool AllowSceneTouch { get { return !mSceneIsLocking && base.AllowSceneTouch; } }
        
        /// <summary>
        /// A scene is locked whenever the game data does not allow entering it.
        /// </summary>
        protected virtual bool ShouldLockScene { get { return ! GameData.SharedData.IsSceneAllowEnter(SceneId); } }
        
        protected virtual bool SceneIsLocking { get { return mSceneIsLocking; } }

        protected virtual void OnSpriteButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
        {
            if (! AllowUITouch)
                return;
            
            if (pButton is IGameUIButtonIdentifier)
            {
                ProcessButtonClick((IGameUIButtonIdentifier)pButton);
            }
        }

        /// <summary>
        /// Game buttons get ProcessButtonPress first; the Pressed state is then mirrored for every
        /// button, identified or not.
        /// </summary>
        protected virtual void OnSpriteButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown)
        {
            if (! AllowUITouch)
                return;

            if (pButton is IGameUIButtonIdentifier)
            {
                ProcessButtonPress((IGameUIButtonIdentifier)pButton, pIsDown);
            }

            pButton.Pressed = pIsDown;
        }

        protected virtual void OnSwitchSpriteButtonClicked(TallenorUIWidget<TallenorUISwitchSpriteButtonData> pButton)
        {
            if (! AllowUITouch)
                return;
            
            if (pButton is IGameUIButtonIdentifier)
            {
                ProcessButtonClick((IGameUIButtonIdentifier)pButton);
            }
        }
        
        /// <summary>
        /// Switch buttons only mirror their pressed state; no press processing is routed for them.
        /// </summary>
        protected virtual void OnSwitchSpriteButtonPressed(TallenorUIWidget<TallenorUISwitchSpriteButtonData> pButton, bool pIsDown)
        {
            if (! AllowUITouch)
                return;

            pButton.Pressed = pIsDown;
        }

        /// <summary>
        /// Returns true when the id was handled here, so an override can call this first and handle
        /// only the ids it gets false for. Home and Map switch scenes, Music toggles the
        /// controller's music flag, and Store starts a coroutine that refreshes product info before
        /// entering the store.
        /// </summary>
        protected virtual bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
        {
            GameButtonId tempButtonId = pButton.ButtonId;
            bool tempHasProcessed = true;

            switch (tempButtonId)
            {
                case GameButtonId.Common_Home:
                    EnterGameScene(GameSceneId.Main);
                    break;
                
                case GameButtonId.Common_Music:
                    mMainController.MusicIsOn = ! mMainController.MusicIsOn;
                    break;

                case GameButtonId.Common_Map:
                    EnterGameScene(GameSceneId.Map);
                    break;
                
                case GameButtonId.Common_Store:
                    StartCoroutine(mStoreController.UpdateProductInfosAndEnterStore(true));
                    break;

                default:
                    tempHasProcessed = false;
                    break;
            }

            return tempHasProcessed;
        }
        
        public virtual void UpdateStoreProductItemPriceLabels()
        {
            mStoreController.UpdateStoreProductItemPriceLabels();
        }

        /// <summary>
        /// Handles no ids and always returns false; overrides add press handling.
        /// </summary>
        protected virtual bool ProcessButtonPress(IGameUIButtonIdentifier pButton, bool pIsPressDown)
        {
            GameButtonId tempButtonId = pButton.ButtonId;
            bool tempHasProcessed = false;

            switch (tempButtonId)
            {
                default:
                    tempHasProcessed = false;
                    break;
            }

            return tempHasProcessed;
        }

    #endregion
    
    #region Back Event

        /// <summary>
        /// Returns true when the back event is used up. While the switch transition runs, it is
        /// swallowed; after that it goes to a processing lock mask, then to the store, and only
        /// then to the base class.
        /// </summary>
        public override bool ProcessBackEvent()
        {
            if (! mGameMainController.SceneSwitchTransitionFinished)
            {
                return true;
            }

            if (mGameSceneLockMask != null && mGameSceneLockMask.SceneLockMaskIsProcessing)
            {
                mGameSceneLockMask.ProcessBackEvent();
                return true;
            }

            if (GameStoreController.SharedController.ProcessBackEvent())
            {
                return true;
            }

            return base.ProcessBackEvent();
        }

    #endregion
    
    #region Logics
        
        protected override void PlayStart()
        {
            base.PlayStart();
            StartCoroutine(CheckCreateSceneLockMask());
        }

		/// <summary>
		/// Makes the time-count start in PlayUpdate run once per Init; Init resets it.
		/// </summary>
		private bool mRecordedActivitiesTimeCount = false;
        protected override void PlayUpdate()
        {	
            base.PlayUpdate();

            // On the first update, starts the count under the scene name plus a lock-state suffix,
            // e.g. "X_duration_locked" while locked.
            if (! mRecordedActivitiesTimeCount)
            {
                mRecordedActivitiesTimeCount = true;

                if(GameData.SharedData.mSceneName.ContainsKey(SceneId))
                {
                    mSceneName = GameData.SharedData.mSceneName[SceneId];
                    if (! string.IsNullOrEmpty(mSceneName))
                    {
                        if (mSceneIsLocking)
                        {
                            mSceneName += "_duration_locked";
                        }
                        else
                        {
                            mSceneName += "_duration_unlocked";
                        }
                        Debug.LogWarning("playUpdate -> " + mSceneName);
                        TallenorAdRewardController.SharedController.ActivitiesTimeCountNotWithPara(mSceneName);
                    }
                }
            }
        }

        protected override void PlayEnd()
        {
            base.PlayEnd();

            // The key is built again here from the current lock state, so a scene unlocked by
            // purchase ends the "_unlocked" count that the purchase handler started.
            GameData.SharedData.mSceneName.TryGetValue(SceneId, out mSceneName);

            if(GameData.SharedData.mSceneName.ContainsKey(SceneId))
            {
                mSceneName = GameData.SharedData.mSceneName[SceneId];
                if (mSceneName != string.Empty)
                {
                    if (mSceneIsLocking)
                    {
                        mSceneName += "_duration_locked";
                    }
                    else
                    {
                        mSceneName += "_duration_unlocked";
                    }
                    Debug.LogWarning("playEnd -> " + mSceneName);
                    TallenorAdRewardController.SharedController.EndActivitiesTimeCountNotWithPara(mSceneName);
                }
            }
        }

    #endregion
    
    #region Init
        
        protected override void Init()
        {
            base.Init();
            mRecordedActivitiesTimeCount = false;
        }

        /// <summary>
        /// Tracked child objects are destroyed before the base class cleans up.
        /// </summary>
        protected override void Clean()
        {
            CleanDynamicChildObjects();

            base.Clean();
        }
    
    #endregion
    
    #region Dynamic Generate Object

        /// <summary>
        /// Created lazily on the first add; it holds only objects made by AddDynamicChildObject.
        /// </summary>
        private List<GameObject> mDynamicGenerateObjects;

        /// <summary>
        /// Creates a child of pParent from pPrefab, tracks it for Clean, and returns its T
        /// component, or null when the prefab is null or the object has no T.
        /// </summary>
        protected T AddDynamicChildObject<T>(GameObject pParent, GameObject pPrefab) where T: Component
        {
            if (pPrefab == null)
            {
                Debug.LogError("Dynamic Object Prefab is null");
                return null;
            }
            
            if (mDynamicGenerateObjects == null)
            {
                mDynamicGenerateObjects = new List<GameObject>();
            }
            
            GameObject tempObj = TallenorGlobalDefs.AddChild(pParent, null, pPrefab);
            mDynamicGenerateObjects.Add(tempObj);
            return tempObj.GetComponent<T>();
        }

        /// <summary>
        /// Destroys only objects this list tracks; null or unknown objects are left untouched.
        /// </summary>
        protected void RemoveDynamicChildObject(GameObject pObject)
        {
            if (pObject == null)
                return;
            
            if (mDynamicGenerateObjects == null)
                return;
            
            if (! mDynamicGenerateObjects.Contains(pObject))
                return;
            
            mDynamicGenerateObjects.Remove(pObject);
            Destroy(pObject);
        }

        protected void CleanDynamicChildObjects()
        {
            if (mDynamicGenerateObjects == null)
                return;
            
            foreach (GameObject tempObject in mDynamicGenerateObjects)
            {
                Destroy(tempObject);
            }
            
            mDynamicGenerateObjects.Clear();
        }

    #endregion
    
    #region Play Animation Audios

        /// <summary>
        /// Plays the clip only while music is on, adding a non-autoplay AudioSource on first use.
        /// When the same clip is already set and both the source and the data loop, nothing
        /// changes. When only the source loops, looping is turned off so the current pass can end.
        /// Otherwise loop follows the data and playback resumes if stopped. For a different clip,
        /// the old one is unloaded before the new one is loaded and played.
        /// </summary>
        public void PlayAudio(TallenorRoleIdleAnimAudioData pAudioData)
        {
            if (! TallenorGlobalDefs.Settings_MusicIsOn)
                return;

            if (GetComponent<AudioSource>() == null)
            {
                gameObject.AddComponent<AudioSource>();
                GetComponent<AudioSource>().playOnAwake = false;
            }
            
            if (GetComponent<AudioSource>() == null || pAudioData == null || !GetComponent<AudioSource>().enabled)
                return;
            
            if (string.IsNullOrEmpty(pAudioData.AudioResourceName))
                return;
            
            // If Same, then exit.
            if (GetComponent<AudioSource>().clip != null)
            {
                if (GetComponent<AudioSource>().clip.name == pAudioData.AudioResourceName)
                {
                    if (GetComponent<AudioSource>().loop && pAudioData.AudioIsLoop)
                        return;

                    if (GetComponent<AudioSource>().loop)
                    {
                        GetComponent<AudioSource>().loop = false;
                    }
                    else
                    {
                        GetComponent<AudioSource>().loop = pAudioData.AudioIsLoop;

                        if (! GetComponent<AudioSource>().isPlaying)
                        {
                            GetComponent<AudioSource>().Play();
                        }
                    }
                    return;
                }
            }

            // The original one may shared between animation resources.
            if (GetComponent<AudioSource>().clip != null)
            {
                Resources.UnloadAsset(GetComponent<AudioSource>().clip);
                GetComponent<AudioSource>().clip = null;
            }
            
            AudioClip tempAudioClip = (Resources.Load(pAudioData.AudioResourceName, typeof(AudioClip))) as AudioClip;
            if (tempAudioClip == null)
                return;
            
            GetComponent<AudioSource>().clip = tempAudioClip;
            GetComponent<AudioSource>().loop = pAudioData.AudioIsLoop;
            GetComponent<AudioSource>().Play();
        }
        
        /// <summary>
        /// Stops and unloads the clip only when it is playing and its name matches the data, so
        /// stopping a different animation's audio leaves the current clip running.
        /// </summary>
        public void StopAudio(TallenorRoleIdleAnimAudioData pAudioData)
        {
            if (GetComponent<AudioSource>() == null || pAudioData == null)
                return;
            
            if (!GetComponent<AudioSource>().isPlaying)
                return;
            
            if (string.IsNullOrEmpty(pAudioData.AudioResourceName))
                return;
            
            // Only stop the playing animation.
            if (GetComponent<AudioSource>().clip != null && GetComponent<AudioSource>().clip.name == pAudioData.AudioResourceName)
            {
                GetComponent<AudioSource>().Stop();

                // The original one may shared between animation resources.
                Resources.UnloadAsset(GetComponent<AudioSource>().clip);
                GetComponent<AudioSource>().clip = null;
            }
        }

    #endregion

    #region Mirror Background

        public GameObject sceneLeftMirrorBackgroundPrefab;
        public GameObject sceneRightMirrorBackgroundPrefab;

        /// <summary>
        /// Adds a mirrored background half under mBackgroundRootTrans; the right side is flipped by
        /// negating x, and x is halved. For pScale (2,1,1), the left side gets localScale (1,1,1)
        /// and the right gets (-1,1,1). With a texture loaded, x is offset by -pScale.x/2 after the
        /// flip: -1 on the left, +1 on the right. Returns null when the prefab, child or UITexture
        /// is missing.
        /// </summary>
        protected UITexture GenerateMirrorBackgroundUiTexture(Vector3 pScale, int pDepth = 0, bool pLeft = true,
                                                              string pTextureResName = null)
        {
            GameObject tempPrefab = pLeft ? (sceneLeftMirrorBackgroundPrefab) : (sceneRightMirrorBackgroundPrefab);
            
            if (tempPrefab == null)
            {
                return null;
            }

            GameObject tempObject =
                TallenorGlobalDefs.AddChild(mBackgroundRootTrans.gameObject,tempPrefab);
            
            if (! tempObject)
            {
                return null;
            }

            pScale.x *= pLeft ? (1) : (-1);
            tempObject.transform.localScale = new Vector3(pScale.x / 2, pScale.y, pScale.z);

            // Initialized with default size.
            UITexture tempUiTexture = tempObject.GetComponent<UITexture>();

            if (! tempUiTexture)
            {
                return null;
            }

            tempUiTexture.mainTexture = null;
            tempUiTexture.depth = pDepth;
            // Starts as a 2x2 widget with no texture; the UV normalization below only runs when a
            // texture loads.
            tempUiTexture.width = 2;
            tempUiTexture.height = 2;

            // Init the texture if has
            if (! string.IsNullOrEmpty(pTextureResName))
            {
                Texture tempTexture = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture>(pTextureResName);
                if (tempTexture != null)
                {
                    tempUiTexture.mainTexture = tempTexture;
                    TallenorGlobalDefs.NormalizeUITextureUVRect(tempUiTexture, false);

                    float tempOffsetX = pScale.x/1 * (-0.5f);
                    tempUiTexture.transform.localPosition = new Vector3(tempOffsetX, 0, 0);
                }
            }

            return tempUiTexture;
        }

        #endregion
}
