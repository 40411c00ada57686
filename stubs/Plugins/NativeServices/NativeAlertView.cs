// Stand-in for the phone's native alert view: nobody is there to choose, so it answers with the first (cancel) button.
using System;
using UnityEngine;

public static class NativeAlertView
{
	public static void Show(string pTitle, string pMessage, string[] pButtons, Action<int> pOnDismissed)
	{
		Debug.Log("NativeAlertView.Show: " + pTitle + " / " + pMessage + " [" + string.Join(", ", pButtons) + "] -> 0");
		if (pOnDismissed != null)
			pOnDismissed(0);
	}
}
