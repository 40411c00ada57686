// Stand-in for NGUI UIPanel (clip region/offset), UIScrollView (Scroll moves the content) and SpringPanel (springs a panel to a position)
using System;
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	public int depth = 0;

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public float scrollWheelFactor = 0.25f;

	// moves the content like NGUI's wheel scrolling: a positive amount moves it back along the axis (≈40 px per unit of factor×amount)
	public void Scroll(float pDelta)
	{
		if (!enabled || !gameObject.activeInHierarchy || scrollWheelFactor == 0f)
			return;
		SpringPanel tSpring = GetComponent<SpringPanel>();
		if (tSpring != null)
			tSpring.enabled = false;
		Vector2 tAxis = movement == Movement.Horizontal ? new Vector2(1f, 0f) : movement == Movement.Vertical ? new Vector2(0f, 1f) : movement == Movement.Custom ? customMovement : new Vector2(1f, 1f);
		// The content moves at once by the whole amount, with no scrollbar update. NGUI's Scroll
		// only adds to a pending scroll amount that LateUpdate turns into momentum over later
		// frames.
		MoveRelative(tAxis * (-pDelta * scrollWheelFactor * 40f));
	}

	public void MoveRelative(Vector3 pRelative)
	{
		transform.localPosition += pRelative;
		UIPanel tPanel = GetComponent<UIPanel>();
		if (tPanel != null)
			tPanel.clipOffset = new Vector2(tPanel.clipOffset.x - pRelative.x, tPanel.clipOffset.y - pRelative.y);
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPanel current;

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPanel Begin(GameObject pGo, Vector3 pPos, float pStrength)
	{
		SpringPanel tSpring = pGo.GetComponent<SpringPanel>();
		if (tSpring == null)
			tSpring = pGo.AddComponent<SpringPanel>();
		tSpring.target = pPos;
		tSpring.strength = pStrength;
		tSpring.onFinished = null;
		tSpring.enabled = true;
		return tSpring;
	}

	void Update()
	{
		float tDelta = Math.Min(RealTime.deltaTime, 1f);
		Vector3 tBefore = transform.localPosition;
		// NGUIMath.SpringLerp: per millisecond the gap shrinks by strength/1000
		float tFactor = 1f - (float)Math.Pow(1f - 0.001f * strength, Math.Round(tDelta * 1000f));
		Vector3 tAfter = Vector3.Lerp(tBefore, target, tFactor);
		bool tTrigger = false;
		// The spring snaps to its target within a fixed squared distance of 0.01. NGUI's
		// SpringPanel uses a threshold scaled from the distance it started at.
		if ((tAfter - target).sqrMagnitude < 0.01f)
		{
			tAfter = target;
			enabled = false;
			tTrigger = true;
		}
		transform.localPosition = tAfter;
		Vector3 tOffset = tAfter - tBefore;
		UIPanel tPanel = GetComponent<UIPanel>();
		if (tPanel != null)
			tPanel.clipOffset = new Vector2(tPanel.clipOffset.x - tOffset.x, tPanel.clipOffset.y - tOffset.y);
		if (tTrigger && onFinished != null)
		{
			current = this;
			onFinished();
			current = null;
		}
	}
}
