/*
 * Static device and platform queries for a Unity app. Screen height sorts devices into low, normal
 * and high end, and that choice picks an asset-name suffix when loading resources. Fixed getters
 * report platform, language and feature support. The class also builds store and streaming-asset
 * URLs, opens links, and runs the expansion-file download coroutine that the splash screen waits
 * on before it loads the next scene. Every member is static and reads Unity state at call time, so
 * nothing is cached and results follow screen or platform changes.
 */
using UnityEngine;
using System;
using System.Collections;


namespace RenreRia.GlobalCommon
{
    public class TallenorPlatformSpecialSettings
    {
        public static string UUID
        {
            get
            {
                return SystemInfo.deviceUniqueIdentifier;
            }
        }

        public static bool IsVideoSupported
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Drops the "iPhone OS " prefix and parses only the first remaining character. For
        /// example, "iPhone OS 5.1" gives "5" and true. If that character is not a digit, TryParse
        /// leaves 0 and the result is false.
        /// </summary>
        public static bool IsIOS5
        {
            get
            {
                var version = 0;
                var os = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
                int.TryParse(os.Substring(0, 1), out version);

                return version == 5;
            }
        }

        /// <summary>
        /// Low end and high end are just the resolution tests below, so changing those thresholds
        /// changes which assets DeviceAssetSuffix selects.
        /// </summary>
        public static bool IsLowEndDevice
        {
            get
            {
                return IsLowResolutionDevice;
            }
        }

        public static bool IsHighEndDevice
        {
            get
            {
                return IsHighResolutionDevice;
            }
        }

        /// <summary>
        /// Heights from 600 to 1024 inclusive count as neither low nor high resolution.
        /// </summary>
        public static bool IsLowResolutionDevice
        {
            get
            {
                return Screen.height < 600;
            }
        }

        public static bool IsHighResolutionDevice
        {
            get
            {
                return Screen.height > 1024;
            }
        }

        public static bool CameraDeviceIsAvailable
        {
            get
            {
                return true;
            }
        }

        public static string LocalPathProtocalHeader
        {
            get
            {
                return "file://";
            }
        }

        public static string EmbeddedPathProtocalHeader
        {
            get
            {
                if(Application.platform == RuntimePlatform.WindowsEditor ||
                    Application.platform == RuntimePlatform.IPhonePlayer ||
                    Application.platform == RuntimePlatform.OSXEditor ||
                    Application.platform == RuntimePlatform.WP8Player)
                {
                    return LocalPathProtocalHeader;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Always ends with a slash, so callers can append a relative asset path directly.
        /// </summary>
        public static string AssetEmbeddedRootUrl
        {
            get
            {
                return EmbeddedPathProtocalHeader + Application.streamingAssetsPath + "/";
            }
        }

        public static string DefaultImageFormat
        {
            get
            {
                return "png";
            }
        }

        public static string LowEndDeviceAssetSuffix
        {
            get
            {
                return "_1x";
            }
        }

        public static string HightEndDeviceAssetSuffix
        {
            get
            {
                return "_4x";
            }
        }

        /// <summary>
        /// Maps screen height to a resource suffix. For example, height 480 gives "_1x", 768 gives
        /// an empty string and 1536 gives "_4x".
        /// </summary>
        public static string DeviceAssetSuffix
        {
            get
            {
                if(IsLowEndDevice)
                {
                    return LowEndDeviceAssetSuffix;
                }

                if(IsHighEndDevice)
                {
                    return HightEndDeviceAssetSuffix;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Tries the device-specific variant first and falls back to the plain name. For example,
        /// "bg" on a 1536-pixel-high screen loads "bg_4x" if it exists, otherwise "bg". When the
        /// suffix is empty, both attempts ask for the same name. Returns null when neither loads or
        /// when the asset is not a T.
        /// </summary>
        public static T LoadResourceMatchDevice<T>(string pResName) where T : UnityEngine.Object
        {
            var retObject = Resources.Load(pResName + DeviceAssetSuffix, typeof(T)) as T;
            if (retObject != null)
            {
                return retObject;
            }

            retObject = Resources.Load(pResName, typeof(T)) as T;
            return retObject;
        }

        /// <summary>
        /// Fixed to GooglePlay, so the Google Play branches in this class and the splash screen's
        /// expansion download are the ones taken.
        /// </summary>
        public static TallenorPlatform Platform
        {
            get
            {
                return TallenorPlatform.GooglePlay;
            }
        }

        public static TallenorLanguage Language
        {
            get
            {
                return TallenorLanguage.ChineseSimplified;
            }
        }

        /// <summary>
        /// Null or empty package names return false without calling the Android helper.
        /// </summary>
        public static bool IsAppInstalled(string pAppPackageName, string pAppUrlScheme)
        {
            if(string.IsNullOrEmpty(pAppPackageName))
            {
                return false;
            }

            if(RenreRiaAndroid.IsAppInstalled(pAppPackageName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Null or empty URLs are rejected. On Android the Android helper decides. Elsewhere only
        /// http and https links count as openable, so custom schemes such as store deep links
        /// return false.
        /// </summary>
        public static bool CanOpenUrl(string pUrl)
        {
            if(string.IsNullOrEmpty(pUrl))
            {
                return false;
            }

            if(Application.platform == RuntimePlatform.Android)
            {
                return RenreRiaAndroid.CanOpenUrl(pUrl);
            }

            return pUrl.StartsWith("http://") || pUrl.StartsWith("https://");
        }

        public static void OpenUrl(string pUrl, bool pForceOutSide = false)
        {
            Application.OpenURL(pUrl);
        }

        /// <summary>
        /// Coroutine that reports through pEndAction whether the main expansion (OBB) file is
        /// available. On Android it initialises the downloader with the app key. If no main OBB
        /// path exists yet, it starts a fetch and polls every half second until one appears. An
        /// empty expansion path or a failed RunningOnAndroid check leaves the result false. Other
        /// platforms wait one frame and report true.
        /// </summary>
        public static IEnumerator DownloadExpansion(Action<bool> pEndAction)
        {
            var result = false;
            if(Application.platform == RuntimePlatform.Android)
            {
                if(GooglePlayDownloader.RunningOnAndroid())
                {
                    GooglePlayDownloader.Init(GamePluginManager.AppPublicKey);
                    var expPath = GooglePlayDownloader.GetExpansionFilePath();
                    if(!string.IsNullOrEmpty(expPath))
                    {
                        if(string.IsNullOrEmpty(GooglePlayDownloader.GetMainOBBPath(expPath)))
                        {
                            GooglePlayDownloader.FetchOBB();
                            while(string.IsNullOrEmpty(GooglePlayDownloader.GetMainOBBPath(expPath)))
                            {
                                yield return new WaitForSeconds(0.5f);
                            }
                        }

                        result = true;
                    }
                }
            }
            else
            {
                yield return null;
                result = true;
            }

            if(pEndAction != null)
            {
                pEndAction(result);
            }
        }

        /// <summary>
        /// Builds the web store page URL for the current Platform. iOS needs a positive app id (the
        /// -1 default means none), and Amazon and Google Play need a package name. Any other case
        /// yields an empty string.
        /// </summary>
        private static string AppStoreUrl(string pAppPackageName, long pAppId = -1)
        {
            switch(Platform)
            {
                case TallenorPlatform.iOS:
                    if(pAppId > 0)
                    {
                        return "https://itunes.apple.com/app/id" + pAppId + "?mt=8";
                    }
                    break;
                case TallenorPlatform.Amazon:
                    if(!string.IsNullOrEmpty(pAppPackageName))
                    {
                        return "http://www.amazon.com/gp/mas/dl/android?p=" + pAppPackageName;
                    }
                    break;
                case TallenorPlatform.GooglePlay:
                    if(!string.IsNullOrEmpty(pAppPackageName))
                    {
                        return "https://play.google.com/store/apps/details?id=" + pAppPackageName;
                    }
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// Works like AppStoreUrl but builds app-scheme links. Google Play has no case here, so it
        /// always gets an empty string.
        /// </summary>
        private static string AppStoreDeepUrl(string pAppPackageName, long pAppId = -1)
        {
            switch(Platform)
            {
                case TallenorPlatform.iOS:
                    if(pAppId > 0)
                    {
                        return "itms-apps://itunes.apple.com/app/id" + pAppId + "?mt=8";
                    }
                    break;
                case TallenorPlatform.Amazon:
                    if(!string.IsNullOrEmpty(pAppPackageName))
                    {
                        return "amzn://apps/android?p=" + pAppPackageName;
                    }
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// Prefers the deep link when CanOpenUrl accepts it. A null or empty deep URL fails that
        /// check, so the web URL is opened instead.
        /// </summary>
        public static void ShowAppInStore(string pUrl, string pDeepUrl = null, long pAppId = -1)
        {
            if (CanOpenUrl(pDeepUrl))
            {
                OpenUrl(pDeepUrl, true);
                return;
            }

            OpenUrl(pUrl);
        }

        /// <summary>
        /// With Platform fixed to GooglePlay the deep URL is empty, so this opens the Google Play
        /// web page for the package name.
        /// </summary>
        public static void ShowAppInStore(string pAppPackageName, long pAppId = -1)
        {
            ShowAppInStore(AppStoreUrl(pAppPackageName, pAppId), AppStoreDeepUrl(pAppPackageName, pAppId), pAppId);
        }
    }
}
