/*
 * Parses the ad index JSON into an index record and a list of app records. The index parser checks
 * the format version, reads the top-level timing and id fields, then hands each object in the app
 * array to the app parser along with the platform and language keys. The app parser resolves
 * per-platform overrides and per-language texts through the helper's priority-key lookups.
 */
using Boomlagoon.JSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenreRia.EmbeddedAdvertising
{
    public class TallenorAdIndexData
    {
        private const string mDataVersionKey = "version";
        private const string mUpdateTimeKey = "time";
        private const string mMainAppIdKey = "main_app_id";
        private const string mLoopDelayKey = "loop_delay";
        private const string mAppDatasKey = "more_apps";

        public string UpdateTime { get; private set; }
        public long MainAppId { get; private set; }
        public double LoopDelay { get; private set; }
        public List<TallenorAdIndexAppData> AppDatas { get; private set; }

        /// <summary>
        /// The constructor is private, so instances are only built by PhaseData.
        /// </summary>
        private TallenorAdIndexData()
        { }

        public static TallenorAdIndexData PhaseData(JSONObject pJo)
        {
            if (pJo == null)
            {
                Debug.LogWarning("TallenorAdIndexData->PhaseData: json object is NULL !");
                return null;
            }

            // Check the data version
            var sDataVersion = TallenorAdHelper.PhaseStringFromJSONObject(pJo, mDataVersionKey);
            // Only the exact string "0.1" is accepted. A missing or non-string version reads as an
            // empty string, which also rejects the whole file with null.
            if (sDataVersion != "0.1")
            {
                Debug.LogWarning("TallenorAdIndexData->PhaseData: data version [" + sDataVersion + "] NOT matched !");
                return null;
            }

            // Phase the index data
            TallenorAdIndexData sIndexData = new TallenorAdIndexData();
            sIndexData.UpdateTime = TallenorAdHelper.PhaseStringFromJSONObject(pJo, mUpdateTimeKey);
            // The JSON number is a double, so the cast drops any fractional part; a missing id
            // gives 0.
            sIndexData.MainAppId = (long)TallenorAdHelper.PhaseNumberFromJSONObject(pJo, mMainAppIdKey);
            sIndexData.LoopDelay = TallenorAdHelper.PhaseNumberFromJSONObject(pJo, mLoopDelayKey);

            // These keys are read once here and shared by every app entry rather than being
            // resolved again per entry.
            string sPlatformKey = TallenorAdHelper.DataKey_Platform;
            string sLanguageKey = TallenorAdHelper.DataKey_Language;
            var sAppInfos = TallenorAdHelper.PhaseArrayFromJSONObject(pJo, mAppDatasKey);
            // If "more_apps" is missing or is not an array, AppDatas stays null rather than
            // becoming an empty list.
            if (sAppInfos != null)
            {
                sIndexData.AppDatas = new List<TallenorAdIndexAppData>(sAppInfos.Length);
                foreach (var jv in sAppInfos)
                {
                    // Non-object entries are skipped, so the list can be shorter than the JSON
                    // array and its indexes need not match it.
                    if (jv == null || jv.Type != JSONValueType.Object)
                    {
                        continue;
                    }

                    var sAppDatas = TallenorAdIndexAppData.PhaseData(jv.Obj, sPlatformKey, sLanguageKey);
                    if (sAppDatas != null)
                    {
                        sIndexData.AppDatas.Add(sAppDatas);
                    }
                }
            }

            return sIndexData;
        }
    }

    /// <summary>
    /// Holds one promoted app. Every field is filled, with String.Empty or 0 for missing values, so
    /// only a null JSON object gives a null result.
    /// </summary>
    public class TallenorAdIndexAppData
    {
        private const string mBundleIdKey = "bundle_id";
        private const string mUrlSchemeKey = "url_scheme";
        private const string mIdKey = "id";
        private const string mIconKey = "icon";
        private const string mPromotionUrlKey = "promotion_url";
        private const string mPromotionUrlDeepKey = "promotion_url_deep";
        private const string mNameKey = "name";
        private const string mDescriptionKey = "description";
        private const string mContentImageKey = "content_image";

        public string BundleId { get; private set; }
        public string UrlScheme { get; private set; }
        public long Id { get; private set; }
        public string Icon { get; private set; }
        public string PromotionUrl { get; private set; }
        public string PromotionUrlDeep { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string ContentImage { get; private set; }

        private TallenorAdIndexAppData()
        { }

        public static TallenorAdIndexAppData PhaseData(JSONObject pJo, string pPlatform, string pLanguage)
        {
            if (pJo == null)
            {
                Debug.LogWarning("TallenorAdIndexAppData->PhaseData: json object is NULL !");
                return null;
            }

            TallenorAdIndexAppData sAppData = new TallenorAdIndexAppData();
            // Each platform-specific field prefers the suffixed key and falls back to the plain
            // one; on iOS, "bundle_id_ios" is used over "bundle_id".
            sAppData.BundleId = TallenorAdHelper.PhaseStringFromJSONObject(pJo, mBundleIdKey, mBundleIdKey + "_" + pPlatform);
            sAppData.UrlScheme = TallenorAdHelper.PhaseStringFromJSONObject(pJo, mUrlSchemeKey, mUrlSchemeKey + "_" + pPlatform);
            sAppData.Id = (long)TallenorAdHelper.PhaseNumberFromJSONObject(pJo, mIdKey, mIdKey + "_" + pPlatform);
            sAppData.Icon = TallenorAdHelper.PhaseStringFromJSONObject(pJo, mIconKey, mIconKey + "_" + pPlatform);
            sAppData.PromotionUrl = TallenorAdHelper.PhaseStringFromJSONObject(pJo, mPromotionUrlKey, mPromotionUrlKey + "_" + pPlatform);
            sAppData.PromotionUrlDeep = TallenorAdHelper.PhaseStringFromJSONObject(pJo, mPromotionUrlDeepKey, mPromotionUrlDeepKey + "_" + pPlatform);

            var subJo = TallenorAdHelper.PhaseObjectFromJSONObject(pJo, mNameKey);
            // Localized texts are objects keyed by language code. With Japanese selected,
            // {"en":"A","ja":"B"} gives "B", and an object lacking "ja" gives "A".
            sAppData.Name = (subJo == null) ? (String.Empty) : (TallenorAdHelper.PhaseStringFromJSONObject(subJo, TallenorAdHelper.DataKey_Language_Default, pLanguage));

            subJo = TallenorAdHelper.PhaseObjectFromJSONObject(pJo, mDescriptionKey);
            sAppData.Description = (subJo == null) ? (String.Empty) : (TallenorAdHelper.PhaseStringFromJSONObject(subJo, TallenorAdHelper.DataKey_Language_Default, pLanguage));

            subJo = TallenorAdHelper.PhaseObjectFromJSONObject(pJo, mContentImageKey);
            sAppData.ContentImage = (subJo == null) ? (String.Empty) : (TallenorAdHelper.PhaseStringFromJSONObject(subJo, TallenorAdHelper.DataKey_Language_Default, pLanguage));

            return sAppData;
        }
    }
}
