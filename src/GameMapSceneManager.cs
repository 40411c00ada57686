/*
 * Runs the map scene: it loads the background, wires every sprite button under the UI root to
 * shared click and press handlers, plays an opening transition, and turns clicks into zoom-in
 * transitions that switch to other scenes. A private play status gates UI touch, scene touch, the
 * back key and the idle check. PlayStart and the end of the opening transition set it to Play, and
 * zoom animations and parental-gate checks move it off Play. On a first launch a select-face popup
 * and tutorial popups must finish before touch is allowed, and their outcome is saved. Drag and
 * pinch pan and zoom the transition panel, clamped so it keeps covering the screen, and store
 * purchase events refresh the lock icons.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Game/Global/Scene Manager - Map")]
public class GameMapSceneManager : GameSceneManagerBase
{
	#region 内部类\枚举
	/// <summary>
	/// Scene state read by AllowUITouch, AllowSceneTouch, SceneIsIdling and ProcessBackEvent; only
	/// Play lets input and the daily-present check through.
	/// </summary>
	private enum PlayStatus
	{
		None,
		Play,
		Animationing,
		VerifyParentalGate,
	};
	#endregion
	
	#region 变量
	[HideInInspector]
	public string backgroundResourceName = "princess_map_bg";
	/// <summary>
	/// Starts as None. PlayStart and OnSceneTransitionAppeared set Play, TransitionEnterScene sets
	/// Animationing, the parental gate sets VerifyParentalGate, and PlayEnd resets it to None.
	/// </summary>
	private PlayStatus mPlayStatus = PlayStatus.None;
	
	private RenreRia.DressOrganization.TallenorDressController mDressController;
	
	private Transform mCharacterTrans;	// 出现在庭院用的人物模型
	
	private GameData mData;
	
	/// <summary>
	/// Cached by the MainController setter. InitUI shows it and CleanUI hides it, so the controller
	/// must be set before InitUI.
	/// </summary>
	private Transform mCharacterRootTrans;
	
	// 带配音TerBtn
	private GameUISpriteIDButton mForParentsButton;
	private GameUISpriteIDButton mTermsOfUseButton;
	
	// 过渡动画播放器
	private RenreRia.GlobalCommon.TallenorUITransitionPlayer mSceneTransPlayer;
	
	// 邀请函
	private GameInvitationController mInvitationController;
	/// <summary>
	/// The Map_Prince button, kept so that OnInvitationFinished can zoom toward it when the
	/// invitation completes.
	/// </summary>
	private IGameUIButtonIdentifier mRedCarpetButton;
	
	#region 手指动画相关
	/// <summary>
	/// The transform panned and zoomed by drag and pinch; InitUI points it at the transition
	/// player.
	/// </summary>
	private Transform mFingerGestureTrans;
	/// <summary>
	/// Screen-pixel size of that panel at its starting scale, measured once in InitFingerGesture.
	/// </summary>
	private float mLimitWidth;
	private float mLimitHeight;
	/// <summary>
	/// Smallest scale at which the panel still spans the full screen width; mClampScaleY is the
	/// same for height.
	/// </summary>
	private float mClampScaleX;
	private float mClampScaleY;
	#endregion
	
	#region 引导相关
	// 引导弹窗prefab
	public GameObject PopupTutorial;
	
	// 引导弹窗实例
	private GameObject mTutorialObj;
	
	/// <summary>
	/// Anchor under which tutorial popups are created; InitUI finds it by the SelectFace tag when
	/// it is not yet set.
	/// </summary>
	private Transform mSelectFaceTrans;
	
	// 选择人脸档按钮
	private GameUISelectFaceButton mSelectFaceButton;
	
	// 首次游戏流程是否完毕，等首次引导彻底完成之后允许触摸UI
	private bool mPopupFinished = false;
	#endregion
	
	#region RateUs
	// RateUs是否正在显示
	private bool mRateUsIsProcessing = false;
	
	// RateUs实例
	private GameRateUs mGameRateUs;
	#endregion

	// 手势触摸
	private Vector3 mHitPointPos;
	#endregion
	#region 属性

	public override RenreRia.SceneManagement.ITallenorSceneManagerController MainController
	{
		set
		{
			// The base setter fills mGameMainController, which is read right after. If it stays
			// null, the character transforms keep their old values.
			base.MainController = value;
			
			if(mGameMainController != null)
			{
				mCharacterRootTrans = mGameMainController.SceneCharacterRootTrans;
				mCharacterTrans = mGameMainController.SceneCharacterTrans;
			}
		}
	}
	#endregion
	#region 函数

	/// <summary>
	/// Caches the shared dress controller and game data that the later steps read.
	/// </summary>
	protected override void Init ()
	{
		base.Init();
		
		mDressController = RenreRia.DressOrganization.TallenorDressController.SharedController;
		
		mData = GameData.SharedData;
	}
	
	#region 包含元素／手势
	protected override void InitSceneElementTypes ()
	{
		base.InitSceneElementTypes ();
		
		// Adds UI to the element types the base class treats as owned by this scene, keeping
		// whatever the base already set.
		mOwnedSceneElementTypes |= RenreRia.SceneManagement.TallenorSceneManagerBase.SceneElementType.UI;
	}
	#endregion
	
	#region UI
	protected override void InitUI ()
	{
		base.InitUI();
		
		// 背景图
		Transform bg = GameObject.Find("BackGround").transform;
		if(bg != null)
		{
			// Loads the background variant matched to the device, then resets the UV rect to the
			// whole texture and sizes the widget to 1366 by 768.
			Texture bgtexture = RenreRia.GlobalCommon.TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture>(backgroundResourceName);
			if(bgtexture != null)
			{
				bg.GetComponent<UITexture>().mainTexture = bgtexture;
				bg.GetComponent<UITexture>().uvRect = new Rect(0,0,1,1);
				bg.GetComponent<UITexture>().SetDimensions(1366,768);
			}
		}
		
		#region 邀请函
		mInvitationController = GetComponent<GameInvitationController>();
		// Init runs before the Map_Prince case below assigns InvitationParentObject.
		mInvitationController.Init();
		mInvitationController.onInvitationFinished += OnInvitationFinished;
		#endregion
		
		// 地图界面上的按钮
		bool tGetIsLock = false;
		// Each sprite button under the UI root is classified once here. Whatever its id, it is
		// then subscribed to the shared click and press handlers, which CleanUI removes later.
		foreach(GameUISpriteIDButton tButton in mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>())
		{
			switch(tButton.buttonId)
			{
				case GameButtonId.Map_Role:
				case GameButtonId.Map_Makeup:
				case GameButtonId.Map_Dressup:
				case GameButtonId.Map_Store:
					// 是否上锁
					tGetIsLock = false;
					// The four core buttons are drawn unlocked here.
					ShowLockFlag(tButton,tGetIsLock);
					break;
				case GameButtonId.Main_ForParents:
					mForParentsButton = tButton.GetComponent<GameUISpriteIDButton>();
					// Parent-facing buttons stay hidden until OnSceneTransitionAppeared shows them
					// after the opening transition has played.
					mForParentsButton.gameObject.SetActive(false);
					break;
				case GameButtonId.Main_TermsOfUse:
					mTermsOfUseButton = tButton.GetComponent<GameUISpriteIDButton>();
					mTermsOfUseButton.gameObject.SetActive(false);
					break;
				case GameButtonId.Map_SPA: // 角色的SPA：根据是否解锁决定显示样式
					tGetIsLock = GameData.SharedData.IsSceneAllowEnter(GameSceneId.Spa);
					// IsSceneAllowEnter returns true when the scene can be entered, so the lock
					// flag is its negation. OnStoreProcessEvent repeats these three checks after a
					// purchase.
					ShowLockFlag(tButton,!tGetIsLock);
					break;
				case GameButtonId.Map_Photo: // PhotoShoot图标变灰：根据儿童坎呢过否使用
					tGetIsLock = GameData.SharedData.IsSceneAllowEnter(GameSceneId.Photo);
					ShowLockFlag(tButton,!tGetIsLock);
					break;
				case GameButtonId.Map_Prince: // 跳转到选择场景
					tGetIsLock = GameData.SharedData.IsSceneAllowEnter(GameSceneId.SelectPlace);
					ShowLockFlag(tButton,!tGetIsLock);
					
					// The invitation card is placed on this button, and the same button is the
					// zoom target when the invitation finishes.
					mInvitationController.InvitationParentObject = tButton.gameObject;
					mRedCarpetButton = tButton;
					break;
				case GameButtonId.Role_Plastic: // 人脸
					mSelectFaceButton = tButton.GetComponent<GameUISelectFaceButton>();
					// When the face popup closes, OnSelectFacePopupFinished may start the first
					// tutorial.
					mSelectFaceButton.onSelectFacePopupFinished += OnSelectFacePopupFinished;
					break;
			}
			
			tButton.onWidgetClicked += OnSpriteButtonClicked;
			tButton.onWidgetPressed += OnSpriteButtonPressed;
		}
		
		// 找到开场转场动画
		mSceneTransPlayer = mUiRootTrans.GetComponentInChildren<RenreRia.GlobalCommon.TallenorUITransitionPlayer>();
		if(mSceneTransPlayer != null)
		{
			// 转场动画播放完毕后取到开场转场动画人物情况信息
			mSceneTransPlayer.onUIAppeared += OnSceneTransitionAppeared;
			
			// 让转场动画播放，播放完成后再出带配音TerBtn
			mSceneTransPlayer.Appear();
		}
		// 庭院人物所挂载的UI组件
		mFingerGestureTrans = mSceneTransPlayer.transform;
		// Needs mFingerGestureTrans, set just above, because it measures that panel's screen size.
		InitFingerGesture();
		
		// 人物显示
		mCharacterRootTrans.gameObject.SetActive(true);
		// Both character objects are shown here and hidden again in CleanUI.
		mCharacterTrans.gameObject.SetActive(true);
		
		// 更新角色的所有样式物件的显示与更换
		mDressController.UpdateStyleItems(false,false,true);
		
		// Purchases and restores re-evaluate the lock icons; CleanUI unsubscribes this handler.
		mStoreController.onStoreEvent += OnStoreProcessEvent;
		
		if(mSelectFaceTrans == null)
		{
			// Looked up only when not already set; ShowTutorial creates its popups under this
			// transform.
			mSelectFaceTrans = GameObject.FindWithTag("SelectFace").transform;
		}
		// 更改界面上取到的变形players的数据表
		StartCoroutine(mSelectFaceButton.UpdateCharacterInfo());
	}
	
	/// <summary>
	/// Reverses InitUI: it unhooks the button and store handlers and hides the character before the
	/// base cleanup runs.
	/// </summary>
	protected override void CleanUI()
	{
		if(mUiRootTrans != null)
		{
			// UI上各个按钮的事件监听
			foreach(GameUISpriteIDButton tButton in mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>())
			{
				tButton.onWidgetClicked -= OnSpriteButtonClicked;
				tButton.onWidgetPressed -= OnSpriteButtonPressed;
			}
		}
		
		if(mCharacterRootTrans != null)
		{
			mCharacterRootTrans.gameObject.SetActive(false);
		}
		
		if(mCharacterTrans != null)
		{
			mCharacterTrans.gameObject.SetActive(false);
		}
		
		mStoreController.onStoreEvent -= OnStoreProcessEvent;
		
		base.CleanUI();
	}
	#endregion
	
	#region 播放过程
	/// <summary>
	/// Starts the map music and the app shelf, then branches on the first-open flag. Zero starts
	/// the select-face and tutorial sequence, and any other value allows touch at once.
	/// </summary>
	protected override void PlayStart()
	{
		base.PlayStart();
		mPlayStatus = PlayStatus.Play;
		
		// 播放背景音乐
		GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.MapAndHome), true);
		
		// 显示导航栏
		mGameMainController.ShowOrHideAppShelf(true);
		
		// 首次进入判断
		if(mData.isFristOpenGame == 0)
		{
			// Touch stays blocked through mPopupFinished until a tutorial is closed.
			StartCoroutine(FirstPopupSelectFace());
		}
		else
		{
			// Not a first launch, so UI and scene touch are allowed immediately.
			mPopupFinished = true;
			Debug.LogWarning("mData.CanShowRetausPopup :" + mData.CanShowRateUsPopup.ToString());
			Debug.Log("注 去掉RateUs");
			mData.CanShowRateUsPopup = false;
			if(mData.CanShowRateUsPopup)
			{
				mData.CanShowRateUsPopup = false;
				showRateUs();
			}
		}
	}
	
	/// <summary>
	/// Waits for the scene-switch transition to end and then half a second more before showing
	/// anything. If the first tutorial was already shown, the second tutorial appears directly.
	/// Otherwise the select-face popup opens, and its finish event leads to the first tutorial.
	/// </summary>
	IEnumerator FirstPopupSelectFace()
	{
		// 等导航栏界面显示结束
		while(mGameMainController.SceneSwitchTransitionFinished == false)
			yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.5f);
		if(mData.mFristTutorialShowed)
		{
			ShowTutorial(GameTutorialType.Tutorial_2);
		}
		else
		{
			mSelectFaceButton.ShowSelectFacePopup();
		}
	}
	
	protected override void PlayEnd ()
	{
		// The status is cleared first so that the touch and idle checks fail while the base class
		// ends the scene.
		mPlayStatus = PlayStatus.None;
		base.PlayEnd();
	}
	
	protected override void PlayUpdate ()
	{
		base.PlayUpdate ();
		// The daily-present check runs every frame while idle, but only once the first-open flag
		// is no longer zero.
		if(SceneIsIdling)
		{
			// 检测是否要弹出每日礼物界面
			if(mData.isFristOpenGame!=0 && mInvitationController!=null)
			{
				mInvitationController.CheckDailyPresentAndSwitchToPlayStatus();
			}
		}
	}
	#endregion
	#region 系统事件
	/// <summary>
	/// Routes the back key to the topmost open layer, in this order: RateUs, the face popup, the
	/// daily present, a tutorial, and finally the main scene. Once past the status check it returns
	/// true, so the key counts as handled even when nothing changes.
	/// </summary>
	public override bool ProcessBackEvent ()
	{
		if(base.ProcessBackEvent())
			return true;
		
		// During zoom animations or the parental gate, the key is left unhandled.
		if(mPlayStatus != PlayStatus.Play)
			return false;
		
		if(mRateUsIsProcessing && mGameRateUs != null)
		{
			// RateUs弹窗
			Debug.Log("注 返回键->RateUs");
			mGameRateUs.ProcessBackEvent();
		}
		else if(mSelectFaceButton!= null && mSelectFaceButton.ProcessBackEvent())
		{
			// 脸型弹窗
			Debug.Log("注 返回键->mSelectFaceButton");
		}
		else if(mInvitationController != null && mInvitationController.DailyPresentIsProcessing)
		{
			// 每日礼物
			Debug.Log("注 返回键->mInvitationController");
			if(mInvitationController!=null)
			{
				mInvitationController.ProcessBackEvent();
			}
		}
		else if(mTutorialObj != null)
		{
			// 引导弹窗
			Debug.Log("注 返回键->mTutorialObj");
			GameUITutorialPopupData tComponent = mTutorialObj.GetComponentInChildren<GameUITutorialPopupData>();
			// Back on the first tutorial acts like its dance button: the scene switches to place
			// selection without marking the first open as done.
			if(tComponent.TutorialType == GameTutorialType.Tutorial_1)
			{
				HideTutorial();
				mGameMainController.ShowOrHideAppShelf(false);
				EnterGameScene(GameSceneId.SelectPlace);
			}
			else if(tComponent.TutorialType == GameTutorialType.Tutorial_2)
			{
				HideTutorial();
				// Back on the second tutorial acts like its close button: the first-open flag
				// becomes 1 in both PlayerPrefs and the saved record, and touch is unlocked.
				mData.isFristOpenGame = 1;
				PlayerPrefs.SetInt("isFristOpenGame", mData.isFristOpenGame);
				mData.SaveRecord();
				mPopupFinished = true;
			}
		}
		else
		{
			Debug.Log("注 返回键->mPopupFinished");
			// Before the first-open flow ends, back is swallowed instead of leaving the map.
			if(!mPopupFinished)
				return true;
			EnterGameScene(GameSceneId.Main);
		}
		return true;
	}
	#endregion
	#region 手指动画
	/// <summary>
	/// Projects the lower-left and upper-right corners of the panel's absolute bounds, centred on
	/// its position, to screen space to get its pixel size. Dividing the screen size by that size
	/// gives the minimum scale; for example, a panel 1024 pixels wide on a 1366-pixel screen gives
	/// an mClampScaleX of about 1.33.
	/// </summary>
	private void InitFingerGesture()
	{
		// 计算相关变量
		Camera cameraForlayer = NGUITools.FindCameraForLayer(mFingerGestureTrans.gameObject.layer);
		
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(mFingerGestureTrans);
		
		Vector3 point1, point2, point3, point4;
		point1 = new Vector3(mFingerGestureTrans.position.x-bounds.size.x/2f, mFingerGestureTrans.position.y-bounds.size.y/2f, 0f);
		point2 = cameraForlayer.WorldToScreenPoint(point1);
		
		point3 = new Vector3(mFingerGestureTrans.position.x+bounds.size.x/2f, mFingerGestureTrans.position.y+bounds.size.y/2f, 0f);
		point4 = cameraForlayer.WorldToScreenPoint(point3);
		
		mLimitWidth = point4.x - point2.x;
		mLimitHeight = point4.y - point2.y;
		
		mClampScaleX = Screen.width / mLimitWidth;
		mClampScaleY = Screen.height / mLimitHeight;
	}
	#endregion
	
	#region 内部帮助函数
	/// <summary>
	/// Switches a button between its locked and normal sprite by name. Locking appends _locked
	/// unless the name already ends with it, and unlocking removes every _locked from the name. The
	/// result is also stored as the button's normal sprite, and child sprite animations are hidden
	/// while the button is locked.
	/// </summary>
	private void ShowLockFlag(GameUISpriteIDButton pButton,bool pShow)
	{
		// 图片
		UISprite tSprite = pButton.GetComponent<UISprite>();
		string tSpriteName;
		if(tSprite != null)
		{
			tSpriteName = tSprite.spriteName;
			if(pShow)
			{
				// For example, icon becomes icon_locked, and a second call leaves it unchanged.
				if(!tSpriteName.EndsWith("_locked"))
				{
					tSpriteName += "_locked";
				}
			}
			else
			{
				tSpriteName = tSpriteName.Replace("_locked",string.Empty);
			}
			
			tSprite.spriteName = tSpriteName;
			tSprite.MakePixelPerfect();
			pButton.contentData.normalSprite = tSpriteName;
		}
		
		// 动画
		foreach(UISpriteAnimation tAnim in pButton.GetComponentsInChildren<UISpriteAnimation>())
		{
			tAnim.GetComponent<UISprite>().enabled = !pShow;
		}
	}
	#endregion
	#region 事件

	/// <summary>
	/// Handles map buttons itself and returns true for them. Ids not listed reach the default
	/// branch and are passed to the base class, whose answer is returned.
	/// </summary>
	protected override bool ProcessButtonClick (IGameUIButtonIdentifier pButton)
	{
		Debug.Log("注 Map按钮绑定事件" + pButton.ButtonId);
		if(pButton.ButtonId == GameButtonId.Map_Store)
			return true;
		
		bool tNeedProcessBase = true;
		switch(pButton.ButtonId)
		{
			case GameButtonId.Map_Role:
				AddButtonActivitesNumberCount(GameData.SharedData.mSceneName[GameSceneId.Role]);
				// Each target scene has its own zoom factor: the role button zooms to 3.5, the
				// prince button to 2.5 and the others to 3.
				StartCoroutine(TransitionEnterScene(GameSceneId.Role,pButton,new Vector3(3.5f,3.5f,3.5f)));
				break;
			case GameButtonId.Map_SPA:
				AddButtonActivitesNumberCount(GameData.SharedData.mSceneName[GameSceneId.Spa]);
				StartCoroutine(TransitionEnterScene(GameSceneId.Spa,pButton,new Vector3(3.0f,3.0f,3.0f)));
				break;
			case GameButtonId.Map_Makeup:
				AddButtonActivitesNumberCount(GameData.SharedData.mSceneName[GameSceneId.MakeUp]);
				StartCoroutine(TransitionEnterScene(GameSceneId.MakeUp,pButton,new Vector3(3.0f,3.0f,3.0f)));
				break;
			case GameButtonId.Map_Dressup:
				AddButtonActivitesNumberCount(GameData.SharedData.mSceneName[GameSceneId.Dress]);
				StartCoroutine(TransitionEnterScene(GameSceneId.Dress,pButton,new Vector3(3.0f,3.0f,3.0f)));
				break;
			case GameButtonId.Map_Store:
				AddButtonActivitesNumberCount(GameData.SharedData.mSceneName[GameSceneId.Store]);
				StartCoroutine(mStoreController.UpdateProductInfosAndEnterStore(true));
				break;
			case GameButtonId.Map_Photo:
				AddButtonActivitesNumberCount(GameData.SharedData.mSceneName[GameSceneId.Photo]);
				StartCoroutine(TransitionEnterScene(GameSceneId.Photo,pButton,new Vector3(3.0f,3.0f,3.0f)));
				break;
			case GameButtonId.Map_Prince:
				AddButtonActivitesNumberCount(GameData.SharedData.mSceneName[GameSceneId.Dance]);
				// The prince button is counted under the dance scene name but enters place
				// selection.
				StartCoroutine(TransitionEnterScene(GameSceneId.SelectPlace,pButton,new Vector3(2.5f,2.5f,2.5f)));
				break;
			case GameButtonId.Main_TermsOfUse:
				// The terms and parent pages open only after the parental gate passes, or at once
				// when the gate is disabled.
				StartCoroutine(VerifyParentalGateAndProcessAction(GamePluginManager.ShareManager.ShowTermsOfUse));
				break;
			case GameButtonId.Main_ForParents:
				StartCoroutine(VerifyParentalGateAndProcessAction(GamePluginManager.ShareManager.ShowForParents));
				break;
			default:
				tNeedProcessBase = false;
				break;
		}
		if(!tNeedProcessBase)
		{
			tNeedProcessBase = base.ProcessButtonClick(pButton);
		}
		
		return tNeedProcessBase;
	}
	
	/// <summary>
	/// Hides the shelf and the face and parent buttons, optionally zooms the panel toward the
	/// clicked button, then switches scene or opens the store. The zoom lerps from the current
	/// transform toward the target by elapsed time over four seconds. Vector3.Lerp clamps that
	/// factor at one, so the loop reaches the exact target scale and ends within four seconds.
	/// </summary>
	IEnumerator TransitionEnterScene(GameSceneId pEnterSceneId,IGameUIButtonIdentifier pButton,Vector3 targetScale)
	{
		mGameMainController.ShowOrHideAppShelf(false);
		mSelectFaceButton.gameObject.SetActive(false);
		mForParentsButton.gameObject.SetActive(false);
		mTermsOfUseButton.gameObject.SetActive(false);
		
		if(GamePluginManager.ShareManager.MapSceneAllowGesture)
		{
			// Animationing blocks touch and the back key while the zoom runs.
			mPlayStatus = PlayStatus.Animationing;
			
			float smoothTime = 4f;
			Vector3 targetPos = Vector3.zero;
			if(pButton!=null)
			{
				GameUISpriteIDButton button = (GameUISpriteIDButton)pButton;
				targetPos = button.transform.localPosition;
				// Scaling the button's local position by the negated zoom brings the button toward
				// the panel centre at the new scale: a button at (100, 50) with scale 3 gives a
				// target of (-300, -150).
				targetPos.Scale(targetScale*-1);
			}
			float startTime = 0f;
			while(mSceneTransPlayer.transform.localScale != targetScale)
			{
				startTime += Time.deltaTime;
				Vector3 newScale = Vector3.Lerp(mSceneTransPlayer.transform.localScale,targetScale,startTime/smoothTime);
				mSceneTransPlayer.transform.localScale = newScale;
				Vector3 newPos = Vector3.Lerp(mSceneTransPlayer.transform.localPosition,targetPos,startTime/smoothTime);
				mSceneTransPlayer.transform.localPosition = newPos;
				
				yield return new WaitForEndOfFrame();
			}
		}
		if(pEnterSceneId == GameSceneId.Store)
		{
			StartCoroutine(mStoreController.UpdateProductInfosAndEnterStore(true));
		}
		else
		{
			// Announces the next scene before PlayEnd clears the status and ends this one.
			GameMainController.SharedController.WillSwitchNextScene(pEnterSceneId);
			PlayEnd();
		}
	}
	
	private void OnInvitationFinished()
	{
		// When the invitation flow reports it has finished, this reuses the prince button's zoom
		// and enters place selection.
		StartCoroutine(TransitionEnterScene(GameSceneId.SelectPlace, mRedCarpetButton, new Vector3(2.5f,2.5f,2.5f)));
	}
	
	/// <summary>
	/// Sets VerifyParentalGate so touch and back are blocked while the gate is up, waits for the
	/// gate coroutine, and runs the action only when verified. It then returns to Play whatever the
	/// result. With the gate disabled, the action runs at once.
	/// </summary>
	IEnumerator VerifyParentalGateAndProcessAction(System.Action pAction)
	{
		if(pAction != null)
		{
			mPlayStatus = PlayStatus.VerifyParentalGate;
			
			bool tGetIsVerified = !GamePluginManager.ShareManager.IsParentalGateEnabled;
			
			if(!tGetIsVerified)
			{
				// The callback writes the result into the local variable before the yielded
				// coroutine ends.
				yield return StartCoroutine(GamePluginManager.ShareManager.ShowParentalGate(delegate(bool pIsverified) {
					tGetIsVerified = pIsverified;
				}));
			}
			
			if(tGetIsVerified)
			{
				pAction();
			}
			
			mPlayStatus = PlayStatus.Play;
		}
	}
	#endregion
	/// <summary>
	/// 添加按钮点击计数按钮点击
	/// </summary>
	/// <param name="pButtonParam">按钮参数</param>
	private void AddButtonActivitesNumberCount(string pButtonParam)
	{
		if(string.IsNullOrEmpty(pButtonParam))
			return;
	}

	#region 场景事件／触摸
	/// <summary>
	/// UI touch needs Play status, no daily present on screen and a finished first-open flow, and
	/// then whatever the base allows.
	/// </summary>
	protected override bool AllowUITouch
	{
		get {
			
			if(mPlayStatus != PlayStatus.Play)
				return false;
			
			if(mInvitationController!=null && mInvitationController.DailyPresentIsProcessing)
				return false;
				
			if(!mPopupFinished)
				return false;
			
			return base.AllowUITouch;
		}
	}
	
	/// <summary>
	/// Called once the opening transition has appeared: it shows the parent buttons, lets the
	/// invitation controller show its card or countdown, and enters Play.
	/// </summary>
	void OnSceneTransitionAppeared (RenreRia.GlobalCommon.TallenorUITransitionPlayer pPanel)
	{
		mForParentsButton.gameObject.SetActive(true);
		mTermsOfUseButton.gameObject.SetActive(true);
		
		// 显示邀请函
		mInvitationController.ShowInvitationCardOrRemainTime();
		
		// make playStatus to play
		mPlayStatus = PlayStatus.Play;
	}
	
	/// <summary>
	/// True only in Play with no store product refresh and no daily present running; PlayUpdate
	/// uses it to decide when to check for a daily present.
	/// </summary>
	private bool SceneIsIdling
	{
		get
		{
			if(mPlayStatus != PlayStatus.Play)
				return false;
			
			if(mStoreController.StoreProductInfoIsUpdating)
				return false;
			
			if(mInvitationController!=null && mInvitationController.DailyPresentIsProcessing)
				return false;
			return true;
		}
	}
	#endregion

	protected override void InitSceneGestureTypes ()
	{
		base.InitSceneGestureTypes ();
		
		// Adds tap, drag and pinch to the gesture types the base class already accepted.
		mValidGestureTypes |= RenreRia.SceneManagement.TallenorGestureType.Tap
							| RenreRia.SceneManagement.TallenorGestureType.Drag
							| RenreRia.SceneManagement.TallenorGestureType.Pinch;
	}
	
	/// <summary>
	/// Uses the same gates as AllowUITouch, except that the base class is not consulted.
	/// </summary>
	protected override bool AllowSceneTouch
	{
		get {
			
			if(mPlayStatus != PlayStatus.Play)
				return false;
			
			if(mInvitationController!=null && mInvitationController.DailyPresentIsProcessing)
				return false;
			
			if(!mPopupFinished)
				return false;
			
			return true;
		}
	}
	
	protected override bool ProcessSceneTapAfterBase (TapGesture pTapGesture)
	{
		if(base.ProcessSceneTapAfterBase(pTapGesture))
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Pans the panel by the screen-space movement since the last update. Started records the
	/// point, Updated applies the delta and moves the reference point, and Ended reports drag use
	/// to the gesture prompt. When gestures are turned off on the map, the drag is still reported
	/// as handled.
	/// </summary>
	protected override bool ProcessSceneDragAfterBase (DragGesture pDragGesture)
	{
		if(base.ProcessSceneDragAfterBase(pDragGesture))
			return true;
		
		if(!GamePluginManager.ShareManager.MapSceneAllowGesture)
			return true;
		
		switch(pDragGesture.Phase)
		{
			case ContinuousGesturePhase.Started:
				mHitPointPos = pDragGesture.Position;
				break;
			case ContinuousGesturePhase.Updated:
				Vector3 newPointPos = pDragGesture.Position;
				Vector3 tPos = newPointPos - mHitPointPos;
				mHitPointPos = newPointPos;
				// Passing the current x scale keeps the zoom while the position changes, though
				// the clamp in UpdateFingerGestureTransform may still raise it.
				UpdateFingerGestureTransform(tPos, mFingerGestureTrans.localScale.x);
				break;
			case ContinuousGesturePhase.Ended:
				mGameMainController.GesturePromptGestureUsed(SceneId,RenreRia.SceneManagement.TallenorGestureType.Drag);
				break;
		}
		
		return true;
	}
	
	protected override bool ProcessScenePinchAfterBase (PinchGesture pPinchGesture)
	{
		if(base.ProcessScenePinchAfterBase(pPinchGesture))
			return true;
		
		if(!GamePluginManager.ShareManager.MapSceneAllowGesture)
			return true;
		
		switch(pPinchGesture.Phase)
		{
			case ContinuousGesturePhase.Started:
				mHitPointPos = pPinchGesture.Position;
				break;
			case ContinuousGesturePhase.Updated:
				// Each update multiplies the scale by 1 plus Delta times 0.002 and clamps it to
				// 0.5 through 2. A Delta of 50 turns a scale of 1 into 1.1, and the screen-cover
				// clamp later can raise small values.
				float newScale = Mathf.Clamp(mFingerGestureTrans.localScale.x*(1+pPinchGesture.Delta*0.002f),0.5f,2.0f);
				Vector3 newPointPos = pPinchGesture.Position;
				Vector3 tPos = newPointPos - mHitPointPos;
				mHitPointPos = newPointPos;
				// The finger movement is multiplied by the new scale before it is applied as a
				// pan.
				UpdateFingerGestureTransform(tPos*newScale, newScale);
				break;
			case ContinuousGesturePhase.Ended:
				mGameMainController.GesturePromptGestureUsed(SceneId,RenreRia.SceneManagement.TallenorGestureType.Pinch);
				break;
		}
		
		return true;
	}
	
	/// <summary>
	/// Applies a screen-space offset and a scale while keeping the panel large enough, and placed
	/// so, that it covers the whole screen.
	/// </summary>
	void UpdateFingerGestureTransform(Vector3 pOffset,float pScale)
	{
		Camera tCamera = NGUITools.FindCameraForLayer(mFingerGestureTrans.gameObject.layer);
		
		// The scale never drops below the size that fills the screen in either direction.
		float tScale = Mathf.Max(new float[]{pScale,mClampScaleX,mClampScaleY});// 限制最小尺度
		
		float newLimitWidth = mLimitWidth * tScale;
		float newLimitHeight = mLimitHeight * tScale;
		
		// 限制范围
		Vector3 newPositionMin = new Vector3(Screen.width/2 - (newLimitWidth - Screen.width)/2f, Screen.height/2 - (newLimitHeight - Screen.height)/2f, 0);
		// The panel centre may move half the overhang either way from the screen centre. For
		// example, on a 1366-wide screen a 1366-pixel panel at scale 1.5 is 2049 wide, so the
		// overhang is 683 and x is held between 341.5 and 1024.5.
		Vector3 newPositionMax = new Vector3(Screen.width/2 + (newLimitWidth - Screen.width)/2f, Screen.height/2 + (newLimitHeight - Screen.height)/2f, 0);
		Vector3 newPositon = tCamera.WorldToScreenPoint(mFingerGestureTrans.position) + pOffset;
		
		newPositon.x = Mathf.Clamp(newPositon.x, newPositionMin.x, newPositionMax.x);
		newPositon.y = Mathf.Clamp(newPositon.y, newPositionMin.y, newPositionMax.y);
		
		mFingerGestureTrans.localScale = Vector3.one*tScale;
		// Converting back through the same camera places the panel at the clamped screen point.
		mFingerGestureTrans.position = tCamera.ScreenToWorldPoint(newPositon);
	}
	#endregion
	
	/// <summary>
	/// Creates a tutorial popup under the select-face anchor and grows it from zero scale while
	/// sliding it over one second. It tags the popup with its type for the back key, hooks its
	/// buttons, and masks the UI below until HideTutorial.
	/// </summary>
	void ShowTutorial(GameTutorialType pType)
	{
		if(pType == GameTutorialType.Tutorial_1)
		{
			// Recording this makes FirstPopupSelectFace go straight to the second tutorial next
			// time.
			mData.mFristTutorialShowed = true;
		}
		// 弹窗/spine/face_learn
		mTutorialObj = RenreRia.GlobalCommon.TallenorGlobalDefs.AddChild(mSelectFaceTrans.gameObject,PopupTutorial);
		mTutorialObj.transform.localScale = Vector3.zero;
		
		// 初始位置
		mTutorialObj.transform.position = mSelectFaceTrans.position;
		
		foreach(UIPlaySound tSoend in mTutorialObj.GetComponentsInChildren<UIPlaySound>())
		{
			// Popup sounds follow the music setting as it stands when the popup is created.
			tSoend.enabled = RenreRia.GlobalCommon.TallenorGlobalDefs.Settings_MusicIsOn;
		}
		
		// 过渡动画
		Vector3 localPos = mTutorialObj.transform.localPosition;
		// Only x changes: the popup slides to the negation of the anchor's own local x.
		localPos.x = -mSelectFaceTrans.localPosition.x;
		
		iTween.ScaleTo(mTutorialObj, iTween.Hash("scale", Vector3.one, "time", 1f, "easetype", iTween.EaseType.easeOutBack));
		iTween.MoveTo(mTutorialObj, iTween.Hash("position", localPos, "islocal", true, "time", 1f, "easetype", iTween.EaseType.easeOutBack));
		
		// popup属性
		GameUITutorialPopupData tTutorialController = mTutorialObj.GetComponentInChildren<GameUITutorialPopupData>();
		tTutorialController.TutorialType = pType;
		
		// 换脸按钮事件
		foreach(GameUISpriteIDButton tButton in mTutorialObj.GetComponentsInChildren<GameUISpriteIDButton>())
		{
			tButton.onWidgetClicked += OnTutorialButtonClicked;
			tButton.onWidgetPressed += OnTutorialButtonPressed;
		}
		
		// 下面的界面不可点击
		mGameMainController.ShowScreenMask(true);
	}
	
	/// <summary>
	/// Destroys the popup if there is one; with no popup it only removes the mask.
	/// </summary>
	void HideTutorial()
	{
		// 销毁
		if(mTutorialObj != null)
		{
			GameObject.Destroy(mTutorialObj);
			mTutorialObj = null;
		}
		// 下面的界面可点击
		mGameMainController.ShowScreenMask(false);
	}
	
	/// <summary>
	/// Runs when the face popup closes and starts the first tutorial only while the first-open flag
	/// is still zero.
	/// </summary>
	void OnSelectFacePopupFinished()
	{
		if(mData.isFristOpenGame == 0)
		{
			ShowTutorial(GameTutorialType.Tutorial_1);
		}
	}
	
	/// <summary>
	/// Dance leaves for place selection without ending the first-open flow. Face and close both
	/// store the flag as 1; face then opens the dress scene, and close unlocks touch on the map.
	/// </summary>
	void OnTutorialButtonClicked(RenreRia.GlobalCommon.TallenorUIWidget<RenreRia.GlobalCommon.TallenorUISpriteButtonData> pButton)
	{
		IGameUIButtonIdentifier tButtonId = (IGameUIButtonIdentifier)pButton;
		switch(tButtonId.ButtonId)
		{
			case GameButtonId.Tutorial_GoDance:
				HideTutorial();
				mGameMainController.ShowOrHideAppShelf(false);
				EnterGameScene(GameSceneId.SelectPlace);
				break;
			case GameButtonId.Tutorial_GoFace:
				HideTutorial();
				mData.isFristOpenGame = 1;
				PlayerPrefs.SetInt("isFristOpenGame",mData.isFristOpenGame);
				mData.SaveRecord();
				mGameMainController.ShowOrHideAppShelf(false);
				EnterGameScene(GameSceneId.Dress);
				break;
			case GameButtonId.Tutorial_Colse:
				HideTutorial();
				mData.isFristOpenGame = 1;
				PlayerPrefs.SetInt("isFristOpenGame",mData.isFristOpenGame);
				mData.SaveRecord();
				mPopupFinished = true;
				break;
			default:
				break;
		}
	}
	
	void OnTutorialButtonPressed(RenreRia.GlobalCommon.TallenorUIWidget<RenreRia.GlobalCommon.TallenorUISpriteButtonData> pButton,bool pIsDown)
	{
		pButton.Pressed = pIsDown;
	}
	
	/// <summary>
	/// Freezes scaled time while the application is paused and restores normal speed on resume.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if(paused)
		{
			Time.timeScale = 0f;
		}
		else
		{
			Time.timeScale = 1f;
		}
	}
	
	/// <summary>
	/// Only purchases and restores matter here: the three gated buttons get their lock icons
	/// recomputed, and the invitation card or countdown is refreshed.
	/// </summary>
	private void OnStoreProcessEvent(GameStoreController.EventState pState)
	{
		if(pState == GameStoreController.EventState.BuySuccessful
			|| pState == GameStoreController.EventState.Restored)
		{
			bool tGetIsLock = false;
			foreach(GameUISpriteIDButton tButton in mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>())
			{
				switch(tButton.buttonId)
				{
					case GameButtonId.Map_Photo:
						tGetIsLock = GameData.SharedData.IsSceneAllowEnter(GameSceneId.Photo);
						ShowLockFlag(tButton,!tGetIsLock);
						break;
					case GameButtonId.Map_Prince:
						tGetIsLock = GameData.SharedData.IsSceneAllowEnter(GameSceneId.SelectPlace);
						ShowLockFlag(tButton,!tGetIsLock);
						break;
					case GameButtonId.Map_SPA:
						tGetIsLock = GameData.SharedData.IsSceneAllowEnter(GameSceneId.Spa);
						ShowLockFlag(tButton,!tGetIsLock);
						break;
				}
			}
			
			mInvitationController.UpdateInvitationCardOrRemainTime();
		}
	}
	
	public override void UpdateStoreProductItemPriceLabels ()
	{
		base.UpdateStoreProductItemPriceLabels ();
		
		// After the base refresh, the purchase branch is reused to redraw the lock icons and the
		// invitation.
		OnStoreProcessEvent(GameStoreController.EventState.BuySuccessful);
	}
	
	/// <summary>
	/// Instantiates the RateUs prefab from Resources and marks it as processing, so the back key
	/// goes to it until its finish event clears the flag.
	/// </summary>
	void showRateUs()
	{
		GameObject tRateUs = Object.Instantiate(Resources.Load("common_retaus")) as GameObject;
		if(tRateUs!=null)
		{
			mGameRateUs = tRateUs.GetComponent<GameRateUs>();
			mGameRateUs.onRateUsProcessFinished += OnRateUsProcessFinished;
			mRateUsIsProcessing = true;
		}
	}
	void OnRateUsProcessFinished()
	{
		mRateUsIsProcessing = false;
	}
}
