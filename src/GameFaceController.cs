/*
 * Applies a chosen face preset to the dressed character once its dress assets have loaded, driven
 * by a per-frame state machine in Update. Assigning a new preset through SelectFaceMode sets the
 * state to WaitUpDate; Update then asks the dress controller to prepare that preset's dresses and
 * waits in WaitLoadAssets until every pending style item is ready. changeFace then finds the hair,
 * face, body, eyelash and eyecolor renderers by category and tints skin colour. It sets morph
 * percentages, fills the shared slider values in GameData, raises ChangeFaceEnd and moves to
 * Playing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RenreRia.DressOrganization;

public class GameFaceController : MonoBehaviour
{
	/// <summary>
	/// Fetched in Start and fetched again on each WaitUpDate pass, so a controller that did not
	/// exist at Start is still picked up later.
	/// </summary>
	private TallenorDressController mDressController;
	private GameData mData;
	private SkinnedMeshRenderer mHairSkinRenderer;
	/// <summary>
	/// Each cached colour starts from the material's current colour, so when only r, g and b are
	/// overwritten the material's alpha is kept.
	/// </summary>
	private Color mHairColor;
	private SkinnedMeshRenderer mFaceSkinRenderer;
	private Color mFaceColor;
	private SkinnedMeshRenderer mBodySkinRenderer;
	private Color mBodyColor;
	
	private MegaMorph mMegaMorph;
	
	private MegaMorph mEyelashMorph;
	private MegaMorph mEyecolorMorph;
	
	/// <summary>
	/// True only while changeFace runs, so the WaitLoadAssets branch cannot start a second face
	/// change while one is in progress.
	/// </summary>
	private bool isUpdateDress = false;
	
	public PlayStatus mPlayStatus = new PlayStatus();
	
	private SelectFaceModes mSelectFaceMode;
	
	/// <summary>
	/// The first instance to reach Awake becomes the shared instance; later instances remove
	/// themselves.
	/// </summary>
	private static GameFaceController mSharedController;
	public static GameFaceController SharedController {
		get { return mSharedController; }
	}
	
	public static event Action ChangeFaceEnd;
	
	/// <summary>
	/// WaitUpDate is set by the SelectFaceMode setter; Update then moves to WaitLoadAssets, and
	/// changeFace moves to Playing. None and Playing do nothing per frame.
	/// </summary>
	public enum PlayStatus
	{
		None = 0,
		WaitUpDate,
		WaitLoadAssets,
		Playing
	};
	
	// Use this for initialization
	void Awake()
	{
		// Destroy(this) removes only this component; the GameObject it sits on stays.
		if(mSharedController != null)
		{
			Destroy(this);
			return;
		}
		
		// Keeps the controller alive across scene loads, so the shared instance stays valid.
		DontDestroyOnLoad(this);
		mSharedController = this;
		
	}

	// Use this for initialization
	void Start()
	{
		mDressController = TallenorDressController.SharedController;
		mData = GameData.SharedData;
		
	}
	
	// Update is called once per frame
	private void Update()
	{
		
		switch (mPlayStatus) {
		case PlayStatus.WaitUpDate:
			mDressController = TallenorDressController.SharedController;
			mData = GameData.SharedData;
			if (mSelectFaceMode == null) {
				// With no preset assigned, the preset for GameData's selected face type is used.
				mSelectFaceMode = mData.SelectFaceModes (mData.SelectedFaceType);
			}
			// Starts loading the preset's dresses; readiness is polled on later frames rather than
			// awaited here.
			mDressController.PrepareDesignStyleItems (mSelectFaceMode.designDresses);
			
			mPlayStatus = PlayStatus.WaitLoadAssets;
			break;
		case PlayStatus.WaitLoadAssets:
			// Stays in this state, checking again each frame, until all pending style items are
			// ready.
			if (!mDressController.AllWillAddedStyleItemsIsReady) {
				break;
			}
			
			if (!isUpdateDress) {
				// Applies the loaded dress items before changeFace looks up renderers, so the
				// lookup sees the new items.
				mDressController.UpdateStyleItems (false, false, true);
				changeFace ();
			}
			break;
		default:
			break;
		}
	}
	
	private void changeFace()
	{
		isUpdateDress = true;
		mHairSkinRenderer = FindCurDressedStyleMeshRenderer("hair");
		if (mHairSkinRenderer != null) {
			mHairColor = mHairSkinRenderer.material.color;
		}
		
		mFaceSkinRenderer = FindCurDressedStyleMeshRenderer("face");
		if (mFaceSkinRenderer != null) {
			mFaceColor = mFaceSkinRenderer.material.color;
		}
		
		// Face morphs live on the face renderer's GameObject; no face renderer means no face
		// morphs are applied below.
		mMegaMorph = mFaceSkinRenderer != null ? mFaceSkinRenderer.gameObject.GetComponent<MegaMorph>() : null;
		
		mBodySkinRenderer = FindCurDressedStyleMeshRenderer("body");
		if (mBodySkinRenderer != null) {
			mBodyColor = mBodySkinRenderer.material.color;
		}
		
		SkinnedMeshRenderer tEyelashRenderer = FindCurDressedStyleMeshRenderer("eyelash");
		mEyelashMorph = tEyelashRenderer != null ? tEyelashRenderer.gameObject.GetComponent<MegaMorph>() : null;
		
		SkinnedMeshRenderer tEyecolorRenderer = FindCurDressedStyleMeshRenderer("eyecolor");
		mEyecolorMorph = tEyecolorRenderer != null ? tEyecolorRenderer.gameObject.GetComponent<MegaMorph>() : null;
		
		if (mFaceSkinRenderer != null) {
			// The preset colour is divided by 255, so channels are stored in the 0–255 range; for
			// example, r = 204 gives 0.8.
			mFaceColor.r = mSelectFaceMode.skinColor.colorValue.r / 255f;
			mFaceColor.g = mSelectFaceMode.skinColor.colorValue.g / 255f;
			mFaceColor.b = mSelectFaceMode.skinColor.colorValue.b / 255f;
			mFaceSkinRenderer.material.color = mFaceColor;
		}
		if (mBodySkinRenderer != null) {
			mBodyColor.r = SelectFaceMode.skinColor.colorValue.r / 255f;
			mBodyColor.g = mSelectFaceMode.skinColor.colorValue.g / 255f;
			mBodyColor.b = mSelectFaceMode.skinColor.colorValue.b / 255f;
			mBodySkinRenderer.material.color = mBodyColor;
		} else {
			Debug.LogWarning ("mBodySkinRenderer is null");
		}
		// Slot 0 (hair) keeps its current slider value. Slot 1 takes the skin colour's progress
		// value directly, and every later slot is derived from a pair of morph values.
		for (int tIndex =0; tIndex<mData.mUisliderValue.Length;tIndex++) {
			if (tIndex == 0) {	//skip hair
				continue;
			}
			if (tIndex == 1) {	//skin
				mData.mUisliderValue[tIndex] = mSelectFaceMode.skinColor.progressValue;
			} else {
				mData.mUisliderValue[tIndex] = ChangeProgressBarValue (tIndex, mSelectFaceMode);
			}
		}
		
		// Each face morph channel index is paired with one preset field, from 0 (faceBig) to 17
		// (chinShort); the order must match the channel order on the model's MegaMorph.
		if (mMegaMorph != null) {
			mMegaMorph.SetPercent (0, mSelectFaceMode.faceBig);
			mMegaMorph.SetPercent (1, mSelectFaceMode.faceLitte);
			mMegaMorph.SetPercent (2, mSelectFaceMode.eyeUp);
			mMegaMorph.SetPercent (3, mSelectFaceMode.eyeDown);
			mMegaMorph.SetPercent (4, mSelectFaceMode.eyeWidth);
			mMegaMorph.SetPercent (5, mSelectFaceMode.eyeNarrow);
			mMegaMorph.SetPercent (6, mSelectFaceMode.noseDown);
			mMegaMorph.SetPercent (7, mSelectFaceMode.noseUp);
			mMegaMorph.SetPercent (8, mSelectFaceMode.noseWidth);
			mMegaMorph.SetPercent (9, mSelectFaceMode.noseNarrow);
			mMegaMorph.SetPercent (10, mSelectFaceMode.noseHigh);
			mMegaMorph.SetPercent (11, mSelectFaceMode.noseLow);
			mMegaMorph.SetPercent (12, mSelectFaceMode.mouthThick);
			mMegaMorph.SetPercent (13, mSelectFaceMode.mouthThin);
			mMegaMorph.SetPercent (14, mSelectFaceMode.mouthWidth);
			mMegaMorph.SetPercent (15, mSelectFaceMode.mouthNarrow);
			mMegaMorph.SetPercent (16, mSelectFaceMode.chinLong);
			mMegaMorph.SetPercent (17, mSelectFaceMode.chinShort);
		}
		
		// The eye-colour and eyelash meshes share the first four eye channels, so they follow the
		// face's eye shape.
		if (mEyecolorMorph != null) {
			mEyecolorMorph.SetPercent (0, mSelectFaceMode.eyeUp);
			mEyecolorMorph.SetPercent (1, mSelectFaceMode.eyeDown);
			mEyecolorMorph.SetPercent (2, mSelectFaceMode.eyeWidth);
			mEyecolorMorph.SetPercent (3, mSelectFaceMode.eyeNarrow);
		}
		
		if (mEyelashMorph != null) {
			mEyelashMorph.SetPercent (0, mSelectFaceMode.eyeUp);
			mEyelashMorph.SetPercent (1, mSelectFaceMode.eyeDown);
			mEyelashMorph.SetPercent (2, mSelectFaceMode.eyeWidth);
			mEyelashMorph.SetPercent (3, mSelectFaceMode.eyeNarrow);
		}
		
		// Listeners are told only after all colours, morphs and slider values are in place.
		if (ChangeFaceEnd != null) {
			ChangeFaceEnd ();
		}
		isUpdateDress = false;
		// Setting Playing stops Update from repeating the change until a new preset is assigned.
		mPlayStatus = PlayStatus.Playing;
	}
	
	public SelectFaceModes SelectFaceMode {
		get {
			if (mSelectFaceMode == null) {
				// Reading the property before any preset exists creates an empty preset; this does
				// not change the play state.
				mSelectFaceMode = new SelectFaceModes ();
			}
			return mSelectFaceMode;
		}
	
		set {
			// Assigning the same instance again does nothing; only a different reference restarts
			// the load cycle.
			if (mSelectFaceMode != value) {
				mSelectFaceMode = value;
				mPlayStatus = PlayStatus.WaitUpDate;
			}
		}
	}
	
	private SkinnedMeshRenderer FindCurDressedStyleMeshRenderer(string categoryName) {
		if (string.IsNullOrEmpty (categoryName)) {
			return null;
		}
		
		// Returns the first dressed renderer whose style item category matches, in the
		// dictionary's enumeration order; null or unmatched renderers are skipped.
		foreach (KeyValuePair<string, SkinnedMeshRenderer> pair in mDressController.mDressedSytleItemLinkedRenderers) {
			SkinnedMeshRenderer tCurRenderer = pair.Value;
			if (tCurRenderer == null) {
				continue;
			}
			
			TallenorDressStyleCategoryItemData tCurData = 
				mDressController.GetDressStyleCategoryItemData(tCurRenderer.gameObject);
			if (tCurData == null) {
				continue;
			}
			
			// The category comparison ignores case, so "Hair" matches "hair".
			if (tCurData.StyleItemInfo.category.Equals(categoryName, StringComparison.OrdinalIgnoreCase)) {
				return tCurRenderer;
			}
		}
		
		return null;
	}
	
	private float ChangeProgressBarValue(int pGameChangeFaceIndex, SelectFaceModes pSelectFaceMode) {
		// Slot indices with no case below return the slider's midpoint, 0.5.
		float tProgressValue = 0.5f;
		switch (pGameChangeFaceIndex) {
		case 0:	//hair color
			tProgressValue = pSelectFaceMode.hairColor.progressValue;
			break;
		case 1:	//skin color
			tProgressValue = pSelectFaceMode.skinColor.progressValue;
			break;
		case 2:	//FaceChange 
			tProgressValue = GetProgressBarValue(pSelectFaceMode.faceBig, pSelectFaceMode.faceLitte);
			break;
		case 3:	//EyeChange
			tProgressValue = GetProgressBarValue(pSelectFaceMode.eyeUp, pSelectFaceMode.eyeDown);
			break;
		case 4://EyeSizeChange:
			tProgressValue = GetProgressBarValue(pSelectFaceMode.eyeWidth, pSelectFaceMode.eyeNarrow);
			break;
		case 5://NoseVerticalChange:
			tProgressValue = GetProgressBarValue(pSelectFaceMode.noseDown, pSelectFaceMode.noseUp);
			break;
		case 6://	NoseShapeCharnge:
			tProgressValue = GetProgressBarValue(pSelectFaceMode.noseWidth, pSelectFaceMode.noseNarrow);
			break;
		case 7://	NoseHightChange:
			tProgressValue = GetProgressBarValue(pSelectFaceMode.noseHigh, pSelectFaceMode.noseLow);
			break;
		case 8://	MouthThickChange:
			tProgressValue = GetProgressBarValue (pSelectFaceMode.mouthThick, pSelectFaceMode.mouthThin);
			break;
		case 9://		MouthWithChange:
			tProgressValue = GetProgressBarValue (pSelectFaceMode.mouthWidth, pSelectFaceMode.mouthNarrow);
			break;
		case 10://ChinLengthChange:
			tProgressValue = GetProgressBarValue(pSelectFaceMode.chinLong, pSelectFaceMode.chinShort);
			break;
		default:
			break;
		}
		return tProgressValue;
	}
	
	private float GetProgressBarValue(float pLittleValue, float pBigValue) {
		float tValue=-1;
		// A non-zero first value maps onto the lower half of the slider. For example, 40 gives 0.5
		// − 40/200 = 0.3. Otherwise the second value maps from [−100, 100] onto [0, 1]; for
		// example, 60 gives 160/200 = 0.8.
		if (pLittleValue!=0) {
			tValue = 0.5f - (pLittleValue / 200f);
		} else {
			tValue = (pBigValue+100) / 200f;
		}
		// Out-of-range results are clamped; for example, a first value of −150 gives 1.25, which
		// is returned as 1.
		if (tValue >1) {
			return 1;
		}
		if (tValue <0) {
			return 0;
		}
		return tValue;
	}
}
