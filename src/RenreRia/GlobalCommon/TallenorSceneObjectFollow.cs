using UnityEngine;

namespace RenreRia.GlobalCommon
{
	// keeps the object at its starting offset from the followed transform
	[AddComponentMenu("RenreRia/Global Common/Common/Scene Object Follow")]
	public class TallenorSceneObjectFollow : MonoBehaviour
	{
		public Transform followingTrans = null;

		private Vector3 mOffsetPos;

		void Start()
		{
			// The offset is taken once; without a target at Start it stays zero.
			if (followingTrans != null)
				mOffsetPos = transform.position - followingTrans.position;
		}

		/// <summary>
		/// LateUpdate applies the offset after the target has moved in Update.
		/// </summary>
		void LateUpdate()
		{
			if (followingTrans != null)
				transform.position = followingTrans.position + mOffsetPos;
		}
	}
}
