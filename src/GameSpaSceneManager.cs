/*
 * Runs the spa mini-game scene. A clone of the player's character is dressed, given a mesh
 * collider and two paint kits (main texture and the _DetailTex1 layer), and pre-painted with each
 * category's start mask. The player works through the categories cleanser, corneum, pimple, mask,
 * steam, pouch, concealer and perfume. Picking a category fills a tray with draggable items whose
 * drag callbacks paint or erase on the face at the UV under the item, and hit tests fill
 * per-category MarksResult objects. When a step's marks are complete, OnOperationFinished records
 * it and moves to the next unfinished category. A separate 3D nozzle rinses washable categories.
 * CleanContent scores the finished steps and destroys everything that was spawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using RenreRia.MakeupSalon;
using RenreRia.SceneManagement;

using UnityEngine;


public class GameSpaSceneManager : GameSceneManagerBase
{
	/// <summary>
	/// Scene state machine. PlayUpdate only acts on DressIconPrepare, where it waits for assets.
	/// DressPlay is the only status in which AllowSceneTouch (unless the nozzle is being dragged)
	/// and AllowUITouch can return true.
	/// </summary>
	private PlayStatus mPlayStatus;
	private GameData mData;
	private TallenorDressController mDressController;
	private TallenorDressAssetManager mDressAssetManager;
	private Transform mCharacterRootTrans;
	private Transform mCharacterTrans;
	/// <summary>
	/// Transform of the cloned doll (roleTemp), set only after createCharacter has parented it.
	/// FocusSceneContent polls this field and waits until it is non-null.
	/// </summary>
	private Transform mStoogeTrans;
	private Transform mPropRootTrans;
	private Transform mNozzleRootTrans;
	private TallenorRoleIdleAnimationPlayer mCharacterAnimationPlayer;
	private UITexture mBackground;
	private Transform mBackgroundTrans;
	private UIAtlas mNeedMatchedUIAtlas;
	public GameObject uiCategoryButtonObjectPrefab;
	private UIPanel mUiDressCategoryPanel;
	private GameUIDressCategoryFrameSpriteButton mCurrSelectedCategoryButton;
	private float mUiDressCategoryPanelOriginPosY;
	private bool mUICategoryPanelShouldReload;
	private UIPanel mUiDressIconPanel;
	private float mUiDressIconPanelOriginPosX;
	private TallenorUITransitionPlayer mUiDressIconTransition;
	private bool mIsDragRotating;
	private Vector3 mHitPointPos;
	private Vector3 mHitPointOffset;
	/// <summary>
	/// Fraction of the background's scaled height used to place the two edge reference points. It
	/// is set to 0.9 in InitBackground.
	/// </summary>
	private float mBackgroundEdgeRatio;
	/// <summary>
	/// Screen-space Y of the background's upper and lower reference points, recorded once in
	/// InitBackground. FitToBackgroundEdges compares later projections against these values.
	/// </summary>
	private float mBackgroundUpperEdgeScreenPosY;
	private float mBackgroundLowerEdgeScreenPosY;
	private int mCurrDressUICategoryStepIndex;
	private GameDressUICategoryStepData[] mDressUICategoryStepDatas;
	private TallenorUIDressCategoryData mCurrUICategoryData;
	private TallenorUITransitionPlayer mMakeUpBGPanelTransition;
	private GameObject makeupTarget;
	private MeshCollider mTargetCollider;
	private TallenorMakeupPaintKit mMakeupKit;
	private TallenorMakeupPaintKit mMainMakeupKit;
	private TallenorMakeupPaintKit mDetailTexMakeupKit;
	private GameObject resTarget;
	private List<SpaItemPropModel> resTargets;
	private TallenorAnimationFlowRole mAnimRole;
	private MeshCollider mMeshCollider;
	private SpaPropManager mSpaPropManager;
	private List<SpaCategoryPropModel> mSpaCategoryPropModels;
	private bool mPropIsMoving;
	private GameObject PanelSpaItemParent;
	public GameObject UiSpriteButtonSpaItemIcon;
	public UIAtlas UIAtlasPropUI;
	public GameObject SteamParticleSystem;
	public GameObject PerfumeParticleSystem;
	private GameObject mSteamParticleSystemClone;
	private GameObject mPerfumeParticleSystemClone;
	public GameObject RingProgressBar;
	private GameScoreManager mScore;
	/// <summary>
	/// Smear results track marks covered while applying a product, and scour results track marks
	/// rinsed with the nozzle. Each holds one flag per mark position, sized in Init.
	/// </summary>
	private MarksResult mCleanserSmearResult;
	private MarksResult mCleanserScourResult;
	private MarksResult mCorneumSmearResult;
	private MarksResult mCorneumScourResult;
	private MarksResult mPimpleSmearResult;
	private MarksResult mPimpleScourResult;
	private MarksResult mMaskSmearResult;
	private MarksResult mMaskScourResult;
	private MarksResult mPouchSmearResult;
	private MarksResult mConcealerSmearResult;
	private bool pimpleSignUsed;
	/// <summary>
	/// Set by OnCurrentDragFinished when a concealer or pouch step ends. ClickSwitchCategory then
	/// stops showing that category's hint bubble.
	/// </summary>
	private bool concealerSignUsed;
	private bool pouchSignUsed;
	private UIPlayTween mCurrUIPlayTween;
	private Transform mResPointTrans;
	private Vector3 mItemOriginPosition;
	private UIDragDropItem[] mUIDragDropItem;
	private GameObject mRingProgressBar;
	private List<GameObject> mUsedCukeObject;
	private bool isDustCleaned;
	public GameObject mCuke;
	private Texture2D mPimple001;
	private Texture2D mPimple002;
	private bool mContentIsFocusing;
	private bool mContentFocusForceStop;
	private float mDelataMoveY;
	private bool mAniPlayed;
	private bool isAutoToNexting;
	/// <summary>
	/// Flags for whether the left or right cucumber slot is occupied. While either is set, scene
	/// drags neither rotate nor tilt the character.
	/// </summary>
	private bool mLeftCuke;
	private bool mRightCuke;
	/// <summary>
	/// Set by CleanUsedCukeObject once both slots were filled and the nozzle was used.
	/// CheckScourIsOver refuses to finish the mask rinse until this is true.
	/// </summary>
	private bool mCukeFinished;
	private List<GameObject> mCukeObjs;
	private TallenorMakeupBrush mNozzleCleanTallenorMakeupBrush;
	/// <summary>
	/// -1 means no step textures are loaded. SwitchMakeupStepCategory stores the category layer
	/// here, and CleanAssets unloads the step textures only when the value is not -1.
	/// </summary>
	private int mCurrMakeupStepIndex = -1;
	/// <summary>
	/// Tray sprite names indexed by how many cucumber objects are currently placed.
	/// MoveCukeToPosition reads index 1 after the first placement and index 2 after the second, and
	/// CleanCukes writes index 0 back.
	/// </summary>
	private string[] mCukes = new string[] { "party_spa_ui_tuopan_panzi_twohuanggua", "party_spa_ui_tuopan_panzi_onehuanggua", "party_spa_ui_tuopan_panzi" };
	/// <summary>
	/// Morph percentages captured from the original character in InitContent and replayed onto the
	/// clone in createCharacter. The array lengths (18 face, 4 eyelash, 4 eye colour) fix how many
	/// morph channels are copied.
	/// </summary>
	private float[] mMegaMorphs = new float[18];
	private float[] mEyelashMegaMorphs = new float[4];
	private float[] mEyeColorMegaMorphs = new float[4];

	#region Inherited from GameSceneManagerBase

	public string backgroundResourceName = "party_spa_background";
	public string needMatchedUIAtlasResourceName = "uiatlas_princess2_spa";

	/// <summary>
	/// Besides storing the controller, the setter caches the character transforms and finds the
	/// prop and nozzle roots by tag. The tagged objects must exist when the controller is assigned,
	/// because .transform is read straight from the FindWithTag result.
	/// </summary>
	public override ITallenorSceneManagerController MainController
	{
		set
		{
			base.MainController = value;

			if (mGameMainController != null)
			{
				mCharacterRootTrans = mGameMainController.SceneCharacterRootTrans;
				mCharacterTrans = mGameMainController.SceneCharacterTrans;

				mPropRootTrans = GameObject.FindWithTag("Scene_Prop_Root").transform;
				mNozzleRootTrans = GameObject.FindWithTag("Scene_Nozzle_Root").transform;
			}
		}
	}

	#region InitSceneElement

	/// <summary>
	/// Builds per-run state: the prop model list, the score manager, the operation result table and
	/// the MarksResult objects. All of these must exist before createCharacter, the drag handlers
	/// and CleanContent use them.
	/// </summary>
	protected override void Init()
	{
		base.Init();
		mGameMainController.CopyDressStartPrepared = false;
		mDressController = TallenorDressController.SharedController;
		mDressAssetManager = TallenorDressAssetManager.SharedManager;
		mData = GameData.SharedData;
		mCharacterRootTrans.gameObject.SetActive(true);
		mCharacterTrans.gameObject.SetActive(true);
		mSpaPropManager = new SpaPropManager();
		mSpaCategoryPropModels = mSpaPropManager.SpaCategoryPropModels();
		mScore = GameScoreManager.SharedScore;
		// Keys must equal the category names held in mCurrItemDataName. OnOperationFinished marks
		// a step done by string match, and GetNextOperation looks steps up by the same names.
		mOperationsResults = new Dictionary<string, bool>();
		mOperationsResults.Add("cleanser", false);
		mOperationsResults.Add("corneum", false);
		mOperationsResults.Add("pimple", false);
		mOperationsResults.Add("mask", false);
		mOperationsResults.Add("steam", false);
		mOperationsResults.Add("pouch", false);
		mOperationsResults.Add("concealer", false);
		mOperationsResults.Add("perfume", false);

		// Face categories get 6 marks and pouch and concealer get 2. IsHitMark indexes the
		// position tables with i below marksResults.Length, so each table needs at least that many
		// rows.
		mMarksResults = new List<MarksResult>();
		mCleanserSmearResult = new MarksResult(6);
		mMarksResults.Add(mCleanserSmearResult);
		mCleanserScourResult = new MarksResult(6);
		mMarksResults.Add(mCleanserScourResult);

		mPimpleSmearResult = new MarksResult(6);
		mMarksResults.Add(mPimpleSmearResult);
		mPimpleScourResult = new MarksResult(6);
		mMarksResults.Add(mPimpleScourResult);

		mCorneumSmearResult = new MarksResult(6);
		mMarksResults.Add(mCorneumSmearResult);
		mCorneumScourResult = new MarksResult(6);
		mMarksResults.Add(mCorneumScourResult);

		mMaskSmearResult = new MarksResult(6);
		mMarksResults.Add(mMaskSmearResult);
		mMaskScourResult = new MarksResult(6);
		mMarksResults.Add(mMaskScourResult);

		mPouchSmearResult = new MarksResult(2);
		mMarksResults.Add(mPouchSmearResult);

		mConcealerSmearResult = new MarksResult(2);
		mMarksResults.Add(mConcealerSmearResult);
	}

	/// <summary>
	/// Scene initialization is held back until the dress controller reports that all basic dress
	/// preparation is finished.
	/// </summary>
	protected override bool IsSceneReadyForInitialization
	{
		get
		{
			if (!mDressController.AllBasicDressPrepareIsReady)
			{
				return false;
			}

			return base.IsSceneReadyForInitialization;
		}
	}

	protected override void InitSceneElementTypes()
	{
		base.InitSceneElementTypes();

		mOwnedSceneElementTypes |=
			TallenorSceneManagerBase.SceneElementType.UI |
			TallenorSceneManagerBase.SceneElementType.Content |
			TallenorSceneManagerBase.SceneElementType.Background;
	}

	/// <summary>
	/// Brings the background nearer by a factor of 1.5. For example, a base distance of 15 becomes
	/// 10.
	/// </summary>
	protected override void InitBackgroundDistance()
	{
		base.InitBackgroundDistance();

		mBackgroundDistance /= 1.5f;
	}

	protected override void InitBackground()
	{
		base.InitBackground();

		// The background is stretched 1.2 times horizontally and shifted 0.1 to the right, so its
		// edges stay covered while the character is focused and moved.
		mBackground = GenerateBackgroundUiTexture(new Vector3(1.2f,1.0f,1.0f), 0, null, backgroundResourceName);
		mBackground.transform.localScale = new Vector3(1.2f,1.0f,1.0f);
		TallenorGlobalDefs.NormalizeUITextureUVRect(mBackground, false);
		mBackgroundTrans = mBackground.transform;
		mBackgroundTrans.localPosition = new Vector3(0.1f,0.0f,0.0f);

		mBackgroundEdgeRatio = 0.9f;

		// Half the height of the reference band. With a scale Y of 1 and a texture height of 1000,
		// this gives 1000 * 0.9 / 2 = 450 units above and below the centre.
		var tLength = mBackgroundTrans.localScale.y * mBackground.height * mBackgroundEdgeRatio / 2.0f;

		var tWorldPos = mBackgroundTrans.localPosition;
		tWorldPos.y += tLength;
		tWorldPos = mBackgroundRootTrans.TransformPoint(tWorldPos);
		// The point is converted from background-local to world space and then to screen space.
		// Only its Y value is kept as the upper edge reference.
		var tScreenPos = mMainCamera.WorldToScreenPoint(tWorldPos);
		mBackgroundUpperEdgeScreenPosY = tScreenPos.y;

		tWorldPos = mBackgroundTrans.localPosition;
		tWorldPos.y -= tLength;
		tWorldPos = mBackgroundRootTrans.TransformPoint(tWorldPos);
		tScreenPos = mMainCamera.WorldToScreenPoint(tWorldPos);
		mBackgroundLowerEdgeScreenPosY = tScreenPos.y;
	}

	/// <summary>
	/// The background object is destroyed before the base cleanup runs, and the field is cleared so
	/// a second call does nothing.
	/// </summary>
	protected override void CleanBackground()
	{
		if (mBackground != null)
		{
			UnityEngine.Object.Destroy(mBackground.gameObject);
			mBackground = null;
		}

		base.CleanBackground();
	}

	/// <summary>
	/// Coroutine started at the end of InitContent. It waits for the clone's dress items, parents
	/// the clone under the character root and swaps the replacement style items in. It then adds a
	/// MeshCollider to the MegaMorph mesh so raycasts return texture coordinates, builds both paint
	/// kits and pre-paints every start mask. Finally it creates the nozzle and reapplies the
	/// colours and morphs saved from the original character.
	/// </summary>
	IEnumerator createCharacter()
	{
		while (mDressController.AllWillAddedStyleItemsIsReady == false)
		{
			yield return new WaitForEndOfFrame();
		}
		// roleTemp is created in InitContent before this coroutine starts, so it is non-null here.
		roleTemp.transform.parent = mCharacterRootTrans;
		roleTemp.tag = "Player";
		mStoogeTrans = roleTemp.transform;
		mDressController.StopCharacterIdleAnimation(false);

		mStoogeTrans.gameObject.SetActive(true);
		var tReplaceItems = new Dictionary<string, string>();
		tReplaceItems.Add("towel", "wing_001");
		// Requests the replacement items. The second wait loop blocks until they have loaded, and
		// only then does UpdateStyleItems apply them.
		mDressController.PrepareDesignStyleItems(tReplaceItems);

		while (!mDressController.AllWillAddedStyleItemsIsReady)
		{
			yield return new WaitForEndOfFrame();
		}

		mDressController.UpdateStyleItems(false, false);

		mCharacterAnimationPlayer = roleTemp.GetComponent<TallenorRoleIdleAnimationPlayer>();
		var tMegaMorph = mCharacterAnimationPlayer.GetComponentInChildren<MegaMorph>();
		makeupTarget = tMegaMorph.gameObject;

		// The collider uses the skinned mesh's shared mesh, which does not follow later skinning
		// deformation. mMeshCollider, mTargetCollider and tMeshCollider all end up referring to
		// the collider added here.
		mMeshCollider = makeupTarget.AddComponent<MeshCollider>();
		var tSkinnedMeshRenderer = makeupTarget.GetComponent<SkinnedMeshRenderer>();
		var tMeshCollider = makeupTarget.GetComponent<MeshCollider>();
		tMeshCollider.sharedMesh = tSkinnedMeshRenderer.sharedMesh;

		// Two kits target the same object: the main kit paints the base material layers, and the
		// detail kit paints the _DetailTex1 texture. PreparePaint later chooses between them per
		// category.
		mMainMakeupKit = new TallenorMakeupPaintKit(makeupTarget);
		mDetailTexMakeupKit = new TallenorMakeupPaintKit(makeupTarget, "_DetailTex1");

		mTargetCollider = makeupTarget.GetComponent<MeshCollider>();
		mNozzleLookAtGameObject = TallenorGlobalDefs.AddChild(roleTemp, "nozzleLookAt", null);
		// Invisible child on the clone's head area. The nozzle's LookAtTarget aims at it while
		// being dragged.
		mNozzleLookAtGameObject.transform.localPosition = new Vector3(0, 0.5732f, -0.05f);


		mSteamParticleSystemClone = TallenorGlobalDefs.AddChild(mPropRootTrans.gameObject, SteamParticleSystem);
		mSteamParticleSystemClone.transform.localEulerAngles = new Vector3(-90.0f, 90.0f, 0.0f);
		mPerfumeParticleSystemClone = TallenorGlobalDefs.AddChild(mPropRootTrans.gameObject, PerfumeParticleSystem);

		// Constructing MakeupStepData loads the default brush and erase textures. It must exist
		// before SwitchMakeupStepCategory writes into it below.
		mCurrMakeupStepData = new MakeupStepData();

		// Pre-paints every category that has a start mask, so the face begins dirty, spotted and
		// so on. Each pass switches the main kit to that category's layer and mask.
		foreach (var sCPM in mSpaCategoryPropModels) {
			if (string.IsNullOrEmpty(sCPM.startMaskPath))
			{
				continue;
			}

			SwitchMakeupStepCategory(sCPM);

			// A brush twice the screen width painted once at UV (0.5, 0.5) covers the whole
			// canvas. The start mask is therefore stamped over the entire layer in one stroke.
			mMakeupKit.CurrentBrush.Size = Screen.width * 2;
			// Pimples are stamped at the six random UV positions from mData.mRandPimplePos, first
			// with the start mask on the pimple layer. The same six points are then stamped on
			// layer 103 with pimple_002, so both layers share positions with the later hit tests.
			if (sCPM.category == "pimple")
			{
				mMakeupKit.CurrentBrush.Size = 32;
				for (int i = 0; i < 6; i++)
				{
					MakeupKit.Paint(new Vector2(mData.mRandPimplePos[i, 0], mData.mRandPimplePos[i, 1]));
					MakeupKit.PaintEnd();
				}
				mCurrMakeupStepData.layerId = 103;
				mCurrMakeupStepData.canvasMask = mPimple002;
				mCurrMakeupStepData.patternMask = mPimple002;
				mMakeupKit.SetCurrentCanvasLayer(mCurrMakeupStepData.layerId);
				mMakeupKit.CurrentPaintMask = new TallenorMakeupMask(mCurrMakeupStepData.canvasMask);
				mMakeupKit.CurrentPattern = new TallenorMakeupPattern(mCurrMakeupStepData.patternMask, mCurrMakeupStepData.patternFillMode);
				mMakeupKit.CurrentBrush.Size = 32;

				for (int i = 0; i < 6; i++)
				{
					MakeupKit.Paint(new Vector2(mData.mRandPimplePos[i, 0], mData.mRandPimplePos[i, 1]));
					MakeupKit.PaintEnd();
				}
			}
			else
			{
				MakeupKit.Paint(new Vector2(0.5f, 0.5f));
				MakeupKit.PaintEnd();
			}

		}

		// After pre-painting, the detail kit becomes the default. PreparePaint switches to the
		// main kit only for pimple, pouch and concealer.
		mMakeupKit = mDetailTexMakeupKit;
		// The nozzle starts parked at local x = -0.3. ClickSwitchCategory moves it to 0 when a
		// washable category (cleanser, corneum, mask) is chosen. PlayUpdate also waits for this
		// object to exist before play begins.
		mNozzleRes = TallenorGlobalDefs.AddChild(mNozzleRootTrans.gameObject, Resources.Load("Prop/nozzle_001", typeof(GameObject)) as GameObject);
		mNozzleResTweenScale = mNozzleRes.GetComponent<TweenScale>();
		mNozzleRes.transform.localPosition = new Vector3(-0.3f, 0.0f, 0.0f);
		mNozzleRes.transform.localEulerAngles = new Vector3(-43.5f, -100.4f, -84.6f);
		mNozzleRes.transform.localScale = new Vector3(0.08f, 0.08f, 0.08f);
		mNozzleParticle = mNozzleRes.GetComponentInChildren<ParticleSystem>();
		showerhead = mNozzleRes.GetComponentInChildren<TallenorMakeupShowerhead>();

		mCharacterAnimationPlayer.UpdateAnimationDatas(mData.CharacterSpaEyeAnimPlayerData, true, true);
		// Places and scales the character root for the close-up spa view. CleanContent resets it
		// to the origin and scale 1.
		mCharacterRootTrans.transform.position = new Vector3(0.05f,-3.15f,0.0f);
		mCharacterRootTrans.transform.localScale = new Vector3(6.0f,6.0f,6.0f);

		// Tells the main controller that the clone has been prepared.
		mGameMainController.CopyDressStartPrepared = true;

		// Reapplies the hair, face and body colours and the morph values that InitContent read
		// from the original character before the dress controller was pointed at the clone.
		var tHairRenderer = FindCurDressedStyleMeshRenderer("hair");
		if (tHairRenderer != null) {
			tHairRenderer.material.SetColor("_Graycolor", mHairColor);
		}
		var tFaceRenderer = FindCurDressedStyleMeshRenderer("face");
		if (tFaceRenderer != null) {
			tFaceRenderer.material.color = mFaceColor;
			for (int i=0; i < mMegaMorphs.Length; i++) {
				tFaceRenderer.gameObject.GetComponent<MegaMorph>().SetPercent(i, mMegaMorphs[i]);
			}
		}

		var tBodyRenderer = FindCurDressedStyleMeshRenderer("body");
		if (tBodyRenderer != null) {
			tBodyRenderer.material.color = mBodyColor;
		}

		// Requires the clone to have eyelash and eyecolor items dressed, because their renderers
		// are used without a null check.
		var tEyelashRenderer = FindCurDressedStyleMeshRenderer("eyelash");
		for (int i=0; i < mEyelashMegaMorphs.Length; i++) {
			tEyelashRenderer.gameObject.GetComponent<MegaMorph>().SetPercent(i, mEyelashMegaMorphs[i]);
		}

		var tEyecolorRenderer = FindCurDressedStyleMeshRenderer("eyecolor");
		for (int i=0; i < mEyeColorMegaMorphs.Length; i++) {
			tEyecolorRenderer.gameObject.GetComponent<MegaMorph>().SetPercent(i, mEyeColorMegaMorphs[i]);
		}

	}

	/// <summary>
	/// Captures the original character's look, hides it and instantiates mDollPrefab as a clone
	/// named stooge. It points the dress controller at the clone, loads the water, dust and pimple
	/// textures, then starts createCharacter. The colours and morphs must be read before
	/// SetDressCharacter switches the controller's target.
	/// </summary>
	protected override void InitContent()
	{
		base.InitContent();
		mDressController.UpdateStyleItems(true, true, true);
		mDressController.StopCharacterIdleAnimation(false);

		// Save current dress status.
		var tHairRenderer = FindCurDressedStyleMeshRenderer("hair");
		if (tHairRenderer != null) {
			mHairColor = tHairRenderer.material.GetColor("_Graycolor");
		}
		var tFaceRenderer = FindCurDressedStyleMeshRenderer("face");
		if (tFaceRenderer != null) {
			mFaceColor = tFaceRenderer.material.color;
		}
		var tBodyRenderer = FindCurDressedStyleMeshRenderer("body");
		if (tBodyRenderer != null) {
			mBodyColor = tBodyRenderer.material.color;
		}
		// The face renderer is dereferenced here without a null check, so a dressed face item is
		// required.
		var tFaceMegaMorph = tFaceRenderer.gameObject.GetComponent<MegaMorph>();
		for (int i=0; i < mMegaMorphs.Length; i++) {
			mMegaMorphs[i] = tFaceMegaMorph.GetPercent(i);
		}
		var tEyelashRenderer = FindCurDressedStyleMeshRenderer("eyelash");
		var tEyelashMegaMorph = tEyelashRenderer.gameObject.GetComponent<MegaMorph>();
		for (int i=0; i < mEyelashMegaMorphs.Length; i++) {
			mEyelashMegaMorphs[i] = tEyelashMegaMorph.GetPercent(i);
		}
		var tEyecolorRenderer = FindCurDressedStyleMeshRenderer("eyecolor");
		var tEyecolorMegaMorph = tEyecolorRenderer.gameObject.GetComponent<MegaMorph>();
		for (int i=0; i < mEyeColorMegaMorphs.Length; i++) {
			mEyeColorMegaMorphs[i] = tEyecolorMegaMorph.GetPercent(i);

		}

		mCharacterTrans.gameObject.SetActive(false);

		// Create a temporary object in-place.
		roleTemp = UnityEngine.Object.Instantiate(mDollPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		roleTemp.name = "stooge";
		roleTemp.AddComponent<TallenorRoleIdleAnimationPlayer>();
		mAnimRole = new TallenorAnimationFlowRole(roleTemp, mData.CharacterRootBoneName);

		// From here on, dress operations affect the clone rather than the hidden original. PlayEnd
		// points the controller back at mCharacterTrans.
		mDressController.SetDressCharacter(mAnimRole.RoleObject.transform, mData.CharacterRootBoneName);
		mDressController.PrepareBasicDress();


		mPimple001 = Resources.Load("Spa/pimple_001") as Texture2D;
		mPimple002 = Resources.Load("Spa/pimple_002") as Texture2D;


		// 去水痕
		if (mWaterTallenorMakeupMask == null)
		{
			mWaterTallenorMakeupMask = new TallenorMakeupMask(Resources.Load("Spa/water_001") as Texture2D);
		}
		if (mWaterTallenorMakeupPattern == null )
		{
			mWaterTallenorMakeupPattern = new TallenorMakeupPattern(Resources.Load("Spa/water_001") as Texture2D,TallenorMakeupPattern.FillMode.CanvasArea);
		}
		if (mNozzleCleanTallenorMakeupBrush == null)
		{
			mNozzleCleanTallenorMakeupBrush = new TallenorMakeupBrush(Resources.Load("brush/brush_a10") as Texture2D);
		}

		// 初始化身体上的灰尘
		if (mDustTallenorMakeupMask == null)
		{
			mDustTallenorMakeupMask = new TallenorMakeupMask(Resources.Load("Spa/cleanser_002") as Texture2D);
		}
		if (mDustTallenorMakeupPattern == null )
		{
			mDustTallenorMakeupPattern = new TallenorMakeupPattern(Resources.Load("Spa/cleanser_002") as Texture2D,TallenorMakeupPattern.FillMode.CanvasArea);
		}

		StartCoroutine ( createCharacter());

		// Created here; CleanSign and CleanUI dereference this list.
		mSignObj = new List<GameObject> ();
	}

	/// <summary>
	/// Scores the run and tears down everything the scene spawned. Each finished operation is worth
	/// 5 points, so finishing cleanser, corneum and pimple gives 15, and the maximum over eight
	/// entries is 40. The score is only reported when it is above zero. After that it destroys
	/// particles, the nozzle, the clone, cucumbers, the ring bar, tray items and paint kits,
	/// restores the character root and unloads assets.
	/// </summary>
	protected override void CleanContent()
	{
		// 计算场景得分
		if (mScore != null)
		{
			int whole = 0;
			List<bool> tempResult = new List<bool>();
			tempResult.AddRange(mOperationsResults.Values);
			foreach (bool tIsDone in tempResult)
			{
				if (tIsDone)whole += 5;
			}
			if (whole > 0)
			{
			mScore.setModelWithoutItem( GameSceneNames.SPA, whole);
			}
		}

		UnityEngine.Debug.LogWarning(mScore.SceneScore( GameSceneNames.SPA));

		if (mPropRootTrans != null)
		{
			// This destroys every GameObject under the prop root that has a ParticleSystem, which
			// includes the steam and perfume clones made in createCharacter.
			foreach (var i in mPropRootTrans.GetComponentsInChildren<ParticleSystem>())
			{
				UnityEngine.GameObject.Destroy(i.gameObject);
			}
			if (resTarget != null)
			{
				resTarget = null;
			}
			TallenorGlobalDefs.CleanUnusedAssets();
		}


		if (mNozzleRes != null)
		{
			UnityEngine.GameObject.Destroy(mNozzleRes);
			mNozzleRes = null;
		}

		mCurrItemDataName = string.Empty;

		if (mDressController != null)
		{
			mDressController.StopCharacterIdleAnimation(true);
		}

		if (mCharacterTrans != null)
		{
			mCharacterTrans.gameObject.SetActive(false);
		}


		if (mStoogeTrans != null)
		{
			UnityEngine.GameObject.Destroy(mStoogeTrans.gameObject);
		}

		if (mCharacterRootTrans != null)
		{
			// Undoes the position and scale that createCharacter set for the spa view, then hides
			// the root.
			mCharacterRootTrans.transform.position = Vector3.zero;
			mCharacterRootTrans.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			mCharacterRootTrans.gameObject.SetActive(false);
		}

		if (roleTemp != null)
		{
			// The idle player is destroyed and the clone is unparented before it is destroyed
			// itself.
			var tCharacterIdleAnimationPlayer = roleTemp.GetComponent<TallenorRoleIdleAnimationPlayer>();
			UnityEngine.Object.Destroy(tCharacterIdleAnimationPlayer);
			roleTemp.transform.parent = null;
			UnityEngine.Object.Destroy(roleTemp);
			roleTemp = null;
		}

		if (mUsedCukeObject != null)
		{

			for (int i = 0; i < mUsedCukeObject.Count; i++ )
			{
				UnityEngine.Object.Destroy(mUsedCukeObject[i]);
			}
		}
		if (mRingProgressBar != null)
		{
			UnityEngine.Object.Destroy(mRingProgressBar);

		}

		if (mNozzleLookAtGameObject != null)
		{
			UnityEngine.Object.Destroy(mNozzleLookAtGameObject);
		}

		mSpaItemPropModel = null;
		mCurrTallenorMakeupMask = null;
		mCurrTallenorMakeupPattern = null;
		mWaterTallenorMakeupMask = null;
		mWaterTallenorMakeupPattern = null;
		mDustTallenorMakeupMask = null;
		mNozzleCleanTallenorMakeupBrush = null;
		if (mDustTallenorMakeupPattern != null)
		{
			mDustTallenorMakeupPattern = null;
		}

		if (resTargets != null)
		{
			// Destroys each tray instance and frees its paint kit. Entries are nulled before the
			// list itself is dropped.
			for (int i  = 0; i < resTargets.Count; i++)
			{

				UnityEngine.Object.Destroy(resTargets[i].Instance);
				resTargets[i].DestoryPaintKit();
				resTargets[i] = null;
			}
			resTargets = null;
			UnityEngine.Resources.UnloadUnusedAssets();
		}


		MakeupKit = null;
		mMakeupKit = null;
		mMainMakeupKit = null;
		mDetailTexMakeupKit = null;

		if (mCukeObjs != null)
		{
			foreach (var i in mCukeObjs) {
				UnityEngine.Object.Destroy(i);
			}
			mCukeObjs = null;
		}



		if (PimpleParticleSystemObject != null)
		{
			UnityEngine.Object.Destroy(PimpleParticleSystemObject);
			PimpleParticleSystemObject = null;
		}

		mPimple001 = null;
		mPimple002 = null;

		if (mSpaCategoryPropModels != null)
		{
			// Destroys every item instance across all categories and releases its paint kit, then
			// drops the model list.
			foreach (var i in mSpaCategoryPropModels)
			{
				foreach (var j in i.mItems)
				{
					UnityEngine.Object.Destroy(j.Instance);
					j.Instance = null;
					j.DestoryPaintKit();
				}
			}
			mSpaCategoryPropModels = null;
		}



		base.CleanContent();

		// Step textures are unloaded after the base cleanup, and unused assets are then purged and
		// a garbage collection forced.
		CleanAssets();

		UnityEngine.Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	/// <summary>
	/// Unloads the four textures of the last loaded makeup step, but only when a step was loaded.
	/// The index is then reset to -1, so a second call skips the unloads.
	/// </summary>
	void CleanAssets()
	{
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

		UnityEngine.Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Assigns the device-matched atlas to every UI sprite that has none and caches the category
	/// panel and its original Y. It hooks the icon panel's appear and disappear events to drive
	/// category switching, and wires the scene's sprite buttons with sound following the music
	/// setting. The tray parent is found by its SpaTray_Item tag.
	/// </summary>
	protected override void InitUI()
	{
		base.InitUI();
		mUiRootTrans.gameObject.name = "UI Root (2D) - Spa";

		mNeedMatchedUIAtlas =  TallenorPlatformSpecialSettings.LoadResourceMatchDevice<UIAtlas>(needMatchedUIAtlasResourceName);
		UISprite[] tSprites = mUiRootTrans.GetComponentsInChildren<UISprite>(true);
		if (tSprites != null && tSprites.Length > 0)
		{
			foreach (var tSprite in tSprites)
			{
				if (tSprite.atlas == null)
				{
					tSprite.atlas = mNeedMatchedUIAtlas;
				}
			}
		}


		var tDressCategoryPanelObj = GameObject.FindWithTag("UIPanel_DressCategory");
		mUiDressCategoryPanel = tDressCategoryPanelObj.GetComponent<UIPanel>();
		mUiDressCategoryPanelOriginPosY = mUiDressCategoryPanel.transform.localPosition.y;

		var tDressIconPanelObj = GameObject.FindWithTag("UIPanel_DressIcon");
		mUiDressIconTransition = tDressIconPanelObj.GetComponent<TallenorUITransitionPlayer>();
		mUiDressIconTransition.Appear();
		// These two handlers make up the category switch: a disappear leads to Appear when a click
		// asked for it, and the appearance then rebuilds the tray.
		mUiDressIconTransition.onUIAppeared += OnDressIconPanelAppeared;
		mUiDressIconTransition.onUIDisappeared += OnDressIconPanelDisappeared;

		bool tMusicIsOn = mMainController.MusicIsOn;

		GameUISpriteIDButton[] tButtons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach (var tButton in tButtons)
		{
			tButton.onWidgetClicked += OnSpriteButtonClicked;
			tButton.onWidgetPressed += OnSpriteButtonPressed;

			UIPlaySound tSceneButtonSound = tButton.GetComponent<UIPlaySound>();
			if (tSceneButtonSound != null)
			{
				tSceneButtonSound.enabled = tMusicIsOn;
			}
		}

		PanelSpaItemParent = GameObject.FindWithTag("SpaTray_Item");
	}

	/// <summary>
	/// Destroys the generated category buttons and any hint bubbles. mSignObj is set to null only
	/// when it had entries.
	/// </summary>
	protected override void CleanUI()
	{
		if (mNeedMatchedUIAtlas != null)
		{
			mNeedMatchedUIAtlas = null;
		}
		if (mUiDressCategoryPanel != null)
		{
			var tGrid = mUiDressCategoryPanel.GetComponentInChildren<UIGrid>();
			var tButtons = tGrid.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
			foreach (var i in tButtons)
			{
				i.gameObject.SetActive(false);
				UnityEngine.Object.Destroy(i.gameObject);
			}
			mUiDressCategoryPanel = null;
		}
		if (mSignObj.Count > 0)
		{
			foreach(var i in mSignObj)
			{
				UnityEngine.Object.Destroy(i);
			}
			mSignObj = null;
		}

		base.CleanUI();
	}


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
	#endregion

	#region Scene Play

	protected override void ProcessWhenSceneInited()
	{
		base.ProcessWhenSceneInited();
	}

	public override void SwitchSceneSound(bool pEnabled)
	{
		base.SwitchSceneSound(pEnabled);
	}

	/// <summary>
	/// Starting at -1 lets SwitchDressUICategoryStep increment to step 0. That call builds the
	/// step's categories and enters DressIconPrepare.
	/// </summary>
	protected override void PlayStart()
	{
		base.PlayStart();

		GameMainController.SharedController.PlayBgMusic( GameData.SharedData.BgMusicResourceName(GameBgMusicType.Spa), true);

		mCurrDressUICategoryStepIndex = -1;
		SwitchDressUICategoryStep(true);
	}

	/// <summary>
	/// Only DressIconPrepare is handled. It waits until the category's icon atlases are ready and
	/// the nozzle exists (created at the end of createCharacter), rebuilds the category buttons if
	/// flagged, applies the category and enters DressPlay. Every category switch passes through
	/// this state again.
	/// </summary>
	protected override void PlayUpdate()
	{
		switch (mPlayStatus)
		{
		case PlayStatus.DressIconPrepare:
			if (!mDressController.UiCategoryIconUiAtlasesIsReady(mCurrUICategoryData) || mNozzleRes == null)
			{
				break;
			}

			if (mUICategoryPanelShouldReload)
			{
				SwitchDressUiCategoryButtons(mUiDressCategoryPanel);
				mUICategoryPanelShouldReload = false;
			}
			ClickSwitchCategory();
			mPlayStatus = PlayStatus.DressPlay;
			break;
		}

	}



	/// <summary>
	/// Clears the category state and points the dress controller back at the real character before
	/// the base class ends play.
	/// </summary>
	protected override void PlayEnd()
	{
		mCurrDressUICategoryStepIndex = -1;
		mCurrUICategoryData = null;

		mPlayStatus = PlayStatus.None;
		UpdateDressPanel(true);

		mDressController.SetDressCharacter(mCharacterTrans, mData.CharacterRootBoneName);

		base.PlayEnd();
	}

	#endregion

	#region Touch/Gesture

	protected override void InitSceneGestureTypes()
	{
		base.InitSceneGestureTypes();

		mValidGestureTypes |=
			TallenorGestureType.Tap |
			TallenorGestureType.Drag |
			TallenorGestureType.Down |
			TallenorGestureType.Up;
	}

	protected override void InitSceneGestureMaps()
	{
		base.InitSceneGestureMaps();
		// Registers two-finger drag as the inferior gesture mapped to pinch.
		mInferiorityGestureMaps.Add(TallenorGestureType.Pinch, new TallenorGestureType[] { TallenorGestureType.TwoFingerDrag });
	}
	private bool isNozzleResMoving;
	/// <summary>
	/// An active nozzle drag returns true before the other checks, so the drag keeps receiving
	/// updates and its end phase. Otherwise touch needs DressPlay and allowProcess, which is
	/// cleared while a tray item is held.
	/// </summary>
	protected override bool AllowSceneTouch
	{
		get
		{
			if (isNozzleResMoving)
			{
				return true;
			}

			if (mPlayStatus != PlayStatus.DressPlay)
			{
				return false;
			}

			if (allowProcess == false)
			{
				return false;
			}

			return base.AllowSceneTouch;
		}
	}

	/// <summary>
	/// Casts a ray from the mouse position against the nozzle's collider only, up to distance 100.
	/// A hit plays the nozzle sound and reverses its scale tween. While touch is allowed and the
	/// nozzle exists, the press is reported as handled whether or not it hit.
	/// </summary>
	protected override bool ProcessScenePress(FingerDownEvent pDownEvent)
	{
		if (!AllowSceneTouch)
		{
			return false;
		}

		if (mNozzleRes == null)
		{
			return false;
		}

		var tCollider = mNozzleRes.GetComponent<Collider>();
		Ray ray = UnityEngine.Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition);
		RaycastHit hit;
		if (tCollider.Raycast(ray, out hit, 100)) {
			if (TallenorGlobalDefs.Settings_MusicIsOn)
			{
				mNozzleRes.GetComponent<AudioSource>().Play();
			}

			mNozzleResTweenScale.PlayReverse();
		}

		return true;
	}

	protected override bool ProcessSceneUp(FingerUpEvent pUpEvent)
	{
		if (!AllowSceneTouch)
		{
			return false;
		}

		if (mNozzleRes == null)
		{
			return false;
		}

		var tCollider = mNozzleRes.GetComponent<Collider>();
		Ray ray = UnityEngine.Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition);
		RaycastHit hit;
		// Releasing over the nozzle plays its scale tween forward, the counterpart of the reverse
		// played on press.
		if (tCollider.Raycast(ray, out hit, 100)) {
			mNozzleResTweenScale.PlayForward();
		}

		return true;

	}
	protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture)
	{
		if (!base.ProcessSceneTapAfterBase(pTapGesture))
		{
		}
		return true;
	}
	protected override bool ProcessSceneTapBeforeBase(TapGesture pTapGesture)
	{
		if (!base.ProcessSceneTapBeforeBase(pTapGesture))
		{
		}

		return true;
	}



	/// <summary>
	/// Drags either move the nozzle, when the drag starts on it, or turn and tilt the character.
	/// Starting on the nozzle focuses the camera, closes the eyes, aims the nozzle at the head
	/// point, starts water and, for washable items, subscribes the shower collision handler. Ending
	/// restores everything and finishes the step if the rinse completed.
	/// </summary>
	protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture)
	{
		if (base.ProcessSceneDragAfterBase(pDragGesture))
		{
			return true;
		}

		if (!AllowSceneTouch)
		{
			return false;
		}

		if (mNozzleRes == null)
		{
			return false;
		}

		var tCollider = mNozzleRes.GetComponent<Collider>();
		Ray ray = UnityEngine.Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition);

		switch(pDragGesture.Phase)
		{
		case ContinuousGesturePhase.Started:
			{
				RaycastHit hit;
				if (tCollider.Raycast(ray, out hit, 100)) {
					var posInfo = mDressAssetManager.GetDressCategoryInfo(mCurrItemDataName);
					StartCoroutine(FocusSceneContent(posInfo.focusPos, Vector3.one * posInfo.focusScale,posInfo.focusAngle, 0.3f));
					isNozzleResMoving = true;
					StartCoroutine(PalyOperationAnimationThenPause(mData.mCharacterClosedEyes.AnimName));

					var tLookAt = mNozzleRes.GetComponent<LookAtTarget>();
					tLookAt.enabled = true;
					tLookAt.target = this.mNozzleLookAtGameObject.transform;
					// The offset between finger and nozzle is stored so the nozzle does not jump
					// under the finger. If the finger's world X is 1.2 and the nozzle is at 1.0,
					// the offset is 0.2, and a later finger X of 1.5 puts the nozzle at 1.3.
					mItemOriginPosition = mNozzleRes.transform.localPosition;

					var tPosition = mNozzleRes.transform.position;
					var tPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, pDragGesture.Position, tPosition.z);
					mNozzleTargetOffsetX = tPos.x - tPosition.x;
					mNozzleTargetOffsetY = tPos.y - tPosition.y;


					mNozzleParticle.Play();
					if (TallenorGlobalDefs.Settings_MusicIsOn)
					{
						mNozzleParticle.gameObject.GetComponentInChildren<AudioSource>().Play();
					}

					// 切换道具自动清除身上的珠子
					if (mCurrItemDataName == "mask" && mCukeObjs != null && mCukeObjs.Count > 0)
					{
						StartCoroutine(CleanUsedCukeObject());
					}

					// 用喷头直接洗脸时要去出故障水
					if ( mSpaItemPropModel != null &&(mSpaItemPropModel.mSpaCategoryPropModel.category == "mask" ||  mSpaItemPropModel.mSpaCategoryPropModel.category == "cleanser" ||  mSpaItemPropModel.mSpaCategoryPropModel.category == "corneum"))
					{
						// Rinsing only applies when the dragged item belongs to the category
						// currently in the tray, compared by layer. resTargets must therefore be
						// non-empty here.
						if (mSpaItemPropModel.mSpaCategoryPropModel.layer == resTargets[0].mSpaCategoryPropModel.layer)
						{
							mWaterUsed = true;
							// Dust on layer 1 is erased the first time a cleanser rinse starts.
							// The flag keeps later rinses from repeating it.
							if (!isDustCleaned) {
								CleanDust();
							}
							showerhead.OnShowerCollision += OnShowerCollision;
						}
					}
				}
				else
				{
					// While a cucumber sits in either slot, character drags are ignored.
					if (mLeftCuke || mRightCuke)
					{
						return false;
					}

					if (mContentIsFocusing)
					{
						mContentFocusForceStop = true;
					}
					// The drag axis is fixed at the start. A delta of (8, 3) rotates the
					// character, while (2, -5) tilts it, and a negative Y later plays the bow
					// reversal.
					mIsDragRotating = Mathf.Abs(pDragGesture.DeltaMove.x) > Mathf.Abs(pDragGesture.DeltaMove.y);
					mDelataMoveY = pDragGesture.DeltaMove.y;
					mAniPlayed = false;
				}
			}
			break;
		case ContinuousGesturePhase.Updated:
			if (isNozzleResMoving)
			{
				var tPosition = mNozzleRes.transform.position;
				// LimitRange clamps the finger position to the central screen area before it is
				// converted to world space. The stored offset then keeps the grab point.
				var tPos = TallenorGlobalDefs.GetWorldPos(mMainCamera, LimitRange(pDragGesture.Position), tPosition.z);
				mNozzleRes.transform.position = new Vector3(tPos.x - mNozzleTargetOffsetX, tPos.y - mNozzleTargetOffsetY, tPos.z);
			}
			else
			{
				if (mLeftCuke || mRightCuke)
				{
					return false;
				}

				if (mIsDragRotating)
				{
					// Half the horizontal pixel delta becomes degrees of yaw. Dragging 40 pixels
					// right turns the clone by -20 degrees.
					roleTemp.transform.Rotate(0.0f, -pDragGesture.DeltaMove.x / 2.0f, 0.0f);
				}
				else
				{
					if (!mAniPlayed)
					{
						if (mDelataMoveY >= 0.0)
						{
							StopAniPlayOperationAni(mData.mCharacterLookUp.AnimName);
						}
						else
						{
							StopAniPlayOperationAni(mData.mCharacterBow.AnimName);
						}
						mAniPlayed = true;
					}
				}
			}

			break;
		case ContinuousGesturePhase.Ended:

			if (isNozzleResMoving)
			{
				// Reopens the eyes. Idle animation only resumes if no close-eyes pause is still
				// running.
				StartCoroutine(PalyOperationAnimationThenReStart(mData.mCharacterOpenEyes.AnimName));
				isNozzleResMoving = false;
				mNozzleParticle.Stop();
				mNozzleParticle.gameObject.GetComponentInChildren<AudioSource>().Stop();
				showerhead.OnShowerCollision -= OnShowerCollision;
				var tLookAt = mNozzleRes.GetComponent<LookAtTarget>();
				tLookAt.enabled = false;
				mItemOriginPosition = Vector3.zero;
				// Restores the parked rotation and tweens the nozzle back to its local origin over
				// 0.3 s.
				mNozzleRes.transform.localEulerAngles = new Vector3(-43.5f, -100.4f, -84.6f);
				iTween.MoveTo(mNozzleRes, iTween.Hash("position", new Vector3(-0.0f, 0.0f, 0.0f), "movetopath", false, "islocal", true, "time", 0.3f));

				// isCollisionFinished is set by OnShowerCollision once the rinse is complete. The
				// step is finished only on release, so the water stops first.
				if (isCollisionFinished)
				{
					isCollisionFinished = false;
					mCukeFinished = false;
					OnOperationFinished();
				}
				mNozzleResTweenScale.PlayForward();

			}
			else
			{
				if (mLeftCuke || mRightCuke)
				{
					return false;
				}

				// A vertical drag plays the reverse look-up or bow animation chosen by the sign of
				// the first delta, then the drag hint is marked as used.
				if (!mIsDragRotating)
				{
					if (mDelataMoveY >= 0.0)
					{
						StartCoroutine(PalyOperationAnimation(mData.mCharacterReLookUp));
					}
					else
					{
						StartCoroutine(PalyOperationAnimation(mData.mCharacterReBow));
					}
				}
				mGameMainController.GesturePromptGestureUsed(SceneId, TallenorGestureType.Drag);
			}
			break;
		}
		return true;
	}

	protected override bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture)
	{
		if (!base.ProcessScenePinchAfterBase(pPinchGesture))
		{
		}
		return true;
	}

	#endregion

	#region UI Event

	/// <summary>
	/// UI is locked during a nozzle drag and during the automatic advance to the next category
	/// (isAutoToNexting), as well as outside DressPlay.
	/// </summary>
	protected override bool AllowUITouch
	{
		get
		{

			if (mPlayStatus != PlayStatus.DressPlay)
			{
				return false;
			}

			if (allowProcess == false)
			{
				return false;
			}

			if (isNozzleResMoving)
			{
				return false;
			}

			if (isAutoToNexting)
			{
				return false;
			}

			return base.AllowUITouch;
		}
	}

	private  void OnDressCategoryPanelAppeared(TallenorUITransitionPlayer pPanel)
	{
	}

	private  void OnDressCategoryPanelDisappeared(TallenorUITransitionPlayer pPanel)
	{
	}

	/// <summary>
	/// Ignores clicks on the already selected button. It remembers the previous category so
	/// ClickSwitchCategory can clean up after it, selects the new one and enters DressIconPrepare.
	/// The icon panel is hidden first, and its disappear and appear chain then rebuilds the tray.
	/// </summary>
	private void OnDressCategoryButtonClicked(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem)
	{
		if (!AllowUITouch)
		{
			return;
		}

		if (pItem == mCurrSelectedCategoryButton)
		{
			return;
		}

		mCurrUIPlayTween = pItem.gameObject.GetComponentInChildren<UIPlayTween>();

		SwitchUICategoryButton((GameUIDressCategoryFrameSpriteButton)pItem);
		mCurrSelectedCategoryButton = (GameUIDressCategoryFrameSpriteButton)pItem;

		mLastItemDataName = mCurrItemDataName;

		mCurrItemDataName = mCurrSelectedCategoryButton.ItemData.Name;

		UpdateDressPanel(false);

		if (mUiDressIconTransition.IsHided)
		{
			// If the panel is already hidden, no disappear event will arrive, so the handler is
			// called directly. The flag is set before that call so the handler shows the panel
			// again.
			mIsClickSwitchCategory = true;
			OnDressIconPanelDisappeared();
		}
		else
		{
			mUiDressIconTransition.Disappear();
		}
		mPlayStatus = PlayStatus.DressIconPrepare;

		mIsClickSwitchCategory = true;
	}

	private bool mIsClickSwitchCategory;
	private bool isCollisionFinished;
	/// <summary>
	/// Rebuilds the tray only when there was a previous category. The very first category is built
	/// directly in ClickSwitchCategory, where mLastItemDataName is still empty.
	/// </summary>
	private void OnDressIconPanelAppeared(TallenorUITransitionPlayer pPanel = null)
	{
		if (!string.IsNullOrEmpty(mLastItemDataName))
		{
			switchCategory();
			mIsClickSwitchCategory = false;
		}

	}

	/// <summary>
	/// Hiding the panel always clears the current step's finished flag. The panel only reappears
	/// when the hide came from a category switch.
	/// </summary>
	private void OnDressIconPanelDisappeared(TallenorUITransitionPlayer pPanel = null)
	{
		mIsCurrentMaskFinished = false;
		if (mIsClickSwitchCategory)
		{
			mUiDressIconTransition.Appear();
		}
	}





	/// <summary>
	/// Applies a newly selected category. It destroys box-collider props under the prop root,
	/// defaults to cleanser and undoes the previous category's layers. It moves the nozzle in or
	/// out as needed, shows a hint bubble and clears the tray. The tray itself is rebuilt here only
	/// on the first entry; later entries wait for the icon panel to appear.
	/// </summary>
	private void ClickSwitchCategory()
	{
		foreach (var objs in mPropRootTrans.GetComponentsInChildren<BoxCollider>())
		{
			UnityEngine.Object.Destroy(objs.gameObject);
		}

		if (resTarget != null)
		{
			resTarget = null;
		}

		if (string.IsNullOrEmpty(mCurrItemDataName))
		{
			mCurrItemDataName = "cleanser";
		}

		// Leaving a washable category parks the nozzle and erases the product layer, the water
		// layer and the cucumber sprite state, since those layers belong to the finished step.
		if (mLastItemDataName == "cleanser" || mLastItemDataName == "mask" || mLastItemDataName == "corneum")
		{
			iTween.MoveTo(mNozzleRes, iTween.Hash("position", new Vector3(-0.3f, 0.0f, 0.0f), "movetopath", false, "islocal", true, "time", 0.5f));
			// canvas data改变 清掉步骤中的面膜
			CleanMask();
			CleanWater();
			CleanCukes();

		}
		// The mask step leaves idle animation off, so it is switched back on when leaving mask.
		if (mLastItemDataName == "mask")
		{
			mCharacterAnimationPlayer.enabled = true;
			mCharacterAnimationPlayer.SwitchAnimation(true);

		}
		if (mCurrItemDataName == "mask" || mCurrItemDataName == "cleanser" || mCurrItemDataName == "corneum")
		{
			// The nozzle only slides in when the category actually changed, which avoids
			// restarting its tween on a repeated selection.
			if (mNozzleRes != null && ( mLastItemDataName != mCurrItemDataName ))
			{
				iTween.MoveTo(mNozzleRes, iTween.Hash("position", new Vector3(0.0f, 0.0f, 0.0f), "movetopath", false, "islocal", true, "time", 0.5f));
			}
		}



		CleanSign();

		if (mCurrItemDataName == "pouch" && ! pouchSignUsed)
		{

			StartCoroutine(CreatSignObj(mCurrItemDataName,"sign_yandai"));

		}

		if (mCurrItemDataName == "concealer" && !concealerSignUsed)
		{
			mSignObj.Add(TallenorGlobalDefs.AddChild(mUiRootTrans.gameObject, Resources.Load("sign_queban") as GameObject));
		}

		ClearItemObjFun();


		if (string.IsNullOrEmpty(mLastItemDataName ))
		{
			switchCategory();
		}


		mPropIsMoving = false;
		mCukeFinished = false;
		TallenorGlobalDefs.CleanUnusedAssets();
	}
		// 气泡
	private bool isReadyToShowingSign;

	/// <summary>
	/// Waits 0.5 s and adds the bubble only if the same category is still selected, so switching
	/// quickly does not leave a stale bubble.
	/// </summary>
	IEnumerator CreatSignObj(string pItemName, string pRes)
	{
		isReadyToShowingSign = true;
		yield return new WaitForSeconds(0.5f);
		if (pItemName == mCurrItemDataName)
		{
			mSignObj.Add(TallenorGlobalDefs.AddChild(mUiRootTrans.gameObject, Resources.Load (pRes) as GameObject));
		}
	}




	/// <summary>
	/// Rebuilds the tray for the current category. It destroys the previous tray instances, then
	/// spawns one drag button per item of the first category model whose name matches. Each button
	/// gets its atlas, paint-kit data, voice clip and NGUI press and drag callbacks. If no model
	/// matches, resTargets becomes an empty list.
	/// </summary>
	private void switchCategory()
	{


		if (mCurrSelectedCategoryButton == null)
		{
			mCurrItemDataName = "cleanser";
		}
		else
		{
			mCurrItemDataName = mCurrSelectedCategoryButton.ItemData.Name;
		}

		if (resTargets != null)
		{
			for (int i  = 0; i < resTargets.Count; i++)
			{
				UnityEngine.Object.Destroy(resTargets[i].Instance);
				resTargets[i] = null;
			}
			resTargets = null;
			UnityEngine.Resources.UnloadUnusedAssets();
		}


		bool tMusicIsOn = TallenorGlobalDefs.Settings_MusicIsOn;
		List<SpaItemPropModel> tSpaItemPropModels = new List<SpaItemPropModel>();
		foreach (var spaP in mSpaCategoryPropModels)
		{
			if (spaP.category != mCurrItemDataName)
			{
				continue;
			}
			foreach (var temp in  spaP.Items)
			{

				// 增加一个护肤品
				var trayItem = TallenorGlobalDefs.AddChild(PanelSpaItemParent, UiSpriteButtonSpaItemIcon);
				trayItem.transform.localPosition = temp.texturePos;
				UIPlaySound tButtonSound = trayItem.GetComponentInChildren<UIPlaySound>();
				tButtonSound.enabled = tMusicIsOn;
				var tCpGameUIDragButton = trayItem.GetComponent<GameUIDragButton>();
				tCpGameUIDragButton.ItemUiAtlas = UIAtlasPropUI;
				tCpGameUIDragButton.ItemData = temp;
				tCpGameUIDragButton.ItemData.InitPaintKitData();
				tCpGameUIDragButton.ItemData.Instance = trayItem;
				tSpaItemPropModels.Add(tCpGameUIDragButton.ItemData);

				// 准备护肤品的声音
				var tExpAudioSource = trayItem.GetComponent<AudioSource>();
				tExpAudioSource.loop = false;
				tExpAudioSource.clip = Resources.Load(temp.voice) as AudioClip;

				UIEventListener.Get(tCpGameUIDragButton.ItemData.Instance).onPress = OnPressPropItem;
				UIEventListener.Get(tCpGameUIDragButton.ItemData.Instance).onDragStart = OnDragStartPropItem;
				UIEventListener.Get(tCpGameUIDragButton.ItemData.Instance).onDrag = OnDragUpdatePropItem;
				UIEventListener.Get(tCpGameUIDragButton.ItemData.Instance).onDragEnd = OnDragEndPropItem;
			}
			break;
		}
		// resTargets holds exactly the current tray's items. CleanMask and the nozzle's layer
		// check rely on that.
		resTargets = tSpaItemPropModels;

		var tCategoryInfo = mDressAssetManager.GetDressCategoryInfo(mCurrItemDataName);
		StartCoroutine(FocusSceneContent(tCategoryInfo.focusPos, Vector3.one * tCategoryInfo.focusScale, tCategoryInfo.focusAngle, 0.3f));

	}

	/// <summary>
	/// Cleared when a tray item is pressed and restored on its release. It blocks scene touch and
	/// presses on other tray items while one item is held.
	/// </summary>
	bool allowProcess = true;

	/// <summary>
	/// AllowDragItem is cleared first, so every early return leaves the item undraggable and its
	/// later release is ignored. Mask add items are refused once both cucumbers are placed or the
	/// cucumber step is done. Accepted presses choose the paint kit, focus the camera and spawn any
	/// ring bar.
	/// </summary>
	private void OnPressPropItem(GameObject pGo, bool pStatus)
	{
		var tGameUIDragButton = pGo.GetComponent<GameUIDragButton>();

		if (pStatus)
		{
			tGameUIDragButton.AllowDragItem = false;

			if (!allowProcess) {
				return;
			}

			if (mLeftCuke && mRightCuke || mCukeFinished)
			{
				if (tGameUIDragButton.ItemData.mSpaCategoryPropModel.category == mData.GetCategoryName(GameDressSubCategory.mask) && tGameUIDragButton.ItemData.operateMode == OperateMode.add )
				{

					return;
				}
			}

			if (isNozzleResMoving)
			{
				return;
			}

			allowProcess = false;

			tGameUIDragButton.AllowDragItem = true;

			var tPosInfo = mDressAssetManager.GetDressCategoryInfo(mCurrItemDataName);
			StartCoroutine(FocusSceneContent(tPosInfo.focusPos, Vector3.one * tPosInfo.focusScale, tPosInfo.focusAngle, 0.3f));
			OnPressPropItemManager(tGameUIDragButton);
		}
		else
		{
			// Only a release of the item whose press was accepted reopens processing. This keeps a
			// rejected press from clearing another item's lock.
			if (!tGameUIDragButton.AllowDragItem)
			{
				return;
			}

			if (isNozzleResMoving)
			{
				return;
			}

			allowProcess = true;
		}

		tGameUIDragButton.OnPressItem(pGo, pStatus);
		CleanSign();
	}

		// 拖拽道具
	private void OnDragStartPropItem(GameObject pGo)
	{
		var tGameUIDragButton = pGo.GetComponent<GameUIDragButton>();

		if (!tGameUIDragButton.AllowDragItem)
		{
			return;
		}

		tGameUIDragButton.OnDragItemStart(pGo);
		OnDragStartPropItemManager(tGameUIDragButton);
	}

	private void OnDragUpdatePropItem(GameObject pGo, Vector2 delta)
	{
		var tGameUIDragButton = pGo.GetComponent<GameUIDragButton>();

		if (!tGameUIDragButton.AllowDragItem)
		{
			return;
		}

		tGameUIDragButton.OnDragItemUpdate(pGo, delta);
		OnDragUpdatePropItemManager(tGameUIDragButton);
	}

	/// <summary>
	/// Ends a tray drag. A mask add item (a cucumber) is dropped into a free slot as a new object
	/// and animated there. Any other item stops its sound, reopens the eyes, stops the steam or
	/// perfume particles and removes the ring bar. If the step's marks were completed during the
	/// drag, the step is finished.
	/// </summary>
	private void OnDragEndPropItem(GameObject pGo)
	{
		var tGameUIDragButton = pGo.GetComponent<GameUIDragButton>();

		if (!tGameUIDragButton.AllowDragItem)
		{
			return;
		}

		var categoryName = tGameUIDragButton.ItemData.mSpaCategoryPropModel.category;
		pGo.GetComponent<UISprite>().depth = 0;
		tGameUIDragButton.OnDragItemEnd(pGo);
		if (categoryName == mData.GetCategoryName(GameDressSubCategory.mask) && tGameUIDragButton.ItemData.operateMode == OperateMode.add )
		{


			if (!mLeftCuke  || !mRightCuke)
			{
				// The tray sprite is hidden while the spawned cucumber flies to its slot.
				// MoveCukeToPosition shows it again with the next sprite name.
				pGo.GetComponent<UISprite>().enabled = false;
				var tCukeObj = TallenorGlobalDefs.AddChild(PanelSpaItemParent, mCuke);

				tCukeObj.transform.position = pGo.transform.position;

				tCukeObj.GetComponentInChildren<UISprite>().depth = -51;

				StartCoroutine(MoveCukeToPosition(tCukeObj, tGameUIDragButton));
			}
		}
		else
		{
			if (categoryName == mData.GetCategoryName(GameDressSubCategory.cleanser) ||
			    categoryName == mData.GetCategoryName(GameDressSubCategory.corneum) ||
			    categoryName == mData.GetCategoryName(GameDressSubCategory.mask) && (!mLeftCuke  && !mRightCuke)||
			    categoryName == mData.GetCategoryName(GameDressSubCategory.pouch) )
			{
				StartCoroutine(PalyOperationAnimationThenReStart(mData.mCharacterOpenEyes.AnimName));
			}


			if (pGo.GetComponent<AudioSource>().isPlaying)
			{
				pGo.GetComponent<AudioSource>().Stop();
			}
			PlayAnimationWithStatus(tGameUIDragButton.ItemData, false);
			// The particle checks use mSpaItemPropModel, set at drag start, rather than this
			// button's data.
			if (mSpaItemPropModel.mSpaCategoryPropModel.category == "steam" )
			{
				mSteamParticleSystemClone.GetComponent<ParticleSystem>().Stop();
			}

			if (mSpaItemPropModel.mSpaCategoryPropModel.category == "perfume" )
			{
				mPerfumeParticleSystemClone.GetComponent<ParticleSystem>().Stop();
			}

			if (mRingProgressBar != null)
			{
				UnityEngine.Object.Destroy(mRingProgressBar);
				mRingProgressBar = null;
			}
		}


		if (mIsCurrentMaskFinished)
		{
			StartCoroutine(OnCurrentDragFinished(tGameUIDragButton));
		}
	}

	/// <summary>
	/// Sets the hint flags for pouch and concealer, then waits one frame. Only categories that
	/// finish by dragging (pouch, concealer, pimple, steam, perfume) call OnOperationFinished here.
	/// Cleanser, corneum and mask finish through the nozzle rinse in the drag end handler.
	/// </summary>
	IEnumerator OnCurrentDragFinished(GameUIDragButton pGameUIDragButton)
	{
		if (pGameUIDragButton.ItemData.mSpaCategoryPropModel.category == mData.GetCategoryName(GameDressSubCategory.pouch))
		{
			pouchSignUsed = true;
		}

		if (pGameUIDragButton.ItemData.mSpaCategoryPropModel.category == mData.GetCategoryName(GameDressSubCategory.concealer))
		{
			concealerSignUsed = true;
		}



		yield return new WaitForEndOfFrame();
		if (
			pGameUIDragButton.ItemData.mSpaCategoryPropModel.category == mData.GetCategoryName(GameDressSubCategory.pouch)
			|| pGameUIDragButton.ItemData.mSpaCategoryPropModel.category == mData.GetCategoryName(GameDressSubCategory.concealer)
			|| pGameUIDragButton.ItemData.mSpaCategoryPropModel.category == mData.GetCategoryName(GameDressSubCategory.pimple)
			|| pGameUIDragButton.ItemData.mSpaCategoryPropModel.category == mData.GetCategoryName(GameDressSubCategory.steam)
			|| pGameUIDragButton.ItemData.mSpaCategoryPropModel.category == mData.GetCategoryName(GameDressSubCategory.perfume))
		{
			mIsCurrentMaskFinished = false;
			OnOperationFinished();
		}

	}

	/// <summary>
	/// Chooses the free slot nearer to the drop point. A drop at (0, 40) is 65 from the left slot
	/// and 168 from the right, so it goes left, or right if left is taken. The caller only comes
	/// here when a slot is free. The tray icon name is indexed by the cucumber count after adding,
	/// and after the 0.3 s tween the sound plays and the tray sprite is shown again.
	/// </summary>
	IEnumerator MoveCukeToPosition(GameObject pGo, GameUIDragButton pGameUIDragButton)
	{

		Vector3 tLeftPos = new Vector3(-65.0f, 40, 0);
		Vector3 tRightPos = new Vector3(168.0f, 40, 0);

		Vector3 tTargetPos = Vector3.zero;

		var tCurrPos = pGo.transform.localPosition;
		if (Vector3.Distance(tCurrPos, tLeftPos) <= Vector3.Distance(tCurrPos, tRightPos))
		{
			tTargetPos = !mLeftCuke ?  tLeftPos : tRightPos;
		}
		else
		{
			tTargetPos = !mRightCuke ?  tRightPos : tLeftPos;
		}

		if (tTargetPos == tLeftPos)
		{
			mLeftCuke = true;
		}
		if (tTargetPos == tRightPos)
		{
			mRightCuke = true;
		}

		if (mCukeObjs == null)
		{
			mCukeObjs = new List<GameObject>();
		}
		mCukeObjs.Add(pGo);

		iTween.MoveTo(pGo, iTween.Hash("position", tTargetPos, "islocal", true, "time", 0.3f));

		pGameUIDragButton.iconNormalSpriteName = mCukes[mCukeObjs.Count];

		yield return new WaitForSeconds(0.3f);

		pGameUIDragButton.GetComponent<AudioSource>().loop = false;
		if (TallenorGlobalDefs.Settings_MusicIsOn)
		{
			pGameUIDragButton.GetComponent<AudioSource>().Play();
		}
		pGameUIDragButton.gameObject.GetComponent<UISprite>().enabled = true;

	}

	private void OnDressCategoryButtonPressed(TallenorUIWidget<TallenorUIFrameSpriteButtonData> pItem, bool pIsDown)
	{
	}

	/// <summary>
	/// Next switches to the dress scene. perfume_1 sets SwitchCategory, which PlayUpdate has no
	/// case for, so the status stays there and both touch checks return false until another path
	/// changes it. Unhandled buttons fall through to the base class.
	/// </summary>
	protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
	{
		Debug.LogWarning("ProcessButtonClick");
		bool tIsProcessed = true;
		switch (pButton.ButtonId)
		{
		case GameButtonId.Common_Next:
			GameMainController.SharedController.WillSwitchNextScene(GameSceneId.Dress);
			PlayEnd();
			break;

		case GameButtonId.perfume_1:
			Debug.LogWarning("xiangshui");

			mPlayStatus = PlayStatus.SwitchCategory;
			break;
		default:
			tIsProcessed = false;
			break;
		}

		if (!tIsProcessed)
		{
			tIsProcessed = base.ProcessButtonClick(pButton);
		}

		return tIsProcessed;
	}


	/// <summary>
	/// Moves and scales the character root and turns the clone towards a category's focus pose. X
	/// is always kept, so only Y and Z move. Each frame lerps from the current values with a
	/// growing fraction, which gives an ease-out, and the end snaps to the exact target.
	/// FitToBackgroundEdges runs after every step.
	/// </summary>
	IEnumerator FocusSceneContent(Vector3 pPosition, Vector3 pScale, float pCharacterAngle, float pDuration)
	{
		while (mStoogeTrans == null)
		{
			yield return new WaitForEndOfFrame();
		}

		pPosition.x = mCharacterRootTrans.localPosition.x;
		var tOriginAngle = mStoogeTrans.localEulerAngles;
		tOriginAngle.y = TallenorGlobalDefs.WrapAngle(tOriginAngle.y);
		pCharacterAngle = TallenorGlobalDefs.WrapAngle(pCharacterAngle);
		var tDeltaAngle = TallenorGlobalDefs.WrapAngle(pCharacterAngle - tOriginAngle.y);

		// Fix speed.
		if (pDuration < 0.0f)
		{
			pDuration = Vector3.Distance(pPosition, mCharacterRootTrans.localPosition) / 4.0f;
			pDuration += Vector3.Distance(pScale, mCharacterRootTrans.localScale);
			pDuration += Mathf.Abs(tDeltaAngle) / 90.0f;
			pDuration = Mathf.Clamp(pDuration, 1.0f, 2.0f);
		}
		float tChangeTime = 0f;
		while (tChangeTime < pDuration)
		{
			yield return new WaitForEndOfFrame();
			tChangeTime += Time.deltaTime;
			pPosition.x = mCharacterRootTrans.localPosition.x;
			mCharacterRootTrans.localPosition = Vector3.Lerp(mCharacterRootTrans.localPosition, pPosition, tChangeTime / pDuration);
			mCharacterRootTrans.localScale = Vector3.Lerp(mCharacterRootTrans.localScale, pScale, tChangeTime/pDuration);
			// Both angles were wrapped above, so the lerp takes the shorter way. For example, 350
			// and 10 become -10 and 10 rather than spinning 340 degrees.
			tOriginAngle.y = Mathf.Lerp(tOriginAngle.y, pCharacterAngle, tChangeTime/pDuration);
			tOriginAngle.x = mStoogeTrans.localEulerAngles.x;
			tOriginAngle.z = mStoogeTrans.localEulerAngles.z;
			mStoogeTrans.localEulerAngles = tOriginAngle;
			FitToBackgroundEdges();
		}

		pPosition.x = mCharacterRootTrans.localPosition.x;
		mCharacterRootTrans.localPosition = pPosition;
		mCharacterRootTrans.localScale = pScale;
		tOriginAngle.y = pCharacterAngle;
		tOriginAngle.x = mStoogeTrans.localEulerAngles.x;
		tOriginAngle.z = mStoogeTrans.localEulerAngles.z;
		mStoogeTrans.localEulerAngles = tOriginAngle;
		FitToBackgroundEdges();
	}

	/// <summary>
	/// Re-projects the background's upper reference point. If it is now below its recorded screen
	/// Y, the character root is shifted vertically by the world-space difference. Otherwise the
	/// lower point is checked the same way, and at most one correction is made per call.
	/// </summary>
	private void FitToBackgroundEdges()
	{
		if (mBackgroundTrans == null || mCharacterRootTrans == null)
		{
			return;
		}

		var tLength = mBackgroundTrans.localScale.y * mBackground.height * mBackgroundEdgeRatio / 2.0f;
		var tWorldPos = mBackgroundTrans.localPosition;
		tWorldPos.y += tLength;
		tWorldPos = mBackgroundRootTrans.TransformPoint(tWorldPos);
		var tScreenPos = mMainCamera.WorldToScreenPoint(tWorldPos);
		Vector3 tDelta;
		if (tScreenPos.y < mBackgroundUpperEdgeScreenPosY)
		{
			tDelta = TallenorGlobalDefs.GetWorldPos(mMainCamera, new Vector2(Screen.width / 2, mBackgroundUpperEdgeScreenPosY), tWorldPos.z) - tWorldPos;
			tDelta.x = 0.0f;
			tDelta.z = 0.0f;
			mCharacterRootTrans.position += tDelta;
			return;
		}

		tWorldPos = mBackgroundTrans.localPosition;
		tWorldPos.y -= tLength;
		tWorldPos = mBackgroundRootTrans.TransformPoint(tWorldPos);
		tScreenPos = mMainCamera.WorldToScreenPoint(tWorldPos);
		if (tScreenPos.y > mBackgroundLowerEdgeScreenPosY)
		{
			tDelta = TallenorGlobalDefs.GetWorldPos(mMainCamera, new Vector2(Screen.width / 2, mBackgroundLowerEdgeScreenPosY), tWorldPos.z) - tWorldPos;
			tDelta.x = 0.0f;
			tDelta.z = 0.0f;
			mCharacterRootTrans.position += tDelta;
		}
	}

	#endregion

	/// <summary>
	/// Back leads to the map only during DressPlay, and only when the base class did not handle it.
	/// </summary>
	public override bool ProcessBackEvent()
	{
		if (base.ProcessBackEvent())
		{
			return true;
		}

		if (mPlayStatus != PlayStatus.DressPlay)
		{
			return false;
		}

		mGameMainController.WillSwitchNextScene(GameSceneId.Map);
		PlayEnd();
		return true;
	}

	#endregion

	#region Dress



	/// <summary>
	/// Builds the category data for the current step index. It carries over the previous step's
	/// dressed slots and then, for every visible spa sub-category, collects icon items that have
	/// both icon fields, are compatible with the step and whose model pack is not hidden. An index
	/// past the step order leaves the slot unset.
	/// </summary>
	private void InitUICategoryStepData(UIPanel pUIPanel)
	{
		if (mCurrDressUICategoryStepIndex >= mData.DressCategoryStepOrders.Length)
		{
			return;
		}


		if (mDressUICategoryStepDatas == null)
		{
			mDressUICategoryStepDatas = new GameDressUICategoryStepData[mData.DressCategoryStepOrders.Length];
		}



		var tUICategoryStepData = new GameDressUICategoryStepData();

		if (mCurrDressUICategoryStepIndex > 0)
		{
			tUICategoryStepData.AddDressedSlotInfo(mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex - 1].DressedSlotInfo);
		}

		var tDressUICategorySubInfos = mData.DressUISubCategoryInfos(GameDressMainCategory.Spa);
		foreach (var tDressUIcategoryName in tDressUICategorySubInfos.Values)
		{
			var tUIDressDressCategoryData = mDressAssetManager.DressUICategoryData(tDressUIcategoryName);
			if (tUIDressDressCategoryData == null || !tUIDressDressCategoryData.ShouldShowInPanel)
			{
				continue;
			}

			var tCategoryItemPackDatas = tUIDressDressCategoryData.CategoryItemPackDatas;
			if (tCategoryItemPackDatas == null || tCategoryItemPackDatas.Count <= 0)
			{
				continue;
			}

			// This list lives for the whole category. It keeps accumulating across packs and is
			// passed to the step data again after each pack.
			var tIconItemDatas = new List<TallenorDressIconCategoryItemData>();

			foreach (var tCategoryItemPackData in tCategoryItemPackDatas)
			{
				if (!tUICategoryStepData.IsCompatibleWithCategoryData(tCategoryItemPackData))
				{
					continue;
				}

				var tCategoryItemDatas = tCategoryItemPackData.ItemDatas;
				foreach (var tIconCategoryItemData in tCategoryItemDatas.Values)
				{
					if (string.IsNullOrEmpty(tIconCategoryItemData.itemInfo.icon) || string.IsNullOrEmpty(tIconCategoryItemData.itemInfo.iconInUiAtlas))
					{
						continue;
					}

					if (!tUICategoryStepData.IsCompatibleWithIconItemData(tIconCategoryItemData))
					{
						continue;
					}
					if (tIconCategoryItemData is TallenorDressStyleCategoryItemData &&
					    mDressAssetManager.DressModelPackIsHidden((tIconCategoryItemData as TallenorDressStyleCategoryItemData).StyleItemInfo.modelPack))
					{
						continue;
					}

					tIconItemDatas.Add(tIconCategoryItemData);
				}

				tUICategoryStepData.AddAvailableIconItemDatas(tUIDressDressCategoryData, tIconItemDatas);
			}
		}

		mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex] = tUICategoryStepData;
	}

	/// <summary>
	/// Destroys the existing category buttons and, for a valid step index, creates one per
	/// available category with click handlers, atlas and sound. It selects the button whose data
	/// matches mCurrUICategoryData, then resets the panel's Y and clip offset and asks the grid to
	/// reposition.
	/// </summary>
	private void SwitchDressUiCategoryButtons(UIPanel pUIPanel)
	{
		var tGrid = pUIPanel.GetComponentInChildren<UIGrid>();
		var tButtons = tGrid.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
		foreach (var i in tButtons)
		{
			// Deactivated before Destroy, since destruction only takes effect at the end of the
			// frame and the grid repositions in between.
			i.gameObject.SetActive(false);
			UnityEngine.Object.Destroy(i.gameObject);
		}

		if (mCurrDressUICategoryStepIndex >= 0 && mCurrDressUICategoryStepIndex < mData.DressCategoryStepOrders.Length)
		{
			bool tMusicIsOn = mMainController.MusicIsOn;

			var tAvailableCategoryDatas = mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].AvailableUICategoryDatas;
			foreach (var tUICategoryData in tAvailableCategoryDatas)
			{
				var tCategoryButtonObj = TallenorGlobalDefs.AddChild(tGrid.gameObject, uiCategoryButtonObjectPrefab);
				if (tCategoryButtonObj == null)
				{
					continue;
				}

				// category button.
				var tCategoryButton = tCategoryButtonObj.GetComponent<GameUIDressCategoryFrameSpriteButton>();
				tCategoryButton.onWidgetClicked += OnDressCategoryButtonClicked;
				tCategoryButton.onWidgetPressed += OnDressCategoryButtonPressed;
				tCategoryButton.ItemUiAtlas = mNeedMatchedUIAtlas;
				tCategoryButton.ItemData = tUICategoryData;

				UIPlaySound tButtonSound = tCategoryButton.GetComponent<UIPlaySound>();
				if (tButtonSound != null)
				{
					tButtonSound.enabled = tMusicIsOn;
				}

				if (mCurrUICategoryData == tUICategoryData)
				{
					SwitchUICategoryButton(tCategoryButton);
				}
			}

			// 重置UI的窗口位置Y
			var tPanelPosition = pUIPanel.transform.localPosition;
			tPanelPosition.y = mUiDressCategoryPanelOriginPosY;
			pUIPanel.transform.localPosition = tPanelPosition;
			pUIPanel.clipOffset = Vector2.zero;

			tGrid.repositionNow = true;
		}
	}

	/// <summary>
	/// Deselects the previous button, selects the new one and mirrors its data into
	/// mCurrUICategoryData. Passing null just deselects. The return value is always true.
	/// </summary>
	private bool SwitchUICategoryButton(GameUIDressCategoryFrameSpriteButton pCategoryButton)
	{
		if (mCurrSelectedCategoryButton != null)
		{
			mCurrSelectedCategoryButton.Selected = false;
			mCurrUICategoryData = null;
		}

		mCurrSelectedCategoryButton = pCategoryButton;
		if (mCurrSelectedCategoryButton != null)
		{
			mCurrSelectedCategoryButton.Selected = true;
			mCurrUICategoryData = mCurrSelectedCategoryButton.ItemData;
		}

		return true;
	}

	/// <summary>
	/// Advances to the next step, builds its data and preselects the first available category, so
	/// that step needs at least one category. The selected button is cleared so the reload in
	/// PlayUpdate reselects by data.
	/// </summary>
	private void SwitchDressUICategoryStep(bool pToNext)
	{
		mCurrDressUICategoryStepIndex++;

		InitUICategoryStepData(mUiDressCategoryPanel);

		var tAvailableUICategoryDatas = mDressUICategoryStepDatas[mCurrDressUICategoryStepIndex].AvailableUICategoryDatas;
		mCurrUICategoryData = tAvailableUICategoryDatas[0];
		mCurrSelectedCategoryButton = null;

		mPlayStatus = PlayStatus.DressIconPrepare;
		UpdateDressPanel(true);
	}

	private void UpdateDressPanel(bool pUpdateCategory)
	{
		mUICategoryPanelShouldReload = pUpdateCategory;
	}

	#endregion

	#region Content


	/// <summary>
	/// Private state values. This class assigns None, DressIconPrepare, DressPlay and
	/// SwitchCategory.
	/// </summary>
	private enum PlayStatus
	{
		None = 0,
		DressPrepare = 1,
		DressIconPrepare = 2,
		DressPlay = 3,
		DressSkinSwitch = 4,
		DressMakeUpMode = 5,
		SwitchCategory = 6,
		PressStyleIcon = 7,
		ReleaseStyleIcon = 8,
	}

	/// <summary>
	/// Textures for one makeup step. The constructor loads the default brush and erase masks.
	/// SwitchMakeupStepCategory fills the canvas and pattern masks, and CleanAssets unloads all
	/// four.
	/// </summary>
	public class MakeupStepData
	{
		public string stepType;
		public string stepName;
		public int layerId;
		public Texture2D brushMask;
		public Texture2D eraseMask;
		public Texture2D canvasMask;
		public Texture2D patternMask;
		public TallenorMakeupPattern.FillMode patternFillMode;

		public MakeupStepData()
		{
			brushMask = Resources.Load("brush/brush") as Texture2D;
			eraseMask = Resources.Load("brush/brush_a10") as Texture2D;
		}
	}



	/// <summary>
	/// Points both kit references at the main kit and loads the category's start mask as both
	/// canvas mask and pattern. It selects the category layer and a fresh brush. Pimple uses
	/// BrushArea fill, so the pattern is stamped at the brush position; the others fill the canvas
	/// area.
	/// </summary>
	private void SwitchMakeupStepCategory(SpaCategoryPropModel pSCPM)
	{
		mMakeupKit = mMainMakeupKit;
		MakeupKit = mMakeupKit;
		mCurrMakeupStepData.stepType = pSCPM.category;
		mCurrMakeupStepData.layerId = pSCPM.layer;
		mCurrMakeupStepData.canvasMask = Resources.Load(pSCPM.startMaskPath) as Texture2D;
		mCurrMakeupStepData.patternMask = Resources.Load(pSCPM.startMaskPath) as Texture2D;
		mCurrMakeupStepData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
		if (pSCPM.category == "pimple")
		{
			mCurrMakeupStepData.patternFillMode = TallenorMakeupPattern.FillMode.BrushArea;
		}
		mCurrMakeupStepIndex = pSCPM.layer;
		mMakeupKit.SetCurrentCanvasLayer(mCurrMakeupStepData.layerId);
		mMakeupKit.CurrentBrush = new TallenorMakeupBrush(mCurrMakeupStepData.brushMask);
		mMakeupKit.CurrentPaintMask = new TallenorMakeupMask(mCurrMakeupStepData.canvasMask);
		mMakeupKit.CurrentPattern = new TallenorMakeupPattern(mCurrMakeupStepData.patternMask, mCurrMakeupStepData.patternFillMode);
	}

	/// <summary>
	/// Called for each shower collision while rinsing. A ray from the main camera through the
	/// collision centre finds a face UV. The current category's layer is erased there with the
	/// nozzle brush at 1.8 times its mask width, and water is painted on layer 100 with the item's
	/// brush. The step completes only when the scour marks are all hit and the smear step was
	/// already finished.
	/// </summary>
	private void OnShowerCollision(Bounds pBounds)
	{
		Vector3 point = Camera.main.transform.position;
		Ray ray = new Ray(point, pBounds.center - point);
		RaycastHit hit;
		if (mTargetCollider.Raycast(ray, out hit, Mathf.Infinity))
		{
			mMakeupKit.IsEraseMode = true;
			mMakeupKit.SetCurrentCanvasLayer(mSpaItemPropModel.mSpaCategoryPropModel.layer);
			mMakeupKit.CurrentBrush = mNozzleCleanTallenorMakeupBrush;
			mMakeupKit.CurrentBrush.Size = mMakeupKit.CurrentBrush.MaskWidth * 1.8f;
			mMakeupKit.CurrentPaintMask = mSpaItemPropModel.mTallenorMakeupMask;
			mMakeupKit.CurrentPattern = mSpaItemPropModel.mTallenorMakeupPattern;
			mMakeupKit.Paint(hit.textureCoord);
			mMakeupKit.PaintEnd();

			mMakeupKit.IsEraseMode = false;
			mMakeupKit.SetCurrentCanvasLayer(100);
			mMakeupKit.CurrentBrush = mSpaItemPropModel.mTallenorMakeupBrush;
			mMakeupKit.CurrentBrush.Size = mMakeupKit.CurrentBrush.MaskWidth;
			mMakeupKit.CurrentPaintMask = mWaterTallenorMakeupMask;
			mMakeupKit.CurrentPattern = mWaterTallenorMakeupPattern;
			mMakeupKit.Paint(hit.textureCoord);
			mMakeupKit.PaintEnd();

			// 检测是否洗净
			if (CheckScourIsOver(mSpaItemPropModel, hit.textureCoord) && !isCollisionFinished && mIsCurrentMaskFinished)
			{
				// The flag defers OnOperationFinished to the end of the nozzle drag, and clearing
				// mIsCurrentMaskFinished stops this branch from running twice.
				isCollisionFinished = true;
				mIsCurrentMaskFinished = false;
				FaceEffectShow();
				CleanMask();
			}
		}
	}


	private TallenorMakeupMask mCurrTallenorMakeupMask;
	private TallenorMakeupPattern mCurrTallenorMakeupPattern;
	private TallenorMakeupMask mWaterTallenorMakeupMask;
	private TallenorMakeupPattern mWaterTallenorMakeupPattern;
	private TallenorMakeupMask mDustTallenorMakeupMask;
	private TallenorMakeupPattern mDustTallenorMakeupPattern;
	private SpaItemPropModel mSpaItemPropModel;
	private RaycastHit hit;
	private GameObject mNozzleLookAtGameObject;
	/// <summary>
	/// Marks a scour mark as rinsed when the hit UV lies within 40/512 (about 0.078) of it, and
	/// returns true on the hit that completes all six. Mask rinsing counts only after the cucumbers
	/// are done. The category comes from mSpaItemPropModel rather than the parameter.
	/// </summary>
	private bool CheckScourIsOver(SpaItemPropModel pSpaItemPropModel, Vector2 pHitPoint)
	{
		const float tDustScourSize = 40.0f;
		if (mSpaItemPropModel.mSpaCategoryPropModel.category == "cleanser")
		{
			for (int i = 0; i < mCleanserScourResult.marksResults.Length; i++)
			{
				if (!mCleanserScourResult.marksResults[i] && IsHitMark(pHitPoint, mData.mRandMaskMarkPos, i, tDustScourSize))
				{
					mCleanserScourResult.SomeFinished(i);
					if (mCleanserScourResult.AllFinished(true))
					{
						return true;
					}
				}
			}
			return false;

		}
		else if (mSpaItemPropModel.mSpaCategoryPropModel.category == "mask")
		{
			if (!mCukeFinished)
			{
				return false;
			}
			for (int i = 0; i < mMaskScourResult.marksResults.Length; i++)
			{
				if (!mMaskScourResult.marksResults[i] && IsHitMark(pHitPoint, mData.mRandMaskMarkPos, i, tDustScourSize))
				{
					mMaskScourResult.SomeFinished(i);
					if (mMaskScourResult.AllFinished(true))
					{
						return true;
					}
				}
			}
			return false;

		}
		else if (mSpaItemPropModel.mSpaCategoryPropModel.category == "corneum")
		{
			for (int i = 0; i < mCorneumScourResult.marksResults.Length; i++)
			{
				if (!mCorneumScourResult.marksResults[i] && IsHitMark(pHitPoint, mData.mRandMaskMarkPos, i, tDustScourSize))
				{
					mCorneumScourResult.SomeFinished(i);
					if (mCorneumScourResult.AllFinished(true))
					{
						return true;
					}
				}
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Plays a one-off reaction clip on the clone with idle animation paused. It waits the clip's
	/// length, then re-enables the idle player and restarts it. The clip name must exist in the
	/// clone's Animation component.
	/// </summary>
	IEnumerator PalyOperationAnimation(TallenorRoleIdleAnimData pRoleIdleAnimData)
	{
		mCharacterAnimationPlayer.enabled = false;
		var tClip = mStoogeTrans.GetComponent<Animation>().GetClip(pRoleIdleAnimData.AnimName);
		mStoogeTrans.GetComponent<Animation>().Play(pRoleIdleAnimData.AnimName);
		if (TallenorGlobalDefs.Settings_MusicIsOn)
		{
			PlayAudio(pRoleIdleAnimData.AnimAudioData);
		}

		yield return new WaitForSeconds(tClip.length);

		mCharacterAnimationPlayer.enabled = true;
		mCharacterAnimationPlayer.SwitchAnimation(true);
	}
	/// <summary>
	/// With looping, idle is paused and the clip repeats. Without it, the clip plays once and idle
	/// is re-enabled at once.
	/// </summary>
	private void PalyOperationAnimationWithLoopStatus(TallenorRoleIdleAnimData pRoleIdleAnimData, bool pLoop = false)
	{
		if (pLoop)
		{
			mCharacterAnimationPlayer.enabled = false;
			mStoogeTrans.GetComponent<Animation>().wrapMode = WrapMode.Loop;
			mStoogeTrans.GetComponent<Animation>().Play(pRoleIdleAnimData.AnimName);
		}
		else
		{
			mStoogeTrans.GetComponent<Animation>().wrapMode = WrapMode.Once;
			mStoogeTrans.GetComponent<Animation>().Play(pRoleIdleAnimData.AnimName);
			mCharacterAnimationPlayer.enabled = true;
		}
	}

	/// <summary>
	/// Plays the clip in both cases; isPause only decides whether the idle player is disabled
	/// (true) or re-enabled (false).
	/// </summary>
	private void PalyOperationAnimationWithAfterStatus(TallenorRoleIdleAnimData pRoleIdleAnimData, bool isPause)
	{
		if (isPause)
		{
			mCharacterAnimationPlayer.enabled = false;
			mStoogeTrans.GetComponent<Animation>().Play(pRoleIdleAnimData.AnimName);
		}
		else
		{
			mCharacterAnimationPlayer.enabled = true;
			mStoogeTrans.GetComponent<Animation>().Play(pRoleIdleAnimData.AnimName);
		}
	}
	/// <summary>
	/// True while a close-eyes pause clip is playing. PalyOperationAnimationThenReStart checks it
	/// so a reopen that overlaps the pause does not restart idle animation early.
	/// </summary>
	private bool isAnimationThenPauseing;
	IEnumerator PalyOperationAnimationThenPause(string pAnimationName)
	{
		isAnimationThenPauseing = true;
		mCharacterAnimationPlayer.StopAnimation();
		mCharacterAnimationPlayer.enabled = false;
		mStoogeTrans.GetComponent<Animation>().Play(pAnimationName);
		var tClip = mStoogeTrans.GetComponent<Animation>().GetClip(pAnimationName);
		yield return new WaitForSeconds(tClip.length);
		isAnimationThenPauseing = false;
	}
	/// <summary>
	/// Plays the clip and waits its length. Idle resumes only if no pause clip started meanwhile.
	/// </summary>
	IEnumerator PalyOperationAnimationThenReStart(string pAnimationName)
	{
		mStoogeTrans.GetComponent<Animation>().Play(pAnimationName);
		var tClip = mStoogeTrans.GetComponent<Animation>().GetClip(pAnimationName);
		yield return new WaitForSeconds(tClip.length);
		if (!isAnimationThenPauseing)
		{
			mCharacterAnimationPlayer.enabled = true;
			mCharacterAnimationPlayer.SwitchAnimation(true);
		}
	}

	/// <summary>
	/// Same as PalyOperationAnimationThenPause but plays a second clip after the first ends, with
	/// idle left disabled.
	/// </summary>
	IEnumerator PalyOperationsAnimationThenPause(string pAnimationName1, string pAnimationName2)
	{
		isAnimationThenPauseing = true;
		mCharacterAnimationPlayer.StopAnimation();
		mCharacterAnimationPlayer.enabled = false;
		mStoogeTrans.GetComponent<Animation>().Play(pAnimationName1);
		var tClip = mStoogeTrans.GetComponent<Animation>().GetClip(pAnimationName1);
		yield return new WaitForSeconds(tClip.length);
		mStoogeTrans.GetComponent<Animation>().Play(pAnimationName2);
		isAnimationThenPauseing = false;
	}

	private void StopAniPlayOperationAni(string pAnimationName)
	{
	}

	/// <summary>
	/// Plays a clip with idle stopped and restarts idle once the clip's length has passed.
	/// </summary>
	IEnumerator StopPalyOperationAnimation(string pAnimationName)
	{
		mCharacterAnimationPlayer.StopAnimation();
		mCharacterAnimationPlayer.enabled = false;
		mStoogeTrans.GetComponent<Animation>().Play(pAnimationName);
		var tClip = mStoogeTrans.GetComponent<Animation>().GetClip(pAnimationName);
		yield return new WaitForSeconds(tClip.length);

		mCharacterAnimationPlayer.enabled = true;
		mCharacterAnimationPlayer.SwitchAnimation(true);
	}

	// Get a certain style item.
	private SkinnedMeshRenderer FindCurDressedStyleMeshRenderer(string categoryName)
	{
		if (string.IsNullOrEmpty(categoryName))
		{
			return null;
		}

		foreach (var tLinkedRenderers in mDressController.mDressedSytleItemLinkedRenderers)
		{
			var tSkinnedMeshRenderer = tLinkedRenderers.Value;
			if (tSkinnedMeshRenderer != null)
			{

				var tStyleCategoryItemData = mDressController.GetDressStyleCategoryItemData(tSkinnedMeshRenderer.gameObject);
				if (tStyleCategoryItemData != null && tStyleCategoryItemData.StyleItemInfo.category.Equals(categoryName, StringComparison.OrdinalIgnoreCase))
				{
					return tSkinnedMeshRenderer;
				}
			}
		}
		return null;
	}
	private GameObject roleTemp;

	// nozzle
	private GameObject mNozzleRes;
	private TweenScale mNozzleResTweenScale;
	/// <summary>
	/// World-space offset between the finger and the nozzle, captured at drag start.
	/// </summary>
	private float mNozzleTargetOffsetX;
	private float mNozzleTargetOffsetY;
	private ParticleSystem mNozzleParticle;
	private TallenorMakeupShowerhead showerhead;
	/// <summary>
	/// Set when a rinse starts. CleanWater erases the water layer only when it is set.
	/// </summary>
	private bool mWaterUsed;

	// kit
	public TallenorMakeupPaintKit MakeupKit { get; set; }

	// 皮肤颜色
	private Color mHairColor;
	private Color mFaceColor;
	private Color mBodyColor;

	// 去除上一个步骤的图层
	private void CleanWater()
	{
		if (mWaterUsed)
		{
			mMakeupKit.IsEraseMode = true;
			mMakeupKit.SetCurrentCanvasLayer(100);
			mMakeupKit.CurrentBrush.Size = Screen.width * 2;
			mMakeupKit.CurrentPaintMask = mWaterTallenorMakeupMask;
			mMakeupKit.CurrentPattern = mWaterTallenorMakeupPattern;
			mMakeupKit.Paint(new Vector2(0.5f, 0.5f));
			mMakeupKit.PaintEnd();
			mMakeupKit.IsEraseMode = false;
			mWaterUsed = false;
		}
	}

	/// <summary>
	/// Erases the current category's layer across the whole canvas, using the first item's mask and
	/// pattern. The erase happens once, as soon as the tray has an item not in update mode. It
	/// returns false when there is no current item or no brush.
	/// </summary>
	private bool CleanMask()
	{
		if (mSpaItemPropModel == null)
		{
			return false;
		}
		if (mMakeupKit.CurrentBrush != null)
		{
			foreach (var resTarget in resTargets)
			{
				if (resTarget.operateMode != OperateMode.update)
				{
					mMakeupKit.IsEraseMode = true;
					mMakeupKit.SetCurrentCanvasLayer(mSpaItemPropModel.mSpaCategoryPropModel.layer);
					mMakeupKit.CurrentBrush.Size = Screen.width * 2;
					mMakeupKit.CurrentPaintMask = mSpaItemPropModel.mSpaCategoryPropModel.Items[0].mTallenorMakeupMask;
					mMakeupKit.CurrentPattern = mSpaItemPropModel.mSpaCategoryPropModel.Items[0].mTallenorMakeupPattern;
					mMakeupKit.Paint(new Vector2(0.5f, 0.5f));
					mMakeupKit.PaintEnd();
					mMakeupKit.IsEraseMode = false;
					return true;
				}
			}

		}
		return false;
	}

	// 卸妆
	private bool CleanDust()
	{
		if (mSpaItemPropModel.mSpaCategoryPropModel.category != "cleanser")
		{
			return false;
		}

		if (mDustTallenorMakeupMask == null || mDustTallenorMakeupPattern == null)
		{
			return false;
		}

		mMainMakeupKit.IsEraseMode = true;
		mMainMakeupKit.SetCurrentCanvasLayer(1);
		mMainMakeupKit.CurrentBrush.Size = Screen.width * 2;
		mMainMakeupKit.CurrentPaintMask = mDustTallenorMakeupMask;
		mMainMakeupKit.CurrentPattern = mDustTallenorMakeupPattern;
		mMainMakeupKit.Paint(new Vector2(0.5f, 0.5f));
		mMainMakeupKit.PaintEnd();
		mMainMakeupKit.IsEraseMode = false;
		// 强制判断身体上的灰尘是否为洁净
		isDustCleaned  = true;

		return true;
	}

	private List<MarksResult> mMarksResults;
	/// <summary>
	/// Per-category completion flags, filled by OnOperationFinished and summed into the score in
	/// CleanContent.
	/// </summary>
	public Dictionary<string, bool> mOperationsResults;

	// Make up step data.

	private MakeupStepData mCurrMakeupStepData;
	public GameObject mDollPrefab;
	private string mCurrItemDataName = string.Empty;
	private string mLastItemDataName = string.Empty;


	/// <summary>
	/// Destroys every sprite object under the tray parent, including cucumbers placed there, and
	/// resets both slots.
	/// </summary>
	private void ClearItemObjFun()
	{

		// 清除所有子对象
		foreach (var j in PanelSpaItemParent.GetComponentsInChildren<UISprite>())
		{
			UnityEngine.Object.Destroy(j.transform.gameObject);
		}
		mLeftCuke = false;
		mRightCuke = false;
		mCukeObjs = new List<GameObject>();

	}

	int mCurrentCukeNums = 0; // 黄瓜的数量
	GameObject mNewCukeDish = null;
	/// <summary>
	/// Only acts when the cucumber count is non-zero. It then resets the tray sprite name of the
	/// mask item named spa_01_mask_04 to the first entry of mCukes.
	/// </summary>
	void CleanCukes()
	{

		if (mCurrentCukeNums != 0)
		{
			mCurrentCukeNums = 0;
			mNewCukeDish = null;
			foreach (var sCategory in mSpaCategoryPropModels)
			{
				if (sCategory.category == "mask")
				{
					foreach (var i in sCategory.Items)
					{
						if (i.name == "spa_01_mask_04")
						{
							i.textureUI = mCukes[0];
						}
					}
				}
			}
		}
	}




	/// <summary>
	/// Finishes the current step. It locks UI through isAutoToNexting, hides the icon panel,
	/// reopens the eyes, parks the nozzle at x = -0.3, marks the category done in
	/// mOperationsResults and starts the advance coroutine.
	/// </summary>
	private void OnOperationFinished()
	{

		isAutoToNexting = true;

		MakeupKit.IsEraseMode = false;
		mUiDressIconTransition.Disappear();


		StartCoroutine(PalyOperationAnimationThenReStart(mData.mCharacterOpenEyes.AnimName));

		if (mCurrUIPlayTween == null)
		{
			var tDress = GameObject.FindWithTag("UIPanel_DressCategory");
			mCurrUIPlayTween = tDress.GetComponentInChildren<UIPlayTween>();
		}
		iTween.MoveTo(mNozzleRes, iTween.Hash("position", new Vector3(-0.3f, 0.0f, 0.0f), "movetopath", false, "islocal", true, "time", 0.5f));

		var tKeys = new List<string>();
		tKeys.AddRange(mOperationsResults.Keys);
		foreach (var i in tKeys)
		{
			if (i == mCurrItemDataName)
			{
				mOperationsResults[i] = true;
				break;
			}
		}
		StartCoroutine(OnSomeOperationFinished());

	}

	private bool mIsCurrentMaskFinished;
	#region operate  single role



	/// <summary>
	/// Selects the next category button and enters DressIconPrepare, scrolling the category panel
	/// if that button is out of view. After 0.5 s the icon panel appears; since mLastItemDataName
	/// is set, its appear handler builds the new tray. After another 0.3 s UI input is unlocked.
	/// </summary>
	IEnumerator OnSomeOperationFinished()
	{
		mPropIsMoving = false;
		GameObject tDress = GameObject.FindWithTag("UIPanel_DressCategory");
		var tSubCategorys = tDress.GetComponentsInChildren<GameUIDressCategoryFrameSpriteButton>();
		var tIsLoaded = false;
		mLastItemDataName = mCurrItemDataName;
		for (int i = 0; i < tSubCategorys.Length; i++)
		{
			GameUIDressCategoryFrameSpriteButton tSubCategory = tSubCategorys[i];
			// NextOperation is evaluated once per button. When the next category is already done,
			// GetNextOperation runs ClickSwitchCategory once for each button and no button
			// matches.
			if (tSubCategory.ItemData.Name == NextOperation(mCurrItemDataName))
			{
				tIsLoaded = true;
				mCurrUIPlayTween = tSubCategory.gameObject.GetComponentInChildren<UIPlayTween>();


				SwitchUICategoryButton(tSubCategory);
				mCurrSelectedCategoryButton = tSubCategory;
				mCurrItemDataName = mCurrSelectedCategoryButton.ItemData.Name;

				UpdateDressPanel(false);

				mPlayStatus = PlayStatus.DressIconPrepare;
				var tCurrCategoryPropPanel = tDress.transform.localPosition;
				var tCurrCategoryPanel = tSubCategory.gameObject.transform.localPosition;

				// A button whose panel-relative Y is below -500 is scrolled into view. For a
				// button at -620 on a panel at 50, the sum is -570, so the distance is 570 and
				// MovePanel moves by 70.
				if (tCurrCategoryPanel.y + tCurrCategoryPropPanel.y < -500)
				{
					var tDistance = -tCurrCategoryPanel.y - tCurrCategoryPropPanel.y;
					StartCoroutine(MovePanel(tDress, tDistance));
				}
				break;
			}
		}
		yield return new WaitForSeconds(0.5f);
		if (tIsLoaded)
		{
			mUiDressIconTransition.Appear();
		}
		yield return new WaitForSeconds(0.3f);
		isAutoToNexting = false;

	}

	/// <summary>
	/// Scrolls the panel by pDistance - 500 over about 0.3 s, integrating per frame with
	/// Time.deltaTime. The clip offset moves the opposite way so the content moves into view.
	/// </summary>
	IEnumerator MovePanel( GameObject pGO, float pDistance)
	{

		var Speed = 0.3f;
		var CurrTime = Time.time;
		Debug.LogWarning("pDistance : " + pDistance);
		pDistance -= 500;
		while (Time.time - CurrTime < Speed)
		{
			pGO.transform.localPosition += new Vector3(0, pDistance * Time.deltaTime / Speed, 0);
			pGO.GetComponent<UIPanel>().clipOffset += new Vector2(0, -pDistance * Time.deltaTime / Speed);
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Fixed step order: cleanser, corneum, pimple, mask, steam, pouch, concealer, perfume. Perfume
	/// and unknown names yield an empty string.
	/// </summary>
	private string NextOperation(string pCurrOperation)
	{
		if (pCurrOperation == "cleanser")
		{
			return GetNextOperation("corneum");
		}
		if (pCurrOperation == "corneum")
		{
			return GetNextOperation("pimple");
		}
		if (pCurrOperation == "pimple")
		{
			return GetNextOperation("mask");
		}
		if (pCurrOperation == "mask")
		{
			return GetNextOperation("steam");
		}
		if (pCurrOperation == "steam")
		{
			return GetNextOperation("pouch");
		}
		if (pCurrOperation == "pouch")
		{
			return GetNextOperation("concealer");
		}
		if (pCurrOperation == "concealer")
		{
			return GetNextOperation("perfume");
		}
		if (pCurrOperation == "perfume")
		{
			return string.Empty;
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns the name only if that step is not yet finished. Otherwise it reapplies the current
	/// category with ClickSwitchCategory and returns empty, so the advance stops there.
	/// </summary>
	private string GetNextOperation(string pNextOperation)
	{
		foreach (var i in mOperationsResults)
		{
			if (i.Key == pNextOperation && i.Value == false)
			{
				return pNextOperation;
			}
		}
		ClickSwitchCategory();
		return string.Empty;

	}

	#endregion
	#region effect
	public GameObject FaceEffectObject;
	/// <summary>
	/// Spawns a new effect as a child of the face at a fixed local offset and plays its sound. Each
	/// call adds another instance that this class does not track.
	/// </summary>
	private void FaceEffectShow()
	{

		var tFaceRenderer = FindCurDressedStyleMeshRenderer("face");
		var tFacePointPos = tFaceRenderer.gameObject;
		var tFaceShowPos = TallenorGlobalDefs.AddChild(tFacePointPos, FaceEffectObject);
		tFaceShowPos.transform.localPosition = new Vector3(0.0f,-0.024f, 0.5752f);
		tFaceShowPos.transform.localEulerAngles = new Vector3(90.0f , 0, 0);
		tFaceShowPos.transform.localScale = new Vector3(0.13f,0.13f, 0.16f);
		if (TallenorGlobalDefs.Settings_MusicIsOn)
		{
			tFaceShowPos.GetComponent<AudioSource>().Play();
		}
	}


	#endregion

	/// <summary>
	/// Slides each placed cucumber off to x = -1000 over 0.3 s. If both slots were filled, the
	/// cucumber step is marked done, which lets the mask rinse count. After the tween the objects
	/// are destroyed and both slots are cleared.
	/// </summary>
	IEnumerator CleanUsedCukeObject()
	{
		foreach (var i in mCukeObjs)
		{
			var tOriginPos = i.transform.localPosition;
			var tLeftPos = new Vector3(-1000, tOriginPos.y, tOriginPos.z);
			iTween.MoveTo(i, iTween.Hash("position", tLeftPos, "movetopath", false, "islocal", true, "time", 0.3f));
		}

		if ( !mCukeFinished )
		{
			if (mLeftCuke && mRightCuke )
			{
				mCukeFinished = true;
			}
		}

		yield return new WaitForSeconds(0.3f);

		foreach (var i in mCukeObjs)
		{
			UnityEngine.Object.Destroy(i);
			mCukeObjs = new List<GameObject>();
		}
		mLeftCuke = false;
		mRightCuke = false;
	}

	/// <summary>
	/// Square hit test in UV space with half-width pHitSize / 512, edges inclusive. With size 6 the
	/// half-width is about 0.0117, so a hit at (0.41, 0.59) counts for a mark at (0.40, 0.60).
	/// </summary>
	private bool IsHitMark(Vector2 pHitPoint, float[,] pMarks, int pOrder, float pHitSize)
	{
		if (pHitPoint.x < pMarks[pOrder, 0] - pHitSize / 512)
		{
			return false;
		}
		if (pHitPoint.x > pMarks[pOrder, 0] + pHitSize / 512)
		{
			return false;
		}
		if (pHitPoint.y < pMarks[pOrder, 1] - pHitSize / 512)
		{
			return false;
		}
		if (pHitPoint.y > pMarks[pOrder, 1] + pHitSize / 512)
		{
			return false;
		}
		return true;
	}

	#region 交互操作

	/// <summary>
	/// Chooses the main or detail kit for the item's category, binds the item's paint kit to it and
	/// creates the ring progress bar for steam or perfume. Pouch plays its sound on press.
	/// </summary>
	private void OnPressPropItemManager(GameUIDragButton pGameUIDragButton)
	{

		PreparePaint(pGameUIDragButton);

		pGameUIDragButton.ItemData.InitPaintKit(MakeupKit);
		StartSteamAndPerfume(pGameUIDragButton);
		if (pGameUIDragButton.ItemData.mSpaCategoryPropModel.category == mData.GetCategoryName(GameDressSubCategory.pouch) && TallenorGlobalDefs.Settings_MusicIsOn)
		{
			pGameUIDragButton.transform.gameObject.GetComponent<AudioSource>().Play();
		}
	}

	/// <summary>
	/// Makes this item the current one, which the shower and checks read. It places the item's
	/// Res_Point child at the item's resPointPos (the point that paints) and shows pimple bubbles
	/// for unfinished marks. It also puts the sprite behind at depth -50, loops audio for steam and
	/// pouch and closes the eyes for face-wiping items.
	/// </summary>
	private void OnDragStartPropItemManager(GameUIDragButton pGameUIDragButton)
	{
		var tItemProp = pGameUIDragButton.ItemData;

		mSpaItemPropModel = tItemProp;
		PlayAnimationWithStatus(tItemProp, true);
		var tCpTransforms = pGameUIDragButton.transform.GetComponentsInChildren<Transform>();
		for (int i = 0; i < tCpTransforms.Length; i++)
		{
			if (tCpTransforms[i].gameObject.tag == "Res_Point")
			{
				tCpTransforms[i].transform.localPosition = tItemProp.resPointPos;
				mResPointTrans = tCpTransforms[i];
				break;
			}
		}

		if (pGameUIDragButton.ItemData.mSpaCategoryPropModel.category == mData.GetCategoryName(GameDressSubCategory.pimple))
		{
			if (pGameUIDragButton.ItemData.name == "spa_01_pimple_01")
			{
				ShowPimpleSign(mPimpleSmearResult);
			}

			if (pGameUIDragButton.ItemData.name == "spa_01_pimple_02")
			{
				ShowPimpleSign(mPimpleScourResult);
			}
		}

		pGameUIDragButton.gameObject.GetComponent<UISprite>().depth = -50;
		var tCategory = pGameUIDragButton.ItemData.mSpaCategoryPropModel.category;
		if (tCategory == mData.GetCategoryName(GameDressSubCategory.steam) || tCategory == mData.GetCategoryName(GameDressSubCategory.pouch))
		{
			pGameUIDragButton.gameObject.GetComponent<AudioSource>().loop = true;
		}

		if (tCategory == mData.GetCategoryName(GameDressSubCategory.cleanser) ||
		    tCategory == mData.GetCategoryName(GameDressSubCategory.corneum) ||
		    tCategory == mData.GetCategoryName(GameDressSubCategory.mask) && (!mLeftCuke && !mRightCuke) ||
		    tCategory == mData.GetCategoryName(GameDressSubCategory.pouch))
		{
			StartCoroutine(PalyOperationAnimationThenPause(mData.mCharacterClosedEyes.AnimName));
		}
	}


	private GameObject mDraggingObject;
	/// <summary>
	/// Runs every drag frame. Add and delete items paint at the Res_Point. Steam moves its
	/// particles and ring bar with the point, running them only while the point's ray hits the
	/// face. Perfume restarts its particles whenever they have stopped, counting each restart on
	/// the ring bar, and the third restart plays the smell reaction.
	/// </summary>
	private void OnDragUpdatePropItemManager(GameUIDragButton pGameUIDragButton)
	{

		SpaItemPropModel tSpaItemPropModel = pGameUIDragButton.ItemData;
		if (tSpaItemPropModel.operateMode == OperateMode.add || tSpaItemPropModel.operateMode == OperateMode.delete)
		{
			PaintSomething(pGameUIDragButton);
		}

		var tItemObj = pGameUIDragButton.transform.gameObject;
		var tCamera = NGUITools.FindCameraForLayer(tItemObj.layer);
		var tScreenPoint = tCamera.WorldToScreenPoint(mResPointTrans.position);
		if (tSpaItemPropModel.operateMode == OperateMode.add)
		{
			if (tSpaItemPropModel.mSpaCategoryPropModel.category == "steam")
			{
				var tRay = UnityEngine.Camera.main.ScreenPointToRay(new Vector3(tScreenPoint.x, tScreenPoint.y, 0));
				if (mRingProgressBar != null)
				{
					var tPos = new Vector3(tScreenPoint.x - 60, tScreenPoint.y + 60f, 0);
					mRingProgressBar.transform.position = tCamera.ScreenToWorldPoint(tPos);
				}
				// The steam particles take the Res_Point's screen X and Y but keep their own
				// screen depth, so they follow the item without changing distance.
				var tScreenPos = Camera.main.WorldToScreenPoint(mSteamParticleSystemClone.transform.position);
				var tTempScreenPos = new Vector3(tScreenPoint.x, tScreenPoint.y, tScreenPos.z);
				var tWorldPos = Camera.main.ScreenToWorldPoint(tTempScreenPos);
				mSteamParticleSystemClone.transform.position = tWorldPos;
				if (mMeshCollider.Raycast(tRay, out hit, Mathf.Infinity))
				{
					if (mSteamParticleSystemClone.GetComponent<ParticleSystem>().isStopped)
					{
						mSteamParticleSystemClone.GetComponent<ParticleSystem>().Play();
					}
					// Requires the ring bar created on press by StartSteamAndPerfume, since it is
					// dereferenced here without a null check.
					if (mRingProgressBar.GetComponentInChildren<RingProgressBar>().Status == global::RingProgressBar.RingStatus.Stop)
					{
						mRingProgressBar.GetComponentInChildren<RingProgressBar>().Status = global::RingProgressBar.RingStatus.Work;
					}
					if (!pGameUIDragButton.transform.gameObject.GetComponent<AudioSource>().isPlaying && TallenorGlobalDefs.Settings_MusicIsOn)
					{
						pGameUIDragButton.transform.gameObject.GetComponent<AudioSource>().Play();
					}
				}
				else
				{
					if (mSteamParticleSystemClone.GetComponent<ParticleSystem>().isPlaying)
					{
						mSteamParticleSystemClone.GetComponent<ParticleSystem>().Stop();
					}
					if (mRingProgressBar.GetComponentInChildren<RingProgressBar>().Status == global::RingProgressBar.RingStatus.Work)
					{
						mRingProgressBar.GetComponentInChildren<RingProgressBar>().Status = global::RingProgressBar.RingStatus.Stop;

					}
					if (pGameUIDragButton.transform.gameObject.GetComponent<AudioSource>().isPlaying)
					{
						pGameUIDragButton.transform.gameObject.GetComponent<AudioSource>().Stop();
					}
				}
			}
			else if (mSpaItemPropModel.mSpaCategoryPropModel.category == "perfume"  )
			{
				if (mRingProgressBar != null)
				{
					var tPos = new Vector3(tScreenPoint.x - 60, tScreenPoint.y + 60f, 0);
					mRingProgressBar.transform.position = tCamera.ScreenToWorldPoint(tPos);
				}
				var tScreenPos = Camera.main.WorldToScreenPoint(mPerfumeParticleSystemClone.transform.position);
				var tTempScreenPos = new Vector3(tScreenPoint.x, tScreenPoint.y, tScreenPos.z);
				var tWorldPos = Camera.main.ScreenToWorldPoint(tTempScreenPos);
				mPerfumeParticleSystemClone.transform.position = tWorldPos;
				if (mPerfumeParticleSystemClone.GetComponent<ParticleSystem>().isStopped && mRingProgressBar !=null)
				{
					mPerfumeParticleSystemClone.GetComponent<ParticleSystem>().Play();
					mRingProgressBar.GetComponentInChildren<RingProgressBar>().mStartNum += 1;
					if (mRingProgressBar.GetComponentInChildren<RingProgressBar>().mStartNum == 3)
					{
						StartCoroutine(PalyOperationAnimation(mData.mCharacterSmell));
					}
					pGameUIDragButton.gameObject.GetComponent<AudioSource>().loop = false;
					if (TallenorGlobalDefs.Settings_MusicIsOn)
					{
						pGameUIDragButton.gameObject.GetComponent<AudioSource>().Play();
					}
				}
			}
		}

	}

	// 准备画笔
	void PreparePaint(GameUIDragButton pGameUIDragButton)
	{
		var tItemProp = pGameUIDragButton.ItemData;
		var tCategory = tItemProp.mSpaCategoryPropModel.category;
		mMakeupKit = mDetailTexMakeupKit;
		if (tCategory == mData.GetCategoryName(GameDressSubCategory.pimple) || tCategory == mData.GetCategoryName(GameDressSubCategory.pouch) || tCategory == mData.GetCategoryName(GameDressSubCategory.concealer))
		{
			mMakeupKit = mMainMakeupKit;
		}

		MakeupKit = mMakeupKit;
	}

	// 判断道具的属性
	void StartSteamAndPerfume(GameUIDragButton pGameUIDragButton)
	{
		var tItemProp = pGameUIDragButton.ItemData;
		if (tItemProp.mSpaCategoryPropModel.category == "steam")
		{
			mRingProgressBar = TallenorGlobalDefs.AddChild(pGameUIDragButton.transform.gameObject, RingProgressBar);
			var tRingProgressBar = mRingProgressBar.GetComponentInChildren<RingProgressBar>();
			tRingProgressBar.Status = global::RingProgressBar.RingStatus.Stop;
			tRingProgressBar.RingProgressBarFinished += OnRingProgressBarFinished;
			tRingProgressBar.mType = global::RingProgressBar.CountType.TimeCount;
			mRingProgressBar.transform.localPosition = new Vector3(60.0f, 130, 0);
		}
		if (tItemProp.mSpaCategoryPropModel.category == "perfume")
		{
			mRingProgressBar = TallenorGlobalDefs.AddChild(pGameUIDragButton.transform.gameObject, RingProgressBar);
			mRingProgressBar.GetComponentInChildren<RingProgressBar>().RingProgressBarFinished += OnRingProgressBarFinished;
			mRingProgressBar.transform.localPosition = new Vector3(60.0f, 130, 0);
			mRingProgressBar.GetComponentInChildren<RingProgressBar>().mType = global::RingProgressBar.CountType.NumCount;
		}
	}

	/// <summary>
	/// Only marks the step complete and shows the face effect. OnOperationFinished runs later, when
	/// the drag ends, through OnCurrentDragFinished.
	/// </summary>
	void OnRingProgressBarFinished()
	{
		mIsCurrentMaskFinished = true;
		FaceEffectShow();
	}

	/// <summary>
	/// Only steam has an animation here: it closes the eyes at drag start and reopens them at drag
	/// end. The other categories do nothing.
	/// </summary>
	void PlayAnimationWithStatus(SpaItemPropModel pSpaItemPropModel, bool isStart)
	{
		switch (pSpaItemPropModel.mSpaCategoryPropModel.category)
		{
		case "cleanser":
		case "corneum":
		case "mask":
		case "pouch":
		case "perfume":
			break;

		case "pimple":
		case "concealer":
			break;
		case "steam" :
			if (isStart)
			{
				PalyOperationAnimationWithAfterStatus(mData.mCharacterCloseEyeAfterSteam, isStart);
			}
			else
			{
				PalyOperationAnimationWithAfterStatus(mData.mCharacterOpenEyeAfterSteam, isStart);
			}
			break;
		}
	}
	// 画画
	void PaintSomething(GameUIDragButton pGameUIDragButton)
	{
		var tItemObj = pGameUIDragButton.transform.gameObject;
		var tItemProp = pGameUIDragButton.ItemData;
		var tCamera = NGUITools.FindCameraForLayer(tItemObj.layer);
		var tScreenPoint = tCamera.WorldToScreenPoint(mResPointTrans.position);
		var tRay = UnityEngine.Camera.main.ScreenPointToRay(new Vector3(tScreenPoint.x, tScreenPoint.y, 0));
		if (mMeshCollider.Raycast(tRay, out hit, Mathf.Infinity))
		{
			// 仅 动画效果的面皰
			if (tItemProp.mSpaCategoryPropModel.category == "pimple")
			{
				tItemObj.GetComponent<AudioSource>().loop = false;
				switch (tItemProp.name)
				{
				case "spa_01_pimple_01" :
					// The first pimple item paints through its own paint kit and plays the pain
					// reaction, while the second paints through MakeupKit. The step completes only
					// when both pimple results are finished.
					for (int i = 0; i < mPimpleSmearResult.marksResults.Length; i++)
					{
						if (!mPimpleSmearResult.marksResults[i] && IsHitMark(hit.textureCoord, mData.mRandPimplePos, i, 6))
						{
							mPimpleSmearResult.SomeFinished(i);
							tItemProp.PaintKit.Paint(new Vector2(mData.mRandPimplePos[i, 0], mData.mRandPimplePos[i, 1]));
							tItemProp.PaintKit.PaintEnd();
							if (TallenorGlobalDefs.Settings_MusicIsOn)
							{
								tItemObj.GetComponent<AudioSource>().Play();
							}
							StartCoroutine(PalyOperationAnimation(mData.mCharacterPain));
							StartCoroutine(PlayPimpleParticle(i));
							if (mPimpleScourResult.AllFinished() && mPimpleSmearResult.AllFinished() )
							{
								mIsCurrentMaskFinished = true;

							}
							CleanSign();
						}
					}
					break;
				case "spa_01_pimple_02" :
					for (int i = 0; i < mPimpleScourResult.marksResults.Length; i++)
					{
						if (!mPimpleScourResult.marksResults[i] && IsHitMark(hit.textureCoord, mData.mRandPimplePos, i, 6))
						{
							mPimpleScourResult.SomeFinished(i);
							MakeupKit.Paint(new Vector2(mData.mRandPimplePos[i, 0], mData.mRandPimplePos[i, 1]));
							MakeupKit.PaintEnd();
							if (TallenorGlobalDefs.Settings_MusicIsOn)
							{
								tItemObj.GetComponent<AudioSource>().Play();
							}
							StartCoroutine(PlayPimpleParticle(i));
							if (mPimpleScourResult.AllFinished()  && mPimpleSmearResult.AllFinished() )
							{
								mIsCurrentMaskFinished = true;
							}
							CleanSign();
						}
					}
					break;
				}
			}
			// 最终结果的Mask画笔处理
			else
			{
				if (tItemProp.mSpaCategoryPropModel.category == "pouch" || tItemProp.mSpaCategoryPropModel.category == "concealer")
				{
					MakeupKit.IsEraseMode = true;
				}
				tItemProp.PaintKit.Paint(hit.textureCoord);
				tItemProp.PaintKit.PaintEnd();
				// Smear marks for cleanser, corneum, mask and concealer count within 45/512 (about
				// 0.088) of the hit UV, and pouch marks within 20/512 (about 0.039).
				const float tDustScourSize = 45;
				const float hitSize = 20;
				if (mSpaItemPropModel.mSpaCategoryPropModel.category == "cleanser" && !mIsCurrentMaskFinished)
				{
					for (int i = 0; i < mCleanserSmearResult.marksResults.Length; i++)
					{
						if (!mCleanserSmearResult.marksResults[i] && IsHitMark(hit.textureCoord, mData.mRandMaskMarkPos, i,  tDustScourSize))
						{
							mCleanserSmearResult.SomeFinished(i);
							if (mCleanserSmearResult.AllFinished(true))
							{
								mIsCurrentMaskFinished = true;
							}
						}
					}
				}
				if (mSpaItemPropModel.mSpaCategoryPropModel.category == "corneum" && !mIsCurrentMaskFinished)
				{
					for (int i = 0; i < mCorneumSmearResult.marksResults.Length; i++)
					{
						if (!mCorneumSmearResult.marksResults[i] && IsHitMark(hit.textureCoord, mData.mRandMaskMarkPos, i,  tDustScourSize))
						{
							mCorneumSmearResult.SomeFinished(i);
							if (mCorneumSmearResult.AllFinished(true))
							{
								mIsCurrentMaskFinished = true;
							}
						}
					}
				}
				if (mSpaItemPropModel.mSpaCategoryPropModel.category == "mask" && !mIsCurrentMaskFinished)
				{
					for (int i = 0; i < mMaskSmearResult.marksResults.Length; i++)
					{
						if (!mMaskSmearResult.marksResults[i] && IsHitMark(hit.textureCoord, mData.mRandMaskMarkPos, i,  tDustScourSize))
						{
							mMaskSmearResult.SomeFinished(i);
							if (mMaskSmearResult.AllFinished(true))
							{
								mIsCurrentMaskFinished = true;
							}
						}
					}
				}
				// Pouch

				if (mSpaItemPropModel.mSpaCategoryPropModel.category == "pouch")
				{
					for (int i = 0; i < mPouchSmearResult.marksResults.Length; i++)
					{
						if (!mPouchSmearResult.marksResults[i] && IsHitMark(hit.textureCoord, mData.mRandPouchMarkPos, i, hitSize))
						{
							mPouchSmearResult.SomeFinished(i);
							if (mPouchSmearResult.AllFinished(true))
							{
								mIsCurrentMaskFinished = true;
								FaceEffectShow();
							}
						}
					}
				}
				if (mSpaItemPropModel.mSpaCategoryPropModel.category == "concealer")
				{
					for (int i = 0; i < mConcealerSmearResult.marksResults.Length; i++)
					{
						if (!mConcealerSmearResult.marksResults[i] && IsHitMark(hit.textureCoord, mData.mRandconcealerMarkPos, i,  tDustScourSize))
						{
							mConcealerSmearResult.SomeFinished(i);
							if (mConcealerSmearResult.AllFinished(true))
							{
								// When the last concealer mark is hit, one full-canvas stroke at
								// the UV centre finishes the layer before the step is marked
								// complete.
								mMakeupKit.CurrentBrush.Size = Screen.width * 2;
								MakeupKit.Paint(new Vector2(0.5f, 0.5f));
								MakeupKit.PaintEnd();

								mIsCurrentMaskFinished = true;
								FaceEffectShow();
							}
						}
					}
				}
				if (!tItemObj.GetComponent<AudioSource>().isPlaying && TallenorGlobalDefs.Settings_MusicIsOn)
				{
					tItemObj.GetComponent<AudioSource>().Play();
				}
			}
		}
		else
		{
			if (tItemObj.GetComponent<AudioSource>().isPlaying)
			{
				tItemObj.GetComponent<AudioSource>().Stop();
			}
		}
	}


	#endregion

	#endregion

	#region Tools

	/// <summary>
	/// Keeps the nozzle within 10 to 80 percent of the width and 5 to 95 percent of the height. On
	/// a 1000 x 600 screen, (950, 10) becomes (800, 30).
	/// </summary>
	Vector2 LimitRange(Vector2 pCurrentPosition)
	{
		pCurrentPosition.x = Mathf.Clamp(pCurrentPosition.x, Screen.width * 0.1f, Screen.width * 0.8f);
		pCurrentPosition.y = Mathf.Clamp(pCurrentPosition.y, Screen.height * 0.05f, Screen.height * 0.95f);
		return pCurrentPosition;
	}

	private void PlayParticle(GameObject pGo)
	{
		var tParticleSystem = pGo.GetComponentInChildren<ParticleSystem>();
		if (tParticleSystem != null)
		{
			tParticleSystem.Play();
		}
	}
	public GameObject pimpleFinishedParticleSystem;
	public GameObject pimpleUiSignObj;
	private GameObject PimpleParticleSystemObject;
	/// <summary>
	/// Reuses one particle object, moving it to the UI position of the given mark (0 to 5). Play
	/// waits one frame so the move takes effect first.
	/// </summary>
	IEnumerator PlayPimpleParticle(int pIndex)
	{
		if (PimpleParticleSystemObject == null)
		{
			PimpleParticleSystemObject = TallenorGlobalDefs.AddChild(mUiRootTrans.gameObject, pimpleFinishedParticleSystem);
		}
		PimpleParticleSystemObject.transform.localPosition = pimpleUIPos[pIndex];
		var tParticleSystem = PimpleParticleSystemObject.GetComponentInChildren<ParticleSystem>();
		yield return new WaitForEndOfFrame();
		tParticleSystem.Play();
		if (TallenorGlobalDefs.Settings_MusicIsOn)
		{
			PimpleParticleSystemObject.GetComponent<AudioSource>().Play();
		}
	}
	/// <summary>
	/// UI-root local positions for the six pimple bubbles and particles, read with the same index
	/// as the rows of mData.mRandPimplePos.
	/// </summary>
	private Vector3[] pimpleUIPos =
	{
		new Vector3(-131.9f, -108.1f, 0.0f),
		new Vector3(-162.0f, -38.3f, 0.0f),
		new Vector3(-71.1f, 135.43f, 0.0f),
		new Vector3( -10.3f, 131.5f, 0.0f),
		new Vector3( 40.3f, -68.1f, 0.0f),
		new Vector3( -18.2f, 48.64f, 0.0f),
	};
	/// <summary>
	/// Adds a hint bubble for each unfinished mark. With a second result, a mark unfinished in both
	/// is skipped, so bubbles appear only where this result is unfinished and the other is
	/// finished.
	/// </summary>
	public void ShowPimpleSign(MarksResult pMarksResult, MarksResult pOtherMarksResult = null)
	{
		var tResults = pMarksResult.marksResults;
		for (int i = 0; i < tResults.Length; i++)
		{
			if (!tResults[i])
			{
				if (pOtherMarksResult != null)
				{
					if (!pOtherMarksResult.marksResults[i])
					{
						continue;
					}
				}
				var tPimpleUiSignObj = TallenorGlobalDefs.AddChild(mUiRootTrans.gameObject, pimpleUiSignObj);
				tPimpleUiSignObj.transform.localPosition = pimpleUIPos[i];
				mSignObj.Add(tPimpleUiSignObj);
			}
		}
	}

	private List<GameObject> mSignObj;

	/// <summary>
	/// Destroys all hint bubbles and starts a fresh list. mSignObj must be non-null, as created in
	/// InitContent.
	/// </summary>
	private void CleanSign()
	{
		if (mSignObj.Count > 0)
		{
			foreach (var i in mSignObj)
			{
				UnityEngine.Object.Destroy(i);
			}
			mSignObj = new List<GameObject>();
		}
	}

	#endregion
}
