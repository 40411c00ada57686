// Stand-in for NGUI NGUITools, NGUIMath and RealTime: hierarchy helpers, interface sounds, widget bounds, unscaled time
using UnityEngine;

/// <summary>
/// PlaySound scales the volume by the stored Sound preference and skips null clips or volumes at
/// 0.01 or below. It plays through the first enabled, active AudioListener, adding a listener to a
/// camera, and an AudioSource, when none exists. FindCameraForLayer tries UICamera cameras first,
/// then the main camera, then any enabled camera whose culling mask holds the layer. RealTime reads
/// Unity's unscaled time.
/// </summary>
public static class NGUITools
{
	// kept in PlayerPrefs under "Sound" as NGUI does
	public static float soundVolume
	{
		get { return PlayerPrefs.GetFloat("Sound", 1f); }
		set { PlayerPrefs.SetFloat("Sound", value); }
	}

	public static AudioSource PlaySound(AudioClip pClip)
	{
		return PlaySound(pClip, 1f, 1f);
	}

	public static AudioSource PlaySound(AudioClip pClip, float pVolume, float pPitch)
	{
		pVolume *= soundVolume;
		if (pClip == null || pVolume <= 0.01f)
			return null;
		AudioListener tListener = null;
		foreach (AudioListener tCandidate in Object.FindObjectsOfType<AudioListener>())
		{
			if (tCandidate.enabled && tCandidate.gameObject.activeInHierarchy)
			{
				tListener = tCandidate;
				break;
			}
		}
		if (tListener == null)
		{
			Camera tCam = Camera.main;
			if (tCam == null)
				tCam = Object.FindObjectOfType<Camera>();
			if (tCam == null)
				return null;
			tListener = tCam.gameObject.AddComponent<AudioListener>();
		}
		AudioSource tSource = tListener.GetComponent<AudioSource>();
		if (tSource == null)
			tSource = tListener.gameObject.AddComponent<AudioSource>();
		tSource.pitch = pPitch;
		tSource.PlayOneShot(pClip, pVolume);
		return tSource;
	}

	public static Camera FindCameraForLayer(int pLayer)
	{
		int tMask = 1 << pLayer;
		foreach (UICamera tUICamera in Object.FindObjectsOfType<UICamera>())
		{
			Camera tCam = tUICamera.GetComponent<Camera>();
			if (tCam != null && (tCam.cullingMask & tMask) != 0)
				return tCam;
		}
		Camera tMain = Camera.main;
		if (tMain != null && (tMain.cullingMask & tMask) != 0)
			return tMain;
		foreach (Camera tCam in Object.FindObjectsOfType<Camera>())
		{
			if (tCam.enabled && (tCam.cullingMask & tMask) != 0)
				return tCam;
		}
		return null;
	}

	public static bool IsChild(Transform pParent, Transform pChild)
	{
		if (pParent == null || pChild == null)
			return false;
		for (Transform t = pChild; t != null; t = t.parent)
		{
			if (t == pParent)
				return true;
		}
		return false;
	}

	public static T FindInParents<T>(GameObject pGo) where T : Component
	{
		if (pGo == null)
			return null;
		for (Transform t = pGo.transform; t != null; t = t.parent)
		{
			T tComp = t.GetComponent<T>();
			if (tComp != null)
				return tComp;
		}
		return null;
	}

	public static GameObject AddChild(this GameObject pParent, GameObject pPrefab)
	{
		GameObject tGo = Object.Instantiate(pPrefab) as GameObject;
		if (tGo != null && pParent != null)
		{
			Transform t = tGo.transform;
			t.parent = pParent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			tGo.layer = pParent.layer;
		}
		return tGo;
	}
}

public static class NGUIMath
{
	// bounds of every widget under pTrans (world space), or a point at pTrans when there is none
	public static Bounds CalculateAbsoluteWidgetBounds(Transform pTrans)
	{
		if (pTrans == null)
			return new Bounds(Vector3.zero, Vector3.zero);
		UIWidget[] tWidgets = pTrans.GetComponentsInChildren<UIWidget>();
		if (tWidgets.Length == 0)
			return new Bounds(pTrans.position, Vector3.zero);
		Vector3 tMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 tMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget tWidget in tWidgets)
		{
			if (!tWidget.enabled)
				continue;
			foreach (Vector3 tCorner in tWidget.worldCorners)
			{
				tMin = Vector3.Min(tMin, tCorner);
				tMax = Vector3.Max(tMax, tCorner);
			}
		}
		if (tMin.x > tMax.x)
			return new Bounds(pTrans.position, Vector3.zero);
		return new Bounds((tMin + tMax) * 0.5f, tMax - tMin);
	}
}

public class RealTime : MonoBehaviour
{
	public static float time
	{
		get { return Time.unscaledTime; }
	}

	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}
