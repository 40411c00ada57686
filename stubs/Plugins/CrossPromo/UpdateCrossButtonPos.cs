// Stand-in for the cross-promotion button follower: keeps its transform at the followed transform's position (through a camera when given)
using UnityEngine;

public class UpdateCrossButtonPos : MonoBehaviour
{
	Transform mFollow;
	Camera mCamera;

	public void SetFollowPos(Transform pFollow, Camera pCamera)
	{
		mFollow = pFollow;
		mCamera = pCamera;
		LateUpdate();
	}

	void LateUpdate()
	{
		if (mFollow == null)
			return;
		transform.position = mCamera != null ? mCamera.WorldToScreenPoint(mFollow.position) : mFollow.position;
	}
}
