/*
 * Runs the dress-up scene. It builds the background, the category and icon panels and the dressed
 * character, then walks the player through the category steps listed in
 * GameData.DressCategoryStepOrders. PlayUpdate works as a small state machine on mPlayStatus.
 * Clicks on categories, icons or the 3D character set a preparing status, and each frame the
 * matching branch waits until the dress controller reports its assets are ready, applies the
 * change and returns to DressPlay. Scene gestures and the icon and category handlers need
 * DressPlay, and drag, pinch and focus animations move the content root vertically within limits
 * taken from the background edges. Stepping past the last step switches to the MakeUp scene, and
 * stepping back before the first switches to the Map scene.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;


public class GameDressSceneManager : GameSceneManagerBase
{
	/// <summary>
	/// States polled by PlayUpdate. DressPrepare waits for added or removed style items to load,
	/// DressIconPrepare waits for icon atlases and the panel transitions, DressPlay is the
	/// interactive idle state, and DressSkinSwitch waits for skin assets.
	/// </summary>
	enum PlayStatus
	{
		/// <summary>
		/// Set by PlayEnd, so neither PlayUpdate branch runs and AllowSceneTouch and AllowUITouch
		/// stay false.
		/// </summary>
		None,
		DressPrepare,
		DressIconPrepare,
		DressPlay,
		DressSkinSwitch,
	}
	
	/// <summary>
	/// Starts as None, becomes DressIconPrepare once PlayStart enters the first step, and returns
	/// to DressPlay through ResumeDressPlayStatus after each prepared change.
	/// </summary>
	private PlayStatus		mPlayStatus;
	private GameData		mData;
	
	/// <summary>
	/// Shared singleton that owns the dressed items, their renderers and the readiness checks
	/// polled by PlayUpdate.
	/// </summary>
	private TallenorDressController		mDressController;
	private TallenorDressAssetManager	mDressAssetManager;
	
	/// <summary>
	/// Filled by the MainController setter; InitContent, the gestures and MakeCharacterFaceToCamera
	/// read these without assigning them.
	/// </summary>
	private Transform					mCharacterRootTrans;
	private Transform					mCharacterTrans;
	/// <summary>
	/// Its animation data is swapped by UpdateIdleAnimation, and it is disabled while the stick
	/// coroutines play their own clips.
	/// </summary>
	private TallenorRoleIdleAnimationPlayer	mCharacterAnimationPlayer;
	
	private GameDressColorController	mDressColorController;
	
	private Transform		mSceneMainCharacterTrans;

	// MakeUp BG
	public string			makeupBackgroundResourceName = "star_dress_up_btn_kind_bg";

	// Dress BG
	private UITexture		mBackground;
	private Transform		mBackgroundTrans;
	public String			backgroundResourceName = "party_dress_background";
	
	// UI
	private UIAtlas			mNeedMatchedUIAtlas;
	/// <summary>
	/// Atlas loaded in InitUI for the current device and given to every sprite with no atlas and to
	/// each category button.
	/// </summary>
	public String			needMatchedUIAtlasResourceName = "uiatlas_princess2_dressup";
	
	public GameObject		uiCategoryButtonObjectPrefab;
	private TallenorUITransitionPlayer	mUiDressCategoryTransition;
	private UIPanel			mUiDressCategoryPanel;
	private GameUIDressCategoryFrameSpriteButton	mCurrSelectedCategoryButton;
	/// <summary>
	/// Set by UpdateDressPanel. When true, DressIconPrepare waits for the category panel to hide as
	/// well, rebuilds its buttons and shows it again, and OnDressIconPanelDisappeared hides the
	/// category panel.
	/// </summary>
	private Boolean			mUICategoryPanelShouldReload;
	/// <summary>
	/// Set after a tap selects an item inside the current step; DressIconPrepare then moves the
	/// category highlight with RefreshCategoryItems without rebuilding the buttons.
	/// </summary>
	private Boolean			mUICategoryPanelShouldRefresh;
	/// <summary>
	/// Local Y captured in InitUI and restored each time the buttons are rebuilt, so a scrolled
	/// list starts at its top again.
	/// </summary>
	private Single			mUiDressCategoryPanelOriginPosY;
	
	public GameObject			uiIconItemObjectPrefab;
	public GameObject			uiIconItemEmptyObjectPrefab;
	public GameObject			uiIconClearItemObjectPrefab;
	private TallenorUITransitionPlayer	mUiDressIconTransition;
	private UIPanel				mUiDressIconPanel;
	/// <summary>
	/// Origin Y of the icon panel, restored by SwitchUiDressIconButtons before any new-category
	/// offset is applied.
	/// </summary>
	private Single				mUiDressIconPanelOriginPosY;
	
	// Content Move
	private Boolean		mIsDragRotating;
	/// <summary>
	/// World point under the finger at gesture start with its X pinned to the content root, plus
	/// that point's offset from the root, so the root can be placed to keep the same point under
	/// the finger.
	/// </summary>
	private Vector3		mHitPointPos;
	private Vector3		mHitPointOffset;
	
	/// <summary>
	/// Fraction of the background height whose top and bottom limit vertical movement;
	/// InitBackground uses 0.9.
	/// </summary>
	private Single		mBackgroundEdgeRatio;
	/// <summary>
	/// Screen Y of the upper and lower limit points, recorded once in InitBackground and used by
	/// FitToBackgroundEdges as fixed bounds.
	/// </summary>
	private Single		mBackgroundUpperEdgeScreenPosY;
	private Single		mBackgroundLowerEdgeScreenPosY;
	
	/// <summary>
	/// True while a FocusSceneContent coroutine runs. Gestures or a new focus request set
	/// mContentFocusForceStop, and the running coroutine clears both flags and exits on its next
	/// frame.
	/// </summary>
	private Boolean		mContentIsFocusing;
	private Boolean		mContentFocusForceStop;
	
	/// <summary>
	/// Assigned nowhere in this class.
	/// </summary>
	private TallenorUITransitionPlayer	mSystemMenuContainer;

	// UI Category Step
	private Int32								mCurrDressUICategoryStepIndex;
	/// <summary>
	/// One entry per step, filled in order by InitUICategoryStepData. A step with no available
	/// items still gets its entry, which lets backward navigation skip it.
	/// </summary>
	private GameDressUICategoryStepData[]		mDressUICategoryStepDatas;
	/// <summary>
	/// Category whose icons are shown. It is set by step changes, category buttons and taps, and is
	/// the source for the color slider and auto focus.
	/// </summary>
	private TallenorUIDressCategoryData				mCurrUICategoryData;
    public GameObject unlockEffectPrefab;

	
	// stick 
	public GameObject StickEffect;
	
	private GameObject		mStickBone;
	/// <summary>
	/// Particle effect attached to the stick bone by stickAppearPlaying and destroyed by
	/// CleanContent or stickDisappearPlaying.
	/// </summary>
	private GameObject		mStickEffectClone;

    public GameObject dressPoseEffect;
	
	//suit
	private Dictionary<string,Dictionary<string,TallenorDressIconCategoryItemData>>	mSuitDatas;
	
	// score
	private GameScoreManager	mScore;

	private TallenorSceneObjectShadow	mRoleShadow;
	
	private WindowAutoYaw mCharacterAutoYaw;

	// cross promotion
	private GameObject		crossPromoBtn;
	public GameObject		crossPromoParent;

	/// <summary>
	/// Caches the character root, the character and its idle animation player from the game main
	/// controller. It must run before InitContent, which dereferences these fields.
	/// </summary>
	public override ITallenorSceneManagerController MainController
	{
		set
		{
			base.MainController = value;
			
			if(mGameMainController != null)
			{
				mCharacterRootTrans			= mGameMainController.SceneCharacterRootTrans;
				mCharacterTrans				= mGameMainController.SceneCharacterTrans;
				mCharacterAnimationPlayer	= mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
			}
		}
	}
	
	/// <summary>
	/// Picks up the shared singletons. If a stick object already exists in GameData, mIsStickOn
	/// starts true, so UpdateIdleAnimation uses the stick pose directly instead of playing the
	/// appear animation.
	/// </summary>
	protected override void Init()
	{
		base.Init();
		
		mDressController 		= TallenorDressController.SharedController;
		mDressAssetManager 		= TallenorDressAssetManager.SharedManager;
		
		mData					= GameData.SharedData;		
		mDressColorController 	= GameDressColorController.SharedController;
		
		mSuitDatas				= mDressAssetManager.SuitDatas;
		
		if(mData.mLastStickObj != null)
		{
			mIsStickOn	=	true;
		}
		
		// score
		mScore					= GameScoreManager.SharedScore;

		StartCoroutine (InitCrossButton());
	}

	/// <summary>
	/// Waits two end-of-frame yields, then quits unless the background and its "follower" child
	/// exist. It places the follower and spawns the cross-promotion prefab, which tracks that
	/// child.
	/// </summary>
	private IEnumerator InitCrossButton()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if(mBackground == null)	{yield break;}
		var trans = mBackground.transform.FindChild("follower");
		if(trans == null){yield break;}
		
		var rect = mBackground.uvRect;
		var localPos = trans.localPosition;
		// Moves the follower left as the background UV width departs from 1. For example, uvRect
		// width 0.8 gives 0.2 - 0.2 * 0.8 = 0.04, and width 1.0 gives 0.2.
		localPos.x = 0.2f - Mathf.Abs(1-rect.width) * 0.8f;
		trans.localPosition = localPos;
		
		
		// The prefab is loaded by resource name; its button is used only if it has a UI Button
		// child, and it stays hidden.
		crossPromoParent = Instantiate(Resources.Load("CpButton")) as GameObject;
		if(crossPromoParent.transform.GetComponentInChildren<UnityEngine.UI.Button>() != null)
		{
			crossPromoBtn = crossPromoParent.transform.GetComponentInChildren<UnityEngine.UI.Button>().gameObject;
			crossPromoParent.GetComponentInChildren<UpdateCrossButtonPos> ().SetFollowPos(trans , null);
			crossPromoBtn.SetActive(false);
			SetCpButtonState ();
		}
	}
	
	/// <summary>
	/// Holds scene initialization until the dress controller's basic dress assets have loaded.
	/// </summary>
	protected override bool IsSceneReadyForInitialization
	{
		get
		{
			return mDressController.AllBasicDressPrepareIsReady && base.IsSceneReadyForInitialization;
		}
	}
	
	protected override void InitSceneElementTypes()
	{
		base.InitSceneElementTypes();
		
		mOwnedSceneElementTypes |= SceneElementType.UI | SceneElementType.Content | SceneElementType.Background;
	}
	
	protected override void InitBackgroundDistance()
	{
		base.InitBackgroundDistance();
		
		// Shortens the base background distance by a factor of 1.5, for example 15 becomes 10.
		mBackgroundDistance /= 1.5f;
	}
	
	/// <summary>
	/// Builds the background texture, stretched 1.2 times horizontally and shifted 0.1 to the
	/// right. It records the screen Y of two points at 45% of its scaled height above and below its
	/// centre, which FitToBackgroundEdges later uses as bounds. For example, height 1000 at scale 1
	/// gives halfHeight 1000 * 0.9 / 2 = 450.
	/// </summary>
	protected override void InitBackground()
	{
		base.InitBackground();
		
		// background
		mBackground = GenerateBackgroundUiTexture(new Vector3(1.2f, 1.0f, 1.0f), 0, null, backgroundResourceName);
		mBackground.transform.localScale = new Vector3(1.2f, 1.0f, 1.0f);
		
		TallenorGlobalDefs.NormalizeUITextureUVRect(mBackground, false);
		
		mBackgroundTrans = mBackground.transform;
		mBackgroundTrans.localPosition		= new Vector3(0.1f, 0.0f, 0.0f);
		
		mBackgroundEdgeRatio				= 0.9f;
		Single halfHeight					= (mBackgroundTrans.localScale.y * mBackground.height) * mBackgroundEdgeRatio / 2.0f;

		Vector3 pos							= mBackgroundTrans.localPosition;
		pos.y += halfHeight;
		// Edge points are converted through the background root and camera, so the recorded bounds
		// depend on the content position and scale at the moment this runs.
		pos = mBackgroundRootTrans.TransformPoint(pos);
		mBackgroundUpperEdgeScreenPosY		= mMainCamera.WorldToScreenPoint(pos).y;

		pos = mBackgroundTrans.localPosition;
		pos.y -= halfHeight;
		pos = mBackgroundRootTrans.TransformPoint(pos);
		mBackgroundLowerEdgeScreenPosY		= mMainCamera.WorldToScreenPoint(pos).y;
	}
	
	protected override void CleanBackground()
	{
		if(mBackground != null)
		{
			Destroy(mBackground.gameObject);
			mBackground = null;
		}
		
		base.CleanBackground();
	}

	/// <summary>
	/// Shows the character, applies the dressed style items and starts its idle animation. It then
	/// lowers the root by 0.05, enables the auto-yaw component with amount 6.5, turns the character
	/// toward the camera and lifts the shadow slightly.
	/// </summary>
	protected override void InitContent()
	{
		base.InitContent();
		
		mCharacterRootTrans.gameObject.SetActive(true);
		mCharacterTrans.gameObject.SetActive(true);
		
		mDressController.UpdateStyleItems(true, true, true);
		mDressController.StopCharacterIdleAnimation(false);
		
		if(mCharacterRootTrans != null)
		{
			// move the character down a little bit for the perfect transition
			mCharacterRootTrans.transform.localPosition = new Vector3(0f, -0.05f, 0f);
			mCharacterRootTrans.transform.localScale = new Vector3(1,1,1);
			
			mCharacterAutoYaw = mCharacterRootTrans.GetComponent<WindowAutoYaw>();
			Debug.Log(mCharacterAutoYaw);
			if(mCharacterAutoYaw != null)
			{
				mCharacterAutoYaw.enabled = true;
				mCharacterAutoYaw.xawAmount = 6.5f;
			}

			MakeCharacterFaceToCamera();

			// The shadow is nudged down by 0.01 here, and CleanContent returns it to zero.
			mRoleShadow =	mCharacterRootTrans.gameObject.GetComponentInChildren<TallenorSceneObjectShadow>();
			if(mRoleShadow!=null)
			{
				mRoleShadow.gameObject.transform.localPosition=new Vector3(0,-0.01f,0);
			}


		}
	}
	
	/// <summary>
	/// Undoes InitContent: stops the idle animation, hides the character and root and resets their
	/// transforms, sets the auto-yaw amount to 0 and destroys any stick effect before the base
	/// cleanup.
	/// </summary>
	protected override void CleanContent()
	{
		if(mDressController != null)
		{
			mDressController.StopCharacterIdleAnimation(true);
		}
		
		if(mCharacterTrans != null)
		{
			mCharacterTrans.gameObject.SetActive(false);
			
			mCharacterTrans.localEulerAngles = Vector3.zero;
		}
		
		if(mCharacterRootTrans != null)
		{
			mCharacterRootTrans.gameObject.SetActive(false);
			
			mCharacterRootTrans.transform.localPosition = Vector3.zero;
			mCharacterRootTrans.transform.localScale = Vector3.one;
		}
		
		if(mCharacterAutoYaw != null)
		{
			mCharacterAutoYaw.enabled = true;
			mCharacterAutoYaw.xawAmount = 0;
		}
		
		// Unity's object-to-bool conversion is false for destroyed objects, so this also skips an
		// effect already destroyed by stickDisappearPlaying.
		if(mStickEffectClone)
		{
			mStickEffectClone.SetActive(false);
			Destroy(mStickEffectClone);
		}

		MakeupFinalScores ();
		if(mRoleShadow!=null)
		{
			mRoleShadow.gameObject.transform.localPosition=Vector3.zero;
		
		}
		
		base.CleanContent();
	}
	
	/// <summary>
	/// Wires the scene UI: assigns the device atlas, finds the category and icon panels by tag and
	/// records their origin Y, subscribes to transition and button events, and replaces the icon
	/// panel's appear and disappear animations with the spring coroutines below.
	/// </summary>
	protected override void InitUI()
	{
		base.InitUI();
		
		mUiRootTrans.gameObject.name = "UI Root (2D) - Dress";

		mNeedMatchedUIAtlas = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<UIAtlas>(needMatchedUIAtlasResourceName);
		UISprite[] tempAllUiSprites = mUiRootTrans.GetComponentsInChildren<UISprite>(true);
		if(tempAllUiSprites!=null && tempAllUiSprites.Length>0)
		{
			foreach(UISprite tempUiSprite in tempAllUiSprites)
			{
				if(tempUiSprite.atlas==null)
				{
					tempUiSprite.atlas = mNeedMatchedUIAtlas;
				}
			}
		}
		
		
		// UI Category Panel
		GameObject	tempUiCategoryRoot = GameObject.FindWithTag("UIPanel_DressCategory");

		mUiDressCategoryPanel = tempUiCategoryRoot.GetComponent<UIPanel>();
		mUiDressCategoryPanelOriginPosY = mUiDressCategoryPanel.transform.localPosition.y;
		
		mUiDressCategoryTransition = TallenorGlobalDefs.FindInParents<TallenorUITransitionPlayer>(tempUiCategoryRoot);
		mUiDressCategoryTransition.onUIAppeared += OnDressCategoryPanelAppeared;
		mUiDressCategoryTransition.onUIDisappeared += OnDressCategoryPanelDisappeared;

		// The category panel evades only horizontally and moves with the content root.
		GameSceneContentAutoEvade tempUiDressCategoryEvade = mUiDressCategoryTransition.GetComponent<GameSceneContentAutoEvade>();
		if(tempUiDressCategoryEvade != null)
		{
			tempUiDressCategoryEvade.evadedHorizontally = true;
			tempUiDressCategoryEvade.evadedVertically = false;
			
			tempUiDressCategoryEvade.EvadedRootTrans = mContentRootTrans;
		}

		GameObject	tempUiIconRoot = GameObject.FindWithTag("UIPanel_DressIcon");

		// Dress Icon Panel
		mUiDressIconPanel = tempUiIconRoot.GetComponentInChildren<UIPanel>();
		mUiDressIconPanelOriginPosY = mUiDressIconPanel.transform.localPosition.y;
		
		mUiDressIconTransition = tempUiIconRoot.GetComponent<TallenorUITransitionPlayer>();
		mUiDressIconTransition.onUIAppeared += OnDressIconPanelAppeared;
		mUiDressIconTransition.onUIDisappeared += OnDressIconPanelDisappeared;
		
		mUiDressIconTransition.appearCoroutneFunc = DressIconPanelAppear;
		mUiDressIconTransition.disappearCoroutneFunc = DressIconPanelDisappear;


		// Button click sounds follow the music setting read once here; buttons created later read
		// it again when they are built.
		bool	tempMusicIsOn = mMainController.MusicIsOn;
		foreach(GameUISpriteIDButton tempUISpriteIDButton in mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>())
		{
			tempUISpriteIDButton.onWidgetClicked += OnSpriteButtonClicked;
			tempUISpriteIDButton.onWidgetPressed += OnSpriteButtonPressed;
			
			UIPlaySound tempPlaySound = tempUISpriteIDButton.GetComponent<UIPlaySound>();
			if(tempPlaySound != null)
			{
				tempPlaySound.enabled = tempMusicIsOn;
			}
		}
		
		foreach(GameUISwitchSpriteIDButton tempUISwitchSpriteIDButton in mUiRootTrans.GetComponentsInChildren<GameUISwitchSpriteIDButton>())
		{
			tempUISwitchSpriteIDButton.onWidgetClicked += OnSwitchSpriteButtonClicked;
			tempUISwitchSpriteIDButton.onWidgetPressed += OnSwitchSpriteButtonPressed;
			
			UIPlaySound tempPlaySound = tempUISwitchSpriteIDButton.GetComponent<UIPlaySound>();
			if(tempPlaySound != null)
			{
				tempPlaySound.enabled = tempMusicIsOn;
			}
		}

		
		// Dress Color Btn
		mDressColorController.Init();
		
		// The color slider stays hidden until a selected item's category supports color changes.
		DisableDressColorSlider();

		
		// Event Listener
		mStoreController.onStoreEvent		+= OnMiniStoreFinished;
	}


	/// <summary>
	/// Leaves CrossPromoButton.canLogImpression false and the cross-promotion button inactive.
	/// </summary>
	void SetCpButtonState()
	{
		CrossPromoButton.canLogImpression = true;
		CrossPromoButton.canLogImpression = false;
		crossPromoBtn.SetActive(false);
	}
	/// <summary>
	/// Passing a null category destroys all icons and releases their bundle data without creating
	/// new ones. The category rebuild creates no buttons when the step index is out of range, as
	/// after PlayEnd sets it to -1.
	/// </summary>
	protected override void CleanUI()
	{
		// 移除按钮
		if(mUiDressIconPanel != null)
		{
			SwitchUiDressIconButtons(mUiDressIconPanel, null);
			
			mUiDressIconPanel = null;
		}
		
		if(mUiDressCategoryPanel != null)
		{
			SwitchDressUiCategoryButtons(mUiDressCategoryPanel);
			
			mUiDressCategoryPanel = null;
		}
		
		// Event Listener
		mStoreController.onStoreEvent		-= OnMiniStoreFinished;
		
		
		base.CleanUI();
	}

	
	/// <summary>
	/// Exit also waits until both panels have finished hiding, which PlayEnd starts through
	/// UpdateDressPanel(true).
	/// </summary>
	protected override Boolean IsSceneReadyForExit
	{
		get
		{
			return base.IsSceneReadyForExit &&
				mUiDressIconTransition.IsHided && mUiDressCategoryTransition.IsHided;
		}
	}

	protected override void ProcessWhenSceneInited()
	{
		base.ProcessWhenSceneInited();
	}

	public override void SwitchSceneSound(Boolean pEnabled)
	{
		base.SwitchSceneSound(pEnabled);
	}

	/// <summary>
	/// Starts the dress music and, from index -1, moves to step 0, or to the first later step that
	/// has items.
	/// </summary>
	protected override void PlayStart()
	{
		base.PlayStart();
		
		GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.DressUpScene), true);
		
		mCurrDressUICategoryStepIndex = -1;
		
		SwitchDressUICategoryStep(true);
	}

	/// <summary>
	/// Polled every frame. Each preparing branch returns to DressPlay only once its readiness
	/// checks pass, so input stays blocked until then.
	/// </summary>
	protected override void PlayUpdate()
	{
		switch(mPlayStatus)
		{
			case PlayStatus.DressPrepare :
				// Once queued items are loaded, applies them, frees unused assets, drops colors of
				// removed items, re-evaluates the slider, picks the idle pose and focuses on the
				// current category.
				if(mDressController.AllWillAddedStyleItemsIsReady)
				{
					mDressController.UpdateStyleItems(true, false, true);

					mGameMainController.RequestCleanAssets();
					
					mDressColorController.RemoveUnusedStyleItemColors();
					
					EnableDressColorSlider();

					UpdateIdleAnimation();
					
					AutoFocusSceneContent();
					
					ResumeDressPlayStatus();
				}
				break;
			
			case PlayStatus.DressIconPrepare :
				// Three gates in order: the category's icon atlases are ready, the category panel
				// is hidden when a reload is pending, and the icon panel is hidden. Only then is
				// the icon grid rebuilt.
				if(mDressController.UiCategoryIconUiAtlasesIsReady(mCurrUICategoryData))
				{
					if(!mUICategoryPanelShouldReload || mUiDressCategoryTransition.IsHided)
					{
						if(mUiDressIconTransition.IsHided)
						{
							SwitchUiDressIconButtons(mUiDressIconPanel, mCurrUICategoryData);
							
							// On reload, only the category panel is shown here;
							// OnDressCategoryPanelAppeared then shows the icon panel.
							if(mUICategoryPanelShouldReload)
							{
								SwitchDressUiCategoryButtons(mUiDressCategoryPanel);
								
								mUiDressCategoryTransition.Appear();
								
								mUICategoryPanelShouldReload = false;
								mUICategoryPanelShouldRefresh = false;
							}
							else
							{
								if(mUICategoryPanelShouldRefresh)
								{
									RefreshCategoryItems();
									
									mUICategoryPanelShouldRefresh = false;
								}
								
								mUiDressIconTransition.Appear();
							}
							
							
							
							EnableDressColorSlider();
							
							AutoFocusSceneContent();
							
							ResumeDressPlayStatus();
						}
					}
				}
				break;
			
			case PlayStatus.DressPlay :
				// Re-aims the character at the camera every idle frame, so panning changes its
				// yaw.
				MakeCharacterFaceToCamera();
				break;
			
			case PlayStatus.DressSkinSwitch :
				// Applies a queued skin once its assets are ready, with no auto focus.
				if(mDressController.AllWillSwitchSkinItemsIsReady)
				{
					mDressController.UpdateDressSkin();
					
					mGameMainController.RequestCleanAssets();
					
					EnableDressColorSlider();
					
					ResumeDressPlayStatus();
				}
				
				break;
		}
	}
	
	/// <summary>
	/// Resets step and category, blocks input, and hides the icon panel with reload set so the
	/// category panel hides after it. It stores the popularity of the dressed categories and
	/// removes the cross-promotion object.
	/// </summary>
	protected override void PlayEnd()
	{
		mCurrDressUICategoryStepIndex = -1;
		mCurrUICategoryData = null;
		
		mPlayStatus = PlayStatus.None;
		
		UpdateDressPanel (true);
		UpdatePopularValue();
		
		// Destroy CrossButton
		if(crossPromoParent != null)
		{
			Destroy(crossPromoParent);
		}
		
		base.PlayEnd();
	}
	
	protected override void InitSceneGestureTypes()
	{
		base.InitSceneGestureTypes();
		
		mValidGestureTypes |=	TallenorGestureType.Tap | TallenorGestureType.Drag | TallenorGestureType.Pinch;
	}
	
	protected override Boolean AllowSceneTouch
	{
		get
		{
			// Scene gestures are refused while a store product update or a color slider drag is in
			// progress.
			return mPlayStatus == PlayStatus.DressPlay && !mStoreController.StoreProductInfoIsUpdating && 
				!mDressColorController.IsSlideringBlock && base.AllowSceneTouch;
		}
	}

	/// <summary>
	/// Picks the dress item under a tap. Dressed items whose category supports color changes get a
	/// mesh collider holding a freshly baked copy of their current skinned pose. The character
	/// capsule is disabled during the pick, then restored, and colliders added here are removed
	/// again. A hit on the background root refocuses to the default view; a hit on another item
	/// selects its icon and shows the tap effect.
	/// </summary>
	protected override Boolean ProcessSceneTapAfterBase(TapGesture pTapGesture)
	{
		if(base.ProcessSceneTapAfterBase(pTapGesture))
		{
			return true;
		}
		
		// mesh collider
		Vector3		tempScaleBak = mContentRootTrans.localScale;
		// Content scale is forced to one while the meshes are baked and restored right after.
		mContentRootTrans.localScale = Vector3.one;
		
		List<MeshCollider>	tempAdditionalMeshColliders = new List<MeshCollider>();
		
		foreach(KeyValuePair<String, SkinnedMeshRenderer> iPair in mDressController.mDressedSytleItemLinkedRenderers)
		{
			String		tempStyleItemName = iPair.Key;

			TallenorDressStyleCategoryItemData	tempItemData = mDressController.CurrStyleItemData(tempStyleItemName);
			if(tempItemData != null && mData.GetDressSupportChangeColor(tempItemData.StyleItemInfo.category))
			{
				SkinnedMeshRenderer	tempRenderer = iPair.Value;
				
				MeshCollider tempMeshCollider = tempRenderer.gameObject.GetComponent<MeshCollider>();
				if(tempMeshCollider == null)
				{
					tempMeshCollider = tempRenderer.gameObject.AddComponent<MeshCollider>();
					
					tempAdditionalMeshColliders.Add(tempMeshCollider);
				}
				
				// Every tap bakes a new mesh, so the mesh left on an existing collider by an
				// earlier tap is destroyed first.
				Mesh tempMesh = tempMeshCollider.sharedMesh;
				if(tempMesh != null)
				{
					Destroy(tempMesh);
				}
				
				tempMesh = new Mesh();
				tempRenderer.BakeMesh(tempMesh);
				tempMesh.name = tempRenderer.sharedMesh.name;
				
				tempMeshCollider.sharedMesh = tempMesh;
			}
		}
		
		mContentRootTrans.localScale = tempScaleBak;
		
		CapsuleCollider	tempCharacterCollider = mCharacterRootTrans.gameObject.GetComponent<CapsuleCollider>();
		Boolean			tempColliderIsEnabled = tempCharacterCollider.enabled;
		tempCharacterCollider.enabled = false;
		
		GameObject tempGameObj = TallenorGlobalDefs.PickObject(mMainCamera, pTapGesture.Position, mMainCamera.cullingMask);

		// Only colliders added by this tap are destroyed; existing ones keep the newly baked mesh.
		tempCharacterCollider.enabled = tempColliderIsEnabled;
		foreach(MeshCollider iMeshCollider in tempAdditionalMeshColliders)
		{
			Destroy(iMeshCollider);
		}
		
		if(tempGameObj != null)
		{
			Debug.Log("Tapped Object : " + tempGameObj.name);
			
			if(tempGameObj.transform != mMainController.SceneBackgroundRootTrans)
			{
				TallenorDressStyleCategoryItemData	tempItemData = mDressController.GetDressStyleCategoryItemData(tempGameObj);
				if(tempItemData != null)
				{
					// Tapping the item already bound to the color controller does nothing further.
					if(mDressColorController.ItemData != tempItemData)
					{
						DisableDressColorSlider();
						
						SelectDressIconCategoryItemIcon(tempItemData);
						
						mDressController.ShowTappedDressEffect(tempItemData);
					}
				}
				else
				{
					Debug.LogWarning("Get Tap Object CategoryItemData failed.");
				}
			}
			else
			{
				// Zero position, unit scale and angle 0, with the duration derived from the
				// distances.
				StartCoroutine(FocusSceneContent(Vector3.zero, Vector3.one, 0.0f));
			}
		}
		
		return true;
	}

	/// <summary>
	/// Any drag cancels a running focus animation. Horizontal drags spin the character, and
	/// vertical drags move the content root with X fixed and then clamp it to the background
	/// limits.
	/// </summary>
	protected override Boolean ProcessSceneDragAfterBase(DragGesture pDragGesture)
	{
		if(base.ProcessSceneDragAfterBase(pDragGesture))
		{
			return true;
		}

		switch(pDragGesture.Phase)
		{
			case ContinuousGesturePhase.Started:
				if(mContentIsFocusing)
				{
					mContentFocusForceStop = true;
				}
				
				// Decided from the first movement only. For example, DeltaMove (5, 2) starts a
				// rotation and (2, 5) starts a pan.
				mIsDragRotating = Mathf.Abs(pDragGesture.DeltaMove.x) > Mathf.Abs(pDragGesture.DeltaMove.y);
				if(!mIsDragRotating)
				{
					mHitPointPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mContentRootTrans.position.z);
					mHitPointPos.x = mContentRootTrans.position.x;
					mHitPointOffset = mHitPointPos - mContentRootTrans.position;
				}

				break;
	
			case ContinuousGesturePhase.Updated:
				if(mIsDragRotating)
				{
					// Half a degree per pixel in the opposite direction: a 40 pixel move to the
					// right turns the character -20 degrees.
					mCharacterTrans.Rotate(0.0f, - pDragGesture.DeltaMove.x / 2.0f, 0.0f);
				}
				else
				{
					// The finger's world point minus the stored offset gives the new root
					// position, so the grabbed point stays under the finger.
					Vector3 tempWorldPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, mHitPointPos.z) - mHitPointOffset;
					tempWorldPos.x				= mContentRootTrans.position.x;
					mContentRootTrans.position	= tempWorldPos;
					
					FitToBackgroundEdges();
				}
		
				break;
			
			case ContinuousGesturePhase.Ended:
				mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Drag);
				
				break;
		}
		
		return true;
	}

	/// <summary>
	/// Scales the content between 1 and SceneContentScaleMaxRatio around the pinch point and
	/// cancels any running focus.
	/// </summary>
	protected override Boolean ProcessScenePinchAfterBase(PinchGesture pPinchGesture)
	{
		if(base.ProcessScenePinchAfterBase(pPinchGesture))
		{
			return true;
		}
		
		switch(pPinchGesture.Phase)
		{		
			case ContinuousGesturePhase.Started:
				if(mContentIsFocusing)
				{
					mContentFocusForceStop = true;
				}
				
				mHitPointPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pPinchGesture.Position, mContentRootTrans.position.z);
				mHitPointPos.x = mContentRootTrans.position.x;
				mHitPointOffset = mHitPointPos - mContentRootTrans.position;
				
		        break;
			
			case ContinuousGesturePhase.Updated:
				// Each update multiplies the scale by 1 + Delta * 0.008. For example, scale 1.5
				// and Delta 25 give 1.5 * 1.2 = 1.8, and the clamp keeps the result between 1 and
				// the maximum.
				Single newScale	= Mathf.Clamp(mContentRootTrans.localScale.x * (1.0f + pPinchGesture.Delta * 0.008f), 1.0f, mGameMainController.SceneContentScaleMaxRatio);
				
				// The anchor offset grows by the same ratio (1.8 / 1.5 = 1.2 in that example), so
				// the pinch point stays fixed on screen.
				mHitPointOffset *= (newScale / mContentRootTrans.localScale.x);
				
				mContentRootTrans.localScale = Vector3.one * newScale;
				
				// At minimum scale the root snaps back to its original Y and Z instead of staying
				// anchored to the finger.
				if(mContentRootTrans.localScale == Vector3.one)
				{
					Vector3 pos = mContentRootOriginPos;
					pos.x						= mContentRootTrans.position.x;
					mContentRootTrans.position	= pos;
				}
				else
				{
					mContentRootTrans.position = mHitPointPos - mHitPointOffset;
					
					FitToBackgroundEdges();
				}
				
				break;
				
			case ContinuousGesturePhase.Ended:
				mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Pinch);
				
				break;
		}
		
		return true;
	}
	
	protected override Boolean AllowUITouch
	{
		get
		{
			return mPlayStatus == PlayStatus.DressPlay && base.AllowUITouch;
		}
	}

	private void onMakeUpBGPanelAppeared(TallenorUITransitionPlayer pPanel)
	{
	}
	
	private void onMakeUpBGPanelDisappeared(TallenorUITransitionPlayer pPanel)
	{
	}

    /// <summary>
    /// Last link of the reload sequence: the icon panel is shown only after the category panel has
    /// appeared.
    /// </summary>
    void OnDressCategoryPanelAppeared(TallenorUITransitionPlayer pPanel)
    {
        if (mUiDressIconTransition.IsHided)
        {
            mUiDressIconTransition.Appear();
        }
    }
	
	private void OnDressCategoryPanelDisappeared(TallenorUITransitionPlayer pPanel)
	{
	}

	/// <summary>
	/// Ignored outside DressPlay, while the category panel is animating, or for the button already
	/// selected. Otherwise it moves the selection, hides the icon panel without reloading
	/// categories, and lets DressIconPrepare show the new icons.
	/// </summary>
	private void OnDressCategoryButtonClicked(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem)
	{
		if(!AllowUITouch)
		{
			return;
		}
		
		if(!mUiDressCategoryTransition.IsShowed)
		{
			// do nothing, while panel is appearing or disappearing
			return;
		}
		
		if(pItem == mCurrSelectedCategoryButton)
		{
			return;
		}

		SwitchUICategoryButton((GameUIDressCategoryFrameSpriteButton)pItem);
		
		UpdateDressPanel(false);
		mPlayStatus = PlayStatus.DressIconPrepare;
	}
	
	private void OnDressCategoryButtonPressed(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem, Boolean pIsDown)
	{
	}
	
	
	private void OnDressIconPanelAppeared(TallenorUITransitionPlayer pPanel)
	{
	}

	/// <summary>
	/// During a reload the category panel starts hiding only after the icon panel has hidden.
	/// </summary>
	private void OnDressIconPanelDisappeared(TallenorUITransitionPlayer pPanel)
	{
		if(mUICategoryPanelShouldReload)
		{
			mUiDressCategoryTransition.Disappear();
		}
	}

	/// <summary>
	/// Locked icons open the rewarded-ad unlock when a free offer is shown, or otherwise the
	/// dresses mini store. Unlocked style icons toggle the item, and a suit member queues the whole
	/// suit. Skin icons switch the skin unless it is already applied. Each accepted style or skin
	/// change sets the matching preparing status.
	/// </summary>
	private void OnDressIconItemClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem)
	{
		if(!AllowUITouch)
		{
			return;
		}
		
		if(!mUiDressIconTransition.IsShowed)
		{
			return;
		}

		GameUIDressIconSpriteButton		tempIconItem = (GameUIDressIconSpriteButton)pItem;
		
		if(tempIconItem.Locked)
		{
			if(tempIconItem.IsGetFreeShowed)
			{
				// Reward
				GameUnlockItemController tempUnlockItemController = tempIconItem.GetComponent<GameUnlockItemController>();

				if(tempUnlockItemController == null)
				{
					tempUnlockItemController = tempIconItem.gameObject.AddComponent<GameUnlockItemController>();
					tempUnlockItemController.unlockEffectObjectPrefab = unlockEffectPrefab;
				}


				// The callback always refreshes the lock flags of every icon in the grid; only a
				// successful result unlocks this icon and records the reward unlock with the dress
				// controller.
				StartCoroutine(tempUnlockItemController.ShowRewardAdsUnlockItem(delegate(bool pResult){

					UIGrid	tempUIGrid = tempIconItem.GetComponentInParent<UIGrid>();
					if(tempUIGrid!=null)
					{
						foreach(GameUIDressIconSpriteButton tempUIDressIconItem in tempUIGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>()){
							tempUIDressIconItem.UpdateLockFlag();
						}
					}
					if(pResult){
						// Set to unlock.
						tempIconItem.Locked = false;
						TallenorDressStyleCategoryItemData tempItemData = (TallenorDressStyleCategoryItemData)tempIconItem.ItemData;
						mDressController.AddRewardUnlockDressItem(tempItemData.StyleItemInfo.modelItem);
					}
					
					return;
				}));

				return;
			}
			else
			{
				// Buy
				StartCoroutine(mStoreController.UpdateProductInfosAndShowMiniStore(GameStoreProductId.Dresses, true));
			}
		}
		else
		{
			if(tempIconItem.ItemData is TallenorDressStyleCategoryItemData)
			{
				TallenorDressStyleCategoryItemData	tempItemData = (TallenorDressStyleCategoryItemData)tempIconItem.ItemData;
				
				// Icons are named with a leading "_" when not locked at creation, so the prefix is
				// stripped to get the style item id.
				String	tempStyleItemId = tempIconItem.name;
				if(tempStyleItemId.StartsWith("_"))
				{
					tempStyleItemId = tempStyleItemId.Remove(0, 1);
				}
				
				if(mDressController.StyleItemIsDressed(tempStyleItemId))
				{
					mDressController.PrepareRemoveStyleItem(tempStyleItemId, tempItemData);
				}
				else
				{
					// clean the new tag on button
					mDressAssetManager.DressStylePackCancelNewUnlockFlag(
						(TallenorDressStylePackInfo)tempItemData.linkedIconPackBundleData.IconPackInfo, 
						tempItemData.StyleItemInfo.id);
					
					tempIconItem.IsNew = false;
					
					// Only the first suit listed for the item is used. Its members are queued
					// except the entry whose category is the Suit category itself.
					if(tempItemData.StyleItemInfo.inSuits.Length>0)
					{
						String tempSuitPackName=tempItemData.StyleItemInfo.inSuits[0];
						StartCoroutine( SuitItemClicked(tempItemData) );
						foreach(KeyValuePair<string,TallenorDressIconCategoryItemData> tempIconData in mSuitDatas[tempSuitPackName])
						{
							if(tempIconData.Value is TallenorDressStyleCategoryItemData)
							{
								TallenorDressStyleCategoryItemData tempStyleItemData = (TallenorDressStyleCategoryItemData)tempIconData.Value;

								if( tempStyleItemData.StyleItemInfo.category ==
									mData.GetCategoryName(GameDressSubCategory.Suit) )
								{
									continue;
								}
							}
							mDressController.PrepareAddStyleItem(tempIconData.Key,(TallenorDressStyleCategoryItemData)tempIconData.Value);	
						}
						
						// After the suit members are queued, every item currently dressed is
						// queued for removal.
						foreach(KeyValuePair<String, SkinnedMeshRenderer> pair in mDressController.mDressedSytleItemLinkedRenderers)
						{
							TallenorDressStyleCategoryItemData	tempRemovedItemData = mDressController.CurrStyleItemData(pair.Key);
							if(tempRemovedItemData != null)
							{
								mDressController.PrepareRemoveStyleItem(pair.Key, tempRemovedItemData);
							}
						}
					}
					else
					{
						mDressController.PrepareAddStyleItem(tempStyleItemId, tempItemData);
					
						if (tempItemData.StyleItemInfo.category == mData.GetCategoryName(GameDressSubCategory.Hair))
						{
							// Picking a hair item resets the first stored slider value to 0.5.
							mData.mUisliderValue[0]=0.5f;
						}
					}
				}
				
				mPlayStatus = PlayStatus.DressPrepare;
			}
			else if(tempIconItem.ItemData is TallenorDressSkinCategoryItemData)
			{
				TallenorDressSkinCategoryItemData	tempSkinItemData = (TallenorDressSkinCategoryItemData)tempIconItem.ItemData;
				
				if(mDressController.StyleItemIsSkinned(tempSkinItemData.SkinItemInfo.name))
				{
					return;
				}

				mDressController.PrepareSwitchSkin(tempSkinItemData);
				
				mPlayStatus = PlayStatus.DressSkinSwitch;
			}
		}
	}
	
	/// <summary>
	/// After a purchase, recomputes the lock flag of every style icon on screen: locked only if its
	/// model pack is still locked and it was not unlocked by a reward.
	/// </summary>
	private void OnMiniStoreFinished(GameStoreController.EventState pState)
	{
		if(pState == GameStoreController.EventState.BuySuccessful)
		{
			// update dress buttons' status
			UIGrid	tempUIGrid = mUiDressIconPanel.GetComponentInChildren<UIGrid>();
			if(tempUIGrid!=null)
			{
				foreach(GameUIDressIconSpriteButton tempUIDressIconItem in tempUIGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>()){
					TallenorDressIconCategoryItemData tempItemData = tempUIDressIconItem.ItemData;
					
					if(tempItemData is TallenorDressStyleCategoryItemData)
					{
						TallenorDressStyleCategoryItemData	tempStyleItemData = (TallenorDressStyleCategoryItemData)tempItemData;
						TallenorDressStyleItemInfo			tempItemInfo = tempStyleItemData.StyleItemInfo;
						
						tempUIDressIconItem.Locked =	mDressAssetManager.DressModelPackIsLocked(tempItemInfo.modelPack) &&
														! mDressController.DressItemIsRewardUnlocked(tempStyleItemData.StyleItemInfo.modelItem);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Waits for the stick appear sequence to finish, then queues a dress refresh.
	/// </summary>
	private IEnumerator OnClickstroke()
	{
		yield return StartCoroutine(stickAppearPlaying());
		mPlayStatus = PlayStatus.DressPrepare;
	}
	
	private void OnDressIconItemPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, Boolean pIsDown)
	{
		if(!AllowUITouch)
		{
			return;
		}
		
		if(!mUiDressIconTransition.IsShowed)
		{
			return;
		}
		
		if(pItem is GameUIDressIconSpriteButton)
		{
			((GameUIDressIconSpriteButton)pItem).Pressed = pIsDown;
		}
	}

	private void OnDressIconClearItemPressed(TallenorUIWidget<TallenorUISpriteButtonData> pItem, Boolean pIsDown)
	{
		if(!AllowUITouch)
		{
			return;
		}
		
		if(!mUiDressIconTransition.IsShowed)
		{
			return;
		}
		
		if(pItem is GameUIDressIconSpriteButton)
		{
			((GameUIDressIconSpriteButton)pItem).Pressed = pIsDown;
		}
	}
	
	/// <summary>
	/// Queues removal of every dressed item in the current UI category, then lets DressPrepare
	/// apply it.
	/// </summary>
	private void OnDressIconClearItemClicked(TallenorUIWidget<TallenorUISpriteButtonData> pItem)
	{
		if(!AllowUITouch)
		{
			return;
		}
		
		if(!mUiDressIconTransition.IsShowed)
		{
			return;
		}

		mDressController.PrepareRemoveStyleItemsByUICategory(mCurrUICategoryData);
		
		mPlayStatus = PlayStatus.DressPrepare;
	}
	
	/// <summary>
	/// Back and Next move between category steps; any other button goes to the base class.
	/// </summary>
	protected override Boolean ProcessButtonClick(IGameUIButtonIdentifier pButton)
	{
		Boolean tempOverrided = true;
		switch(pButton.ButtonId)
		{
			case GameButtonId.Common_Back:
				SwitchDressUICategoryStep(false);
				
				break;
			
			case GameButtonId.Common_Next:
				SwitchDressUICategoryStep(true);
				
				break;
			
			default:
				tempOverrided = false;
				break;
		}
		
		if(!tempOverrided)
		{
			tempOverrided = base.ProcessButtonClick(pButton);
		}
		
		return tempOverrided;
	}

	/// <summary>
	/// Outside DressPlay the event is reported as unhandled; in DressPlay it steps back, which
	/// leaves to the Map scene from the first step.
	/// </summary>
	public override Boolean ProcessBackEvent()
	{
		if(base.ProcessBackEvent())
		{
			return true;
		}
		
		if(mPlayStatus != PlayStatus.DressPlay)
		{
			return false;
		}
		
		SwitchDressUICategoryStep(false);
		
		return true;
	}
	
	/// <summary>
	/// Builds the data for the current step. It carries over the dressed slot info of the previous
	/// step, then collects from each sub category of the step the packs and items that are
	/// compatible, have both icon names, and are not in a hidden model pack. If nothing is
	/// available it stores the empty step and recurses into the next one, stopping once the index
	/// reaches the step count.
	/// </summary>
	private void InitUICategoryStepData()
	{
		if(mCurrDressUICategoryStepIndex >= mData.DressCategoryStepOrders.Length)
		{
			return;
		}

		if(mDressUICategoryStepDatas == null)
		{
			mDressUICategoryStepDatas = new GameDressUICategoryStepData[mData.DressCategoryStepOrders.Length];
		}
		
		GameDressUICategoryStepData	tempStepData = new GameDressUICategoryStepData();
		
		// Steps are built in order, so the previous entry exists even when that step was empty and
		// skipped.
		if(mCurrDressUICategoryStepIndex > 0)
		{
			tempStepData.AddDressedSlotInfo(mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex - 1].DressedSlotInfo);
		}
		
		
		foreach (String iDressSubCategory in
			mData.DressUISubCategoryInfos(mData.DressCategoryStepOrders[mCurrDressUICategoryStepIndex]).Values)
		{
			TallenorUIDressCategoryData	tempUICategoryData = mDressAssetManager.DressUICategoryData(iDressSubCategory);
			if(tempUICategoryData == null || !tempUICategoryData.ShouldShowInPanel)
			{
				continue;
			}
			
			List<TallenorDressCategoryItemPackData>	tempPackDataList = tempUICategoryData.CategoryItemPackDatas;
			if(tempPackDataList == null || tempPackDataList.Count == 0)
			{
				continue;
			}
			
			List<TallenorDressIconCategoryItemData>	tempItemDataList = new List<TallenorDressIconCategoryItemData>();
			foreach(TallenorDressCategoryItemPackData iPackData in tempPackDataList)
			{
				if(!tempStepData.IsCompatibleWithCategoryData(iPackData))
				{
					continue;
				}
				
				foreach(TallenorDressIconCategoryItemData iItemData in iPackData.ItemDatas.Values)
				{
					if(String.IsNullOrEmpty(iItemData.itemInfo.icon) ||
						String.IsNullOrEmpty(iItemData.itemInfo.iconInUiAtlas) ||
						!tempStepData.IsCompatibleWithIconItemData(iItemData))
					{
						continue;
					}
					
					if(iItemData is TallenorDressStyleCategoryItemData)
					{
						if(mDressAssetManager.DressModelPackIsHidden(((TallenorDressStyleCategoryItemData)iItemData).StyleItemInfo.modelPack))
						{
							continue;
						}
					}
					
					tempItemDataList.Add(iItemData);
				}
				
				tempStepData.AddAvailableIconItemDatas(tempUICategoryData, tempItemDataList);
			}
		}

		// Stored before the recursion so that backward navigation and later steps can read even an
		// empty step.
		mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex] = tempStepData;
		if(!tempStepData.HasAvailableIconItemData)
		{
			mCurrDressUICategoryStepIndex ++;
			InitUICategoryStepData();
		}
	}
	
	/// <summary>
	/// Destroys the existing category buttons. For a valid step it creates one button per available
	/// category, reselects the one matching mCurrUICategoryData, and resets the panel position and
	/// clip offset so the list starts at its top.
	/// </summary>
	private void SwitchDressUiCategoryButtons(UIPanel pUIPanel)
	{
		UIGrid	tempUIGrid = pUIPanel.GetComponentInChildren<UIGrid>();
		
		// destroy old objects
		foreach(GameUIDressCategoryFrameSpriteButton iCategoryButton in 
			tempUIGrid.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>())
		{
			// Destroy takes effect at the end of the frame, so each button is deactivated first to
			// take it out of view at once.
			iCategoryButton.gameObject.SetActive(false);
			GameObject.Destroy(iCategoryButton.gameObject);
		}
		
		// creat new objects
		if(mCurrDressUICategoryStepIndex >= 0 && mCurrDressUICategoryStepIndex < mData.DressCategoryStepOrders.Length)
		{
			Boolean		tempMusicIsOn = mMainController.MusicIsOn;

			foreach(TallenorUIDressCategoryData iUICategoryData in mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].AvailableUICategoryDatas)
			{
				GameObject	tempCategoryButtonObj =
					TallenorGlobalDefs.AddChild(tempUIGrid.gameObject, uiCategoryButtonObjectPrefab);
				
				if(tempCategoryButtonObj == null)
				{
					continue;
				}
				
				GameUIDressCategoryFrameSpriteButton tempCategoryButton =
					tempCategoryButtonObj.GetComponent<GameUIDressCategoryFrameSpriteButton>();
				tempCategoryButton.onWidgetClicked += OnDressCategoryButtonClicked;
				tempCategoryButton.onWidgetPressed += OnDressCategoryButtonPressed;
				
				tempCategoryButton.ItemUiAtlas = mNeedMatchedUIAtlas;
				tempCategoryButton.ItemData = iUICategoryData;
				
				UIPlaySound tempPlaySound = tempCategoryButton.GetComponent<UIPlaySound>();
				if(tempPlaySound != null)
				{
					tempPlaySound.enabled = tempMusicIsOn;
				}
				
				if(mCurrUICategoryData == iUICategoryData)
				{
					SwitchUICategoryButton(tempCategoryButton);
				}
			}
			
			
			Vector3		tempPanelPos = pUIPanel.transform.localPosition;
			tempPanelPos.y = mUiDressCategoryPanelOriginPosY;
			pUIPanel.transform.localPosition = tempPanelPos;
			
			pUIPanel.clipOffset = Vector2.zero;
			tempUIGrid.repositionNow = true;
		}
	}
	
	/// <summary>
	/// Replaces the icon grid. It destroys the old icons, keeping their bundle references, and for
	/// a non-null category adds a clear button if allowed, the available items, and empty fillers.
	/// It then releases unused icon bundle data and UI atlases and asks for an asset cleanup.
	/// </summary>
	private void SwitchUiDressIconButtons(UIPanel pUIPanel, TallenorUIDressCategoryData pUICategoryData)
	{
		UIGrid	tempUIGrid = pUIPanel.GetComponentInChildren<UIGrid>();
		
		// release previous icons' resource
		List<TallenorAssetBundleRefData>	tempReleasedIconRefDatas = new List<TallenorAssetBundleRefData>();
		
		// destroy old objects
		foreach(GameUIDressIconSpriteButton iIconItem in tempUIGrid.GetComponentsInChildren<GameUIDressIconSpriteButton>())
		{
			if(iIconItem.ItemData != null && iIconItem.ItemData.linkedIconPackBundleData != null)
			{
				// References are collected before the icons are destroyed and released only at the
				// end, after the new icons have claimed what they still use.
				tempReleasedIconRefDatas.Add(
					iIconItem.ItemData.linkedIconPackBundleData);
					
				iIconItem.ItemData = null;
			}
		
			iIconItem.gameObject.SetActive(false);
			GameObject.Destroy(iIconItem.gameObject);
		}
		

		// create new objects
		if(pUICategoryData != null)
		{
			Boolean		tempMusicIsOn = mMainController.MusicIsOn;

			if(mData.DressUICategoryAllowCleaned(pUICategoryData.Name))
			{
				// Clear Item
				GameObject tempGameObj = TallenorGlobalDefs.AddChild(tempUIGrid.gameObject, uiIconClearItemObjectPrefab);
				
				// The grid is sorted alphabetically by object name, so "__Clear", the "_" prefixed
				// item names and the "zEmpty" fillers decide the order of the cells.
				tempGameObj.name = "__Clear";
				GameUIDressIconSpriteButton	tempIconItem = tempGameObj.GetComponent<GameUIDressIconSpriteButton>();
				
				Vector3 tempVector	= tempGameObj.transform.position;
				tempVector.y = 75;
				tempGameObj.transform.position = tempVector;
				
				tempIconItem.onWidgetClicked += OnDressIconClearItemClicked;
				tempIconItem.onWidgetPressed += OnDressIconClearItemPressed;
				
				UIPlaySound tempPlaySound = tempIconItem.GetComponent<UIPlaySound>();
				if(tempPlaySound != null)
				{
					tempPlaySound.enabled = tempMusicIsOn;
				}
				
				tempGameObj.GetComponent<UISprite>().autoResizeBoxCollider = true;
			}
			
			
			// 获取有效Icon当前主分类内容
			List<TallenorDressIconCategoryItemData>	tempItemDataList =
				mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].GetAvailableIconItemDatas(pUICategoryData);
			
			
			foreach(TallenorDressIconCategoryItemData iItemData in tempItemDataList)
			{
				// Items belonging to a suit are left out unless this category is allowed to show
				// suits.
				if(iItemData is TallenorDressStyleCategoryItemData &&
					((TallenorDressStyleCategoryItemData)iItemData).StyleItemInfo.inSuits.Length>0 &&
					!mData.DressAllowShowSuitUICategories(pUICategoryData.Name))
				{
					continue;
				}
				
				GameObject	tempIconItemObj = TallenorGlobalDefs.AddChild(tempUIGrid.gameObject, uiIconItemObjectPrefab);
				if(tempIconItemObj == null)
				{
					continue;
				}
				
				GameUIDressIconSpriteButton	tempIconItem = tempIconItemObj.GetComponent<GameUIDressIconSpriteButton>();
				tempIconItem.onWidgetClicked += OnDressIconItemClicked;
				tempIconItem.onWidgetPressed += OnDressIconItemPressed;
				tempIconItem.ItemData = iItemData;
				// The name is set from Locked before the lock state is recomputed below, and
				// OnDressIconItemClicked strips the "_" prefix to recover the id.
				tempIconItem.name = (tempIconItem.Locked ? String.Empty : "_") + iItemData.itemInfo.name;
					
				if(iItemData is TallenorDressStyleCategoryItemData)
				{
					TallenorDressStyleCategoryItemData	tempStyleItemData = (TallenorDressStyleCategoryItemData)iItemData;
					TallenorDressStyleItemInfo			tempItemInfo = tempStyleItemData.StyleItemInfo;
					
					tempIconItem.Selected	=		mDressController.StyleItemIsDressed(iItemData.itemInfo.name);
					tempIconItem.Locked	=			mDressAssetManager.DressModelPackIsLocked(tempItemInfo.modelPack) &&
													! mDressController.DressItemIsRewardUnlocked(tempStyleItemData.StyleItemInfo.modelItem);
					tempIconItem.IsNew =			! tempIconItem.Locked && mDressAssetManager.DressStylePackIsItemNewUnlocked(
														(TallenorDressStylePackInfo)tempStyleItemData.linkedIconPackBundleData.IconPackInfo, tempItemInfo.id);
				}
				else if(iItemData is TallenorDressSkinCategoryItemData)
				{
					tempIconItem.Selected = mDressController.StyleItemIsSkinned(iItemData.itemInfo.name);
				}
				
				UIPlaySound tempPlaySound = tempIconItem.GetComponent<UIPlaySound>();
				if(tempPlaySound != null)
				{
					tempPlaySound.enabled = tempMusicIsOn;
				}
				
				tempIconItemObj.GetComponent<UISprite>().autoResizeBoxCollider = true;
			}
			// Add empty element if items is less than 10
			int maxItems = 10;
			// Pads the grid to 10 cells, counting every available item including those skipped
			// above. For example, 6 items get 4 fillers.
			if(tempItemDataList.Count < maxItems)
			{
				for(int i=0;i<(maxItems-tempItemDataList.Count);i++)
				{
					TallenorGlobalDefs.AddChild(tempUIGrid.gameObject, "zEmpty", uiIconItemEmptyObjectPrefab);
				}
			}
			tempUIGrid.sorting = UIGrid.Sorting.Alphabetic;
			tempUIGrid.repositionNow = true;
			
			
			Vector3		tempPanelPos = pUIPanel.transform.localPosition;
			tempPanelPos.y = mUiDressIconPanelOriginPosY;
			pUIPanel.transform.localPosition = tempPanelPos;
			
			pUIPanel.clipOffset = Vector2.zero;
			
			// For a new category the list starts scrolled by its whole height. With 11 items at 4
			// per line, (11 + 3) / 4 = 3 lines, so the offset is 3 * cellHeight.
			// DressIconPanelAppear springs to localPosition.y + clipOffset.y, which is back at the
			// origin, so the list scrolls through every line as it appears.
			if(pUICategoryData.IsNew)
			{
				Int32	tempLineCount = (tempItemDataList.Count + tempUIGrid.maxPerLine - 1) / tempUIGrid.maxPerLine;
				Single	tempPanelPosOffsetY = tempLineCount * tempUIGrid.cellHeight;
				
				pUIPanel.transform.localPosition += new Vector3(0.0f, tempPanelPosOffsetY, 0.0f);
				pUIPanel.clipOffset -= new Vector2(0.0f, tempPanelPosOffsetY);
			}
		}
		
		// release previous icons' resource
		foreach(TallenorAssetBundleRefData iReleasedIconRefData in tempReleasedIconRefDatas)
		{
			iReleasedIconRefData.CleanAllUnusedDatas();
		}

		mDressAssetManager.CleanAllUnusedUiAtlasDatas();
		mGameMainController.RequestCleanAssets();
	}
	
	/// <summary>
	/// Moves the highlight to the given button and makes mCurrUICategoryData follow it; a null
	/// button clears both. It always returns true.
	/// </summary>
	private Boolean SwitchUICategoryButton(GameUIDressCategoryFrameSpriteButton pCategoryButton)
	{
		if(mCurrSelectedCategoryButton != null)
		{
			mCurrSelectedCategoryButton.Selected 	= false;
			
			mCurrUICategoryData						= null;
		}
		
		mCurrSelectedCategoryButton					= pCategoryButton;
		
		if(mCurrSelectedCategoryButton != null)
		{
			mCurrSelectedCategoryButton.Selected 	= true;
			
			mCurrUICategoryData						= mCurrSelectedCategoryButton.ItemData;
		}
		
		return true;
	}

	/// <summary>
	/// Uses the dress pose by default and the stick pose when a stick object exists. The first time
	/// a stick appears while mIsStickOn is false, it also plays the appear sequence and returns.
	/// </summary>
	private void UpdateIdleAnimation()
	{
		TallenorRoleIdleAnimPlayerData	tempIdleAnimPlayerData = mData.CharacterDressPoseAnimPlayerData;
		
		// when stick was not on
		if(!mIsStickOn && mData.mLastStickObj != null)
		{
			mIsStickOn = true;
			
			tempIdleAnimPlayerData = mData.CharacterDressWithStickPoseAnimPlayerData;
			
			mCharacterAnimationPlayer.UpdateAnimationDatas(tempIdleAnimPlayerData, true, true);
			StartCoroutine(stickAppearPlaying());

			return;
		}

		if(mData.mLastStickObj != null)
		{
			tempIdleAnimPlayerData = mData.CharacterDressWithStickPoseAnimPlayerData;
			mShouldPlayDisappearAnim = false;
			mCharacterAnimationPlayer.enabled = true;
		}
		
		mCharacterAnimationPlayer.UpdateAnimationDatas(tempIdleAnimPlayerData, true, true);
	}
	
	/// <summary>
	/// Moves forward or back one step, skipping steps with no available items, and leaves for
	/// MakeUp or Map past either end. Example with three steps where step 1 is empty: Back from
	/// step 2 lands on step 0, and Back from step 0 goes to Map.
	/// </summary>
	private void SwitchDressUICategoryStep(Boolean pToNext)
	{
		if(pToNext)
		{
			// Going forward may advance further than one step, because InitUICategoryStepData
			// recurses past empty steps.
			mCurrDressUICategoryStepIndex ++;

			if(mCurrDressUICategoryStepIndex < mData.DressCategoryStepOrders.Length)
			{
				InitUICategoryStepData();
			}
			
			if(mCurrDressUICategoryStepIndex >= mData.DressCategoryStepOrders.Length)
			{

				mGameMainController.WillSwitchNextScene(GameSceneId.MakeUp);
					
				PlayEnd();
				
				return;
			}
		}
		else
		{
			mCurrDressUICategoryStepIndex --;
			// Going back uses entries built on the way forward; every index below the current one
			// has been stored by then.
			while(mCurrDressUICategoryStepIndex >= 0 && !mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].HasAvailableIconItemData)
			{
				mCurrDressUICategoryStepIndex --;
			}
			
			if(mCurrDressUICategoryStepIndex < 0)
			{

				mGameMainController.WillSwitchNextScene(GameSceneId.Map);
					
				PlayEnd();
				
				return;
			}
		}

		List<TallenorUIDressCategoryData>	tempUICategoryDatas =
			mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].AvailableUICategoryDatas;
		
		// A new step always opens on its first available category; the button reference is cleared
		// so that the rebuilt buttons reselect it by data.
		mCurrUICategoryData			= tempUICategoryDatas[0];
		mCurrSelectedCategoryButton	= null;
		mPlayStatus					= PlayStatus.DressIconPrepare;
		
		UpdateDressPanel(true);
		
		// Update Idle Animation by Step
		UpdateIdleAnimation();
	}
	
	/// <summary>
	/// Hides the icon panel and the color slider; the reload flag decides whether the category
	/// panel also hides and is rebuilt in DressIconPrepare.
	/// </summary>
	private void UpdateDressPanel(Boolean pReloadCategory)
	{
		mUICategoryPanelShouldReload = pReloadCategory;
		mUiDressIconTransition.Disappear();

		DisableDressColorSlider();
	}
	
	/// <summary>
	/// Springs the icon panel to localPosition.y + clipOffset.y at strength 13. Scrolling is
	/// disabled until SpringPanel reports it has finished, after which the transition's end action
	/// runs.
	/// </summary>
	private IEnumerator DressIconPanelAppear(Single pNormalizedTime, Action pEndAction)
	{
		UIScrollView	tempScrollView = mUiDressIconTransition.GetComponent<UIScrollView>();
		tempScrollView.enabled = false;
		
		UIPanel	tempPanel = mUiDressIconTransition.GetComponent<UIPanel>();

		Vector3	tempDestPos = tempPanel.transform.localPosition;
		tempDestPos.y += tempPanel.clipOffset.y;
		
		SpringPanel	tempSpringPanel = SpringPanel.Begin(mUiDressIconTransition.gameObject, tempDestPos, 13f);

		Boolean		tempFinished = false;
		tempSpringPanel.onFinished = delegate{
			
			tempFinished = true;
		};
		
		while(! tempFinished)
		{
			yield return new WaitForEndOfFrame();
		}
		
		if(pEndAction != null)
		{
			pEndAction();
		}
		
		tempScrollView.enabled = true;
	}
    
	private IEnumerator DressIconPanelDisappear(Single pNormalizedTime, Action pEndAction)
	{
		UIScrollView	tempScrollView = mUiDressIconTransition.GetComponent<UIScrollView>();
		tempScrollView.enabled = false;
		
		UIPanel	tempPanel = mUiDressIconTransition.GetComponent<UIPanel>();
		
		Vector3	tempDestPos = tempPanel.transform.localPosition;
		// Target is lowered by the clip height. For example, position 0, clip offset 0 and a clip
		// region 300 high give a target of -300, sliding the list out of view.
		tempDestPos.y += tempPanel.clipOffset.y - tempPanel.baseClipRegion.w;
		
		SpringPanel	tempSpringPanel = SpringPanel.Begin(mUiDressIconTransition.gameObject, tempDestPos, 13f);

		Boolean		tempFinished = false;
		tempSpringPanel.onFinished = delegate{
			
			tempFinished = true;
		};
		
		while(! tempFinished)
		{
			yield return new WaitForEndOfFrame();
		}
		
		if(pEndAction != null)
		{
			pEndAction();
		}
		
		tempScrollView.enabled = true;
	}

	/// <summary>
	/// Finds the step and UI category that contain the tapped item, matching by reference, and
	/// skips steps not built yet. It makes them current and refreshes the panels, reloading the
	/// category buttons only when the step changes. If the item is found nowhere, only a log is
	/// written.
	/// </summary>
	protected void SelectDressIconCategoryItemIcon(TallenorDressStyleCategoryItemData pItemData)
	{
		Boolean		tempSlected = false;
		Boolean		tempShouldReloadCategory = false;

		for (int i = 0; i < mData.DressCategoryStepOrders.Length; i++)
		{
			if(mDressUICategoryStepDatas[i] == null)
			{
				continue;
			}
			
			foreach (String iDressMainCategory in
				mData.DressUISubCategoryInfos(mData.DressCategoryStepOrders[i]).Values)
			{
				TallenorUIDressCategoryData tempUICategoryData = mDressAssetManager.DressUICategoryData(iDressMainCategory);
				if(tempUICategoryData == null || !tempUICategoryData.ShouldShowInPanel)
				{
					continue;
				}

				// Only the sub category equal to the item's own category is searched.
				if(!pItemData.StyleItemInfo.category.Equals(iDressMainCategory))
				{
					continue;
				}
				
				List<TallenorDressCategoryItemPackData>	tempPackDataList = tempUICategoryData.CategoryItemPackDatas;
				if(tempPackDataList == null || tempPackDataList.Count == 0)
				{
					continue;
				}
				
				foreach(TallenorDressCategoryItemPackData iPackData in tempPackDataList)
				{
					foreach(TallenorDressIconCategoryItemData iItemData in iPackData.ItemDatas.Values)
					{
						if(iItemData == pItemData)
						{
							tempSlected = true;
							
							if(mCurrDressUICategoryStepIndex != i)
							{
								tempShouldReloadCategory = true;
							}

							mCurrUICategoryData = tempUICategoryData;
							
							mCurrDressUICategoryStepIndex = i;
							
							break;
						}
					}
				}
				
				if(tempSlected)
				{
					break;
				}
			}
			
			if(tempSlected)
			{
				break;
			}
		}

		if(tempSlected)
		{
			UpdateDressPanel(tempShouldReloadCategory);
			
			mUICategoryPanelShouldRefresh = true;
			
			mPlayStatus = PlayStatus.DressIconPrepare;
		}
		else
		{
			Debug.Log("Can't find Category - " + pItemData.itemInfo.name);
		}
	}
	
	/// <summary>
	/// Highlights the existing category button whose data equals mCurrUICategoryData, without
	/// rebuilding the buttons.
	/// </summary>
	private void RefreshCategoryItems()
	{
		foreach(GameUIDressCategoryFrameSpriteButton iCategoryItem in mUiDressCategoryPanel.GetComponentInChildren<UIGrid>().gameObject.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>())
		{
			if(iCategoryItem.ItemData == mCurrUICategoryData)
			{
				SwitchUICategoryButton(iCategoryItem);
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns the first item, in pack order, that the dress controller reports as dressed, or
	/// null. It scans the packs of mCurrUICategoryData after checking the argument for null.
	/// </summary>
	private TallenorDressIconCategoryItemData GetSelectedDressIconCategoryItem(TallenorUIDressCategoryData pUICategoryData)
	{
		if(pUICategoryData == null)
		{
			return null;
		}
		
		List<TallenorDressCategoryItemPackData>	tempPackDataList = mCurrUICategoryData.CategoryItemPackDatas;
		if(tempPackDataList != null && tempPackDataList.Count > 0)
		{
			foreach(TallenorDressCategoryItemPackData iPackData in tempPackDataList)
			{
				foreach(TallenorDressIconCategoryItemData iItemData in iPackData.ItemDatas.Values)
				{
					if(mDressController.StyleItemIsDressed(iItemData.itemInfo.name))
					{
						return iItemData;
					}
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Shows the slider only when a dressed item of the current category exists and its category
	/// supports color changes; otherwise it hides the slider.
	/// </summary>
	private void EnableDressColorSlider()
	{
		if(mCurrUICategoryData == null)
		{
			return;
		}

		TallenorDressStyleCategoryItemData	tempItemData = (TallenorDressStyleCategoryItemData)GetSelectedDressIconCategoryItem(mCurrUICategoryData);
		if(tempItemData == null || !mData.GetDressSupportChangeColor(tempItemData.StyleItemInfo.category))
		{
			DisableDressColorSlider();
		}
		else
		{
			StartCoroutine(ActiveDressColorSlider());
		}
	}
	
	private void DisableDressColorSlider()
	{
		mDressColorController.ShowColorSlider(false);
	}
	
	/// <summary>
	/// Waits for the category's icon atlases, binds the dressed item to the color controller, and
	/// stops if the slider cannot be updated. It shows the slider only after the icon panel is
	/// fully shown.
	/// </summary>
	private IEnumerator ActiveDressColorSlider()
	{
		while(!mDressController.UiCategoryIconUiAtlasesIsReady(mCurrUICategoryData))
		{
			yield return new WaitForEndOfFrame();
		}

		TallenorDressIconCategoryItemData	tempItemData = GetSelectedDressIconCategoryItem(mCurrUICategoryData);
		if(tempItemData == null)
		{
			Debug.Log("Can't find any CategoryItem is selected.");
			
			DisableDressColorSlider();
			
			yield break;
		}
		
		mDressColorController.ItemData = tempItemData;

		if(!mDressColorController.UpdateDressColorSlider())
		{
			yield break;
		}

		while(!mUiDressIconTransition.IsShowed)
		{
			yield return new WaitForEndOfFrame();
		}

		mDressColorController.ShowColorSlider(true);
	}
	
	/// <summary>
	/// Pitches the root 10 degrees divided by its world scale and yaws it by the character's
	/// horizontal viewport position. For example, viewport x 0.75 with yawAmount 6.5 gives (1.5 -
	/// 1) * 6.5 = 3.25 degrees, and a world scale of 2 halves the pitch to 5 degrees.
	/// </summary>
	private void MakeCharacterFaceToCamera()
	{
		Vector3 viewPos = mCharacterAutoYaw.uiCamera.WorldToViewportPoint(mCharacterRootTrans.position);
		
		mCharacterRootTrans.localRotation = 
			Quaternion.Euler(10f / mCharacterRootTrans.lossyScale.x, (viewPos.x * 2.0f - 1.0f) * mCharacterAutoYaw.yawAmount, 0.0f);
	}
	
	/// <summary>
	/// Sends one category per dressed item that has data, so a category worn twice is listed twice.
	/// </summary>
	private void UpdatePopularValue()
	{
		List<String>	tempStyleItemCategories = new List<String>();
		
		foreach(String iStyleItemName in mDressController.mDressedSytleItemLinkedRenderers.Keys)
		{
			TallenorDressStyleCategoryItemData	tempItemData = mDressController.CurrStyleItemData(iStyleItemName);
			if(tempItemData != null)
			{
				tempStyleItemCategories.Add(tempItemData.StyleItemInfo.category);
			}
		}
		
		mData.UpdateDressPopularValue(tempStyleItemCategories);
	}

	/// <summary>
	/// Only style categories focus, using the focus position, scale and angle stored for their
	/// first category.
	/// </summary>
	private void AutoFocusSceneContent()
	{
		if(mCurrUICategoryData == null)
		{
			return;
		}
		
		if(mCurrUICategoryData is TallenorUIDressStyleCategoryData)
		{
			String	tempCategory = mCurrUICategoryData.Categories[0];
			TallenorDressGlobalCatetoryInfo tempCategoryInfo = mDressAssetManager.GetDressCategoryInfo(tempCategory);

			StartCoroutine(FocusSceneContent(tempCategoryInfo.focusPos, Vector3.one * tempCategoryInfo.focusScale, tempCategoryInfo.focusAngle));
		}
	}
	
	/// <summary>
	/// Animates content position, scale and character yaw toward the targets. It waits out or
	/// cancels any running focus first, and X always stays where it is. With no duration given, it
	/// uses distance / 4 + scale distance + angle / 90, clamped to 1 to 2 seconds. For example,
	/// distance 2, scale from 1 to 1.5 (vector distance about 0.87) and 45 degrees give 0.5 + 0.87
	/// + 0.5, about 1.87 seconds.
	/// </summary>
	private IEnumerator FocusSceneContent(Vector3 pPosition, Vector3 pScale, Single pCharacterAngle, Single pDuration = -1.0f)
	{
		if(mContentIsFocusing)
		{
			mContentFocusForceStop = true;
		}
		
		while(mContentIsFocusing)
		{
			yield return new WaitForEndOfFrame();
		}
		
		mContentIsFocusing = true;
		
		
		pPosition.x = mContentRootTrans.localPosition.x;
		
		Vector3	tempCharacterEulerAngles = mCharacterTrans.localEulerAngles;
		tempCharacterEulerAngles.y = TallenorGlobalDefs.WrapAngle(tempCharacterEulerAngles.y);
		pCharacterAngle = TallenorGlobalDefs.WrapAngle(pCharacterAngle);
		
		Single	tempAngleDistance					= TallenorGlobalDefs.WrapAngle(pCharacterAngle - tempCharacterEulerAngles.y);
		
		if(pDuration < 0.0f)
		{
			pDuration = Vector3.Distance(pPosition, mContentRootTrans.localPosition) / 4.0f;
			pDuration += Vector3.Distance(pScale, mContentRootTrans.localScale);
			pDuration += Mathf.Abs(tempAngleDistance) / 90.0f;
			pDuration = Mathf.Clamp(pDuration, 1.0f, 2.0f);
		}
		
		Single	tempTime = 0.0f;
		while(tempTime < pDuration)
		{
			yield return new WaitForEndOfFrame();
			
			tempTime += Time.deltaTime;

			pPosition.x = mContentRootTrans.localPosition.x;
			
			// Each frame lerps from the current value with t = elapsed / duration, so motion slows
			// toward the end; the values are snapped exactly to the targets after the loop.
			mContentRootTrans.localPosition = Vector3.Lerp(mContentRootTrans.localPosition, pPosition, tempTime / pDuration);
			mContentRootTrans.localScale = Vector3.Lerp(mContentRootTrans.localScale, pScale, tempTime / pDuration);
			
			tempCharacterEulerAngles.y = Mathf.Lerp(tempCharacterEulerAngles.y, pCharacterAngle, tempTime / pDuration);
			// set X and Z
			tempCharacterEulerAngles.x = mCharacterTrans.localEulerAngles.x;
			tempCharacterEulerAngles.z = mCharacterTrans.localEulerAngles.z;
			mCharacterTrans.localEulerAngles = tempCharacterEulerAngles;
			
			FitToBackgroundEdges();
			
			// A cancel leaves the content wherever this frame put it, and clears both flags so the
			// next focus can start.
			if(mContentFocusForceStop)
			{
				mContentFocusForceStop = false;
				mContentIsFocusing = false;
				
				yield break;
			}
		}

		pPosition.x = mContentRootTrans.localPosition.x;
		mContentRootTrans.localPosition = pPosition;
		
		mContentRootTrans.localScale = pScale;
		
		tempCharacterEulerAngles.y = pCharacterAngle;
		// set X and Z
		tempCharacterEulerAngles.x = mCharacterTrans.localEulerAngles.x;
		tempCharacterEulerAngles.z = mCharacterTrans.localEulerAngles.z;
		mCharacterTrans.localEulerAngles = tempCharacterEulerAngles;
		
		FitToBackgroundEdges();
		
		mContentIsFocusing = false;
	}
	
	/// <summary>
	/// Keeps the background filling the view vertically. If the upper limit point has dropped below
	/// its recorded screen Y, the content is moved up until it matches; otherwise, if the lower
	/// point has risen above its recorded Y, it is moved down. Only Y changes, and at most one
	/// correction is made per call.
	/// </summary>
	private void FitToBackgroundEdges()
	{
		if(mBackgroundTrans == null || mContentRootTrans == null)
		{
			return;
		}
		
		// top or bottom edge
		Single	tempHalfHeight	= (mBackgroundTrans.localScale.y * mBackground.height) * mBackgroundEdgeRatio / 2.0f;		
		Vector3	tempWorldPos	= mBackgroundTrans.localPosition;
		tempWorldPos.y	+= tempHalfHeight;
		tempWorldPos	= mBackgroundRootTrans.TransformPoint(tempWorldPos);
		// Upper edge
		if(mMainCamera.WorldToScreenPoint(tempWorldPos).y < mBackgroundUpperEdgeScreenPosY)
		{
			// The screen point is turned back into a world point at the edge's depth, and the
			// difference is the vertical world shift needed.
			Vector3 tempPos			= TallenorGlobalDefs.GetWorldPos(mMainCamera, new Vector2(Screen.width / 2, mBackgroundUpperEdgeScreenPosY), tempWorldPos.z) - tempWorldPos;
			tempPos.x				= 0.0f;
			tempPos.z				= 0.0f;
			mContentRootTrans.position		+= tempPos;
			
			return;
		}

		tempWorldPos			= mBackgroundTrans.localPosition;
		tempWorldPos.y			-= tempHalfHeight;
		tempWorldPos			= mBackgroundRootTrans.TransformPoint(tempWorldPos);
		// Lower edge
		if(mMainCamera.WorldToScreenPoint(tempWorldPos).y > mBackgroundLowerEdgeScreenPosY)
		{
			Vector3 tempPos			= TallenorGlobalDefs.GetWorldPos(mMainCamera, new Vector2(Screen.width / 2, mBackgroundLowerEdgeScreenPosY), tempWorldPos.z) - tempWorldPos;
			tempPos.x				= 0.0f;
			tempPos.z				= 0.0f;
			mContentRootTrans.position		+= tempPos;
			
			return;
		}
	}

	private void ResumeDressPlayStatus()
	{
		mPlayStatus = PlayStatus.DressPlay;
	}
	
	/// <summary>
	/// Cancellation flags shared by the stick coroutines: starting one clears the other's flag, and
	/// a running coroutine checks its own flag each frame and exits.
	/// </summary>
	private bool mShouldPlayAppearAnim;
	private bool mShouldPlayDisappearAnim;
	
	private Boolean mIsStickOn;
	
	/// <summary>
	/// Waits until a stick object exists, then hides it and plays the stick appear animation and
	/// its audio on the character. The particle effect is attached to the bone found by name once.
	/// After one fifth of the clip the stick is shown and the effect slides out 0.01 per frame
	/// until X reaches 0.15. For example, a 2 second clip shows the stick after 0.4 seconds. The
	/// idle animation player is re-enabled at the end.
	/// </summary>
	private IEnumerator stickAppearPlaying()
	{
		Debug.LogWarning("AppearPlaying");
		mShouldPlayAppearAnim    = true; 
		mShouldPlayDisappearAnim = false;
		
		while(mData.mLastStickObj == null)
		{
			if(mShouldPlayAppearAnim == false)
			{
				yield break;
			}
			yield return new WaitForEndOfFrame();
		}
		
		GameObject stickClone = mData.mLastStickObj;
		stickClone.SetActive(false);

		mCharacterAnimationPlayer.StopAnimation();
		mCharacterAnimationPlayer.enabled = false;
		mCharacterAnimationPlayer.GetComponent<Animation>().CrossFade(mData.mCharacterOnStickAppear.AnimName);	
		PlayAnimAudio(mData.mCharacterOnStickAppear.AnimAudioData);
		
		if(!mStickBone)
		{
			mStickBone = GameObject.Find("Bone018");
		}
		
		if(!mStickEffectClone)
		{
			mStickEffectClone = TallenorGlobalDefs.AddChild (mStickBone,StickEffect);
		}
		
		mStickEffectClone.transform.localPosition =new Vector3(0f,0f,0f);
		
		mStickEffectClone.GetComponentInChildren<ParticleSystem>().Play();
		
		AnimationClip tempIdleClip = mCharacterTrans.GetComponent<Animation>().GetClip(mData.mCharacterOnStickAppear.AnimName);
		Single tempTime = tempIdleClip.length;
		for(Single i=0;i<tempTime;i+=Time.deltaTime)
		{
			if(i > tempTime / 5f)
			{
				if(mData.mLastStickObj != null && !mData.mLastStickObj.activeSelf)
				{
					stickClone.SetActive(true);
				}
				
				
				if(mStickEffectClone != null && mStickEffectClone.transform.localPosition.x < 0.15f)
				{
					mStickEffectClone.transform.localPosition =
						new Vector3( mStickEffectClone.transform.localPosition.x + 0.01f,
									 0f,0f);
				}
				
			}
			
			yield return new WaitForEndOfFrame();
			
			if(mShouldPlayAppearAnim == false)
			{
				yield break;
			}
		}
		mCharacterAnimationPlayer.enabled = true;
	}
	
	
	/// <summary>
	/// Plays the disappear animation and its audio. After half the clip it destroys the effect and
	/// hides the stick, and at the end it marks the stick off and sets DressPrepare so the items
	/// are applied again. If an appear sequence starts meanwhile, it stops early, restores the idle
	/// player and the stick, and keeps mIsStickOn true.
	/// </summary>
	private IEnumerator stickDisappearPlaying()
	{
		Debug.LogWarning("DisappearPlaying");
		mShouldPlayAppearAnim    = false; 
		mShouldPlayDisappearAnim = true;
		mCharacterAnimationPlayer.StopAnimation();
		mCharacterAnimationPlayer.enabled = false;
		mCharacterAnimationPlayer.GetComponent<Animation>().CrossFade(mData.mCharacterOnStickDisappear.AnimName);
		PlayAnimAudio(mData.mCharacterOnStickDisappear.AnimAudioData);
		AnimationClip tempIdleClip = mCharacterTrans.GetComponent<Animation>().GetClip(mData.mCharacterOnStickDisappear.AnimName);
		
		Single tempTime = tempIdleClip.length;
		for(Single i=0;i<tempTime;i+=Time.deltaTime)
		{
			if(i > tempTime / 2f)
			{
				if(mStickEffectClone!=null && mStickEffectClone.activeSelf == true)
				{
					mStickEffectClone.SetActive(false);
					Destroy(mStickEffectClone);
				}
				
				if(mData.mLastStickObj!=null && mData.mLastStickObj.activeSelf == true)
				{
					Debug.LogWarning("mLastStickObj : " + mData.mLastStickObj);
					mData.mLastStickObj.SetActive(false);
				}
				
			}
			
			if(mShouldPlayDisappearAnim == false)
			{
				mCharacterAnimationPlayer.enabled = true;
				mIsStickOn = true;
				
				if(mData.mLastStickObj!=null)
				{
					mData.mLastStickObj.SetActive(true);
				}
				yield break;
			}
			
			yield return new WaitForEndOfFrame();
		}
		mCharacterAnimationPlayer.enabled = true;
		mIsStickOn = false;
		
		mPlayStatus = PlayStatus.DressPrepare;
		Debug.LogWarning("stickDisappearPlaying --- end");
	}

	/// <summary>
	/// Plays the clip named in the audio data on this object's AudioSource, adding one that does
	/// not play on awake if needed. Nothing plays when music is off, the data is missing, the
	/// source is disabled or the name is empty.
	/// </summary>
	private void PlayAnimAudio(TallenorRoleIdleAnimAudioData pAudioData)
	{
		if(!TallenorGlobalDefs.Settings_MusicIsOn)
        {
            return;
        }

		if(GetComponent<AudioSource>()==null)
		{
			gameObject.AddComponent<AudioSource>();
			GetComponent<AudioSource>().playOnAwake = false;
		}
		
		
		if(GetComponent<AudioSource>() == null ||
			pAudioData == null || !GetComponent<AudioSource>().enabled){
			return;
		}
		
		if(string.IsNullOrEmpty(pAudioData.AudioResourceName)){
			return;
		}
		
		// When the requested clip is already assigned and both it and the source loop, playback is
		// left running and the method returns.
		if(GetComponent<AudioSource>().clip!=null && GetComponent<AudioSource>().clip.name == pAudioData.AudioResourceName)
		{
			if(GetComponent<AudioSource>().loop == true && pAudioData.AudioIsLoop == true)
			{
				return;
			}else if(GetComponent<AudioSource>().loop == true){
				GetComponent<AudioSource>().loop = false;
			}else
			{
				GetComponent<AudioSource>().loop = true;
				if( !GetComponent<AudioSource>().isPlaying )
				{
					GetComponent<AudioSource>().Play();
				}
			}
		}
		
		
		// The current clip is unloaded before the new one is loaded by resource name; if loading
		// fails, the source is left with no clip.
		if(GetComponent<AudioSource>().clip!=null)
		{
			Resources.UnloadAsset(GetComponent<AudioSource>().clip);
			GetComponent<AudioSource>().clip = null;
		}
		
		AudioClip tempAudioClip = ( Resources.Load(pAudioData.AudioResourceName,typeof(AudioClip)) as AudioClip );
		if(tempAudioClip==null){	return; 	}
		GetComponent<AudioSource>().clip = tempAudioClip;
		GetComponent<AudioSource>().loop = pAudioData.AudioIsLoop;
		GetComponent<AudioSource>().Play();
	}


	private void MakeupFinalScores(){
	
	
	}

	/// <summary>
	/// Highlights the clicked suit item's icon for 2.5 seconds, then clears the highlight.
	/// </summary>
	private IEnumerator SuitItemClicked(TallenorDressStyleCategoryItemData pStyleItemData)
	{
		pStyleItemData.linkedUiIconItem.Selected = true;
		yield return new WaitForSeconds(2.5f);
		
		pStyleItemData.linkedUiIconItem.Selected = false;		
	}
}
