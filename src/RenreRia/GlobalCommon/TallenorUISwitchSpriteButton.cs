/*
 * A two-state NGUI toggle button with separate normal and selected sprites for on and off. IsOn
 * swaps the base sprite for the new state and then re-applies Pressed, so the pressed look is
 * redrawn with the new state's sprites or scale. Pressed on its own picks between the normal and
 * selected sprites of the current state. Init seeds the on-normal sprite from the target, then
 * applies Pressed and IsOn in that order.
 */
using UnityEngine;

namespace RenreRia.GlobalCommon
{
    [AddComponentMenu("RenreRia/Global Common/UI/Sprite Button - Switch")]
    public class TallenorUISwitchSpriteButton : TallenorUIWidget<TallenorUISwitchSpriteButtonData>
    {
        public UISprite target;
        public Vector3 selectedScaleRatio = new Vector3(1.1f, 1.1f, 1.1f);
        public bool isOn = false;

        private bool mIsPressed = false;
        private Vector3 mScale = Vector3.zero;

        public virtual bool IsOn
        {
            get
            {
                return isOn;
            }
            set
            {
                // Saved so the pressed state survives the switch and is redrawn with the new
                // state's sprites at the end.
                var prevState = Pressed;
                isOn = value;

                if(enabled && Target != null)
                {
                    if (isOn)
                    {
                        // Only a null name is skipped; an empty string is still applied as the
                        // sprite name.
                        if (contentData.normalSprite != null)
                        {
                            Target.spriteName = contentData.normalSprite;
                            if (pixelSnap && !string.IsNullOrEmpty(Target.spriteName))
                            {
                                Target.MakePixelPerfect();
                            }
                        }
                    }
                    else
                    {
                        if (contentData.offNormalSprite != null)
                        {
                            Target.spriteName = contentData.offNormalSprite;
                            if (pixelSnap && !string.IsNullOrEmpty(Target.spriteName))
                            {
                                Target.MakePixelPerfect();
                            }
                        }
                    }
                }

                // When the new state has a selected sprite, this overwrites the normal sprite just
                // set. For example, a button that is pressed while switching on shows
                // selectedSprite rather than normalSprite.
                Pressed = prevState;
            }
        }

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
                        transform.localScale = !mIsPressed ? Scale : Vector3.Scale(Scale, selectedScaleRatio);
                    }
                    else
                    {
                        if (isOn)
                        {
                            Target.spriteName = !mIsPressed ? contentData.normalSprite : contentData.selectedSprite;
                        }
                        else
                        {
                            Target.spriteName = !mIsPressed ? contentData.offNormalSprite : contentData.offSelectedSprite;
                        }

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
                // All-empty defaults leave both states without selected sprites, so presses scale
                // in either state.
                contentData = new TallenorUISwitchSpriteButtonData(string.Empty, string.Empty, string.Empty, string.Empty);
            }

            if(string.IsNullOrEmpty(contentData.normalSprite))
            {
                contentData.normalSprite = Target.spriteName;
            }

            Target.spriteName = contentData.normalSprite;
            Pressed = mIsPressed;
            // Must come after Pressed, so the on or off sprite is set first and the pressed look
            // is then re-applied for that state.
            IsOn = isOn;
        }

        /// <summary>
        /// Decided separately for each state. For example, with selectedSprite set but
        /// offSelectedSprite empty, presses swap sprites while on and scale while off.
        /// </summary>
        protected bool UsingScale
        {
            get
            {
                if (Target == null)
                {
                    return true;
                }

                return !isOn ? string.IsNullOrEmpty(contentData.offSelectedSprite) : string.IsNullOrEmpty(contentData.selectedSprite);
            }
        }

        protected UISprite Target
        {
            get
            {
                if(target == null)
                {
                    target = GetComponentInChildren<UISprite>();
                }

                return target;
            }
        }

        /// <summary>
        /// The local scale from the first read, where zero means not yet captured.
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
