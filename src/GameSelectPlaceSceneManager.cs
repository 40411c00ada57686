/*
 * Scene manager for picking one of two dance places. InitUI finds the four place and highlight
 * textures by object name, hides both highlights, and routes press and click on the places plus
 * every ID sprite button to handlers. Pressing a place enlarges it, pauses its tweener and shows
 * its highlight; the first allowed click switches to that place's dance scene. A back event the
 * base does not consume returns to the map.
 */
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using UnityEngine;

[AddComponentMenu("Game/Global/Scene Manager - Prince")]
public class GameSelectPlaceSceneManager : GameSceneManagerBase
{
    private GameObject mDancePlace1;
    private GameObject mDancePlace1Select;
    private GameObject mDancePlace2;
    private GameObject mDancePlace2Select;
    
    protected override void Init()
    {
        base.Init();
  
    }
    
    protected override void InitSceneElementTypes()
    {
        base.InitSceneElementTypes();
        // Adds UI and Content to the element types this scene owns.
        mOwnedSceneElementTypes |= TallenorSceneManagerBase.SceneElementType.UI | TallenorSceneManagerBase.SceneElementType.Content;
    }

    protected override void InitContent()
    {
        base.InitContent();

        // Sound
        mGameMainController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.Dance_Select), true);
    }

    protected override void CleanContent()
    {
        base.CleanContent();
    }
    
    // ========== UI. ==============

    protected override void InitUI()
    {
        base.InitUI();
        // Each lookup needs an active object with exactly this name in the scene; a missing one
        // throws when dereferenced.
        mDancePlace1 = GameObject.Find("Texture - Dance1").gameObject;
        mDancePlace2 = GameObject.Find("Texture - Dance2").gameObject;
        mDancePlace1Select = GameObject.Find("Texture - Dance1Select").gameObject;
        mDancePlace2Select = GameObject.Find("Texture - Dance2Select").gameObject;

        mDancePlace1Select.SetActive(false);
        mDancePlace2Select.SetActive(false);

        UIEventListener.Get(mDancePlace1).onPress = OnDancePlacePress;
        UIEventListener.Get(mDancePlace2).onPress = OnDancePlacePress;

        UIEventListener.Get(mDancePlace1).onClick = OnDancePlaceClick;
        UIEventListener.Get(mDancePlace2).onClick = OnDancePlaceClick;
        
        GameUISpriteIDButton[] tempSpriteButtons;
        // Every ID sprite button under the UI root feeds the base class's shared click and press
        // handling.
        tempSpriteButtons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
        foreach (GameUISpriteIDButton tempButton in tempSpriteButtons)
        {
            tempButton.onWidgetClicked += OnSpriteButtonClicked;
            tempButton.onWidgetPressed += OnSpriteButtonPressed;
        }
    }

    protected override void CleanUI()
    {
        base.CleanUI();
    }

    /// <summary>
    /// Both highlights are hidden first, then the one that is a child of the pressed place is shown
    /// only while pressed; the tweener is paused during the press and resumes on release.
    /// </summary>
    private void OnDancePlacePress(GameObject go, bool isPressed)
    {
        if (isPressed)
        {
            go.transform.localScale = Vector3.one * 1.1f;
        }


        mDancePlace1Select.SetActive(false);
        mDancePlace2Select.SetActive(false);
        if (NGUITools.IsChild(go.transform, mDancePlace1Select.transform))
        {
            mDancePlace1Select.SetActive(isPressed);
        }
        else if (NGUITools.IsChild(go.transform, mDancePlace2Select.transform))
        {
            mDancePlace2Select.SetActive(isPressed);
        }
        go.GetComponent<UITweener>().enabled = !isPressed;
    }

    /// <summary>
    /// Set on the first allowed click and never cleared in this class, so later clicks cannot start
    /// a second scene switch.
    /// </summary>
    private bool mHasSelectPlace = false;
    private void OnDancePlaceClick(GameObject go)
    {
        if (!AllowUITouch)
            return;
   
        if (mHasSelectPlace)
        {
            return;
        }
        mHasSelectPlace = true;
        
        // The place that holds the first highlight leads to Dance_02, and the one that holds the
        // second leads to Dance.
        if (NGUITools.IsChild(go.transform, mDancePlace1Select.transform))
        {
            EnterGameScene(GameSceneId.Dance_02);
        }
        else if (NGUITools.IsChild(go.transform, mDancePlace2Select.transform))
        {
            EnterGameScene(GameSceneId.Dance);
        }
    }
    
    /// <summary>
    /// When the base does not consume the event, back always switches to the map and reports it as
    /// handled.
    /// </summary>
    public override bool ProcessBackEvent()
    {
        if (base.ProcessBackEvent())
        {
            return true;
        }

        GameMainController.SharedController.WillSwitchNextScene(GameSceneId.Map);
        PlayEnd();
        return true;
    }


    // ========== Touch. ===========

    protected override bool AllowUITouch { get { return base.AllowUITouch;}}
 
    /// <summary>
    /// Always, change this method in sub-class InitSceneGestureTypes.
    /// </summary>
    protected override void InitSceneGestureTypes()
    {
        base.InitSceneGestureTypes();

        // Tap and Drag are added to the valid gesture types.
        mValidGestureTypes |= TallenorGestureType.Tap | TallenorGestureType.Drag;
    }

    protected override bool AllowSceneTouch { get { return base.AllowSceneTouch;}}


    protected override bool ProcessSceneTapAfterBase(TapGesture pTapGesture)
    {
        if (base.ProcessSceneTapAfterBase(pTapGesture))
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Every drag is reported as handled, whatever the base returns.
    /// </summary>
    protected override bool ProcessSceneDragAfterBase(DragGesture pDragGesture)
    {
        if (base.ProcessSceneDragAfterBase(pDragGesture))
        {
            return true;
        }

        return true;
    }
}
