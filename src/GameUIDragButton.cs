/*
 * A draggable icon button. Pressing it swaps to the selected sprite and disables its collider.
 * During a drag the icon follows the touch point, clamped to a screen region and converted to
 * world space through the UI camera. When the drag ends, a coroutine tweens the icon back to its
 * origin over 0.3 seconds, then restores the normal sprite and the collider. ItemData supplies
 * both sprite names and the origin position, so it should be set before any press.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class GameUIDragButton : MonoBehaviour
{
	#region public values
	public UISprite buttonAtlas;
	
	public Vector3 normalScale = Vector3.one;
	/// <summary>
	/// Neither scale field is read by the code shown.
	/// </summary>
	public Vector3 selectedScale = Vector3.one * 1.2f;
	
	public bool pixelSnap = true;
	
	public string iconNormalSpriteName;
	/// <summary>
	/// Set only through ItemData, unlike the public normal sprite name.
	/// </summary>
	private string iconSelectedSpriteName;
	#endregion
	
	#region private values
	private SpaItemPropModel mButtonData;
	
	private Camera mUICamera;
	
	private Vector3 mIconOriginPosition;
	private bool mAllowDrag =true;
	private bool mIsDraging;
	private bool mDragIsBreaked;
	#endregion
	
	#region monoBehaviour methods
	// Use this for initialization
	void Start()
	{
		Init();
		
	}

	// Update is called once per frame
	void Update()
	{
		
	}
	
	#endregion	
	
	#region virtual methods
	
	
	/// <summary>
	/// Init the current instance of this class.
	/// </summary>
	protected virtual void Init() {
		if (mUICamera == null) {
			// Takes the first Camera found on this GameObject or its parents, unless one was
			// already assigned through ObjectCamera.
			mUICamera = gameObject.GetComponentInParent<Camera> ();
		}
	}
	
	public virtual void OnPressItem(GameObject go, bool isPressed) {
		if (isPressed) {	//item be hold
			IconSprite.spriteName = iconSelectedSpriteName;
			gameObject.GetComponent<Collider>().enabled = false;
		} else {	//item released
			// While a drag is running, the release leaves the selected sprite and disabled
			// collider as they are; ResetDragIconPosition restores them after the return tween.
			if (!IsDragingItem)
			{
				IconSprite.spriteName = iconNormalSpriteName;
				gameObject.GetComponent<Collider>().enabled = true;
			}
		}
		if (pixelSnap) {			
			buttonAtlas.MakePixelPerfect();
		}
	}
	
	public virtual void OnDragItemStart(GameObject go){
		// All drag callbacks do nothing when dragging is disallowed, so the icon stays in place.
		if (!mAllowDrag) {
			return;
		}
		mIsDraging = true;
		mDragIsBreaked =false;
	}
	
	public virtual void OnDragItemUpdate(GameObject go, Vector2 delta) {
		if (!mAllowDrag) {
			return;
		}
		if (!mIsDraging) {
			return;
		}
		
		//limit range
		Vector3 tTouchPos = UICamera.currentTouch.pos;
		Vector2 tCurPos = new Vector2(tTouchPos.x, tTouchPos.y);
		// The clamped Vector2 becomes a Vector3 with z = 0 before the screen-to-world conversion.
		Vector3 tLimitPos = LimitRange(tCurPos);
		
		Vector3 tWorldPos = mUICamera.ScreenToWorldPoint(tLimitPos);
		
		IconSprite.transform.position = tWorldPos;
	}
	
	public virtual void OnDragItemEnd(GameObject go){
		if (!mAllowDrag) {
			return;
		}
		
		// The icon is reset in a coroutine so the reset can wait for the end of the frame and for
		// the tween.
		StartCoroutine(ResetDragIconPosition());
	}
	
	protected virtual void InitTarget() {
		//find icon
		UISprite[] tAllSprite = gameObject.GetComponentsInChildren<UISprite>();
		foreach (UISprite tSprite in tAllSprite) {
			string tName = tSprite.name.ToLower();
			
			// Only fills buttonAtlas when it is unset, and keeps the first child sprite whose
			// lower-cased name contains "icon".
			if (buttonAtlas == null && tName.Contains("icon")) {
				buttonAtlas = tSprite;
			}
		}
		
	}
	
	#endregion	
	
	#region properties
	
	public UISprite IconSprite {
		get {
			// Searches for the icon lazily the first time it is needed; the result can still be
			// null if no child sprite matches.
			if (buttonAtlas == null) {
				InitTarget();
			}
			
			return buttonAtlas; 
		}
	}
	
	public UIAtlas ItemUiAtlas {
		get {
			return IconSprite.atlas;
		}
		set {
			if (IconSprite!=null && IconSprite.atlas != value) {
				IconSprite.atlas = value;
			}
		}
		
	}	
	
	public SpaItemPropModel ItemData {
		get {
			return mButtonData;
		}
		set {
			mButtonData = value;
			
			// The value must be non-null, because its fields are read right away.
			iconNormalSpriteName = mButtonData.textureUI;
			iconSelectedSpriteName = mButtonData.textureProp;
			
			IconSprite.spriteName = iconNormalSpriteName;
			mIconOriginPosition = mButtonData.texturePos;
			
			if (pixelSnap) {			
				buttonAtlas.MakePixelPerfect();
			}
		}
	}	
	
	public Camera ObjectCamera {
		get {	return mUICamera; }
		set {	mUICamera = value; }		
	}
	
	public bool AllowDragItem {
		get{	return mAllowDrag; }
		set{	mAllowDrag = value; }
	}
	
	public bool IsDragingItem {
		get{	return mIsDraging; }
	}
	
	public bool DragIsBreaked {
		get{	return mDragIsBreaked; }
		set{
			mDragIsBreaked = value;
			// Setting this to true snaps the icon straight back to its origin, with no tween.
			// Setting it to false only stores the flag.
			if (mDragIsBreaked) {
				StopDrag();
			}
		}
	}
	#endregion
	
	#region public methods
	
	/// <summary>
	/// update the DragIcon localPosition.
	/// </summary>
	/// <param name="pLocalPosition">P local position.</param>
	public void UpdateDragIconPosition(Vector3 pLocalPosition) {
		IconSprite.transform.localPosition = pLocalPosition;
	}
	
	#endregion
	
	#region private methods
	
	/// <summary>
	/// Resets the icon sprite position.
	/// </summary>
	private IEnumerator ResetDragIconPosition()
	{
		yield return new WaitForEndOfFrame();
		mIsDraging = false;
		mDragIsBreaked = false;
		
		iTween.MoveTo(IconSprite.gameObject,iTween.Hash(
				"position",mIconOriginPosition,
				"islocal",true,
				"time",0.3f));
		// Waits for the same 0.3 seconds as the tween, so the sprite and collider are restored
		// only once the icon is back.
		yield return new WaitForSeconds(0.3f);
		IconSprite.spriteName = iconNormalSpriteName;
		gameObject.GetComponent<Collider>().enabled = true;
		
		if (pixelSnap) {			
			buttonAtlas.MakePixelPerfect();
		}
	}
	
	private void StopDrag() {
		if (!mAllowDrag) {
			return;
		}
		mIsDraging =false;
		// Unlike the end-of-drag reset, this moves the icon at once and leaves the sprite and
		// collider as they are.
		UpdateDragIconPosition(mIconOriginPosition);
	}
	
	private Vector2 LimitRange(Vector2 pCurrentPosition) {
		// Keeps the icon between 10% and 80% of the screen width and 5% to 95% of its height; for
		// a 1000×600 screen, x is clamped to 100–800 and y to 30–570.
		pCurrentPosition.x = Mathf.Clamp(pCurrentPosition.x, Screen.width*0.1f, Screen.width*0.8f);
		pCurrentPosition.y = Mathf.Clamp(pCurrentPosition.y, Screen.height*0.05f, Screen.height*0.95f);
		return pCurrentPosition;
	}
	
	#endregion
}
