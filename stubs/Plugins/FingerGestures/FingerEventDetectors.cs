// Stand-in for FingerGestures finger event detectors: each Update reads the touches and raises OnFingerDown / OnFingerUp per finger
using UnityEngine;

public abstract class FingerEvent
{
	/// <summary>
	/// In this stub Position is the only event data, while FingerGestures' finger events also carry
	/// the finger and what it selected.
	/// </summary>
	public Vector2 Position;
}

public class FingerDownEvent : FingerEvent
{
}

public class FingerUpEvent : FingerEvent
{
}

public abstract class FingerEventDetector : MonoBehaviour
{
	protected FingerTracker mFingers = new FingerTracker();

	protected virtual void Update()
	{
		mFingers.Refresh();
		Detect();
	}

	protected abstract void Detect();
}

public abstract class FingerEventDetector<T> : FingerEventDetector where T : FingerEvent, new()
{
	public delegate void FingerEventHandler(T eventData);

	protected T CreateEvent(TrackedFinger pFinger)
	{
		T tEvent = new T();
		tEvent.Position = pFinger.Position;
		return tEvent;
	}
}

public class FingerDownDetector : FingerEventDetector<FingerDownEvent>
{
	public event FingerEventHandler OnFingerDown;

	protected override void Detect()
	{
		foreach (TrackedFinger tFinger in mFingers.JustDown)
		{
			if (OnFingerDown != null)
				OnFingerDown(CreateEvent(tFinger));
		}
	}
}

public class FingerUpDetector : FingerEventDetector<FingerUpEvent>
{
	public event FingerEventHandler OnFingerUp;

	protected override void Detect()
	{
		foreach (TrackedFinger tFinger in mFingers.JustUp)
		{
			if (OnFingerUp != null)
				OnFingerUp(CreateEvent(tFinger));
		}
	}
}
