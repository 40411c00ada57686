using System;
using System.Collections;

using RenreRia.GlobalCommon;

using UnityEngine;

/// <summary>
/// Game invitation present.
/// </summary>
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Game/Common/Invitation Present")]
public class GameInvitationPresent : MonoBehaviour
{
	public GameObject popupObjectPrefab;
	private TallenorUITransitionPlayer mPopupPanel;
	public AudioClip popupSound;
	private bool mPopupIsShowing;

	public GameObject tipObjectPrefab;
	public AudioClip tipSound;
	private Vector3 mTipPos;

	/// <summary>
	/// The finished state.
	/// </summary>
	public enum FinishedState
	{
		None = 0,
		Closed,
		EnterScene,
	}
	private FinishedState mFinishedState;

	private GameMainController mMainController;
	private GameData mData;

	/// <summary>
	/// Presents the invitation.
	/// </summary>
	/// <returns>The invitation.</returns>
	/// <param name="pPresentTimes">P present times.</param>
	/// <param name="pTipPos">P tip position.</param>
	/// <param name="pOnPresentPopupClosed">P on present popup closed.</param>
	public IEnumerator PresentInvitation(int pPresentTimes, Vector3 pTipPos, Action<FinishedState> pOnPresentPopupClosed)
	{
		// main ctrl
		mMainController = GameMainController.SharedController;
		mData = GameData.SharedData;

		// get tip pos
		var _hierarchyRootTrans = mMainController.ScreenRootTrans;
		// Turns the tip position, offset by the root's world position, into the screen root's
		// local space, where the panel is placed.
		mTipPos = _hierarchyRootTrans.InverseTransformPoint(pTipPos + _hierarchyRootTrans.root.position);

		// init member
		mPopupPanel = null;
		mFinishedState = FinishedState.None;

		// wait for frame end
		yield return new WaitForEndOfFrame();

		// present invitations
		while (pPresentTimes > 0)
		{
			// Waits frame by frame while another popup holds the screen. The loop ends after one
			// popup, so pPresentTimes is never decreased.
			if (!mMainController.ScreenPopupIsShowing)
			{
				// lock screen
				mMainController.ScreenPopupIsShowing = true;

				// create popup object
				var _popupObj = TallenorGlobalDefs.AddChild(_hierarchyRootTrans.gameObject, popupObjectPrefab);

				// get popup panel
				mPopupPanel = _popupObj.GetComponent<TallenorUITransitionPlayer>();

				// Match the tip's depth to the panel so the shrink toward the tip only moves it in
				// X and Y.
				mTipPos.z = mPopupPanel.transform.localPosition.z;

				// add listeners
				var _buttons = mPopupPanel.GetComponentsInChildren<GameUISpriteIDButton>();
				foreach (var _btn in _buttons)
				{
					_btn.onWidgetClicked += OnSpriteButtonClicked;
					_btn.onWidgetPressed += OnSpriteButtonPressed;
				}

				// show outside mask
				mMainController.MainScreenMask.ColliderEnabled = true;
				mMainController.MainScreenMask.onMaskClicked += OnPopupOutsideClicked;
				mMainController.ScreenFadeMask(new Color(0, 0, 0, 0.5f), 0.3f);

				// play panel appear animation
				mPopupPanel.Appear();

				// play popup sound
				if (mMainController.MusicIsOn)
				{
					GetComponent<AudioSource>().PlayOneShot(popupSound);
				}

				// wait for popup disappear
				while (!mPopupPanel.IsHided)
				{
					yield return new WaitForEndOfFrame();
				}

				// Detach the mask handler before destroying, so later mask clicks don't reach this
				// object.
				mMainController.MainScreenMask.onMaskClicked -= OnPopupOutsideClicked;

				// clear member
				mPopupPanel = null;

				// destroy associated game object
				Destroy(_popupObj);

				// unlock screen
				mMainController.ScreenPopupIsShowing = false;

				// break;
				break;
			}

			// wait for one frame
			yield return new WaitForEndOfFrame();
		}

		// invitation increments
		mData.InvitationAddRemainingTimes(pPresentTimes);

		// invitation finished
		if (pOnPresentPopupClosed != null)
		{
			// Stays None when the popup was closed by an outside click or the back event, or when
			// pPresentTimes is zero or less.
			pOnPresentPopupClosed.Invoke(mFinishedState);
		}
			
		// destroy self
		Destroy(gameObject);
	}

	private void OnPopupOutsideClicked()
	{
		if (mPopupPanel == null)
		{
			return;
		}

		// Ignores clicks until the appear animation finishes, so one popup can't start closing
		// twice.
		if (!mPopupPanel.IsShowed)
		{
			return;
		}

		StartCoroutine(ClosePopupByTipPosion());
	}

	private void OnSpriteButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
	{
		var _btn = (GameUISpriteIDButton)pButton;

		if (_btn.buttonId == GameButtonId.Invitation_Go)
		{
			// Set the state before closing, because the closing coroutine hands it to the
			// callback.
			mFinishedState = FinishedState.EnterScene;

			OnPopupOutsideClicked();
		}

		if (_btn.buttonId == GameButtonId.Invitation_Later)
		{
			mFinishedState = FinishedState.Closed;

			OnPopupOutsideClicked();
		}
	}

	private void OnSpriteButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown)
	{
		pButton.Pressed = pIsDown;
	}

	/// <summary>
	/// Processes the back event.
	/// </summary>
	public void ProcessBackEvent()
	{
		OnPopupOutsideClicked();
	}

	/// <summary>
	/// Moves the panel by its X scale: at 1 it sits at its first position, at 0 on the tip, and at
	/// 0.5 halfway between.
	/// </summary>
	private IEnumerator ClosePopupByTipPosion()
	{
		if (mPopupPanel != null)
		{
			// popup outside mask off
			mMainController.MainScreenMask.ColliderEnabled = false;
			mMainController.ScreenFadeMask(Color.clear, 0.3f);

			// panel disappear animation
			mPopupPanel.Disappear();

			// get append animation
			var _animClip = mPopupPanel.GetComponent<Animation>().GetClip(mPopupPanel.disappearAnimationClip);
			if (_animClip != null)
			{
				var _panelTrans = mPopupPanel.transform;

				// backup first frame position info
				var _firstFramePos = _panelTrans.localPosition;

				// play sround shrink animation with animation clip		
				while (!mPopupPanel.IsHided)
				{	
					yield return new WaitForEndOfFrame();

					// PresentInvitation clears the panel once it is hidden, so stop here.
					if (mPopupPanel == null)
					{
						yield break;
					}

					// set panel local position
					_panelTrans.localPosition = Vector3.Lerp(mTipPos, _firstFramePos, _panelTrans.localScale.x);
				}

				// wait for one frame
				yield return null;
			}
		}
	}
}
