/*
 * Wraps the native plugin calls in a lazily created singleton. It turns their callback results
 * into coroutines that poll a local flag every frame until the callback fires. Fields track
 * whether an alert view or activity indicator is up, so the back key is withheld while either
 * shows. Each store request sits between a start and stop of the indicator. Init copies the app
 * link and resets the product info flag. Clean closes native views and, once
 * InitLocalNotifications has run, replaces all scheduled notifications with a single one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RenreRia.GlobalCommon;

// The game's layer over the phone's native services (NativeWebView, NativeAlertView, NativeActivityIndicator,
// NativePhotoAlbum, NativeLocalNotifications, NativeStoreKit, NativeSharing) and its platform settings.
public class GamePluginManager
{
	/// <summary>
	/// Created on the first read of ShareManager and kept in this static field.
	/// </summary>
	private static GamePluginManager mShareManager = null;

	public static GamePluginManager ShareManager
	{
		get
		{
			if (mShareManager == null)
				mShareManager = new GamePluginManager();
			return mShareManager;
		}
	}

	// the Play Store licence key is not part of the sources
	public static string AppPublicKey
	{
		get { return string.Empty; }
	}

	/// <summary>
	/// Filled by Init from the localized url_app_link.
	/// </summary>
	public string appLinkUrl;

	/// <summary>
	/// True only while ShowAlertView waits for the dismissal callback.
	/// </summary>
	private bool mAlertViewIsShowing = false;
	/// <summary>
	/// Keeps start and stop balanced: a repeated start or stop is ignored.
	/// </summary>
	private bool mActivityIndicatorIsShowing = false;
	/// <summary>
	/// Set by ShareContentCancelledByUser so WaitShareFinished stops waiting without the native
	/// callback.
	/// </summary>
	private bool mShareIsCancelled = false;
	/// <summary>
	/// Clean reschedules notifications only after InitLocalNotifications has set this.
	/// </summary>
	private bool mLocalNotificationsInited = false;
	/// <summary>
	/// Becomes true only when a product info request returns at least one product.
	/// </summary>
	private bool mStoreProductInfoIsUpdated = false;


	public void Init()
	{
		appLinkUrl = AppLink;
		mStoreProductInfoIsUpdated = false;
	}

	// leaving the game: close native views and remind the player of the daily present tomorrow
	public void Clean()
	{
		StopActivityIndicator();
		NativeWebView.Close();

		if (mLocalNotificationsInited)
		{
			NativeLocalNotifications.CancelAll();
			// Today's midnight plus one day plus 18 hours is 18:00 local time the next day.
			NativeLocalNotifications.Schedule(Localization.Get("txt_notification_daily_present"), DateTime.Today.AddDays(1).AddHours(18));
		}
	}

	#region Settings

	// the back key belongs to a native alert or indicator while one is showing
	public bool BackKeyIsTouched
	{
		// Unity reports the Android back key as Escape; GetKeyDown is true only in the frame the
		// key went down.
		get { return !mAlertViewIsShowing && !mActivityIndicatorIsShowing && Input.GetKeyDown(KeyCode.Escape); }
	}

	public bool ShouldCleanAssetsAfterSceneExited
	{
		get { return TallenorPlatformSpecialSettings.IsLowEndDevice; }
	}

	public bool MapSceneAllowGesture
	{
		get { return !TallenorPlatformSpecialSettings.IsLowEndDevice; }
	}

	public float ScreenshotScaleRatio
	{
		// Low-end devices take screenshots at half size.
		get { return TallenorPlatformSpecialSettings.IsLowEndDevice ? 0.5f : 1f; }
	}

	public string ForeWebCamDeviceName
	{
		get { return WebCamDeviceName(true); }
	}

	public string BackWebCamDeviceName
	{
		get { return WebCamDeviceName(false); }
	}

	// the front camera shows a mirrored picture
	public bool FrontFacingCameraIsReversed
	{
		get { return true; }
	}

	public bool BackFacingCameraIsReversed
	{
		get { return false; }
	}

	// the mainland China build: no Facebook
	public bool IsGFWCustomized
	{
		get { return TallenorPlatformSpecialSettings.Language == TallenorLanguage.ChineseSimplified; }
	}

	public bool IsSocialAvailable
	{
		get { return NativeSharing.IsSocialAvailable; }
	}

	public bool IsParentalGateEnabled
	{
		get { return TallenorPlatformSpecialSettings.Platform == TallenorPlatform.iOS; }
	}

	public string AppLink
	{
		get { return Localization.Get("url_app_link"); }
	}

	public string AppHyperlink
	{
		get { return "<a href=\"" + AppLink + "\">" + AppLink + "</a>"; }
	}

	private string WebCamDeviceName(bool pIsFrontFacing)
	{
		// The first camera whose facing matches wins. A device with only a back camera gives null
		// for ForeWebCamDeviceName.
		foreach (WebCamDevice tDevice in WebCamTexture.devices)
		{
			if (tDevice.isFrontFacing == pIsFrontFacing)
				return tDevice.name;
		}
		return null;
	}

	#endregion

	#region Alert View / Parental Gate / Activity Indicator

	public IEnumerator AlertViewShow(string pTitle, string pMessage, string pCancelButton, string pOtherButton = null, Action<int> pOnDismissed = null)
	{
		// The cancel button is always index 0, so index 1 in pOnDismissed means the other button.
		string[] tButtons = pOtherButton == null ? new string[] { pCancelButton } : new string[] { pCancelButton, pOtherButton };
		yield return ShowAlertView(pTitle, pMessage, tButtons, pOnDismissed);
	}

	// asks a multiplication with three answers after the cancel button: only the right one verifies
	public IEnumerator ShowParentalGate(Action<bool> pOnFinished)
	{
		// Range with ints excludes the maximum: both factors are 6..9 and the correct button is
		// 1..3.
		int tLeft = UnityEngine.Random.Range(6, 10);
		int tRight = UnityEngine.Random.Range(6, 10);
		int tCorrectIndex = UnityEngine.Random.Range(1, 4);
		string[] tButtons = new string[4];
		tButtons[0] = Localization.Get("txt_prompt_button_cancel");
		for (int i = 1; i < tButtons.Length; i++)
			tButtons[i] = (tLeft * (tRight + i - tCorrectIndex)).ToString();

		// Cancel reports index 0, which never equals the correct index 1..3, so cancelling fails
		// the gate.
		int tAnswer = 0;
		yield return ShowAlertView(Localization.Get("txt_prompt_title_parental_gate"),
		                           Localization.Get("txt_prompt_info_parental_gate") + " " + tLeft + " x " + tRight + " = ?",
		                           tButtons, (int pIndex) => { tAnswer = pIndex; });

		if (pOnFinished != null)
			pOnFinished(tAnswer == tCorrectIndex);
	}

	public void StartActivityIndicator(string pText)
	{
		// A second start while one shows keeps the first text.
		if (mActivityIndicatorIsShowing)
			return;

		mActivityIndicatorIsShowing = true;
		NativeActivityIndicator.Start(pText);
	}

	public void StopActivityIndicator()
	{
		if (!mActivityIndicatorIsShowing)
			return;

		mActivityIndicatorIsShowing = false;
		NativeActivityIndicator.Stop();
	}

	private IEnumerator ShowAlertView(string pTitle, string pMessage, string[] pButtons, Action<int> pOnDismissed)
	{
		// -1 means no answer yet; the loop runs until the callback stores an index of 0 or more.
		int tIndex = -1;
		mAlertViewIsShowing = true;
		NativeAlertView.Show(pTitle, pMessage, pButtons, (int pIndex) => { tIndex = pIndex; });
		while (tIndex < 0)
			yield return null;
		// Cleared before pOnDismissed runs, so the callback already sees the back key freed.
		mAlertViewIsShowing = false;

		if (pOnDismissed != null)
			pOnDismissed(tIndex);
	}

	#endregion

	#region Web Views

	public void ShowForParents()
	{
		NativeWebView.Show(Localization.Get("url_for_parents"));
	}

	public void ShowTermsOfUse()
	{
		NativeWebView.Show(Localization.Get("url_terms_of_use"));
	}

	public void WebViewShowContest()
	{
		NativeWebView.Show(Localization.Get("url_contest"));
	}

	public void WebViewShowMoreGames()
	{
		NativeWebView.Show(Localization.Get("url_more_games"));
	}

	public void WebViewShowFacebook()
	{
		NativeWebView.Show(Localization.Get("url_facebook"));
	}

	#endregion

	#region Local Notifications

	// a new version drops what the old one scheduled
	public void InitLocalNotifications(bool pRecordVersionIsChanged)
	{
		// Cancel previously scheduled notifications only when the recorded version changed.
		if (pRecordVersionIsChanged)
			NativeLocalNotifications.CancelAll();

		mLocalNotificationsInited = true;
		CleanLocalNotifications();
	}

	public void CleanLocalNotifications()
	{
		NativeLocalNotifications.ClearDelivered();
	}

	#endregion

	#region Sharing / Photo Album

	public IEnumerator ShareContentByMail(string pImagePath, string pTitle, string pContent, bool pIsHtml, string pToAddress = null)
	{
		// The sent flag is discarded; callers learn only that the share ended or was cancelled.
		yield return WaitShareFinished((Action<bool> pOnFinished) => NativeSharing.ShareByMail(pImagePath, pTitle, pContent, pIsHtml, pToAddress, pOnFinished));
	}

	public IEnumerator ShareContentByFacebook(string pImagePath, string pTitle, string pContent)
	{
		yield return WaitShareFinished((Action<bool> pOnFinished) => NativeSharing.ShareBySocial("facebook", pImagePath, pTitle, pContent, pOnFinished));
	}

	public IEnumerator ShareContentBySinaWeibo(string pImagePath, string pTitle, string pContent)
	{
		yield return WaitShareFinished((Action<bool> pOnFinished) => NativeSharing.ShareBySocial("sinaweibo", pImagePath, pTitle, pContent, pOnFinished));
	}

	public void ShareContentCancelledByUser()
	{
		mShareIsCancelled = true;
		NativeSharing.Cancel();
	}

	private IEnumerator WaitShareFinished(Action<Action<bool>> pShare)
	{
		bool tIsFinished = false;
		// Reset on entry so an earlier cancel cannot end this wait at once, and again on exit so
		// this cancel does not carry over.
		mShareIsCancelled = false;
		pShare((bool pIsSent) => { tIsFinished = true; });
		while (!tIsFinished && !mShareIsCancelled)
			yield return null;
		mShareIsCancelled = false;
	}

	public IEnumerator PhotoAlbumSaveImage(string pImagePath)
	{
		bool tIsFinished = false;
		// The saved flag is ignored; the coroutine only waits for the callback.
		NativePhotoAlbum.SaveImage(pImagePath, (bool pIsSaved) => { tIsFinished = true; });
		while (!tIsFinished)
			yield return null;
	}

	// answers the picked image, or null when the player cancelled
	public IEnumerator PhotoAlbumPickImage(Vector3 pPopoverPos, Action<TallenorTextureRefData> pOnPicked)
	{
		bool tIsFinished = false;
		string tImagePath = null;
		NativePhotoAlbum.PickImage(pPopoverPos, (string pImagePath) => { tImagePath = pImagePath; tIsFinished = true; });
		while (!tIsFinished)
			yield return null;

		if (pOnPicked != null)
			pOnPicked(string.IsNullOrEmpty(tImagePath) ? null : new TallenorTextureRefData(TallenorPlatformSpecialSettings.LocalPathProtocalHeader + tImagePath, 0));
	}

	#endregion

	#region Store Kit

	public bool StoreKitIsSupported
	{
		get { return NativeStoreKit.CanMakePayments; }
	}

	public bool StoreKitCanRestore
	{
		get { return TallenorPlatformSpecialSettings.Platform != TallenorPlatform.Amazon; }
	}

	public bool StoreKitShouldShowPrompt
	{
		get { return true; }
	}

	public bool StoreProductInfoIsUpdated
	{
		get { return mStoreProductInfoIsUpdated; }
	}

	public string StoreProductBundleIdentifier(GameStoreProductId pProductId)
	{
		// For example, SceneLimitation_Spa gives spasalon.scenelimitation_spa.
		return "spasalon." + pProductId.ToString().ToLower();
	}

	public IEnumerator StoreKitUpdateProductInfos()
	{
		List<TallenorStoreProductItemData> tProductDatas = GameData.SharedData.StoreProductDatas;
		string[] tProductIds = new string[tProductDatas.Count];
		for (int i = 0; i < tProductDatas.Count; i++)
			tProductIds[i] = tProductDatas[i].BundleId;

		NativeStoreKitProduct[] tProducts = null;
		StartActivityIndicator(Localization.Get("txt_loading_info_processing"));
		NativeStoreKit.RequestProductInfos(tProductIds, (NativeStoreKitProduct[] pProducts) => { tProducts = pProducts; });
		// Null means no answer yet; an empty array still ends the wait.
		while (tProducts == null)
			yield return null;
		StopActivityIndicator();

		// Each returned product updates every data entry with the same bundle id; returned ids
		// with no data entry are ignored.
		foreach (NativeStoreKitProduct tProduct in tProducts)
		{
			foreach (TallenorStoreProductItemData tProductData in tProductDatas)
			{
				if (tProductData.BundleId == tProduct.productId)
					tProductData.UpdatePrice(tProduct.price, tProduct.currencySymbol);
			}
		}

		mStoreProductInfoIsUpdated = tProducts.Length > 0;
	}

	// the product's contents are given only when the store answers it paid
	public IEnumerator StoreKitPurchaseProduct(string pBundleId)
	{
		// -1 while waiting, 1 paid, 0 not paid.
		int tResult = -1;
		StartActivityIndicator(Localization.Get("txt_loading_info_processing"));
		NativeStoreKit.Purchase(pBundleId, (bool pIsPaid) => { tResult = pIsPaid ? 1 : 0; });
		while (tResult < 0)
			yield return null;
		StopActivityIndicator();

		// Only a paid result records the purchase. Otherwise the failure prompt shows, since
		// StoreKitShouldShowPrompt is always true.
		if (tResult == 1)
			GameData.SharedData.PurchaseStoreProduct(pBundleId);
		else if (StoreKitShouldShowPrompt)
			yield return AlertViewShow(Localization.Get("txt_prompt_title_info"), Localization.Get("txt_prompt_info_store_purchase_failed"), Localization.Get("txt_prompt_button_ok"));
	}

	public IEnumerator StoreKitRestore()
	{
		string[] tProductIds = null;
		StartActivityIndicator(Localization.Get("txt_loading_info_processing"));
		NativeStoreKit.Restore((string[] pProductIds) => { tProductIds = pProductIds; });
		while (tProductIds == null)
			yield return null;
		StopActivityIndicator();

		foreach (string tProductId in tProductIds)
			GameData.SharedData.PurchaseStoreProduct(tProductId, false);

		if (StoreKitShouldShowPrompt)
			yield return AlertViewShow(Localization.Get("txt_prompt_title_info"),
			                           Localization.Get(tProductIds.Length > 0 ? "txt_prompt_info_store_restored" : "txt_prompt_info_store_restore_nothing"),
			                           Localization.Get("txt_prompt_button_ok"));
	}

	#endregion
}
