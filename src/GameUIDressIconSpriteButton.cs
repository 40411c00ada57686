/*
 * Displays one dress item icon with overlay sprites for selected, unselected, locked, free-by-ad
 * and new states. Each state is kept in a field and pushed to its overlay when set. Init can find
 * overlays that were not assigned by their child names, then reapplies the stored states so the
 * visuals match. Assigning ItemData acquires the icon's atlas from the linked pack and creates a
 * back-link from the item to this widget. Replacing it releases both.
 */
using UnityEngine;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;

public class GameUIDressIconSpriteButton : TallenorUISpriteButton, ITallenorUIDressIconWidget
{
    public UISprite selectTarget;
    public UISprite unselectTarget;
    bool mIsSelected;
    public UISprite lockTarget;
    public UISprite getFreeTarget;
    bool mIsLocked;
    public UISprite newTarget;
    bool mIsNew;
    TallenorDressIconCategoryItemData mItemData;
    /// <summary>
    /// Set only by UpdateLockFlag: true when the item is locked and a rewarded ad is ready to
    /// unlock it.
    /// </summary>
    bool mShowGetFree;
    #region Common Functions

    public bool Locked
    {
        get
        {
            return mIsLocked;
        }
        set
        {
            mIsLocked = value;
            UpdateLockFlag();
        }
    }
    public bool IsNew
    {
        get
        {
            return mIsNew;
        }
        set
        {
            mIsNew = value;
            if (newTarget != null)
            {
                newTarget.gameObject.SetActive(value);
            }
        }
    }
    public bool IsGetFreeShowed
    {
        get
        {
            return mShowGetFree;
        }
    }
    /// <summary>
    /// Keeps the overlays layered around the icon: the selection frames sit one below it, lock and
    /// get-free two above, and the new badge three above. For example, depth 10 gives 9, 12 and 13.
    /// </summary>
    public override int Depth
    {
        get
        {
            return base.Depth;
        }

        set
        {
            base.Depth = value;

            if (selectTarget != null)
            {
                selectTarget.depth = value - 1;
            }
            if (unselectTarget != null)
            {
                unselectTarget.depth = value - 1;
            }
            if (lockTarget != null)
            {
                lockTarget.depth = value + 2;
            }
            if (getFreeTarget != null)
            {
                getFreeTarget.depth = value + 2;
            }
            if (newTarget != null)
            {
                newTarget.depth = value + 3;
            }
        }
    }

    /// <summary>
    /// For a locked item, shows the get-free badge instead of the lock while an ad is ready, and
    /// the lock otherwise; an unlocked item shows neither. Ad readiness is only checked here, so
    /// the badge updates only when this is called.
    /// </summary>
    public void UpdateLockFlag()
    {
        if (mIsLocked)
        {
            mShowGetFree = TallenorAdRewardController.SharedController.IsAdReady();
            if (mShowGetFree)
            {
                if (lockTarget != null)
                {
                    lockTarget.gameObject.SetActive(false);
                }
                if (getFreeTarget != null)
                {
                    getFreeTarget.gameObject.SetActive(true);
                }
            }
            else
            {
                if (lockTarget != null)
                {
                    lockTarget.gameObject.SetActive(true);
                }
                if (getFreeTarget != null)
                {
                    getFreeTarget.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            mShowGetFree = false;
            if (lockTarget != null)
            {
                lockTarget.gameObject.SetActive(false);
            }
            if (getFreeTarget != null)
            {
                getFreeTarget.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Auto-discovery covers inactive children too, since these overlays are often hidden. The
    /// if-else chain assigns each sprite to at most one slot, checked in this order: select,
    /// default, lock, new, getfree. The icon sprite itself is skipped.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        if (selectTarget == null || unselectTarget == null || lockTarget == null || newTarget == null || getFreeTarget == null)
        {
            UISprite[] sprites = GetComponentsInChildren<UISprite>(true);
            foreach (UISprite item in sprites)
            {
                if (item == target)
                {
                    continue;
                }
                string itemName = item.name.ToLower();
                if (selectTarget == null && itemName.Contains("select"))
                {
                    selectTarget = item;
                }
                else if (unselectTarget == null && itemName.Contains("default"))
                {
                    unselectTarget = item;
                }
                else if (lockTarget == null && itemName.Contains("lock"))
                {
                    lockTarget = item;
                }
                else if (newTarget == null && itemName.Contains("new"))
                {
                    newTarget = item;
                }
				else if (getFreeTarget == null && itemName.Contains("getfree"))
				{
					getFreeTarget = item;
				}
            }
        }
        // Re-running the setters applies any state set before the overlays were found.
        Selected = mIsSelected;
        Locked = mIsLocked;
        IsNew = mIsNew;
    }
    #endregion

    #region ITallenorUIDressIconWidget Implement
    /// <summary>
    /// Each UseUiAtlas on a new item is paired with an UnuseUiAtlas for the same atlas name when
    /// the item is replaced or cleared. The old item's link back to this widget is also cleared, so
    /// it no longer points here.
    /// </summary>
    public TallenorDressIconCategoryItemData ItemData
    {
        get
        {
            return mItemData;
        }
        set
        {
            if (mItemData != null)
            {
                if (mItemData.linkedIconPackBundleData != null)
                {
                    mItemData.linkedIconPackBundleData.UnuseUiAtlas(mItemData.itemInfo.iconInUiAtlas);
                }
                target.atlas = null;
                target.spriteName = null;
                mItemData.linkedUiIconItem = null;
            }
            mItemData = value;
            if (mItemData != null)
            {
                if (mItemData.linkedIconPackBundleData != null)
                {
                    target.atlas = mItemData.linkedIconPackBundleData.UseUiAtlas(mItemData.itemInfo.iconInUiAtlas);
                }
                target.spriteName = mItemData.itemInfo.icon;
                target.MakePixelPerfect();
                mItemData.linkedUiIconItem = this;
            }
        }
    }

    /// <summary>
    /// The selected and unselected overlays are always toggled opposite to each other.
    /// </summary>
    public bool Selected
    {
        get
        {
            return mIsSelected;
        }
        set
        {
            mIsSelected = value;
            if (selectTarget != null)
            {
                selectTarget.gameObject.SetActive(value);
            }
            if (unselectTarget != null)
            {
                unselectTarget.gameObject.SetActive(!value);
            }
        }
    }
    #endregion
}
