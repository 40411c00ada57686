/*
 * Runs a looping icon ad. An index file is downloaded once, and the controller then cycles through
 * its app entries: it downloads each icon, hands it to the caller-supplied display coroutine, and
 * waits the index's loop delay before the next one. A single shared instance created by InitAd
 * holds the state machine in mStatus. Download callbacks and the display coroutine move that state
 * forward, while Update only acts in the LoopDelay state. When the index names a main app, only
 * that app is shown, and once it has been picked no further icon is fetched. Touching a displayed
 * ad opens the current app's store page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RenreRia;
using RenreRia.GlobalCommon;

namespace RenreRia.EmbeddedAdvertising
{
    public class TallenorAppShelfIconController : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs keys holding the index UpdateTime last seen and the icon version number
        /// derived from it (see SetUpdateVersion).
        /// </summary>
        private const string mRecordUpdateTimeKey = "tallenor_ad_update_time";
        private const string mRecordUpdateVersionKey = "tallenor_ad_update_version";

        private TallenorAdDownloadManager mDownloadManager;

        private ProcessStatus mStatus;
        /// <summary>
        /// Non means idle or failed, and it is the only state from which StartDownloadIndexData
        /// starts. The others run as DataDownload, then ImageDownload, ImageDisplay and LoopDelay,
        /// and LoopDelay leads back to ImageDownload; a failed icon download goes straight back to
        /// LoopDelay.
        /// </summary>
        private enum ProcessStatus
        {
            Non,
            DataDownload,
            ImageDownload,
            ImageDisplay,
            LoopDelay,
        }

        /// <summary>
        /// Last seen value of NeedDisplay; Update flips it when a display coroutine is set or
        /// cleared.
        /// </summary>
        private bool mShouldDisplay;

        private TallenorAdIndexData mIndexData;
        private TallenorAdIndexAppData mMainAppData;
        /// <summary>
        /// Position in AppDatas of the entry last chosen. It is -1 before the first choice, so the
        /// first increment lands on 0.
        /// </summary>
        private int mCurrAppDataIndex;
        /// <summary>
        /// Seconds left before the next icon is fetched; Update counts it down.
        /// </summary>
        private double mCurrLoopDelay;

        private TallenorAdIndexAppData mCurrAppData;
        private Texture2D mCurrImage;

        /// <summary>
        /// Version passed to the image download; it is raised by one whenever the index reports a
        /// newer UpdateTime.
        /// </summary>
        private int mUpdateVersion;



        ///////////////////////////////
        //  Functions Start
        private void Awake()
        {
            // A second instance removes only this component and keeps the existing shared one.
            if (SharedController != null && SharedController != this)
            {
                Debug.LogWarning("sss");
                Destroy(this);
                return;
            }

            DontDestroyOnLoad(this);

            SharedController = this;
        }

        private void Update()
        {
            // Only LoopDelay does any work per frame; the other states advance through download
            // callbacks and the display coroutine.
            switch (mStatus)
            {
                case ProcessStatus.LoopDelay:
                    {
                        if (AdPaused)
                        {
                            break;
                        }

                        //  check if we need to display the ads or not
                        if (mShouldDisplay != NeedDisplay)
                        {
                            // When a display coroutine has just been set, the delay is zeroed so
                            // the next icon is fetched this frame instead of after a leftover
                            // countdown.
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

                        // After the delay runs out, StartDownloadNextImage is called every frame
                        // for as long as it returns without leaving LoopDelay. That happens when
                        // the main app is already shown, the entry is null, or the app is
                        // installed, and each such call moves on to the next entry.
                        if (mCurrLoopDelay > 0)
                        {
                            mCurrLoopDelay -= Time.deltaTime;
                        }
                        else
                        {
                            StartDownloadNextImage();
                        }

                        break;
                    }
            }
        }
        //  Functions End
        ///////////////////////////////


        ///////////////////////////////
        //  Proerties Start
        //  shared instance
        public static TallenorAppShelfIconController SharedController
        {
            get;
            private set;
        }

        //  init ad iconc controller
        public static void InitAd(string pUrl)
        {
            // Awake of the added component already sets SharedController. Init must then run
            // before StartDownloadIndexData, because Init creates the download manager. Later
            // calls skip creation and only try to start the index download, which is ignored
            // unless the earlier one failed.
            if (SharedController == null)
            {
                //  create instance
                GameObject go = new GameObject("_AppShelfController");
                SharedController = go.AddComponent<TallenorAppShelfIconController>();
                SharedController.Init();
            }

            //  download index data
            SharedController.StartDownloadIndexData(pUrl);
        }

        //  ad display function
        public delegate IEnumerator ImageDisplayCoroutneFunc(Texture2D pNewImage);
        /// <summary>
        /// Supplied by the caller to show a new icon; the controller waits for the returned
        /// coroutine to finish before keeping the texture. While it is null, Update holds the cycle
        /// in LoopDelay.
        /// </summary>
        public static ImageDisplayCoroutneFunc DisplayAdCoroutneFunc { get; set; }

        //  pause Ads or not
        public static bool AdPaused { get; set; }

        //  if ad is shown at this moment
        public static bool AdIsDisplaying
        {
            get
            {
                // True once at least one icon has completed its display coroutine, since
                // mCurrImage is only set at the end of DisplayImage.
                return (SharedController != null && SharedController.mCurrImage != null);
            }
        }

        //  if the screen touched
        public static void TouchAd()
        {
            if (AdIsDisplaying)
            {
                SharedController.ShowApp();
            }
        }

        //  Properties End
        ///////////////////////////////

        ///////////////////////////////
        //  Private functions Start
        //  basic init
        private void Init()
        {
            SharedController.mDownloadManager = new TallenorAdDownloadManager();
            mStatus = ProcessStatus.Non;
            mIndexData = null;
            mShouldDisplay = false;
            AdPaused = false;
        }

        private void StartDownloadIndexData(string pUrl)
        {
            // Guards against a second start. Failures in IndexDataDownloadFinished reset the state
            // to Non, so a later InitAd can retry.
            if (mStatus != ProcessStatus.Non)
            {
                Debug.LogWarning(GetType() + "->StartDownloadIndexData: ad process ALREADY started.");
                return;
            }

            mStatus = ProcessStatus.DataDownload;

            StartCoroutine(mDownloadManager.DownloadIndexData(pUrl, IndexDataDownloadFinished));
        }

        private void IndexDataDownloadFinished(TallenorAdIndexData pIndexData)
        {
            // A failed download and an empty app list both leave the controller idle in Non with
            // no loop running.
            if (pIndexData == null)
            {
                Debug.LogWarning(GetType() + "->IndexDataDownloadFinished: index data download failed.");
                mStatus = ProcessStatus.Non;

                return;
            }

            if (pIndexData.AppDatas == null || pIndexData.AppDatas.Count <= 0)
            {
                Debug.LogWarning(GetType() + "->IndexDataDownloadFinished: can NOT get app datas.");
                mStatus = ProcessStatus.Non;

                return;
            }

            //  assign value
            mIndexData = pIndexData;

            //  find main app data
            mMainAppData = null;
            // The first entry whose Id equals MainAppId wins. With no match, mMainAppData stays
            // null and all entries are cycled.
            foreach (TallenorAdIndexAppData tAppData in mIndexData.AppDatas)
            {
                if (tAppData.Id == mIndexData.MainAppId)
                {
                    mMainAppData = tAppData;
                    break;
                }
            }

            // Runs before any icon request, so the first download already uses the version for
            // this index.
            SetUpdateVersion();

            // StartLoopDelay replaces the zero with the index's LoopDelay. The first icon still
            // comes at once when Update first sees NeedDisplay become true, because that flip
            // zeroes the delay.
            mCurrAppDataIndex = -1;
            mCurrAppData = null;
            mCurrImage = null;
            mCurrLoopDelay = 0;

            StartLoopDelay();
        }

        private void SetUpdateVersion()
        {
            bool result = false;

            // With no record yet, the version starts at 0 and the index time is saved.
            if (PlayerPrefs.HasKey(mRecordUpdateTimeKey))
            {
                string recordTimeStr = PlayerPrefs.GetString(mRecordUpdateTimeKey);
                mUpdateVersion = PlayerPrefs.GetInt(mRecordUpdateVersionKey);

                DateTime recordTime;
                DateTime currTime;
                // When both times parse, only a strictly later index time raises the version; when
                // either fails to parse, any textual difference does. Example: a stored version of
                // 2 and a later index time give 3, which is saved with the new time, while an
                // equal time leaves 2 and writes nothing.
                if (DateTime.TryParse(recordTimeStr, out recordTime) && DateTime.TryParse(mIndexData.UpdateTime, out currTime))
                {
                    if (currTime > recordTime)
                    {
                        mUpdateVersion++;
                        result = true;
                    }
                }
                else if (mIndexData.UpdateTime != recordTimeStr)
                {
                    mUpdateVersion++;
                    result = true;
                }
            }
            else
            {
                mUpdateVersion = 0;
                result = true;
            }

            if (result)
            {
                PlayerPrefs.SetString(mRecordUpdateTimeKey, mIndexData.UpdateTime);
                PlayerPrefs.SetInt(mRecordUpdateVersionKey, mUpdateVersion);
            }
        }

        private void StartDownloadNextImage()
        {
            // Once the main app has been chosen, no other icon is ever requested.
            if (mMainAppData != null
                && mMainAppData == mCurrAppData)
            {
                return;
            }

            // Increments, then wraps: with 3 entries the index goes -1, 0, 1, 2, 0. It still
            // advances when a main app is used, but the chosen entry is then always the main app.
            mCurrAppDataIndex = ++mCurrAppDataIndex % mIndexData.AppDatas.Count;
            mCurrAppData = mMainAppData != null ? mMainAppData : mIndexData.AppDatas[mCurrAppDataIndex];

            if (mCurrAppData == null)
            {
                return;
            }

            // Installed apps are skipped without leaving LoopDelay. The delay is already spent, so
            // the next frame tries the next entry.
            if (TallenorPlatformSpecialSettings.IsAppInstalled(mCurrAppData.BundleId, mCurrAppData.UrlScheme))
            {
                return;
            }

            mStatus = ProcessStatus.ImageDownload;
            StartCoroutine(mDownloadManager.DownloadImage(mCurrAppData.Icon, mUpdateVersion, ImageDonwloadFinished));
        }

        private void ImageDonwloadFinished(Texture2D pTexture)
        {
            if (pTexture == null)
            {
                Debug.LogWarning(GetType() + "->IndexDataDownloadFinished: image download failed.");
                // After a failed icon, a full loop delay passes before the next entry is tried.
                StartLoopDelay();

                return;
            }

            StartCoroutine(DisplayImage(pTexture));
        }

        private bool NeedDisplay
        {
            get { return (DisplayAdCoroutneFunc != null); }
        }
        private IEnumerator DisplayImage(Texture2D pTexture)
        {
            // Pause is honoured before the display coroutine starts, not while it runs.
            mStatus = ProcessStatus.ImageDisplay;

            while (AdPaused)
            {
                yield return new WaitForEndOfFrame();
            }

            if (DisplayAdCoroutneFunc != null)
            {
                yield return StartCoroutine(DisplayAdCoroutneFunc(pTexture));
            }

            // The previous texture is destroyed only after the new one has been displayed, so
            // AdIsDisplaying stays true across the swap.
            if (mCurrImage != null)
            {
                Destroy(mCurrImage);
            }
            mCurrImage = pTexture;

            StartLoopDelay();
        }

        private void StartLoopDelay()
        {
            mStatus = ProcessStatus.LoopDelay;
            // Needs mIndexData, which is assigned before every call to this method.
            mCurrLoopDelay = mIndexData.LoopDelay;
        }

        private void ShowApp()
        {
            if (mCurrAppData == null)
            {
                return;
            }

            // Passes the promotion URLs and Id of mCurrAppData, the entry chosen most recently, to
            // the platform store call.
            TallenorPlatformSpecialSettings.ShowAppInStore(mCurrAppData.PromotionUrl, mCurrAppData.PromotionUrlDeep, mCurrAppData.Id);
        }
    }
}
