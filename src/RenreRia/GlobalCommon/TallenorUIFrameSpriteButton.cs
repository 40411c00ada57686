/*
 * An NGUI button made of a frame sprite and a content sprite drawn one depth above it. Init fills
 * in default data from the sprites' current names. After that, pressing either enlarges the whole
 * transform by selectedScaleRatio or swaps the frame to its selected sprite, depending on whether
 * a selected frame sprite is set. Target and FrameTarget are found lazily in the hierarchy the
 * first time either one is read.
 */
using System;
using UnityEngine;

namespace RenreRia.GlobalCommon
{
    [AddComponentMenu("RenreRia/Global Common/UI/Sprite Button - Frame")]
    public class TallenorUIFrameSpriteButton : TallenorUIWidget<TallenorUIFrameSpriteButtonData>
    {
        public UISprite target;
        public UISprite frameTarget;
        public Vector3 selectedScaleRatio = new Vector3(1.1f, 1.1f, 1.1f);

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
                if(enabled && FrameTarget != null)
                {
                    if(UsingScale)
                    {
                        // Scale is the first-seen local scale, so repeated presses multiply from
                        // the original instead of compounding. For example, 1 becomes 1.1 and then
                        // returns to 1.
                        transform.localScale = !value ? Scale : Vector3.Scale(Scale, selectedScaleRatio);
                    }
                    else
                    {
                        FrameTarget.spriteName = !value ? contentData.frameNormalSprite : contentData.frameSelectedSprite;
                        if(pixelSnap && !string.IsNullOrEmpty(FrameTarget.spriteName))
                        {
                            FrameTarget.MakePixelPerfect();
                        }
                    }
                }
            }
        }

        public override int Depth
        {
            get
            {
                if(FrameTarget == null)
                {
                    return 0;
                }

                return FrameTarget.depth;
            }

            // Content depth is tied to frame depth plus one, so the content always draws over the
            // frame. If there is no frame, nothing changes.
            set
            {
                if(FrameTarget != null)
                {
                    FrameTarget.depth = value;
                    if(Target != null)
                    {
                        Target.depth = value + 1;
                    }
                }
            }
        }

        protected override void Init()
        {
            base.Init();
            if(contentData == null)
            {
                // The default data has no selected frame sprite, so UsingScale is true and
                // pressing scales instead of swapping sprites. FrameTarget must resolve to a
                // sprite at this point.
                contentData = new TallenorUIFrameSpriteButtonData(Target == null ? string.Empty : Target.spriteName, FrameTarget.spriteName, string.Empty);
            }

            FrameTarget.spriteName = contentData.frameNormalSprite;
            // Re-applies the stored pressed state so the first visual matches mIsPressed.
            Pressed = mIsPressed;
        }

        /// <summary>
        /// Scaling is used when there is no content sprite, or no selected frame sprite to swap to.
        /// </summary>
        protected bool UsingScale
        {
            get
            {
                if (Target == null)
                {
                    return true;
                }

                return string.IsNullOrEmpty(contentData.frameSelectedSprite);
            }
        }

        protected UISprite Target
        {
            get
            {
                if(target == null)
                {
                    InitTarget();
                }

                return target;
            }
        }

        protected UISprite FrameTarget
        {
            get
            {
                if (frameTarget == null)
                {
                    InitTarget();
                }

                return frameTarget;
            }
        }

        /// <summary>
        /// Frame priority: a UISprite on this object itself, otherwise the first sprite in the
        /// hierarchy whose name contains "frame" in any letter case. Target becomes the first other
        /// sprite found. GetComponentsInChildren also returns this object's own sprite, and the
        /// sprite != frameTarget check keeps it out of target.
        /// </summary>
        private void InitTarget()
        {
            if (target != null && frameTarget != null)
            {
                return;
            }

            // 如果Frame被绑定到当前脚本或者未找到，则查找子节点对象并匹配到正确对象
            var component = GetComponent<UISprite>();
            if (frameTarget == null && component != null)
            {
                frameTarget = component;
            }

            var sprites = GetComponentsInChildren<UISprite>();
            foreach (var sprite in sprites)
            {
                if (frameTarget == null && sprite.name.ToLower().Contains("frame"))
                {
                    frameTarget = sprite;
                    continue;
                }

                if (target == null && sprite != frameTarget)
                {
                    target = sprite;
                }
            }
        }

        /// <summary>
        /// Captures the local scale on first read. A zero vector means not yet captured, so a scale
        /// that really is zero is re-read every time.
        /// </summary>
        private Vector3 Scale
        {
            get
            {
                if (mScale == Vector3.zero)
                {
                    mScale = transform.localScale;
                }

                return mScale;
            }
        }
    }
}
