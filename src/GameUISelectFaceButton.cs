/*
 * Opens a select-face popup under the screen root on click and marks the button of the saved face
 * type. A choice saves the new type, applies its face mode to GameFaceController and closes the
 * popup. Closing plays the disappear transition; only when it ends is the popup destroyed, the
 * screen mask hidden and onSelectFacePopupFinished raised. mPopup doubles as the open flag, so
 * another open request while one is up does nothing. UpdateCharacterInfo waits for the face
 * controller, sets the saved face mode if nothing is playing yet, and waits until it plays.
 */
using System;
using System.Collections;
using UnityEngine;
using RenreRia.GlobalCommon;

// Beside the Role_Plastic button: a click opens the popup of SelectFaceButtons;
// choosing one saves that face type and gives the character its face.
public class GameUISelectFaceButton : MonoBehaviour
{
	public GameObject selectFacePopupPrefab;
	public Action onSelectFacePopupFinished;

	private TallenorUITransitionPlayer mPopup;
	private SelectFaceButton[] mFaceButtons;
	/// <summary>
	/// True from Disappear until the popup is destroyed; it blocks further face clicks and repeat
	/// closes during the transition.
	/// </summary>
	private bool mPopupIsClosing;

	void OnClick()
	{
		ShowSelectFacePopup();
	}

	public void ShowSelectFacePopup()
	{
		if (mPopup != null)
		{
			return;
		}

		GameMainController tMainController = GameMainController.SharedController;
		mPopup = TallenorGlobalDefs.AddChild(tMainController.ScreenRootTrans.gameObject, selectFacePopupPrefab).GetComponent<TallenorUITransitionPlayer>();
		mPopup.onUIDisappeared += OnPopupDisappeared;
		mPopupIsClosing = false;

		GameSelectFaceType tSelectedType = GameData.SharedData.SelectedFaceType;
		mFaceButtons = mPopup.GetComponentsInChildren<SelectFaceButton>();
		foreach (SelectFaceButton tButton in mFaceButtons)
		{
			// Only the button matching the saved type starts selected.
			tButton.Selected = tButton.gameSelectFaceType == tSelectedType;
			UIEventListener.Get(tButton.gameObject).onClick = OnFaceButtonClicked;
		}

		tMainController.ShowScreenMask(true);
		mPopup.Appear();
	}

	public bool ProcessBackEvent()
	{
		if (mPopup == null)
		{
			return false;
		}

		ClosePopup();
		return true;
	}

	// a face not yet given to the character (first start) is given now
	public IEnumerator UpdateCharacterInfo()
	{
		while (GameFaceController.SharedController == null)
		{
			yield return null;
		}

		GameFaceController tFaceController = GameFaceController.SharedController;
		if (tFaceController.mPlayStatus == GameFaceController.PlayStatus.None)
		{
			GameData tData = GameData.SharedData;
			tFaceController.SelectFaceMode = tData.SelectFaceModes(tData.SelectedFaceType);
		}

		// The coroutine ends only once the face reaches Playing.
		while (tFaceController.mPlayStatus != GameFaceController.PlayStatus.Playing)
		{
			yield return null;
		}
	}

	void OnFaceButtonClicked(GameObject pButtonObj)
	{
		if (mPopupIsClosing)
		{
			return;
		}

		SelectFaceButton tChosen = pButtonObj.GetComponent<SelectFaceButton>();
		foreach (SelectFaceButton tButton in mFaceButtons)
		{
			tButton.Selected = tButton == tChosen;
		}

		GameData tData = GameData.SharedData;
		tData.SelectedFaceType = tChosen.gameSelectFaceType;
		tData.SaveRecord();
		GameFaceController.SharedController.SelectFaceMode = tData.SelectFaceModes(tChosen.gameSelectFaceType);

		ClosePopup();
	}

	private void ClosePopup()
	{
		if (mPopupIsClosing)
		{
			return;
		}

		mPopupIsClosing = true;
		mPopup.Disappear();
	}

	void OnPopupDisappeared(TallenorUITransitionPlayer pPopup)
	{
		pPopup.onUIDisappeared -= OnPopupDisappeared;
		Destroy(pPopup.gameObject);
		mPopup = null;
		GameMainController.SharedController.ShowScreenMask(false);

		if (onSelectFacePopupFinished != null)
		{
			onSelectFacePopupFinished();
		}
	}
}
