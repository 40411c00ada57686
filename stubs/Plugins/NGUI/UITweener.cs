// Stand-in for NGUI tweens (UITweener, TweenColor, TweenScale, UIPlayTween): they advance with time in Update and run onFinished
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted = false;
	float mDelayLeft = 0f;
	float mAmountPerDelta = 1000f;
	float mDuration = 0f;
	float mFactor = 0f;

	public float amountPerDelta
	{
		get
		{
			if (duration == 0f)
				return 1000f;
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Math.Abs(1f / duration) * Math.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	public float tweenFactor
	{
		get { return mFactor; }
	}

	protected virtual void Start()
	{
		Update();
	}

	protected void Update()
	{
		float tDelta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
			tDelta = 0f;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= tDelta;
			if (mDelayLeft > 0f)
				return;
			tDelta = -mDelayLeft;
		}
		mFactor += amountPerDelta * tDelta;
		if (style == Style.Loop)
		{
			if (mFactor > 1f)
				mFactor -= (float)Math.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - (float)Math.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= (float)Math.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}
		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			UITweener tBefore = current;
			current = this;
			EventDelegate.Execute(onFinished);
			current = tBefore;
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	public void Sample(float pFactor, bool pIsFinished)
	{
		float tVal = Mathf.Clamp01(pFactor);
		switch (method)
		{
			case Method.EaseIn: tVal = 1f - (float)Math.Sin(0.5f * Math.PI * (1f - tVal)); break;
			case Method.EaseOut: tVal = (float)Math.Sin(0.5f * Math.PI * tVal); break;
			case Method.EaseInOut: tVal = tVal - (float)(Math.Sin(2f * Math.PI * tVal) / (2f * Math.PI)); break;
			case Method.BounceIn: tVal = BounceLogic(tVal); break;
			case Method.BounceOut: tVal = 1f - BounceLogic(1f - tVal); break;
		}
		OnUpdate(tVal, pIsFinished);
	}

	static float BounceLogic(float pVal)
	{
		if (pVal < 0.363636f) return 7.5685f * pVal * pVal;
		if (pVal < 0.727272f) { pVal -= 0.545454f; return 7.5625f * pVal * pVal + 0.75f; }
		if (pVal < 0.909090f) { pVal -= 0.818181f; return 7.5625f * pVal * pVal + 0.9375f; }
		pVal -= 0.9545454f;
		return 7.5625f * pVal * pVal + 0.984375f;
	}

	public void Play(bool pForward)
	{
		mAmountPerDelta = Math.Abs(amountPerDelta);
		if (!pForward)
			mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
		Update();
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float pFactor, bool pIsFinished);
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	// the widget's colour, else the renderer's material colour
	public Color value
	{
		set
		{
			// Only a UIWidget or, failing that, a Renderer's material takes the colour here.
			// NGUI's TweenColor also drives a SpriteRenderer or a Light.
			UIWidget tWidget = GetComponent<UIWidget>();
			if (tWidget != null)
			{
				tWidget.color = value;
				return;
			}
			Renderer tRenderer = GetComponent<Renderer>();
			if (tRenderer != null)
				tRenderer.material.color = value;
		}
	}

	protected override void OnUpdate(float pFactor, bool pIsFinished)
	{
		value = Color.Lerp(from, to, pFactor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float pFactor, bool pIsFinished)
	{
		value = from * (1f - pFactor) + to * pFactor;
	}
}

// plays the tweens of its target (own object by default) forward on click
public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup = 0;
	public bool includeChildren = false;
	public bool resetOnPlay = false;

	void OnClick()
	{
		// A click always plays the tweens forward, whatever the settings. NGUI's UIPlayTween picks
		// the triggering event and the direction from its trigger and playDirection fields, which
		// this class lacks.
		if (enabled)
			Play(true);
	}

	public void Play(bool pForward)
	{
		GameObject tTarget = tweenTarget != null ? tweenTarget : gameObject;
		UITweener[] tTweens = includeChildren ? tTarget.GetComponentsInChildren<UITweener>() : tTarget.GetComponents<UITweener>();
		foreach (UITweener tTween in tTweens)
		{
			if (tTween.tweenGroup != tweenGroup)
				continue;
			if (resetOnPlay)
				tTween.ResetToBeginning();
			tTween.Play(pForward);
		}
	}
}
