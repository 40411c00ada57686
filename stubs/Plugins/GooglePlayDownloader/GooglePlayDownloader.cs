// Stand-in for the Google Play OBB downloader: a desktop is not Android, nothing is ever downloaded and no expansion path exists
using UnityEngine;

public static class GooglePlayDownloader
{
	static string mPublicKey;

	public static bool RunningOnAndroid()
	{
		return false;
	}

	public static void Init(string pPublicKey)
	{
		mPublicKey = pPublicKey;
	}

	public static string GetExpansionFilePath()
	{
		return null;
	}

	public static string GetMainOBBPath(string pExpansionFilePath)
	{
		return null;
	}

	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader.FetchOBB: no download service on this device");
	}
}
