// Stand-in for the native share plugin (TTUSingleton, ShareManager): a device without a share service logs the request and keeps the last path
using UnityEngine;

public class TTUSingleton<T> where T : class, new()
{
	static T mInstance;

	public static T Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new T();
			return mInstance;
		}
	}
}

public class ShareManager : TTUSingleton<ShareManager>
{
	public string LastSharedPath { get; private set; }

	public void ShareScreenShot(string pFilePath, string pSubject, string pText, string pChooserTitle)
	{
		LastSharedPath = pFilePath;
		Debug.Log("ShareManager.ShareScreenShot: " + pFilePath + " (no share service on this device)");
	}
}
