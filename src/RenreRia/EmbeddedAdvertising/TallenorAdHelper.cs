/*
 * Maps the current platform and language settings to the string keys used in the ad data files,
 * and reads typed values out of a JSON object. An optional priority key is tried before the plain
 * key. A missing or mistyped value yields an empty string, zero or null.
 */
using Boomlagoon.JSON;
using RenreRia.GlobalCommon;
using System;

namespace RenreRia.EmbeddedAdvertising
{
    /// <summary>
    /// Helper functions for the ad system.
    /// </summary>
    public partial class TallenorAdHelper
    {
        /// <summary>
        /// The platform key to access the platform specified data of the ad file.
        /// </summary>
        public static string DataKey_Platform
        {
            get
            {
                // Any other platform returns an empty key.
                switch (TallenorPlatformSpecialSettings.Platform)
                {
                    case TallenorPlatform.iOS:
                        return "ios";
                    case TallenorPlatform.Amazon:
                        return "amazon";
                    case TallenorPlatform.GooglePlay:
                        return "googleplay";
                    default:
                        return String.Empty;
                }
            }
        }

        /// <summary>
        /// The language key to access the platform specified data of the ad file.
        /// </summary>
        public static string DataKey_Language
        {
            get
            {
                // Languages without their own entry, English included, fall back to "en". This is
                // the same key used as the plain fallback when reading localized names.
                switch (TallenorPlatformSpecialSettings.Language)
                {
                    case TallenorLanguage.ChineseSimplified:
                        return "zh-Hans";
                    case TallenorLanguage.Japanese:
                        return "ja";
                    case TallenorLanguage.Korean:
                        return "ko";
                    case TallenorLanguage.ChineseTraditional:
                        return "zh-Hant";
                    default:
                        return DataKey_Language_Default;
                }
            }
        }

        /// <summary>
        /// The default language key to access the platform specified data of the ad file.
        /// </summary>
        public static string DataKey_Language_Default
        {
            get { return "en"; }
        }

        private static JSONValue PhaseValueFromJSONObject(JSONObject pJo, string pKey, string pPriorityKey = null)
        {
            // The priority key wins whenever it is present, even if its value has the wrong type.
            // The typed readers then return their default rather than retrying the plain key, so
            // "id_ios" holding a string while "id" holds a number gives 0.
            if (!String.IsNullOrEmpty(pPriorityKey) && pJo.ContainsKey(pPriorityKey))
            {
                return pJo[pPriorityKey];
            }

            if (!String.IsNullOrEmpty(pKey) && pJo.ContainsKey(pKey))
            {
                return pJo[pKey];
            }

            // Null results when both keys are absent, or both are null or empty; every typed
            // reader below maps that to its default.
            return null;
        }

        public static string PhaseStringFromJSONObject(JSONObject pJo, string pKey, string pPriorityKey = null)
        {
            var temp = PhaseValueFromJSONObject(pJo, pKey, pPriorityKey);
            if (temp != null && temp.Type == JSONValueType.String)
            {
                return temp.Str;
            }

            return String.Empty;
        }

        /// <summary>
        /// Numbers come back as double, and callers cast to long where they need an integer id.
        /// </summary>
        public static double PhaseNumberFromJSONObject(JSONObject pJo, string pKey, string pPriorityKey = null)
        {
            var temp = PhaseValueFromJSONObject(pJo, pKey, pPriorityKey);
            if (temp != null && temp.Type == JSONValueType.Number)
            {
                return temp.Number;
            }

            return 0;
        }

        /// <summary>
        /// Objects and arrays come back as null rather than as an empty instance, so callers
        /// null-check the result.
        /// </summary>
        public static JSONObject PhaseObjectFromJSONObject(JSONObject pJo, string pKey, string pPriorityKey = null)
        {
            var temp = PhaseValueFromJSONObject(pJo, pKey, pPriorityKey);
            if (temp != null && temp.Type == JSONValueType.Object)
            {
                return temp.Obj;
            }

            return null;
        }

        public static JSONArray PhaseArrayFromJSONObject(JSONObject pJo, string pKey, string pPriorityKey = null)
        {
            var temp = PhaseValueFromJSONObject(pJo, pKey, pPriorityKey);
            if (temp != null && temp.Type == JSONValueType.Array)
            {
                return temp.Array;
            }

            return null;
        }
    }
}
