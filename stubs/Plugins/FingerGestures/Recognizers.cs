// Stand-in for FingerGestures recognizers: each Update reads the touches (EngineHost.SetTouches) and recognises tap, drag, pinch, swipe and long press
using UnityEngine;

/// <summary>
/// Each frame, Update refreshes this recognizer's own FingerTracker, runs the subclass's Recognize,
/// then clears mBlocked once no finger is down, so a new gesture can only start after every finger
/// has lifted. FingerCountFits wants exactly RequiredFingerCount fingers when IsExclusive is set,
/// and at least that many otherwise. Discrete recognizers raise one event per gesture. Continuous
/// ones keep mGesture from Started through Updated until Ended, which drops it and blocks.
/// RaiseEvent attaches a raycast at the gesture position, calls OnGesture, then sends
/// EventMessageName, or the default name when that is empty.
/// </summary>
public abstract class GestureRecognizer : MonoBehaviour
{
	[SerializeField] int requiredFingerCount = 1;
	public bool UseSendMessage = true;
	public bool IsExclusive = false;
	public string EventMessageName;

	protected FingerTracker mFingers = new FingerTracker();
	// after a gesture ends or fails, nothing new starts until every finger is up
	protected bool mBlocked = false;

	public virtual int RequiredFingerCount
	{
		get { return requiredFingerCount; }
		set { requiredFingerCount = value; }
	}

	protected bool FingerCountFits(int pCount)
	{
		return IsExclusive ? pCount == RequiredFingerCount : pCount >= RequiredFingerCount;
	}

	protected virtual void Update()
	{
		mFingers.Refresh();
		Recognize();
		if (mFingers.Down.Count == 0)
			mBlocked = false;
	}

	protected abstract void Recognize();
}

public abstract class GestureRecognizerTS<T> : GestureRecognizer where T : Gesture, new()
{
	public delegate void GestureEventHandler(T gesture);

	public event GestureEventHandler OnGesture;

	protected abstract string GetDefaultEventMessageName();

	protected void RaiseEvent(T pGesture)
	{
		pGesture.Raycast = FingerTracker.RaycastAt(pGesture.Position);
		if (OnGesture != null)
			OnGesture(pGesture);
		if (UseSendMessage)
			gameObject.SendMessage(string.IsNullOrEmpty(EventMessageName) ? GetDefaultEventMessageName() : EventMessageName, pGesture, SendMessageOptions.DontRequireReceiver);
	}
}

public abstract class DiscreteGestureRecognizer<T> : GestureRecognizerTS<T> where T : DiscreteGesture, new()
{
}

public abstract class ContinuousGestureRecognizer<T> : GestureRecognizerTS<T> where T : ContinuousGesture, new()
{
	protected T mGesture;

	protected void RaisePhase(ContinuousGesturePhase pPhase)
	{
		mGesture.Phase = pPhase;
		RaiseEvent(mGesture);
		if (pPhase == ContinuousGesturePhase.Ended)
		{
			mGesture = null;
			mBlocked = true;
		}
	}
}

// down and up within MaxDuration without moving more than MoveTolerance pixels
public class TapRecognizer : DiscreteGestureRecognizer<TapGesture>
{
	public float MoveTolerance = 20f;
	public float MaxDuration = 1f;

	bool mCandidate = false;
	Vector2 mLastPosition;

	protected override string GetDefaultEventMessageName() { return "OnTap"; }

	protected override void Recognize()
	{
		if (!mCandidate && !mBlocked && mFingers.JustDown.Count > 0 && mFingers.Down.Count == mFingers.JustDown.Count)
			mCandidate = FingerCountFits(mFingers.Down.Count);
		if (!mCandidate)
			return;
		foreach (TrackedFinger tFinger in mFingers.Down)
		{
			if ((tFinger.Position - tFinger.StartPosition).magnitude > MoveTolerance || Time.time - tFinger.StartTime > MaxDuration || !FingerCountFits(mFingers.Down.Count))
			{
				mCandidate = false;
				mBlocked = true;
				return;
			}
		}
		if (mFingers.Down.Count > 0)
		{
			mLastPosition = FingerTracker.Average(mFingers.Down, false);
			return;
		}
		mCandidate = false;
		TapGesture tGesture = new TapGesture();
		tGesture.Position = mLastPosition;
		tGesture.StartPosition = FingerTracker.Average(mFingers.JustUp, true);
		RaiseEvent(tGesture);
	}
}

// held for Duration seconds without moving more than MoveTolerance pixels
public class LongPressRecognizer : DiscreteGestureRecognizer<LongPressGesture>
{
	public float Duration = 1f;
	public float MoveTolerance = 10f;

	protected override string GetDefaultEventMessageName() { return "OnLongPress"; }

	protected override void Recognize()
	{
		if (mBlocked || !FingerCountFits(mFingers.Down.Count))
			return;
		foreach (TrackedFinger tFinger in mFingers.Down)
		{
			if ((tFinger.Position - tFinger.StartPosition).magnitude > MoveTolerance)
			{
				mBlocked = true;
				return;
			}
		}
		if (Time.time - mFingers.Down[0].StartTime < Duration)
			return;
		mBlocked = true;
		LongPressGesture tGesture = new LongPressGesture();
		tGesture.Position = FingerTracker.Average(mFingers.Down, false);
		tGesture.StartPosition = FingerTracker.Average(mFingers.Down, true);
		RaiseEvent(tGesture);
	}
}

// a quick move (MinDistance pixels at MinVelocity pixels/s, within MaxDeviation degrees of an axis) ended by lifting the fingers
public class SwipeRecognizer : DiscreteGestureRecognizer<SwipeGesture>
{
	public float MinDistance = 50f;
	public float MinVelocity = 150f;
	public float MaxDeviation = 25f;

	bool mCandidate = false;
	float mStartTime;

	protected override string GetDefaultEventMessageName() { return "OnSwipe"; }

	protected override void Recognize()
	{
		if (!mCandidate && !mBlocked && mFingers.JustDown.Count > 0 && FingerCountFits(mFingers.Down.Count))
		{
			mCandidate = true;
			mStartTime = Time.time;
		}
		if (mCandidate && mFingers.Down.Count > 0 && !FingerCountFits(mFingers.Down.Count))
		{
			mCandidate = false;
			mBlocked = true;
		}
		if (!mCandidate || mFingers.Down.Count > 0 || mFingers.JustUp.Count == 0)
			return;
		mCandidate = false;
		Vector2 tStart = FingerTracker.Average(mFingers.JustUp, true);
		Vector2 tEnd = FingerTracker.Average(mFingers.JustUp, false);
		Vector2 tMove = tEnd - tStart;
		float tDuration = Mathf.Max(Time.time - mStartTime, 0.0001f);
		if (tMove.magnitude < MinDistance || tMove.magnitude / tDuration < MinVelocity)
			return;
		float tAngle = Mathf.Atan2(Mathf.Abs(tMove.y), Mathf.Abs(tMove.x)) * Mathf.Rad2Deg;
		bool tHorizontal = tAngle <= 45f;
		if ((tHorizontal ? tAngle : 90f - tAngle) > MaxDeviation)
			return;
		SwipeGesture tGesture = new SwipeGesture();
		tGesture.StartPosition = tStart;
		tGesture.Position = tEnd;
		tGesture.Direction = tHorizontal ? (tMove.x > 0f ? FingerGestures.SwipeDirection.Right : FingerGestures.SwipeDirection.Left)
			: (tMove.y > 0f ? FingerGestures.SwipeDirection.Up : FingerGestures.SwipeDirection.Down);
		RaiseEvent(tGesture);
	}
}

// Started once the fingers move more than MoveTolerance pixels (several fingers: the same way), Updated on each move, Ended on lift
public class DragRecognizer : ContinuousGestureRecognizer<DragGesture>
{
	public float MoveTolerance = 5f;

	Vector2 mLastPosition;

	protected override string GetDefaultEventMessageName() { return "OnDrag"; }

	protected override void Recognize()
	{
		if (mGesture != null)
		{
			if (!FingerCountFits(mFingers.Down.Count))
			{
				mGesture.DeltaMove = Vector2.zero;
				RaisePhase(ContinuousGesturePhase.Ended);
				return;
			}
			Vector2 tPos = FingerTracker.Average(mFingers.Down, false);
			if (tPos == mLastPosition)
				return;
			mGesture.Position = tPos;
			mGesture.DeltaMove = tPos - mLastPosition;
			mLastPosition = tPos;
			RaisePhase(ContinuousGesturePhase.Updated);
			return;
		}
		if (mBlocked || !FingerCountFits(mFingers.Down.Count))
			return;
		Vector2 tCurrent = FingerTracker.Average(mFingers.Down, false);
		Vector2 tStart = FingerTracker.Average(mFingers.Down, true);
		if ((tCurrent - tStart).magnitude <= MoveTolerance)
			return;
		for (int i = 1; i < mFingers.Down.Count; i++)
		{
			Vector2 tMove0 = mFingers.Down[0].Position - mFingers.Down[0].StartPosition;
			Vector2 tMoveI = mFingers.Down[i].Position - mFingers.Down[i].StartPosition;
			if (Vector2.Dot(tMove0.normalized, tMoveI.normalized) < 0.7f)
				return;
		}
		mGesture = new DragGesture();
		mGesture.StartPosition = tStart;
		mGesture.Position = tCurrent;
		mGesture.DeltaMove = tCurrent - tStart;
		mLastPosition = tCurrent;
		RaisePhase(ContinuousGesturePhase.Started);
	}
}

// two fingers whose gap changes by MinDistance pixels (moving apart or together); Delta = change of the gap since the last event
public class PinchRecognizer : ContinuousGestureRecognizer<PinchGesture>
{
	public float MinDistance = 5f;
	public float MinDOT = -0.7f;

	public override int RequiredFingerCount
	{
		get { return 2; }
		set { }
	}

	protected override string GetDefaultEventMessageName() { return "OnPinch"; }

	protected override void Recognize()
	{
		if (mGesture != null)
		{
			if (!FingerCountFits(mFingers.Down.Count))
			{
				mGesture.Delta = 0f;
				RaisePhase(ContinuousGesturePhase.Ended);
				return;
			}
			float tGap = Vector2.Distance(mFingers.Down[0].Position, mFingers.Down[1].Position);
			mGesture.Position = FingerTracker.Average(mFingers.Down, false);
			mGesture.Delta = tGap - mGesture.Gap;
			mGesture.Gap = tGap;
			if (Mathf.Abs(mGesture.Delta) > 0.001f)
				RaisePhase(ContinuousGesturePhase.Updated);
			return;
		}
		if (mBlocked || !FingerCountFits(mFingers.Down.Count))
			return;
		TrackedFinger tF0 = mFingers.Down[0];
		TrackedFinger tF1 = mFingers.Down[1];
		float tStartGap = Vector2.Distance(tF0.StartPosition, tF1.StartPosition);
		float tCurrentGap = Vector2.Distance(tF0.Position, tF1.Position);
		if (Mathf.Abs(tCurrentGap - tStartGap) < MinDistance)
			return;
		Vector2 tMove0 = tF0.Position - tF0.StartPosition;
		Vector2 tMove1 = tF1.Position - tF1.StartPosition;
		if (tMove0.sqrMagnitude > 0f && tMove1.sqrMagnitude > 0f && Vector2.Dot(tMove0.normalized, tMove1.normalized) > MinDOT)
			return;
		mGesture = new PinchGesture();
		mGesture.StartPosition = (tF0.StartPosition + tF1.StartPosition) * 0.5f;
		mGesture.Position = (tF0.Position + tF1.Position) * 0.5f;
		mGesture.Delta = tCurrentGap - tStartGap;
		mGesture.Gap = tCurrentGap;
		RaisePhase(ContinuousGesturePhase.Started);
	}
}
