using UnityEngine;
using System;

// A dance button grows for showDuration after it is placed; a tap at that moment scores
// 3 (perfect), 2 (cool) or 1 (good) by how near it comes, else 0 (miss, also when it expires).
public class DanceSceneButton : MonoBehaviour
{
	/// <summary>
	/// The event is static and shared by every button, so each subscriber must remove its handler.
	/// The dance manager does this in CleanContent.
	/// </summary>
	public static event Action<int> sendScore;

	public float showDuration = 1f;
	public float perfectRange = 0.1f;
	public float coolRange = 0.2f;
	public float goodRange = 0.35f;
	public float startScaleRatio = 0.5f;

	protected bool mCanClick;

	private Transform[] mTargets;
	private Vector3[] mScales;
	private float mShowTime;
	private bool mFinished = true;

	public void init()
	{
		// Original scales are captured here. Calling init after scaling has begun would store the
		// scaled values instead.
		mTargets = Targets;
		mScales = new Vector3[mTargets.Length];
		for (int i = 0; i < mTargets.Length; i++)
		{
			mScales[i] = mTargets[i].localScale;
		}
	}

	protected virtual Transform[] Targets
	{
		get { return new Transform[] { transform }; }
	}

	protected void StartShow(bool pCanClick)
	{
		if (mTargets == null)
		{
			init();
		}
		mCanClick = pCanClick;
		mShowTime = Time.time;
		mFinished = false;
		UpdateScale();
	}

	protected virtual void Update()
	{
		if (mFinished)
		{
			return;
		}

		UpdateScale();
		// With the defaults, a button expires 1 + 0.35 = 1.35 s after it is shown and sends 0.
		if (Time.time - mShowTime > showDuration + goodRange)
		{
			Finish(0);
		}
	}

	private void UpdateScale()
	{
		// Scale runs from startScaleRatio to full over showDuration. With the defaults, at 0.5 s
		// the ratio is 0.75.
		float tRatio = Mathf.Lerp(startScaleRatio, 1f, Mathf.Clamp01((Time.time - mShowTime) / showDuration));
		for (int i = 0; i < mTargets.Length; i++)
		{
			mTargets[i].localScale = mScales[i] * tRatio;
		}
	}

	protected int TapScore()
	{
		// The offset counts early and late taps alike. A tap at 0.85 s is 0.15 s off, which scores
		// 2 (cool).
		float tOffset = Mathf.Abs(Time.time - mShowTime - showDuration);
		if (tOffset <= perfectRange)
		{
			return 3;
		}
		if (tOffset <= coolRange)
		{
			return 2;
		}
		return tOffset <= goodRange ? 1 : 0;
	}

	// no score is sent while taps are not allowed
	protected void Finish(int pScore)
	{
		// The guard lets a tap and an expiry in the same frame score only once. Destroy takes
		// effect at frame end, so Update can still run once more.
		if (mFinished)
		{
			return;
		}

		mFinished = true;
		if (mCanClick && sendScore != null)
		{
			sendScore(pScore);
		}
		Destroy(gameObject);
	}
}
