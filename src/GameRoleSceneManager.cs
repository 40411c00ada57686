using UnityEngine;
using System.Collections;

/// <summary>
/// Game role scene manager.
/// </summary>
public class GameRoleSceneManager : GameSceneManagerBase
{
	/// <summary>
	/// The m play status.
	/// </summary>
	private PlayStatus mPlayStatus;

	/// <summary>
	/// The m data.
	/// </summary>
	private GameData
		mData;

	/// <summary>
	/// The m dress controller.
	/// </summary>
	private RenreRia.DressOrganization.TallenorDressController
		mDressController;

	/// <summary>
	/// The m character root trans.
	/// </summary>
	private Transform
		mCharacterRootTrans;

	/// <summary>
	/// The m character trans.
	/// </summary>
	private Transform
		mCharacterTrans;

	/// <summary>
	/// The m character animation. 骨骼动画播放状态恢复部份
	/// </summary>
	private RenreRia.GlobalCommon.TallenorRoleIdleAnimationPlayer
		mCharacterAnimationPlayer;

	/// <summary>
	/// The background resource name.
	/// </summary>
	public string
		backgroundResourceName;

	/// <summary>
	/// The m background.
	/// </summary>
	private UITexture
		mBackground;

	/// <summary>
	/// The m background trans.
	/// </summary>
	private Transform
		mBackgroundTrans;

	/// <summary>
	/// The m background edge ratio.
	/// </summary>
	private float
		mBackgroundEdgeRatio;

	/// <summary>
	/// The m background upper edge screen position Y.
	/// </summary>
	private float
		mBackgroundUpperEdgeScreenPosY;

	/// <summary>
	/// The m background lower edge screen position Y.
	/// </summary>
	private float
		mBackgroundLowerEdgeScreenPosY;

	/// <summary>
	/// The m content is focusing.
	/// </summary>
	private bool
		mContentIsFocusing;

	/// <summary>
	/// The m content focus force stop.
	/// </summary>
	private bool
		mContentFocusForceStop;

	/// <summary>
	/// UISliders.
	/// </summary>
	private UISlider[] mUiSliders;

	/// <summary>
	/// The m slider drags. 用来获得进度条拖拽时的回调方法
	/// </summary>
	private GameSliderDrag[] mSliderDrags;
	/// <summary>
	/// The m delata move y.
	/// </summary>
	private float mDelataMoveY;
	/// <summary>
	/// The m aniplayed.
	/// </summary>
	private bool mAniPlayed;
	/// <summary>
	/// The m is drag rotation controller.
	/// </summary>
	private bool mIsDragRotating;
	/// <summary>
	/// The m hit point position.
	/// </summary>
	private Vector3 mHitPointPos;
	/// <summary>
	/// The m hit point offset.
	/// </summary>
	private Vector3 mHitPointOffset;
	/// <summary>
	/// The m slider panel object.
	/// </summary>
	private GameObject mSliderPanelObj;
	/// <summary>
	/// The m game change face. 
	/// </summary>
	private GameChangeFace[] mGameChangeFace;
	/// <summary>
	/// The m select face button.
	/// </summary>
	private GameUISelectFaceButton mSelectFaceButton;

	/// <summary>
	/// The m left bg texture.
	/// </summary>
	private UITexture mLeftBgTexture;

	/// <summary>
	/// The m right bg texture.
	/// </summary>
	private UITexture mRightBgTexture;

	/// <summary>
	/// This is a full-height strip on the right of the screen, 376 units wide at a height of 768
	/// and scaled with the screen height. On a 1536-high screen it is 752 px wide. It is computed
	/// once, when the object is created.
	/// </summary>
	private Rect uiRect = new Rect (Screen.width - 376f * ((float)Screen.height / 768), 0, 376f * ((float)Screen.height / 768), Screen.height);
	#region implemented abstract members of TallenorSceneManagerBase

	/// <summary>
	/// Sets the main controller.
	/// </summary>
	/// <value>The main controller.</value>
	public override RenreRia.SceneManagement.ITallenorSceneManagerController MainController {
		set {
			base.MainController = value;
			if (mGameMainController != null) {
				mCharacterRootTrans = mGameMainController.SceneCharacterRootTrans;
				mCharacterTrans = mGameMainController.SceneCharacterTrans;
				// Init and InitContent use these cached transforms, so the controller must be set
				// before they run.
				mCharacterAnimationPlayer = mCharacterTrans.GetComponent<RenreRia.GlobalCommon.TallenorRoleIdleAnimationPlayer> ();
			}
		}
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	protected override void Init ()
	{
		base.Init ();

		mDressController = RenreRia.DressOrganization.TallenorDressController.SharedController;
		mData = GameData.SharedData;

		mCharacterRootTrans.gameObject.SetActive (true);
		mCharacterTrans.gameObject.SetActive (true);
	}

	/// <summary>
	/// Inits the scene element types.
	/// </summary>
	protected override void InitSceneElementTypes ()
	{
		base.InitSceneElementTypes ();

		mOwnedSceneElementTypes |= RenreRia.SceneManagement.TallenorSceneManagerBase.SceneElementType.UI | RenreRia.SceneManagement.TallenorSceneManagerBase.SceneElementType.Content | RenreRia.SceneManagement.TallenorSceneManagerBase.SceneElementType.Background;
	}

	/// <summary>
	/// Inits the background distance.
	/// </summary>
	protected override void InitBackgroundDistance ()
	{
		base.InitBackgroundDistance ();

		// For example, a base distance of 15 becomes 10.
		mBackgroundDistance /= 1.5f;
	}

	/// <summary>
	/// Inits the background.
	/// </summary>
	protected override void InitBackground ()
	{
		// This only logs, and initialisation carries on without the name.
		if (string.IsNullOrEmpty (backgroundResourceName)) {
			Debug.LogError ("Background image is not set!!!");
		}

		base.InitBackground ();

		// mirror
		mLeftBgTexture = GenerateMirrorBackgroundUiTexture (Vector3.one, 0, true, backgroundResourceName);
		mRightBgTexture = GenerateMirrorBackgroundUiTexture (Vector3.one, 0, false, backgroundResourceName);
	}

	/// <summary>
	/// Cleans the background.
	/// </summary>
	protected override void CleanBackground ()
	{
		if (mBackground != null) {
			GameObject.Destroy (mBackground.gameObject);
			mBackground = null;
		}

		// The fields are nulled, so a second clean does nothing.
		if (mLeftBgTexture != null) {
			GameObject.Destroy (mLeftBgTexture.gameObject);
			mLeftBgTexture = null;
		}

		if (mRightBgTexture != null) {
			GameObject.Destroy (mRightBgTexture.gameObject);
			mRightBgTexture = null;
		}

		base.CleanBackground ();
	}

	/// <summary>
	/// Inits the content.
	/// </summary>
	protected override void InitContent ()
	{
		base.InitContent ();

		mDressController.UpdateStyleItems (true, true, true);
		mDressController.StopCharacterIdleAnimation (false);
		mCharacterAnimationPlayer.UpdateAnimationDatas (mData.CharacterMakeupPoseAnimPlayerData, true, true);

		mCharacterRootTrans.transform.position = new Vector3 (0.2f, -3.2f, 0f);
		mCharacterRootTrans.transform.localScale = new Vector3 (6f, 6f, 6f);
		mCharacterTrans.transform.localEulerAngles = Vector3.zero;

		// ChangeFaceEnd is static, so the handler is removed in CleanContent. Keep the two paired,
		// or a cleaned scene keeps receiving the event.
		GameFaceController.ChangeFaceEnd += SetProgressBarValue;
	}

	/// <summary>
	/// Cleans the content.
	/// </summary>
	protected override void CleanContent ()
	{
		if (mDressController != null) {
			mDressController.StopCharacterIdleAnimation (true);
		}

		if (mCharacterTrans != null) {
			mCharacterTrans.gameObject.SetActive (false);
		}

		// This puts the root back at the origin with unit scale and hides it, undoing InitContent
		// for the next scene.
		if (mCharacterRootTrans != null) {
			mCharacterRootTrans.transform.position = Vector3.zero;
			mCharacterRootTrans.transform.localScale = new Vector3 (1f, 1f, 1f);
			mCharacterRootTrans.gameObject.SetActive (false);
		}

		GameFaceController.ChangeFaceEnd -= SetProgressBarValue;

		base.CleanContent ();
	}

	/// <summary>
	/// Inits the UI.
	/// </summary>
	protected override void InitUI ()
	{
		base.InitUI ();

		mUiRootTrans.gameObject.name = "UI Root (2D) - Role";

		// 音效开关
		bool isPlaying = mMainController.MusicIsOn;

		mSliderPanelObj = GameObject.FindWithTag ("UIPanel_Slider");
		mUiSliders = mSliderPanelObj.GetComponentsInChildren<UISlider> (); 

		mSliderDrags = new GameSliderDrag[mUiSliders.Length]; // 分配空间

		GameUISpriteIDButton[] buttons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton> ();
		foreach (GameUISpriteIDButton button in buttons) {
			// 整形按钮监听
			if (button.buttonId == GameButtonId.Role_Plastic) {
				mSelectFaceButton = button.GetComponent<GameUISelectFaceButton> ();
				mSelectFaceButton.onSelectFacePopupFinished += OnSelectFacePopupFinished;
			}
			button.onWidgetClicked += OnSpriteButtonClicked;
			button.onWidgetPressed += OnSpriteButtonPressed;
			UIPlaySound buttonSound = button.GetComponent<UIPlaySound> ();

			if (buttonSound != null) {
				buttonSound.enabled = isPlaying;
			}
		}
		
		// Saved values are copied by index, so there must be at least as many sliders as saved
		// values, in the same order.
		for (int i = 0; i < mData.mUisliderValue.Length; i++) {
			mUiSliders [i].value = mData.mUisliderValue [i];
		}

		for (int i = 0; i < mUiSliders.Length; i++) {
			// 添加所有进度条拖拽时的回调方法
			mSliderDrags [i] = mUiSliders [i].GetComponentInChildren<GameSliderDrag> ();
			// The knob's x comes from the slider value: 0 gives 12, 0.5 gives 152 and 1 gives 292.
			// The y is kept.
			float fValue = 280 * mUiSliders [i].value + 12;
			float oldValue = mSliderDrags [i].transform.localPosition.y;
			mSliderDrags [i].mDragDisValue = fValue; 
			mSliderDrags [i].transform.localPosition = new Vector3 (fValue, oldValue, 0);
			// Each slider needs a GameSliderDrag child that holds a UIPlaySound.
			mSliderDrags [i].gameObject.GetComponentInChildren<UIPlaySound> ().enabled = isPlaying;
		}
		// 衣服上有工作服时，sliderBar禁用
        if (FindCurDressedStyleMeshRenderer(mData.GetCategoryName(GameDressSubCategory.Suit))) {
            // The color slider is taken to be the first one found.
            StartCoroutine(SetColorProgressBarEnable(mUiSliders[0].gameObject, false));
        }
	}

	/// <summary>
	/// Cleans the UI.
	/// </summary>
	protected override void CleanUI ()
	{
		base.CleanUI ();
	}

	/// <summary>
	/// Plays the start.
	/// </summary>
	protected override void PlayStart ()
	{
		base.PlayStart ();
		// 播放背景音乐

		GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.Spa), true);
		mPlayStatus = PlayStatus.DressPlay;
	}

	/// <summary>
	/// Plays the update.
	/// </summary>
	protected override void PlayUpdate ()
	{
	}

	protected override void PlayEnd ()
	{
		// The status is set before the base call, so touches stop at once.
		mPlayStatus = PlayStatus.None;

		base.PlayEnd ();
	}

	/// <summary>
	/// Inits the scene gesture types.
	/// </summary>
	protected override void InitSceneGestureTypes ()
	{
		base.InitSceneGestureTypes ();
		mValidGestureTypes |=  RenreRia.SceneManagement.TallenorGestureType.Tap | RenreRia.SceneManagement.TallenorGestureType.Drag | RenreRia.SceneManagement.TallenorGestureType.Pinch;
	}

	/// <summary>
	/// Allows the scene touch.
	/// </summary>
	/// <value><c>true</c> if allow scene touch; otherwise, <c>false</c>.</value>
	protected override bool AllowSceneTouch {
		get {
			Debug.Log ("mPlayStatus is:" + mPlayStatus);
			// Touches are refused outside DressPlay and while store prices are being fetched.
			if (mPlayStatus != PlayStatus.DressPlay || mStoreController.StoreProductInfoIsUpdating) {
				return false;
			}

			return base.AllowSceneTouch;
		}
	}
	
	/// <summary>
	/// Allows the UI touch.
	/// </summary>
	protected override bool AllowUITouch {
		get {
			if (mPlayStatus != PlayStatus.DressPlay) {
				return false;
			}
			return base.AllowUITouch;
		}
	}

	/// <summary>
	/// Processes the scene tap.
	/// </summary>
	/// <returns><c>true</c>, if scene tap was processed, <c>false</c> otherwise.</returns>
	/// <param name="pTapGesture">P tap gesture.</param>
	protected override bool ProcessSceneTapAfterBase (TapGesture pTapGesture)
	{
		base.ProcessSceneTapAfterBase (pTapGesture);
		return true;
	}

	/// <summary>
	/// Processes the scene drag.
	/// </summary>
	/// <returns><c>true</c>, if scene drag was processed, <c>false</c> otherwise.</returns>
	/// <param name="pDragGesture">P drag gesture.</param>
	protected override bool ProcessSceneDragAfterBase (DragGesture pDragGesture)
	{
		if (base.ProcessSceneDragAfterBase (pDragGesture)) {
			return true;
		}
		// Drags over the UI strip return false, so they are not handled as scene drags.
		if (uiRect.Contains (pDragGesture.Position)) {
			return false;
		}

		switch (pDragGesture.Phase) {
		case ContinuousGesturePhase.Started:

			if (mContentIsFocusing) {
				// Starting a drag interrupts any content focus that is running.
				mContentFocusForceStop = true;
			}

			// The axis is fixed by the first delta of the drag: mostly horizontal rotates the
			// character, and anything else, ties included, tilts the head.
			mIsDragRotating = Mathf.Abs (pDragGesture.DeltaMove.x) > Mathf.Abs (pDragGesture.DeltaMove.y);
			mDelataMoveY = pDragGesture.DeltaMove.y;
			mAniPlayed = false;
			break;
		case ContinuousGesturePhase.Updated:
			if (mIsDragRotating) {
				// The character turns half a degree per unit moved, with the sign flipped, so a 40
				// unit drag to the right turns it -20 degrees about Y.
				mCharacterTrans.Rotate (0, -pDragGesture.DeltaMove.x / 2, 0);
			} else {
				if (!mAniPlayed) {
					// A zero vertical start counts as upward, and the pose animation plays only
					// once per drag.
					if (mDelataMoveY >= 0) {
                        StopAniPlayOperationAni(mData.mCharacterLookUp.AnimName);
					}
					else {
                        StopAniPlayOperationAni(mData.mCharacterBow.AnimName);
					}
					mAniPlayed = true;
				}

			}
			break;
		case ContinuousGesturePhase.Finished:
			mGameMainController.GesturePromptGestureUsed (SceneId, RenreRia.SceneManagement.TallenorGestureType.Drag);
			// The return animation plays only when a pose was played during this drag.
			if (!mIsDragRotating && mAniPlayed) {
				if (mDelataMoveY >= 0) {
                    StartCoroutine (PalyOperationAnimation(mData.mCharacterReLookUp.AnimName));   // 仰
				}
				else {
                    StartCoroutine(PalyOperationAnimation(mData.mCharacterReBow.AnimName));    // 俯
				}
			}
			break;
		}
		return true;
	}

	/// <summary>
	/// Pals the operation animation.
	/// </summary>
	/// <returns>The operation animation.</returns>
	/// <param name="pAnimationName">P animation name.</param>
	IEnumerator PalyOperationAnimation (string pAnimationName)
	{
		mCharacterTrans.GetComponent<Animation> ().Play (pAnimationName);

		AnimationClip clip = mCharacterTrans.GetComponent<Animation> ().GetClip (pAnimationName);
		// Idle playback resumes only after the whole return clip has played.
		yield return new WaitForSeconds (clip.length);

		mCharacterAnimationPlayer.enabled = true;
		mCharacterAnimationPlayer.SwitchAnimation (true);
	}

	/// <summary>
	/// Stops the ani play operation ani.
	/// </summary>
	/// <param name="pAnimationName">P animation name.</param>
	void StopAniPlayOperationAni (string pAnimationName)
	{
		mCharacterAnimationPlayer.StopAnimation ();
		// The idle player is disabled so it cannot override the pose animation.
		mCharacterAnimationPlayer.enabled = false;
		mCharacterTrans.GetComponent<Animation> ().Play (pAnimationName);
	}
	#endregion
	#region implemented abstract members of TallenorMonoSceneManager

	/// <summary>
	/// Processes the back event.
	/// </summary>
	/// <returns><c>true</c>, if back event was processed, <c>false</c> otherwise.</returns>
	public override bool ProcessBackEvent ()
	{
		// The order is base handling, then the face popup, then leaving for the map, so back is
		// always consumed.
		if (base.ProcessBackEvent ()) {
			return true;
		}
		if (mSelectFaceButton != null) {
			if (mSelectFaceButton.ProcessBackEvent ()) {
				return true; // 完成返回按钮事件
			}
		}
		EnterGameScene (GameSceneId.Map);
		return true;
	}
	#endregion
	#region implemented abstract members of TallenorSceneManagerBase

	/// <summary>
	/// process  the event of spriteButtons in UIb selectDressButtonControllerPanel
	/// Processes the button click.
	/// </summary>
	/// <returns><c>true</c>, if button click was processed, <c>false</c> otherwise.</returns>
	/// <param name="pButton">P button.</param>
	protected override bool ProcessButtonClick (IGameUIButtonIdentifier pButton)
	{
		bool result = true;

		switch (pButton.ButtonId) {
		
		case GameButtonId.Common_Next:
            // The next scene is named before PlayEnd runs.
            GameMainController.SharedController.WillSwitchNextScene(GameSceneId.Spa);
            PlayEnd();
			break;
		case GameButtonId.Role_Reset:
			RandRoleStatus();
			break;
		
			default:
				result = false;
				break;
		}
		
		if (!result) {
			result = base.ProcessButtonClick (pButton);
		}
		return result;
	}

	/// <summary>
	/// Raises the select face popup finished event.
	/// </summary>
	private void OnSelectFacePopupFinished ()
	{
		// The coroutine won't re-enable the slider while a suit is worn.
		StartCoroutine (SetColorProgressBarEnable (mUiSliders [0].gameObject, true));
	}

	/// <summary>
	/// Rands the role status.
	/// </summary>
	private void RandRoleStatus ()
	{
		for (int i = 0; i < mUiSliders.Length; i++) {
			// Random.Range with floats includes both ends.
			mUiSliders [i].value = Random.Range (0f, 1f);
			float fValue = 280 * mUiSliders [i].value + 12;
			float oldValue = mSliderDrags [i].transform.localPosition.y;
			mSliderDrags [i].mDragDisValue = fValue; 
			mSliderDrags [i].transform.localPosition = new Vector3 (fValue, oldValue, 0); 
		}
	}

	private void SetProgressBarValue ()
	{
		// The GameChangeFace list is looked up on the first event and kept.
		if (mGameChangeFace == null) {
			mGameChangeFace = mSliderPanelObj.GetComponentsInChildren<GameChangeFace> ();
		}

		for (int i = 0; i < mGameChangeFace.Length; i++) {

			ChangeProgressBarValue (mGameChangeFace [i].index, mGameChangeFace [i].gameObject.GetComponent<UISlider> (), GameFaceController.SharedController.SelectFaceMode);
		}
	}

	/// <summary>
	/// Changes the progress bar value.
	/// </summary>
	/// <param name="pGameChangeFaceIndex">P game change face index.</param>
	/// <param name="pCurrentUISlider">P current UIS lider.</param>
	/// <param name="pSelectFaceMode">P select face mode.</param>
	private void ChangeProgressBarValue (int pGameChangeFaceIndex, UISlider pCurrentUISlider, SelectFaceModes pSelectFaceMode)
	{
		// Indexes outside 0 to 10 leave the slider at its middle.
		float Value = 0.5f;

		switch (pGameChangeFaceIndex) {
		//调整头发颜色
		case 0:
			Value = pSelectFaceMode.hairColor.progressValue;
			break;
		case 1:
			Value = pSelectFaceMode.skinColor.progressValue;
			break;

		//调整脸型
		case 2:
			Value = GetProgressBarValue (pSelectFaceMode.faceBig, pSelectFaceMode.faceLitte);
			break;

		//调整眼型
		case 3:
			Value = GetProgressBarValue (pSelectFaceMode.eyeUp, pSelectFaceMode.eyeDown);
			break;
		case 4:
			Value = GetProgressBarValue (pSelectFaceMode.eyeWidth, pSelectFaceMode.eyeNarrow);
			break;

		//调整鼻子
		case 5:
			Value = GetProgressBarValue (pSelectFaceMode.noseDown, pSelectFaceMode.noseUp);
			break;
		case 6:
			Value = GetProgressBarValue (pSelectFaceMode.noseWidth, pSelectFaceMode.noseNarrow);
			break;
		case 7:
			Value = GetProgressBarValue (pSelectFaceMode.noseHigh, pSelectFaceMode.noseLow);
			break;

		//调整嘴巴
		case 8:
			Value = GetProgressBarValue (pSelectFaceMode.mouthThick, pSelectFaceMode.mouthThin);
			break;
		case 9:
			Value = GetProgressBarValue (pSelectFaceMode.mouthWidth, pSelectFaceMode.mouthNarrow);
			break;

		//调整下巴
		case 10:
			Value = GetProgressBarValue (pSelectFaceMode.chinLong, pSelectFaceMode.chinShort);
			break;
		}
		pCurrentUISlider.value = Value;
	}

	/// <summary>
	/// Gets the progress bar value.
	/// </summary>
	/// <returns>The progress bar value.</returns>
	/// <param name="pLittleValue">P little value.</param>
	/// <param name="pBigValue">P big value.</param>
	private float GetProgressBarValue (float pLittleValue, float pBigValue)
	{
		float boundValue;

		// The first argument wins when it is nonzero, giving 0.5 - a/200, so 40 gives 0.3.
		// Otherwise the result is (b + 100)/200, so 40 gives 0.7 and 0 with 0 gives 0.5. Results
		// are clamped to 0..1.
		if (pLittleValue != 0) {
			boundValue = 0.5f - pLittleValue / 200;
		} else {
			boundValue = (pBigValue + 100) / 200;
		}

		if (boundValue > 1) {
			return 1f;
		} else if(boundValue < 0) {
			return 0f;
		}
		return boundValue;
	}

	/// <summary>
	/// Sets the color progress bar enable.
	/// </summary>
	/// <returns>The color progress bar enable.</returns>
	/// <param name="pGo">P go.</param>
	/// <param name="pStatus">P status.</param>
	private IEnumerator SetColorProgressBarEnable (GameObject pGo, bool pStatus)
	{
		while (true) {
			// This waits a frame at a time until the face controller is Playing, and enabling is
			// dropped while a suit is worn.
			if (GameFaceController.SharedController.mPlayStatus == GameFaceController.PlayStatus.Playing) {
                if (FindCurDressedStyleMeshRenderer(mData.GetCategoryName(GameDressSubCategory.Suit)) && pStatus)
                    break;
                BoxCollider[] boxColliders = pGo.GetComponentsInChildren<BoxCollider> ();
				foreach (BoxCollider item in boxColliders) {
					item.enabled = pStatus;
				}
				
				// When enabling, the tagged hair sprite gets a fixed blue. Otherwise only sprites
				// without a collider change, to white or gray.
				Color sliderColor = pStatus ? new Color (1, 1, 1, 1) : Color.gray;
				UISprite[] uiSprite = pGo.GetComponentsInChildren<UISprite> ();
				foreach (UISprite item in uiSprite) {
					if (pStatus && item.gameObject.tag == "HairSliderColor") {
						item.color = new Color (65 / 255f, 176 / 255f, 240 / 255f, 1);
					}else if (item.gameObject.GetComponent<Collider> () == null) {
						item.color = sliderColor;
					}
				}
				break;
			}
			yield return new WaitForEndOfFrame ();
		}
	}

	UnityEngine.SkinnedMeshRenderer FindCurDressedStyleMeshRenderer(string categoryName)
	{
		if (string.IsNullOrEmpty(categoryName))
		{
			return null;
		}
		foreach (var item in mDressController.mDressedSytleItemLinkedRenderers)
		{
			var renderer = item.Value;
			if (renderer != null)
			{
				var styleData = mDressController.GetDressStyleCategoryItemData(renderer.gameObject);
				// The category match ignores case and the first match wins. The result is null for
				// an empty name or when nothing matches.
				if (styleData != null && styleData.StyleItemInfo.category.Equals(categoryName, System.StringComparison.OrdinalIgnoreCase))
				{
					return renderer;
				}
			}
		}
		return null;
	}
	#endregion

	/// <summary>
	/// Play status.
	/// </summary>
	private enum PlayStatus
	{
		None = 0,
		DressPlay = 1
	}
}
