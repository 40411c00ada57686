/*
 * A sprite button with a string ID that can be locked. Locking tints the content sprite gray,
 * shows an optional lock sprite and refuses any press.
 */
using UnityEngine;

namespace RenreRia.GlobalCommon
{
    [AddComponentMenu("RenreRia/Global Common/UI/Sprite Button [Lock](String ID)")]
    public class TallenorUILockSpriteButtonWithStringID : TallenorUISpriteButtonWithStringID
    {
        public UISprite lockSprite;
        private bool mIsLocked = false;

        public bool IsLocked
        {
            get
            {
                return mIsLocked;
            }

            set
            {
                mIsLocked = value;

                Target.color = !mIsLocked ? Color.white : Color.gray;
                if (LockSprite != null)
                {
                    LockSprite.enabled = mIsLocked;
                }
            }
        }

        /// <summary>
        /// Falls back to the first direct child that has a UISprite on itself or below it. Children
        /// without one are skipped.
        /// </summary>
        private UISprite LockSprite
        {
            get
            {
                if (lockSprite == null)
                {
                    foreach(Transform t in transform)
                    {
                        lockSprite = t.GetComponentInChildren<UISprite>();
                        if(lockSprite != null)
                        {
                            break;
                        }
                    }
                }

                return lockSprite;
            }
        }

        public override bool Pressed
        {
            get
            {
                return base.Pressed;
            }
            set
            {
                // Only pressing is blocked while locked. Releasing still goes through, so a button
                // locked mid-press can return to normal.
                if (IsLocked && value == true)
                {
                    return;
                }

                base.Pressed = value;
            }
        }
    }
}
