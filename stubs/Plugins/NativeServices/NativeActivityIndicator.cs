// Stand-in for the phone's native activity indicator (spinner overlay).
using UnityEngine;

public static class NativeActivityIndicator
{
	public static void Start(string pText)
	{
		Debug.Log("NativeActivityIndicator.Start: " + pText);
	}

	public static void Stop()
	{
		Debug.Log("NativeActivityIndicator.Stop");
	}
}
