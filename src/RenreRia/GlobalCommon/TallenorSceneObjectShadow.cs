/*
 * Keeps a shadow object tracking another transform's horizontal local position while its own
 * height stays fixed. Start records the offset from the followed root, and Update reapplies it
 * each frame but keeps the shadow's current y. IsTiptoe shifts that height by tiptoeHeight.
 */
using UnityEngine;

namespace RenreRia.GlobalCommon
{
    [AddComponentMenu("RenreRia/Global Common/Common/Scene Object Shadow")]
    public class TallenorSceneObjectShadow : MonoBehaviour
    {
        public Transform followingRootTrans = null;

        public float tiptoeHeight = -0.24f;

        private Vector3 mShadowOffsetPos;
        private bool mIsTiptoe = false;

        private void Start()
        {
            // The offset is recorded once from the starting positions. With no followingRootTrans
            // the offset stays zero and Update never moves the shadow.
            if (followingRootTrans != null)
            {
                mShadowOffsetPos = transform.localPosition - followingRootTrans.localPosition;
            }
            transform.localScale = Vector3.one;
        }

        private void Update()
        {
            if (followingRootTrans != null)
            {
                Vector3 newPos = followingRootTrans.localPosition + mShadowOffsetPos;
                if (newPos.y != transform.localPosition.y)
                {
                    newPos.y = transform.localPosition.y;
                }
                transform.localPosition = newPos;
            }
        }

        public bool IsTiptoe
        {
            set
            {
                // Setting the same value again is ignored, so the shift is never applied twice.
                // With -0.24, true lowers y by 0.24 and false raises it back.
                if (mIsTiptoe == value)
                    return;

                mIsTiptoe = value;
                Vector3 shadowPos = transform.localPosition;
                if (mIsTiptoe)
                {
                    shadowPos.y += tiptoeHeight;
                    mShadowOffsetPos.y += tiptoeHeight;
                }
                else
                {
                    shadowPos.y -= tiptoeHeight;
                    mShadowOffsetPos.y -= tiptoeHeight;
                }
                transform.localPosition = shadowPos;
            }
        }
    }
}
