/*
 * Parses the dance button index JSON. After checking for version "0.1", it turns each object in
 * the "showButtonData" array into a button record.
 */
using Boomlagoon.JSON;
using UnityEngine;

namespace RenreRia.EmbeddedAdvertising
{
    public partial class TallenorDanceButtonIndexData
    {
        private const string mDataVersionKey = "version";
        private const string mButtonTypeKey = "showButtonData";

        public TallenorDanceButtonData[] AppDatas { get; private set; }

        public TallenorDanceButtonIndexData()
        { }

        public static TallenorDanceButtonIndexData PhaseData(JSONObject pJo)
        {
            if (pJo == null)
            {
                Debug.LogWarning("TallenorDanceIndexData->PhaseData: json object is NULL !");
                return null;
            }

            // Check the data version
            var sDataVersion = TallenorAdHelper.PhaseStringFromJSONObject(pJo, mDataVersionKey);
            // A missing version reads as an empty string and fails this check, giving null.
            if (sDataVersion != "0.1")
            {
                Debug.LogWarning("TallenorDanceIndexData->PhaseData: data version [" + sDataVersion + "] NOT matched !");
                return null;
            }

            TallenorDanceButtonIndexData sIndexData = new TallenorDanceButtonIndexData();

            var sButtonDataValue = TallenorAdHelper.PhaseArrayFromJSONObject(pJo, mButtonTypeKey);
            if (sButtonDataValue != null)
            {
                // The array has the JSON array's length and keeps each entry at its source index,
                // so non-object entries or null parses leave null slots: [obj, 5, obj] gives
                // [data, null, data]. If the key is missing or is not an array, AppDatas stays
                // null.
                sIndexData.AppDatas = new TallenorDanceButtonData[sButtonDataValue.Length];

                for (int i = 0; i < sButtonDataValue.Length; i++)
                {
                    var jv = sButtonDataValue[i];
                    if (jv == null || jv.Type != JSONValueType.Object)
                    {
                        continue;
                    }

                    var sButtonData = TallenorDanceButtonData.PhaseData(jv.Obj);
                    if (sButtonData != null)
                    {
                        sIndexData.AppDatas[i] = sButtonData;
                    }
                }
            }

            return sIndexData;
        }
    }
}
