/*
 * Shows either the normal shadow and snow sprites or their selected counterparts, depending on a
 * Selected flag that Start resets to false.
 */
using UnityEngine;

using RenreRia.GlobalCommon;


public class GamePrinceCharacter : TallenorUISpriteButton {
	
	public UISprite shadowTarget;
	
	public UISprite snowTarget;
	
	public UISprite shadowSelectedTarget;
	
	public UISprite snowSelectedTarget;
	
	bool mSelected = false;


	void Start () {
		Selected = false;
	}
	
	public bool Selected
	{
		get {
			return mSelected;
		}
		
		set {
			// The normal and selected sprites are always switched in opposite directions, and any
			// target left unassigned is skipped by SetTargetActive.
			mSelected = value;
			SetTargetActive(shadowTarget, !value);
			SetTargetActive(snowTarget, !value);
			SetTargetActive(shadowSelectedTarget, value);
			SetTargetActive(snowSelectedTarget, value);
		}
	}
	
	void SetTargetActive(UISprite pTarget, bool pActive)
	{
		if (pTarget != null) {
			pTarget.gameObject.SetActive(pActive);
		}
	}
}
