/*
 * Runs the dance competition scene: the player's dressed character and two randomly dressed rivals
 * make an entrance, the player picks a difficulty, then taps timed buttons loaded from a JSON file
 * while all three dancers play the same clip sequence, and finally the totals are ranked and an
 * award ceremony plays. Control moves through the private PlayStatus stages. ChangePlayStatus
 * starts the coroutine for a stage, and each coroutine, button handler or back handler calls
 * ChangePlayStatus to reach the next one. The per-dancer dance scores in mDancerScores are shared
 * by addScore (fed by the static DanceSceneButton.sendScore event), the live ranking labels and
 * ShowDressScore. The base class hooks build and tear the scene down, and the MainController
 * setter must run before RecordInitSceneInfos and InitContent, because it supplies the character
 * transforms both of them use.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;
using RenreRia.SceneManagement;


/// <summary>
/// Scene manager for the dance stage, listed under the Game/Global menu path in the editor's Add
/// Component menu; it fills in the virtual hooks of GameSceneManagerBase.
/// </summary>
[AddComponentMenu("Game/Global/Scene Manager - Main")]
public class GameDanceSceneManager : GameSceneManagerBase
{
	/// <summary>
	/// Stages of the scene. ChangePlayStatus starts work only for ShowStart, ShowScore,
	/// SelectDaceHard, Dance and GetAwards; setting any other value only records it, which
	/// ProcessBackEvent, the tap handler and OnApplicationPause then test.
	/// </summary>
	private enum PlayStatus
	{
		None,
		Init,
		ShowStart,
		ShowScore,
		/// <summary>
		/// Reached when all three score panels are shown; either a scene tap or the three-second
		/// timer at the end of ShowDressScore moves on to GetAwards from here.
		/// </summary>
		ShowScoreFinished,
		SelectDaceHard,
		Dance,
		ShowFinishedScore,
		GetAwards,
		DanceFinished
	};

	/// <summary>
	/// Prefab for the tutorial popup; showDanceTutorial adds a copy under the main controller's
	/// screen root.
	/// </summary>
	public GameObject mPopupDanceTutorial;
	/// <summary>
	/// Prefab for the pause popup; showPausePopup adds a copy under the main controller's screen
	/// root.
	/// </summary>
	public GameObject mPopupDancePause;

	/// <summary>
	/// Live tutorial popup. It is non-null only while the popup is open, and ProcessBackEvent
	/// relies on that to close it and start the dance.
	/// </summary>
	private GameObject mDanceTutorialObj;
	/// <summary>
	/// Live pause popup. It is non-null only while the game is paused, and ProcessBackEvent relies
	/// on that to resume.
	/// </summary>
	private GameObject mDancePauseObj;
    /// <summary>
    /// True inside a show-time window; while it is set, addScore will not switch the combo sprite
    /// back on.
    /// </summary>
    private bool mIsShowTimed;
    /// <summary>
    /// Guards showPausePopup so that repeated pause requests, such as a user tap plus an app
    /// resume, open only one popup.
    /// </summary>
    private bool mPaused;
	/// <summary>
	/// Animated dance camera rig. Its Pos and Focus children are the targets that StartDance eases
	/// the main camera toward each tick.
	/// </summary>
	private Transform mCameraDanceTrans;
	private Transform mCameraDancePosTrans;
	private Transform mCameraDanceFocusTrans;
	/// <summary>
	/// Button timing data for the chosen difficulty. It stays null until DanceDataDownloadFinished
	/// accepts a non-empty download.
	/// </summary>
	private RenreRia.EmbeddedAdvertising.TallenorDanceButtonIndexData mDanceIndexData = null;
	/// <summary>
	/// Set by the first pass of StartDance to mark that the one-time dance setup ran.
	/// DanceDataDownloadFinished clears it, so every new start, including Try Again, runs the setup
	/// again.
	/// </summary>
	private bool mIsDancing;
	/// <summary>
	/// Index of the next AppDatas entry whose buttons have not yet been spawned.
	/// </summary>
	private int mCurDanceBtnIndex;
	/// <summary>
	/// Time.time at the start of the dance; every cue time in StartDance is measured from it.
	/// </summary>
	private float mStartDanceTime;
	/// <summary>
	/// Parent object under which dance buttons are spawned.
	/// </summary>
	private GameObject mDancePositionObj;

	private GameObject mShowTime;
	private ParticleSystem[] mShowTimeParticles;

	/// <summary>
	/// Parent object for the three score panels that ShowDressScore creates.
	/// </summary>
	private GameObject mScorePositionObj;
	
	/// <summary>
	/// Role objects in final rank order, set by ShowDressScore and used by showAward to choose the
	/// winner's celebration and who shows anger.
	/// </summary>
	private GameObject mFirstPlaceDancer;
	private GameObject mSecondPlaceDancer;
	private GameObject mThirdPlaceDancer;

	/// <summary>
	/// Live score labels for the player and the two rivals; addScore rewrites them after each hit
	/// or miss.
	/// </summary>
	private UILabel mTallenorScoreLabel;
	private UILabel mDancer1ScoreLabel;
	private UILabel mDancer2ScoreLabel;
    /// <summary>
    /// Name labels on the ranking board; their GameObjects are also stored in mDanceScoreObj and
    /// moved between ranking rows.
    /// </summary>
    private UILabel mTallenorName;
    private UILabel mDance1Name;
    private UILabel mDance2Name;

    /// <summary>
    /// The name-label object of each dancer, by dancer index (0 is the player). addScore tweens
    /// these objects to the first, second or third row.
    /// </summary>
    private GameObject[] mDanceScoreObj;
	
	/// <summary>
	/// Current stage; it starts at None and is written only through ChangePlayStatus.
	/// </summary>
	private PlayStatus mPlayStatus = PlayStatus.None;
	private GameData mData;
	
	/// <summary>
	/// Character root and character transform taken from the main controller in the MainController
	/// setter; the player dancer is this character.
	/// </summary>
	private Transform mCharacterRootTrans;
	private Transform mCharacterTrans;
	/// <summary>
	/// Prefab instantiated once for each rival dancer.
	/// </summary>
	public GameObject mDollPrefab;
	/// <summary>
	/// Idle animation players, one per dancer; index 0 sits on the player character. They are
	/// disabled whenever scripted clips must play without being overridden.
	/// </summary>
	private TallenorRoleIdleAnimationPlayer[] mCharacterAnimPlayers;
	private GameObject mRoleRingObj;
	private TallenorSceneRoleAnimationFlowController mAnimFlowController;
	private List<TallenorSceneRoleAnimFlowClipInfo[]> mCurrAnimFlowInfos;
	private TallenorAnimationFlowRole[] mAnimFlowRoles;
	private TallenorSceneObjectFollow mCameraFollow;
	private NavMeshAgent mCharacterRootAgent;
	private bool mCharacterIsWalking;
	private bool mCharacterIsStoping;
	
	private UIAtlas mNeedMatchedUIAtlas;
	private TallenorUILockSwitchSpriteButtonWithStringID[] mRingButtons;
	private GameUISpriteIDButton mRingNextButton;
	
	/// <summary>
	/// Camera and character-root transform values captured by RecordInitSceneInfos and written back
	/// by ResumeInitSceneInfos.
	/// </summary>
	private Vector3 mMainCameraOriginPos;
	private Quaternion mMainCameraOriginRotation;
	private Vector3 mCharacterRootOriginPos;
	private Vector3 mCharacterRootOriginScale;

	/// <summary>
	/// Resource name of the screenshot capture prefab loaded when the player wins.
	/// </summary>
	public string screenshotCaptureObjectPrefabName = "common_screenshot_capture";
	private GameScreenshotCapture mGameScreenshotCapture;
	/// <summary>
	/// True from the creation of the screenshot capture until its finish callback. While it is set,
	/// the back button is passed to the capture object.
	/// </summary>
	private bool mIsScreenshotCapturing;

	/// <summary>
	/// Level loaded by Init.
	/// </summary>
	public string DanceLevelName = "Dance";
	/// <summary>
	/// Dancer count. mDancerScores is sized to 3 on its own, and the ranking code compares exactly
	/// three entries through (i + 1) % n and (i + 2) % n, so this value has to stay 3.
	/// </summary>
	private int mDancerNumber = 3;
	
	private GameObject mEnvironmentRootObj;
	/// <summary>
	/// IsSceneReadyForExit reports false while this flag is true.
	/// </summary>
	private bool mInteractionIsProcessing;
	private bool mHasWaitingContent;
	private Vector3 mExpectedMovePoint;
	
	private TallenorDressController mDressController;
	
	private Transform mCamera1Trans;
	private Transform mCamera2Trans;
	private Transform mCamera1PosTrans;
	private Transform mCamera2PosTrans;
	private Transform mCamera1FocusTrans;
	private Transform mCamera2FocusTrans;
	private Transform mCurCameraPosTrans;
	private Transform mCurCameraFocusTrans;

	private Transform mDanceStarTrans;
	private GameObject mBackground;
	private GameObject mBackground2;
	private GameObject mHall;
	private GameObject mDanceDragEffect;
	private Mesh mCurLongDressMesh;
	private SkinnedMeshRenderer mCurSkinMeshRender;

	private ParticleSystem[] mParticles;
	private AudioSource mCharacterAudio;
	private GameObject mExplosionParticlesParentObj;
	private ParticleSystem[] mExplosionParticles;
	private GameObject mHeartsPartticleParentObj;
	private ParticleSystem[] mHeartParticles;

	/// <summary>
	/// One-shot flags for the timed cues in StartDance. Each is cleared at dance start and set when
	/// its cue fires, so each cue runs once per dance.
	/// </summary>
	private bool mFristShowTime;
	private bool mFristShowTimeEnd;
	private bool mSecondShowTime;
	private bool mSecondShowTimeEnd;
	private bool mReadGo;
	private bool mFristRead321;
	private bool mSecondShowRead321;
	
	public GameObject mShadowObjectPrefab;
	public GameObject mDanceNamePrefab;
	public GameObject mDancePartyQueenPrefab;
	
	/// <summary>
	/// True while the player dancer plays the "angery" clip after three misses in a row; new
	/// buttons are then given false for their second setup argument.
	/// </summary>
	private Boolean isAngery = false;
	/// <summary>
	/// Stays true until any miss. It decides whether the All Combo sprite appears at a show time,
	/// and each show-time end sets it back to true.
	/// </summary>
	private Boolean mAllCombo = true;
	private Boolean mIsShowCombo = true;
	/// <summary>
	/// Misses in a row: any hit resets it to 0, and so does recovery from the angry clip. At 3 or
	/// more the angry clip starts.
	/// </summary>
	private int mMissCount = 0;
	private int mPerfectCount = 0;
	private int mCoolCount = 0;
	private int mGoodCount = 0;
	/// <summary>
	/// Current chain of hits; a miss resets it. The combo sprite shows from the second hit in a
	/// chain.
	/// </summary>
	private int mCombo = 0;
	/// <summary>
	/// Finger bones found by name, and the trail objects attached under them. The trails are
	/// visible only while the player dances normally.
	/// </summary>
	private GameObject mLHand;
	private GameObject mRHand;
	private GameObject mLHandTrail;
    private GameObject mRHandTrail;
	private GameObject mDanceScene;
	private GameObject mDanceSceneEffect;
	private GameUISwitchSpriteIDButton mPauseDance;
	private GameObject mHomeBtn;
	private GameUIScoreEffects mComboObj;
	private GameObject mAllComboObj;

	private UILabel mComboUILabel;
	
	/// <summary>
	/// Public, but InitContent replaces the array with a fixed list of nine names before any use.
	/// </summary>
	public string[] mDanceName;
	/// <summary>
	/// Names shown for each dancer: index 0 is "Player", and indices 1 and 2 are two different
	/// random picks from mDanceName.
	/// </summary>
	private string[] mPlayerName;
	/// <summary>
	/// Name tags placed above each dancer; they are hidden during the award ceremony and shown
	/// again on Try Again.
	/// </summary>
	private GameObject[] mDanceNames;
	private GameObject shadowObj;
	private GameObject mPartyQueen;
	private GameObject mDanceRanking;
	private GameObject mFinalScoreMenuObj;
	private GameObject mFinalScoreMenuObj_01;
	private GameObject mSelectHardPopupObj;
	private GameObject mSelectHardPopupObj_Tutorial;
	private GameObject mShowTimeEffects;
	private GameObject mAwardEffects;
	private GameObject mReadGoObj;
	private GameObject mRead321Obj;
	
	/// <summary>
	/// Clip names played in order by every dancer. StartDance copies mDanceOrder1 into
	/// mCurDanceOrder.
	/// </summary>
	public String[] mDanceOrder1;
	public String[] mCurDanceOrder;

    /// <summary>
    /// Rival stage scores are drawn below these caps (Random.Range with ints excludes the maximum),
    /// and the sum of all four caps is the denominator of the star ratio. mDanceHighScore is
    /// replaced by 3 points times the number of button entries once the data loads.
    /// </summary>
    private int mSpaHighScore = 40;
	private int mMakeupHighScore = 35;
	private int mDressupHighScore = 70;
	public int mDanceHighScore = 240;
	/// <summary>
	/// JSON file under streamingAssets that the difficulty buttons choose: "dance.json" or
	/// "dance_hard.json".
	/// </summary>
	private String mDanceBtnStr = "dance.json";
    /// <summary>
    /// Running dance scores, index 0 for the player. CleanUI and Try Again reset them to zero.
    /// </summary>
    private int[] mDancerScores = new int[3];
    /// <summary>
    /// Dancer indices currently shown in the first, second and third ranking rows. addScore moves a
    /// label only when the index for its row changes.
    /// </summary>
    private int mFirstPlaceIndex = 0;
    private int mSecondPlaceIndex = 1;
    private int mThirdPlaceIndex = 2;
    private GameObject mSecondPlaceScoreTotalObj;
    private GameObject mFirstPlaceScoreTotalObj;
    private GameObject mThirdPlaceScoreTotalObj;

    /// <summary>
    /// "JAVA" only while PauseByJava opens the pause popup, which suppresses the native onGamePause
    /// call; otherwise it is empty or "USER".
    /// </summary>
    private string PauseType = "";

	/// <summary>
	/// override setter.
	/// </summary>
	public override ITallenorSceneManagerController MainController 
	{
		// Stores the controller through the base setter, then caches the character transforms and
		// builds the per-dancer idle player array. Only slot 0 is filled here; InitContent fills
		// the rival slots.
		set
		{
			base.MainController = value;
			
			if(mGameMainController != null)
			{
				mCharacterRootTrans = mGameMainController.SceneCharacterRootTrans;
				mCharacterTrans = mGameMainController.SceneCharacterTrans;
				
				mCharacterAnimPlayers = new TallenorRoleIdleAnimationPlayer[mDancerNumber];
				// Reuses an existing idle player on the character and adds one only if none is
				// found.
				mCharacterAnimPlayers[0] = mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
				if(mCharacterAnimPlayers[0] == null)
				{
					mCharacterAnimPlayers[0] = mCharacterTrans.gameObject.AddComponent<TallenorRoleIdleAnimationPlayer>();
				}

				// An AudioSource is added only when the character has none, and only then is
				// mCharacterAudio assigned; playSound checks mCharacterAudio, while the flow audio
				// methods look the source up directly.
				if(mCharacterTrans.GetComponent<AudioSource>()==null)
				{
					mCharacterAudio = mCharacterTrans.gameObject.AddComponent<AudioSource>();
				}
			}
		}
	}
	
	/// <summary>
	/// Records the new stage and starts the work that belongs to it. Earlier coroutines keep
	/// running, so each stage coroutine ends by requesting the next stage itself.
	/// </summary>
	private void ChangePlayStatus(PlayStatus pPlayStatus)
	{
		Debug.Log ("注 GameDanceSceneManager->ChangePlayStatus:" + pPlayStatus);
		mPlayStatus = pPlayStatus;
		
		switch (mPlayStatus) 
		{
		case PlayStatus.ShowStart:
			StartCoroutine(StartEntrance());
			break;

		case PlayStatus.ShowScore:
				StartCoroutine(ShowDressScore());
			break;
			
		case PlayStatus.ShowScoreFinished:
			break;
			
		case PlayStatus.ShowFinishedScore:
			break;
			
		case PlayStatus.SelectDaceHard:
			StartCoroutine(SelectDaceHard());
			break;

		case PlayStatus.Dance:
			// Work here starts synchronously, but the dance itself begins only after the button
			// data download calls DanceDataDownloadFinished.
			initDanceData();
			break;
			
		case PlayStatus.GetAwards:
			StartCoroutine(showAward());
			break;
		}
	}
	
	#region 父类接口
	
	/// <summary>
	/// 游戏场景初始化
	/// </summary>
	protected override void Init()
	{
		// Takes the shared data and the dress controller, clears CopyDressStartPrepared
		// (CreateDancer sets it again once every dancer is dressed), and loads the dance level.
		base.Init();

		mData = GameData.SharedData;
		
		mDressController = TallenorDressController.SharedController;
		
		mGameMainController.CopyDressStartPrepared = false;
		
		
		Application.LoadLevel (DanceLevelName);
	}
	
	protected override void Clean()
	{
		// Swaps to the "Empty" level before the base class cleans up, so the dance level's objects
		// are unloaded first.
		Application.LoadLevel ("Empty");
		
		base.Clean();
	}
	
	protected override void InitSceneElementTypes()
	{
		base.InitSceneElementTypes();

		// Adds UI and Content to the element types this scene owns, on top of the base set.
		mOwnedSceneElementTypes |= SceneElementType.UI | SceneElementType.Content;
	}
	
	protected override  void RecordInitSceneInfos()
	{
		base.RecordInitSceneInfos();
		
		// Captures the starting transforms. mCharacterRootTrans comes from the MainController
		// setter, so that setter must have run first.
		mMainCameraOriginPos = mMainCamera.transform.localPosition;
		mMainCameraOriginRotation = mMainCamera.transform.localRotation;
		
		mCharacterRootOriginPos = mCharacterRootTrans.localPosition;
		mCharacterRootOriginScale = mCharacterRootTrans.localScale;
	}
	
	/// <summary>
	/// Writes back what RecordInitSceneInfos captured, skipping any transform that is already gone,
	/// and resets the camera scale to one.
	/// </summary>
	protected override void ResumeInitSceneInfos()
	{
		if(mMainCamera != null)
		{
			mMainCamera.transform.localPosition = mMainCameraOriginPos;
			mMainCamera.transform.localRotation = mMainCameraOriginRotation;
			mMainCamera.transform.localScale = Vector3.one;
		}
		
		if(mCharacterRootTrans != null)
		{
			mCharacterRootTrans.localPosition = mCharacterRootOriginPos;
			mCharacterRootTrans.localScale = mCharacterRootOriginScale;
		}
		
		base.ResumeInitSceneInfos();
	}
	
	/// <summary>
	/// Exit is allowed only when no interaction is in progress and the base class also agrees.
	/// </summary>
	protected override bool IsSceneReadyForExit 
	{
		get 
		{ 
			return (
				!mInteractionIsProcessing && 
				base.IsSceneReadyForExit ); 
		}
	}
	
	/// <summary>
	/// Attaches a TallenorSceneObjectShadow to pObj, or reuses one already there, and points it at
	/// the character's root bone so the object follows that dancer. Only direct children are
	/// searched, and a child that has a Renderer is skipped. If no child matches, the component is
	/// still added but gets no follow target. The same helper places shadows, name tags and the
	/// party queen object.
	/// </summary>
	private void CreateDanceShadow(Transform pCharacterTrans, string pRootBoneName, GameObject pObj)
	{
		Transform tFindedTrans = null;
		if(!string.IsNullOrEmpty(pRootBoneName))
		{
			foreach(Transform tChildTrans in pCharacterTrans)
			{
				if(tChildTrans.GetComponent<Renderer>() == null && tChildTrans.name == pRootBoneName)
				{
					tFindedTrans = tChildTrans;
					break;
				}
			}
		}
		
		if(pObj != null)
		{
			TallenorSceneObjectShadow tSceneObjShadow = pObj.GetComponent<TallenorSceneObjectShadow>();
			if(tSceneObjShadow == null) 
			{
				tSceneObjShadow = pObj.AddComponent<TallenorSceneObjectShadow>();
			}
			
			if(tSceneObjShadow != null && tFindedTrans != null)
			{
				tSceneObjShadow.followingRootTrans = tFindedTrans;
			}
		}
	}

	private void CleanDanceShadow()
	{
		if(shadowObj != null)
        {
            Destroy(shadowObj);
            shadowObj = null;
        }
	}

	/// <summary>
	/// Destroys every name tag and clears its slot; mDanceNames is created in InitContent, so this
	/// must run after InitContent.
	/// </summary>
	private void CleanDanceName()
	{
        for (int i = 0; i < mDanceNames.Length; i++)
        {
            if (mDanceNames[i] != null)
            {
                Destroy(mDanceNames[i]);
                mDanceNames [i]= null;
            }
        }
	}
	
	private void CleanPartyQueen()
	{
		if(mPartyQueen != null)
		{
			Destroy(mPartyQueen);
			mPartyQueen = null;
		}
	}

	
	/// <summary>
	/// Builds the scene content: finds the tagged effects and scene objects, places the player,
	/// creates the two rivals with name tags and shadows, attaches hand trails, subscribes to
	/// button scores, and starts CreateDancer to dress the rivals.
	/// </summary>
	protected override void InitContent()
	{
		base.InitContent();

        ChangePlayStatus(PlayStatus.Init);
		// FindWithTag results are used straight away, so the loaded level must contain objects
		// with these tags.
		mShowTimeEffects = GameObject.FindWithTag("ShowTimeEffect");;
		mAwardEffects = GameObject.FindWithTag("BanJiangEffect");;
		mShowTimeEffects.SetActive (false);
		mAwardEffects.SetActive (false);
		
		// When a spectrum meter exists, it is fed from the AudioSource on the
		// GameController-tagged object.
		if(GameObject.Find("spectrumMeterPrefab") != null)
		{
			spectrumMeter tSpectrumMeter = GameObject.Find("spectrumMeterPrefab").GetComponent<spectrumMeter>();
			tSpectrumMeter.audioSource = GameObject.FindWithTag("GameController").GetComponent<AudioSource>();
		}
		
		mDanceScene = GameObject.FindWithTag("DanceScene");
		mDanceSceneEffect = GameObject.FindWithTag("DanceSceneEffect");
		
		mCharacterRootTrans.gameObject.SetActive(true);
		
		// The player stands at x 0, z 0.25; the player's name tag below is given the same z.
		mCharacterTrans.localPosition = new Vector3(0.0f,0.0f,0.25f);
		mCharacterTrans.localRotation = Quaternion.identity;
		mCharacterTrans.localScale = Vector3.one;
		// Stops WindowAutoYaw from turning the character while it dances; CleanContent turns it
		// back on.
		mCharacterRootTrans.GetComponent<WindowAutoYaw>().enabled = false;
		mCharacterTrans.gameObject.SetActive(true);
		
		mDressController.UpdateStyleItems(false, true, true);
        mPlayerName = new string[mDancerNumber];
		mDanceScoreObj = new GameObject[mDancerNumber];
        // Fixed rival name list; it replaces whatever the inspector set.
        mDanceName = new string[] { "安娜", "贝蒂", "杰妮", "凯特", "丽萨", "苏珊", "翠西", "温蒂", "龟龟" };
        mPlayerName[0] = "Player";
        // Picks two rival names and rerolls the second until it differs from the first. With nine
        // names the loop ends quickly, but a list of one name would never end.
        mPlayerName[1] = mDanceName[UnityEngine.Random.Range(0, mDanceName.Length)];
        mPlayerName[2] = mDanceName[UnityEngine.Random.Range(0, mDanceName.Length)];
        while (mPlayerName[1] == mPlayerName[2])
        {
            mPlayerName[2] = mDanceName[UnityEngine.Random.Range(0, mDanceName.Length)];
        }
		
        // Role 0 is the player character, using the data's root bone name; roles 1 and 2 are
        // rivals created below.
        mAnimFlowRoles = new TallenorAnimationFlowRole[mDancerNumber];
		mDanceNames = new GameObject[mDancerNumber];
        mAnimFlowRoles[0] = new TallenorAnimationFlowRole(mCharacterTrans.gameObject, mData.CharacterRootBoneName);
		
		mDanceNames[0] = Instantiate(mDanceNamePrefab);
		mDanceNames[0].transform.localPosition = new Vector3(mDanceNames[0].transform.localPosition.x, mDanceNames[0].transform.localPosition.y, 0.25f);
		CreateDanceShadow(mCharacterTrans,mData.CharacterRootBoneName,mDanceNames[0]);
        for (int i = 1; i < mDancerNumber; i++)
        {
            // Spacing of the rivals: i = 1 gives 1.35 - 0.9 = 0.45 and i = 2 gives 1.35 - 1.8 =
            // -0.45, so the rivals stand on either side of the player at x 0.
            float tInterval = 1.35f -  i*0.9f;
            GameObject roleTemp = Instantiate(mDollPrefab, new Vector3(tInterval, 0f, 0.0f), Quaternion.identity) as GameObject;
			Debug.LogWarning("roleTemp name is:" + roleTemp.name);
            roleTemp.name = "stooge " + i;
            // The rival's flow role uses the root name "stooge", while its shadow lookup below
            // uses the player's root bone name.
            mAnimFlowRoles[i] = new TallenorAnimationFlowRole(roleTemp, "stooge");
            mCharacterAnimPlayers[i] = roleTemp.AddComponent<TallenorRoleIdleAnimationPlayer>();
			mDanceNames[i] = Instantiate(mDanceNamePrefab);
			mDanceNames[i].GetComponentInChildren<UILabel>().text = mPlayerName[i];
			mDanceNames[i].transform.localPosition = new Vector3(tInterval, mDanceNames[i].transform.localPosition.y, mDanceNames[i].transform.localPosition.z);
			CreateDanceShadow(roleTemp.transform,mData.CharacterRootBoneName,mDanceNames[i]);
        }
		
		// Trails are attached under the finger bones found by name and stay hidden until
		// StartDance turns them on.
		mLHand = GameObject.Find("doll L Finger4");
		mRHand = GameObject.Find("doll R Finger4");
		mLHandTrail = TallenorGlobalDefs.AddChild(mLHand, Resources.Load("TrailBox", typeof(GameObject)) as GameObject);
        mRHandTrail = TallenorGlobalDefs.AddChild(mRHand, Resources.Load("TrailBox", typeof(GameObject)) as GameObject);
        mLHandTrail.SetActive(false);
        mRHandTrail.SetActive(false);

        // Each spawned dance button reports its result through this static event; CleanContent
        // removes the handler again.
        DanceSceneButton.sendScore += addScore;

		StartCoroutine(CreateDancer());
	}
	
	/// <summary>
	/// Tears the content down in order: stage reset, invitation count change, audio stop, map
	/// music, rival destruction, helper object cleanup, restoring the player character, event
	/// unsubscription, and finally asset unloading and garbage collection before the base cleanup.
	/// </summary>
	protected override void CleanContent()
	{	
		ChangePlayStatus(PlayStatus.None);
		
		// Passes -1 to the shared data's invitation count each time the content is cleaned.
		mData.InvitationAddRemainingTimes(-1);
		
		StopAnimFlowAudio();
		
		if(mGameMainController != null)
		{
			mGameMainController.PlayBgMusic(mData.BgMusicResourceName(GameBgMusicType.MapAndHome), true);
		}
		
		if(mAnimFlowRoles != null)
		{
			// Starts at 1 so that only the rivals are undressed and destroyed; the player
			// character belongs to the main controller and is only reset below.
			for(int i = 1; i < mDancerNumber; ++i)
			{
				if(TallenorDressController.SharedController != null)
				{
					TallenorDressController.SharedController.CleanDressCharacter(mAnimFlowRoles[i].RoleObject.transform);
				}
				
				GameObject.Destroy(mAnimFlowRoles[i].RoleObject);
			}
			mAnimFlowRoles = null;
		}

		CleanDanceShadow();

		CleanDanceName();

		CleanPartyQueen();

		if(mLHandTrail != null)
        {
			GameObject.Destroy(mLHandTrail);
            mLHandTrail = null;
		}

		if(mRHandTrail != null)
        {
			GameObject.Destroy(mRHandTrail);
            mRHandTrail = null;
		}

		
		// Turns the player's idle player back on; the entrance, the dance and the award ceremony
		// disabled it.
		if(mCharacterAnimPlayers[0] != null)
		{
			mCharacterAnimPlayers[0].enabled = true;
		}
		
		if(mCharacterRootTrans != null)
		{
			mCharacterRootTrans.GetComponent<WindowAutoYaw>().enabled = true;
		}
		
		if(mCharacterRootTrans != null) 
		{
			mCharacterRootTrans.gameObject.SetActive(false);
		}
		
		if(mCharacterTrans != null) 
		{
			mCharacterTrans.gameObject.SetActive(false);
			mCharacterTrans.localPosition = Vector3.zero;
			mCharacterTrans.localRotation = Quaternion.identity;
			mCharacterTrans.localScale = Vector3.one;
		}

        DanceSceneButton.sendScore -= addScore;

		// Unloads assets the dance no longer uses, then forces a garbage collection.
		TallenorGlobalDefs.CleanUnusedAssets();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		base.CleanContent();
	}
	

	/// <summary>
	/// Dresses each rival in turn: it points the shared dress controller at the rival, prepares
	/// random style items, waits frame by frame until they are ready, then applies them. The
	/// controller works on one character at a time, so it is pointed back at the player before the
	/// next stage. It then marks dress copying as prepared and starts the entrance.
	/// </summary>
	private IEnumerator CreateDancer()
	{
        Debug.LogWarning("CreateChild");

        int i = 1;
        while (i < mDancerNumber)
        {
            mDressController.SetDressCharacter(mAnimFlowRoles[i].RoleObject.transform, mData.CharacterRootBoneName);

            mDressController.PrepareRandomStyleItems(false);
            while(!mDressController.AllWillAddedStyleItemsIsReady)
            {
                yield return new WaitForEndOfFrame();
            }

            mDressController.UpdateStyleItems(false, true, true);

            
            i = i + 1;
        }
        
        // Handing the dress controller back to the player must happen after the last rival is
        // dressed, or later dress changes would go to a rival.
        mDressController.SetDressCharacter(mCharacterTrans, mData.CharacterRootBoneName);

		mGameMainController.CopyDressStartPrepared = true;
		ChangePlayStatus(PlayStatus.ShowStart);
	}

	/// <summary>
	/// Plays each dancer's entrance clip and pins the main camera to the animated entrance rig
	/// every frame until the rig's animation ends. It then plays the rig's audio if music is on,
	/// hides the home button, slides it to local x -67, and opens difficulty selection.
	/// </summary>
	private IEnumerator StartEntrance()
	{
		Transform tCameraEntraceTrans = GameObject.FindWithTag("CameraEntrance").transform;
		Transform tCameraEntrancePosTrans = GameObject.FindWithTag("CameraEntrance_Pos").transform;
		Transform tCameraEntranceFocusTrans = GameObject.FindWithTag("CameraEntrance_Focus").transform;


		GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.Dance_Entrance), false);
		for(int i = 0; i < mDancerNumber; i++)
		{
			// mCharacterDanceEntanceAnimDatas is indexed once per dancer, so it needs at least
			// mDancerNumber entries.
			Debug.LogWarning(mData.mCharacterDanceEntanceAnimDatas[i].AnimName);
			mCharacterAnimPlayers[i].StopAnimation();
		    // The idle player is stopped and disabled first; otherwise it would replace the
		    // entrance clip with idle poses.
		    mCharacterAnimPlayers[i].enabled = false;
			mAnimFlowRoles[i].RoleObject.GetComponent<Animation>().Play(mData.mCharacterDanceEntanceAnimDatas[i].AnimName);
		}
		tCameraEntraceTrans.GetComponent<Animation>().Play();
		while(tCameraEntraceTrans.GetComponent<Animation>().isPlaying)
		{
			mMainCamera.transform.position = tCameraEntrancePosTrans.position;
			mMainCamera.transform.LookAt(tCameraEntranceFocusTrans);
			yield return new WaitForEndOfFrame();
		}

		if(TallenorGlobalDefs.Settings_MusicIsOn)
		{
			tCameraEntraceTrans.GetComponent<AudioSource>().Play();
		}
		mHomeBtn.SetActive(false);
		iTween.MoveTo (mHomeBtn , iTween.Hash(
           "position",new Vector3(-67f,mHomeBtn.transform.localPosition.y,mHomeBtn.transform.localPosition.z),
            "islocal",true,
           "time",0.2f,
			"easetype", iTween.EaseType.easeInOutElastic));

		ChangePlayStatus(PlayStatus.SelectDaceHard);
	}
	
	/// <summary>
	/// Award ceremony. Score panels and name tags are removed, a party queen object is placed at
	/// the winner's x, and the screen flashes white. During the flash the winner plays "qingzhu",
	/// the other two play "angery", and the celebration camera and award effects start. If the
	/// player won, a screenshot capture takes over and its finish callback leaves the scene.
	/// Otherwise the dancers return to idle poses and a continue menu appears. In both cases the
	/// native Android activity then receives onGameFinish.
	/// </summary>
	private IEnumerator showAward()
	{
		StartCoroutine(HideDressScore());

		Transform tCameraCelebrateTrans = GameObject.FindWithTag("CameraCelebrate").transform;
		Transform tCameraCelebratePosTrans = GameObject.FindWithTag("CameraCelebrate_Pos").transform;
		Transform tCameraCelebrateFocusTrans = GameObject.FindWithTag("CameraCelebrate_Focus").transform;
		Transform tPositionAwardTrans = GameObject.FindWithTag("PositionAward").transform;
		
        for (int i = 0; i < mDanceNames.Length; i++)
        {
            mDanceNames[i].SetActive(false);
        }
		mPartyQueen = Instantiate(mDancePartyQueenPrefab);
		mPartyQueen.transform.localPosition = new Vector3(mFirstPlaceDancer.transform.localPosition.x, mPartyQueen.transform.localPosition.y, mPartyQueen.transform.localPosition.z);
		CreateDanceShadow(mFirstPlaceDancer.transform,mData.CharacterRootBoneName,mPartyQueen);

		// Waits for the fade to white so that the clip and camera changes below happen out of
		// sight.
		yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.white, 0.5f));

        for (int i = 0; i < mDancerNumber; i++)
        {
            mCharacterAnimPlayers[i].StopAnimation();
            mCharacterAnimPlayers[i].enabled = false;
        }
		tCameraCelebrateTrans.position = mFirstPlaceDancer.transform.position;
		mFirstPlaceDancer.GetComponent<Animation>().Play ("qingzhu");
		mSecondPlaceDancer.GetComponent<Animation>().Play ("angery");
		mThirdPlaceDancer.GetComponent<Animation>().Play ("angery");
		tCameraCelebrateTrans.GetComponent<Animation> ().Play ();
		tPositionAwardTrans.GetComponent<Animation> ().Play ();
		mAwardEffects.SetActive (true);
		mAwardEffects.transform.localPosition = mFirstPlaceDancer.transform.localPosition;
		yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.clear, 0.5f));
		if(TallenorGlobalDefs.Settings_MusicIsOn)
		{
			tCameraCelebrateTrans.GetComponent<AudioSource> ().Play ();
		}

		// Each frame of the celebration camera animation, the award effects are moved to the
		// winner plus the animated offset, and the camera is pinned to the rig.
		while(tCameraCelebrateTrans.GetComponent<Animation> ().isPlaying)
		{
			mAwardEffects.transform.localPosition = mFirstPlaceDancer.transform.localPosition + tPositionAwardTrans.localPosition;
			mMainCamera.transform.position = tCameraCelebratePosTrans.position;
			mMainCamera.transform.LookAt(tCameraCelebrateFocusTrans);
			yield return new WaitForEndOfFrame();
		}
		
		// The winner is the player only when the first-place object is role 0's object.
		if(mFirstPlaceDancer == mAnimFlowRoles[0].RoleObject)
		{
			if(mGameScreenshotCapture != null)
			{
				Debug.LogWarning("mGameScreenshotCapture is not null !!");
			}
			
			// Loads the capture prefab; OnScreenshotProcessFinished later clears this state and
			// switches to the map.
			GameObject tScreenshotCaptureObj = Instantiate(Resources.Load(screenshotCaptureObjectPrefabName)) as GameObject;
			if(tScreenshotCaptureObj != null)
			{
				mGameScreenshotCapture = tScreenshotCaptureObj.GetComponent<GameScreenshotCapture>();
				mGameScreenshotCapture.onScreenshotProcessFinished += OnScreenshotProcessFinished;
				mIsScreenshotCapturing = true;
			}
		}else
		{
			yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.white, 0.5f));
			
			// Recenters the camera on x 0 before the continue menu appears.
			mMainCamera.transform.localPosition = new Vector3(0.0f, mMainCamera.transform.localPosition.y, mMainCamera.transform.localPosition.z);
	        for (int i = 0; i < mDancerNumber; i++)
	        {
	            mCharacterAnimPlayers[i].enabled = true;
				mCharacterAnimPlayers[i].UpdateAnimationDatas(mData.CharacterDancePoseAnimPlayerData, true, true);
	        }
			mAwardEffects.SetActive (false);
			yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.clear, 0.5f));
            Debug.Log("注 isFristOpenGame:" + mData.isFristOpenGame);
            // The _01 menu appears on a first run (isFristOpenGame == 0) or when no reward ad is
            // ready; otherwise the other continue menu appears.
            if (mData.isFristOpenGame == 0 || !TallenorAdRewardController.SharedController.IsAdReady())
            {
                Debug.Log("注 mFinalScoreMenuObj_01:" + mFinalScoreMenuObj_01.name);
                mFinalScoreMenuObj_01.SetActive(true);
                iTween.ScaleFrom(mFinalScoreMenuObj_01, iTween.Hash("scale", Vector3.one * 0.01f, "time", 1.0f, "easetype", iTween.EaseType.easeOutBounce));
            }
            else
            {
                Debug.Log("注 mFinalScoreMenuObj:" + mFinalScoreMenuObj.name);
                mFinalScoreMenuObj.SetActive(true);
				iTween.ScaleFrom(mFinalScoreMenuObj, iTween.Hash("scale", Vector3.one * 0.01f, "time", 1.0f, "easetype", iTween.EaseType.easeOutBounce));
			}
			yield return new WaitForSeconds(1f);
		}
		
		Debug.Log("注 结算页面显示完成，可以切换广告");
		// Tells the native Android activity that the result screen is up.
		AndroidJavaClass jc=new AndroidJavaClass("com.jalvivex.lannezo.UnityPlayerActivity");
		AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject>("currentActivity");
		jo.Call("onGameFinish");
	}

	/// <summary>
	/// Puts all dancers into idle poses, starts the selection music, and shows the tutorial or
	/// normal difficulty popup, the tutorial one when isFristOpenGame is 0. It does not move to the
	/// next stage itself; the difficulty buttons or the back button do.
	/// </summary>
	private IEnumerator SelectDaceHard()
	{
        for (int i = 0; i < mDancerNumber; i++)
        {
            mCharacterAnimPlayers[i].enabled = true;
            mCharacterAnimPlayers[i].UpdateAnimationDatas(mData.CharacterDancePoseAnimPlayerData, true, true);
        }
        mGameMainController.PlayBgMusic(mData.BgMusicResourceName(GameBgMusicType.Dance_Select), true);
		if(mData.isFristOpenGame == 0)
		{
			mSelectHardPopupObj_Tutorial.SetActive(true);
			iTween.ScaleFrom(
				mSelectHardPopupObj_Tutorial, 
				iTween.Hash(
					"scale", Vector3.one*0.01f, 
					"time", 1.0f,
					"easetype", iTween.EaseType.easeOutBounce));
		}
		else
		{
			mSelectHardPopupObj.SetActive(true);
			iTween.ScaleFrom(
				mSelectHardPopupObj, 
				iTween.Hash(
					"scale", Vector3.one*0.01f, 
					"time", 1.0f,
					"easetype", iTween.EaseType.easeOutBounce));
		}

		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// Computes and reveals the final scores after the dance. Stage scores come from
	/// GameScoreManager for the player and are random for the rivals, and each total adds the dance
	/// score. The three totals are ranked, and one panel per rank slides in with a star animation
	/// and a possible new-high badge. The coroutine then enters ShowScoreFinished and, after three
	/// seconds, moves to GetAwards unless a tap already did.
	/// </summary>
	private IEnumerator ShowDressScore()
    {
        yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.white, 0.5f));

        for (int i = 0; i < mDancerNumber; i++)
        {
            mCharacterAnimPlayers[i].enabled = true;
            mCharacterAnimPlayers[i].UpdateAnimationDatas(mData.CharacterDancePoseAnimPlayerData, true, true);
        }
		mGameMainController.PlayBgMusic(mData.BgMusicResourceName(GameBgMusicType.Dance_Finished), true);

        yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.clear, 0.5f));

        int[] tSpaScores = new int[mDancerScores.Length];
        int[] tMakeupScores = new int[mDancerScores.Length];
        int[] tDressScores = new int[mDancerScores.Length];
        int[] tFinalScores = new int[mDancerScores.Length];

        for (int i = 0; i < mDancerScores.Length; i++)
        {
            if (i == 0)
            {
                // Only the player has real spa, makeup and dress scores; the rivals draw from [15,
                // 40), [10, 35) and [25, 70).
                tSpaScores[i] = GameScoreManager.SharedScore.SceneScore(GameSceneNames.SPA);
                tMakeupScores[i] = GameScoreManager.SharedScore.SceneScore(GameSceneNames.MakeUp);
                tDressScores[i] = GameScoreManager.SharedScore.SceneScore(GameSceneNames.DressUp);
            }
            else
            {
                tSpaScores[i] = UnityEngine.Random.Range(15, mSpaHighScore);
                tMakeupScores[i] = UnityEngine.Random.Range(10, mMakeupHighScore);
                tDressScores[i] = UnityEngine.Random.Range(25, mDressupHighScore);
            }
            tFinalScores[i] = tSpaScores[i] + tMakeupScores[i] + tDressScores[i] + mDancerScores[i];
        }

        int tFirstDanceScore = 0;
        int tSecondDanceScore = 0;
        int tThirdDanceScore = 0;

        int tFristSpaScore = 0;
        int tFristMakeupScore = 0;
        int tFristDressScore = 0;

        int tSecondSpaScore = 0;
        int tSecondMakeupScore = 0;
        int tSecondDressScore = 0;

        int tThirdSpaScore = 0;
        int tThirdMakeupScore = 0;
        int tThirdDressScore = 0;

        int tFirstScore = 0;
        int tSecondScore = 0;
        int tThirdScore = 0;
        
        // Maximum possible total. With 20 button entries, mDanceHighScore is 60 and the sum is 40
        // + 35 + 70 + 60 = 205.
        int tAllHighScore = mSpaHighScore +
        mMakeupHighScore +
        mDressupHighScore +
        mDanceHighScore;

        // Stored best total; PlayerPrefs returns 0 when the key has never been saved.
        int tHighScore = PlayerPrefs.GetInt("HighScore");

        // A dancer is first when its total is at least both other totals, and the other two are
        // then ordered by comparing them with each other. On ties a later i overwrites an earlier
        // one. For example, totals {100, 100, 80}: i = 0 gives first 0, second 1, third 2; then i
        // = 1 also qualifies, giving first 1, second 0 (since 80 < 100), third 2. The i = 1 result
        // is the one kept.
        for (int i = 0; i < tFinalScores.Length; i++)
        {
            if ((tFinalScores[i % tFinalScores.Length] >= tFinalScores[(i + 1) % tFinalScores.Length]) && 
			    (tFinalScores[i % tFinalScores.Length] >= tFinalScores[(i + 2) % tFinalScores.Length]))
            {
                mFirstPlaceDancer = mAnimFlowRoles[i % tFinalScores.Length].RoleObject;
                tFristSpaScore = tSpaScores[i % tFinalScores.Length];
                tFristMakeupScore = tMakeupScores[i % tFinalScores.Length];
                tFristDressScore = tDressScores[i % tFinalScores.Length];
                tFirstDanceScore = mDancerScores[i % tFinalScores.Length];
                tFirstScore = tFinalScores[i % tFinalScores.Length];
                if (tFinalScores[(i + 1) % tFinalScores.Length] >= tFinalScores[(i + 2) % tFinalScores.Length])
                {
                    mSecondPlaceDancer = mAnimFlowRoles[(i + 1) % tFinalScores.Length].RoleObject;
                    mThirdPlaceDancer = mAnimFlowRoles[(i + 2) % tFinalScores.Length].RoleObject;
                    tSecondSpaScore = tSpaScores[(i + 1) % tFinalScores.Length];
                    tSecondMakeupScore = tMakeupScores[(i + 1) % tFinalScores.Length];
                    tSecondDressScore = tDressScores[(i + 1) % tFinalScores.Length];
                    tSecondDanceScore = mDancerScores[(i + 1) % tFinalScores.Length];
                    tSecondScore = tFinalScores[(i + 1) % tFinalScores.Length];
                    tThirdSpaScore = tSpaScores[(i + 2) % tFinalScores.Length];
                    tThirdMakeupScore = tMakeupScores[(i + 2) % tFinalScores.Length];
                    tThirdDressScore = tDressScores[(i + 2) % tFinalScores.Length];
                    tThirdDanceScore = mDancerScores[(i + 2) % tFinalScores.Length];
                    tThirdScore = tFinalScores[(i + 2) % tFinalScores.Length];
                }
                else
                {
                    mSecondPlaceDancer = mAnimFlowRoles[(i + 2) % tFinalScores.Length].RoleObject;
                    mThirdPlaceDancer = mAnimFlowRoles[(i + 1) % tFinalScores.Length].RoleObject;
                    tSecondSpaScore = tSpaScores[(i + 2) % tFinalScores.Length];
                    tSecondMakeupScore = tMakeupScores[(i + 2) % tFinalScores.Length];
                    tSecondDressScore = tDressScores[(i + 2) % tFinalScores.Length];
                    tSecondDanceScore = mDancerScores[(i + 2) % tFinalScores.Length];
                    tSecondScore = tFinalScores[(i + 2) % tFinalScores.Length];
                    tThirdSpaScore = tSpaScores[(i + 1) % tFinalScores.Length];
                    tThirdMakeupScore = tMakeupScores[(i + 1) % tFinalScores.Length];
                    tThirdDressScore = tDressScores[(i + 1) % tFinalScores.Length];
                    tThirdDanceScore = mDancerScores[(i + 1) % tFinalScores.Length];
                    tThirdScore = tFinalScores[(i + 1) % tFinalScores.Length];
                }
            }

        }
        mScorePositionObj = GameObject.FindWithTag("DanceScorePos");

        mFirstPlaceScoreTotalObj = TallenorGlobalDefs.AddChild(mScorePositionObj, Resources.Load("UI - GameObject - ScoreTotal - NO1", typeof(GameObject)) as GameObject);
        // Places the panel under the dancer's screen x, then shifts it 75 UI units down in local
        // space; the second and third panels shift 135 down.
        mFirstPlaceScoreTotalObj.transform.position = MainCameraWorldPosToUiCameraWorldPos(mFirstPlaceDancer.transform.position, -75f);
        mFirstPlaceScoreTotalObj.transform.localPosition = mFirstPlaceScoreTotalObj.transform.localPosition + new Vector3(0, -75f, 0);

        mFirstPlaceScoreTotalObj.transform.FindChild("UI - Label - ScoreSpa").GetComponent<UILabel>().text = tFristSpaScore.ToString();
        mFirstPlaceScoreTotalObj.transform.FindChild("UI - Label - ScoreMakeUp").GetComponent<UILabel>().text = tFristMakeupScore.ToString();
        mFirstPlaceScoreTotalObj.transform.FindChild("UI - Label - ScoreDressUp").GetComponent<UILabel>().text = tFristDressScore.ToString();
        mFirstPlaceScoreTotalObj.transform.FindChild("UI - Label - ScoreDance").GetComponent<UILabel>().text = tFirstDanceScore.ToString();
        mFirstPlaceScoreTotalObj.transform.FindChild("UI - Label - ScoreTotal").GetComponent<UILabel>().text = tFirstScore.ToString();
        GameObject tFirstPlaceNewHighObj = mFirstPlaceScoreTotalObj.transform.FindChild("UI - Sprite - NewHigh").gameObject;
        tFirstPlaceNewHighObj.SetActive(false);
        // Slides the panel in from local x -200 over one second.
        iTween.MoveFrom(
            mFirstPlaceScoreTotalObj,
            iTween.Hash("position", new Vector3(-200.0f, mFirstPlaceScoreTotalObj.transform.position.y, mFirstPlaceScoreTotalObj.transform.position.z),
                "islocal", true,
                "time", 1f,
                "easetype", iTween.EaseType.easeInOutElastic));

        yield return new WaitForSeconds(1);
        // Star rating from the ratio of total to maximum. For the winner, 185 / 205 ≈ 0.90 plays
        // the five-star clip, 0.70 to 0.90 plays four and a half, and anything lower plays four.
        // Second and third place use their own lower clip sets with cut-offs of 0.7 and 0.4.
        float tStarNum = (float)tFirstScore / tAllHighScore;
        Animation tStarAni = mFirstPlaceScoreTotalObj.transform.FindChild("UI - Obj - Stars").GetComponent<Animation>();
		if(tStarNum >= 0.9)
		{
			tStarAni.Play("Dance_UI_Star5");
		}
		else if(tStarNum >= 0.7)
		{
			tStarAni.Play("Dance_UI_Star4_5");
		}
		else 
		{
			tStarAni.Play("Dance_UI_Star4");
		}
        yield return new WaitForSeconds(1.5f);
        // The new-high badge and the save happen only on the player's panel, and a tie with the
        // stored best also counts.
        if ((mFirstPlaceDancer == mAnimFlowRoles[0].RoleObject) && (tFirstScore >= tHighScore))
        {
            tFirstPlaceNewHighObj.SetActive(true);
            iTween.ScaleFrom(
                tFirstPlaceNewHighObj,
                iTween.Hash("scale", Vector3.one * 10,
                    "time", 0.3f,
                    "easetype", iTween.EaseType.easeOutCubic));
            yield return new WaitForSeconds(0.3f);

            PlayerPrefs.SetInt("HighScore", tFirstScore);
            mData.SaveRecord();
        }

        mSecondPlaceScoreTotalObj = TallenorGlobalDefs.AddChild(mScorePositionObj, Resources.Load("UI - GameObject - ScoreTotal - NO2", typeof(GameObject)) as GameObject);
        mSecondPlaceScoreTotalObj.transform.position = MainCameraWorldPosToUiCameraWorldPos(mSecondPlaceDancer.transform.position, -135f);
        mSecondPlaceScoreTotalObj.transform.localPosition = mSecondPlaceScoreTotalObj.transform.localPosition + new Vector3(0, -135f, 0);

        mSecondPlaceScoreTotalObj.transform.FindChild("UI - Label - ScoreSpa").GetComponent<UILabel>().text = tSecondSpaScore.ToString();
        mSecondPlaceScoreTotalObj.transform.FindChild("UI - Label - ScoreMakeUp").GetComponent<UILabel>().text = tSecondMakeupScore.ToString();
        mSecondPlaceScoreTotalObj.transform.FindChild("UI - Label - ScoreDressUp").GetComponent<UILabel>().text = tSecondDressScore.ToString();
        mSecondPlaceScoreTotalObj.transform.FindChild("UI - Label - ScoreDance").GetComponent<UILabel>().text = tSecondDanceScore.ToString();
        mSecondPlaceScoreTotalObj.transform.FindChild("UI - Label - ScoreTotal").GetComponent<UILabel>().text = tSecondScore.ToString();
        GameObject tSecondPlaceNewHighObj = mSecondPlaceScoreTotalObj.transform.FindChild("UI - Sprite - NewHigh").gameObject;
        tSecondPlaceNewHighObj.SetActive(false);
        iTween.MoveFrom(
            mSecondPlaceScoreTotalObj,
            iTween.Hash("position", new Vector3(-200.0f, mSecondPlaceScoreTotalObj.transform.position.y, mSecondPlaceScoreTotalObj.transform.position.z),
                "islocal", true,
                "time", 1f,
                "easetype", iTween.EaseType.easeInOutElastic));

        yield return new WaitForSeconds(1f);
        
        float tStarNum1 = (float)tSecondScore / tAllHighScore;
        Animation tStarAni1 = mSecondPlaceScoreTotalObj.transform.FindChild("UI - Obj - Stars").GetComponent<Animation>();
		if(tStarNum1 >= 0.7)
		{
			tStarAni1.Play("Dance_UI_Star3_5");
		}
		else if(tStarNum1 >= 0.4)
		{
			tStarAni1.Play("Dance_UI_Star3");
		}
		else
		{
			tStarAni1.Play("Dance_UI_Star2_5");
		}
        yield return new WaitForSeconds(1.2f);
        if ((mSecondPlaceDancer == mAnimFlowRoles[0].RoleObject) && (tSecondScore >= tHighScore))
        {
            tSecondPlaceNewHighObj.SetActive(true);
            iTween.ScaleFrom(
                tSecondPlaceNewHighObj,
                iTween.Hash("scale", Vector3.one * 10,
                    "time", 0.3f,
                    "easetype", iTween.EaseType.easeOutCubic));
            yield return new WaitForSeconds(0.3f);

            PlayerPrefs.SetInt("HighScore", tSecondScore);
            mData.SaveRecord();
        }

        mThirdPlaceScoreTotalObj = TallenorGlobalDefs.AddChild(mScorePositionObj, Resources.Load("UI - GameObject - ScoreTotal - NO3", typeof(GameObject)) as GameObject);
        mThirdPlaceScoreTotalObj.transform.position = MainCameraWorldPosToUiCameraWorldPos(mThirdPlaceDancer.transform.position, -135f );
        mThirdPlaceScoreTotalObj.transform.localPosition = mThirdPlaceScoreTotalObj.transform.localPosition + new Vector3(0, -135f, 0);

        mThirdPlaceScoreTotalObj.transform.FindChild("UI - Label - ScoreSpa").GetComponent<UILabel>().text = tThirdSpaScore.ToString();
        mThirdPlaceScoreTotalObj.transform.FindChild("UI - Label - ScoreMakeUp").GetComponent<UILabel>().text = tThirdMakeupScore.ToString();
        mThirdPlaceScoreTotalObj.transform.FindChild("UI - Label - ScoreDressUp").GetComponent<UILabel>().text = tThirdDressScore.ToString();
        mThirdPlaceScoreTotalObj.transform.FindChild("UI - Label - ScoreDance").GetComponent<UILabel>().text = tThirdDanceScore.ToString();
        mThirdPlaceScoreTotalObj.transform.FindChild("UI - Label - ScoreTotal").GetComponent<UILabel>().text = tThirdScore.ToString();
        GameObject tThirdPlaceNewHighObj = mThirdPlaceScoreTotalObj.transform.FindChild("UI - Sprite - NewHigh").gameObject;
        tThirdPlaceNewHighObj.SetActive(false);
        iTween.MoveFrom(
            mThirdPlaceScoreTotalObj,
            iTween.Hash("position", new Vector3(-200.0f, mThirdPlaceScoreTotalObj.transform.position.y, mThirdPlaceScoreTotalObj.transform.position.z),
                "islocal", true,
                "time", 1f,
                "easetype", iTween.EaseType.easeInOutElastic));

        yield return new WaitForSeconds(1f);
        
        float tStarNum2 = (float)tThirdScore / tAllHighScore;
        Animation tStarAni2 = mThirdPlaceScoreTotalObj.transform.FindChild("UI - Obj - Stars").GetComponent<Animation>();
		if(tStarNum2 >= 0.7)
		{
			tStarAni2.Play("Dance_UI_Star2");
		}
		else if(tStarNum2 >= 0.4)
		{
			tStarAni2.Play("Dance_UI_Star1_5");
		}
		else
		{
			tStarAni2.Play("Dance_UI_Star1");
		}
        yield return new WaitForSeconds(0.6f);
        if ((mThirdPlaceDancer == mAnimFlowRoles[0].RoleObject) && (tThirdScore >= tHighScore))
        {
            tThirdPlaceNewHighObj.SetActive(true);
            iTween.ScaleFrom(
                tThirdPlaceNewHighObj,
                iTween.Hash("scale", Vector3.one * 10,
                    "time", 0.3f,
                    "easetype", iTween.EaseType.easeOutCubic));
            yield return new WaitForSeconds(0.3f);

            PlayerPrefs.SetInt("HighScore", tThirdScore);
            mData.SaveRecord();
        }

        // Sets the waiting stage, then advances after three seconds only if the stage is still
        // unchanged, so a tap that already started the awards does not start them a second time.
        ChangePlayStatus(PlayStatus.ShowScoreFinished);
        yield return new WaitForSeconds(3f);
        if (mPlayStatus == PlayStatus.ShowScoreFinished)
        {
            ChangePlayStatus(PlayStatus.GetAwards);
        }

	}

	/// <summary>
	/// Waits one frame, then destroys whichever of the three score panels exist and clears their
	/// fields.
	/// </summary>
	private IEnumerator HideDressScore()
    {
        yield return new WaitForEndOfFrame();

		if(mSecondPlaceScoreTotalObj != null)
		{
			Destroy(mSecondPlaceScoreTotalObj);
			mSecondPlaceScoreTotalObj = null;
		}
        if (mFirstPlaceScoreTotalObj != null)
        {
            Destroy(mFirstPlaceScoreTotalObj);
            mFirstPlaceScoreTotalObj = null;
        }
		if(mThirdPlaceScoreTotalObj != null)
		{
			Destroy(mThirdPlaceScoreTotalObj);
			mThirdPlaceScoreTotalObj = null;
		}

	}

	/// <summary>
	/// Converts a dancer's world position to a UI world position. Only the screen x is kept,
	/// because y and z are zeroed before the UI camera conversion and y is zeroed again after it.
	/// That puts every panel on one baseline, and callers add their own vertical offset.
	/// </summary>
	private Vector3 MainCameraWorldPosToUiCameraWorldPos( Vector3 pPosition,float pPlus)
	{
		Vector3 tScreenPoint = mMainCamera.WorldToScreenPoint (pPosition);
        tScreenPoint.y = 0;
        tScreenPoint.z = 0;
		Vector3 tTempPos2 = mMainController.SceneUIRootTrans.GetComponent<Camera>().ScreenToWorldPoint (tScreenPoint);
        tTempPos2.y = 0;
        return tTempPos2;
    }

    /// <summary>
    /// Prepares the dance stage: finds the show-time and camera objects and the ranking labels,
    /// writes the names and current scores, and maps each dancer index to its name-label object. It
    /// then starts an asynchronous load of the selected JSON file from streamingAssets, and the
    /// dance continues in DanceDataDownloadFinished.
    /// </summary>
    private void initDanceData()
    {
        mShowTime = GameObject.FindWithTag("DanceShowTime");
		mShowTimeParticles = mShowTime.GetComponentsInChildren<ParticleSystem>();

        mCameraDanceTrans = GameObject.FindWithTag("CameraDance").transform;
        mCameraDancePosTrans = GameObject.FindWithTag("CameraDance_Pos").transform;
        mCameraDanceFocusTrans = GameObject.FindWithTag("CameraDance_Focus").transform;


        mTallenorName = GameObject.Find("Label - Tallenor").GetComponent<UILabel>();
        mDance1Name  = GameObject.Find("Label - Dancer1").GetComponent<UILabel>();
        mDance2Name = GameObject.Find("Label - Dancer2").GetComponent<UILabel>();
        mTallenorScoreLabel = GameObject.Find("Label - Tallenor - Score").GetComponent<UILabel>();
        mDancer1ScoreLabel = GameObject.Find("Label - Dancer1 - Score").GetComponent<UILabel>();
        mDancer2ScoreLabel = GameObject.Find("Label - Dancer2 - Score").GetComponent<UILabel>();
        mTallenorName.text = mPlayerName[0];
        mDance1Name.text = mPlayerName[1];
        mDance2Name.text = mPlayerName[2];
        mTallenorScoreLabel.text = mDancerScores[0].ToString();
        mDancer1ScoreLabel.text = mDancerScores[1].ToString();
        mDancer2ScoreLabel.text = mDancerScores[2].ToString();
        mDanceScoreObj[0] = mTallenorName.gameObject;
        mDanceScoreObj[1] = mDance1Name.gameObject;
        mDanceScoreObj[2] = mDance2Name.gameObject;
        mDancePositionObj = GameObject.FindWithTag("DanceButtonPos");

        RenreRia.EmbeddedAdvertising.TallenorDanceDataManager tDanceDataManager = new RenreRia.EmbeddedAdvertising.TallenorDanceDataManager();
        string tPath = System.IO.Path.Combine(Application.streamingAssetsPath, mDanceBtnStr);
        StartCoroutine(tDanceDataManager.DownloadDanceData(tPath, DanceDataDownloadFinished));
    }

    /// <summary>
    /// Accepts the loaded button data and starts the dance. On null or empty data it only logs, so
    /// the scene stays in the Dance stage with no dance running. Otherwise it resets the dance
    /// timing and sets the dance maximum to 3 points per entry, for example 40 entries give 120.
    /// </summary>
    void DanceDataDownloadFinished(RenreRia.EmbeddedAdvertising.TallenorDanceButtonIndexData pIndexData) 
    {
        if (pIndexData == null)
        {
            Debug.LogWarning(GetType() + "->DanceDataDownloadFinished: index data download failed.");
            return;
        }
	
		if (pIndexData.AppDatas == null || pIndexData.AppDatas.Length == 0)
        {
			Debug.LogWarning(GetType() + "->DanceDataDownloadFinished: can NOT get app datas.");
			return;
		} 
		
		mDanceIndexData = pIndexData;
		mIsDancing = false;
		mStartDanceTime = 0;
		mCurDanceBtnIndex = 0;
        mDanceHighScore = mDanceIndexData.AppDatas.Length*3;
		
        StartCoroutine(StartDance());

    }

    /// <summary>
    /// Handles one button result: 0 is a miss, and 1, 2 or 3 count as good, cool or perfect. It
    /// updates the combo and the player's score, adds a randomized step to each rival's score, then
    /// recomputes the ranking and moves the name labels to their new rows.
    /// </summary>
    private void addScore(int pScore)
    {
        // A miss breaks the all-combo and the combo chain and adds to the misses in a row; three
        // in a row make StartDance play the angry clip.
        if (pScore == 0)
        {
            mAllCombo = false;
            mMissCount++;
            mCombo = 0;
            mComboObj.hideEffect();
        }
        else
        {
			if(pScore == 1)
			{
				mGoodCount++;
			}
			if(pScore == 2)
			{
				mCoolCount++;
			}
			if(pScore == 3)
			{
				mPerfectCount++;
			}
            mMissCount = 0;
            mCombo++;
			// The combo sprite appears from the second hit in a chain, but not during show time;
			// the effect is given the chain length minus one.
			if(mCombo > 1 &&  !mComboObj.gameObject.activeSelf && !mIsShowTimed)
			{
				mComboObj.gameObject.SetActive(true);
			}
			mComboObj.addScoreEffect(mCombo-1);
        }
        mDancerScores[0] +=  pScore;
        mTallenorScoreLabel.text = mDancerScores[0].ToString();

        int tValue;
        // Rival step sizes. On a first run rival 1 gains pScore + 1 or + 2 and rival 2 gains
        // exactly pScore + 1. Otherwise rival 1 gains pScore plus -2 to 2 and rival 2 gains pScore
        // plus -2 to 1, and a result at or below zero adds nothing. For example, pScore 2 with a
        // roll of -2 adds 0, and with a roll of 1 adds 3.
        if (mData.isFristOpenGame == 0)
        {
            tValue = pScore + UnityEngine.Random.Range(1, 3);
        }
        else
        {
            tValue = pScore + UnityEngine.Random.Range(-2, 3);
        }

        mDancerScores[1] = mDancerScores[1] + ((tValue <= 0)?0:tValue);
        mDancer1ScoreLabel.text = mDancerScores[1].ToString();

        if (mData.isFristOpenGame == 0)
        {
            tValue = pScore + UnityEngine.Random.Range(1, 2);
        }
        else
        {
            tValue = pScore + UnityEngine.Random.Range(-2, 2);
        }
        mDancerScores[2] = mDancerScores[2] + ((tValue <= 0)?0:tValue);
        mDancer2ScoreLabel.text = mDancerScores[2].ToString();

        // Same leader rule as the final ranking: the dancer at least equal to both others takes
        // row one, and the remaining two are ordered between themselves. A label is tweened only
        // when the index for its row changes. The rows sit at local y 48, -9 and -64.
        for (int i = 0; i < mDancerScores.Length; i++)
        {
            if ((mDancerScores[i % mDancerScores.Length] >=  mDancerScores[(i + 1) % mDancerScores.Length]) && 
			    (mDancerScores[i % mDancerScores.Length] >=  mDancerScores[(i + 2) % mDancerScores.Length]))
            {
                if (mFirstPlaceIndex != i % mDancerScores.Length)
                {
					if(TallenorGlobalDefs.Settings_MusicIsOn)
					{
                    	// The sound plays from the label at mFirstPlaceIndex at that moment; in
                    	// this first check that is still the previous leader.
                    	mDanceScoreObj[mFirstPlaceIndex].GetComponent<AudioSource> ().Play ();
					}
                    mFirstPlaceIndex = i % mDancerScores.Length;

                    iTween.MoveTo(
                        mDanceScoreObj[mFirstPlaceIndex],
                        iTween.Hash("position", new Vector3(-5f, 48f, 0f),
                            "islocal", true,
                            "time", 0.3f,
							"easetype", iTween.EaseType.easeInOutElastic));
                }

                if (mDancerScores[(i + 1) % mDancerScores.Length] >=  mDancerScores[(i + 2) % mDancerScores.Length])
                {
                    if (mSecondPlaceIndex != (i + 1) % mDancerScores.Length)
                    {
						if(TallenorGlobalDefs.Settings_MusicIsOn)
						{
                        	mDanceScoreObj[mFirstPlaceIndex].GetComponent<AudioSource> ().Play ();
						}
                        mSecondPlaceIndex = (i + 1) % mDancerScores.Length;
                        
                        iTween.MoveTo(
                            mDanceScoreObj[mSecondPlaceIndex],
                            iTween.Hash("position", new Vector3(-5f, -9f, 0f),
                                "islocal", true,
                                "time", 0.3f,
								"easetype", iTween.EaseType.easeInOutElastic));
                    }

                    if (mThirdPlaceIndex != (i + 2) % mDancerScores.Length)
                    {
						if(TallenorGlobalDefs.Settings_MusicIsOn)
						{
                        	mDanceScoreObj[mFirstPlaceIndex].GetComponent<AudioSource> ().Play ();
						}
                        mThirdPlaceIndex = (i + 2) % mDancerScores.Length;

                        iTween.MoveTo(
                            mDanceScoreObj[mThirdPlaceIndex],
                            iTween.Hash("position", new Vector3(-5f, -64f, 0f),
                                "islocal", true,
                                "time", 0.3f,
                                "easetype", iTween.EaseType.easeInOutElastic));
                    }
                }
                else
                {
                    if (mSecondPlaceIndex != (i + 2) % mDancerScores.Length)
                    {
						if(TallenorGlobalDefs.Settings_MusicIsOn)
						{
                        	mDanceScoreObj[mFirstPlaceIndex].GetComponent<AudioSource> ().Play ();
						}
                        mSecondPlaceIndex = (i + 2) % mDancerScores.Length;

                        iTween.MoveTo(
                            mDanceScoreObj[mSecondPlaceIndex],
                            iTween.Hash("position", new Vector3(-5f, -9f, 0f),
                                "islocal", true,
                                "time", 0.3f,
								"easetype", iTween.EaseType.easeInOutElastic));
                    }

                    if (mThirdPlaceIndex != (i + 1) % mDancerScores.Length)
                    {
						if(TallenorGlobalDefs.Settings_MusicIsOn)
						{
                        	mDanceScoreObj[mFirstPlaceIndex].GetComponent<AudioSource> ().Play ();
						}
                        mThirdPlaceIndex = (i + 1) % mDancerScores.Length;

                        iTween.MoveTo(
                            mDanceScoreObj[mThirdPlaceIndex],
                            iTween.Hash("position", new Vector3(-5f, -64f, 0f),
                                "islocal", true,
                                "time", 0.3f,
								"easetype", iTween.EaseType.easeInOutElastic));
                    }
                }
            }

        }
    }

	/// <summary>
	/// Finds the popups, the ranking background, the countdown textures, the home button and the
	/// combo sprites by name. The pause toggle is the first switch button under the UI root. Every
	/// sprite button under the root is wired to the shared click and press handlers, and all popups
	/// and cue sprites start hidden.
	/// </summary>
	protected override void InitUI()
	{
		base.InitUI();
		
		mFinalScoreMenuObj = GameObject.Find("UI Panel - Popup DanceContinue");
		mFinalScoreMenuObj_01 = GameObject.Find("UI Panel - Popup DanceContinue_01");
		mSelectHardPopupObj = GameObject.Find("UI Panel - Popup DanceHardSelect");
		mSelectHardPopupObj_Tutorial = GameObject.Find("UI Panel - Popup DanceHardSelect_Tutorial");
		mDanceRanking = GameObject.Find("UI - Texture - Score BG");
		mReadGoObj = GameObject.Find("UI - Texture - Read GO");
		mRead321Obj = GameObject.Find("UI - Texture - 321");
		mHomeBtn = GameObject.Find("UI - Sprite Button (map)");
		mComboObj = GameObject.Find("Sprite - Combo").GetComponent<GameUIScoreEffects>();
		mAllComboObj = GameObject.Find("Sprite - AllCombo");
		mPauseDance = mUiRootTrans.GetComponentInChildren<GameUISwitchSpriteIDButton>();
		mPauseDance.onWidgetClicked += OnSwitchSpriteButtonClicked;
		mPauseDance.onWidgetPressed += OnSwitchSpriteButtonPressed;
		
		GameUISpriteIDButton[] tButtons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach (GameUISpriteIDButton tGameUISpriteIDButton in tButtons)
		{
			tGameUISpriteIDButton.onWidgetClicked += OnSpriteButtonClicked;
			tGameUISpriteIDButton.onWidgetPressed += OnSpriteButtonPressed;
		}

		mFinalScoreMenuObj.SetActive(false);
		mFinalScoreMenuObj_01.SetActive(false);
		mSelectHardPopupObj.SetActive(false);
		mSelectHardPopupObj_Tutorial.SetActive(false);
		mReadGoObj.SetActive(false);
		mRead321Obj.SetActive(false);
		mComboObj.gameObject.SetActive(false);
		mAllComboObj.SetActive(false);
	}
	
	/// <summary>
	/// Drops the label references and zeroes the dance scores so that the next entry starts from 0.
	/// </summary>
	protected override void CleanUI()
	{
		base.CleanUI();
		if(mTallenorName != null)
		{
			mTallenorName = null;
		}
		if(mDance1Name != null)
		{
			mDance1Name = null;
		}
		if(mDance2Name != null)
		{
			mDance2Name = null;
		}
		for(int i = 0; i<mDancerScores.Length;i++)
		{
			mDancerScores[i] = 0;
		}
	}
	
	/// <summary>
	/// After the base switch, stops play-on-awake environment sounds when music is off; it does
	/// nothing when mEnvironmentRootObj is not set.
	/// </summary>
	public override void SwitchSceneSound(Boolean pEnabled)
	{
		base.SwitchSceneSound(pEnabled);
		
		if(mEnvironmentRootObj != null && !TallenorGlobalDefs.Settings_MusicIsOn)
		{
			AudioSource[] tEnvAudios = mEnvironmentRootObj.GetComponentsInChildren<AudioSource>();
			if(tEnvAudios != null)
			{
				foreach(AudioSource tEnvAudio in tEnvAudios)
				{
					if(tEnvAudio.playOnAwake)
					{
						tEnvAudio.Stop();
					}
				}			
			}
		}	
	}
	
    /// <summary>
    /// Runs one dance. It flashes the screen, slides the pause button in to local x 67, runs the
    /// one-time setup, then ticks about every 0.01 s until rival 1 has played every clip. Each tick
    /// keeps each dancer on the clip sequence, follows the dance camera, spawns buttons as they
    /// come due, handles the angry state and fires the timed cues. Afterwards it clears the dance
    /// props and moves to ShowScore.
    /// </summary>
    private IEnumerator StartDance()
    {
		yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.white, 0.5f));
		yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.clear, 0.5f));
		iTween.MoveTo (mPauseDance.gameObject , iTween.Hash("position",new Vector3(67f,mPauseDance.transform.localPosition.y,mPauseDance.transform.localPosition.z), "islocal",true,
			"time",0.2f,
			"easetype", iTween.EaseType.easeInOutElastic));

  		// Next clip index for each dancer. It starts at 0 on every call, so a retry plays the
  		// sequence from the start.
  		int[] tSrcCurDanceOrder = new int[mDancerNumber];
        if (!mIsDancing)
        {
            mCurDanceOrder = mDanceOrder1;

            GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.Dance_Music), false);

            for (int i = 0; i < mDancerNumber; i++)
            {
                mCharacterAnimPlayers[i].StopAnimation();
                mCharacterAnimPlayers[i].enabled = false;
            }

            mCameraDanceTrans.GetComponent<Animation>().Play();

            mIsDancing = true;
            mStartDanceTime = Time.time;
            mCurDanceBtnIndex = 0;
			
			mFristShowTime = false;
			mFristShowTimeEnd = false;
			mSecondShowTime = false;
			mSecondShowTimeEnd = false;
			mSecondShowRead321 = false;
			mFristRead321 = false;
			
			mReadGo = false;

            isAngery = false;
            mMissCount = 0;
            mCombo = 0;

            // Shows the ranking board and creates the player's shadow for the dance.
            mDanceRanking.GetComponent<Animation>().Play("Dance_UI_Ranking_Appear");
            
            shadowObj = Instantiate(mShadowObjectPrefab);
            CreateDanceShadow(mCharacterTrans,mData.CharacterRootBoneName,shadowObj);
            mLHandTrail.SetActive(true);
            mRHandTrail.SetActive(true);
        }

        // Rival 1 is the timing reference: the loop runs while it is still animating or has clips
        // left to start.
        while(mAnimFlowRoles[1].RoleObject.GetComponent<Animation>().isPlaying || tSrcCurDanceOrder[1] < mCurDanceOrder.Length)
		{
            // Any exception within a tick is logged and the loop goes on to the next tick.
            try{
                if(!mReadGoObj.GetComponent<Animation>().isPlaying)
                {
                    mReadGoObj.SetActive(false);
                }
                
                if(!mRead321Obj.GetComponent<Animation>().isPlaying)
                {
                    mRead321Obj.SetActive(false);
                }
                // When the player's angry clip ends, the player rejoins the dance: the player's
                // clip index is set to rival 1's, rival 1's current clip is found, and the player
                // plays it from the same normalized time so that all three are back in sync.
                if(isAngery)
                {
                    String tPlayingAnim = null;
                    if(!mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().isPlaying)
					{
                        isAngery = false;
                        mLHandTrail.SetActive(true);
						mRHandTrail.SetActive(true);
                        mMissCount = 0;

                        foreach (String tAnim in mCurDanceOrder)
                        {
                            if(mAnimFlowRoles[1].RoleObject.GetComponent<Animation>().IsPlaying(tAnim))
                            {
                                tPlayingAnim = tAnim;
                                tSrcCurDanceOrder[0] = tSrcCurDanceOrder[1];
                                break;
                            }
                        }

                        mAnimFlowRoles[0].RoleObject.GetComponent<Animation>()[tPlayingAnim].normalizedTime = mAnimFlowRoles[1].RoleObject.GetComponent<Animation>()[tPlayingAnim].normalizedTime;
                        

                        mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().Play(tPlayingAnim);
					}
                }

                // A dancer whose clip has finished starts the next clip in the order, and its
                // index advances.
                for (int i = 0; i < mDancerNumber; i++)
                {
                    if (!mAnimFlowRoles[i].RoleObject.GetComponent<Animation>().isPlaying)
                    {
                        mAnimFlowRoles[i].RoleObject.GetComponent<Animation>().Play(mCurDanceOrder[tSrcCurDanceOrder[i]]);
                        tSrcCurDanceOrder[i]++;
                    }
                }

				{
					// Eases the camera toward the animated dance camera anchors with a 0.1 s time.
					iTween.MoveUpdate(mMainCamera.gameObject, mCameraDancePosTrans.position, 0.1f);
					iTween.LookUpdate(mMainCamera.gameObject, mCameraDanceFocusTrans.position, 0.1f);

                    // Spawns every entry due within the next second: an entry with ShowTime 12.5
                    // spawns once 11.5 s have passed. The while loop catches up on several entries
                    // in a single tick. Time.time stops while timeScale is 0, so pausing does not
                    // shift the schedule.
                    while (mCurDanceBtnIndex < mDanceIndexData.AppDatas.Length &&
						mDanceIndexData.AppDatas[mCurDanceBtnIndex].ShowTime - 1f <= Time.time - mStartDanceTime)
                    {
						if(mDanceIndexData.AppDatas[mCurDanceBtnIndex].oneButtonClickDatas != null)
						{
							foreach (RenreRia.EmbeddedAdvertising.TallenorDanceOneButtonClickData tOneClickData in mDanceIndexData.AppDatas[mCurDanceBtnIndex].oneButtonClickDatas)
							{
								DanceSceneButtonClick tButton = TallenorGlobalDefs.AddChild(mDancePositionObj, Resources.Load("UI - Sprite Button - Dance - Click", typeof(GameObject)) as GameObject).GetComponent<DanceSceneButtonClick>();
								tButton.init();
								// New buttons are told whether the player is currently in the
								// angry state.
								tButton.setButtonPosition(tOneClickData, !isAngery);
								// With music off, the click sounds on the new button are disabled.
								if(!TallenorGlobalDefs.Settings_MusicIsOn)
								{
									foreach(UIPlaySound tPlaySound in tButton.GetComponentsInChildren<UIPlaySound>())
									{
										tPlaySound.enabled = false;
									}
								}
                            }
						}



						if(mDanceIndexData.AppDatas[mCurDanceBtnIndex].twoButtonClickDatas != null)
						{
							foreach (RenreRia.EmbeddedAdvertising.TallenorDanceTwoButtonClickData tTwoClickData in mDanceIndexData.AppDatas[mCurDanceBtnIndex].twoButtonClickDatas)
							{
								DanceSceneButtonDoubleClick tDoubleClickButton = TallenorGlobalDefs.AddChild(mDancePositionObj.gameObject, Resources.Load("UI - Sprite Button - Dance - DoubleClick", typeof(GameObject)) as GameObject).GetComponent<DanceSceneButtonDoubleClick>();
								tDoubleClickButton.init();
								tDoubleClickButton.setButtonPosition(tTwoClickData, !isAngery);
								if(!TallenorGlobalDefs.Settings_MusicIsOn)
								{
									foreach(UIPlaySound tPlaySound in tDoubleClickButton.GetComponentsInChildren<UIPlaySound>())
									{
										tPlaySound.enabled = false;
									}
								}
							}
						}
                        mCurDanceBtnIndex = mCurDanceBtnIndex + 1;
                    }
					
					// Three misses in a row switch the player to the angry clip and hide the hand
					// trails until the recovery above.
					if(mMissCount >= 3)
					{
                        mAnimFlowRoles[0].RoleObject.GetComponent<Animation>().Play("angery");
                        isAngery = true;
                        mLHandTrail.SetActive(false);
						mRHandTrail.SetActive(false);
					}

                    // Timed cues, in seconds since the start: "Ready Go" at 4.4, show time from 59
                    // to 74 and from 103.14 to 118, and a 3-2-1 countdown at 70.12 and 114.28 that
                    // also turns the dance scene and its effects back on. The checks are not in
                    // time order, but each is gated by its own flag.
                    if (Time.time - mStartDanceTime >=  4.4f && !mReadGo)
                    {
                        mReadGo = true;
                        mReadGoObj.SetActive(true);
                        mReadGoObj.GetComponent<Animation>().Play();
                    }
					
					if(Time.time - mStartDanceTime >= 70.12f && !mFristRead321)
					{
						mFristRead321 = true;
						mRead321Obj.SetActive(true);
						mRead321Obj.GetComponent<Animation>().Play();
						if(mDanceSceneEffect != null) mDanceSceneEffect.SetActive(true);
						if(mDanceScene != null) mDanceScene.SetActive(true);
					}
					
					if(Time.time - mStartDanceTime >= 114.28f && !mSecondShowRead321)
					{
						mSecondShowRead321 = true;
						mRead321Obj.SetActive(true);
						mRead321Obj.GetComponent<Animation>().Play();
						if(mDanceSceneEffect != null) mDanceSceneEffect.SetActive(true);
						if(mDanceScene != null) mDanceScene.SetActive(true);
					}
					
					// Show time start: hides the combo, shows All Combo if no miss happened since
					// the last reset, hides the ranking board, plays the show-time effects and
					// sound, and turns off the dance scene objects.
					if(Time.time - mStartDanceTime >= 59f && !mFristShowTime)
					{
                        mIsShowTimed = true;
                        mComboObj.hideEffect();
						if(mAllCombo)
						{
							mAllComboObj.SetActive(true);
							mAllComboObj.GetComponent<Animation>().Play("Dance_UI_ShowAllCombo");
						}
						mIsShowCombo = false;
						mFristShowTime= true;
						mShowTimeEffects.SetActive(true);
						mShowTime.GetComponent<Animation>().Play("Dance_UI_ShowTime_Appear");
						if(TallenorGlobalDefs.Settings_MusicIsOn)
						{
                        	mShowTime.GetComponent<AudioSource>().Play();
						}
						foreach(ParticleSystem tParticleSystem in mShowTimeParticles)
						{
							tParticleSystem.Play();
						}
                        mDanceRanking.GetComponent<Animation>().Play("Dance_UI_Ranking_DisAppear");
						if(mDanceSceneEffect != null) mDanceSceneEffect.SetActive(false);
						if(mDanceScene != null) mDanceScene.SetActive(false);
					}
					
					if(Time.time - mStartDanceTime >=  103.14f && !mSecondShowTime)
					{
                        mIsShowTimed = true;
                        mComboObj.hideEffect();
						if(mAllCombo)
						{
							mAllComboObj.SetActive(true);
							mAllComboObj.GetComponent<Animation>().Play("Dance_UI_ShowAllCombo");
						}
						mIsShowCombo = false;
						mSecondShowTime = true;
						mShowTimeEffects.SetActive(true);
						mShowTime.GetComponent<Animation>().Play("Dance_UI_ShowTime_Appear");
						if(TallenorGlobalDefs.Settings_MusicIsOn)
						{
                        	mShowTime.GetComponent<AudioSource>().Play();
						}
						foreach(ParticleSystem tParticleSystem in mShowTimeParticles)
						{
							tParticleSystem.Play();
						}
                        mDanceRanking.GetComponent<Animation>().Play("Dance_UI_Ranking_DisAppear");
						if(mDanceSceneEffect != null) mDanceSceneEffect.SetActive(false);
						if(mDanceScene != null) mDanceScene.SetActive(false);
					}
					
					// Show time end: brings the combo and the ranking back and sets mAllCombo to
					// true, so the second show time judges only the misses made after this point.
					if(Time.time - mStartDanceTime >= 74f && !mFristShowTimeEnd)
					{
                        mIsShowTimed = false;
                        mComboObj.showEffect();
						if(mAllCombo)
						{
							mAllComboObj.SetActive(false);
						}
						mAllCombo = true;
						mIsShowCombo = true;
						mFristShowTimeEnd = true;
						mShowTimeEffects.SetActive(false);
                        mDanceRanking.GetComponent<Animation>().Play("Dance_UI_Ranking_Appear");
					}
					
					if(Time.time - mStartDanceTime >= 118f && !mSecondShowTimeEnd)
					{
                        mIsShowTimed = false;
                        mComboObj.showEffect();
						if(mAllCombo)
						{
							mAllComboObj.SetActive(false);
						}
						mAllCombo = true;
						mIsShowCombo = true;
						mSecondShowTimeEnd = true;
						mShowTimeEffects.SetActive(false);
                        mDanceRanking.GetComponent<Animation>().Play("Dance_UI_Ranking_Appear");
                    }
				}

            }catch(Exception e){
                Debug.Log("注 Exception=" + e);
            }
			
			yield return new WaitForSeconds(0.01f);
        }
        // After the last clip: plays the closing camera audio, removes the shadow, hides the
        // trails, combo and ranking, slides the pause button out, and moves to score display,
        // which also allows the rate-us popup.
        try
        {
            if (TallenorGlobalDefs.Settings_MusicIsOn)
            {
                mCameraDanceTrans.GetComponent<AudioSource>().Play();
            }

            CleanDanceShadow();

            mDanceRanking.GetComponent<Animation>().Play("Dance_UI_Ranking_DisAppear");
            mLHandTrail.SetActive(false);
            mRHandTrail.SetActive(false);

            mComboObj.hideEffect();
            mAllComboObj.SetActive(false);
            iTween.MoveTo(mPauseDance.gameObject, iTween.Hash(
                   "position", new Vector3(-67f, mPauseDance.transform.localPosition.y, mPauseDance.transform.localPosition.z),
                   "islocal", true,
                "time", 0.2f,
                   "easetype", iTween.EaseType.easeInOutElastic));
            ChangePlayStatus(PlayStatus.ShowScore);
			mData.CanShowRateUsPopup = true;
        }catch(System.Exception e){
            Debug.Log("注 Exception=" + e);
        }
    }

	protected override void PlayUpdate()
	{
		base.PlayUpdate();
	}

	protected override void PlayStart()
	{
		base.PlayStart();
	}

	protected override void PlayEnd()
	{
		// Clears the stage before the base class ends play.
		ChangePlayStatus(PlayStatus.None);
		base.PlayEnd();
	}
	
	
	private IEnumerator AniFinished()
	{
		yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// Waits until the star animation stops; mDanceStarTrans must be set before this starts.
	/// </summary>
	private IEnumerator StarAniFinished()
	{
		while(mDanceStarTrans.GetComponent<Animation>().isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Pins the camera to the current position and focus anchors every frame and never ends on its
	/// own, so it runs until stopped. Dance_Photo swaps the anchors it reads.
	/// </summary>
	private IEnumerator CarmeraPosAni()
	{
		while(true)
		{
			yield return new WaitForEndOfFrame();
			mMainCamera.transform.position = mCurCameraPosTrans.position;
			mMainCamera.transform.LookAt(mCurCameraFocusTrans);
		}
	}
	
	/// <summary>
	/// When mCharacterAudio exists, waits one second and plays the resource named "2.8" through
	/// PlayAnimFlowAudio.
	/// </summary>
	private IEnumerator playSound()
	{
		if(mCharacterAudio!=null)
		{
			yield return new WaitForSeconds(1);
			PlayAnimFlowAudio("2.8");
		}
	}
	
	/// <summary>
	/// Shows the second background, hides the hall, then pulses alpha on material 1 of the second
	/// background forever. Alpha moves 0.025 per frame, so going from 0 to 1 takes 40 frames before
	/// it turns back down.
	/// </summary>
	private IEnumerator DanceFinishedEffects()
	{
		mBackground2.SetActive(true);
		mHall.SetActive(false);
		Color tColor = mBackground2.GetComponent<Renderer>().materials[1].color;
		bool tIsFadeIn = true;
		mBackground.SetActive(true);
		while(true)
		{
			if(tIsFadeIn)
			{
				tColor.a += 0.025f;
				mBackground2.GetComponent<Renderer>().materials[1].color = tColor;
				if(tColor.a >= 1f)
				{
					tIsFadeIn = false;
				}
			}
			else
			{
				tColor.a -= 0.025f;
				mBackground2.GetComponent<Renderer>().materials[1].color = tColor;
				if(tColor.a <= 0f)
				{
					tIsFadeIn = true;
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Adds a role under the parent from the base prefab and loads a named model into it when a
	/// name is given. It always animates, even off screen, and is left stopped.
	/// </summary>
	private GameObject InstanceSceneRole(GameObject pParent, GameObject pBasicPrefab, string pRoleName)
	{
		GameObject tRoleObject = TallenorGlobalDefs.AddChild(pParent, pBasicPrefab);
		if(pRoleName != string.Empty) 
		{
			mGameMainController.LoadGameObjectModel(tRoleObject, pRoleName);
		}
		tRoleObject.GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;
		tRoleObject.GetComponent<Animation>().Stop();
		
		return tRoleObject;
	}
	
	/// <summary>
	/// Stops the explosion particles when the flag is true, and the heart particles otherwise.
	/// </summary>
	private void OnParticleFinished(Boolean pIsExplosion)
	{
		if(pIsExplosion)
		{
			foreach(ParticleSystem tParticle in mExplosionParticles)
			{
				tParticle.Stop();
			}
		}
		else
		{
			foreach(ParticleSystem tParticle in mHeartParticles)
			{
				tParticle.Stop();
			}
		}
	}
	
	/// <summary>
	/// Stops the chosen particles, fades to white, asks for the map scene and ends play.
	/// </summary>
	private IEnumerator OnSceneFinish(Boolean pIsExplosion)
	{
	    OnParticleFinished(pIsExplosion);

		yield return StartCoroutine(mGameMainController.MainScreenMask.FadeMask(Color.white, 0.5f));
		mGameMainController.WillSwitchNextScene(GameSceneId.Map);
		PlayEnd();   
    }
	
	#region 动画剧本播放
	
	/// <summary>
	/// Plays a clip from Resources on the character's AudioSource. It does nothing when music is
	/// off, when the source is missing or when the clip fails to load.
	/// </summary>
	private void PlayAnimFlowAudio(string pAudioResName, bool pIsLooped = false)
	{
		if(!TallenorGlobalDefs.Settings_MusicIsOn)
		{
			return;
		}
		
		AudioSource tAudioSource = 	mCharacterTrans.GetComponent<AudioSource>();
		if(tAudioSource == null)
		{
			return;
		}
		
		
		AudioClip tAudioClip = Resources.Load(pAudioResName, typeof(AudioClip)) as AudioClip;
		if(tAudioClip == null)
		{
			return;
		}
		
	
		tAudioSource.clip = tAudioClip;
		tAudioSource.loop = pIsLooped;
		tAudioSource.Play();
	}
	
	/// <summary>
	/// Stops the character audio, unloads its clip and clears it, so that no looping flow sound
	/// carries past the scene.
	/// </summary>
	private void StopAnimFlowAudio()
	{
		if(mCharacterTrans == null)
		{
			return;
		}
		
		AudioSource tAudioSource = 	mCharacterTrans.GetComponent<AudioSource>();
		if(tAudioSource == null)
		{
			return;
		}
		
		if(tAudioSource.clip == null)
		{
			return;
		}
		
		tAudioSource.Stop();
		tAudioSource.loop = false;
		Resources.UnloadAsset(tAudioSource.clip);
		tAudioSource.clip = null;
	}
	
	private void OnAnimFlowClipChanged(bool pCanSwitchCamera)
	{

	}
	
	private void UnbindRolesFromCharacterBone()
	{
	}
	
	/// <summary>
	/// Returns the first dressed renderer whose style category equals the name, ignoring case, and
	/// null on an empty name or no match. The dictionary's enumeration order decides which renderer
	/// wins if several match.
	/// </summary>
	private SkinnedMeshRenderer FindCurDressedStyleMeshRenderer(string categoryName)
	{
		if(string.IsNullOrEmpty(categoryName))
		{
			return null;
		}
		
		foreach(KeyValuePair<string, SkinnedMeshRenderer> tDressedSytleItemLinkedRenderer in mDressController.mDressedSytleItemLinkedRenderers)
		{
			SkinnedMeshRenderer tRenderer = tDressedSytleItemLinkedRenderer.Value;
			
			if(tRenderer != null)
			{
				TallenorDressStyleCategoryItemData tTallenorDressStyleCategoryItemData = mDressController.GetDressStyleCategoryItemData(tRenderer.gameObject);
				
				if(tTallenorDressStyleCategoryItemData != null 
				   && tTallenorDressStyleCategoryItemData.StyleItemInfo.category.Equals(categoryName, StringComparison.OrdinalIgnoreCase)) 
				{
					return tRenderer;
				}
			}
		}
		
		return null;
	}
	#endregion
	
	#region 输入事件
	/// <summary>
	/// When the app comes back from the background (paused is false) during the Dance stage, the
	/// pause popup opens.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (mPlayStatus == PlayStatus.Dance && !paused)
		{
			showPausePopup();
		}
	}
	
	/// <summary>
	/// Opens the tutorial popup, wires its buttons to the shared handlers, dims the screen to 50%
	/// black, and enables the mask collider so touches behind it are blocked.
	/// </summary>
	private void showDanceTutorial()
	{
		mDanceTutorialObj = TallenorGlobalDefs.AddChild(GameMainController.SharedController.ScreenRootTrans.gameObject,mPopupDanceTutorial);
		iTween.ScaleFrom(mDanceTutorialObj, iTween.Hash("scale", Vector3.one*0.01f, "time", 1.0f, "easetype", iTween.EaseType.easeOutBack));
		
		
		GameUISpriteIDButton[] tButtons = mDanceTutorialObj.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach (GameUISpriteIDButton tGameUISpriteIDButton in tButtons)
		{
			tGameUISpriteIDButton.onWidgetClicked += OnSpriteButtonClicked;
			tGameUISpriteIDButton.onWidgetPressed += OnSpriteButtonPressed;
		}
		
		if (mGameMainController != null)
		{
			mGameMainController.ScreenFadeMask (new Color (0.0f, 0.0f, 0.0f, 0.5f),0.3f);
			mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = true;
		}
	}
	
	/// <summary>
	/// Destroys the tutorial popup and clears the dimming and the touch block.
	/// </summary>
	private void hideDanceTutorial()
	{
		if (mDanceTutorialObj != null)
		{
			Destroy(mDanceTutorialObj);
			mDanceTutorialObj = null;
		}	
		if (mGameMainController != null)
		{
			mGameMainController.ScreenFadeMask (new Color (0.0f, 0.0f, 0.0f, 0.0f),0.0f);
			mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = false;
		}
	}
	
	/// <summary>
	/// Opens the pause popup once and freezes the game. It updates the pause toggle, pauses the
	/// music, and dims and blocks the screen. The scale-in tween ignores timeScale because
	/// timeScale is set to 0 right after. The native activity's onGamePause is called unless the
	/// pause came from PauseByJava.
	/// </summary>
	private void showPausePopup()
	{
		if (mPaused) {
			return;
		}

		mPaused = true;
		mPauseDance.IsOn = !mPaused;
		mGameMainController.PauseBgMusic();
		mDancePauseObj = TallenorGlobalDefs.AddChild(GameMainController.SharedController.ScreenRootTrans.gameObject,mPopupDancePause);
		iTween.ScaleFrom(mDancePauseObj, iTween.Hash("scale", Vector3.one*0.01f, "time", 1.0f, "easetype", iTween.EaseType.easeOutBounce,"ignoretimescale",true));
		
		GameUISpriteIDButton[] tButtons = mDancePauseObj.GetComponentsInChildren<GameUISpriteIDButton>();
		foreach (GameUISpriteIDButton tGameUISpriteIDButton in tButtons)
		{
			tGameUISpriteIDButton.onWidgetClicked += OnSpriteButtonClicked;
			tGameUISpriteIDButton.onWidgetPressed += OnSpriteButtonPressed;
		}
		
		if (mGameMainController != null)
		{
			mGameMainController.ScreenFadeMask (new Color (0.0f, 0.0f, 0.0f, 0.5f),0.3f);
			mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = true;
		}

		Time.timeScale = 0;

		if (string.IsNullOrEmpty(PauseType) || PauseType.Equals("USER"))
		{
			AndroidJavaClass jc=new AndroidJavaClass("com.jalvivex.lannezo.UnityPlayerActivity");
			AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call("onGamePause");
			Debug.Log("注 游戏画面暂停按钮，事件已处理完成");
		}
	}
	
	/// <summary>
	/// Destroys the pause popup and clears the dimming and the touch block; the callers restore
	/// timeScale and the music themselves.
	/// </summary>
	private void hidePausePopup()
	{
		if (mDancePauseObj != null)
		{
			Destroy(mDancePauseObj);
			mDancePauseObj = null;
		}
		if (mGameMainController != null)
		{
			mGameMainController.ScreenFadeMask (new Color (0.0f, 0.0f, 0.0f, 0.0f),0.0f);
			mGameMainController.MainScreenMask.gameObject.GetComponent<BoxCollider>().enabled = false;
		}
	}
	
	/// <summary>
	/// Back button priority: the base class, then an active screenshot capture, then closing the
	/// tutorial (which starts the dance), then resuming from pause, then choosing beginner on an
	/// open difficulty popup. During a dance it pauses, and in any other stage it leaves for the
	/// map. Every path reports the event as handled.
	/// </summary>
	public override Boolean ProcessBackEvent()
	{
		if(base.ProcessBackEvent())
		{
			return true;
		}
		
		if(mIsScreenshotCapturing)
		{
			if(mGameScreenshotCapture != null)
			{
				mGameScreenshotCapture.ProcessBackEvent();
			}
			
			return true;
		}
		if (mDanceTutorialObj != null)
        {
			hideDanceTutorial();
           	ChangePlayStatus(PlayStatus.Dance);
            return true;
        }
		if (mDancePauseObj != null)
		{
			mPaused = false;
			mPauseDance.IsOn = !mPaused;
			mGameMainController.ResumeBgMusic();
			Time.timeScale = 1f;
			hidePausePopup();
			return true;
		}
		if (mSelectHardPopupObj.activeSelf || mSelectHardPopupObj_Tutorial.activeSelf ) 
		{
			mDanceBtnStr = "dance.json";
			if(mData.isFristOpenGame == 0)
			{
				mSelectHardPopupObj_Tutorial.SetActive(false);
				showDanceTutorial();
			}
			else
			{
				mSelectHardPopupObj.SetActive(false);
				ChangePlayStatus(PlayStatus.Dance);
			}
			return true;
		}
		if (mSelectHardPopupObj_Tutorial.activeSelf) 
		{
			return true;
		}
		
		if(mPlayStatus == PlayStatus.Dance)
		{
			showPausePopup();
		}
        else
		{
			mGameMainController.WillSwitchNextScene(GameSceneId.Map);
			PlayEnd();
		}
		return true;
	}
	
	/// <summary>
	/// Pause requested from the native side. PauseType is "JAVA" only during showPausePopup, so the
	/// native callback is not sent back, and user pauses are marked "USER" afterwards.
	/// </summary>
	public void PauseByJava()
	{
		PauseType = "JAVA";
		showPausePopup();
		PauseType = "USER";
	}

	#region UI事件
	/// <summary>
	/// UI touches are accepted only while the scene is in ScenePlay and the base class allows them.
	/// </summary>
	protected override bool AllowUITouch 
	{
		get { return (mSceneStatus == SceneStatus.ScenePlay && base.AllowUITouch); }
	}

	/// <summary>
	/// Handles this scene's button ids and returns false for them only through the base class;
	/// unknown ids are passed to the base class.
	/// </summary>
	protected override bool ProcessButtonClick (IGameUIButtonIdentifier pButton)
	{
		bool tIsProcessed = true;

		switch (pButton.ButtonId) 
		{
		case GameButtonId.Dance_Photo:
			// Swaps the current camera anchors between the two photo camera rigs.
			if(mCurCameraFocusTrans == mCamera1FocusTrans)
			{
				mCurCameraPosTrans = mCamera2PosTrans;
				mCurCameraFocusTrans = mCamera2FocusTrans;
			}
			else
			{
				mCurCameraPosTrans = mCamera1PosTrans;
				mCurCameraFocusTrans = mCamera1FocusTrans;
			}
			break;
		case GameButtonId.Dance_TryAgain:
			// Try Again goes straight back to the dance when the SelectPlace scene is unlocked;
			// otherwise the same reset runs only after a reward video succeeds. The reset hides
			// the continue menus, removes the party queen, shows the name tags again and zeroes
			// the counters and scores before entering Dance.
			if (mData.IsSceneReleasedAllowEnter(GameSceneId.SelectPlace)) {
				
				mFinalScoreMenuObj.SetActive(false);
				mFinalScoreMenuObj_01.SetActive(false);
				CleanPartyQueen();
                for (int i = 0; i < mDanceNames.Length; i++)
                {
                    mDanceNames[i].SetActive(true);
                }
                mGoodCount = 0;
				mCoolCount = 0;
				mPerfectCount = 0;
				mMissCount = 0;
				mCombo = 0;
                for (int i = 0; i < mDancerScores.Length; i++)
                {
                    mDancerScores[i] = 0;
                }
				ChangePlayStatus(PlayStatus.Dance);
			}else{
			
				StartCoroutine(TallenorAdRewardController.SharedController.PlayRewardVideo(delegate (bool pResult) {
					
					if (pResult) 
					{
						mFinalScoreMenuObj.SetActive(false);
						mFinalScoreMenuObj_01.SetActive(false);
						CleanPartyQueen();
		                for (int i = 0; i < mDanceNames.Length; i++)
		                {
		                    mDanceNames[i].SetActive(true);
		                }
		                mGoodCount = 0;
						mCoolCount = 0;
						mPerfectCount = 0;
						mMissCount = 0;
						mCombo = 0;
		                for (int i = 0; i < mDancerScores.Length; i++)
		                {
		                    mDancerScores[i] = 0;
		                }
						ChangePlayStatus(PlayStatus.Dance);
					}
				}));
			}
			break;
		case GameButtonId.Dance_Pause:
			showPausePopup();
			break;
		case GameButtonId.Dance_Beginner:
			mDanceBtnStr = "dance.json";
			if(mData.isFristOpenGame == 0)
			{
				mSelectHardPopupObj_Tutorial.SetActive(false);
				showDanceTutorial();
			}
			else
			{
				mSelectHardPopupObj.SetActive(false);
				ChangePlayStatus(PlayStatus.Dance);
			}
			break;
		// Master skips the tutorial even on a first run and loads the hard button file.
		case GameButtonId.Dance_Master:
			if(mData.isFristOpenGame == 0)
			{
				mSelectHardPopupObj_Tutorial.SetActive(false);
			}
			else
			{
				mSelectHardPopupObj.SetActive(false);
			}
			mDanceBtnStr = "dance_hard.json";
			ChangePlayStatus(PlayStatus.Dance);
			break;
		// Resumes from pause: clears the flag, restores the toggle, music and timeScale, and
		// closes the popup.
		case GameButtonId.Dance_Continue:
			mPaused = false;
			mPauseDance.IsOn = !mPaused;
			mGameMainController.ResumeBgMusic();
			Time.timeScale = 1f;
			hidePausePopup();
			break;
		// Leaves for the map from the pause popup; timeScale must be restored first, or the next
		// scene would start frozen.
		case GameButtonId.Dance_Map:
			mPaused = false;
			mPauseDance.IsOn = !mPaused;
			mGameMainController.ResumeBgMusic();
			Time.timeScale = 1f;
			hidePausePopup();
			mGameMainController.WillSwitchNextScene(GameSceneId.Map);
			PlayEnd();
			break;
		case GameButtonId.Dance_Tutorial_Close:
			hideDanceTutorial();
			ChangePlayStatus(PlayStatus.Dance);
			break;
		// Start is listed so it counts as handled without doing anything here.
		case GameButtonId.Dance_Start:
			break;
		default:
			tIsProcessed = false;
			break;
		}
		
		if(!tIsProcessed)
		{
			tIsProcessed = base.ProcessButtonClick(pButton);
		}

		return tIsProcessed;
	}

	#region 手势相关
	/// <summary>
	/// Adds tap, drag and pinch to the gestures this scene accepts.
	/// </summary>
	protected override  void InitSceneGestureTypes()
	{
        base.InitSceneGestureTypes();
		
		mValidGestureTypes |= TallenorGestureType.Tap | TallenorGestureType.Drag | TallenorGestureType.Pinch;
	}
	
	/// <summary>
	/// 允许点击场景
	/// </summary>
	/// <value><c>true</c> if allow scene touch; otherwise, <c>false</c>.</value>
	protected override Boolean AllowSceneTouch {
		// Scene touches are always allowed here; the tap handler checks the stage itself.
		get { 
			return true;
		}
	}
	
	
	/// <summary>
	/// 处理整体场景点击后面的动作
	/// </summary>
	protected override bool ProcessSceneTapAfterBase (TapGesture pTapGesture)
	{ 
		Debug.LogWarning("ProcessSceneTapAfterBase");
		
		if(base.ProcessSceneTapAfterBase(pTapGesture))
		{
			return true;
		}
        if (mPlayStatus != PlayStatus.ShowScoreFinished)
        {
            return true;
        }
        ChangePlayStatus(PlayStatus.GetAwards);
		return false;
	}
	
	/// <summary>
	/// 处理整体场景拖拽后面的动作
	/// </summary>
	protected override bool ProcessSceneDragAfterBase (DragGesture pDragGesture)
	{  
		Debug.LogWarning("ProcessSceneDragAfterBase");
		
		// Drags are consumed without moving anything in the scene.
		if(base.ProcessSceneDragAfterBase(pDragGesture))
		{
			return true;
		}
		
				ContinuousGesturePhase tPhase = pDragGesture.Phase;
		return true;
	}
	
	/// <summary>
	/// 处理整体场景伸缩后面的动作
	/// </summary>
	protected override bool ProcessScenePinchAfterBase (PinchGesture pPinchGesture)
	{  
		// Pinches are consumed without changing the view.
		if(base.ProcessScenePinchAfterBase(pPinchGesture))
		{
			return true;
		}
			
		return true;
	}
	
/// <summary>
/// 截图完成后的处理
/// </summary>
private void OnScreenshotProcessFinished()
{
	// Clears the capture state, asks the main controller to clean assets, then switches to the map
	// and ends play.
	mGameScreenshotCapture = null;
	
	mGameMainController.RequestCleanAssets();
	mIsScreenshotCapturing = false;
	mGameMainController.WillSwitchNextScene(GameSceneId.Map);
	PlayEnd();
}
#endregion

#endregion
	
#endregion

#endregion
	
	
}
