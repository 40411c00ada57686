// Stand-in for the phone's photo album: saving succeeds, picking answers "cancelled" (no image).
using System;
using UnityEngine;

public static class NativePhotoAlbum
{
	public static void SaveImage(string pImagePath, Action<bool> pOnSaved)
	{
		Debug.Log("NativePhotoAlbum.SaveImage: " + pImagePath);
		if (pOnSaved != null)
			pOnSaved(true);
	}

	// answers the picked image's file path, or null when cancelled
	public static void PickImage(Vector3 pPopoverPos, Action<string> pOnPicked)
	{
		Debug.Log("NativePhotoAlbum.PickImage at " + pPopoverPos + ": cancelled");
		if (pOnPicked != null)
			pOnPicked(null);
	}
}
