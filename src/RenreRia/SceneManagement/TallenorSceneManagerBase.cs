/*
 * Drives a scene through a per-frame state machine in Update: it waits for the main controller to
 * be ready, initializes the elements the scene owns (background, content, UI), and runs a show
 * transition for each. It then enters play, and after PlayEnd it hides and cleans those elements.
 * Three flag sets (owned, hidden, shown) are shared between Update and the transition coroutines:
 * each coroutine sets its element's bit, and Update only advances once a whole set equals the
 * owned set. The main controller must be assigned before Start. Touch gestures are subscribed only
 * during play and pass through a priority scheme: a gesture cannot start while one that outranks
 * it is active, and starting one cancels the gestures it outranks. Subclasses customise behaviour
 * by overriding the virtual hooks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using RenreRia.GlobalCommon;

namespace RenreRia.SceneManagement
{
public class TallenorSceneManagerBase : MonoBehaviour
{
	#region TallenorSceneManagerBase Member Variables
	// Main Controller Matched
	protected ITallenorSceneManagerController mMainController = null;
	
	// Self Scene Status
	protected SceneStatus mSceneStatus = SceneStatus.None;

	// Scene Elements
	[System.FlagsAttribute]
	protected enum SceneElementType : int
	{
		None		= 0,
		UI			= (1 << 0),
		Content		= (1 << 1),
		Background	= (1 << 2),
	};
	/// <summary>
	/// Owned lists the elements the scene has; hidden and shown collect the bits set by finished
	/// hide and show transitions. For example, with owned = UI|Content (3), the scene stays in
	/// SceneEnter until both show coroutines have set their bits and shown is also 3.
	/// </summary>
	protected SceneElementType mOwnedSceneElementTypes = SceneElementType.None;
	protected SceneElementType mHidedSceneElementTypes = SceneElementType.None;
	protected SceneElementType mShowedSceneElementTypes = SceneElementType.None;

	// Scene Root Objects
	protected Camera mMainCamera = null;
	/// <summary>
	/// Both roots are copied from the controller in the MainController setter and are shared with
	/// it; only their position and scale are restored on clean.
	/// </summary>
	protected Transform mContentRootTrans = null;
	protected Transform mBackgroundRootTrans = null;

	/// <summary>
	/// Instantiated under the controller's UI root by InitUI; the instance is destroyed again by
	/// CleanUI.
	/// </summary>
	public GameObject uiRootObjectPrefab = null;
	protected Transform mUiRootTrans = null;

	/// <summary>
	/// Default prefab for GenerateBackgroundUiTexture when the caller passes none.
	/// </summary>
	public GameObject sceneBackgroundObjectPrefab = null;

	// Animation Properties
	protected float mBackgroundDistance = 0.0f;
	/// <summary>
	/// These origin values are captured by RecordInitSceneInfos and written back by
	/// ResumeInitSceneInfos, so any subclass animation of the shared roots does not outlive the
	/// scene.
	/// </summary>
	protected Vector3 mContentRootOriginPos = Vector3.zero;
	protected Vector3 mContentRootOriginScale = Vector3.one;
	protected Vector3 mBackgroundRootOriginPos = Vector3.zero;
	protected Vector3 mBackgroundRootOriginScale = Vector3.one;

	// Scene Gesture Properties
	protected TallenorGestureType mValidGestureTypes = TallenorGestureType.None;
	/// <summary>
	/// Bits of the gestures currently in progress, as set by ActivateGesture and cleared by
	/// DeactivateGesture or by cancellation.
	/// </summary>
	private TallenorGestureType mActiveGestureTypes = TallenorGestureType.None;
	/// <summary>
	/// Key gesture → the gestures it outranks; a subclass fills this in InitSceneGestureMaps.
	/// </summary>
	protected Dictionary<TallenorGestureType, TallenorGestureType[]> mInferiorityGestureMaps = null;
	/// <summary>
	/// The inverse of the inferiority map: each outranked gesture → the OR of every gesture that
	/// outranks it.
	/// </summary>
	private Dictionary<TallenorGestureType, TallenorGestureType> mPriorityGestureMaps = null;
	#endregion

	#region MonoBehaviour Override
	/// <summary>
	/// Init runs once here, so MainController has to be set before the first frame.
	/// </summary>
	void Start()
	{
		Init();
	}
	
	void OnDestroy()
	{
		// Clean skips the cleanup when the scene already reached SceneEnd through the normal exit.
		Clean();
	}
	
	void Update()
	{
		// Each case waits on its own conditions. SceneInit and PlayStart each change the status
		// inside the same frame.
		switch (mSceneStatus)
		{
			case SceneStatus.None:
			{
				// In None, the scene waits on the controller's readiness flag.
				if (true == IsSceneReadyForInitialization)
				{
					mSceneStatus = SceneStatus.SceneInit;
				}
			}
			break;
			
			case SceneStatus.SceneInit:
			{
				// Init
				InitScene();

				// Transform to enter
				mSceneStatus = SceneStatus.SceneEnter;
				
				// By this point InitScene has set hidden = owned. Each owned element below has its
				// bit removed from hidden, and a show coroutine is started that will set its shown
				// bit. StartCoroutine runs the base coroutines up to their first yield at once, so
				// the base classes finish within this frame.
				mMainController.OnSceneWillEnter(this);

				if (true == ContainElementCategory(mHidedSceneElementTypes, SceneElementType.Background))
				{
					RemoveElementCategory(ref mHidedSceneElementTypes, SceneElementType.Background);
					StartCoroutine(BackgroundTransition(true));
				}
				if (true == ContainElementCategory(mHidedSceneElementTypes, SceneElementType.Content))
				{
					RemoveElementCategory(ref mHidedSceneElementTypes, SceneElementType.Content);
					StartCoroutine(ContentTransition(true));
				}
				if (true == ContainElementCategory(mHidedSceneElementTypes, SceneElementType.UI))
				{
					RemoveElementCategory(ref mHidedSceneElementTypes, SceneElementType.UI);
					StartCoroutine(UITransition(true));
				}
			}
			break;
			
			case SceneStatus.SceneEnter:
			{
				// The scene plays only after the controller allows it and every owned element has
				// finished showing.
				if (false == IsSceneReadyForPlay)
					break;

				// The whole sets are compared, so a single unfinished show transition holds the
				// scene here.
				if (mShowedSceneElementTypes != mOwnedSceneElementTypes)
					break;

				// Transform to play
				PlayStart();
				
				// PlayStart has already subscribed the gestures and set ScenePlay before the
				// controller is notified.
				mMainController.OnSceneDidEnter(this);
			}
			break;
			
			// The scene stays in this state until a subclass calls PlayEnd.
			case SceneStatus.ScenePlay:
			{
				// Polling with "Update"!
				PlayUpdate();
			}
			break;

			case SceneStatus.SceneResume:
			{
				// PlayEnd sets IsSceneResumed straight away for a retained scene; otherwise the
				// SceneResume coroutine sets it.
				if (false == IsSceneResumed)
					break;

				// Transform to exit
				mSceneStatus = SceneStatus.SceneExit;

				// Notification
				mMainController.OnSceneWillExit(this);
				
				// A retained scene keeps its background and content shown, and only the UI runs a
				// hide transition.
				if (false == IsSceneRetained)
				{
					if (true == ContainElementCategory(mShowedSceneElementTypes, SceneElementType.Background))
					{
						RemoveElementCategory(ref mShowedSceneElementTypes, SceneElementType.Background);
						StartCoroutine(BackgroundTransition(false));
					}
					if (true == ContainElementCategory(mShowedSceneElementTypes, SceneElementType.Content))
					{
						RemoveElementCategory(ref mShowedSceneElementTypes, SceneElementType.Content);
						StartCoroutine(ContentTransition(false));
					}
				}

				if (true == ContainElementCategory(mShowedSceneElementTypes, SceneElementType.UI))
				{
					RemoveElementCategory(ref mShowedSceneElementTypes, SceneElementType.UI);
					StartCoroutine(UITransition(false));
				}
			}
			break;
			
			case SceneStatus.SceneExit:
			{
				// The scene leaves only after every owned element is in the hidden set and the
				// controller allows the exit.
				if (mHidedSceneElementTypes != mOwnedSceneElementTypes)
					break;

				if (false == IsSceneReadyForExit)
					break;

				// Clean
				CleanScene();

				// Transform to exit compeleted
				mSceneStatus = SceneStatus.SceneEnd;
				
				// Notification
				mMainController.OnSceneDidExit(this);
			}
			break;
		}
	}
	#endregion

	#region Virtual Methods
	// Init Scene
	protected virtual void Init()
	{
		// Without a controller, the component logs an error, removes itself and skips all further
		// setup.
		if (null == mMainController)
		{
			Debug.LogError(GetType() + "(" + name + ")->Init: I need a Main Controller!!");
			Destroy(this);
			return;
		}

		// Subclasses declare their owned elements by overriding this; the base version leaves all
		// three sets at None.
		InitSceneElementTypes();

		// The gesture maps are built once per component here, not on each InitScene.
		InitSceneGestures();

		// Background Init
		if (true == ContainElementCategory(mOwnedSceneElementTypes, SceneElementType.Background))
		{
			// This needs mMainCamera and mContentRootTrans, which the MainController setter
			// provides.
			InitBackgroundDistance();
		}
	}

	// Clean Scene
	protected virtual void Clean()
	{
		// Forcing IsSceneRetained to false makes CleanScene also clean content and background when
		// the object is destroyed mid-lifecycle.
		if (SceneStatus.SceneEnd != mSceneStatus)
		{
			IsSceneRetained = false;
			CleanScene();
		}
	}
	#endregion

	#region Interface Methods
	/// <summary>
	/// The setter only copies camera and roots when the value is non-null; assigning null keeps the
	/// previously copied roots.
	/// </summary>
	public virtual ITallenorSceneManagerController MainController
	{
		set
		{
			mMainController = value;
			if (null != mMainController)
			{
				mMainCamera = mMainController.SceneMainCamera;
				mContentRootTrans = mMainController.SceneContentRootTrans;
				mBackgroundRootTrans = mMainController.SceneBackgroundRootTrans;
			}
		}
	}
	#endregion

	#region Scene Init
	protected virtual void InitSceneElementTypes()
	{
		mOwnedSceneElementTypes = SceneElementType.None;
		mHidedSceneElementTypes = SceneElementType.None;
		mShowedSceneElementTypes = SceneElementType.None;
	}

	protected bool ContainElementCategory(SceneElementType pTypes, SceneElementType pSpecialCategory)
	{
		// True only when every bit of the category is present; a category of None is therefore
		// always contained.
		return ((pTypes & pSpecialCategory) == pSpecialCategory);
	}

	protected void RemoveElementCategory(ref SceneElementType pTypes, SceneElementType pSpecialCategory)
	{
		// Clears the category's bits and leaves the rest untouched.
		pTypes &= ~pSpecialCategory;
	}

	protected virtual bool IsSceneReadyForInitialization
	{
		get
		{
			return mMainController.IsReadyForSceneInit;
		}
	}
	
	protected void InitScene()
	{
		// The root transforms are recorded before any element init can move them.
		RecordInitSceneInfos();

		// Init ordered Elements
		// Background
		if (false == IsSceneRetained && ContainElementCategory(mOwnedSceneElementTypes, SceneElementType.Background))
		{
			InitBackground();
		}

		// Content
		if (false == IsSceneRetained && ContainElementCategory(mOwnedSceneElementTypes, SceneElementType.Content))
		{
			InitContent();
		}

		// UI
		if (true == ContainElementCategory(mOwnedSceneElementTypes, SceneElementType.UI))
		{
			InitUI();
		}

		// With nothing owned, shown and owned are both None, so the SceneEnter check passes as
		// soon as the controller is ready.
		if (SceneElementType.None == mOwnedSceneElementTypes)
		{
			Debug.LogWarning(GetType() + "(" + name + ")->InitScene: NOTHING scene elements is initialized!!");
		}

		// This runs after InitUI, so mUiRootTrans already exists when the base version applies the
		// sound setting.
		ProcessWhenSceneInited();

		// Init Activated Scene Elements
		mShowedSceneElementTypes = SceneElementType.None;
		// All owned elements start out hidden; the SceneInit case in Update then moves each one
		// into shown through its transition.
		mHidedSceneElementTypes = mOwnedSceneElementTypes;
	}

	protected virtual void ProcessWhenSceneInited()
	{
		SwitchSceneSound(mMainController.MusicIsOn);
	}
	#endregion

	#region Scene Clean
	protected virtual bool IsSceneReadyForExit
	{
		get
		{
			return mMainController.IsReadyForSceneExit;
		}
	}
	
	/// <summary>
	/// Elements are cleaned in the reverse order of init. The base Clean methods each remove their
	/// element's bit from the owned set.
	/// </summary>
	protected void CleanScene()
	{
		// Clean ordered Elements
		// UI
		if (true == ContainElementCategory(mOwnedSceneElementTypes, SceneElementType.UI))
		{
			CleanUI();
		}

		// Scene Element shoud not be cleaned if the scene is retained.
		if (false == IsSceneRetained)
		{
			// Content
			if (true == ContainElementCategory(mOwnedSceneElementTypes, SceneElementType.Content))
			{
				CleanContent();
			}
			
			// Background
			if (true == ContainElementCategory(mOwnedSceneElementTypes, SceneElementType.Background))
			{
				CleanBackground();
			}
			
		}

		// Restores the positions and scales recorded in InitScene.
		ResumeInitSceneInfos();
	}
	#endregion

	#region Scene Update
	protected virtual void PlayStart()
	{
		// Transform
		RegisterTouchEvents();

		mSceneStatus = SceneStatus.ScenePlay;
	}
	
	protected virtual void PlayUpdate()
	{
	}
	
	/// <summary>
	/// A subclass calls this to finish play. A retained scene counts as resumed at once; otherwise
	/// SceneResume decides when.
	/// </summary>
	protected virtual void PlayEnd()
	{
		// Transform
		UnregisterTouchEvents();

		mSceneStatus = SceneStatus.SceneResume;
		IsSceneResumed = IsSceneRetained;
		if (false == IsSceneResumed)
		{
			StartCoroutine(SceneResume());
		}
	}
	#endregion

	#region Scene Info
	protected virtual void RecordInitSceneInfos()
	{
		if (null != mContentRootTrans)
		{
			mContentRootOriginPos = mContentRootTrans.localPosition;
			mContentRootOriginScale = mContentRootTrans.localScale;
		}
		
		if (null != mBackgroundRootTrans)
		{
			mBackgroundRootOriginPos = mBackgroundRootTrans.localPosition;
			mBackgroundRootOriginScale = mBackgroundRootTrans.localScale;
		}
	}

	protected virtual void ResumeInitSceneInfos()
	{
		if (null != mContentRootTrans)
		{
			mContentRootTrans.localPosition = mContentRootOriginPos;
			mContentRootTrans.localScale = mContentRootOriginScale;
		}
		
		if (null != mBackgroundRootTrans)
		{
			mBackgroundRootTrans.localPosition = mBackgroundRootOriginPos;
			mBackgroundRootTrans.localScale = mBackgroundRootOriginScale;
		}
	}

	/// <summary>
	/// Update relies on this order: the scene moves forward one state at a time from None to
	/// SceneEnd.
	/// </summary>
	protected enum SceneStatus : int
	{
		None = 0,
		SceneInit,
		SceneEnter,
		ScenePlay,
		SceneResume,
		SceneExit,
		SceneEnd,
	}
	#endregion

	#region Scene Retained
	/// <summary>
	/// When true, content and background are neither initialized, hidden nor cleaned, and a
	/// retained scene is marked resumed at once.
	/// </summary>
	public bool IsSceneRetained { get; set; }
	protected virtual bool IsSceneReadyForPlay
	{
		get
		{
			return mMainController.IsReadyForScenePlay;
		}
	}

	public bool IsSceneResumed { get; protected set; }
	/// <summary>
	/// The base version completes immediately. An override can spread work over frames, and must
	/// set IsSceneResumed to true at the end or the scene stays in SceneResume.
	/// </summary>
	protected virtual IEnumerator SceneResume()
	{
		// Resume Init
		IsSceneResumed = true;
		yield return null;
	}
	#endregion

	#region UI Transition
	protected virtual void InitUI()
	{
		if (null != uiRootObjectPrefab && true == ContainElementCategory(mOwnedSceneElementTypes, SceneElementType.UI))
		{
			// The instance is kept so CleanUI can destroy it; if instantiation fails, mUiRootTrans
			// stays null and only a warning is logged.
			GameObject tUiRootInstance = mMainController.SceneUIRootTrans.gameObject.AddChild(uiRootObjectPrefab);
			if (null != tUiRootInstance)
			{
				mUiRootTrans = tUiRootInstance.transform;
			}
			else
			{
				Debug.LogWarning(GetType() + "->InitUI: instance ui root failed!");
			}
		}
	}
	
	protected virtual void CleanUI()
	{
		// Destroys the UI instance and drops the UI bit from the owned set.
		if (null != mUiRootTrans)
		{
			Destroy(mUiRootTrans.gameObject);
			mUiRootTrans = null;
		}
		RemoveElementCategory(ref mOwnedSceneElementTypes, SceneElementType.UI);
	}
	
	/// <summary>
	/// An override can animate first, but it must set the bit as its last step, because Update
	/// waits on that bit before moving on. This applies to all three transition coroutines.
	/// </summary>
	protected virtual IEnumerator UITransition(bool pShow)
	{
		if (true == pShow)
		{
			mShowedSceneElementTypes |= SceneElementType.UI;
		}
		else
		{
			mHidedSceneElementTypes |= SceneElementType.UI;
		}

		yield return null;
	}
	#endregion

	#region Content Transition
	/// <summary>
	/// This is an empty hook; the content itself lives under the controller's shared content root.
	/// </summary>
	protected virtual void InitContent()
	{
	}
	
	protected virtual void CleanContent()
	{
		RemoveElementCategory(ref mOwnedSceneElementTypes, SceneElementType.Content);
	}
	
	protected virtual IEnumerator ContentTransition(bool pShow)
	{
		if (true == pShow)
		{
			mShowedSceneElementTypes |= SceneElementType.Content;
		}
		else
		{
			mHidedSceneElementTypes |= SceneElementType.Content;
		}

		yield return null;
	}
	#endregion

	#region Background Transition
	protected virtual void InitBackground()
	{
		// This assumes the background root has a Collider component. Cleaning disables that
		// collider again.
		GlobalCommon.TallenorGlobalDefs.AdjustTransformToFillCameraViewArea(mBackgroundRootTrans, mMainCamera, mBackgroundDistance, 0.5f);
		mBackgroundRootTrans.GetComponent<Collider>().enabled = true;
	}
	
	protected virtual void CleanBackground()
	{
		if (null != mBackgroundRootTrans)
		{
			// The null check lets cleaning run even when no background root was provided.
			mBackgroundRootTrans.GetComponent<Collider>().enabled = false;
		}

		RemoveElementCategory(ref mOwnedSceneElementTypes, SceneElementType.Background);
	}
	
	protected virtual IEnumerator BackgroundTransition(bool pShow)
	{
		if (true == pShow)
		{
			mShowedSceneElementTypes |= SceneElementType.Background;
		}
		else
		{
			mHidedSceneElementTypes |= SceneElementType.Background;
		}

		yield return null;
	}

	protected virtual void InitBackgroundDistance()
	{
		// pixelWidth and pixelHeight are ints, so the division truncates; for example, a width of
		// 1081 gives 540.
		Vector3 tScreenOriginPos = new Vector3(mMainCamera.pixelWidth / 2, mMainCamera.pixelHeight / 2, 0.0f);
		Ray tDefaultScreenRay = mMainCamera.ScreenPointToRay(tScreenOriginPos);
		// Solves for the distance along the screen-centre ray at which z reaches the content root,
		// then doubles it. For example, a ray origin at z=-10 with direction z=1 and the content
		// root at z=0 gives 10 × 2 = 20.
		mBackgroundDistance = ((mContentRootTrans.position.z - tDefaultScreenRay.origin.z) / tDefaultScreenRay.direction.z) * 2.0f;
	}

	protected UITexture GenerateBackgroundUiTexture(Vector3 pScale, int pDepth = 0, GameObject pPrefab = null, string pTextureResName = null)
	{
		// A prefab passed as an argument takes precedence over sceneBackgroundObjectPrefab.
		GameObject tPrefabObject = pPrefab ?? sceneBackgroundObjectPrefab;
		if (null == tPrefabObject)
		{
			return null;
		}

		GameObject tBackgroundObject = mBackgroundRootTrans.gameObject.AddChild(tPrefabObject);
		// Unity's bool conversion treats a null or destroyed object as false. The method returns
		// null on any failed step.
		if (false == tBackgroundObject)
		{
			return null;
		}

		tBackgroundObject.transform.localScale = pScale;
		UITexture tBackgroundCom = tBackgroundObject.GetComponent<UITexture>();
		if (false == tBackgroundCom)
		{
			return null;
		}

		tBackgroundCom.mainTexture = null;

		tBackgroundCom.depth = pDepth;

		// The size is set to 2×2 before any texture is assigned. No texture is loaded when the
		// name is null or empty.
		tBackgroundCom.width = 2;
		tBackgroundCom.height = 2;
		if (false == string.IsNullOrEmpty(pTextureResName))
		{
			Texture tBackgroundTexture = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture>(pTextureResName);
			if (null != tBackgroundTexture)
			{
				tBackgroundCom.mainTexture = tBackgroundTexture;
				
				GlobalCommon.TallenorGlobalDefs.NormalizeUITextureUVRect(tBackgroundCom);
			}
		}

		return tBackgroundCom;
	}

	#endregion

	#region Scene Touch
	private void InitSceneGestures()
	{
		InitSceneGestureTypes();
		InitSceneGestureMaps();

		// Inverts the inferiority map. For example, Pinch→[Drag,Tap] and Drag→[Tap] give
		// Drag→Pinch and Tap→Pinch|Drag.
		mPriorityGestureMaps = new Dictionary<TallenorGestureType, TallenorGestureType>();
		foreach (var tInferiorityGestureKvp in mInferiorityGestureMaps)
		{
			TallenorGestureType tPriorityGestureType = tInferiorityGestureKvp.Key;
			TallenorGestureType[] tInferiorityGestureTypes = tInferiorityGestureKvp.Value;
			if (null == tInferiorityGestureTypes)
				continue;
			
			foreach (TallenorGestureType tInferiorityGestureType in tInferiorityGestureTypes)
			{
				TallenorGestureType tPriorityGestureTypes = TallenorGestureType.None;
				// Priority bits are ORed, so every gesture that outranks the same inferior one is
				// accumulated.
				if (true == mPriorityGestureMaps.ContainsKey(tInferiorityGestureType))
				{
					tPriorityGestureTypes = mPriorityGestureMaps[tInferiorityGestureType];
				}
				else
				{
					mPriorityGestureMaps.Add(tInferiorityGestureType, tPriorityGestureTypes);
				}
				mPriorityGestureMaps[tInferiorityGestureType] = tPriorityGestureTypes | tPriorityGestureType;
			}
		}
	}

	protected virtual void InitSceneGestureTypes()
	{
		mValidGestureTypes = TallenorGestureType.None;
	}

	protected virtual void InitSceneGestureMaps()
	{
		// An override must leave this dictionary non-null, because InitSceneGestures iterates it
		// directly.
		mInferiorityGestureMaps = new Dictionary<TallenorGestureType, TallenorGestureType[]>();
	}

	private bool ActivateGesture(TallenorGestureType pGestureType)
	{
		// The gesture is refused while any gesture that outranks it is active; otherwise its bit
		// is set and the active gestures it outranks are cancelled.
		if (true == HasActivedPriorityGestures(pGestureType))
		{
			return false;
		}

		mActiveGestureTypes |= pGestureType;
		CancelMappedInferiorityGestures(pGestureType);

		return true;
	}

	private void DeactivateGesture(TallenorGestureType pGestureType)
	{
		mActiveGestureTypes &= (~pGestureType);
	}

	protected bool IsGestureActive(TallenorGestureType pGestureType)
	{
		// Like ContainElementCategory, this returns true for None.
		return ((mActiveGestureTypes & pGestureType) == pGestureType);
	}

	private bool HasActivedPriorityGestures(TallenorGestureType pGestureType)
	{
		if (false == mPriorityGestureMaps.ContainsKey(pGestureType))
		{
			return false;
		}
		
		TallenorGestureType tPriorityGestureTypes = mPriorityGestureMaps[pGestureType];
		// True when any outranking gesture's bit overlaps the active set.
		return !((tPriorityGestureTypes & mActiveGestureTypes) == 0);
	}

	private void CancelMappedInferiorityGestures(TallenorGestureType pGestureType)
	{
		if (false == mInferiorityGestureMaps.ContainsKey(pGestureType))
		{
			return;
		}

		TallenorGestureType[] tInferiorityGestureTypes = mInferiorityGestureMaps[pGestureType];
		if (null == tInferiorityGestureTypes)
		{
			return;
		}

		// Cancellation recurses, so cancelling an outranked gesture also cancels any active
		// gestures that it outranks in turn.
		foreach (TallenorGestureType tInferiorityGesture in tInferiorityGestureTypes)
		{
			if ((mActiveGestureTypes & tInferiorityGesture) == tInferiorityGesture)
			{
				mActiveGestureTypes &= ~tInferiorityGesture;
				CancelMappedInferiorityGestures(tInferiorityGesture);
			}
		}
	}
	#endregion

	#region Scene Touch
	private void RegisterTouchEvents()
	{
		if ((mValidGestureTypes & TallenorGestureType.Tap) == TallenorGestureType.Tap)
		{
			mMainController.GestureTapRecognizer.OnGesture += OnSceneTap;
		}

		if ((mValidGestureTypes & TallenorGestureType.Drag) == TallenorGestureType.Drag)
		{
			mMainController.GestureDragRecognizer.OnGesture += OnSceneDrag;
		}

		if ((mValidGestureTypes & TallenorGestureType.Pinch) == TallenorGestureType.Pinch)
		{
			mMainController.GesturePinchRecognizer.OnGesture += OnScenePinch;
		}

		if ((mValidGestureTypes & TallenorGestureType.Swipe) == TallenorGestureType.Swipe)
		{
			mMainController.GestureSwipeRecognizer.OnGesture += OnSceneSwipe;
		}

		if ((mValidGestureTypes & TallenorGestureType.TwoFingerDrag) == TallenorGestureType.TwoFingerDrag)
		{
			mMainController.GestureTwoFingerDragRecognizer.OnGesture += OnSceneTwoFingerDrag;
		}

		if ((mValidGestureTypes & TallenorGestureType.Down) == TallenorGestureType.Down)
		{
			mMainController.GestureFingerDownRecognizer.OnFingerDown += OnScenePress;
		}

		if ((mValidGestureTypes & TallenorGestureType.Up) == TallenorGestureType.Up)
		{
			mMainController.GestureFingerUpRecognizer.OnFingerUp += OnSceneUp;
		}
	}

	private void UnregisterTouchEvents()
	{
		if ((mValidGestureTypes & TallenorGestureType.Tap) == TallenorGestureType.Tap)
		{
			mMainController.GestureTapRecognizer.OnGesture -= OnSceneTap;
		}
		
		if ((mValidGestureTypes & TallenorGestureType.Drag) == TallenorGestureType.Drag)
		{
			mMainController.GestureDragRecognizer.OnGesture -= OnSceneDrag;
		}

		if ((mValidGestureTypes & TallenorGestureType.Pinch) == TallenorGestureType.Pinch)
		{
			mMainController.GesturePinchRecognizer.OnGesture -= OnScenePinch;
		}
		
		if ((mValidGestureTypes & TallenorGestureType.Swipe) == TallenorGestureType.Swipe)
		{
			mMainController.GestureSwipeRecognizer.OnGesture -= OnSceneSwipe;
		}

		if ((mValidGestureTypes & TallenorGestureType.TwoFingerDrag) == TallenorGestureType.TwoFingerDrag)
		{
			mMainController.GestureTwoFingerDragRecognizer.OnGesture -= OnSceneTwoFingerDrag;
		}

		if ((mValidGestureTypes & TallenorGestureType.Down) == TallenorGestureType.Down)
		{
			mMainController.GestureFingerDownRecognizer.OnFingerDown -= OnScenePress;
		}

		if ((mValidGestureTypes & TallenorGestureType.Up) == TallenorGestureType.Up)
		{
			mMainController.GestureFingerUpRecognizer.OnFingerUp -= OnSceneUp;
		}
	}
	
	/// <summary>
	/// Scene touches are ignored while UICamera.lastHit has a collider.
	/// </summary>
	protected virtual bool AllowSceneTouch
	{
		get
		{
			return (null == UICamera.lastHit.collider);
		}
	}

	/// <summary>
	/// Tap and swipe are instantaneous: they are activated, processed and deactivated within one
	/// callback, so they block lower gestures only during that call.
	/// </summary>
	private void OnSceneTap(TapGesture pTapGesture)
	{
		if (false == AllowSceneTouch)
			return;

		if (false == ActivateGesture(TallenorGestureType.Tap))
			return;

		ProcessSceneTap(pTapGesture);
		DeactivateGesture(TallenorGestureType.Tap);
	}

	/// <summary>
	/// Press and up events skip the priority scheme and go straight to their hooks.
	/// </summary>
	private void OnScenePress(FingerDownEvent pDownEvent)
	{
		if (false == AllowSceneTouch)
			return;

		ProcessScenePress(pDownEvent);
	}

	private void OnSceneUp(FingerUpEvent pUpEvent)
	{
		if (false == AllowSceneTouch)
			return;

		ProcessSceneUp(pUpEvent);
	}

	private void ProcessSceneTap(TapGesture pTapGesture)
	{
		// The AfterBase hook runs first; when it returns true, the BeforeBase hook is skipped.
		if (true == ProcessSceneTapAfterBase(pTapGesture))
		{
			return;
		}

		ProcessSceneTapBeforeBase(pTapGesture);
	}
	
	protected virtual bool ProcessSceneTapAfterBase(TapGesture pTapGesture)
	{
		return false;
	}
	
	protected virtual bool ProcessSceneTapBeforeBase(TapGesture pTapGesture)
	{
		return true;
	}

	protected virtual bool ProcessScenePress(FingerDownEvent pDownEvent)
	{
		return false;
	}

	protected virtual bool ProcessSceneUp(FingerUpEvent pUpEvent)
	{
		return false;
	}
	
	private void OnSceneDrag(DragGesture pDragGesture)
	{
		// Only the Started phase checks the screen bounds, AllowSceneTouch and priority. Updated
		// and Ended are processed only while the drag is still active, so a refused or cancelled
		// drag drops its remaining phases, and Ended is not delivered after a cancellation.
		switch(pDragGesture.Phase)
		{
			case ContinuousGesturePhase.Started:
			{
				Rect tCameraRect = new Rect(0, 0, Screen.width, Screen.height);
				if (false == tCameraRect.Contains(pDragGesture.Position))
					return;

				if (false == AllowSceneTouch)
					break;
				
				if (false == ActivateGesture(TallenorGestureType.Drag))
					break;

				ProcessSceneDrag(pDragGesture);
			}
			break;
			
			case ContinuousGesturePhase.Updated:
			{
				if (false == IsGestureActive(TallenorGestureType.Drag))
					break;

				ProcessSceneDrag(pDragGesture);
			}
			break;
			
			case ContinuousGesturePhase.Ended:
			{
				if (false == IsGestureActive(TallenorGestureType.Drag))
					break;

				ProcessSceneDrag(pDragGesture);
				DeactivateGesture(TallenorGestureType.Drag);
			}
			break;
		}
	}

	private void ProcessSceneDrag(DragGesture pDragGesture)
	{
		if (true == ProcessSceneDragAfterBase(pDragGesture))
		{
			return;
		}
		
		ProcessSceneDragBeforeBase(pDragGesture);
	}
	
	protected virtual bool ProcessSceneDragAfterBase(DragGesture pDragGesture)
	{
		return false;
	}
	
	protected virtual bool ProcessSceneDragBeforeBase(DragGesture pDragGesture)
	{
		return true;
	}
	
	private void OnSceneTwoFingerDrag(DragGesture pDragGesture)
	{
		// Follows the same phase rules as OnSceneDrag, tracked under the TwoFingerDrag bit.
		switch(pDragGesture.Phase)
		{
			case ContinuousGesturePhase.Started:
			{
				Rect tCameraRect = new Rect(0, 0, Screen.width, Screen.height);
				if (false == tCameraRect.Contains(pDragGesture.Position))
					return;

				if (false == AllowSceneTouch)
					break;
				
				if (false == ActivateGesture(TallenorGestureType.TwoFingerDrag))
					break;

				ProcessSceneTwoFingerDrag(pDragGesture);
			}
			break;
			
			case ContinuousGesturePhase.Updated:
			{
				if (false == IsGestureActive(TallenorGestureType.TwoFingerDrag))
					break;

				ProcessSceneTwoFingerDrag(pDragGesture);
			}
			break;
			
			case ContinuousGesturePhase.Ended:
			{
				if (false == IsGestureActive(TallenorGestureType.TwoFingerDrag))
					break;

				ProcessSceneTwoFingerDrag(pDragGesture);
				DeactivateGesture(TallenorGestureType.TwoFingerDrag);
			}
			break;
		}
	}
	
	private void ProcessSceneTwoFingerDrag(DragGesture pDragGesture)
	{
		if (true == ProcessSceneTwoFingerDragAfterBase(pDragGesture))
		{
			return;
		}
		
		ProcessSceneTwoFingerDragBeforeBase(pDragGesture);
	}
	
	protected virtual bool ProcessSceneTwoFingerDragAfterBase(DragGesture pDragGesture)
	{
		return false;
	}
	
	protected virtual bool ProcessSceneTwoFingerDragBeforeBase(DragGesture pDragGesture)
	{
		return true;
	}

	private void OnScenePinch(PinchGesture pPinchGesture)
	{
		// Follows the same phase rules as OnSceneDrag, tracked under the Pinch bit.
		switch(pPinchGesture.Phase)
		{
			case ContinuousGesturePhase.Started:
			{
				Rect tCameraRect = new Rect(0, 0, Screen.width, Screen.height);
				if (false == tCameraRect.Contains(pPinchGesture.Position))
					return;

				if (false == AllowSceneTouch)
					break;
				
				if (false == ActivateGesture(TallenorGestureType.Pinch))
					break;

				ProcessScenePinch(pPinchGesture);
			}
			break;
			
			case ContinuousGesturePhase.Updated:
			{
				if (false == IsGestureActive(TallenorGestureType.Pinch))
					break;

				ProcessScenePinch(pPinchGesture);
			}
			break;
			
			case ContinuousGesturePhase.Ended:
			{
				if (false == IsGestureActive(TallenorGestureType.Pinch))
					break;

				ProcessScenePinch(pPinchGesture);
				DeactivateGesture(TallenorGestureType.Pinch);
			}
			break;
		}
	}
	
	private void ProcessScenePinch(PinchGesture pPinchGesture)
	{
		if (true == ProcessScenePinchAfterBase(pPinchGesture))
		{
			return;
		}
		
		ProcessScenePinchBeforeBase(pPinchGesture);
	}
	
	protected virtual bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture)
	{
		return false;
	}
	
	protected virtual bool ProcessScenePinchBeforeBase(PinchGesture pPinchGesture)
	{
		return true;
	}

	private void OnSceneSwipe(SwipeGesture pSwipeGesture)
	{
		// Handled like a tap: activated, processed and deactivated in a single callback.
		if (false == AllowSceneTouch)
			return;

		if (false == ActivateGesture(TallenorGestureType.Swipe))
			return;

		ProcessSceneSwipe(pSwipeGesture);
		DeactivateGesture(TallenorGestureType.Swipe);
	}
	
	private void ProcessSceneSwipe(SwipeGesture pSwipeGesture)
	{
		if (true == ProcessSceneSwipeAfterBase(pSwipeGesture))
		{
			return;
		}
		
		ProcessSceneSwipeBeforeBase(pSwipeGesture);
	}
	
	protected virtual bool ProcessSceneSwipeAfterBase(SwipeGesture pSwipeGesture)
	{
		return false;
	}
	
	protected virtual bool ProcessSceneSwipeBeforeBase(SwipeGesture pSwipeGesture)
	{
		return true;
	}
	#endregion

	#region BackEvent
	public virtual bool ProcessBackEvent()
	{
		// The base version reports the back event as not handled.
		return false;
	}
	#endregion

	#region Music Switch
	public virtual void SwitchSceneSound(bool pEnabled)
	{
		if (null != mUiRootTrans)
		{
			// The true argument includes inactive children, so sounds on hidden UI are switched as
			// well.
			UIPlaySound[] tPlaySounds = mUiRootTrans.GetComponentsInChildren<UIPlaySound>(true);
			if (null != tPlaySounds)
			{
				foreach (UIPlaySound tPlaySound in tPlaySounds)
				{
					tPlaySound.enabled = pEnabled;
				}
			}
		}
	}
	#endregion
}
}
