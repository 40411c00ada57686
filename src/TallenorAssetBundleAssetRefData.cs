/*
 * Adds asset bundle handling to the download-and-release cycle of TallenorAssetRefData. The first
 * class keeps the downloaded bundle and unloads it once nothing is in use. The generic subclass
 * also takes the bundle's main asset as T, or a T component on it when the main asset is a
 * GameObject. It hands that asset out through UseAsset and UnuseAsset with a use count, so cleanup
 * waits until every user has released it.
 */
using UnityEngine;
using RenreRia.GlobalCommon;


public class TallenorAssetBundleRefData : TallenorAssetRefData
{
	protected AssetBundle	mAssetBundle;


	public TallenorAssetBundleRefData(string pUrl, int pVersion)
		: base(pUrl, pVersion)
	{
		mAssetBundle = null;
	}

	protected override void ObtainDatasFromWWW(WWW pWWW)
	{
		base.ObtainDatasFromWWW(pWWW);

		mAssetBundle = pWWW.assetBundle;
	}


	protected override void CleanUnusedDatas()
	{
		if ((HasUsingDatas == false) && (mAssetBundle != null))
		{
			// Unload(true) also destroys the objects loaded from the bundle, so it runs only when
			// no counted user remains.
			mAssetBundle.Unload(true);
			mAssetBundle = null;
		}

		base.CleanUnusedDatas();
	}
}



public class TallenorAssetBundleAssetRefData<T> : TallenorAssetBundleRefData where T : Object
{
	protected TallenorRCObject<T>	mRCAssetObject;


	public TallenorAssetBundleAssetRefData(string pUrl, int pVersion)
		: base(pUrl, pVersion)
	{
		mRCAssetObject	= null;
	}


	protected override void ObtainDatasFromWWW(WWW pWWW)
	{
		base.ObtainDatasFromWWW(pWWW);

		mAssetBundle	= pWWW.assetBundle;
		if (mAssetBundle == null)
			Debug.LogWarning("AssetBundleAssetRefData<" + typeof(T) + ">->ObtainDatasFromWWW: can NOT got assetbundle.");
		else if (mAssetBundle.mainAsset == null)
			Debug.LogWarning("AssetBundleAssetRefData<" + typeof(T) + ">->ObtainDatasFromWWW: can NOT got main asset in assetbundle (" + mAssetBundle.name + ").");
		else
		{
			T	assetEnerty	= null;
			if (mAssetBundle.mainAsset is T)
				assetEnerty	= mAssetBundle.mainAsset as T;
			else if ((mAssetBundle.mainAsset is GameObject) && (typeof(T).IsSubclassOf(typeof(Component)) == true))
			{
				GameObject subGameObject	= (GameObject)mAssetBundle.mainAsset;

				assetEnerty	= subGameObject.GetComponent(typeof(T)) as T;
			}
			if (assetEnerty == null)
				Debug.LogWarning("AssetBundleAssetRefData<T>->ObtainDatasFromWWW: can NOT got object enerty<" + typeof(T) + "> in assetbundle (" + mAssetBundle.name + ").");
			else
				mRCAssetObject	= new TallenorRCObject<T>(assetEnerty);
		}
	}

	protected override bool HasUsingDatas
	{
		get
		{
			if ((mRCAssetObject != null) && (mRCAssetObject.hasReferences == true))
				return true;

			return base.HasUsingDatas;
		}
	}

	protected override void CleanUnusedDatas()
	{
		// Dropping the wrapper first makes HasUsingDatas false, so the base call then unloads the
		// bundle.
		if ((mRCAssetObject != null) && (mRCAssetObject.hasReferences == false))
			mRCAssetObject	= null;

		base.CleanUnusedDatas();
	}


	/// <summary>
	/// Returns null until a download has produced the asset; each non-null result should be paired
	/// with one UnuseAsset.
	/// </summary>
	public T UseAsset()
	{
		if (mRCAssetObject == null)
			return null;

		mRCAssetObject.Reference();

		return mRCAssetObject.ObjectEnerty;
	}

	public void UnuseAsset()
	{
		if (mRCAssetObject == null)
			return;

		mRCAssetObject.Unreference();
	}
}
