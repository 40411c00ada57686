/*
 * Coroutines that fetch the ad index and ad images with WWW and report each outcome through a
 * callback, passing null on failure; the image download also caches the raw bytes in a local file.
 */
using UnityEngine;
using System;
using System.Collections;
using Boomlagoon.JSON;
using RenreRia.GlobalCommon;

namespace RenreRia.EmbeddedAdvertising
{
	internal class TallenorAdDownloadManager
	{
		public TallenorAdDownloadManager()
		{
		}

		public IEnumerator DownloadIndexData(string pUrl, Action<TallenorAdIndexData> pEndAction)
		{
			TallenorAdIndexData indexData = null;

			using (WWW www = new WWW(pUrl))
			{
				yield return www;

				JSONObject jo = TallenorAdHelper.ObjectInWWWResult(www);
				if (jo != null)
				{
					indexData = TallenorAdIndexData.PhaseData(jo);
				}
			}

			// Invoked after the WWW is disposed, with null when no JSON object or parsed index
			// came back.
			pEndAction(indexData);
		}

		public IEnumerator DownloadImage(string pUrl, int pVersion, Action<Texture2D> pEndAction)
		{
			Texture2D resultTex = null;

			// Start a download of the given URL
			using (WWW www = new WWW(pUrl))
			{
				// Wait for download to complete
				yield return www;

				// The cache name hashes the URL with the version appended, so a URL ending in
				// a.png with version 3 hashes text ending in a.png3, and a bumped version gives a
				// new file.
				string fileName = TallenorAdHelper.MD5String(pUrl+pVersion);

				//save downloaded data to local file
				if (String.IsNullOrEmpty(www.error) && www.bytes != null)
				{
					TallenorAdHelper.SaveDataToTallenorAssets(www.bytes, TallenorAdHelper.GetLocalFilePath(fileName));
				}
				//redirect image from downloaded
				resultTex = String.IsNullOrEmpty(www.error) ? www.texture : null;
			}

			pEndAction(resultTex);
		}
	}
}
