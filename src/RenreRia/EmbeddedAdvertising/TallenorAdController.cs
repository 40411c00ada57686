/*
 * Runs one persistent ad rotator: InitAd creates or reuses the shared component and starts
 * downloading an index of apps. The index callback picks an optional main app and bumps a stored
 * update version. After that, Update counts down a loop delay before fetching each app's image.
 * Each image goes to DisplayImage, which hands it to the caller-supplied DisplayAdCoroutneFunc,
 * keeps it as the current image and restarts the delay. The mStatus field gates these steps:
 * Update acts only in the LoopDelay state, and an index download can start only from Non, while
 * AdPaused stalls both the countdown and the display step.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RenreRia.GlobalCommon;

namespace RenreRia.EmbeddedAdvertising
{
	[AddComponentMenu("")]
	public class TallenorAdController : MonoBehaviour
	{
		/// <summary>
		/// PlayerPrefs keys holding the last seen index UpdateTime string and the version counter
		/// derived from it, as maintained by SetUpdateVersion.
		/// </summary>
		private const string mRecordUpdateTimeKey			= "tallenor_ad_update_time";
		private const string mRecordUpdateVersionKey		= "tallenor_ad_update_version";

		/// <summary>
		/// Supplied by the game to present a freshly downloaded image; DisplayImage waits for the
		/// returned coroutine to finish before it releases the previous image.
		/// </summary>
		public delegate IEnumerator ImageDisplayCoroutneFunc(Texture2D pNewImage);

		//private members
		private TallenorAdDownloadManager mDownloadManager;
		private TallenorAdController.ProcessStatus mStatus;
		/// <summary>
		/// Last seen value of NeedDisplay; Init sets it to false, so a presenter assigned before
		/// the first LoopDelay frame is noticed by Update as a change.
		/// </summary>
		private bool mShouldDisplay;
		//ad index data
		private TallenorAdIndexData mIndexData;
		//apps data that will display at all time
		private TallenorAdIndexAppData mMainAppData;
		//index of showed app
		private int mCurrAppDataIndex;
		//current loop delay
		private double mCurrLoopDelay;
		//current showed app
		private TallenorAdIndexAppData mCurrAppData;
		//current display image
		private Texture2D mCurrImage;
		//update version
		private int mUpdateVersion;


		// In AwakeEvent
		void Awake()
		{
			// A second instance removes only this component and leaves SharedController pointing
			// at the first one.
			if (TallenorAdController.SharedController != null && TallenorAdController.SharedController != this)
			{
				Destroy(this);
				return ;
			}

			DontDestroyOnLoad(this);

			TallenorAdController.SharedController = this;
		}

		// In UpdateEvent
		void Update()
		{
			/*
			 * check coroutine should continue or not
			 *
			 * LoopDalay:
			 *		check mShouldDisplay is changed or not and decrease mCurrLoopDelay
			 */
			switch (mStatus)
			{
				// With an index LoopDelay of 5, each unpaused frame subtracts its deltaTime, so
				// about 5 seconds of displayable time pass before the next image is requested.
				case ProcessStatus.LoopDelay:
					if (TallenorAdController.AdPaused)
					{
						break;
					}
					if (mShouldDisplay != this.NeedDisplay)
					{
						// Turning display on zeroes the delay, so the else branch below requests
						// an image in this same frame instead of waiting out the remaining delay.
						mShouldDisplay = !mShouldDisplay;
						if (mShouldDisplay)
						{
							mCurrLoopDelay = 0;
						}
					}
					if (!mShouldDisplay)
					{
						break;
					}
					if (mCurrLoopDelay > 0)
					{
						mCurrLoopDelay -= Time.deltaTime;
					}
					else
					{
						// If StartDownloadNextImage returns without starting a download, the
						// status stays LoopDelay with the delay at or below zero, so it is called
						// again on the next frame.
						this.StartDownloadNextImage();
					}
					break;

				default:
					break;
			}
		}

		public static TallenorAdController SharedController
		{
			get; private set;
		}

		/// <summary>
		/// A repeat call while the process is under way only logs a warning; after a failed or
		/// empty index the status is back to Non, so a later call retries.
		/// </summary>
		public static void InitAd(string pUrl)
		{
			if (TallenorAdController.SharedController == null)
			{
				// create game object and attach script
				var gobj = new GameObject("_MainAdController");
				TallenorAdController.SharedController = gobj.AddComponent <TallenorAdController>();

				// initialize
				TallenorAdController.SharedController.Init();
			}

			TallenorAdController.SharedController.StartDownloadIndexData(pUrl);
		}

		public static ImageDisplayCoroutneFunc DisplayAdCoroutneFunc
		{
			get; set;
		}

		public static bool AdPaused
		{
			get; set;
		}

		/// <summary>
		/// Becomes true only once the first image has finished DisplayImage, because mCurrImage is
		/// assigned after the display coroutine returns.
		/// </summary>
		public static bool AdIsDisplaying
		{
			get
			{
				return TallenorAdController.SharedController != null && TallenorAdController.SharedController.mCurrImage != null;
			}
		}

		public static void TouchAd()
		{
			if (TallenorAdController.AdIsDisplaying)
			{
				TallenorAdController.SharedController.ShowApp();
			}
		}

		private void Init()
		{
			TallenorAdController.SharedController.mDownloadManager = new TallenorAdDownloadManager();

			mStatus = ProcessStatus.Non;
			mIndexData = null;
			mShouldDisplay = false;
			TallenorAdController.AdPaused = false;
		}

		private void StartDownloadIndexData(string pUrl)
		{
			if (mStatus != ProcessStatus.Non)
			{
				Debug.LogWarning(this.GetType() + "->StartDownloadIndexData: ad process ALREADY started.");
				return;
			}

			mStatus = ProcessStatus.DataDownload;
			StartCoroutine(this.mDownloadManager.DownloadIndexData(pUrl, IndexDataDownloadFinished));
		}

		private void IndexDataDownloadFinished(TallenorAdIndexData pIndexData)
		{
			if (pIndexData == null)
			{
				Debug.LogWarning(this.GetType() + "->IndexDataDownloadFinished: index data download failed.");

				mStatus = ProcessStatus.Non;
				return ;
			}
			if (pIndexData.AppDatas == null || pIndexData.AppDatas.Count <= 0)
			{
				Debug.LogWarning(this.GetType() + "->IndexDataDownloadFinished: can NOT get app datas.");

				mStatus = ProcessStatus.Non;
				return ;
			}

			this.mIndexData = pIndexData;

			//find our main ad
			mMainAppData = null;
			// The first app whose Id equals MainAppId becomes the main app; when none matches,
			// mMainAppData stays null and all apps are rotated.
			foreach (var appData in this.mIndexData.AppDatas)
			{
				if (appData.Id == this.mIndexData.MainAppId)
				{
					mMainAppData = appData;
					break;
				}
			}

			this.SetUpdateVersion();

			//init processing variables
			mCurrAppDataIndex = -1;
			// With the index at -1 the first step in StartDownloadNextImage lands on entry 0; the
			// delay zeroed here is overwritten by StartLoopDelay, so the first image waits the
			// full loop delay unless Update sees display switch on and zeroes it.
			mCurrAppData = null;
			mCurrImage = null;
			mCurrLoopDelay = 0;

			this.StartLoopDelay();
		}

		private void SetUpdateVersion()
		{
			// Example: a stored time of an earlier date than the new UpdateTime turns version 2
			// into 3 and rewrites both keys, while an equal or older time keeps 2 and writes
			// nothing. If either string fails to parse, any textual difference bumps the version,
			// and with no stored time it starts at 0. The version feeds the image cache file name.
			bool shouldSetPp = false;
			if (PlayerPrefs.HasKey(mRecordUpdateTimeKey))
			{
				string updateTimeStr = PlayerPrefs.GetString(mRecordUpdateTimeKey);
				// GetInt returns 0 when the version key is absent.
				this.mUpdateVersion = PlayerPrefs.GetInt(mRecordUpdateVersionKey);

				DateTime recordTime, indexTime;
				if (DateTime.TryParse(updateTimeStr, out recordTime)
				    && DateTime.TryParse(mIndexData.UpdateTime, out indexTime))
				{
					if (indexTime > recordTime)
					{
						this.mUpdateVersion++;
						shouldSetPp = true;
					}
				}
				else if (mIndexData.UpdateTime != updateTimeStr)
				{
					this.mUpdateVersion++;
					shouldSetPp = true;
				}
			}
			else
			{
				mUpdateVersion = 0;
				shouldSetPp = true;
			}

			if (shouldSetPp)
			{
				PlayerPrefs.SetString(mRecordUpdateTimeKey, this.mIndexData.UpdateTime);
				PlayerPrefs.SetInt(mRecordUpdateVersionKey, this.mUpdateVersion);
			}
		}

		private void StartDownloadNextImage()
		{
			/*
			 * select next app data
			 */
			if (this.mMainAppData != null && this.mMainAppData == this.mCurrAppData)
			{
				// 只展示主app，所以不刷新ad
				return;
			}
			// With three apps the index runs 0, 1, 2, 0; a main app is chosen regardless of the
			// index, and the check above stops further selection once it is current.
			this.mCurrAppDataIndex = (this.mCurrAppDataIndex + 1) % this.mIndexData.AppDatas.Count;
			this.mCurrAppData = this.mMainAppData ?? this.mIndexData.AppDatas[this.mCurrAppDataIndex];
			// A null entry ends this attempt; Update retries on the next frame with the following
			// index.
			if (this.mCurrAppData == null)
			{
				return;
			}
			// 当前app已经安装，不必显示，do NOT delay because there's no need to wait-for-free
			if (GlobalCommon.TallenorPlatformSpecialSettings.IsAppInstalled(this.mCurrAppData.BundleId, this.mCurrAppData.UrlScheme))
			{
				return;
			}

			/*
			 * download curr ad image
			 */
			mStatus = ProcessStatus.ImageDownload;
			StartCoroutine(this.mDownloadManager.DownloadImage(this.mCurrAppData.ContentImage, mUpdateVersion, this.ImageDonwloadFinished));
		}

		private void ImageDonwloadFinished(Texture2D pTexture)
		{
			if (pTexture == null)
			{
				Debug.LogWarning(this.GetType() + "->IndexDataDownloadFinished: image download failed.");

				// A failed download restarts the full loop delay instead of retrying at once.
				this.StartLoopDelay();
				return;
			}
			StartCoroutine(DisplayImage(pTexture));
		}

		/// <summary>
		/// Display is wanted exactly when a presenter coroutine has been assigned.
		/// </summary>
		private bool NeedDisplay
		{
			get
			{
				return TallenorAdController.DisplayAdCoroutneFunc != null;
			}
		}

		private IEnumerator DisplayImage(Texture2D pTexture)
		{
			mStatus = ProcessStatus.ImageDisplay;

			// wait-to-display will check is scene OK
			while (TallenorAdController.AdPaused)
			{
				yield return new WaitForEndOfFrame();
			}
			// If the presenter was cleared meanwhile, the texture is still stored as current
			// without being shown.
			if (TallenorAdController.DisplayAdCoroutneFunc != null)
			{
				yield return StartCoroutine(TallenorAdController.DisplayAdCoroutneFunc.Invoke(pTexture));
			}

			// destroy old image
			if (mCurrImage != null)
			{
				// The old texture is released only after the presenter's coroutine has finished
				// with the new one.
				Destroy(mCurrImage);
			}
			mCurrImage = pTexture;

			this.StartLoopDelay();
		}

		private void StartLoopDelay()
		{
			mStatus = ProcessStatus.LoopDelay;
			// Needs mIndexData, which is set before any path reaches this method.
			this.mCurrLoopDelay = this.mIndexData.LoopDelay;
		}


		/// <summary>
		/// Opens the store for mCurrAppData, which StartDownloadNextImage replaces as soon as it
		/// picks the next app.
		/// </summary>
		void ShowApp()
		{
			if (this.mCurrAppData == null)
			{
				return;
			}
			TallenorPlatformSpecialSettings.ShowAppInStore(this.mCurrAppData.PromotionUrl, this.mCurrAppData.PromotionUrlDeep, this.mCurrAppData.Id);
		}


		/// <summary>
		/// Non is the idle state and the only one that accepts a new index download.
		/// </summary>
		private enum ProcessStatus
		{
			Non,
			DataDownload,
			ImageDownload,
			ImageDisplay,
			LoopDelay
		}
	}
}
