// Stand-in for NGUI UICamera: the event source; the host and tests deliver interface clicks, presses and drags through Click/Press/Drag
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
	}

	public static RaycastHit lastHit;
	public static MouseOrTouch currentTouch = new MouseOrTouch();

	public bool useMouse = true;
	public bool useTouch = true;

	// false when the target is missing/inactive or every UICamera has input switched off (as the game does to block the interface)
	static bool Begin(GameObject pTarget)
	{
		if (pTarget == null || !pTarget.activeInHierarchy)
			return false;
		UICamera[] tCameras = FindObjectsOfType<UICamera>();
		bool tAccepts = tCameras.Length == 0;
		foreach (UICamera tCamera in tCameras)
			tAccepts |= tCamera.enabled && (tCamera.useMouse || tCamera.useTouch);
		if (!tAccepts)
			return false;
		Camera tCam = NGUITools.FindCameraForLayer(pTarget.layer);
		if (tCam == null)
			tCam = Camera.main;
		currentTouch = new MouseOrTouch();
		currentTouch.pos = tCam != null ? (Vector2)tCam.WorldToScreenPoint(pTarget.transform.position) : Vector2.zero;
		currentTouch.current = pTarget;
		RaycastHit tHit = new RaycastHit();
		tHit.point = pTarget.transform.position;
		tHit.collider = pTarget.GetComponent<Collider>();
		lastHit = tHit;
		return true;
	}

	// the touch is over: the next touch hits nothing of the interface unless it comes through here again
	static void End()
	{
		lastHit = new RaycastHit();
	}

	static void Send(GameObject pTarget, string pMessage, object pValue)
	{
		if (pTarget == null)
			return;
		if (pValue == null)
			pTarget.SendMessage(pMessage, SendMessageOptions.DontRequireReceiver);
		else
			pTarget.SendMessage(pMessage, pValue, SendMessageOptions.DontRequireReceiver);
	}

	public static bool Click(GameObject pTarget)
	{
		if (!Begin(pTarget))
			return false;
		currentTouch.pressed = pTarget;
		Send(pTarget, "OnPress", true);
		Send(pTarget, "OnPress", false);
		currentTouch.pressed = null;
		Send(pTarget, "OnClick", null);
		End();
		return true;
	}

	// a press stays on the target (lastHit kept) until Press(pTarget, false)
	public static bool Press(GameObject pTarget, bool pIsPressed)
	{
		if (!Begin(pTarget))
			return false;
		currentTouch.pressed = pIsPressed ? pTarget : null;
		Send(pTarget, "OnPress", pIsPressed);
		if (!pIsPressed)
			End();
		return true;
	}

	// pFramesPerStep: frames the finger rests after each step (a drag spans frames, as a player's does)
	public static bool Drag(GameObject pTarget, Vector2 pDelta, int pSteps, int pFramesPerStep = 0)
	{
		if (!Begin(pTarget))
			return false;
		pSteps = Mathf.Max(pSteps, 1);
		currentTouch.pressed = pTarget;
		Send(pTarget, "OnPress", true);
		Send(pTarget, "OnDragStart", null);
		Vector2 tStep = pDelta / pSteps;
		for (int i = 0; i < pSteps; i++)
		{
			currentTouch.delta = tStep;
			currentTouch.totalDelta += tStep;
			currentTouch.pos += tStep;
			Send(pTarget, "OnDrag", tStep);
			EngineHost.RunFrames(pFramesPerStep);
		}
		Send(pTarget, "OnDragEnd", null);
		currentTouch.pressed = null;
		Send(pTarget, "OnPress", false);
		End();
		return true;
	}
}
