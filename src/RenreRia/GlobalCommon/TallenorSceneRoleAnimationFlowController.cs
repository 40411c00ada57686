/*
 * Plays a sequence of clips in which several roles run Animation clips while a camera rides
 * follower objects moved by iTween or by coroutines. AnimFlowPlay stores the inputs and starts
 * clip 0. Each clip plays randomly chosen animation sets in turn, moving a hidden focus follower
 * once per set, and moves every camera follower over the summed time while facing that focus
 * follower. When the focus follower finishes its last set, OnAnimFlowFocusFollowCompleted restores
 * the camera and advances to the next clip. Past the last clip it destroys the followers and fires
 * the end callback.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace RenreRia.GlobalCommon
{
    /// <summary>
    /// RenreRia.Global Common.Scene Role Animation-Flow Controller
    /// </summary>
    [AddComponentMenu("RenreRia/Global Common/Common/Scene Role Animation-Flow Controller")]
    public class TallenorSceneRoleAnimationFlowController : MonoBehaviour
    {
        private TallenorAnimationFlowRole[] mAnimFlowRoles = null;
        private Camera mCamera = null;

        private TallenorSceneRoleAnimFlowClipInfo[] mAnimFlowClipInfoSequences = null;
        private bool mEasingOnStart = false;
        private bool mEasingOnEnd = false;
        private Action mOnEndAction = null;
        private Action<bool> mOnClipChangedAction = null;

        /// <summary>
        /// The camera's parent when play began. The camera is put back under it whenever a clip
        /// completes, because each clip reparents it onto a follower.
        /// </summary>
        private Transform mCameraOriginParent;

        /// <summary>
        /// Coroutines check this each frame and exit when it is false. Pause and stop only act
        /// while it is true.
        /// </summary>
        private bool mAnimFlowIsRunning = false;
        private bool mAnimFlowIsPaused = false;
        /// <summary>
        /// Starts at -1 so the first increment in AnimFlowPlayNextClip selects clip 0. AnimFlowStop
        /// sets it to the sequence length so the next increment ends the flow.
        /// </summary>
        private int mCurrAnimFlowClipIndex = 0;

        private GameObject mFocusFollower = null;
        private List<GameObject> mCameraFollowers = null;
        private int mCurrVisibleCameraIndex = 0;

        /// <summary>
        /// Names of the set now playing, indexed like mAnimFlowRoles, where an empty entry means
        /// that role plays nothing. AnimFlowPause uses it to find the states to freeze.
        /// </summary>
        private string[] mCurrRoleAnimNames = null;

        /// <summary>
        /// If a flow is running, stopping it here also destroys the followers and fires the end
        /// callback.
        /// </summary>
        private void OnDestroy()
        {
            AnimFlowStop();
        }

        /// <summary>
        /// Resets all state, creates the hidden focus follower and an empty camera follower list,
        /// then starts clip 0 immediately. pCamera must be non-null because its parent is read.
        /// </summary>
        public void AnimFlowPlay(TallenorAnimationFlowRole[] pRoles, Camera pCamera,
            TallenorSceneRoleAnimFlowClipInfo[] pAnimFlowClipInfoSequences, bool pEasingOnStart,
            bool pEasingOnEnd, Action pOnEndAction, Action<bool> pOnClipChangedAction)
        {
            mAnimFlowRoles = pRoles;
            mCamera = pCamera;
            mCameraOriginParent = mCamera.transform.parent;

            mAnimFlowClipInfoSequences = pAnimFlowClipInfoSequences;
            mEasingOnStart = pEasingOnStart;
            mEasingOnEnd = pEasingOnEnd;
            mOnEndAction = pOnEndAction;
            mOnClipChangedAction = pOnClipChangedAction;

            mAnimFlowIsRunning = false;
            mAnimFlowIsPaused = false;
            mCurrAnimFlowClipIndex = -1;

            mFocusFollower = new GameObject("anim_flow_focus_follower");
            mFocusFollower.SetActive(false);
            mCameraFollowers = new List<GameObject>();
            mCurrVisibleCameraIndex = -1;

            mCurrRoleAnimNames = null;

            AnimFlowPlayNextClip();
        }

        /// <summary>
        /// Halts role animations and the focus tween, then sets the clip index to the sequence
        /// length so the completion handler's advance reaches the cleanup branch. With 3 clips the
        /// index becomes 3, is incremented to 4, and the end callback fires. mAnimFlowIsRunning
        /// stays false, so pending coroutines exit on their next frame.
        /// </summary>
        public void AnimFlowStop()
        {
            if (!mAnimFlowIsRunning)
            {
                return;
            }

            foreach (TallenorAnimationFlowRole tRole in mAnimFlowRoles)
            {
                if (tRole.RoleObject != null)
                {
                    tRole.RoleAnimation.Stop();
                }
            }

            if (mFocusFollower != null)
            {
                iTween.Stop(mFocusFollower);
            }

            mCurrAnimFlowClipIndex = mAnimFlowClipInfoSequences.Length;
            OnAnimFlowFocusFollowCompleted();
        }

        /// <summary>
        /// Sets animation state speeds to 0 or 1 and pauses or resumes the iTween tweens on every
        /// follower. Role-following coroutines read mAnimFlowIsPaused instead. Calls that don't
        /// change the state are ignored, so they never stack.
        /// </summary>
        public void AnimFlowPause(bool pIsPaused)
        {
            if (!mAnimFlowIsRunning || mAnimFlowIsPaused == pIsPaused)
            {
                return;
            }

            mAnimFlowIsPaused = pIsPaused;
            float tSpeed = mAnimFlowIsPaused ? 0 : 1;
            for (int i = 0; i < mAnimFlowRoles.Length; i++)
            {
                Animation tAnim = mAnimFlowRoles[i].RoleAnimation;
                if (tAnim.isPlaying && i < mCurrRoleAnimNames.Length && !string.IsNullOrEmpty(mCurrRoleAnimNames[i]))
                {
                    tAnim[mCurrRoleAnimNames[i]].speed = tSpeed;
                }
            }

            if (mAnimFlowIsPaused)
            {
                iTween.Pause(mFocusFollower);
                foreach (GameObject tFollower in mCameraFollowers)
                {
                    iTween.Pause(tFollower);
                }
            }
            else
            {
                iTween.Resume(mFocusFollower);
                foreach (GameObject tFollower in mCameraFollowers)
                {
                    iTween.Resume(tFollower);
                }
            }
        }

        /// <summary>
        /// Cycles the camera through the followers in round-robin order: with 3 followers, index 2
        /// wraps to 0.
        /// </summary>
        public void AnimFlowSwitchCamera()
        {
            if (mCameraFollowers.Count <= 1)
                return;

            mCurrVisibleCameraIndex = (mCurrVisibleCameraIndex + 1) % mCameraFollowers.Count;
            AnimFlowAttachCameraToFollower(mCameraFollowers[mCurrVisibleCameraIndex]);
        }

        #region private

        /// <summary>
        /// Easing at start applies only to clip 0, and easing at end only to the last clip.
        /// </summary>
        private void AnimFlowPlayNextClip()
        {
            mCurrAnimFlowClipIndex++;
            if (mCurrAnimFlowClipIndex < mAnimFlowClipInfoSequences.Length)
            {
                AnimFlowPlayClip(mAnimFlowClipInfoSequences[mCurrAnimFlowClipIndex],
                mEasingOnStart && mCurrAnimFlowClipIndex == 0,
                mEasingOnEnd && mCurrAnimFlowClipIndex == mAnimFlowClipInfoSequences.Length - 1);
            }
            else
            {
                Destroy(mFocusFollower);
                foreach (GameObject tFollower in mCameraFollowers)
                {
                    Destroy(tFollower);
                }

                // Send Callback.
                if (mOnEndAction != null)
                {
                    mOnEndAction();
                }
            }
        }

        /// <summary>
        /// Draws RoleAnimationRandomPlayCount entries from RoleAnimationInfos at random, with
        /// repeats allowed, and stretches each entry to its longest role clip. It sums those
        /// lengths to get the camera followers' duration. It then matches the camera follower count
        /// to CameraFollowInfos, launches each follower facing the focus follower, and attaches the
        /// camera to a random one.
        /// </summary>
        private void AnimFlowPlayClip(TallenorSceneRoleAnimFlowClipInfo pClipInfo, bool pEasingOnStart, bool pEasingOnEnd)
        {
            mAnimFlowIsRunning = true;

            TallenorSceneRoleAnimClipInfo[] tAnimInfos = pClipInfo.RoleAnimationInfos;
            int tRandNum = pClipInfo.RoleAnimationRandomPlayCount;
            Animation[] tRoleAnims = new Animation[mAnimFlowRoles.Length];
            TallenorSceneRoleAnimClipInfo[] tRandomAnimInfos = new TallenorSceneRoleAnimClipInfo[tRandNum];
            float tFocusFollowDuration = 0.0f;
            for (int i = 0; i < tRandNum; i++)
            {
                TallenorSceneRoleAnimClipInfo tInfo = tAnimInfos[UnityEngine.Random.Range(0, tAnimInfos.Length)];
                string[] tAnimNames = tInfo.Animations;
                float tAnimLength = tInfo.Length;
                for (int j = 0; j < mAnimFlowRoles.Length; j++)
                {
                    tRoleAnims[j] = mAnimFlowRoles[j].RoleAnimation;
                    if (j >= tAnimNames.Length)
                        continue;

                    string tAnimName = tAnimNames[j];
                    if (string.IsNullOrEmpty(tAnimName))
                        continue;

                    AnimationClip tClip = tRoleAnims[j].GetClip(tAnimName);
                    // A stated length of 2.0 with role clips of 1.5 and 3.2 gives 3.2. Two picks
                    // of 3.2 and 1.0 give a camera duration of 4.2.
                    if (tAnimLength < tClip.length)
                        tAnimLength = tClip.length;
                }

                tRandomAnimInfos[i] = new TallenorSceneRoleAnimClipInfo(tAnimNames,
                    tInfo.FocusFollowInfo, tAnimLength);
                tFocusFollowDuration += tAnimLength;
            }

            // Play Animation with Focus Follower.
            StartCoroutine(AnimFlowPlayRoleAnimations(tRoleAnims, mFocusFollower,
                tRandomAnimInfos, pEasingOnStart, pEasingOnEnd));

            TallenorSceneRoleAnimFlowFollowInfoBase[] tInfos = pClipInfo.CameraFollowInfos;

            // Followers are reused by index, so only the difference in count is created or
            // destroyed.
            if (tInfos.Length > mCameraFollowers.Count)
            {
                // Add new Camera Follower.
                for (int i = mCameraFollowers.Count; i < tInfos.Length; i++)
                {
                    mCameraFollowers.Add(new GameObject("anim_flow_camera_follower_" + i));
                }
            }
            else
            {
                // Remove old Camera Follower.
                for (int i = tInfos.Length; i < mCameraFollowers.Count; i++)
                {
                    Destroy(mCameraFollowers[i]);
                }
                mCameraFollowers.RemoveRange(tInfos.Length, mCameraFollowers.Count - tInfos.Length);
            }

            Transform tLookTarget = mFocusFollower.transform;
            for (int i = 0; i < mCameraFollowers.Count; i++)
            {
                // Play Animation with Camera Follower.
                AnimFlowLaunchFollower(mCameraFollowers[i], tInfos[i],
                    tFocusFollowDuration, tLookTarget, null);
            }

            mCurrVisibleCameraIndex = UnityEngine.Random.Range(0, mCameraFollowers.Count);
            AnimFlowAttachCameraToFollower(mCameraFollowers[mCurrVisibleCameraIndex]);

            // Send Callback.
            if (mOnClipChangedAction != null)
            {
                // The callback receives whether switching cameras is possible, that is, whether
                // there is more than one follower.
                mOnClipChangedAction(mCameraFollowers.Count > 1);
            }
        }

		/// <summary>
		/// Once a second while the flow runs, appends the average world position of all role bones
		/// to a string, then logs the whole list as one warning.
		/// </summary>
		IEnumerator PrintPosition()
		{
			string tPosStr = string.Empty;
			
			while (mAnimFlowIsRunning)
			{
				yield return new WaitForSeconds(1.0f);
				
				Vector3 tCentreWorld = Vector3.zero;
				foreach (TallenorAnimationFlowRole tRole in mAnimFlowRoles)
				{
					tCentreWorld += tRole.RoleBone.position;
				}
				tCentreWorld /= mAnimFlowRoles.Length;
				
				tPosStr += "(" + tCentreWorld.x + ", " + tCentreWorld.y + ", " + tCentreWorld.z + ")\n";
			}
			Debug.LogWarning(tPosStr);
			
			yield break;
		}

        /// <summary>
        /// For each set, activates and plays each role's named clip, moves the focus follower over
        /// that set's length, waits out that much unpaused time, and then stops those clips. Only
        /// the last set's focus tween carries the completion callback, so the clip ends when that
        /// tween finishes.
        /// </summary>
        IEnumerator AnimFlowPlayRoleAnimations(Animation[] pRoleAnims, GameObject pFocusFollower,
            TallenorSceneRoleAnimClipInfo[] pAnimInfos, bool pEasingOnStart, bool pEasingOnEnd)
        {
            for (int i = 0; i < pAnimInfos.Length && mAnimFlowIsRunning; i++)
            {
                // This runs before the first yield, so AnimFlowPause can already see the current
                // names.
                mCurrRoleAnimNames = pAnimInfos[i].Animations;
                string[] tRoleAnimNames = mCurrRoleAnimNames;
                float tRandAnimLength = pAnimInfos[i].Length;

                for (int j = 0; j < pRoleAnims.Length; j++)
                {
                    if (j < tRoleAnimNames.Length && !string.IsNullOrEmpty(tRoleAnimNames[j]))
                    {
                        if (!pRoleAnims[j].gameObject.activeSelf)
                        {
                            pRoleAnims[j].gameObject.SetActive(true);
                        }
                        pRoleAnims[j].Play(tRoleAnimNames[j]);
                    }
                }
                AnimFlowLaunchFollower(pFocusFollower, pAnimInfos[i].FocusFollowInfo,
                    tRandAnimLength, null, i == pAnimInfos.Length - 1 ? "OnAnimFlowFocusFollowCompleted" : null);

                float tDuration = 0.0f;
                if (pEasingOnStart && i == 0)
                {
                    pEasingOnStart = false;
                }

                // Time only accumulates while the flow is unpaused, and a stop leaves the wait
                // early.
                while (tDuration < tRandAnimLength)
                {
                    yield return new WaitForEndOfFrame();
                    if (!mAnimFlowIsRunning)
                        break;
                    if (!mAnimFlowIsPaused)
                    {
                        tDuration += Time.deltaTime;
                        if (pEasingOnEnd && i == pAnimInfos.Length - 1 &&
                            tRandAnimLength - tDuration <= 1.0f)
                        {
                            pEasingOnEnd = false;
                        }
                    }
                }

                if (tRoleAnimNames != null)
                {
                    for (int j = 0; j < pRoleAnims.Length; j++)
                    {
                        if (j < tRoleAnimNames.Length && !string.IsNullOrEmpty(tRoleAnimNames[j]))
                        {
                            pRoleAnims[j].Stop(tRoleAnimNames[j]);
                        }
                    }
                }
            }
        }

        private void AnimFlowAttachCameraToFollower(GameObject pCameraFollower)
        {
            Transform tCamTransform = mCamera.transform;

            // With zero local pose, the camera takes the follower's position and rotation and
            // moves with it.
            tCamTransform.parent = pCameraFollower.transform;
            tCamTransform.localPosition = Vector3.zero;
            tCamTransform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Reached by name through iTween's oncomplete or SendMessage, or called directly by
        /// AnimFlowStop.
        /// </summary>
        private void OnAnimFlowFocusFollowCompleted()
        {
            foreach (GameObject tFollower in mCameraFollowers)
            {
                if (tFollower != null)
                {
                    iTween.Stop(tFollower);
                }
            }

            mAnimFlowIsRunning = false;
            if (mCamera != null)
            {
                mCamera.transform.parent = mCameraOriginParent;
            }
            mCurrVisibleCameraIndex = -1;

            mCurrRoleAnimNames = null;

            AnimFlowPlayNextClip();
        }

        /// <summary>
        /// Moves a follower for pFollowDuration seconds, either along a named iTweenPath or by
        /// tracking a role's bone. A follow info of any other type leaves it unmoved.
        /// pOnEndCallback names a method invoked on this object when the move finishes.
        /// </summary>
        private void AnimFlowLaunchFollower(GameObject pFollower, TallenorSceneRoleAnimFlowFollowInfoBase pFollowInfo,
            float pFollowDuration, Transform pLookTarget, string pOnEndCallback)
        {
            if (!pFollower.activeSelf)
            {
                pFollower.SetActive(true);
            }

            if (pFollowInfo is TallenorSceneRoleAnimFlowFollowInfoByPath)
            {
                TallenorSceneRoleAnimFlowFollowInfoByPath tInfo = (TallenorSceneRoleAnimFlowFollowInfoByPath)pFollowInfo;

                Vector3[] tPath = iTweenPath.GetPath(tInfo.FollowPath);
                // The follower is placed on the first point because movetopath is false, so the
                // tween starts on the path instead of travelling to it.
                pFollower.transform.position = tPath[0];

                Hashtable tHashtable = iTween.Hash("path", tPath, "time", pFollowDuration,
                    "easetype", tInfo.FollowEasyType, "movetopath", false);

                if (pLookTarget != null)
                {
                    pFollower.transform.LookAt(pLookTarget);
                    tHashtable.Add("looktarget", pLookTarget);
                    // A look time of zero turns the follower to the target at once.
                    tHashtable.Add("looktime", 0.0f);
                }

                if (!string.IsNullOrEmpty(pOnEndCallback))
                {
                    tHashtable.Add("oncomplete", pOnEndCallback);
                    tHashtable.Add("oncompletetarget", this.gameObject);
                }

                iTween.MoveTo(pFollower, tHashtable);
            }
            else if (pFollowInfo is TallenorSceneRoleAnimFlowFollowInfoByRole)
            {
                TallenorSceneRoleAnimFlowFollowInfoByRole tInfo = (TallenorSceneRoleAnimFlowFollowInfoByRole)pFollowInfo;

                foreach (TallenorAnimationFlowRole tRole in mAnimFlowRoles)
                {
                    GameObject tRoleObj = tRole.RoleObject;
                    // Roles are matched by GameObject name, and the first match wins. With no
                    // match nothing is launched and no callback is sent.
                    if (tRoleObj.name == tInfo.FollowRole)
                    {
                        pFollower.transform.position = tRole.RoleBone.position;

                        if (pLookTarget != null)
                        {
                            pFollower.transform.LookAt(pLookTarget);
                        }

                        StartCoroutine(AnimFlowLaunchRoleFollower(pFollower, tRole.RoleBone, tInfo.FollowOffset,
                            tInfo.IsLocal, pFollowDuration, pLookTarget, pOnEndCallback));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// In local mode the follower is parented to the bone with the offset in bone space, so it
        /// moves and turns with the bone. Otherwise it is placed at the bone position plus a world
        /// offset on each unpaused frame. If the flow stops first, the coroutine exits without the
        /// callback.
        /// </summary>
        IEnumerator AnimFlowLaunchRoleFollower(GameObject pFollower, Transform pRoleBone, Vector3 pOffset,
            bool pIsLocal, float pFollowDuration, Transform pLookTarget, string pOnEndCallback)
        {
            Transform tTransform = pFollower.transform;
            if (pIsLocal)
            {
                tTransform.parent = pRoleBone;
                tTransform.localPosition = pOffset;
                tTransform.localRotation = Quaternion.identity;
            }
            else
            {
                tTransform.position = pRoleBone.position + pOffset;
                tTransform.rotation = Quaternion.identity;
            }

            if (pLookTarget != null)
            {
                pFollower.transform.LookAt(pLookTarget);
            }

            float tDuration = 0.0f;

            while (tDuration < pFollowDuration)
            {
                yield return new WaitForEndOfFrame();
                if (!mAnimFlowIsRunning)
                    yield break;

                if (!mAnimFlowIsPaused)
                {
                    tDuration += Time.deltaTime;

                    if (!pIsLocal)
                    {
                        tTransform.position = pRoleBone.position + pOffset;
                    }

                    if (pLookTarget != null)
                    {
                        pFollower.transform.LookAt(pLookTarget);
                    }
                }
            }

            // Send Callback.
            if (!string.IsNullOrEmpty(pOnEndCallback))
            {
                this.SendMessage(pOnEndCallback);
            }
        }

        #endregion
    }

    /// <summary>
    /// Tallenor animation flow role.
    /// </summary>
    public class TallenorAnimationFlowRole
    {
        private GameObject mRoleObj;
        private Transform mRoleBone;
        private Animation mRoleAnim;

        /// <summary>
        /// The root bone is searched among direct children only; it is the first child with that
        /// name, or null if none matches.
        /// </summary>
        public TallenorAnimationFlowRole(GameObject pRoleObj, string pRootBoneName)
        {
            mRoleObj = pRoleObj;

            mRoleBone = null;
            foreach (Transform tChild in mRoleObj.transform)
            {
                if (tChild.name == pRootBoneName)
                {
                    mRoleBone = tChild;
                    break;
                }
            }

            mRoleAnim = mRoleObj.GetComponent<Animation>();
        }

        public GameObject RoleObject
        {
            get { return mRoleObj; }
        }

        public Transform RoleBone
        {
            get { return mRoleBone; }
        }

        public Animation RoleAnimation
        {
            get { return mRoleAnim; }
        }
    }
}
