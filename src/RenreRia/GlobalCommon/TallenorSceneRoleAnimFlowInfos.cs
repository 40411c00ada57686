/*
 * Holds read-only descriptions of a role animation flow, each set once through its constructor. A
 * flow clip holds an array of clip infos, a random play count and an array of camera follow infos.
 * Each clip info holds, by role index, the animation names played together, one focus follow info
 * and a length. A follow info is either a path name with an iTween ease type, or a role name with
 * an offset and a local flag.
 */
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// Carries no data of its own, so a holder must cast to a derived type to read anything from
	/// it.
	/// </summary>
	public class TallenorSceneRoleAnimFlowFollowInfoBase
	{
	}

	public class TallenorSceneRoleAnimFlowFollowInfoByPath : TallenorSceneRoleAnimFlowFollowInfoBase
	{
		public TallenorSceneRoleAnimFlowFollowInfoByPath(string pFollowPath, iTween.EaseType pFollowEasyType)
		{
			FollowPath = pFollowPath;
			FollowEasyType = pFollowEasyType;
		}

		public string FollowPath { get; private set; }

		public iTween.EaseType FollowEasyType { get; private set; }
	}

	public class TallenorSceneRoleAnimFlowFollowInfoByRole : TallenorSceneRoleAnimFlowFollowInfoBase
	{
		public TallenorSceneRoleAnimFlowFollowInfoByRole(string pFollowRole, Vector3 pFollowOffset, bool pIsLocal)
		{
			FollowRole = pFollowRole;
			FollowOffset = pFollowOffset;
			IsLocal = pIsLocal;
		}

		public string FollowRole { get; private set; }

		public Vector3 FollowOffset { get; private set; }

		public bool IsLocal { get; private set; }
	}

	// the animations of each role (by role index) played together, the focus follow and the length
	public class TallenorSceneRoleAnimClipInfo
	{
		public TallenorSceneRoleAnimClipInfo(string[] pAnimations, TallenorSceneRoleAnimFlowFollowInfoBase pFocusFollowInfo, float pLength)
		{
			// Arrays are stored as passed, not copied, here and in the flow clip info, so later
			// changes to the caller's array show through.
			Animations = pAnimations;
			FocusFollowInfo = pFocusFollowInfo;
			Length = pLength;
		}

		public string[] Animations { get; private set; }

		public TallenorSceneRoleAnimFlowFollowInfoBase FocusFollowInfo { get; private set; }

		public float Length { get; private set; }
	}

	public class TallenorSceneRoleAnimFlowClipInfo
	{
		public TallenorSceneRoleAnimFlowClipInfo(TallenorSceneRoleAnimClipInfo[] pRoleAnimationInfos, int pRoleAnimationRandomPlayCount,
		                                         TallenorSceneRoleAnimFlowFollowInfoBase[] pCameraFollowInfos)
		{
			RoleAnimationInfos = pRoleAnimationInfos;
			RoleAnimationRandomPlayCount = pRoleAnimationRandomPlayCount;
			CameraFollowInfos = pCameraFollowInfos;
		}

		public TallenorSceneRoleAnimClipInfo[] RoleAnimationInfos { get; private set; }

		public int RoleAnimationRandomPlayCount { get; private set; }

		public TallenorSceneRoleAnimFlowFollowInfoBase[] CameraFollowInfos { get; private set; }
	}
}
