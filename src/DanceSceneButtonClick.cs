/*
 * Moves a one-target dance button to the data's x and y, starts its show, and on an allowed tap
 * finishes with the timing score.
 */
using UnityEngine;
using RenreRia.EmbeddedAdvertising;

public class DanceSceneButtonClick : DanceSceneButton
{
	public void setButtonPosition(TallenorDanceOneButtonClickData pData, bool pCanClick)
	{
		transform.localPosition = new Vector3(pData.ButtonPosX, pData.ButtonPosY, transform.localPosition.z);
		StartShow(pCanClick);
	}

	void OnClick()
	{
		if (mCanClick)
		{
			Finish(TapScore());
		}
	}
}
