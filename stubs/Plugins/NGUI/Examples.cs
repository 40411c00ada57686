// Stand-in for NGUI example scripts (WindowAutoYaw, LookAtTarget, UISpriteAnimation, UIDragDropItem): small components doing their job (the drag-drop item only keeps its field)
using System.Collections.Generic;
using UnityEngine;

// turns the object towards the viewer by its horizontal place on the interface camera; xawAmount (local addition) is a fixed pitch
public class WindowAutoYaw : MonoBehaviour
{
	public Camera uiCamera;
	public float yawAmount = 20f;
	public float xawAmount = 0f;

	void Update()
	{
		if (uiCamera == null)
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		if (uiCamera == null)
			return;
		Vector3 tViewPos = uiCamera.WorldToViewportPoint(transform.position);
		transform.localRotation = Quaternion.Euler(xawAmount, (tViewPos.x * 2f - 1f) * yawAmount, 0f);
	}
}

// turns towards its target smoothly
public class LookAtTarget : MonoBehaviour
{
	public int level = 0;
	public Transform target;
	public float speed = 8f;

	void LateUpdate()
	{
		if (target == null || (target.position - transform.position).magnitude <= 0.001f)
			return;
		Quaternion tBefore = transform.rotation;
		transform.LookAt(target);
		Quaternion tLook = transform.rotation;
		transform.rotation = Quaternion.Lerp(tBefore, tLook, Mathf.Clamp01(speed * Time.deltaTime));
	}
}

// steps its UISprite through the atlas sprites whose names start with the prefix
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] protected int mFPS = 30;
	[SerializeField] protected string mPrefix = "";
	[SerializeField] protected bool mLoop = true;
	[SerializeField] protected bool mSnap = true;

	UISprite mSprite;
	List<string> mSpriteNames = new List<string>();
	float mDelta = 0f;
	int mIndex = 0;
	bool mActive = true;

	void Start()
	{
		mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite != null && mSprite.atlas != null)
		{
			foreach (UISpriteData tData in mSprite.atlas.spriteList)
			{
				if (string.IsNullOrEmpty(mPrefix) || tData.name.StartsWith(mPrefix))
					mSpriteNames.Add(tData.name);
			}
			mSpriteNames.Sort(string.CompareOrdinal);
		}
	}

	void Update()
	{
		if (!mActive || mSpriteNames.Count <= 1 || mFPS <= 0)
			return;
		mDelta += RealTime.deltaTime;
		float tRate = 1f / mFPS;
		if (tRate >= mDelta)
			return;
		mDelta -= tRate;
		if (++mIndex >= mSpriteNames.Count)
		{
			mIndex = 0;
			mActive = mLoop;
		}
		if (mActive)
		{
			mSprite.spriteName = mSpriteNames[mIndex];
			if (mSnap)
				mSprite.MakePixelPerfect();
		}
	}
}

public class UIDragDropItem : MonoBehaviour
{
	public bool cloneOnDrag = false;
}
