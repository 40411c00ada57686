/// <summary>
/// Shared enumerations for scenes, buttons, background music, tutorials, face choices, dress
/// categories and store products, used across the game's controllers and data.
/// </summary>
public enum GameSceneId
{
	/// <summary>
	/// Non is 0, the default of an unset scene id; the other values follow in declaration order.
	/// </summary>
	Non = 0,
	Main,
	Map,
	Role,
	SelectPlace,
	Dress,
	Dress_02,
	MakeUp,
	MakeUp_02,
	Spa,
	Photo,
	Photo_02,
	Dance,
	Dance_02,
	Store,
}

public enum GameSceneNames
{
	None,
	DressUp,
	MakeUp,
	SPA,
}

/// <summary>
/// Values are implicit and numbered in order, so inserting a member renumbers every later one,
/// including stored or serialized ids.
/// </summary>
public enum GameButtonId
{
	Common_Back,
	Common_Effect,
	Common_Home,
	Common_Map,
	Common_Music,
	Common_Next,
	Common_Shoot,
	Common_Store,

	Main_Start,
	Main_Contest,
	Main_Facebook,
	Main_ForParents,
	Main_MoreGame,
	Main_TermsOfUse,

	Map_Dressup,
	Map_Makeup,
	Map_Photo,
	Map_Prince,
	Map_Role,
	Map_SPA,
	Map_Store,

	Role_Plastic,
	Role_Reset,

	Photo_CameraSwitch,
	Photo_Effect,
	Photo_ImageAlbum,
	Photo_ImageNext,
	Photo_ImagePrev,
	Photo_ModeSwitch,

	Share_Btn,
	Share_Closed,
	Share_Contest,
	Share_Facebook,
	Share_Mail,
	Share_PhotoAlbum,
	Share_SinaWeibo,

	Store_Close,
	Store_GodMode,
	Store_Mini_BuySucceed,
	Store_Preview_Buy,
	Store_Restore,
	Store_Shop,

	Dance_Beginner,
	Dance_Continue,
	Dance_Map,
	Dance_Master,
	Dance_Pause,
	Dance_Photo,
	Dance_Start,
	Dance_TryAgain,
	Dance_Tutorial_Close,

	Invitation_Go,
	Invitation_Later,

	Gutaus_Close,
	Gutaus_FeedBack,
	Gutaus_GoGutaus,
	Gutaus_Point,
	FeedBack_Close,

	Tutorial_Colse,
	Tutorial_GoDance,
	Tutorial_GoFace,

	perfume_1,
}

public enum GameBgMusicType
{
	MapAndHome,
	Spa,
	DressUpScene,
	MakeUpScene,
	PhotoAndStoreScene,
	Dance_Select,
	Dance_Music,
	Dance_Entrance,
	Dance_Finished,
}

public enum GameTutorialType
{
	Tutorial_1,
	Tutorial_2,
}

/// <summary>
/// Saved as GameData.SelectedFaceType and matched against each SelectFaceButton's
/// gameSelectFaceType to mark the chosen button.
/// </summary>
public enum GameSelectFaceType
{
	Face1,
	Face2,
	Face3,
	Face4,
}

public enum GameDressMainCategory
{
	Dressup,
	Makeup,
	Spa,
}

// the lower-case name of a value is its dress category name (GameData.GetCategoryName)
public enum GameDressSubCategory
{
	Hair,
	Dress,
	Suit,
	Stick,

	skin,
	eyeliner,
	eyeshadow,
	cheek,
	lipstick,
	lip_gloss,
	painting,
	eyelash,
	eyecolor,

	cleanser,
	corneum,
	mask,
	steam,
	pimple,
	pouch,
	concealer,
	perfume,
}

/// <summary>
/// StoreProductBundleIdentifier lower-cases the name behind a prefix, so renaming a value changes
/// its store id; RemoveAds becomes spasalon.removeads.
/// </summary>
public enum GameStoreProductId
{
	Unlock_All,
	Dresses,
	RemoveAds,
	SceneLimitation_Spa,
	SceneLimitation_Photo,
	SceneLimitation_Dance,
}
