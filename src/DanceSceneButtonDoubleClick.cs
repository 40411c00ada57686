/*
 * Moves both targets to the data's positions, clears the stored first score and starts the shared
 * growing show over both targets. Each allowed tap hides the tapped target. The first tap's timing
 * score is held, and the second tap finishes with the lower of the two; for example, 3 then 1
 * sends 1.
 */
using UnityEngine;
using RenreRia.EmbeddedAdvertising;

// Both targets must be tapped; the worse of the two taps scores.
public class DanceSceneButtonDoubleClick : DanceSceneButton
{
	public GameObject button1;
	public GameObject button2;

	/// <summary>
	/// -1 marks that no tap has scored yet, since scores run from 0 to 3.
	/// </summary>
	private int mFirstScore = -1;

	void Start()
	{
		UIEventListener.Get(button1).onClick = OnButtonClick;
		UIEventListener.Get(button2).onClick = OnButtonClick;
	}

	protected override Transform[] Targets
	{
		get { return new Transform[] { button1.transform, button2.transform }; }
	}

	public void setButtonPosition(TallenorDanceTwoButtonClickData pData, bool pCanClick)
	{
		button1.transform.localPosition = new Vector3(pData.Button1PosX, pData.Button1PosY, button1.transform.localPosition.z);
		button2.transform.localPosition = new Vector3(pData.Button2PosX, pData.Button2PosY, button2.transform.localPosition.z);
		mFirstScore = -1;
		StartShow(pCanClick);
	}

	void OnButtonClick(GameObject pButton)
	{
		if (!mCanClick)
		{
			return;
		}

		pButton.SetActive(false);
		if (mFirstScore < 0)
		{
			mFirstScore = TapScore();
		}
		else
		{
			Finish(Mathf.Min(mFirstScore, TapScore()));
		}
	}
}
