// Stand-in for FingerGestures gesture data (FingerGestures, Gesture kinds, phases, raycast data) and the per-frame finger tracking read from UnityEngine.Input
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	/// <summary>
	/// This stub has only the four straight directions, while the library's SwipeDirection also has
	/// diagonal and combined values.
	/// </summary>
	public enum SwipeDirection { None = 0, Right = 1, Left = 2, Up = 4, Down = 8 }
}

public enum ContinuousGesturePhase
{
	None,
	Started,
	Updated,
	Ended,
	Finished = Ended
}

public struct ScreenRaycastData
{
	/// <summary>
	/// This stub holds only the 3D hit, while the library's ScreenRaycastData also holds the hit
	/// GameObject and a 2D hit.
	/// </summary>
	public RaycastHit Hit3D;
}

public abstract class Gesture
{
	public Vector2 Position;
	public Vector2 StartPosition;
	public ScreenRaycastData Raycast;
}

public abstract class DiscreteGesture : Gesture
{
}

public abstract class ContinuousGesture : Gesture
{
	public ContinuousGesturePhase Phase { get; internal set; }
}

public class TapGesture : DiscreteGesture
{
}

public class LongPressGesture : DiscreteGesture
{
}

public class SwipeGesture : DiscreteGesture
{
	public FingerGestures.SwipeDirection Direction;
}

public class DragGesture : ContinuousGesture
{
	public Vector2 DeltaMove;
}

public class PinchGesture : ContinuousGesture
{
	public float Delta;
	public float Gap;
}

// one finger as seen by one recognizer/detector
public class TrackedFinger
{
	public int Id;
	public bool IsDown;
	public Vector2 Position;
	public Vector2 PreviousPosition;
	public Vector2 StartPosition;
	public float StartTime;
}

// reads Input touches once per Update of its owner: fingers down, just down, just up (an Ended touch is up)
public class FingerTracker
{
	public List<TrackedFinger> Down = new List<TrackedFinger>();
	public List<TrackedFinger> JustDown = new List<TrackedFinger>();
	public List<TrackedFinger> JustUp = new List<TrackedFinger>();

	public void Refresh()
	{
		JustDown.Clear();
		JustUp.Clear();
		List<TrackedFinger> tStill = new List<TrackedFinger>();
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch tTouch = Input.GetTouch(i);
			if (tTouch.phase == TouchPhase.Ended || tTouch.phase == TouchPhase.Canceled)
				continue;
			TrackedFinger tFinger = Down.Find(f => f.Id == tTouch.fingerId);
			if (tFinger == null)
			{
				tFinger = new TrackedFinger { Id = tTouch.fingerId, IsDown = true, Position = tTouch.position, StartPosition = tTouch.position, StartTime = Time.time };
				JustDown.Add(tFinger);
			}
			tFinger.PreviousPosition = JustDown.Contains(tFinger) ? tTouch.position : tFinger.Position;
			tFinger.Position = tTouch.position;
			tStill.Add(tFinger);
		}
		foreach (TrackedFinger tFinger in Down)
		{
			if (!tStill.Contains(tFinger))
			{
				tFinger.IsDown = false;
				tFinger.PreviousPosition = tFinger.Position;
				JustUp.Add(tFinger);
			}
		}
		Down = tStill;
	}

	public static Vector2 Average(List<TrackedFinger> pFingers, bool pStart)
	{
		Vector2 tSum = Vector2.zero;
		foreach (TrackedFinger tFinger in pFingers)
			tSum += pStart ? tFinger.StartPosition : tFinger.Position;
		return pFingers.Count > 0 ? tSum / pFingers.Count : Vector2.zero;
	}

	// what the main camera's ray at a screen point hits
	public static ScreenRaycastData RaycastAt(Vector2 pPosition)
	{
		ScreenRaycastData tData = new ScreenRaycastData();
		Camera tCam = Camera.main;
		RaycastHit tHit;
		if (tCam != null && Physics.Raycast(tCam.ScreenPointToRay(pPosition), out tHit))
			tData.Hit3D = tHit;
		return tData;
	}
}
