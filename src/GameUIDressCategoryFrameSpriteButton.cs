/*
 * Displays one dress-category entry as a frame sprite button. It copies its content and frame
 * sprite names from the category's UI item data, and exposes the button's pressed state as the
 * category's selection state.
 */
using UnityEngine;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;

[AddComponentMenu("Game/UI/Dress Item - (Button) Category")]
public class GameUIDressCategoryFrameSpriteButton : TallenorUIFrameSpriteButton, ITallenorUIDressCategoryWidget
{
    TallenorUIDressCategoryData mUICategoryData;
    #region Unity Functions

    #endregion

    #region GameButtonSprite Functions
    public UIAtlas ItemUiAtlas
    {
        get
        {
            // Falls back to the frame sprite's atlas when the content sprite has none.
            return target.atlas ?? frameTarget.atlas;
        }
        set
        {
            // Each sprite is assigned only when its atlas actually differs, avoiding redundant
            // atlas changes.
            if (target.atlas != value)
            {
                target.atlas = value;
            }
            if (frameTarget.atlas != value)
            {
                frameTarget.atlas = value;
            }
        }
    }

    public TallenorUIDressCategoryData ItemData
    {
        get
        {
            return mUICategoryData;
        }
        set
        {
            mUICategoryData = value;
            // UIItemData must be a TallenorUIFrameSpriteButtonData, or this cast throws. The frame
            // starts in its normal sprite; the selected frame sprite is only stored.
            TallenorUIFrameSpriteButtonData itemData = (TallenorUIFrameSpriteButtonData)mUICategoryData.UIItemData;
            contentData.sprite = itemData.sprite;
            contentData.frameNormalSprite = itemData.frameNormalSprite;
            contentData.frameSelectedSprite = itemData.frameSelectedSprite;

            target.spriteName = contentData.sprite;
            frameTarget.spriteName = contentData.frameNormalSprite;

            if (pixelSnap)
            {
                target.MakePixelPerfect();
                frameTarget.MakePixelPerfect();
            }
        }
    }
    #endregion

    #region ITallenorUIDressCategoryWidget Functions
    /// <summary>
    /// Selection reuses the button's pressed visual state instead of keeping a separate flag.
    /// </summary>
    public bool Selected
    {
        get
        {
            return Pressed;
        }
        set
        {
            Pressed = value;
        }
    }
    #endregion
}
