using System;
using UnityEngine;


// Counts down a spa step, by time while working or by number (mStartNum up to mTotalNum), shows what
// is left as the fill of its ring sprite and raises RingProgressBarFinished once at the end.
public class RingProgressBar : MonoBehaviour
{
	public enum CountType
	{
		TimeCount,
		NumCount,
	};

	public enum RingStatus
	{
		Stop,
		Work,
	};


	public CountType	mType;
	public int			mStartNum;
	public int			mTotalNum	= 3;
	public float		mTotalTime	= 3.0f;
	public UISprite		mRingSprite;

	public event Action	RingProgressBarFinished;


	public RingStatus Status
	{
		get; set;
	}


	private void Update()
	{
		if (mFinished)
			return;

		if ((mType == CountType.TimeCount) && (Status == RingStatus.Work))
			mTime	+= Time.deltaTime;

		// Progress runs from 0 to 1. For example, mStartNum 1 of mTotalNum 3 gives 0.33, so the
		// ring is drawn 0.67 full.
		float	tProgress	= (mType == CountType.TimeCount) ? mTime / mTotalTime : (float)mStartNum / mTotalNum;
		if (mRingSprite != null)
			mRingSprite.fillAmount	= 1.0f - Mathf.Clamp(tProgress, 0.0f, 1.0f);

		if (tProgress >= 1.0f)
		{
			// This is set before the event is raised so later frames return early and the event
			// fires only once.
			mFinished	= true;
			Status		= RingStatus.Stop;
			if (RingProgressBarFinished != null)
				RingProgressBarFinished();
		}
	}


	private float	mTime;
	private bool	mFinished;
}
