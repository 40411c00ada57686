/*
 * Drives the main cover scene. InitUI loads a device-matched background and hides some buttons
 * while nudging others inward. It wires click and press handlers to the music switch and sprite
 * buttons, and hides the scene character; CleanUI removes those handlers again. PlayStart enters
 * the Play state, starts map-and-home music, shows the app shelf and reveals the start button;
 * PlayEnd leaves Play, hides the shelf and may play a start sound. The private play status is
 * shared by the back handler, touch gating and the parental gate coroutine, which moves it away
 * from Play while a check runs so touches and the back key are refused.
 */
using UnityEngine;
using System.Collections;
using RenreRia.DressOrganization;

[AddComponentMenu("Game/Global/Scene Manager - Main")]
public class GameMainSceneManager : GameSceneManagerBase
{
	/// <summary>
	/// Play is the only state in which UI touches are allowed and the back key quits;
	/// VerifyParentalGate covers a running gate check.
	/// </summary>
	private enum PlayStatus
	{
		None,
		Play,
		VerifyParentalGate
	}

	public string backgroundResourceName = "cover_page_bg";

	private PlayStatus mPlayStatus;
	public AudioClip startAudio;

	private GameUISwitchSpriteIDButton mMusicButton;
	private RenreRia.GlobalCommon.TallenorUITransitionPlayer mStartButtonTransPlayer;

	protected override void InitSceneElementTypes()
	{
		base.InitSceneElementTypes();
		// Adds UI to the element types this scene owns, on top of those set by the base class.
		mOwnedSceneElementTypes |= RenreRia.SceneManagement.TallenorSceneManagerBase.SceneElementType.UI;
	}

	protected override void InitUI()
	{
		Debug.Log("注 初始化UI");
		
		base.InitUI();
		

		// BG
		Transform bgTransform = GameObject.Find("BackGround").transform;
		if(bgTransform!=null)
		{
			Texture bgTexture = RenreRia.GlobalCommon.TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture>(backgroundResourceName);
			if(bgTexture!=null)
			{
				bgTransform.GetComponent<UITexture>().mainTexture = bgTexture;
				bgTransform.GetComponent<UITexture>().uvRect = new Rect(0f, 0f, 1f, 1f);
                // Shows the whole texture on a widget fixed at 1366 by 768, whichever
                // device-specific resource was loaded.
                bgTransform.GetComponent<UITexture>().SetDimensions(1366, 768);
			}
		}
		

		// switch button
		mMusicButton = mUiRootTrans.GetComponentInChildren<GameUISwitchSpriteIDButton>();
		mMusicButton.onWidgetClicked += OnSwitchSpriteButtonClicked;
		mMusicButton.onWidgetPressed += OnSwitchSpriteButtonPressed;
		
		// With the parental gate on, the music switch moves 5% toward the centre while keeping its
		// side: x = -400 becomes -380.
		if(GamePluginManager.ShareManager.IsParentalGateEnabled)
		{
			Vector3 tempMusicButtonMove = mMusicButton.transform.localPosition;
			float tempMoveX = Mathf.Abs(tempMusicButtonMove.x) * 19.0f / 20.0f;
			if(tempMusicButtonMove.x > 0)
			{
				tempMusicButtonMove.x = tempMoveX;
			}
			else
			{
				tempMusicButtonMove.x = -tempMoveX;
			}
			mMusicButton.transform.localPosition = tempMusicButtonMove;
		}

		// parental gate button
		GameUISpriteIDButton[] spriteButtons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
		for(int i = 0; i < spriteButtons.Length; ++ i)
		{
			GameUISpriteIDButton spriteButton = spriteButtons[i];
			switch(spriteButton.buttonId)
			{
			// These two buttons are hidden and, through continue, never get click or press
			// handlers.
			case GameButtonId.Main_MoreGame:
				spriteButton.gameObject.SetActive(false);
				continue;
			case GameButtonId.Main_Facebook:
				spriteButton.gameObject.SetActive(false);
				continue;
			case GameButtonId.Main_Contest:
			// Contest and music buttons move inward by 5% whether or not the gate is enabled; x =
			// 200 becomes 190.
			case GameButtonId.Common_Music:
				Vector3 tempContestButtonMove = spriteButton.transform.localPosition;
				float tempContestMoveX = Mathf.Abs(tempContestButtonMove.x) * 19.0f / 20.0f;
				if(tempContestButtonMove.x > 0)
				{
					tempContestButtonMove.x = tempContestMoveX;
				}
				else
				{
					tempContestButtonMove.x = -tempContestMoveX;
				}
				spriteButton.transform.localPosition = tempContestButtonMove;
                break;
			}
			
			if(spriteButton.buttonId == GameButtonId.Main_Start)
			{
				mStartButtonTransPlayer = spriteButton.GetComponent<RenreRia.GlobalCommon.TallenorUITransitionPlayer>();
				if(mStartButtonTransPlayer != null)
				{
					// The start button stays hidden until PlayStart activates it and plays its
					// appear transition.
					mStartButtonTransPlayer.gameObject.SetActive(false);
				}
			}

			spriteButton.onWidgetClicked += OnSpriteButtonClicked;
			spriteButton.onWidgetPressed += OnSpriteButtonPressed;
		}

		// Stops the character idle animation and hides the character root, so the cover page shows
		// no character.
		TallenorDressController.SharedController.StopCharacterIdleAnimation(true);
		GameMainController.SharedController.SceneCharacterRootTrans.gameObject.SetActive(false);
	}

	protected override void CleanUI()
	{
		if(mUiRootTrans != null)
		{
			// Removes exactly the handlers InitUI added, before the base cleanup runs.
			mMusicButton.onWidgetClicked -= OnSwitchSpriteButtonClicked;
			mMusicButton.onWidgetPressed -= OnSwitchSpriteButtonPressed;

			// parental gate button
			GameUISpriteIDButton[] spriteButtons = mUiRootTrans.GetComponentsInChildren<GameUISpriteIDButton>();
			for(int i = 0; i < spriteButtons.Length; ++ i)
			{
				GameUISpriteIDButton spriteButton = spriteButtons[i];
				spriteButton.onWidgetClicked -= OnSpriteButtonClicked;
				spriteButton.onWidgetPressed -= OnSpriteButtonPressed;
			}
		}
		
		base.CleanUI();
	}

	public override void SwitchSceneSound(bool pEnabled)
	{
		base.SwitchSceneSound(pEnabled);
		
		mMusicButton.IsOn = pEnabled;

		// The switch's own click sound is disabled while scene sound is on and enabled while it is
		// off.
		mMusicButton.GetComponent<UIPlaySound>().enabled = !pEnabled;
	}

	protected override void PlayStart()
	{
		Debug.Log("注 GameMainSceneManager, Scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        base.PlayStart();
		
		mPlayStatus = PlayStatus.Play;
		
		// Config BG Music
		GameMainController.SharedController.PlayBgMusic(GameData.SharedData.BgMusicResourceName(GameBgMusicType.MapAndHome), true);
		
		// Config Shelf Status
		mGameMainController.ShowOrHideAppShelf(true);

		if(mStartButtonTransPlayer != null)
		{
			mStartButtonTransPlayer.gameObject.SetActive(true);
			mStartButtonTransPlayer.Appear();
		}
	}
	protected override void PlayEnd()
	{
		// Leaving Play first makes AllowUITouch false, so further button presses are ignored
		// during the exit.
		mPlayStatus = PlayStatus.None;
		
		mGameMainController.ShowOrHideAppShelf(false);
		
		// Start cheering
		if(mMainController.MusicIsOn
		   && startAudio != null 
		   && GetComponent<AudioSource>() != null)
		{
			GetComponent<AudioSource>().PlayOneShot(startAudio);
		}
		
		base.PlayEnd();
	}

	public override bool ProcessBackEvent()
	{
		if(base.ProcessBackEvent())
		{
			return true;
		}
		// During a parental gate check, or after PlayEnd, the back key is left unhandled.
		if (mPlayStatus != PlayStatus.Play)
		{
			return false;
		}
		// In Play, back calls onGameQuit on the current Android activity through JNI and reports
		// the event as consumed.
		new AndroidJavaClass("com.jalvivex.mhszd.UnityPlayerActivity").GetStatic<AndroidJavaObject>("currentActivity").Call("onGameQuit");
		return true;
	}

	protected override bool ProcessButtonClick(IGameUIButtonIdentifier pButton)
	{
        Debug.Log("注 Main的按钮"+ pButton.ButtonId);
		bool result = true;
        switch (pButton.ButtonId)
        {
            case GameButtonId.Main_Start:
						// Registers the map as the next scene, then ends play for this one.
						GameMainController.SharedController.WillSwitchNextScene(GameSceneId.Map);
						PlayEnd();
                break;
            case GameButtonId.Main_ForParents:
                // These actions run only after the parental gate passes, unlike Contest, which
                // opens directly.
                StartCoroutine(VerifyParentalGateAndProcessAction(GamePluginManager.ShareManager.ShowForParents));
                break;
            case GameButtonId.Main_Contest:
                GamePluginManager.ShareManager.WebViewShowContest();
                break;
            case GameButtonId.Main_MoreGame:
                StartCoroutine(VerifyParentalGateAndProcessAction(GamePluginManager.ShareManager.WebViewShowMoreGames));
                break;
            case GameButtonId.Main_Facebook:
                StartCoroutine(VerifyParentalGateAndProcessAction(GamePluginManager.ShareManager.WebViewShowFacebook));
                break;
            case GameButtonId.Main_TermsOfUse:
                StartCoroutine(VerifyParentalGateAndProcessAction(GamePluginManager.ShareManager.ShowTermsOfUse));
                break;
            default:
				result = false;
                break;
		}

		if(!result)
		{
			// Ids not handled here go to the base class.
			result = base.ProcessButtonClick(pButton);
		}
		
		return result;
	}

	private IEnumerator VerifyParentalGateAndProcessAction(System.Action pAction)
	{
		// A null action does nothing and leaves the status unchanged.
		if(pAction != null)
		{
			mPlayStatus = PlayStatus.VerifyParentalGate;
			
			// With the gate disabled the action counts as verified at once; otherwise the
			// coroutine waits for the gate coroutine and takes the verdict from its callback.
			bool isVerifyed = !GamePluginManager.ShareManager.IsParentalGateEnabled;
			if(!isVerifyed)
			{
				yield return StartCoroutine(GamePluginManager.ShareManager.ShowParentalGate((bool pIsverified) => {
					isVerifyed = pIsverified;
				}));
			}
			if(isVerifyed)
			{
				pAction();
			}
			
			// Status returns to Play whether or not verification succeeded.
			mPlayStatus = PlayStatus.Play;
		}
	}
	
	protected override bool AllowUITouch
	{
		get
		{
			// Touch is allowed only in Play and when the base class also allows it.
			return mPlayStatus == PlayStatus.Play && base.AllowUITouch;
		}
	}
}
