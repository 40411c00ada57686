/*
 * Static helpers for downloads: turning a WWW response into JSON, hashing a string to a lowercase
 * hex MD5, and building and writing file paths under a TallenorAssets folder in the temporary
 * cache.
 */
using Boomlagoon.JSON;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace RenreRia.EmbeddedAdvertising
{
	public partial class TallenorAdHelper
	{
		private const string mTallenorAssetsFolder = "TallenorAssets";

		public static JSONObject ObjectInWWWResult(WWW pWWW)
		{
			// An error or an empty body both give null, so a null result stands for every failed
			// response.
			if (!String.IsNullOrEmpty(pWWW.error) || String.IsNullOrEmpty(pWWW.text))
			{
				return null;
			}

			return JSONObject.Parse(pWWW.text);
		}

		public static string MD5String(string pString)
		{
			using (MD5 tMD5 = MD5.Create())
			{
				byte[] tHash = tMD5.ComputeHash(Encoding.UTF8.GetBytes(pString));
				StringBuilder tBuilder = new StringBuilder(tHash.Length * 2);
				foreach (byte tByte in tHash)
				{
					// The format "x2" gives two lowercase hex digits per byte, so the 16-byte MD5
					// becomes 32 characters.
					tBuilder.Append(tByte.ToString("x2"));
				}
				return tBuilder.ToString();
			}
		}

		public static string GetLocalFilePath(string pFileName)
		{
			return Path.Combine(Path.Combine(Application.temporaryCachePath, mTallenorAssetsFolder), pFileName);
		}

		public static void SaveDataToTallenorAssets(byte[] pData, string pFilePath)
		{
			// CreateDirectory does nothing when the folder already exists. WriteAllBytes replaces
			// any existing file.
			Directory.CreateDirectory(Path.GetDirectoryName(pFilePath));
			File.WriteAllBytes(pFilePath, pData);
		}
	}
}
