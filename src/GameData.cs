/*
 * Holds one shared instance, made on first access, with static lookup tables for scene locks,
 * music, dress categories and makeup rules, plus the player's record. Init must run before the
 * record methods, since the record collections and the store product list stay null until it fills
 * them from PlayerPrefs. Lists are stored as |-joined strings, and SaveRecord writes every field
 * back and flushes. Init ends by building the store products and then the dress configuration,
 * which reads the purchased set loaded earlier in Init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using RenreRia.DressOrganization;

// The game's configuration tables and the player's record. Init reads the record from PlayerPrefs (and hands the
// dress configuration to TallenorDressAssetManager); SaveRecord writes it back.
public class GameData
{
	/// <summary>
	/// Init flags a change whenever the stored version differs. A missing key reads as 0, so a
	/// first run counts as changed. SaveRecord stores this value, so the next Init does not flag a
	/// change.
	/// </summary>
	private const int cRecordVersion = 1;

	/// <summary>
	/// PlayerPrefs keys of the record; changing one makes Init read its default instead of an
	/// existing player's value.
	/// </summary>
	private const string cKeyRecordVersion = "record_version";
	private const string cKeyFirstOpenGame = "isFristOpenGame";
	private const string cKeyFirstTutorialShowed = "record_first_tutorial_showed";
	private const string cKeyPurchasedProducts = "record_purchased_products";
	private const string cKeyReleasedScenes = "record_released_scenes";
	private const string cKeyAdsRemoved = "record_ads_removed";
	private const string cKeyInvitationTimes = "record_invitation_remaining_times";
	private const string cKeyInvitationReleased = "record_invitation_limitation_released";
	private const string cKeyDailyPresentDate = "record_daily_present_date";
	private const string cKeySelectedFace = "record_selected_face";
	private const string cKeyUsedGestureIcons = "record_used_gesture_icons";
	private const string cKeyPopularValues = "record_popular_values";
	private const string cKeySliderValues = "record_slider_values";

	private static GameData mSharedData = null;

	public static GameData SharedData
	{
		get
		{
			// Made lazily without calling Init; the caller must run Init before using the record.
			if (mSharedData == null)
				mSharedData = new GameData();
			return mSharedData;
		}
	}

	#region Tables

	// scenes that stay locked until one of the store products releases them
	private static readonly Dictionary<GameSceneId, GameStoreProductId> mSceneLimitations = new Dictionary<GameSceneId, GameStoreProductId>
	{
		{ GameSceneId.Spa, GameStoreProductId.SceneLimitation_Spa },
		{ GameSceneId.Photo, GameStoreProductId.SceneLimitation_Photo },
		{ GameSceneId.Photo_02, GameStoreProductId.SceneLimitation_Photo },
		{ GameSceneId.SelectPlace, GameStoreProductId.SceneLimitation_Dance },
		{ GameSceneId.Dance, GameStoreProductId.SceneLimitation_Dance },
		{ GameSceneId.Dance_02, GameStoreProductId.SceneLimitation_Dance },
	};

	// dress model packs that only the "Dresses" product unlocks
	private static readonly string[] mLockedModelPacks = new string[] { "princess" };

	/// <summary>
	/// BgMusicResourceName indexes this table directly, so asking for a music type missing here
	/// throws.
	/// </summary>
	private static readonly Dictionary<GameBgMusicType, GameBgMusicContentInfo> mBgMusics = new Dictionary<GameBgMusicType, GameBgMusicContentInfo>
	{
		{ GameBgMusicType.MapAndHome, new GameBgMusicContentInfo("Sound/bg_map_home") },
		{ GameBgMusicType.Spa, new GameBgMusicContentInfo("Sound/bg_spa") },
		{ GameBgMusicType.DressUpScene, new GameBgMusicContentInfo("Sound/bg_dress") },
		{ GameBgMusicType.MakeUpScene, new GameBgMusicContentInfo("Sound/bg_makeup") },
		{ GameBgMusicType.PhotoAndStoreScene, new GameBgMusicContentInfo("Sound/bg_photo_store") },
		{ GameBgMusicType.Dance_Select, new GameBgMusicContentInfo("Sound/bg_dance_select") },
		{ GameBgMusicType.Dance_Music, new GameBgMusicContentInfo("Sound/bg_dance_music", 1f) },
		{ GameBgMusicType.Dance_Entrance, new GameBgMusicContentInfo("Sound/bg_dance_entrance", 1f) },
		{ GameBgMusicType.Dance_Finished, new GameBgMusicContentInfo("Sound/bg_dance_finished") },
	};

	/// <summary>
	/// InitDressConfigurations registers one UI category per sub-category listed here, and
	/// DressUISubCategoryInfos throws for a main category missing here.
	/// </summary>
	private static readonly Dictionary<GameDressMainCategory, GameDressSubCategory[]> mDressSubCategories = new Dictionary<GameDressMainCategory, GameDressSubCategory[]>
	{
		{ GameDressMainCategory.Dressup, new GameDressSubCategory[] { GameDressSubCategory.Hair, GameDressSubCategory.Dress, GameDressSubCategory.Suit, GameDressSubCategory.Stick, GameDressSubCategory.skin } },
		{ GameDressMainCategory.Makeup, new GameDressSubCategory[] { GameDressSubCategory.lip_gloss, GameDressSubCategory.cheek,
			GameDressSubCategory.eyeshadow, GameDressSubCategory.lipstick, GameDressSubCategory.eyeliner, GameDressSubCategory.painting,
			GameDressSubCategory.eyelash, GameDressSubCategory.eyecolor } },
		{ GameDressMainCategory.Spa, new GameDressSubCategory[] { GameDressSubCategory.cleanser, GameDressSubCategory.corneum, GameDressSubCategory.mask,
			GameDressSubCategory.steam, GameDressSubCategory.pimple, GameDressSubCategory.pouch, GameDressSubCategory.concealer, GameDressSubCategory.perfume } },
	};

	private static readonly GameDressMainCategory[] mDressCategoryStepOrders = new GameDressMainCategory[] { GameDressMainCategory.Dressup };

	// makeup categories painted with the makeup kit, in makeup step order (GameMakeUpSceneManager's step index)
	private static readonly string[] mMakeupPaintCategories = new string[] { "lip_gloss", "cheek", "eyeshadow", "lipstick", "eyeliner" };
	/// <summary>
	/// These lists are matched by exact, case-sensitive name through Array.IndexOf, so names must
	/// be lowercase, as GetCategoryName produces them.
	/// </summary>
	private static readonly string[] mOnceMakeupCategories = new string[] { "lip_gloss" };
	private static readonly string[] mCleanableCategories = new string[] { "stick", "lip_gloss", "cheek", "eyeshadow", "lipstick", "eyeliner", "painting", "eyelash" };
	private static readonly string[] mSuitShowingCategories = new string[] { "suit" };
	private static readonly string[] mColorChangeableCategories = new string[] { "hair" };

	/// <summary>
	/// Scenes sharing a layout map to one name; for example, Dress and Dress_02 both map to dress.
	/// </summary>
	public Dictionary<GameSceneId, string> mSceneName = new Dictionary<GameSceneId, string>
	{
		{ GameSceneId.Main, "main" },
		{ GameSceneId.Map, "map" },
		{ GameSceneId.Role, "role" },
		{ GameSceneId.SelectPlace, "select_place" },
		{ GameSceneId.Dress, "dress" },
		{ GameSceneId.Dress_02, "dress" },
		{ GameSceneId.MakeUp, "makeup" },
		{ GameSceneId.MakeUp_02, "makeup" },
		{ GameSceneId.Spa, "spa" },
		{ GameSceneId.Photo, "photo" },
		{ GameSceneId.Photo_02, "photo" },
		{ GameSceneId.Dance, "dance" },
		{ GameSceneId.Dance_02, "dance" },
		{ GameSceneId.Store, "store" },
	};

	#endregion

	#region Character Animations

	/// <summary>
	/// Each clip name here also appears in the host's PlayerClips list; some entries also carry a
	/// sound.
	/// </summary>
	public TallenorRoleIdleAnimData mCharacterBow = new TallenorRoleIdleAnimData("spa_bow");
	public TallenorRoleIdleAnimData mCharacterReBow = new TallenorRoleIdleAnimData("spa_rebow");
	public TallenorRoleIdleAnimData mCharacterLookUp = new TallenorRoleIdleAnimData("spa_lookup");
	public TallenorRoleIdleAnimData mCharacterReLookUp = new TallenorRoleIdleAnimData("spa_relookup");
	public TallenorRoleIdleAnimData mCharacterClosedEyes = new TallenorRoleIdleAnimData("spa_close_eyes");
	public TallenorRoleIdleAnimData mCharacterOpenEyes = new TallenorRoleIdleAnimData("spa_open_eyes");
	public TallenorRoleIdleAnimData mCharacterCloseEyeAfterSteam = new TallenorRoleIdleAnimData("spa_close_eyes_steam");
	public TallenorRoleIdleAnimData mCharacterOpenEyeAfterSteam = new TallenorRoleIdleAnimData("spa_open_eyes_steam");
	public TallenorRoleIdleAnimData mCharacterPain = new TallenorRoleIdleAnimData("spa_pain", new TallenorRoleIdleAnimAudioData("Sound/spa_pain", false));
	public TallenorRoleIdleAnimData mCharacterSmell = new TallenorRoleIdleAnimData("spa_smell", new TallenorRoleIdleAnimAudioData("Sound/spa_smell", false));
	public TallenorRoleIdleAnimData mCharacterLeftORRight = new TallenorRoleIdleAnimData("makeup_left_right", new TallenorRoleIdleAnimAudioData("Sound/makeup_laugh", false));
	public TallenorRoleIdleAnimData mCharacterOnStickAppear = new TallenorRoleIdleAnimData("stick_appear", new TallenorRoleIdleAnimAudioData("Sound/stick_magic", false));
	public TallenorRoleIdleAnimData mCharacterOnStickDisappear = new TallenorRoleIdleAnimData("stick_disappear");
	public TallenorRoleIdleAnimData[] mCharacterDanceEntanceAnimDatas = new TallenorRoleIdleAnimData[]
	{
		new TallenorRoleIdleAnimData("dance_entrance_01"),
		new TallenorRoleIdleAnimData("dance_entrance_02"),
		new TallenorRoleIdleAnimData("dance_entrance_03"),
	};

	/// <summary>
	/// Matches the doll object the host nests under Player.
	/// </summary>
	public string CharacterRootBoneName { get { return "doll"; } }

	/// <summary>
	/// Set by InitDressConfigurations; null before Init.
	/// </summary>
	public TallenorRoleIdleAnimPlayerData CharacterDressPoseAnimPlayerData { get; private set; }
	public TallenorRoleIdleAnimPlayerData CharacterDressWithStickPoseAnimPlayerData { get; private set; }
	public TallenorRoleIdleAnimPlayerData CharacterMakeupPoseAnimPlayerData { get; private set; }
	public TallenorRoleIdleAnimPlayerData CharacterSpaEyeAnimPlayerData { get; private set; }
	public TallenorRoleIdleAnimPlayerData CharacterPhotoPoseAnimPlayerData { get; private set; }
	public TallenorRoleIdleAnimPlayerData CharacterDancePoseAnimPlayerData { get; private set; }

	/// <summary>
	/// Builds a randomly switching idle player from the basic anim plus one anim data per special
	/// name, with the given switch chance; the last two arguments are passed as null.
	/// </summary>
	private static TallenorRoleIdleAnimPlayerData NewIdleAnimPlayerData(float pSwitchProbability, string pBasicAnim, params string[] pSpecialAnims)
	{
		List<TallenorRoleIdleAnimData> tSpecialAnimDatas = new List<TallenorRoleIdleAnimData>();
		foreach (string tAnim in pSpecialAnims)
			tSpecialAnimDatas.Add(new TallenorRoleIdleAnimData(tAnim));

		return new TallenorRoleIdleAnimPlayerData(TallenorRoleIdleAnimSwitchMode.Random, pSwitchProbability,
		                                          new TallenorRoleIdleAnimData(pBasicAnim), tSpecialAnimDatas, null, null);
	}

	#endregion

	#region Runtime Datas

	public GameObject mLastStickObj;
	public Texture mMakeupTexture;
	public float mInterstitialsFinishedTime;

	// face texture coordinates of the spa marks, chosen at each start
	public float[,] mRandPimplePos;
	public float[,] mRandMaskMarkPos;
	public float[,] mRandPouchMarkPos;
	public float[,] mRandconcealerMarkPos;

	public bool CanShowRateUsPopup { get; set; }

	public bool IsFristCheckNewVersion { get; set; }

	public List<TallenorStoreProductItemData> StoreProductDatas { get; private set; }

	/// <summary>
	/// Moves each center independently on x and y by a random amount between -range and range. For
	/// example, center 0.35, 0.45 with range 0.03 lands x in 0.32 to 0.38 and y in 0.42 to 0.48.
	/// </summary>
	private static float[,] RandomMarkPositions(float[,] pCenters, float pRange)
	{
		float[,] tPositions = new float[pCenters.GetLength(0), 2];
		for (int i = 0; i < pCenters.GetLength(0); i++)
		{
			tPositions[i, 0] = pCenters[i, 0] + UnityEngine.Random.Range(-pRange, pRange);
			tPositions[i, 1] = pCenters[i, 1] + UnityEngine.Random.Range(-pRange, pRange);
		}
		return tPositions;
	}

	#endregion

	#region Record

	public int isFristOpenGame;
	public bool mFristTutorialShowed;
	/// <summary>
	/// Eleven values, one for each slider index 0 to 10 that the face sliders write.
	/// </summary>
	public float[] mUisliderValue;

	private bool mRecordVersionIsChanged;
	private HashSet<string> mPurchasedProducts;
	private HashSet<GameSceneId> mReleasedScenes;
	private bool mAdsIsRemoved;
	private int mInvitationRemainingTimes;
	private bool mInvitationTimesLimitationIsReleased;
	/// <summary>
	/// DateTime.MinValue means no present has been given yet.
	/// </summary>
	private DateTime mDailyPresentDate;
	/// <summary>
	/// Gesture types used per scene, kept as combined flags.
	/// </summary>
	private Dictionary<GameSceneId, TallenorGestureType> mUsedGestureIcons;
	/// <summary>
	/// Counts keyed by scene/item, for example Dress/hair.
	/// </summary>
	private Dictionary<string, int> mPopularValues;

	public GameSelectFaceType SelectedFaceType { get; set; }

	public bool RecordVersionIsChanged
	{
		get { return mRecordVersionIsChanged; }
	}

	public void Init()
	{
		mRecordVersionIsChanged = PlayerPrefs.GetInt(cKeyRecordVersion) != cRecordVersion;
		// Starts true exactly when the record version changed.
		IsFristCheckNewVersion = mRecordVersionIsChanged;
		CanShowRateUsPopup = false;

		isFristOpenGame = PlayerPrefs.GetInt(cKeyFirstOpenGame);
		mFristTutorialShowed = PlayerPrefs.GetInt(cKeyFirstTutorialShowed) == 1;
		mPurchasedProducts = new HashSet<string>(ReadList(cKeyPurchasedProducts));
		mReleasedScenes = new HashSet<GameSceneId>();
		// Scene names are parsed with Enum.Parse, which throws on a name the enum lacks.
		foreach (string tScene in ReadList(cKeyReleasedScenes))
			mReleasedScenes.Add((GameSceneId)Enum.Parse(typeof(GameSceneId), tScene));
		mAdsIsRemoved = PlayerPrefs.GetInt(cKeyAdsRemoved) == 1;
		mInvitationRemainingTimes = PlayerPrefs.GetInt(cKeyInvitationTimes);
		mInvitationTimesLimitationIsReleased = PlayerPrefs.GetInt(cKeyInvitationReleased) == 1;
		// An empty or malformed stored date fails the exact yyyy-MM-dd parse and becomes MinValue,
		// the same value SaveRecord writes as an empty string.
		if (!DateTime.TryParseExact(PlayerPrefs.GetString(cKeyDailyPresentDate), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out mDailyPresentDate))
			mDailyPresentDate = DateTime.MinValue;
		// HasKey tells a stored 0 apart from a missing key; a missing key means Face1.
		SelectedFaceType = PlayerPrefs.HasKey(cKeySelectedFace) ? (GameSelectFaceType)PlayerPrefs.GetInt(cKeySelectedFace) : GameSelectFaceType.Face1;

		mUsedGestureIcons = new Dictionary<GameSceneId, TallenorGestureType>();
		foreach (string tItem in ReadList(cKeyUsedGestureIcons))
		{
			// Each item is Scene=number, the number being the flags' integer value.
			string[] tPair = tItem.Split('=');
			mUsedGestureIcons[(GameSceneId)Enum.Parse(typeof(GameSceneId), tPair[0])] = (TallenorGestureType)int.Parse(tPair[1]);
		}

		mPopularValues = new Dictionary<string, int>();
		foreach (string tItem in ReadList(cKeyPopularValues))
		{
			// Splits on the last =, so only the count after it is parsed; for example, Dress/a=b=3
			// gives the key Dress/a=b and the count 3.
			int tSplit = tItem.LastIndexOf('=');
			mPopularValues[tItem.Substring(0, tSplit)] = int.Parse(tItem.Substring(tSplit + 1));
		}

		mUisliderValue = new float[11];
		string[] tSliderValues = ReadList(cKeySliderValues);
		// Missing entries default to 0.5, so a record with 9 values leaves indexes 9 and 10 at
		// 0.5. Stored values are read with the invariant culture that SaveRecord writes them in.
		for (int i = 0; i < mUisliderValue.Length; i++)
			mUisliderValue[i] = i < tSliderValues.Length ? float.Parse(tSliderValues[i], CultureInfo.InvariantCulture) : 0.5f;

		// Mark positions are jittered afresh on each Init and are never saved.
		mRandPimplePos = RandomMarkPositions(new float[,] { { 0.35f, 0.45f }, { 0.65f, 0.45f }, { 0.40f, 0.60f }, { 0.60f, 0.60f }, { 0.50f, 0.72f }, { 0.50f, 0.30f } }, 0.03f);
		mRandMaskMarkPos = RandomMarkPositions(new float[,] { { 0.30f, 0.50f }, { 0.70f, 0.50f }, { 0.50f, 0.75f }, { 0.40f, 0.35f }, { 0.60f, 0.35f }, { 0.50f, 0.55f } }, 0.03f);
		mRandPouchMarkPos = RandomMarkPositions(new float[,] { { 0.38f, 0.52f }, { 0.62f, 0.52f } }, 0.01f);
		mRandconcealerMarkPos = RandomMarkPositions(new float[,] { { 0.33f, 0.42f }, { 0.67f, 0.42f } }, 0.02f);

		// Store products come before the dress configuration. Both need the plugin manager's
		// bundle identifiers, and the dress step also needs the purchased set loaded above.
		InitStoreProductDatas();
		InitDressConfigurations();
	}

	public void SaveRecord()
	{
		// Writes every record field, including the current version, and Save then flushes
		// PlayerPrefs.
		PlayerPrefs.SetInt(cKeyRecordVersion, cRecordVersion);
		PlayerPrefs.SetInt(cKeyFirstOpenGame, isFristOpenGame);
		PlayerPrefs.SetInt(cKeyFirstTutorialShowed, mFristTutorialShowed ? 1 : 0);
		WriteList(cKeyPurchasedProducts, mPurchasedProducts);
		List<string> tScenes = new List<string>();
		foreach (GameSceneId tScene in mReleasedScenes)
			tScenes.Add(tScene.ToString());
		WriteList(cKeyReleasedScenes, tScenes);
		PlayerPrefs.SetInt(cKeyAdsRemoved, mAdsIsRemoved ? 1 : 0);
		PlayerPrefs.SetInt(cKeyInvitationTimes, mInvitationRemainingTimes);
		PlayerPrefs.SetInt(cKeyInvitationReleased, mInvitationTimesLimitationIsReleased ? 1 : 0);
		// MinValue is written as an empty string, which Init reads back as MinValue.
		PlayerPrefs.SetString(cKeyDailyPresentDate, mDailyPresentDate == DateTime.MinValue ? string.Empty : mDailyPresentDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
		PlayerPrefs.SetInt(cKeySelectedFace, (int)SelectedFaceType);

		List<string> tItems = new List<string>();
		// Flags are written as their integer value, which is how Init parses them.
		foreach (KeyValuePair<GameSceneId, TallenorGestureType> tPair in mUsedGestureIcons)
			tItems.Add(tPair.Key + "=" + (int)tPair.Value);
		WriteList(cKeyUsedGestureIcons, tItems);

		// The list is reused after Clear. WriteList has already joined it into a string, so
		// clearing loses nothing.
		tItems.Clear();
		foreach (KeyValuePair<string, int> tPair in mPopularValues)
			tItems.Add(tPair.Key + "=" + tPair.Value);
		WriteList(cKeyPopularValues, tItems);

		tItems.Clear();
		foreach (float tValue in mUisliderValue)
			tItems.Add(tValue.ToString(CultureInfo.InvariantCulture));
		WriteList(cKeySliderValues, tItems);

		PlayerPrefs.Save();
	}

	/// <summary>
	/// A missing or empty string yields no items rather than one empty item, so the Init loops skip
	/// it. Items must not contain |.
	/// </summary>
	private static string[] ReadList(string pKey)
	{
		string tValue = PlayerPrefs.GetString(pKey);
		return string.IsNullOrEmpty(tValue) ? new string[0] : tValue.Split('|');
	}

	private static void WriteList(string pKey, IEnumerable<string> pItems)
	{
		// An empty collection joins to an empty string, which ReadList turns back into no items.
		PlayerPrefs.SetString(pKey, string.Join("|", pItems));
	}

	#endregion

	#region Scenes

	public bool IsSceneReleasedAllowEnter(GameSceneId pSceneId)
	{
		// A scene with no lock entry is always open; a locked one opens only once released.
		return !mSceneLimitations.ContainsKey(pSceneId) || mReleasedScenes.Contains(pSceneId);
	}

	// a locked dance scene may also be entered with an invitation
	public bool IsSceneAllowEnter(GameSceneId pSceneId)
	{
		if (IsSceneReleasedAllowEnter(pSceneId))
			return true;

		// Indexing cannot miss here, since any scene absent from the table returned above. Only
		// scenes locked by the dance product (SelectPlace, Dance and Dance_02) may be entered
		// through invitations, either with the limit lifted or with uses left.
		return mSceneLimitations[pSceneId] == GameStoreProductId.SceneLimitation_Dance
			&& (InvitationTimesLimitationIsReleased || InvitationHasRemainingTimes);
	}

	// the store product that unlocks a scene
	public GameStoreProductId SceneLimitationProductId(GameSceneId pSceneId)
	{
		// Scenes without a lock fall back to Unlock_All.
		return mSceneLimitations.ContainsKey(pSceneId) ? mSceneLimitations[pSceneId] : GameStoreProductId.Unlock_All;
	}

	public void ReleaseSceneAllowEnter(GameSceneId[] pSceneIds, bool pSaveRecord)
	{
		// The set ignores scenes already released, and the record is saved only when asked.
		foreach (GameSceneId tSceneId in pSceneIds)
			mReleasedScenes.Add(tSceneId);

		if (pSaveRecord)
			SaveRecord();
	}

	public GameBgMusicContentInfo BgMusicResourceName(GameBgMusicType pMusicType)
	{
		return mBgMusics[pMusicType];
	}

	public bool GestureIconIsUsed(GameSceneId pSceneId, TallenorGestureType pGestureType)
	{
		TallenorGestureType tUsedTypes;
		// True only when every bit of pGestureType is set for that scene; None is never counted as
		// used. For example, used flags A|B answer true for A and for A|B.
		return pGestureType != TallenorGestureType.None && mUsedGestureIcons.TryGetValue(pSceneId, out tUsedTypes)
			&& (tUsedTypes & pGestureType) == pGestureType;
	}

	public void GestureIconUsed(GameSceneId pSceneId, TallenorGestureType pGestureType)
	{
		TallenorGestureType tUsedTypes;
		// A missing scene leaves tUsedTypes at its default, so the first use stores just this
		// type. Nothing is saved here.
		mUsedGestureIcons.TryGetValue(pSceneId, out tUsedTypes);
		mUsedGestureIcons[pSceneId] = tUsedTypes | pGestureType;
	}

	public void AddPopularValue(GameSceneId pSceneId, string pItemName)
	{
		string tKey = pSceneId + "/" + pItemName;
		int tValue;
		// A missing key leaves tValue at 0, so the first add stores 1.
		mPopularValues.TryGetValue(tKey, out tValue);
		mPopularValues[tKey] = tValue + 1;
	}

	public void UpdateDressPopularValue(List<string> pDressedCategories)
	{
		foreach (string tCategory in pDressedCategories)
			AddPopularValue(GameSceneId.Dress, tCategory);
	}

	#endregion

	#region Invitation / Daily Present

	public bool InvitationHasRemainingTimes
	{
		get { return mInvitationRemainingTimes > 0; }
	}

	public bool InvitationTimesLimitationIsReleased
	{
		get { return mInvitationTimesLimitationIsReleased; }
	}

	public void InvitationAddRemainingTimes(int pTimes)
	{
		// The amount may be negative and the total is clamped at zero, so 1 plus -3 gives 0.
		// Nothing is saved here.
		mInvitationRemainingTimes = Mathf.Max(0, mInvitationRemainingTimes + pTimes);
	}

	public void InvitationReleaseRemainingTimesLimitation()
	{
		mInvitationTimesLimitationIsReleased = true;
		// Saved at once, unlike the remaining-times count.
		SaveRecord();
	}

	// whole days since the last daily present (very many before the first one)
	public double DailyPresentIntervalDays
	{
		// For example, a present given yesterday gives 1.
		get { return (DateTime.Today - mDailyPresentDate.Date).TotalDays; }
	}

	public void DailyPresentSaveDate()
	{
		// Only sets the date; it reaches PlayerPrefs at the next SaveRecord.
		mDailyPresentDate = DateTime.Today;
	}

	#endregion

	#region Store

	public bool AdsIsRemoved
	{
		get { return mAdsIsRemoved; }
	}

	public void RemoveAds()
	{
		mAdsIsRemoved = true;
		SaveRecord();
	}

	// gives the product's contents: only after the store has answered it paid (or restored it)
	public void PurchaseStoreProduct(string pBundleId, bool pIsPurchasedNew = true)
	{
		// The first product whose bundle id matches is marked purchased, given its contents and
		// saved; an unknown bundle id does nothing. Saving after ObtainContents writes anything it
		// changed in this record in the same save. StoreProductDatas is null before Init.
		foreach (TallenorStoreProductItemData tProductData in StoreProductDatas)
		{
			if (tProductData.BundleId != pBundleId)
				continue;

			mPurchasedProducts.Add(pBundleId);
			tProductData.ObtainContents(pIsPurchasedNew);
			SaveRecord();
			return;
		}
	}

	private void InitStoreProductDatas()
	{
		GamePluginManager tPluginManager = GamePluginManager.ShareManager;
		Dictionary<GameStoreProductId, TallenorStoreProductItemContentBaseData[]> tContents = new Dictionary<GameStoreProductId, TallenorStoreProductItemContentBaseData[]>
		{
			{ GameStoreProductId.Dresses, new TallenorStoreProductItemContentBaseData[] { new GameStoreProductItemContentDressModelPackData(mLockedModelPacks) } },
			{ GameStoreProductId.RemoveAds, new TallenorStoreProductItemContentBaseData[] { new GameStoreProductItemContentRemoveAdsData() } },
			{ GameStoreProductId.SceneLimitation_Spa, new TallenorStoreProductItemContentBaseData[] { new GameStoreProductItemContentSceneLimitationData(GameSceneId.Spa) } },
			{ GameStoreProductId.SceneLimitation_Photo, new TallenorStoreProductItemContentBaseData[] { new GameStoreProductItemContentSceneLimitationData(GameSceneId.Photo, GameSceneId.Photo_02) } },
			{ GameStoreProductId.SceneLimitation_Dance, new TallenorStoreProductItemContentBaseData[] {
				new GameStoreProductItemContentSceneLimitationData(GameSceneId.SelectPlace, GameSceneId.Dance, GameSceneId.Dance_02),
				new GameStoreProductItemContentInvitationLimitationData() } },
		};

		List<TallenorStoreProductItemContentBaseData> tAllContents = new List<TallenorStoreProductItemContentBaseData>();
		foreach (TallenorStoreProductItemContentBaseData[] tProductContents in tContents.Values)
			tAllContents.AddRange(tProductContents);
		// Unlock_All gets the contents of every product above. They are gathered before Unlock_All
		// is added, so it does not contain itself.
		tContents.Add(GameStoreProductId.Unlock_All, tAllContents.ToArray());

		StoreProductDatas = new List<TallenorStoreProductItemData>();
		foreach (KeyValuePair<GameStoreProductId, TallenorStoreProductItemContentBaseData[]> tPair in tContents)
		{
			// The lowercased product name forms its text key, preview path and sprite; for
			// example, RemoveAds gives txt_store_product_removeads.
			string tName = tPair.Key.ToString().ToLower();
			StoreProductDatas.Add(new TallenorStoreProductItemData(tPluginManager.StoreProductBundleIdentifier(tPair.Key),
			                                                       "txt_store_product_" + tName,
			                                                       "Store/store_preview_" + tName,
			                                                       new TallenorUISpriteButtonData("store_product_" + tName, string.Empty),
			                                                       tPair.Value));
		}
	}

	#endregion

	#region Dress

	public GameDressMainCategory[] DressCategoryStepOrders
	{
		get { return mDressCategoryStepOrders; }
	}

	public string GetCategoryName(GameDressSubCategory pSubCategory)
	{
		// Lowercases the enum name, so Hair gives hair and lip_gloss stays lip_gloss.
		return pSubCategory.ToString().ToLower();
	}

	public Dictionary<GameDressSubCategory, string> DressUISubCategoryInfos(GameDressMainCategory pMainCategory)
	{
		Dictionary<GameDressSubCategory, string> tInfos = new Dictionary<GameDressSubCategory, string>();
		// Throws for a main category that is not in the sub-category table.
		foreach (GameDressSubCategory tSubCategory in mDressSubCategories[pMainCategory])
			tInfos.Add(tSubCategory, GetCategoryName(tSubCategory));
		return tInfos;
	}

	public IEnumerable<string> DressStepCategoryNames(GameDressMainCategory pMainCategory)
	{
		return DressUISubCategoryInfos(pMainCategory).Values;
	}

	public bool DressAllowShowSuitUICategories(string pCategoryName)
	{
		return Array.IndexOf(mSuitShowingCategories, pCategoryName) >= 0;
	}

	public bool DressUICategoryAllowCleaned(string pCategoryName)
	{
		return Array.IndexOf(mCleanableCategories, pCategoryName) >= 0;
	}

	public bool DressUICategoryAllowMakeup(string pCategoryName)
	{
		return GetDressMakeUpIndex(pCategoryName) >= 0;
	}

	public bool DressUICategoryAllowOnceMakeup(string pCategoryName)
	{
		return Array.IndexOf(mOnceMakeupCategories, pCategoryName) >= 0;
	}

	public int GetDressMakeUpIndex(string pCategoryName)
	{
		// Position in the paint list, which is the makeup step index; -1 for categories that are
		// not painted.
		return Array.IndexOf(mMakeupPaintCategories, pCategoryName);
	}

	public string GetDressMakeUpPropName(string pCategoryName)
	{
		return "Prop/prop_" + pCategoryName;
	}

	public bool GetDressSupportChangeColor(string pCategoryName)
	{
		return Array.IndexOf(mColorChangeableCategories, pCategoryName) >= 0;
	}

	/// <summary>
	/// Returns a fresh mode on each call. A face type not listed below gets a mode with only the
	/// empty design dress map.
	/// </summary>
	public SelectFaceModes SelectFaceModes(GameSelectFaceType pFaceType)
	{
		SelectFaceModes tMode = new SelectFaceModes();
		tMode.designDresses = new Dictionary<string, string>();
		switch (pFaceType)
		{
			case GameSelectFaceType.Face1:
				tMode.hairColor = new SelectFaceModeColor(0.2f, new Color(92f, 58f, 38f, 255f));
				tMode.skinColor = new SelectFaceModeColor(0.2f, new Color(255f, 228f, 212f, 255f));
				tMode.eyeWidth = 20f;
				tMode.noseNarrow = 10f;
				tMode.mouthThin = 10f;
				break;
			case GameSelectFaceType.Face2:
				tMode.hairColor = new SelectFaceModeColor(0.8f, new Color(240f, 200f, 120f, 255f));
				tMode.skinColor = new SelectFaceModeColor(0.4f, new Color(250f, 215f, 190f, 255f));
				tMode.faceLitte = 30f;
				tMode.eyeUp = 20f;
				tMode.chinShort = 20f;
				break;
			case GameSelectFaceType.Face3:
				tMode.hairColor = new SelectFaceModeColor(0.5f, new Color(150f, 60f, 40f, 255f));
				tMode.skinColor = new SelectFaceModeColor(0.6f, new Color(235f, 190f, 160f, 255f));
				tMode.faceBig = 20f;
				tMode.noseUp = 20f;
				tMode.mouthWidth = 20f;
				break;
			case GameSelectFaceType.Face4:
				tMode.hairColor = new SelectFaceModeColor(0.05f, new Color(30f, 25f, 25f, 255f));
				tMode.skinColor = new SelectFaceModeColor(0.8f, new Color(200f, 150f, 115f, 255f));
				tMode.eyeDown = 20f;
				tMode.noseHigh = 20f;
				tMode.chinLong = 20f;
				break;
		}
		return tMode;
	}

	// the dress configuration that TallenorDressAssetManager waits for: UI categories, locked model packs,
	// dressed-effect categories and the role's idle animations
	private void InitDressConfigurations()
	{
		// The idle players are built first because the role animation configuration at the end
		// uses the dress pose one. The spa eye player has switch chance 0 and no special anims.
		CharacterDressPoseAnimPlayerData = NewIdleAnimPlayerData(0.3f, "idle_dress", "idle_dress_01", "idle_dress_02");
		CharacterDressWithStickPoseAnimPlayerData = NewIdleAnimPlayerData(0.3f, "idle_stick", "idle_stick_01");
		CharacterMakeupPoseAnimPlayerData = NewIdleAnimPlayerData(0.3f, "idle_makeup", "idle_makeup_01");
		CharacterSpaEyeAnimPlayerData = NewIdleAnimPlayerData(0f, "idle_spa_eye");
		CharacterPhotoPoseAnimPlayerData = NewIdleAnimPlayerData(0.5f, "idle_photo", "pose_photo_01", "pose_photo_02", "pose_photo_03");
		CharacterDancePoseAnimPlayerData = NewIdleAnimPlayerData(0.3f, "idle_dance", "idle_dance_01");

		TallenorDressAssetManager tAssetManager = TallenorDressAssetManager.SharedManager;
		foreach (GameDressSubCategory[] tSubCategories in mDressSubCategories.Values)
		{
			foreach (GameDressSubCategory tSubCategory in tSubCategories)
			{
				string tName = GetCategoryName(tSubCategory);
				// Each sub-category gets an icon sprite named category_ plus its name, and shares
				// the frame sprites. Skin gets a skin category; every other sub-category gets a
				// style category over its own name.
				TallenorUIFrameSpriteButtonData tUIData = new TallenorUIFrameSpriteButtonData("category_" + tName, "category_frame", "category_frame_selected");
				if (tSubCategory == GameDressSubCategory.skin)
					tAssetManager.AddUICategoryData(new TallenorUIDressSkinCategoryData(tName, tUIData));
				else
					tAssetManager.AddUICategoryData(new TallenorUIDressStyleCategoryData(tName, tUIData, new string[] { tName }));
			}
		}
		// hidden (no panel icon): the spa dresses the stooge's towel through it
		tAssetManager.AddUICategoryData(new TallenorUIDressStyleCategoryData("towel", null, new string[] { "towel" }));

		// Locked packs open when either the Dresses or the Unlock_All bundle id is in the
		// purchased set read at the start of Init; the state is fixed at the moment Init runs.
		bool tDressesPurchased = mPurchasedProducts.Contains(GamePluginManager.ShareManager.StoreProductBundleIdentifier(GameStoreProductId.Dresses))
			|| mPurchasedProducts.Contains(GamePluginManager.ShareManager.StoreProductBundleIdentifier(GameStoreProductId.Unlock_All));
		Dictionary<string, TallenorDressModelPackConfigurationData> tModelPackConfigurations = new Dictionary<string, TallenorDressModelPackConfigurationData>();
		// Each locked pack is marked locked unless it was purchased; the second flag is passed as
		// false.
		foreach (string tModelPack in mLockedModelPacks)
			tModelPackConfigurations.Add(tModelPack, new TallenorDressModelPackConfigurationData(!tDressesPurchased, false));
		tAssetManager.InitConfigurationDatas(tModelPackConfigurations);

		// Hair, dress and stick are the light-effect categories, each given false in the map.
		tAssetManager.InitLightEffectCategoryConfigurationDatas(new Dictionary<string, bool> { { "hair", false }, { "dress", false }, { "stick", false } }, new HashSet<string> { "hair", "dress", "stick" });
		tAssetManager.InitRoleAnimationConfigurationDatas(CharacterDressPoseAnimPlayerData);
	}

	#endregion
}
