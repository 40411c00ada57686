// Stand-in for the phone's in-app web view plugin: a device without a web view opens nothing.
using UnityEngine;

public static class NativeWebView
{
	public static void Show(string pUrl)
	{
		Debug.Log("NativeWebView.Show: " + pUrl);
	}

	public static void Close()
	{
		Debug.Log("NativeWebView.Close");
	}
}
