/*
 * Shifts a root transform away from its starting place by an offset measured in viewport units of
 * the camera that renders its layer, on the enabled axes only. The origin's world position and
 * viewport point are captured once, and Update recomputes the position only when the offset
 * changes.
 */
using UnityEngine;
using RenreRia.GlobalCommon;

[AddComponentMenu("Game/Common/Scene Content Auto-Evade")]
public class GameSceneContentAutoEvade : MonoBehaviour {

    public Transform evadedRootTrans;
    public bool evadedHorizontally = false;
    public bool evadedVertically = false;
    public Vector2 evadedOffset = Vector2.zero;

    Vector3 mEvadedRootOriginPos;
    Vector3 mEvadedRootOriginViewportPoint;
    Camera mEvadedRootInCamera;
    Vector2 mLastOffset = Vector2.zero;

	void Start () {
        // Defaults the root to this object; a root set through EvadedRootTrans before Start
        // already has its camera and origin cached.
        if (evadedRootTrans == null) {
            EvadedRootTrans = transform;
        } else if (mEvadedRootInCamera == null) {
            EvadedRootTrans = evadedRootTrans;
        }
	}
    
    public Transform EvadedRootTrans {
        set {
            evadedRootTrans = value;
            if (evadedRootTrans != null) {
                mEvadedRootOriginPos = evadedRootTrans.position;
                mEvadedRootInCamera = NGUITools.FindCameraForLayer(evadedRootTrans.gameObject.layer);
                mEvadedRootOriginViewportPoint = mEvadedRootInCamera.WorldToViewportPoint(mEvadedRootOriginPos);
            }
        }
    }

    void Update () {
        if (evadedRootTrans == null) {
            return;
        }

        if (evadedOffset == mLastOffset) {
            return;
        }

        // Example: an offset of (0.1, 0) moves the origin point a tenth of the viewport width to
        // the right, at the origin's depth.
        Vector3 lNewOriginViewportPoint = mEvadedRootOriginViewportPoint + (Vector3)evadedOffset;
        Vector3 lNewPos = TallenorGlobalDefs.GetWorldPosFromViewport(mEvadedRootInCamera, lNewOriginViewportPoint, mEvadedRootOriginPos.z);
        if (evadedHorizontally) {
            // A zero offset restores the exact recorded coordinate rather than one rebuilt from
            // the viewport.
            if (evadedOffset.x == 0f) {
                lNewPos.x = mEvadedRootOriginPos.x;
            }

        } else {
            lNewPos.x = evadedRootTrans.position.x;
        }

        if (evadedVertically) {
            if (evadedOffset.y == 0f) {
                lNewPos.y = mEvadedRootOriginPos.y;
            }
        } else {
            lNewPos.y = evadedRootTrans.position.y;
        }
        evadedRootTrans.position = lNewPos;

        mLastOffset = evadedOffset;
    }
}
