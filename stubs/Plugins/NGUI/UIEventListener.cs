// Stand-in for NGUI UIEventListener and EventDelegate: NGUI event messages call the listener's delegates; delegate lists run callbacks
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NGUI event messages such as OnClick or OnDrag reach this component, which passes its own
/// GameObject to the matching delegate. EventDelegate.Add skips a callback already in the list, and
/// Execute runs a copy of the list.
/// </summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public object parameter;
	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VoidDelegate onDragStart;
	public VectorDelegate onDrag;
	public VoidDelegate onDragEnd;

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnPress(bool pIsPressed) { if (onPress != null) onPress(gameObject, pIsPressed); }
	void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
	void OnDrag(Vector2 pDelta) { if (onDrag != null) onDrag(gameObject, pDelta); }
	void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }

	public static UIEventListener Get(GameObject pGo)
	{
		UIEventListener tListener = pGo.GetComponent<UIEventListener>();
		if (tListener == null)
			tListener = pGo.AddComponent<UIEventListener>();
		return tListener;
	}
}

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback pCallback)
	{
		mCallback = pCallback;
	}

	public bool isValid
	{
		get { return mCallback != null; }
	}

	public bool Execute()
	{
		if (mCallback == null)
			return false;
		mCallback();
		return true;
	}

	public static EventDelegate Add(List<EventDelegate> pList, Callback pCallback)
	{
		if (pList == null)
			return null;
		EventDelegate tExisting = pList.Find(tDel => tDel.mCallback == pCallback);
		if (tExisting != null)
			return tExisting;
		EventDelegate tNew = new EventDelegate(pCallback);
		pList.Add(tNew);
		return tNew;
	}

	public static void Execute(List<EventDelegate> pList)
	{
		if (pList == null)
			return;
		foreach (EventDelegate tDel in pList.ToArray())
			tDel.Execute();
	}
}
