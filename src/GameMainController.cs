/*
 * Runs the game from one persistent controller. Update moves a small status machine from Init
 * through Prepare to Play, building the scene table, gesture recognizers and data managers and
 * then creating the Main scene manager. Scene managers report back through the
 * ITallenorSceneManagerController callbacks. OnSceneWillExit starts the SceneSwitchTransition
 * coroutine, which waits on flags set by the other callbacks while it retires the old scene,
 * prepares dress data once, activates the next scene and plays the transition, or a mask fade on
 * low-end devices. A history list and a dictionary of retained managers decide whether a scene is
 * reused or loaded from Resources. The same object owns the background-music AudioSource, the
 * screen mask, gesture prompts, skin loading, the back key and quitting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RenreRia;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using RenreRia.DressOrganization;
using GlobalCommon = RenreRia.GlobalCommon;

/// <summary>
/// Each scene manager this controller creates gets MainController set to this. Through this
/// interface it reports enter and exit events and reads the shared roots, recognizers and readiness
/// flags.
/// </summary>
[AddComponentMenu("Game/Main Controller")]
public class GameMainController : MonoBehaviour, ITallenorSceneManagerController {

	// 单例
	static GameMainController mSharedController = null;
	
	/// <summary>
	/// Holds the instance that passed the check in Awake, and is null until a GameMainController
	/// has awoken.
	/// </summary>
	public static GameMainController SharedController {
		get { return mSharedController; }
	}

	// 整个进程的状态
	private enum GameStatus {
		/// <summary>
		/// Start sets Init, Update's one-off setup goes to Prepare, and PrepareGamePlay goes to
		/// Play. The readiness properties below accept only Prepare and Play.
		/// </summary>
		Non = 0,
		// 游戏运行基础数据初始化
		Init,
		// 游戏开始预备工作
		Prepare,
		// 场景切换中
		SwitchScene,
		// 场景展现中
		Play,
	}
	
	/// <summary>
	/// Stays Non until Start sets Init, so Update's initialisation can't run before
	/// InitGlobalRefences has cached the roots and mask it uses.
	/// </summary>
	private GameStatus mGameStatus = GameStatus.Non;

	// 游戏数据(由于单一数据只要访问一次即可，故采用非静态的变量，使有任何游戏状态改变，主控端都能立即获悉)
	private GameData mData;
	// 管理军火库
	private GamePluginManager mPluginManager;

    //负责换装数据管理
    private TallenorDressController mDressController;
	
	// 游戏一开始进行换装准备的标记
	private bool mBasicDressStartPrepared = false;
	
	/// <summary>
	/// Reads through mCurrSceneManager, which is null before the first activation and between
	/// retiring the old scene and activating the next one in SceneSwitchTransition. Read it only
	/// while a scene is current.
	/// </summary>
	public GameSceneId CurSceneId {
		get { return mCurrSceneManager.SceneId; }
	}

	// 当前播放的背景音乐名
	private string mCurrBgMusicName = null;

	// 游戏静音/背景音乐
	public bool MusicIsOn {
		get { return GlobalCommon.TallenorGlobalDefs.Settings_MusicIsOn; }
		// Returns early when the value is unchanged, so setting it again doesn't restart the
		// AudioSource. Otherwise the stored setting is written first, because every step below
		// reads it back.
		set {
			if (GlobalCommon.TallenorGlobalDefs.Settings_MusicIsOn == value)
				return;
			GlobalCommon.TallenorGlobalDefs.Settings_MusicIsOn = value;

            // NGUI sound is either full volume or silent, with no level in between.
            NGUITools.soundVolume = value == true ? 1f : 0;

            // Uses mDressController, which InitDataConfigurations assigns, so the setter is meant
            // to run after that step.
            mDressController.DressSoundEffectDisabled = !GlobalCommon.TallenorGlobalDefs.Settings_MusicIsOn;
			
			// Play and Stop act on whatever clip PlayBgMusic last assigned. Stop resets the clip's
			// position, so turning music back on starts the clip from its beginning.
			if(GetComponent<AudioSource>() != null)
			{
				if(GlobalCommon.TallenorGlobalDefs.Settings_MusicIsOn)
				{
					GetComponent<AudioSource>().Play();
				} else {
					GetComponent<AudioSource>().Stop();
				}
			}
			
			// 切换用于游戏场景的音效
			if(mCurrSceneManager!=null)
				mCurrSceneManager.SwitchSceneSound(GlobalCommon.TallenorGlobalDefs.Settings_MusicIsOn);
			
			// 切换屏幕界面上可能含有的音效按钮
			if(mScreenRootTrans != null)
			{
				// The true argument includes inactive children, so sound triggers on hidden panels
				// are switched too and match the setting when they are shown later.
				UIPlaySound[] tSoundPlayTrigger = mScreenRootTrans.GetComponentsInChildren<UIPlaySound>(true);
				if(tSoundPlayTrigger != null)
				{
					foreach(UIPlaySound tCurrSound in tSoundPlayTrigger)
						tCurrSound.enabled = GlobalCommon.TallenorGlobalDefs.Settings_MusicIsOn;
				}
			}
		}
	}

	// 游戏中“背景音乐”描述 (保持切换场景时，依然能使用同一背景音乐)
	private GameBgMusicContentInfo mGameBgMusinContentInfo;

	// 界面图层根节点
	private Transform mScreenRootTrans;
	public Transform ScreenRootTrans {
		get { return mScreenRootTrans; }
	}
	// 界面中的 UIRoot 节点 (存于独立摄像机的世界空间坐标系中)
	private Transform mUIRootTrans;
	
	// 游戏场景图层根节点
	private Transform mSceneRootTrans;
	public Transform SceneRootTrans {
		get { return mSceneRootTrans; }
	}
	// 游戏场景中存放全部游戏预准备的内容的场景根节点
	private Transform mSceneContentRootTrans;
    //场景主角身体根骨骼
    private Transform mSceneCharacterMainBoneTrans;
    public Transform SceneCharacterMainBoneTrans{
        get { return mSceneCharacterMainBoneTrans; }
    }

	// 游戏场景中存放所有背景物件的根节点
	private Transform mSceneBackgroundRootTrans;
	// 游戏场景中存放场景主角的根节点
	private Transform mSceneCharacterRootTrans;
	public Transform SceneCharacterRootTrans {
		get { return mSceneCharacterRootTrans; }
	}
	// 场景中的主角自身
	private Transform mSceneMainCharacterTrans;
	public Transform SceneCharacterTrans {
		get { return mSceneMainCharacterTrans; }
	}

	// 场景摄像机
	private Camera mSceneMainCamera;

	// 场景中主角身上的换装特效
	private ParticleSystem mSceneMainCharacterSuitEffect;
	// 手势提示图标面板
	private GameGesturePanel mGesturePanel;
	
	// 游戏画面主遮罩
	private TallenorUIScreenMask mScreenMask;
	public TallenorUIScreenMask MainScreenMask {
		get { return mScreenMask; }
	}
	
	// 游戏手势操控
	private TapRecognizer mTapRecognizer;
	private DragRecognizer mDragRecognizer;
	private DragRecognizer mTwoFingerDragRecognizer;
	private PinchRecognizer mPinchRecognizer;
	private SwipeRecognizer mSwipeRecognizer;
	private LongPressRecognizer mPressRecognizer;
	private FingerDownDetector mFingeDown;
	private FingerUpDetector mFingeUp;
	
	// 由于遍历游戏场景预设中包含的全部“游戏场景管理器”机构后得到的当前游戏中可用的场景列表
	private Dictionary< GameSceneId, GameSceneData > mSceneManagerDatas;
	// 被保留在内存中的已激活游戏场景，可用于反复载入编辑器脚本中
	private Dictionary<GameSceneId, GameSceneManagerBase> mRetainedSceneManagers;
	// 游戏进程中经历过的场景的 ID
	private List< GameSceneId > mPassedSceneIds;
	// 记录准备转到过去的场景的 ID
	private GameSceneId mWillEnteredSceneId;

	// 游戏中唯一的当前游戏场景
	private GameSceneManagerBase mCurrSceneManager;

	// 可供切换过场时使用的数据
	private List< GameTransitionData > mSceneTransitionDatas;

	// 游戏画面场景过场切换中， 便于忽略一切用户操控
	public bool SceneSwitchTransitionFinished{get;set;}

	// 标记当前是否已经处于场景过场中
	private bool mSceneTransitionIsPlaying = false;

	// 标记场景切换过程中，场景切换控制器完成了各项场景退出处理
	private bool mOldSceneDidExit = false;
	// 标记场景切换过程中，场景切换控制器完成了对新场景的进入处理
	private bool mNewSceneWillEnter = false;
	// 标记新场景在场景切换过程中恢复显示
	private bool mNewSceneDidEnter = false;
	
	// 主控制器必须做的工作 ：
	//   1) 构建游戏进程
	//   2) 全局概念的属性面板，如声音控制
	//   3) ...
	void Awake()
	{
		// A second controller removes only its own component, not its GameObject. It returns
		// before touching the singleton or the audio volume.
		if(mSharedController)
		{
			Destroy(this);
			return;
		}
		
		DontDestroyOnLoad(this);
		mSharedController = this;
		// An AudioSource must be on this GameObject. PlayBgMusic later replaces this 0.7 volume
		// with each track's own volume.
		GetComponent<AudioSource>().volume = 0.7f;
	}
	
	void Start()
	{
		// Must run before the mask lines below, because mScreenMask is only found inside
		// InitGlobalRefences.
		InitGlobalRefences();	

		// The game starts fully covered in opaque white, with the mask's collider blocking input.
		// PrepareGamePlay later fades the mask to transparent white and turns the collider off.
		mScreenMask.MaskColor = Color.white;
		mScreenMask.ColliderEnabled = true;
		
		// 游戏内容初始值
		mGameStatus = GameStatus.Init;
	}


	void OnApplicationPause(bool pPause)
	{
		// Pausing saves the record. Resuming clears pending local notifications and turns the
		// daily-present check back on.
		if (pPause)
		{
			// 目前保存时机选取在：a) 退出游戏时， b) 玩家主动按退出游戏按钮时 ~ 随时可能在广告界面被强制退出
			if (mData != null)
				mData.SaveRecord();
		}
		else
		{
            //合成完图片之后，有可能显示的小红点儿没
            if (mPluginManager != null)
            {
                mPluginManager.CleanLocalNotifications();
            }
			
			ShouldCheckDailyPresent = true;
		}
	}
	
	// 游戏主控
	void Update() 
	{
		// This block runs only once. It sets Prepare and then, through PrepareGamePlay, Play in
		// the same frame, so later frames only check the back key.
		if(mGameStatus == GameStatus.Init)
		{
			// 生成游戏节目表
			InitSceneDatas();

			// 初始化手势控制器
			InitGestureRecognizers();
			
			// 初始换数据管理器
			InitDataConfigurations();

			// 设定游戏首个场景
			mWillEnteredSceneId = GameSceneId.Main;

			// 初始化并显示游戏首个场景
			ActivateWillEnteredScene();
			
			// 返回预备开始游戏状态
			mGameStatus = GameStatus.Prepare;
			// ActivateWillEnteredScene above reads the tables built by InitSceneDatas, so that
			// call must keep this order.
			PrepareGamePlay("Main");
		}

		// Polled every frame. The plugin manager owns the flag, and ProcessBackKeyEvent passes the
		// event on only while a scene is playing.
		if (mPluginManager != null && mPluginManager.BackKeyIsTouched)
		{
			ProcessBackKeyEvent();
		}
	}
	
	
	// 场景完成后，切换至游戏进程准备开始状态
	private void PrepareGamePlay(string pLocation)
	{
		// 淡出全屏遮罩
		StartCoroutine( mScreenMask.FadeMask(new Color(1,1,1,0), 1f) );

		// The collider turns off at once while the fade coroutine runs for one second, so input is
		// accepted during the fade.
		mScreenMask.ColliderEnabled = false;
		
		mGameStatus = GameStatus.Play;
	}
	
	#region 与游戏初始化有关的方法
	
	// 初始化将常用对象缓存
	private void InitGlobalRefences()
	{
		// Each lookup dereferences its result. Every tagged root, the Player and the object named
		// doll Pelvis must exist when Start runs, or a NullReferenceException is thrown.
		mScreenRootTrans = GameObject.FindWithTag("Screen_Root").transform;
		mUIRootTrans = GameObject.FindWithTag("UI_Root").transform;
		
		mSceneRootTrans = GameObject.FindWithTag("Scene_Root").transform;
		mSceneContentRootTrans = GameObject.FindWithTag("Scene_Content_Root").transform;
		mSceneBackgroundRootTrans = GameObject.FindWithTag("Scene_Background_Root").transform;
		mSceneCharacterRootTrans = GameObject.FindWithTag("Scene_Character_Root").transform;

		mSceneMainCharacterTrans = GameObject.FindWithTag("Player").transform;
        // Found by name rather than by tag, and GameObject.Find returns a single object with that
        // name.
        mSceneCharacterMainBoneTrans = GameObject.Find("doll Pelvis").transform;

		mSceneMainCamera = Camera.main;

		// 获得游戏场景根节点下的换装特效图层元素
		mSceneMainCharacterSuitEffect = GameObject.FindWithTag( "Scene_Character_ParticleEffect" ).GetComponent<ParticleSystem>();
		
		mGesturePanel = GameObject.FindWithTag("UIPanel_GestureIcon").GetComponent<GameGesturePanel>();

		// Copied once at startup. SceneSwitchTransition reads the platform setting directly
		// instead of this copy.
		IsLowEndDevice = GlobalCommon.TallenorPlatformSpecialSettings.IsLowEndDevice;
		IsHeighEndDevice = GlobalCommon.TallenorPlatformSpecialSettings.IsHighEndDevice;
        
        //绑定屏幕右上方手势事件
        mNewMoreAppObj = GameObject.FindWithTag("MoreApps_AppShelf");
        // When no object has this name, no click handler is attached and the app-shelf click path
        // is never reached.
        if( GameObject.Find("Texture_MoreApp") != null)
        {
            UIEventListener.Get ( GameObject.Find("Texture_MoreApp")).onClick = OnAppShelfButtonClicked;
        }
		
		// No transition is running yet, so this starts in the finished state.
		SceneSwitchTransitionFinished = true;
		
		// Searched under the screen root, which is why it must follow the tag lookups above.
		mScreenMask = mScreenRootTrans.GetComponentInChildren<TallenorUIScreenMask>();
		
		// 进入游戏场景后，游戏节目控制器、游戏界面图层、游戏主要场景图层游戏不再销毁，便于游戏管理
		DontDestroyOnLoad( mScreenRootTrans.root );
		// DontDestroyOnLoad is given each .root so the whole hierarchy above the cached transforms
		// survives scene loads along with this controller.
		DontDestroyOnLoad( mUIRootTrans.root );
		DontDestroyOnLoad( mSceneRootTrans.root );

        // On low-end devices the camera's antialiasing post effect component is destroyed, and
        // nothing shown here restores it.
        if (IsLowEndDevice)
        {
            AntialiasingAsPostEffect tAntialiasing = mSceneMainCamera.GetComponent<AntialiasingAsPostEffect>();
            if (tAntialiasing != null)
                Destroy(tAntialiasing);
        }
    }

	/// <summary>
	/// Adds the recognizers as new components on the GameObject holding FingerGestures, so each
	/// call adds another full set.
	/// </summary>
	private void InitGestureRecognizers()
	{
		// 清空屏幕上的可用手势图标
		mGesturePanel.ResetShowedGestureTypes(null);

		GameObject fingerGestureHost = GetComponentInChildren<FingerGestures>().gameObject;
		mTapRecognizer = fingerGestureHost.AddComponent<TapRecognizer>();
		// With UseSendMessage off, events reach only code that subscribes to a recognizer. Scene
		// managers get the recognizers through the interface properties below.
		mTapRecognizer.UseSendMessage = false;
		mTapRecognizer.IsExclusive = true;

		
		mDragRecognizer = fingerGestureHost.AddComponent<DragRecognizer>();
		mDragRecognizer.UseSendMessage = false;
		mDragRecognizer.IsExclusive = true;
		
		mTwoFingerDragRecognizer = fingerGestureHost.AddComponent<DragRecognizer>();
		// Only this drag recognizer needs two fingers. mDragRecognizer keeps the default finger
		// count.
		mTwoFingerDragRecognizer.RequiredFingerCount = 2;
		mTwoFingerDragRecognizer.UseSendMessage = false;
		mTwoFingerDragRecognizer.IsExclusive = true;


		mPinchRecognizer = fingerGestureHost.AddComponent<PinchRecognizer>();
		mPinchRecognizer.UseSendMessage = false;
		mPinchRecognizer.IsExclusive = true;
		
		mSwipeRecognizer = fingerGestureHost.AddComponent<SwipeRecognizer>();
		mSwipeRecognizer.UseSendMessage = false;
		mSwipeRecognizer.IsExclusive = true;
		
		mPressRecognizer = fingerGestureHost.AddComponent<LongPressRecognizer>();
		mPressRecognizer.UseSendMessage = false;
		mPressRecognizer.IsExclusive = true;
		
		mFingeDown = fingerGestureHost.AddComponent<FingerDownDetector>();
		mFingeUp = fingerGestureHost.AddComponent<FingerUpDetector>();
	}

	private void InitDataConfigurations()
	{
		// Music is switched on at every start, whatever was stored before, and this runs before
		// GameData and the plugin manager are initialised.
		GlobalCommon.TallenorGlobalDefs.Settings_MusicIsOn = true;
		ShouldCheckDailyPresent = true;
		ScreenPopupIsShowing = false;
		mGameQuitIsProcessing = false;
		
		mData = GameData.SharedData;
		// GameData must be initialised first, because InitLocalNotifications below takes its
		// RecordVersionIsChanged result.
		mData.Init();

		// 管理游戏各项插件 之前需执行基础数据配置
		mPluginManager = GamePluginManager.ShareManager;
		mPluginManager.Init();
		mPluginManager.InitLocalNotifications(mData.RecordVersionIsChanged);


        mDressController = TallenorDressController.SharedController;
        // The particle system cached in InitGlobalRefences is handed over here, so that method
        // must already have run.
        mDressController.MainCharacterSuitEffect = mSceneMainCharacterSuitEffect;
		// Reset so the first SceneSwitchTransition prepares dress data, and later switches skip
		// that step.
		mBasicDressStartPrepared = false;

		TallenorAdRewardController.SharedController.InitAdReward();
	}

	/// <summary>
	/// Registers a GameSceneData for each scene id with its Resources prefab path, and every entry
	/// has isAdditive false. Add throws on a duplicate id. ActivateWillEnteredScene indexes this
	/// dictionary directly, so switching to an id not listed here throws KeyNotFoundException.
	/// </summary>
	private void InitSceneDatas()
	{
		mSceneManagerDatas = new Dictionary<GameSceneId, GameSceneData>();
		GameSceneData tNewData = new GameSceneData(GameSceneId.Main,
		                                           "scene_manager_main",
		                                           false);
		mSceneManagerDatas.Add(tNewData.sceneId, tNewData);
		
		tNewData = new GameSceneData( GameSceneId.Map,
		                             "scene_manager_map",
		                             false );
		mSceneManagerDatas.Add(tNewData.sceneId, tNewData);
		
		tNewData = new GameSceneData( GameSceneId.Role,
		                             "scene_manager_role",
		                             false );
		mSceneManagerDatas.Add(tNewData.sceneId, tNewData);
		
		tNewData = new GameSceneData( GameSceneId.Spa,
		                             "scene_manager_spa",
		                             false );
		mSceneManagerDatas.Add(tNewData.sceneId, tNewData);
		
		tNewData = new GameSceneData( GameSceneId.MakeUp,
		                             "scene_manager_makeup",
		                             false );
		mSceneManagerDatas.Add(tNewData.sceneId, tNewData);
		
		tNewData = new GameSceneData( GameSceneId.Dress,
		                             "scene_manager_dress",
		                             false );
		mSceneManagerDatas.Add(tNewData.sceneId, tNewData);
		
		tNewData = new GameSceneData( GameSceneId.Photo,
		                             "scene_manager_photo",
		                             false );
		mSceneManagerDatas.Add(tNewData.sceneId, tNewData);
		
		tNewData = new GameSceneData( GameSceneId.SelectPlace,
		                             "scene_manager_selectplace",
		                             false );
		mSceneManagerDatas.Add(tNewData.sceneId, tNewData);
		
		tNewData = new GameSceneData( GameSceneId.Dance,
		                             "scene_manager_dance",
		                             false );
		mSceneManagerDatas.Add(tNewData.sceneId, tNewData);

        tNewData = new GameSceneData(GameSceneId.Dance_02,
                                     "scene_manager_dance_02",
                                     false);
        mSceneManagerDatas.Add(tNewData.sceneId, tNewData);
		
		mRetainedSceneManagers = new Dictionary<GameSceneId, GameSceneManagerBase>();
		mPassedSceneIds = new List<GameSceneId>();
		
		// 没有准备转场的场景
		mWillEnteredSceneId = GameSceneId.Non;
		// 当前没有任何场景可用
		mCurrSceneManager = null;

		mSceneTransitionDatas = new List<GameTransitionData>();
		// SceneSwitchTransition picks one entry at random, and this is the only entry added. The
		// fields it reads name the prefab and its in, idle and out animation clips.
		mSceneTransitionDatas.Add( new GameTransitionData("UI Root (2D) - Transition", "in", "idle", "out") );
	}

	#endregion
	
	#region 与游戏场景切换有关的方法

	// 新场景即将进入
	void ITallenorSceneManagerController.OnSceneWillEnter(TallenorSceneManagerBase pSceneManager)
	{
		// Set whenever any manager reports, with no check of which one. ActivateWillEnteredScene
		// clears it, and the transition clears it again after waiting for it.
		mNewSceneWillEnter = true;
	}

	// 新场景已经进入
	void ITallenorSceneManagerController.OnSceneDidEnter(TallenorSceneManagerBase pSceneManager)
	{
		mNewSceneDidEnter = true;
	}

	// 当前场景即将退出，开始场景切换流程
	void ITallenorSceneManagerController.OnSceneWillExit(TallenorSceneManagerBase pSceneManager)
	{
		// Exit notices from managers other than the current one are ignored, so only the active
		// scene can start a transition.
		if(pSceneManager != mCurrSceneManager)
			return;

		// The target scene's isAdditive flag decides whether the outgoing manager is kept. If the
		// target id isn't registered, for example Non, the manager's existing retain flag stays.
		if(mSceneManagerDatas.ContainsKey(mWillEnteredSceneId))
			mCurrSceneManager.IsSceneRetained = mSceneManagerDatas[mWillEnteredSceneId].isAdditive;

		// Cleared before the coroutine starts, so its wait loop ends only after this scene's own
		// OnSceneDidExit.
		mOldSceneDidExit = false;
		StartCoroutine(SceneSwitchTransition());
	}

	// 场景已经退出
	void ITallenorSceneManagerController.OnSceneDidExit(TallenorSceneManagerBase pSceneManager)
	{
		// Every exiting manager is deactivated. One that is no longer current is also destroyed,
		// because neither the history nor the retained dictionary points to it.
		pSceneManager.gameObject.SetActive(false);
		if(pSceneManager != mCurrSceneManager)
		{
			Destroy(pSceneManager.gameObject);
			return;
		}

		mOldSceneDidExit = true;
	}
	
	// 切换至新场景
	public void WillSwitchNextScene(GameSceneId pSceneId)
	{
		// Only records the target. The switch happens when the current scene later calls
		// OnSceneWillExit.
		mWillEnteredSceneId = pSceneId;
	}
	
	// 场景切换返回前一场景
	public void WillReturnPrevScene()
	{
		// 记录中，要多余两个场景
		if(mPassedSceneIds.Count > 1)
		{
			// With history [Main, Map, Dress], Dress is removed and Map becomes the target.
			// ActivateWillEnteredScene then finds Map already in the list.
			mPassedSceneIds.RemoveAt(mPassedSceneIds.Count - 1);
			WillSwitchNextScene( mPassedSceneIds[mPassedSceneIds.Count - 1] );
		}
		else
		{
			// With one entry or none, the history is cleared and Map is the fallback target, so
			// activation adds Map back as the only entry.
			mPassedSceneIds.Clear();
			WillSwitchNextScene( GameSceneId.Map );
		}
	}

	// 激活场景
	private void ActivateWillEnteredScene()
	{
		// Keeps mPassedSceneIds as a path with no repeats. A new id is appended, and revisiting an
		// earlier id cuts off every entry after it.
		int tIndex = mPassedSceneIds.IndexOf(mWillEnteredSceneId);
		if(tIndex < 0)
		{
			mPassedSceneIds.Add(mWillEnteredSceneId);
		}
		else if(tIndex < (mPassedSceneIds.Count-1))
		{
			// Retained managers of the cut-off scenes are destroyed, newest first, so none
			// outlives its history entry.
			for(int tCurrIndex=mPassedSceneIds.Count-1;tCurrIndex>tIndex;tCurrIndex--)
			{
				GameSceneId tGameSceneId = mPassedSceneIds[tCurrIndex];
				if(mRetainedSceneManagers.ContainsKey(tGameSceneId))
				{
					GameSceneManagerBase tNextSceneManager = mRetainedSceneManagers[tGameSceneId];
					mRetainedSceneManagers.Remove(tGameSceneId);
					Destroy(tNextSceneManager.gameObject);
				}
			}

			// For history [Main, Map, Role, Spa] and target Map, tIndex is 1 and the count is
			// 4-1-1 = 2, which removes Role and Spa and leaves [Main, Map].
			mPassedSceneIds.RemoveRange(tIndex+1,mPassedSceneIds.Count-tIndex-1);
		}
		
		
		// Cleared before the manager is enabled or created, so only callbacks from the scene
		// activated below set these flags again.
		mNewSceneWillEnter = false;
		mNewSceneDidEnter = false;
		
		// A retained manager is reused by taking it out of the dictionary and reactivating its
		// GameObject, with no reload from Resources.
		if(mRetainedSceneManagers.ContainsKey(mWillEnteredSceneId))
		{
			mCurrSceneManager = mRetainedSceneManagers[mWillEnteredSceneId];
			mRetainedSceneManagers.Remove(mWillEnteredSceneId);
			
			mCurrSceneManager.gameObject.SetActive(true);
			Debug.Log(Time.frameCount+" activate existed scene :"+mCurrSceneManager.SceneId);
		}
		else
		{
			string tSceneManagerPackgeName = mSceneManagerDatas[mWillEnteredSceneId].managerNameInResources;
			// AddChild parents the loaded prefab under this controller. On a null result the
			// method returns and mCurrSceneManager keeps its previous value.
			GameObject tTempGo =  GlobalCommon.TallenorGlobalDefs.AddChild(gameObject,tSceneManagerPackgeName,Resources.Load(tSceneManagerPackgeName) as GameObject);
			if(tTempGo==null)
				return;
			
			mCurrSceneManager = tTempGo.GetComponent<GameSceneManagerBase>();
			// MainController is set so the new manager reports back to this controller's interface
			// callbacks.
			mCurrSceneManager.MainController = this;
			mCurrSceneManager.SceneId = mWillEnteredSceneId;
			mWillEnteredSceneId = GameSceneId.Non;
			Debug.Log(Time.frameCount+" create new scene :"+mCurrSceneManager.SceneId);
		}
	}

	
	// 场景切换流程
	private IEnumerator SceneSwitchTransition()
	{
		// Cleared for the whole switch and set again only at the end, after the new scene has
		// fully entered and unused assets are cleaned.
		SceneSwitchTransitionFinished = false;
		
		GameTransitionData tAnimData = null;
		GameObject tTransitionAnimGo = null;
		Animation[] tTransitionAnims = null;
		bool tAnimTransitionIsPlaying = true;

		// 切换过场中锁定用户外部输入操控
		mSceneTransitionIsPlaying = true;
		int tProcessValue = 0;
		UILabel tPromptLabel = null;

        //实现show和hide之间的遮罩切换效果
        if (!GlobalCommon.TallenorPlatformSpecialSettings.IsLowEndDevice)
		{
			// The int overload of Random.Range excludes the upper bound, so the index always falls
			// inside the list.
			tAnimData = mSceneTransitionDatas[UnityEngine.Random.Range(0,mSceneTransitionDatas.Count)];
			tTransitionAnimGo = Instantiate( Resources.Load(tAnimData.nameInResources) ) as GameObject;
			
			// The transition object is kept alive through any scene load during the switch and
			// destroyed explicitly after the out animation.
			DontDestroyOnLoad( tTransitionAnimGo );
			tTransitionAnims = tTransitionAnimGo.GetComponentsInChildren<Animation>();
			tPromptLabel = tTransitionAnimGo.GetComponentInChildren<UILabel>();
			
			tProcessValue = 0;
			foreach(Animation tCurrAnim in tTransitionAnims)
			{
				tCurrAnim.Play(tAnimData.inAnimationName);
			}
			
			while(tAnimTransitionIsPlaying)
			{
				// During the in animation the label runs from 1 to 82 percent. normalizedTime 0
				// gives 1, 0.5 gives 42 (42.5 truncated), and from about 0.98 upward the value is
				// capped at 82.
				tProcessValue = (int)(1 + tTransitionAnims[0].GetComponent<Animation>()[tAnimData.inAnimationName].normalizedTime * 83f);
				if (tProcessValue >= 82)
				    tProcessValue = 82;
				
				
				tPromptLabel.text = tProcessValue + "%";
				
				yield return new WaitForEndOfFrame();
				
				// The loop ends as soon as any one animation has stopped, not when all of them
				// have.
				foreach(Animation tCurrAnim in tTransitionAnims)
				{
					// 有动画播放结束的话，结束循环
					if(!tCurrAnim.isPlaying && tProcessValue >= 1)
						tAnimTransitionIsPlaying = false;
				}
			}
			
			foreach(Animation tCurrAnim in tTransitionAnims)
			{
				// The idle clip plays while the old scene finishes exiting and the next one loads.
				tCurrAnim.Play(tAnimData.idleAnimationName);	
			}
		} else {

			// Low-end devices skip the transition prefab. They show the activity indicator and
			// fade the mask to black over one second, with its collider blocking input.
			mPluginManager.StartActivityIndicator( Localization.Get("txt_loading_info_processing") );
			mScreenMask.ColliderEnabled = true;
			yield return StartCoroutine( mScreenMask.FadeMask(Color.black,1) );

		}
		
		// IsReadyForSceneExit and IsReadyForScenePlay require this flag to be false, so lowering
		// it here lets the old scene finish its exit during the wait below.
		mSceneTransitionIsPlaying = false;
		
		while(!mOldSceneDidExit)
			yield return new WaitForEndOfFrame();
		mOldSceneDidExit = false;
		
		// OnSceneWillExit set this retain flag from the target's isAdditive value. Adding can't
		// collide, because a reused manager is always removed from the dictionary when it is
		// activated.
		if(mCurrSceneManager.IsSceneRetained)
			mRetainedSceneManagers.Add(mCurrSceneManager.SceneId,mCurrSceneManager);
		else
			Destroy(mCurrSceneManager.gameObject);
		mCurrSceneManager = null;
		

        if (mPluginManager.ShouldCleanAssetsAfterSceneExited)
            yield return StartCoroutine(GlobalCommon.TallenorGlobalDefs.CleanUnusedAssets());


		#region 游戏变装准备工作

        //处理换装数据管理。
        if (!mBasicDressStartPrepared)
        {
            // Runs on the first switch only. Dress data is loaded, then the main character and its
            // root bone are bound and the basic dress is prepared. Each step waits frame by frame
            // for the dress controller's ready flag.
            mBasicDressStartPrepared = true;
            mDressController.PrepareDressDatas();

            while (!mDressController.AllsDressDataPrepareIsReady)
                yield return new WaitForEndOfFrame();
            mDressController.SetDressCharacter(mSceneMainCharacterTrans, mData.CharacterRootBoneName);
            mDressController.PrepareBasicDress();
            while (!mDressController.AllBasicDressPrepareIsReady)
                yield return new WaitForEndOfFrame();
        }

		#endregion

        // 切换场景过程中，临时设定为透明
		mScreenMask.MaskColor = Color.clear;
		mGesturePanel.ResetShowedGestureTypes(null);
        
        // The new scene is activated only after the old manager has been destroyed or retained and
        // the dress data is ready.
        ActivateWillEnteredScene();
		while(!mNewSceneWillEnter)
			yield return new WaitForEndOfFrame();	
		// Next the coroutine waits for mCopyDressStartPrepared. It starts true and changes only
		// through the CopyDressStartPrepared setter.
		mNewSceneWillEnter = false;
		
		
		// 进入场景时，需要背景音乐开始播放前的准备
		while(!mCopyDressStartPrepared)
			yield return new WaitForEndOfFrame();
		
		
		// 进入场景时的播放广告

		bool tCurrSceneMusicStatus = MusicIsOn;

		// Music is switched off while an interstitial ad may show, and the saved setting is
		// restored afterwards through the same setter.
		MusicIsOn = false;
		GameSceneId tCurScence = mCurrSceneManager.SceneId;

		// Evaluation stops at the first false test, so InterstitialShow is called only for Dress,
		// MakeUp and Photo scenes, or their _02 ids, when ads aren't removed. When it returns
		// true, the coroutine waits for the ad controller's end flag.
		if((tCurScence == GameSceneId.Dress 
		    || tCurScence == GameSceneId.Dress_02
		    || tCurScence == GameSceneId.MakeUp 
		    || tCurScence == GameSceneId.MakeUp_02
		    || tCurScence == GameSceneId.Photo
		    || tCurScence == GameSceneId.Photo_02)
		     && !mData.AdsIsRemoved 
		     && TallenorAdRewardController.SharedController.InterstitialShow("sceneTransitions"))
		{
			// 时刻关注场景全屏广告状态
			TallenorAdRewardController.SharedController.mInterstitialEnd = false;
			
			while(!TallenorAdRewardController.SharedController.mInterstitialEnd)
				yield return new WaitForEndOfFrame();
		}

		MusicIsOn = tCurrSceneMusicStatus;
		// Input is blocked again while the out animation plays.
		mSceneTransitionIsPlaying = true;
		
		tAnimTransitionIsPlaying = true;

		if (!GlobalCommon.TallenorPlatformSpecialSettings.IsLowEndDevice)
		{

			foreach(Animation tCurrAnim in tTransitionAnims)
			{
				tCurrAnim.Play(tAnimData.outAnimationName);
			}
		
			while(tAnimTransitionIsPlaying)
			{
				// During the out animation the label runs from 83 to 100 percent. normalizedTime 0
				// gives 83, 0.5 gives 93, and from 0.85 upward the value is capped at 100.
				tProcessValue = (int)(83 + tTransitionAnims[0].GetComponent<Animation>()[tAnimData.outAnimationName].normalizedTime * 20f);
				if (tProcessValue >= 100)
				    tProcessValue = 100;

				tPromptLabel.text = tProcessValue + "%";
				
				yield return new WaitForEndOfFrame();
				
				foreach(Animation tCurrAnim in tTransitionAnims)
				{
					// 有动画播放结束的话，结束循环
					if(!tCurrAnim.isPlaying && tProcessValue >= 83)
						tAnimTransitionIsPlaying = false;
				}
			}
			Destroy(tTransitionAnimGo);
			tTransitionAnimGo = null;
		} else {

			// On low-end devices the mask fades back to clear, its collider is turned off and the
			// activity indicator stops.
			yield return StartCoroutine( mScreenMask.FadeMask(Color.clear,1) );
			mScreenMask.ColliderEnabled = false;
			mPluginManager.StopActivityIndicator();
			
		}
		
		mSceneTransitionIsPlaying = false;
		
		// Waits for the new manager's OnSceneDidEnter before the final asset cleanup and before
		// marking the switch finished.
		while(!mNewSceneDidEnter)
			yield return new WaitForEndOfFrame();
		mNewSceneDidEnter = false;
		
		yield return StartCoroutine(GlobalCommon.TallenorGlobalDefs.CleanUnusedAssets());
		SceneSwitchTransitionFinished = true;
	}

	#endregion
	
	


	#region 与场景管理及场景切换有连带效应的子系统们（背景音乐播放器，截屏工具，模型预载..)
	
	// 场景摄像机
	public Camera SceneMainCamera {
		get { return mSceneMainCamera; }
	}

	// 在场景切换开始前，确认场景切换管理器已经完成了准备工作
	private bool mCopyDressStartPrepared = true;
	/// <summary>
	/// Write-only. SceneSwitchTransition waits for this to be true before the ad and out-animation
	/// steps, so a caller that sets it false must set it true again or the switch waits forever.
	/// </summary>
	public bool CopyDressStartPrepared {
		set {
			mCopyDressStartPrepared = value;
		}
	}
	
	// 当新场景变装完成时调用，进程中包含“引用管理器缓存清理”
	public void RequestCleanAssets()
	{
		// A coroutine can't start on an inactive GameObject, so the request is skipped in that
		// case.
		if(gameObject.activeInHierarchy)
			StartCoroutine(GlobalCommon.TallenorGlobalDefs.CleanUnusedAssets());
	}
	
	// 场景整体淡出(会将整个游戏画面淡出至指定颜色的屏幕)
	// 注: 本函数会将游戏场景根节点下的全部对象进行淡出动画 (为控制渲染所产生资源，请及时播放和销毁本函数使用后遗留的对象)
	public void ScreenFadeMask(Color pToColor, float pDuration)
	{
		// Starts a new fade coroutine on every call. A fade already running is not stopped here.
		StartCoroutine( MainScreenMask.FadeMask(pToColor, pDuration) );
	}
	
	// 外接加载某蒙皮动画模型(供动画专用的模型服役在玩家上)
	public void LoadGameObjectModel( GameObject pGo, string pModelResName )
	{
		// Re-skins pGo. Each SkinnedMeshRenderer of the instantiated prefab gets a bone list
		// rebuilt from pGo's transforms, is moved under pGo and takes its layer, and the rest of
		// the prefab instance is destroyed.
		if(pGo==null)
			return;
		if(string.IsNullOrEmpty(pModelResName))
			return;
		
		GameObject tModelPrefab = Instantiate(Resources.Load(pModelResName,typeof(GameObject))) as GameObject;
		if(tModelPrefab==null)
			return;
		
		SkinnedMeshRenderer[] tModelSkins = tModelPrefab.GetComponentsInChildren<SkinnedMeshRenderer>();
		if(tModelSkins==null || tModelSkins.Length==0)
			return;
		
		Transform[] tModelBones = pGo.GetComponentsInChildren<Transform>();
		List< Transform > tBindingBones = new List< Transform >(tModelBones.Length);
		foreach(SkinnedMeshRenderer tCurrSkin in tModelSkins)
		{
			foreach(Transform tCurrSkinBone in tCurrSkin.bones)
			{
				foreach(Transform tCurrModelBone in tModelBones)
				{
					// A skin bone maps to the first transform under pGo with the same name and no
					// SkinnedMeshRenderer, so renderers already attached to pGo are never picked
					// as bones.
					if(tCurrModelBone.name == (tCurrSkinBone.name)
					   && (tCurrModelBone.GetComponent<SkinnedMeshRenderer>()==null ) )
					{
						tBindingBones.Add(tCurrModelBone);
						break;
					}
				}
			}

            tCurrSkin.bones = tBindingBones.ToArray();
			// Cleared after each renderer so one renderer's bones never carry over into the next
			// renderer's array.
			tBindingBones.Clear();

			// Moving the renderer under pGo before the Destroy below is what keeps it alive.
			tCurrSkin.transform.parent = pGo.transform;
			tCurrSkin.gameObject.layer = pGo.layer;
			tCurrSkin.updateWhenOffscreen = true;
		}
		
		Destroy(tModelPrefab);
	}
	
	// 将某蒙皮动画模型销毁
	public void UnloadGameObjectModel( GameObject pGo )
	{
		if(pGo==null)
			return;
		
		SkinnedMeshRenderer[] tModelSkins = pGo.GetComponentsInChildren<SkinnedMeshRenderer>(); 
		if(tModelSkins==null ||tModelSkins.Length==0)
			return;
		
		foreach(SkinnedMeshRenderer tCurSkin in tModelSkins)
		{
			// Destroys the whole GameObject of every active skinned renderer under pGo.
			// GetComponentsInChildren includes pGo itself, so pGo is destroyed too if it carries
			// one.
			Destroy(tCurSkin.gameObject);
		}
	}

	public void MuteBgMusic( bool isMute = false)
	{
		if(GetComponent<AudioSource>()==null)
			return;
		// With the default argument this unmutes.
		GetComponent<AudioSource>().mute = isMute;
	}
	
	// 播放某场景背景音乐
	public void PlayBgMusic( GameBgMusicContentInfo pGameBgMusicContentInfo, bool pIsLooped=true )
	{
		// Nothing happens when the track name is empty or the AudioSource is disabled. Otherwise
		// the track's volume is applied on every call.
		if(GetComponent<AudioSource>()==null || string.IsNullOrEmpty(pGameBgMusicContentInfo.BgMusicName) )
			return;
		if(GetComponent<AudioSource>().enabled==false)
			return;
		
		GetComponent<AudioSource>().volume = pGameBgMusicContentInfo.BgMusicVolum;
		// When the name matches the current one, the same-track branch below runs. If the clip
		// loops and looping is asked for, it plays only if stopped. If it loops but play-once is
		// asked for, looping is turned off and the clip keeps playing. A non-looping clip takes
		// the requested flag.
		if(mCurrBgMusicName != pGameBgMusicContentInfo.BgMusicName)
		{
			// 当前没有任何音乐，卸载旧音乐，切换成新音乐
			if(GetComponent<AudioSource>().clip != null)
			{
				// The outgoing clip is unloaded from memory before the new one is loaded, so only
				// one background track stays resident.
				Resources.UnloadAsset(GetComponent<AudioSource>().clip);
				GetComponent<AudioSource>().clip = null;
			}
			
			// 说明与当前播放出来的背景音乐名不符
			// 记录 ~ 用于当前场景暂停音乐播放
			mGameBgMusinContentInfo = pGameBgMusicContentInfo;
			
			// 配置新的背景音乐
			mCurrBgMusicName = pGameBgMusicContentInfo.BgMusicName;
			// The name is recorded even if loading fails, so a repeat call with the same name goes
			// to the same-track branch.
			AudioClip tNewBgMusicClip = Resources.Load( mCurrBgMusicName, typeof(AudioClip)) as AudioClip;
			if(tNewBgMusicClip!=null)
			{
				GetComponent<AudioSource>().loop = pIsLooped;
				
				GetComponent<AudioSource>().clip = tNewBgMusicClip;
				// Playback starts only while MusicIsOn is true. The clip stays assigned, so the
				// MusicIsOn setter can play it later.
				if(MusicIsOn)
					GetComponent<AudioSource>().Play();
			}
		}
		else
		{
			// 当前已经有播放的背景音乐 像修改现在的循环性
			if(GetComponent<AudioSource>().loop && pIsLooped)
			{
				// 当前已经在循环播放该音乐，且未改变状态，则保留状态
				if(!GetComponent<AudioSource>().isPlaying && MusicIsOn)
					GetComponent<AudioSource>().Play();
			}
			else if(GetComponent<AudioSource>().loop)
			{
				// 当前处于循环播放该音乐，只会执行一次
				GetComponent<AudioSource>().loop = false;
			}
			else
			{
				// 背景音乐当前仅执行一次
				GetComponent<AudioSource>().loop = pIsLooped;
				// In this not-looping case the clip plays again only if it has stopped and music
				// is on.
				if(!GetComponent<AudioSource>().isPlaying && MusicIsOn)
					GetComponent<AudioSource>().Play();
			}
		}
	}
	
	// 停止播放背景音乐
	public void StopBgMusic()
	{
		if(GetComponent<AudioSource>()==null)
			return;
		
		// mCurrBgMusicName is kept, so a later PlayBgMusic with the same track goes to the
		// same-track branch and doesn't reload the clip.
		GetComponent<AudioSource>().Stop();
		
		// 注: 这里不销毁当前播放的背景音乐名
	}
	
	// 暂停播放背景音乐
	public void PauseBgMusic()
	{
		if(GetComponent<AudioSource>()==null)
			return;
		
		GetComponent<AudioSource>().Pause();
	}
	
	// 恢复已暂停的背景音乐
	public void ResumeBgMusic()
	{
		// Replays the info last recorded by PlayBgMusic, with looping on because pIsLooped keeps
		// its default.
		PlayBgMusic( mGameBgMusinContentInfo );
	}
	
	// 还原当前播放的背景音乐名
	public GameBgMusicContentInfo BgMusicName {
		get { return mGameBgMusinContentInfo; }
	}
	
	// 询问背景音乐播放情况
	public bool BgMusicIsPlaying( GameBgMusicContentInfo pBgMusicName )
	{
		if( GetComponent<AudioSource>()==null )
			return false;
		// True only when the loaded clip's name equals the requested name and the source is
		// playing. A matching clip that is paused or stopped gives false.
		if( GetComponent<AudioSource>().clip == null || GetComponent<AudioSource>().clip.name != pBgMusicName.BgMusicName )
			return false;
		
		return GetComponent<AudioSource>().isPlaying;
	}
	
	#endregion

	
	#region 与手势感应器操控有关的方法
	
	// 游戏手势控制器(供IOS手势感应调用)
	/// <summary>
	/// Gets the gesture tap recognizer.
	/// </summary>
	/// <value>
	/// The gesture tap recognizer.
	/// </value>
	TapRecognizer ITallenorSceneManagerController.GestureTapRecognizer {
		get { return mTapRecognizer; }
	}
	/// <summary>
	/// Gets the gesture drag recognizer.
	/// </summary>
	/// <value>
	/// The gesture drag recognizer.
	/// </value>
	DragRecognizer ITallenorSceneManagerController.GestureDragRecognizer {
		get { return mDragRecognizer; }
	}
	/// <summary>
	/// Gets the gesture pinch recognizer.
	/// </summary>
	/// <value>
	/// The gesture pinch recognizer.
	/// </value>
	PinchRecognizer ITallenorSceneManagerController.GesturePinchRecognizer {
		get { return mPinchRecognizer; }
	}
	/// <summary>
	/// Gets the gesture swipe recognizer.
	/// </summary>
	/// <value>
	/// The gesture swipe recognizer.
	/// </value>
	SwipeRecognizer ITallenorSceneManagerController.GestureSwipeRecognizer {
		get { return mSwipeRecognizer; }
	}
	/// <summary>
	/// Gets the gesture two finger drag recognizer.
	/// </summary>
	/// <value>
	/// The gesture two finger drag recognizer.
	/// </value>
	DragRecognizer ITallenorSceneManagerController.GestureTwoFingerDragRecognizer {
		get { return mTwoFingerDragRecognizer; }
	}
	/// <summary>
	/// Gets the gesture finger down recognizer.
	/// </summary>
	/// <value>
	/// The gesture finger down recognizer.
	/// </value>
	FingerDownDetector ITallenorSceneManagerController.GestureFingerDownRecognizer {
		get { return mFingeDown; }
	}
	/// <summary>
	/// Gets the gesture finger up recognizer.
	/// </summary>
	/// <value>
	/// The gesture finger up recognizer.
	/// </value>
	FingerUpDetector ITallenorSceneManagerController.GestureFingerUpRecognizer {
		get { return mFingeUp; }
	}

	// 游戏绘画面区域(供IOS游戏画面生成调用)
	Transform ITallenorSceneManagerController.SceneContentRootTrans {
		get { return mSceneContentRootTrans; }
	}
	/// <summary>
	/// Gets the scene background root trans.
	/// </summary>
	/// <value>
	/// The scene background root trans.
	/// </value>
	Transform ITallenorSceneManagerController.SceneBackgroundRootTrans {
		get { return mSceneBackgroundRootTrans; }
	}
	/// <summary>
	/// Gets the scene UIR oot trans.
	/// </summary>
	/// <value>
	/// The scene UIR oot trans.
	/// </value>
	Transform ITallenorSceneManagerController.SceneUIRootTrans {
		get { return mUIRootTrans; }
	}

	// 游戏运行状态 (供IOS游戏画面生成调用)
	bool ITallenorSceneManagerController.IsReadyForSceneInit {
		// Scene managers may initialise once the controller is in Prepare or Play, that is, after
		// the Init work in Update has run.
		get { return mGameStatus == GameStatus.Play || mGameStatus == GameStatus.Prepare; }
	}
	/// <summary>
	/// Gets a value indicating whether this instance is ready for scene play.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is ready for scene play; otherwise, <c>false</c>.
	/// </value>
	bool ITallenorSceneManagerController.IsReadyForScenePlay {
		// Play and exit are refused while mSceneTransitionIsPlaying is set. SceneSwitchTransition
		// lowers it between the in and out animations so the old scene can exit and the new one
		// enter.
		get { return mGameStatus == GameStatus.Play && !mSceneTransitionIsPlaying; }
	}
	/// <summary>
	/// Gets a value indicating whether this instance is ready for scene exit.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is ready for scene exit; otherwise, <c>false</c>.
	/// </value>
	bool ITallenorSceneManagerController.IsReadyForSceneExit {
		get { return mGameStatus == GameStatus.Play && !mSceneTransitionIsPlaying; }
	}

	// 重置屏幕上的手势提示图标（该场景中已使用过的手势不再提示）
	public void GesturePromptResetIcons(GameSceneId pSceneId, params TallenorGestureType[] pGestureTypes)
	{
		if(pGestureTypes != null)
		{
			for(int tIndex = 0; tIndex < pGestureTypes.Length; tIndex++)
			{
				// Used gestures are replaced with None in the array itself before it goes to the
				// panel. A params call gets a fresh array, but an array passed in directly is
				// changed.
				if(mData.GestureIconIsUsed(pSceneId, pGestureTypes[tIndex]))
					pGestureTypes[tIndex] = TallenorGestureType.None;
			}
		}

		mGesturePanel.ResetShowedGestureTypes(pGestureTypes);
	}

	// 某手势已被使用：隐藏提示图标并记录
	public void GesturePromptGestureUsed(GameSceneId pSceneId, TallenorGestureType pGestureType)
	{
		mGesturePanel.HideGestureIcon(pGestureType);
		// The icon is hidden and the use is recorded in GameData, so a later
		// GesturePromptResetIcons for this scene turns that gesture into None.
		mData.GestureIconUsed(pSceneId, pGestureType);
	}

	// 低端设备标记
    public bool IsLowEndDevice
    {
        get; set;
    }

	public bool IsHeighEndDevice
	{
		get; set;
	}
	
	// 当前场景中，获取机型当前摄像机选取的近截面到远截面之间的比例
	public float SceneContentScaleMaxRatio {
		get {
			// Returns a fixed 6, whatever the device or camera.
			return 6f;
		}
	}
	// 临时文件夹中保存截图的路径
	public string ScreenshotPath {
		// Built from the temporary cache folder and the platform's default image format as the
		// extension. The same path is returned every time.
		get { return Application.temporaryCachePath+"/Zenmenia."+GlobalCommon.TallenorPlatformSpecialSettings.DefaultImageFormat; }
	}

	// 在显示游戏画面时检查时候应该弹出食物，道具，小朋友的每日一拍提示
	// (该标记位可在某个场景显示/隐藏时临时设置~ 避免之间操作造成的误弹)
	public bool ShouldCheckDailyPresent {
		get; set;
	}
	
	// 弹出界面的标记
	public bool ScreenPopupIsShowing {
		get; set;
	}

	/////// <summary>
	/////// 教学模式
	/////// </summary>
	public bool HaveUsedMiniGameTip
	{
		get
		{
			// True as soon as the key exists in PlayerPrefs, whatever value it holds.
			return PlayerPrefs.HasKey("haveUsedTip");
		}
	}
	#endregion

	#region 有关个性化定制的设置

	public float RoleHairColorValue
	{
		get; set;
	}

	#endregion
    #region 有关游戏商店介绍页面
	public GameSceneId EnterStoreFromScene {
		get; set;
	}


	// 实际更新主页物品价格 ~ 被ProductItem组件调用
	public void UpdateStoreProductItemPriceLabels()
	{
		if(mCurrSceneManager!=null)
			mCurrSceneManager.UpdateStoreProductItemPriceLabels();
	}
	#endregion
	#region 有关收到退出/返回按钮广播后的处理

	// 用以处理点击返回按钮后的消息广播
	private void ProcessBackKeyEvent()
	{
		Debug.Log("注 返回键事件");
		// Back presses are dropped before Play is reached and while no manager is current, for
		// example in the middle of a switch.
		if (mGameStatus == GameStatus.Play && mCurrSceneManager != null)
			mCurrSceneManager.ProcessBackEvent();
	}
	
	private bool mGameQuitIsProcessing;

	// 将所有保存操作归纳到这个接口统一调用
	public void WantEndGame()
	{
        // The flag makes the quit path run once: the record is saved and the plugin manager
        // cleaned before Application.Quit.
        if (mGameQuitIsProcessing)
            return;

		// 更新玩家游戏状态
		if (mData != null)
			mData.SaveRecord();

		// 设置退出广播已被处理过
		mGameQuitIsProcessing = true;

        //启动插件退出功能
        mPluginManager.Clean();
        //终止Unity
        Application.Quit();

	}

	/// <summary>
	/// Handles the quit prompt's answer. Cancelling clears the flag so WantEndGame can run again,
	/// and confirming cleans the plugins and quits with no save in this method.
	/// </summary>
	private void AskForGameQuitPromptFinished(bool pQuitCancelled)
	{
		// 用户选择取消，则继续游戏
		if(pQuitCancelled)
        {
			mGameQuitIsProcessing = false;
        }
		else
        {
            //启动插件退出功能
            mPluginManager.Clean();
            //终止Unity
			Application.Quit();
        }
	}
	#endregion

    #region moreapp小图标
    //显示或者隐藏moreapp小图标

    GameObject mNewMoreAppObj;

    void OnAppShelfButtonClicked(GameObject pObj)
    {
        Debug.LogWarning ("注 MoreAPP点击事件");
		//可以显示界面
		Debug.LogWarning ("app shelf app shelf app shelf app shelf");

        //优先走app壳子的应用界面，可以弹出新界面showAppShelf
        if (TallenorAdRewardController.SharedController.AppShelfLocationIsReady("moreApps"))
        {
			// The shelf is shown only when the ad controller reports the moreApps location ready.
			// Otherwise the click does nothing.
			TallenorAdRewardController.SharedController.AppShelfShow("moreApps");
		}
      
    }

	// 配置moreapp图标是否播放动画
	public void ShowOrHideAppShelf(bool pIsShowAppShelf = true)
	{
        if (mNewMoreAppObj == null)
            return;
        if (pIsShowAppShelf)
		    pIsShowAppShelf = false;
		
		if(pIsShowAppShelf)
		{
			// Started by name so that StopCoroutine with the same string can cancel it.
			StartCoroutine ("ShowAppShelfProgress");
			// Slides the icon to local position (-62, 50) over one second with an elastic ease.
			iTween.MoveTo (mNewMoreAppObj,iTween.Hash("position",new Vector3(-62f,50f,0f),"islocal",true,"time",1f,"easetype",iTween.EaseType.easeOutElastic));
		}
		else
		{
			StopCoroutine ("ShowAppShelfProgress");
			// Stops the pending coroutine and slides the icon down to local y -100 in half a
			// second.
			iTween.MoveTo (mNewMoreAppObj,iTween.Hash("position", new Vector3(-62f, -100f, 0f), "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInBack));
		}
	}

    // 底部组件切入协程
    IEnumerator ShowAppShelfProgress()
    {
        yield return new WaitForEndOfFrame();
        // Waits at least one frame, then until the ad controller reports the shelf location
        // succeeded, before sliding the icon in.
        while (!TallenorAdRewardController.SharedController.IsAppShelfLocationSucceed)
            yield return new WaitForEndOfFrame();
		iTween.MoveTo(mNewMoreAppObj, iTween.Hash("position", new Vector3(-62f, 50f, 0f), "islocal", true, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
    }
    #endregion

	#region 有关界面遮罩的处理
	/// <summary>
	/// 界面遮罩;
	/// </summary>
	/// <param name="pShow">If set to <c>true</c> p show.</param>
	public void ShowScreenMask(bool pShow)
	{
		// Showing raises the mask to depth 13 at z 0.01, blocks input with its collider and fades
		// to half-transparent black over 0.3 seconds. The more-apps icon's position is saved, and
		// the icon is moved to z 0.02.
		if (pShow)
		{
			MainScreenMask.ColliderEnabled = true;
			MainScreenMask.transform.localPosition = new Vector3(0f, 0f, 0.01f);
			MainScreenMask.GetComponent<UIWidget>().depth = 13;
			ScreenFadeMask(new Color(0f, 0f, 0f, 0.5f), 0.3f);
			ScreenPopupIsShowing = true;
            if (mNewMoreAppObj != null)
            {
                mMoreAppOriginPos = mNewMoreAppObj.transform.localPosition;
                mNewMoreAppObj.transform.localPosition = new Vector3(mMoreAppOriginPos.x, mMoreAppOriginPos.y, 0.02f);
            }
		} 
		else
		{
			ScreenFadeMask(Color.clear, 0.3f);
			ScreenPopupIsShowing = false;
			MainScreenMask.ColliderEnabled = false;
			MainScreenMask.transform.localPosition = Vector3.zero;
			MainScreenMask.GetComponent<UIWidget>().depth = 0;
            if (mNewMoreAppObj != null)
            {
                // Restores the position saved by the last show. With no earlier show, the icon
                // goes to the zero vector held in mMoreAppOriginPos.
                mNewMoreAppObj.transform.localPosition = mMoreAppOriginPos;
            }
		}
	}

    private Vector3 mMoreAppOriginPos = new Vector3();
	#endregion
}
