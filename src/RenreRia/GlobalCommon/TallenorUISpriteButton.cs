/*
 * A single-sprite NGUI button with two possible pressed looks. If a selected sprite is set,
 * pressing swaps to it. Otherwise pressing enlarges the transform by selectedScaleRatio, which
 * isUsingScale can turn off. Init takes the normal sprite from the target's current name when none
 * is set, then applies the stored pressed state.
 */
using UnityEngine;

namespace RenreRia.GlobalCommon
{
    [AddComponentMenu("RenreRia/Global Common/UI/Sprite Button")]
    public class TallenorUISpriteButton : TallenorUIWidget<TallenorUISpriteButtonData>
    {
        public UISprite target;
        public Vector3 selectedScaleRatio = new Vector3(1.1f, 1.1f, 1.1f);
        public bool isUsingScale = true;//是否执行缩放效果

        private bool mIsPressed = false;
        private Vector3 mScale = Vector3.zero;

        public override bool Pressed
        {
            get
            {
                return mIsPressed;
            }
            set
            {
                mIsPressed = value;
                if(enabled && Target != null)
                {
                    if(UsingScale)
                    {
                        // With isUsingScale off and no selected sprite, pressing changes only the
                        // pressed flag and nothing visible.
                        if (isUsingScale)
                        {
                            // Scales from the first captured scale, so repeated presses do not
                            // compound.
                            transform.localScale = !value ? Scale : Vector3.Scale(Scale, selectedScaleRatio);
                        }
                    }
                    else
                    {
                        Target.spriteName = !value ? contentData.normalSprite : contentData.selectedSprite;
                        if(pixelSnap && !string.IsNullOrEmpty(Target.spriteName))
                        {
                            Target.MakePixelPerfect();
                        }
                    }
                }
            }
        }

        public override int Depth
        {
            get
            {
                if(Target == null)
                {
                    return 0;
                }

                return Target.depth;
            }

            set
            {
                if(Target != null)
                {
                    Target.depth = value;
                }
            }
        }

        protected override void Init()
        {
            base.Init();
            if(contentData == null)
            {
                // Empty default data means there is no selected sprite, so the button falls back
                // to scaling.
                contentData = new TallenorUISpriteButtonData(string.Empty, string.Empty);
            }

            if(string.IsNullOrEmpty(contentData.normalSprite))
            {
                contentData.normalSprite = Target.spriteName;
            }

            Target.spriteName = contentData.normalSprite;
            Pressed = mIsPressed;
        }

        /// <summary>
        /// Scaling is chosen when there is no target or no selected sprite.
        /// </summary>
        protected bool UsingScale
        {
            get
            {
                if(Target == null)
                {
                    return true;
                }

                return string.IsNullOrEmpty(contentData.selectedSprite);
            }
        }

        protected UISprite Target
        {
            get
            {
                if(target == null)
                {
                    // Searches this object first and then its descendants, and keeps the first
                    // UISprite found.
                    target = GetComponentInChildren<UISprite>();
                }

                return target;
            }
        }

        /// <summary>
        /// Captured lazily on first use. A zero vector is treated as not yet captured.
        /// </summary>
        private Vector3 Scale
        {
            get
            {
                if(mScale == Vector3.zero)
                {
                    mScale = transform.localScale;
                }

                return mScale;
            }
        }
    }
}
