// Stand-in for the game's Android Java bridge: no Android apps are installed here and no URL scheme opens.
using UnityEngine;

public static class RenreRiaAndroid
{
	public static bool IsAppInstalled(string pPackageName)
	{
		Debug.Log("RenreRiaAndroid.IsAppInstalled: " + pPackageName + " -> false");
		return false;
	}

	public static bool CanOpenUrl(string pUrl)
	{
		Debug.Log("RenreRiaAndroid.CanOpenUrl: " + pUrl + " -> false");
		return false;
	}
}
