/*
 * Full-screen mask backed by an NGUI UITexture. It forwards clicks to onMaskClicked, exposes the
 * texture colour and the collider state, and fades its alpha toward a target colour over a
 * duration shaped by fadeCurve. It also runs in edit mode, so these properties work in the editor.
 */
using System;
using UnityEngine;
using System.Collections;

namespace RenreRia.GlobalCommon
{
    [AddComponentMenu("RenreRia/Global Common/UI/Screen Mask")]
    [ExecuteInEditMode]
    public class TallenorUIScreenMask : MonoBehaviour
    {
        public Action onMaskClicked = null;
        public AnimationCurve fadeCurve;
        private UITexture mMaskUiTexture = null;

        private void OnClick()
        {
            if (onMaskClicked != null)
            {
                onMaskClicked();
            }
        }

        public Color MaskColor
        {
            get
            {
                return MaskUiTexture.color;
            }

            set
            {
                MaskUiTexture.color = value;
            }
        }

        public bool ColliderEnabled
        {
            get
            {
                return GetComponent<Collider>() != null && GetComponent<Collider>().enabled;
            }

            set
            {
                if (GetComponent<Collider>() != null)
                {
                    GetComponent<Collider>().enabled = value;
                }
            }
        }

        /// <summary>
        /// The target RGB is applied at once and only alpha is animated, from the current alpha to
        /// pToColor.a. The curve is mapped so that Evaluate(0) gives the start alpha and the last
        /// key's value gives the end alpha. Example: with a linear 0-to-1 curve, start alpha 0 and
        /// end alpha 0.8, the halfway point gives 0.8 - (1 - 0.5) / 1 * 0.8 = 0.4.
        /// </summary>
        public IEnumerator FadeMask(Color pToColor, float pDuration)
        {
            var endAlpha = pToColor.a;

            var targetColor = pToColor;
            targetColor.a = MaskColor.a;

            var endTime = fadeCurve.keys[fadeCurve.keys.Length - 1].time;
            var endValue = fadeCurve.Evaluate(endTime);
            var startValue = endValue - fadeCurve.Evaluate(0);

            var deltaAlpha = endAlpha - targetColor.a;

            // 渐变
            var currTime = 0.0f;
            while (currTime < pDuration)
            {
                currTime += RealTime.deltaTime;
                var currValue = fadeCurve.Evaluate(currTime / pDuration * endTime);
                targetColor.a = endAlpha - (endValue - currValue) / startValue * deltaAlpha;
                MaskColor = targetColor;

                yield return new WaitForEndOfFrame();
            }

            // The last frame can overshoot pDuration, so alpha is set exactly to the target
            // afterwards.
            targetColor.a = endAlpha;
            MaskColor = targetColor;
        }

        private UITexture MaskUiTexture
        {
            get
            {
                if (mMaskUiTexture == null)
                {
                    mMaskUiTexture = GetComponent<UITexture>();
                }

                return mMaskUiTexture;
            }
        }
    }
}
