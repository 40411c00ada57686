/*
 * Manages the photo scene backdrop in two forms: a horizontally scrolling strip of image
 * backgrounds, and a live webcam feed. The image strip is a short list of reusable UITexture
 * widgets, one centre slot plus preloaded neighbours, laid over a circular list of background
 * assets. MoveImagBackground recycles a widget that scrolls past either edge to the other end and
 * gives it the next or previous asset in the ring. Drag, swipe and SelectNextImage feed a shared
 * scroll offset and target, which the AutoAlignImageBackground coroutine eases out and passes to
 * MoveImagBackground. The camera side builds one UITexture for the feed, and SwitchCamera flips it
 * about the x axis while PrepareNextWebCamTexture starts the other device.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;

/// <summary>
/// 说明：相片背景控制器
/// </summary>
class GamePhotoSceneBgController : MonoBehaviour {
	////////////////////////////////////	Field Definitions ////////////////////////////////////
	//Background Mode
	public enum BackgroundMode {
		Non = 0,
		ImageMode,
		CameraMode,
		ModeSwitch,
	}
	
	/// <summary>
	/// Changed only through CurrBackgroundMode; nothing in this class reads it to choose behaviour.
	/// </summary>
	private BackgroundMode mBackgroundMode = BackgroundMode.Non;
	
	//Background Objects
	public GameObject sceneBackgroundObjectPrefab;
	public Transform mBackgroundRootTrans;
	
	//Background Image Mode Members
	private LinkedList<TallenorAssetRefData> mImageBackgroundAssetDatas;
	/// <summary>
	/// On-screen image widgets, ordered left to right by x position; MoveImagBackground keeps this
	/// order while rotating nodes between the ends.
	/// </summary>
	private LinkedList<SceneImageBackground> mShowedImageBackgrounds;
	/// <summary>
	/// Node in mShowedImageBackgrounds for the widget counted as the current image; it moves one
	/// step each time a widget is recycled.
	/// </summary>
	private LinkedListNode<SceneImageBackground> mCurrImageBackgroundNode;
	private Transform mCurrImageBackgroundTrans;
	/// <summary>
	/// Horizontal distance between neighbouring widgets, and the length of one scroll step.
	/// </summary>
	private float mImageBackgroundSpacingX;
	/// <summary>
	/// A widget whose x goes below this, or above the last limit, is moved to the other end of the
	/// strip.
	/// </summary>
	private float mFirstImageBackgroundLimitPosX;
	private float mLastImageBackgroundLimitPosX;
	
	/// <summary>
	/// Widgets preloaded on each side of the current one; InitFirstImageBackground clamps negative
	/// values to 0.
	/// </summary>
	public int imageBackgroundPreloadedMaxCountPreSide = 1;
	
	//Background Camera Mode Members
	public Shader backCameraShader;
	public Shader frontCameraShader;
	
	/// <summary>
	/// Feed shown now and feed being started by PrepareNextWebCamTexture; SwitchCamera moves the
	/// second into the first.
	/// </summary>
	private WebCamTexture mCurrWebCamTexture;
	private WebCamTexture mNextWebCamTexture;
	
	/// <summary>
	/// Set false when PrepareNextWebCamTexture starts and true when it ends, whether or not a
	/// texture was made; SwitchCamera polls it.
	/// </summary>
	private bool mNextWebCameraTextureIsReady;
	
	/// <summary>
	/// Which device the shown feed comes from; SwitchCamera prepares the opposite one and then
	/// inverts this.
	/// </summary>
	private bool mCurrIsForeCamera;
	private ScreenOrientation mCurrScreenOrientation;
	
	/// <summary>
	/// True for the whole run of SwitchCamera, including runs where no switch is possible.
	/// </summary>
	private bool mCameraIsSwitching;
	
	private UITexture mCameraBackground;
	private Transform mCameraBackgroundTrans;
	
	//Shared Animator Clips
	private float mImageBackgroundScrollTotalTime;
	
	/// <summary>
	/// Scrolled distance is the strip's offset still to be eased out, and target is where it should
	/// end; AutoAlignImageBackground zeroes all four scroll fields when it finishes.
	/// </summary>
	private float mImageBackgroundScrolledTime;
	private float mImageBackgroundScrollTargetDistance;
	private float mImageBackgroundScrolledDistance;
	/// <summary>
	/// True while AutoAlignImageBackground runs; blocks a second run and makes SwitchAlbumImage
	/// wait.
	/// </summary>
	private bool mImageBackgroundIsMoving;
	
	//Shared Gestures
	private bool mAllowAutoAlignMove = true;
	/// <summary>
	/// Cleared when a drag crosses half a step, so the swipe that ends that drag does not add a
	/// second step.
	/// </summary>
	private bool mGestureCanSwipe = true;

	//Switch Background
	public AudioClip switchBackgroundAudio;

	////////////////////////////////////	Album Photo Members ////////////////////////////////////
	private bool mAlbumPictureIsProcessing = false;
	/// <summary>
	/// Album texture waiting to be inserted; only the newest value set before SwitchAlbumImage
	/// reads it is used.
	/// </summary>
	private TallenorTextureRefData mAlbumTextureData = null;
	private bool mIsSwitchingAlbumTexture = false;
	
	////////////////////////////////////	Background Functions ////////////////////////////////////
	public void InitFirstImageBackground() {
		Dictionary<string, TallenorAssetBundleAssetRefData<Texture2D>> backgroundBundleDatas = TallenorDressAssetManager.SharedManager.BackgroundBundleDatas;
		string[] priorityBackgoundNames = TallenorDressController.SharedController.DressPriorityBackgroundNames;
		string initialBackgroundKey = null;
		int selectedCnt = 0;
		
		// With priority names, one is picked at random; otherwise a random index is counted down
		// over the dictionary's enumeration order.
		if (priorityBackgoundNames != null && priorityBackgoundNames.Length > 0) {
			initialBackgroundKey = priorityBackgoundNames[Random.Range(0, priorityBackgoundNames.Length)];
		}
		if (initialBackgroundKey == null) {
			selectedCnt = Random.Range(0, backgroundBundleDatas.Count);
		}
		
		LinkedListNode<TallenorAssetRefData> selectedImageAssetDataNode = null;
		
		/////////////////// Process Asset Data //////////////////////////
		mImageBackgroundAssetDatas = new LinkedList<TallenorAssetRefData>();
		foreach (KeyValuePair<string, TallenorAssetBundleAssetRefData<Texture2D>> item in backgroundBundleDatas) {
			LinkedListNode<TallenorAssetRefData> newLinkedAssetDataNode = new LinkedListNode<TallenorAssetRefData>(item.Value);
			mImageBackgroundAssetDatas.AddLast(newLinkedAssetDataNode);
			
			// If the priority name matches no key, no node is selected here.
			if (initialBackgroundKey != null) {
				if (item.Key == initialBackgroundKey) {
					selectedImageAssetDataNode = newLinkedAssetDataNode;
				}
			} else {
				// Example: Count 5 and selectedCnt 2 selects the third entry, where the counter
				// has reached 0.
				if (selectedCnt == 0) {
					selectedImageAssetDataNode = newLinkedAssetDataNode;
				}
				selectedCnt--;
			}
		}
		
		/////////////////// Initilize Background Image //////////////////////////
		SceneImageBackground firstBackground = GenerateImageBackground(sceneBackgroundObjectPrefab, selectedImageAssetDataNode, 0, true);
		// The current widget gets depth 0 and preloaded neighbours -1, so it is drawn above them.
		mCurrImageBackgroundNode = new LinkedListNode<SceneImageBackground>(firstBackground);
		mShowedImageBackgrounds = new LinkedList<SceneImageBackground>();
		mShowedImageBackgrounds.AddLast(mCurrImageBackgroundNode);
		mCurrImageBackgroundTrans = firstBackground.UiBackground.transform;
		// Kept hidden until InitPreloadedImageBackground builds the neighbours and shows it.
		mCurrImageBackgroundTrans.gameObject.SetActive(false);
		
		/////////////////// Initilize constant variables //////////////////////////
		if (imageBackgroundPreloadedMaxCountPreSide < 0) {
			imageBackgroundPreloadedMaxCountPreSide = 0;
		}
		
		// Same value as the 2-unit width and height set in GenerateBackgroundUITexture.
		mImageBackgroundSpacingX = 2.0f;
	}
	
	/// <summary>
	/// Requires InitFirstImageBackground first; builds neighbours outward from the current widget
	/// and sets the wrap limits around its position.
	/// </summary>
	public void InitPreloadedImageBackground() {
		/////////////////// Initilize Previous Image Backgrounds //////////////////////////
		TallenorGlobalDefs.NormalizeUITextureUVRect(mCurrImageBackgroundNode.Value.UiBackground, true);
		mCurrImageBackgroundTrans.gameObject.SetActive(true);
		Vector3 assetRefPos = mCurrImageBackgroundTrans.localPosition;
		// Limits sit one step beyond the outermost preloaded widget, pulled in by 0.0005. Example:
		// current at x 0, spacing 2, one per side gives limits -3.9995 and 3.9995, so a widget
		// that slides to exactly -4 counts as past the edge despite float error.
		mFirstImageBackgroundLimitPosX = assetRefPos.x - mImageBackgroundSpacingX * (imageBackgroundPreloadedMaxCountPreSide + 1) + 0.0005f;
		mLastImageBackgroundLimitPosX = assetRefPos.x + mImageBackgroundSpacingX * (imageBackgroundPreloadedMaxCountPreSide + 1) - 0.0005f;
		
		for (int i = 0; i < imageBackgroundPreloadedMaxCountPreSide; i++) {
			// Each new left widget takes the asset before the current leftmost one, wrapping
			// around the ring.
			LinkedListNode<TallenorAssetRefData> preAssetDataNode = GetPrevImageAssetDataNode(mShowedImageBackgrounds.First.Value.LinkedAssetDataNode);
			SceneImageBackground preBackground = GenerateImageBackground(sceneBackgroundObjectPrefab, preAssetDataNode, -1, true);
			
			assetRefPos.x = assetRefPos.x - mImageBackgroundSpacingX;
			preBackground.UiBackground.transform.localPosition = assetRefPos;
			
			mShowedImageBackgrounds.AddFirst(new LinkedListNode<SceneImageBackground>(preBackground));
		}
		
		/////////////////// Initilize Next Image Backgrounds //////////////////////////
		assetRefPos = mCurrImageBackgroundTrans.localPosition;
		// Mirrors the left loop from the current position, taking the asset after the current
		// rightmost one.
		for (int i = 0; i < imageBackgroundPreloadedMaxCountPreSide; i++) {
			LinkedListNode<TallenorAssetRefData> nextAssetDataNode = GetNextImageAssetDataNode(mShowedImageBackgrounds.Last.Value.LinkedAssetDataNode);
			SceneImageBackground nextBackground = GenerateImageBackground(sceneBackgroundObjectPrefab, nextAssetDataNode, -1, true);
			
			assetRefPos.x = assetRefPos.x + mImageBackgroundSpacingX;
			nextBackground.UiBackground.transform.localPosition = assetRefPos;
			
			mShowedImageBackgrounds.AddLast(new LinkedListNode<SceneImageBackground>(nextBackground));
		}
		
		/////////////////// Initilize constant variables //////////////////////////
		mImageBackgroundScrolledTime = 0.0f;
		mImageBackgroundScrollTargetDistance = 0.0f;
		mImageBackgroundScrolledDistance = 0.0f;
	}
	
	/// <summary>
	/// Destroys every widget except the current one, which stays in the list but is hidden.
	/// </summary>
	public void CleanPreloadedImageBackground() {
		if (mShowedImageBackgrounds != null) {
			LinkedListNode<SceneImageBackground> imagebgNode = mShowedImageBackgrounds.First;
			while (imagebgNode != null) {
				// The current node is skipped, and Next is read before Remove because a removed
				// node's links are cleared.
				if (imagebgNode == mCurrImageBackgroundNode) {
					imagebgNode = imagebgNode.Next;
					continue;
				}
				
				SceneImageBackground currBackground = imagebgNode.Value;
				currBackground.CleanBackground();
				if (currBackground.UiBackground != null) {
					GameObject.Destroy(currBackground.UiBackground.gameObject);
				}
				
				LinkedListNode<SceneImageBackground> temmpImagebgNode = imagebgNode;
				imagebgNode = imagebgNode.Next;
				mShowedImageBackgrounds.Remove(temmpImagebgNode);
			}
			
			mCurrImageBackgroundTrans.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Destroys all widgets and nulls the list; MoveImagBackground then returns early.
	/// </summary>
	public void CleanImageBackground() {
		if (mShowedImageBackgrounds != null) {
			for (LinkedListNode<SceneImageBackground> imagebgNode = mShowedImageBackgrounds.First; imagebgNode != null; imagebgNode = imagebgNode.Next) {
				SceneImageBackground currBackground = imagebgNode.Value;
				currBackground.CleanBackground();
				if (currBackground.UiBackground != null) {
					GameObject.Destroy(currBackground.UiBackground.gameObject);
				}
			}
			
			mShowedImageBackgrounds.Clear();
			mShowedImageBackgrounds = null;
		}
	}
	
	/// <summary>
	/// Widget creation is done in GenerateBackgroundUITexture; the asset node is handed to
	/// SceneImageBackground.
	/// </summary>
	private SceneImageBackground GenerateImageBackground(GameObject pPrefab, LinkedListNode<TallenorAssetRefData> pAssetDataNode, int pDepth, bool pNormalizeScale) {
		UITexture newUITex = GenerateBackgroundUITexture(pPrefab, pDepth);
		return new SceneImageBackground(this, newUITex, pAssetDataNode);
	}
	
	/// <summary>
	/// Shifts every widget by the offset, then recycles widgets that went past a limit, one at a
	/// time, until both ends are within bounds.
	/// </summary>
	private void MoveImagBackground(Vector3 pDeltaPos) {
		if (mShowedImageBackgrounds == null) {
			return;
		}
		
		for (LinkedListNode<SceneImageBackground> imagebgNode = mShowedImageBackgrounds.First; imagebgNode != null; imagebgNode = imagebgNode.Next) {
			imagebgNode.Value.UiBackground.transform.localPosition += pDeltaPos;
		}
		
		////////////////Adjust Image Background Texture/////////////////////////////
		Vector3 firstPos = mShowedImageBackgrounds.First.Value.UiBackground.transform.localPosition;
		// Left overflow: the first widget moves to one spacing past the last and shows the asset
		// after the last widget's asset.
		while (firstPos.x < mFirstImageBackgroundLimitPosX) {
			if (switchBackgroundAudio != null) {
				NGUITools.PlaySound(switchBackgroundAudio);
			}

			LinkedListNode<SceneImageBackground> firstNode = mShowedImageBackgrounds.First;
			mShowedImageBackgrounds.RemoveFirst();
			
			// With one widget, the list is empty after RemoveFirst, so the widget is placed
			// relative to itself.
			SceneImageBackground imagebg = (mShowedImageBackgrounds.Last == null) ? firstNode.Value : mShowedImageBackgrounds.Last.Value;
			Vector3 lastPos = imagebg.UiBackground.transform.localPosition;
			lastPos.x += mImageBackgroundSpacingX;
			
			firstNode.Value.SwitchLinkedAssetDataNode(GetNextImageAssetDataNode(imagebg.LinkedAssetDataNode));
			firstNode.Value.UiBackground.transform.localPosition = lastPos;
			
			mShowedImageBackgrounds.AddLast(firstNode);

			// The strip has rotated one place left, so the widget now in the current slot is the
			// next node.
			if (mCurrImageBackgroundNode.Next != null) {
				mCurrImageBackgroundNode = mCurrImageBackgroundNode.Next;
				mCurrImageBackgroundTrans = mCurrImageBackgroundNode.Value.UiBackground.transform;
			}
			
			firstPos = mShowedImageBackgrounds.First.Value.UiBackground.transform.localPosition;
		}
		
		Vector3 lastPos2 = mShowedImageBackgrounds.Last.Value.UiBackground.transform.localPosition;
		// Right overflow mirrors the left case: the last widget moves before the first and takes
		// the previous asset.
		while (lastPos2.x > mLastImageBackgroundLimitPosX) {
			if (switchBackgroundAudio != null) {
				NGUITools.PlaySound(switchBackgroundAudio);
			}
			
			LinkedListNode<SceneImageBackground> lastNode = mShowedImageBackgrounds.Last;
			mShowedImageBackgrounds.RemoveLast();
			
			SceneImageBackground imagebg2 = (mShowedImageBackgrounds.First == null) ? lastNode.Value : mShowedImageBackgrounds.First.Value;
			Vector3 firstPos2 = imagebg2.UiBackground.transform.localPosition;
			firstPos2.x -= mImageBackgroundSpacingX;
			
			lastNode.Value.SwitchLinkedAssetDataNode(GetPrevImageAssetDataNode(imagebg2.LinkedAssetDataNode));
			lastNode.Value.UiBackground.transform.localPosition = firstPos2;
			
			mShowedImageBackgrounds.AddFirst(lastNode);
			
			if (mCurrImageBackgroundNode.Previous != null) {
				mCurrImageBackgroundNode = mCurrImageBackgroundNode.Previous;
				mCurrImageBackgroundTrans = mCurrImageBackgroundNode.Value.UiBackground.transform;
			}
			
			lastPos2 = mShowedImageBackgrounds.Last.Value.UiBackground.transform.localPosition;
		}
	}
	
	/// <summary>
	/// Treats the asset list as a ring: after the last entry comes the first.
	/// </summary>
	private LinkedListNode<TallenorAssetRefData> GetNextImageAssetDataNode(LinkedListNode<TallenorAssetRefData> pAssetDataNode) {
		if (pAssetDataNode.Next == null) {
			return mImageBackgroundAssetDatas.First;
		} else {
			return pAssetDataNode.Next;
		}
	}

	/// <summary>
	/// Ring step backward: before the first entry comes the last.
	/// </summary>
	private LinkedListNode<TallenorAssetRefData> GetPrevImageAssetDataNode(LinkedListNode<TallenorAssetRefData> pAssetDataNode) {
		if (pAssetDataNode.Previous == null) {
			return mImageBackgroundAssetDatas.Last;
		} else {
			return pAssetDataNode.Previous;
		}
	}
	
	////////////////////////////////////	Album Photo Functions ////////////////////////////////////	
	public void SetImage(TallenorTextureRefData pTextureData) {
		// A null texture is ignored and no coroutine starts.
		if (pTextureData == null) {
			return;
		}
		
		mAlbumTextureData = pTextureData;
		StartCoroutine(SwitchAlbumImage());
	}
	
	/// <summary>
	/// Runs only if no switch is in progress; a call that arrives during one exits at once, leaving
	/// its texture for the running call to pick up.
	/// </summary>
	IEnumerator SwitchAlbumImage() {
		if (mAlbumTextureData != null && mIsSwitchingAlbumTexture == false) {
			mIsSwitchingAlbumTexture = true;

			// Positions must be still before assets are reassigned.
			while (mImageBackgroundIsMoving) {
				yield return new WaitForEndOfFrame();
			}
			
			SceneImageBackground imagebg = null;
			LinkedListNode<SceneImageBackground> imagebgNode = mShowedImageBackgrounds.First;
			// Widgets left of the current one each advance one asset. Example: left shows P,
			// current C, right N; after the album texture A goes in after C, they show C, A, N,
			// which matches the ring order P, C, A, N.
			while (imagebgNode != mCurrImageBackgroundNode) {
				imagebg = imagebgNode.Value;
				imagebg.SwitchLinkedAssetDataNode(GetNextImageAssetDataNode(imagebg.LinkedAssetDataNode));
				
				imagebgNode = imagebgNode.Next;
			}
			
			imagebg = mCurrImageBackgroundNode.Value;
			// The album texture joins the ring for good, so later scrolling shows it again.
			LinkedListNode<TallenorAssetRefData> newLinkedAssetDataNode = new LinkedListNode<TallenorAssetRefData>(mAlbumTextureData);
			mImageBackgroundAssetDatas.AddAfter(imagebg.LinkedAssetDataNode, newLinkedAssetDataNode);
			imagebg.SwitchLinkedAssetDataNode(newLinkedAssetDataNode);
			
			mAlbumTextureData = null;
			mIsSwitchingAlbumTexture = false;
		}
	}
	
	public bool AlbumPictureIsProcessing {
		set { mAlbumPictureIsProcessing = value; }
		get { return mAlbumPictureIsProcessing; }
	}

	public Transform CurrImageBackgroundTrans {
		get { return mCurrImageBackgroundTrans; }
	}

	public Transform CurrCameraBackgroundTrans {
		get { return mCameraBackgroundTrans; }
	}

	public BackgroundMode CurrBackgroundMode {
		set { mBackgroundMode = value; }
		get { return mBackgroundMode; }
	}
	
	/// <summary>
	/// Reports only the current widget's state.
	/// </summary>
	public bool BackgroundImageIsUpdated {
		get { return mCurrImageBackgroundNode.Value.BackgroundIsUpdated; }
	}
	
	public bool ImageBackgroundIsMoving {
		get { return mImageBackgroundIsMoving; }
	}
	
	public bool CameraIsSwitching {
		get { return mCameraIsSwitching; }
	}
	
	/// <summary>
	/// Returns null if the child object or its UITexture cannot be made; callers here use the
	/// result without checking.
	/// </summary>
	protected UITexture GenerateBackgroundUITexture(GameObject pPrefab, int pDepth) {
		GameObject newBG = TallenorGlobalDefs.AddChild(mBackgroundRootTrans.gameObject, pPrefab);
		if (!newBG) {
			return null;
		}
		
		UITexture newTexture = newBG.GetComponent<UITexture>();
		if (!newTexture) {
			return null;
		}
		
		//Set Background Parameters
		newTexture.mainTexture = null;
		// The texture starts empty at a 2 by 2 size and is filled in later.
		newTexture.depth = pDepth;
		newTexture.width = 2;
		newTexture.height = 2;
		
		return newTexture;
	}
	
	////////////////////////////////////	Background Functions ////////////////////////////////////
	public void SelectNextImage(bool bNext) {

		// The easing gets two seconds and a restarted clock.
		mImageBackgroundScrollTotalTime = 2f;
		mImageBackgroundScrolledTime = 0f;

		// The step is added to the target, so the strip eases toward it; repeated calls add up
		// while a scroll runs.
		if (bNext) {
			mImageBackgroundScrollTargetDistance += mImageBackgroundSpacingX;
		} else {
			mImageBackgroundScrollTargetDistance -= mImageBackgroundSpacingX;
		}
		StartCoroutine(AutoAlignImageBackground());
	}
	
	////////////////////////////////////	Camera Functions ////////////////////////////////////
	public void InitCameraBackground() {
		mCameraBackground = GenerateBackgroundUITexture(sceneBackgroundObjectPrefab, 0);
		mCameraBackgroundTrans = mCameraBackground.transform;
		mCurrWebCamTexture = null;
		mNextWebCamTexture = null;
		// True when a back device name exists, so the first SwitchCamera prepares the back camera.
		mCurrIsForeCamera = (GamePluginManager.ShareManager.BackWebCamDeviceName != null);
		// Unknown never equals a real orientation, so the next
		// UpdateCameraBackgroundTextureDirection call applies scale.
		mCurrScreenOrientation = ScreenOrientation.Unknown;
	}
	
	/// <summary>
	/// Each resource is checked for null, so calling this twice is harmless.
	/// </summary>
	public void CleanCameraBackground() {
		if (mCameraBackground != null) {
			GameObject.Destroy(mCameraBackground.gameObject);
			mCameraBackground = null;
			mCameraBackgroundTrans = null;
		}
		
		if (mCurrWebCamTexture != null) {
			mCurrWebCamTexture.Stop();
			GameObject.Destroy(mCurrWebCamTexture);
			mCurrWebCamTexture = null;
		}
		
		if (mNextWebCamTexture != null) {
			mNextWebCamTexture.Stop();
			GameObject.Destroy(mNextWebCamTexture);
			mNextWebCamTexture = null;
		}
	}
	
	/// <summary>
	/// True only when both device names are non-empty.
	/// </summary>
	public bool CanSwitchCamera {
		get {
			return !string.IsNullOrEmpty(GamePluginManager.ShareManager.BackWebCamDeviceName) && !string.IsNullOrEmpty(GamePluginManager.ShareManager.ForeWebCamDeviceName);
		}
	}
	
	/// <summary>
	/// Turns the background a half turn in two halves of pDuration / 2 and swaps feeds at the
	/// midpoint, where it is edge-on. pIsForced skips the capability check, the pause and the first
	/// half.
	/// </summary>
	public IEnumerator SwitchCamera(float pDuration, bool pIsForced = false) {
		mCameraIsSwitching = true;
		
		if (CanSwitchCamera || pIsForced) {
			////////////////////// Rotate Background //////////////////////
			Vector3 sourceRot = Vector3.zero;
			Vector3 middleRot = Vector3.zero;
			Vector3 destRot = Vector3.zero;
			
			middleRot.x = 90.0f;
			// Outside iPhone: fore 180 to 90 to 0, back 0 to 90 to 180.
			if (mCurrIsForeCamera) {
				sourceRot.x = 180.0f;
			} else {
				destRot.x = 180.0f;
			}
			
			// On iPhone the path runs through -90: fore 0 to -90 to 180, back 180 to -90 to 0.
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				if (mCurrIsForeCamera) {
					sourceRot.x = 0;
					middleRot.x = -90.0f;
					destRot.x = 180.0f;
				} else {
					sourceRot.x = 180.0f;
					destRot.x = 0;
					middleRot.x = -90.0f;
				}
			}
			
			if (!pIsForced) {
				if (mCurrWebCamTexture != null) {
					mCurrWebCamTexture.Pause();
				}
				
				yield return StartCoroutine(RotateBackground(mCameraBackgroundTrans, pDuration / 2.0f, sourceRot, middleRot));
			}
			
			//Clean last cam texture
			mCameraBackground.mainTexture = null;
			// The old feed is released before the new device starts.
			if (mCurrWebCamTexture != null) {
				mCurrWebCamTexture.Stop();
				Object.Destroy(mCurrWebCamTexture);
				mCurrWebCamTexture = null;
			}
			
			
			//Create next cam texture
			StartCoroutine(PrepareNextWebCamTexture(!mCurrIsForeCamera));
			// PrepareNextWebCamTexture clears the ready flag before its first yield, so this loop
			// never sees a stale true.
			while (mNextWebCameraTextureIsReady == false) {
				yield return new WaitForEndOfFrame();
			}
			
			if (mNextWebCamTexture) {
				Debug.Log("Switching webcamtexture rotationangle is:" + mNextWebCamTexture.videoRotationAngle +
				          "Switching webcamtexture VerticallyMirrored is:" + mNextWebCamTexture.videoVerticallyMirrored);
			}
			
			mCurrIsForeCamera = !mCurrIsForeCamera;
			// The new feed forces UpdateCameraBackgroundTextureDirection to reapply mirroring on
			// its next call.
			mCurrScreenOrientation = ScreenOrientation.Unknown;
			mCurrWebCamTexture = mNextWebCamTexture;
			mCameraBackground.shader = mCurrIsForeCamera ? frontCameraShader : backCameraShader;
			// If no device was available, the background is left without a texture.
			if (mCurrWebCamTexture != null) {
				mCameraBackground.mainTexture = mCurrWebCamTexture;
				TallenorGlobalDefs.NormalizeUITextureUVRect(mCameraBackground, true);
			}
			
			yield return StartCoroutine(RotateBackground(mCameraBackgroundTrans, pDuration / 2.0f, middleRot, destRot));
			
			if (mCurrWebCamTexture) {
				Debug.Log("After Switching webcamtexture rotationangle is:" + mCurrWebCamTexture.videoRotationAngle +
				          "After Switching webcamtexture VerticallyMirrored is:" + mCurrWebCamTexture.videoVerticallyMirrored);
			}
		}
		
		mCameraIsSwitching = false;
	}
	
	/// <summary>
	/// The request size is the screen size times ScreenshotScaleRatio, at 12 fps.
	/// </summary>
	IEnumerator PrepareNextWebCamTexture(bool pIsForeCamera) {
		mNextWebCameraTextureIsReady = false;
		mNextWebCamTexture = null;
		
		string nextWebcamDeviceName = pIsForeCamera ? GamePluginManager.ShareManager.ForeWebCamDeviceName : GamePluginManager.ShareManager.BackWebCamDeviceName;
		if (!string.IsNullOrEmpty(nextWebcamDeviceName)) {
			float aspect = GamePluginManager.ShareManager.ScreenshotScaleRatio;
			int nextTextureWidth = (int)(Screen.width * aspect);
			int nextTextureHeight = (int)(Screen.height * aspect);
			int nextTextureFPS = 12;
			
			mNextWebCamTexture = new WebCamTexture(nextWebcamDeviceName, nextTextureWidth, nextTextureHeight, nextTextureFPS);
			
			Debug.LogWarning("WebCamTexture: fore-" + nextWebcamDeviceName + "(" + pIsForeCamera + "), (" + nextTextureWidth + ", " + nextTextureHeight + "), fps-" + nextTextureFPS);
		}
		
		if (mNextWebCamTexture != null) {
			mNextWebCamTexture.Play();
			
			// Waits until the feed reports at least 64 in both width and height, or stops playing.
			while ((mNextWebCamTexture.width < 64 || mNextWebCamTexture.height < 64) && mNextWebCamTexture.isPlaying) {
				yield return new WaitForEndOfFrame();
			}
			
		}
		
		mNextWebCameraTextureIsReady = true;
	}
	
	/// <summary>
	/// Each frame lerps from the angle already reached, so motion eases out; once elapsed time
	/// reaches pDuration the exact end angle is set. A duration of 0 or less snaps straight to the
	/// end.
	/// </summary>
	public IEnumerator RotateBackground(Transform pBackgroundTrans, float pDuration, Vector3 pFromEulerAngle, Vector3 pToEulerAngle) {
		pBackgroundTrans.localEulerAngles = pFromEulerAngle;
		float currTime = 0.0f;
		while (currTime < pDuration) {
			currTime += Time.deltaTime;
			pFromEulerAngle.x = Mathf.LerpAngle(pFromEulerAngle.x, pToEulerAngle.x, currTime / pDuration);
			pBackgroundTrans.localEulerAngles = pFromEulerAngle;
			
			yield return new WaitForEndOfFrame();
		}
		
		pBackgroundTrans.localEulerAngles = pToEulerAngle;
	}

	/// <summary>
	/// Acts only when the screen orientation changes, so calling it every frame costs little.
	/// </summary>
	public void UpdateCameraBackgroundTextureDirection() {
		if (mCameraBackground == null) {
			return;
		}
		
		if (mCurrScreenOrientation == Screen.orientation) {
			return;
		}
		
		mCurrScreenOrientation = Screen.orientation;
		
		Debug.Log("DeviceOrientation: " + Input.deviceOrientation + ", ScreenOrientation: " + Screen.orientation);
		Vector3 newCamScale = mCameraBackground.transform.localScale;
		// LandscapeRight negates x and y, a 180-degree turn in plane; other orientations force
		// both positive.
		if (mCurrScreenOrientation == ScreenOrientation.LandscapeRight) {
			newCamScale.x = -Mathf.Abs(newCamScale.x);
			newCamScale.y = -Mathf.Abs(newCamScale.y);
		} else {
			newCamScale.x = Mathf.Abs(newCamScale.x);
			newCamScale.y = Mathf.Abs(newCamScale.y);
		}
		
		// A reversed camera flips both axes again. Example: LandscapeRight on a reversed front
		// camera gives -1 then +1.
		if (mCurrIsForeCamera && GamePluginManager.ShareManager.FrontFacingCameraIsReversed || !mCurrIsForeCamera && GamePluginManager.ShareManager.BackFacingCameraIsReversed) {
			newCamScale.x = -newCamScale.x;
			newCamScale.y = -newCamScale.y;
		}
		
		mCameraBackground.transform.localScale = newCamScale;
		
		if (mCurrWebCamTexture) {
			Debug.Log("Rotation webcamtexture rotationangle is:" + mCurrWebCamTexture.videoRotationAngle +
			          "Rotation webcamtexture VerticallyMirrored is:" + mCurrWebCamTexture.videoVerticallyMirrored);
		}
	}
	
	////////////////////////////////////	Background Gesture Functions ////////////////////////////////////	
	public void OnGestureStartDrag() {
		// Stops any running auto-align from moving; it waits until the drag ends.
		mAllowAutoAlignMove = false;
		mGestureCanSwipe = true;
		
		////////////////Adjust Image Background Texture/////////////////////////////
		mImageBackgroundScrolledTime = 0.0f;
		// Restarts the ease clock so alignment after the drag gets a full two seconds.
		mImageBackgroundScrollTotalTime = 2.0f;
	}
	
	/// <summary>
	/// The drag moves the widgets directly, while the scroll offset is kept within half a step of
	/// the nearest slot.
	/// </summary>
	public void OnGestureDraging(Vector3 pHitPointOffset) {
		mImageBackgroundScrolledDistance += pHitPointOffset.x;
		
		MoveImagBackground(pHitPointOffset);
		
		// Example: spacing 2, dragged 1.3 reaches half a step (1), so the offset becomes -0.7;
		// auto-align then moves 0.7 more, for one full step in all.
		if (mImageBackgroundScrolledDistance >= mImageBackgroundSpacingX / 2.0f) {
			mImageBackgroundScrolledDistance -= mImageBackgroundSpacingX;
			mGestureCanSwipe = false;
		} else if (mImageBackgroundScrolledDistance <= -mImageBackgroundSpacingX / 2.0f) {
			mImageBackgroundScrolledDistance += mImageBackgroundSpacingX;
			mGestureCanSwipe = false;
		}
	}
	
	/// <summary>
	/// Auto-align eases the leftover offset back to the target, snapping to a slot.
	/// </summary>
	public void OnGestureEndDrag() {
		mAllowAutoAlignMove = true;
		StartCoroutine(AutoAlignImageBackground());
	}
	
	public void OnGestureSwip(Camera pMainCamera, SwipeGesture pSwipeGesture) {
		// A drag that already crossed a slot eats this swipe and re-arms swiping.
		if (!mGestureCanSwipe) {
			mGestureCanSwipe = true;
			return;
		}
		
		// A left swipe adds a step to the offset, so alignment moves the strip one spacing left;
		// any other direction moves it right.
		if (pSwipeGesture.Direction == FingerGestures.SwipeDirection.Left) {
			mImageBackgroundScrolledDistance += mImageBackgroundSpacingX;
		} else {
			mImageBackgroundScrolledDistance -= mImageBackgroundSpacingX;
		}

		mImageBackgroundScrolledTime = 0.0f;
		mImageBackgroundScrollTotalTime = 2.0f;
		StartCoroutine(AutoAlignImageBackground());
	}
	
	IEnumerator AutoAlignImageBackground() {
		// Only one alignment runs at a time; later calls exit, but their changes to the shared
		// target and offset still affect the running one.
		if (mImageBackgroundIsMoving) {
			yield break;
		}
		mImageBackgroundIsMoving = true;
		
		bool beMoving = !Mathf.Approximately(mImageBackgroundScrolledDistance, mImageBackgroundScrollTargetDistance);
		float deltaPos = 0.0f;
		while (beMoving) {
			// A new drag holds this loop here until OnGestureEndDrag.
			while (mAllowAutoAlignMove == false) {
				yield return new WaitForEndOfFrame();
			}
			
			yield return new WaitForEndOfFrame();
			
			mImageBackgroundScrolledTime += Time.deltaTime;
			// Mathf.Lerp clamps its factor to 1, so once the scroll time reaches the total time
			// the offset lands on the target.
			deltaPos = Mathf.Lerp(mImageBackgroundScrolledDistance, mImageBackgroundScrollTargetDistance, mImageBackgroundScrolledTime / mImageBackgroundScrollTotalTime);
			// Snaps the last tiny remainder so the loop can end.
			if (Mathf.Abs(mImageBackgroundScrollTargetDistance - mImageBackgroundScrolledDistance) < 0.000001f) {
				deltaPos = mImageBackgroundScrollTargetDistance;
			}
			
			Vector3 moveDistance = new Vector3(deltaPos - mImageBackgroundScrolledDistance, 0.0f, 0.0f);
			mImageBackgroundScrolledDistance = deltaPos;
			
			MoveImagBackground(moveDistance);
			
			beMoving = !Mathf.Approximately(mImageBackgroundScrolledDistance, mImageBackgroundScrollTargetDistance);
		}
		
		// Zeroing the offset and target makes the settled position the new origin for later steps.
		mImageBackgroundIsMoving = false;
		mImageBackgroundScrolledTime = 0.0f;
		mImageBackgroundScrollTotalTime = 0.0f;
		mImageBackgroundScrolledDistance = 0.0f;
		mImageBackgroundScrollTargetDistance = 0.0f;
	}
	
	
}
