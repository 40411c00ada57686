/*
 * Tracks the download and release of one URL. Reading DownloadProgress while nothing is downloaded
 * or downloading starts Download on a shared controller, so polling progress is what triggers
 * loading. On success, ObtainDatasFromWWW lets subclasses take their data and marks the download
 * done. CleanAllUnusedDatas releases subclass data and resets to the not-downloaded state once
 * nothing is in use.
 */
using UnityEngine;
using System.Collections;


public class TallenorAssetRefData
{
	protected string			mUrl;
	protected int				mVersion;

	private WWW					mWWW;
	private bool				mIsDownloaded;


	protected TallenorAssetRefData(string pUrl, int pVersion)
	{
		mUrl		= pUrl;
		mVersion	= pVersion;

		mWWW			= null;
		mIsDownloaded	= false;
	}


	public bool IsDownloading
	{
		get { return mWWW != null; }
	}

	public bool IsDownloaded
	{
		get { return DownloadProgress >= 1.0f; }
	}

	public bool IsCleaned
	{
		get
		{
			return CanCleaned && IsDownloaded;
		}
	}

	public float DownloadProgress
	{
		get
		{
			if (mIsDownloaded)
				return 1.0f;
			else if (mWWW != null)
				return Mathf.Clamp(mWWW.progress, 0.0f, 0.99f);
			else
			{
				RenreRia.DressOrganization.TallenorDressController.SharedController.StartCoroutine(Download());

				return 0.0f;
			}
		}
	}


	private IEnumerator Download()
	{
		mWWW = (mVersion >= 0)
				? WWW.LoadFromCacheOrDownload(mUrl, mVersion)
				: new WWW(mUrl);
		yield return mWWW;

		if (mWWW.error == null)
			ObtainDatasFromWWW(mWWW);
		else
			Debug.LogWarning("WWW download: url[" + mUrl + "] ver[" + mVersion + "]: err[" + mWWW.error + "].");
		// After a failed request, mIsDownloaded stays false and mWWW is cleared, so the next
		// progress read starts another attempt.
		mWWW = null;
	}

	protected virtual void ObtainDatasFromWWW(WWW pWWW)
	{
		mIsDownloaded = true;
	}


	public bool CleanAllUnusedDatas()
	{
		if (CanCleaned == false)
			return false;

		CleanUnusedDatas();

		if (HasUsingDatas == false)
		{
			mIsDownloaded = false;
			return true;
		}

		return false;
	}

	private bool CanCleaned
	{
		get { return mIsDownloaded && (mWWW == null); }
	}

	protected virtual bool HasUsingDatas
	{
		get { return false; }
	}


	protected virtual void CleanUnusedDatas()
	{
	}
}
