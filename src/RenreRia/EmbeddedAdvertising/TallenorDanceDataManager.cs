/*
 * Downloads a JSON document from a URL and builds a TallenorDanceButtonIndexData from it, reading
 * a data URL string and an update object under the field names that class defines. The caller
 * receives the result through pEndAction. The result is null when the request fails, when either
 * field is missing or empty, or when Init reports false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Boomlagoon.JSON;

namespace RenreRia.EmbeddedAdvertising
{
    internal class TallenorDanceDataManager
    {
        ///////////////////////////////
        //  Public Functions

        public IEnumerator DownloadDanceData(string pUrl, System.Action<TallenorDanceButtonIndexData> pEndAction)
        {
            TallenorDanceButtonIndexData result = null;

            // The WWW object is disposed only after the callback has run.
            using (WWW www = new WWW(pUrl))
            {
                yield return www;

                // The finally block makes the callback run even if parsing throws, passing
                // whatever result holds at that moment.
                try
                {
                    if (string.IsNullOrEmpty(www.error) && www.isDone)
                    {
                        JSONObject danceDataJSON = JSONObject.Parse(www.text);
                        string danceDataUrl = danceDataJSON.GetString(TallenorDanceButtonIndexData.cDanceDataUrl);
                        JSONObject updateData = danceDataJSON.GetObject(TallenorDanceButtonIndexData.cUpdateData);

                        if(!string.IsNullOrEmpty(danceDataUrl) && updateData != null)
                        {
                            result = new TallenorDanceButtonIndexData();
                            if (!result.Init(danceDataUrl, updateData))
                            {
                                result = null;
                            }
                        }
                    }
                }
                finally
                {
                    if (pEndAction != null)
                    {
                        pEndAction(result);
                    }
                }
            }
        }
    }
}
