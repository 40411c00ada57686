/*
 * Reference-counted loading of named assets from dress pack bundles, built on
 * TallenorAssetBundleRefData. The base type keeps the bundle's main asset as its pack info and
 * offers generic lookups: an asset loads on first request, is cached in a per-type dictionary
 * inside a TallenorRCObject, and counts users through Reference and Unreference. The icon pack
 * type exposes UI atlases, and the model pack type exposes model holders, materials and textures.
 * Each subclass's CleanUnusedDatas drops its unreferenced cache entries before the base cleanup
 * runs.
 */
using System.Collections.Generic;
using RenreRia.GlobalCommon;
using UnityEngine;

namespace RenreRia.DressOrganization {
	//a pack bundle: its pack info is the main asset and stays for the whole run; the named assets
	// (ui atlases, models, materials, textures) load from the bundle on demand, counted by their users
	public class TallenorDressPackInfoBaseBundleRefData : TallenorAssetBundleRefData {
		private ScriptableObject mPackInfo;

		public TallenorDressPackInfoBaseBundleRefData(TallenorDressAssetManager pAssetManager, string pUrl, int pVersion) : base(pUrl, pVersion) {
		}

		/// <summary>
		/// The pack info is taken only while none is held, so it stays as first set. It is null
		/// when the main asset is not a ScriptableObject.
		/// </summary>
		protected override void ObtainDatasFromWWW(WWW pWWW) {
			base.ObtainDatasFromWWW(pWWW);
			if (mPackInfo == null && mAssetBundle != null) {
				mPackInfo = mAssetBundle.mainAsset as ScriptableObject;
			}
		}

		public ScriptableObject PackInfo {
			get { return mPackInfo; }
		}

		/// <summary>
		/// Holding a pack info alone makes this report true, even when no asset has users.
		/// </summary>
		protected override bool HasUsingDatas {
			get { return mPackInfo != null || base.HasUsingDatas; }
		}

		/// <summary>
		/// Checking can load: when the name is not cached, LoadedAsset loads and caches the asset
		/// without adding a reference. The result is false before the download finishes.
		/// </summary>
		protected bool IsAssetLoaded<T>(Dictionary<string, TallenorRCObject<T>> pAssets, string pName) where T : Object {
			return IsDownloaded && LoadedAsset(pAssets, pName) != null;
		}

		/// <summary>
		/// Each successful call adds one reference, and should be matched by one Unuse call with
		/// the same name. Otherwise CleanUnusedAssets never removes the entry. A name that cannot
		/// be loaded returns null and counts nothing.
		/// </summary>
		protected T UseAsset<T>(Dictionary<string, TallenorRCObject<T>> pAssets, string pName) where T : Object {
			TallenorRCObject<T> tAsset = LoadedAsset(pAssets, pName);
			if (tAsset == null) {
				return null;
			}
			tAsset.Reference();
			return tAsset.ObjectEnerty;
		}

		/// <summary>
		/// Unknown names are ignored. An entry at zero references stays cached until
		/// CleanUnusedAssets runs.
		/// </summary>
		protected void UnuseAsset<T>(Dictionary<string, TallenorRCObject<T>> pAssets, string pName) {
			if (pAssets.ContainsKey(pName)) {
				pAssets[pName].Unreference();
			}
		}

		protected void CleanUnusedAssets<T>(Dictionary<string, TallenorRCObject<T>> pAssets) {
			// Names are collected first and removed afterwards, because removing from a Dictionary
			// while enumerating it throws.
			List<string> tUnusedNames = new List<string>();
			foreach (KeyValuePair<string, TallenorRCObject<T>> tAssetEntry in pAssets) {
				if (!tAssetEntry.Value.hasReferences) {
					tUnusedNames.Add(tAssetEntry.Key);
				}
			}
			foreach (string tName in tUnusedNames) {
				pAssets.Remove(tName);
			}
		}

		/// <summary>
		/// The cache is tried first, then the bundle, so a cached entry is still returned after the
		/// bundle is gone.
		/// </summary>
		private TallenorRCObject<T> LoadedAsset<T>(Dictionary<string, TallenorRCObject<T>> pAssets, string pName) where T : Object {
			if (pAssets.ContainsKey(pName)) {
				return pAssets[pName];
			}
			if (mAssetBundle == null) {
				return null;
			}
			T tAsset = null;
			// Components can only be stored in a bundle on a GameObject. For a Component type, the
			// GameObject is loaded and its component of type T is taken; any other type is loaded
			// directly.
			if (typeof(T).IsSubclassOf(typeof(Component))) {
				GameObject tObject = mAssetBundle.LoadAsset(pName, typeof(GameObject)) as GameObject;
				if (tObject != null) {
					tAsset = tObject.GetComponent(typeof(T)) as T;
				}
			}
			else {
				tAsset = mAssetBundle.LoadAsset(pName, typeof(T)) as T;
			}
			// A failed load logs a warning and caches nothing, so each later call tries the bundle
			// again.
			if (tAsset == null) {
				Debug.LogWarning(GetType() + "->LoadedAsset: can NOT load <" + typeof(T) + "> [" + pName + "] from " + mUrl);
				return null;
			}
			TallenorRCObject<T> tRCAsset = new TallenorRCObject<T>(tAsset);
			// Add cannot throw here, since the name was checked as absent above.
			pAssets.Add(pName, tRCAsset);
			return tRCAsset;
		}
	}

	public class TallenorDressIconPackBundleRefData : TallenorDressPackInfoBaseBundleRefData {
		private string mPackId;
		/// <summary>
		/// UI atlases by name, each with its own reference count.
		/// </summary>
		private Dictionary<string, TallenorRCObject<UIAtlas>> mUiAtlases = new Dictionary<string, TallenorRCObject<UIAtlas>>();

		public TallenorDressIconPackBundleRefData(TallenorDressAssetManager pAssetManager, string pUrl, int pVersion, string pPackId) : base(pAssetManager, pUrl, pVersion) {
			mPackId = pPackId;
		}

		public string PackId {
			get { return mPackId; }
		}

		public ScriptableObject IconPackInfo {
			get { return PackInfo; }
		}

		public bool IsUiAtlasLoaded(string pName) {
			return IsAssetLoaded(mUiAtlases, pName);
		}

		public UIAtlas UseUiAtlas(string pName) {
			return UseAsset(mUiAtlases, pName);
		}

		public void UnuseUiAtlas(string pName) {
			UnuseAsset(mUiAtlases, pName);
		}

		/// <summary>
		/// Trims this type's own cache before the base cleanup, which also checks HasUsingDatas.
		/// </summary>
		protected override void CleanUnusedDatas() {
			CleanUnusedAssets(mUiAtlases);
			base.CleanUnusedDatas();
		}
	}

	public class TallenorDressModelPackBundleRefData : TallenorDressPackInfoBaseBundleRefData {
		/// <summary>
		/// Model holders, materials and textures each have their own cache, so one name can appear
		/// in more than one of them.
		/// </summary>
		private Dictionary<string, TallenorRCObject<TallenorDressModelHolder>> mModels = new Dictionary<string, TallenorRCObject<TallenorDressModelHolder>>();
		private Dictionary<string, TallenorRCObject<Material>> mMaterials = new Dictionary<string, TallenorRCObject<Material>>();
		private Dictionary<string, TallenorRCObject<Texture>> mTextures = new Dictionary<string, TallenorRCObject<Texture>>();

		public TallenorDressModelPackBundleRefData(TallenorDressAssetManager pAssetManager, string pUrl, int pVersion) : base(pAssetManager, pUrl, pVersion) {
		}

		public TallenorDressModelPackInfo ModelPackInfo {
			// Null before the pack info is loaded. The cast throws if the main asset is another
			// kind of ScriptableObject.
			get { return (TallenorDressModelPackInfo)PackInfo; }
		}

		public bool IsModelLoaded(string pName) {
			return IsAssetLoaded(mModels, pName);
		}

		public TallenorDressModelHolder UseModel(string pName) {
			return UseAsset(mModels, pName);
		}

		public void UnuseModel(string pName) {
			UnuseAsset(mModels, pName);
		}

		public bool IsMaterialLoaded(string pName) {
			return IsAssetLoaded(mMaterials, pName);
		}

		public Material UseMaterial(string pName) {
			return UseAsset(mMaterials, pName);
		}

		public void UnuseMaterial(string pName) {
			UnuseAsset(mMaterials, pName);
		}

		public bool IsTextureLoaded(string pName) {
			return IsAssetLoaded(mTextures, pName);
		}

		public Texture UseTexture(string pName) {
			return UseAsset(mTextures, pName);
		}

		public void UnuseTexture(string pName) {
			UnuseAsset(mTextures, pName);
		}

		protected override void CleanUnusedDatas() {
			CleanUnusedAssets(mModels);
			CleanUnusedAssets(mMaterials);
			CleanUnusedAssets(mTextures);
			base.CleanUnusedDatas();
		}
	}
}
