// Stand-in for the Android runtime-permission wrapper: a desktop has no runtime permissions, so every check and request is granted
using System;

public class AndroidPermissionsWrapper
{
	static AndroidPermissionsWrapper mInstance;

	public event Action<string[], bool[]> OnRequestPermissionsResultEvent;

	public static AndroidPermissionsWrapper Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new AndroidPermissionsWrapper();
			return mInstance;
		}
	}

	public bool CheckSelfPermission(string pPermission)
	{
		return true;
	}

	public void RequestPermissions(string[] pPermissions)
	{
		bool[] tGranted = new bool[pPermissions.Length];
		for (int i = 0; i < tGranted.Length; i++)
			tGranted[i] = true;
		if (OnRequestPermissionsResultEvent != null)
			OnRequestPermissionsResultEvent(pPermissions, tGranted);
	}
}
