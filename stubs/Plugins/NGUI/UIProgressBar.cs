// Stand-in for NGUI UIProgressBar/UISlider: a clamped value that runs the onChange callbacks when it changes;
// a drag on the slider's own collider moves the value along its bar
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;

	[SerializeField] protected float mValue = 1f;
	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public float value
	{
		get
		{
			if (numberOfSteps > 1)
				return (float)Math.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float tVal = Mathf.Clamp01(value);
			if (mValue == tVal)
				return;
			float tBefore = this.value;
			mValue = tVal;
			if (tBefore != this.value && enabled && gameObject.activeInHierarchy)
				Notify();
		}
	}

	protected virtual void Start()
	{
		Notify();
	}

	void Notify()
	{
		if (current != null)
			return;
		current = this;
		EventDelegate.Execute(onChange);
		current = null;
	}
}

public class UISlider : UIProgressBar
{
	// the bar is the slider's widget, left to right over its width (one unit a screen pixel): the value follows the drag
	void OnDrag(Vector2 pDelta)
	{
		value = mValue + pDelta.x / GetComponent<UIWidget>().width;
	}
}
