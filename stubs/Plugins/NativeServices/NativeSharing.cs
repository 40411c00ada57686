// Stand-in for the phone's sharing services (mail, Facebook, Sina Weibo): none is set up, so nothing is sent.
using System;
using UnityEngine;

public static class NativeSharing
{
	public static bool IsSocialAvailable
	{
		get { return false; }
	}

	public static void ShareByMail(string pImagePath, string pSubject, string pBody, bool pIsHtml, string pToAddress, Action<bool> pOnFinished)
	{
		Debug.Log("NativeSharing.ShareByMail: " + pSubject + " to " + pToAddress + " (" + pImagePath + "): no mail account");
		if (pOnFinished != null)
			pOnFinished(false);
	}

	public static void ShareBySocial(string pService, string pImagePath, string pTitle, string pContent, Action<bool> pOnFinished)
	{
		Debug.Log("NativeSharing.ShareBySocial: " + pService + " " + pTitle + " (" + pImagePath + "): not available");
		if (pOnFinished != null)
			pOnFinished(false);
	}

	public static void Cancel()
	{
		Debug.Log("NativeSharing.Cancel");
	}
}
