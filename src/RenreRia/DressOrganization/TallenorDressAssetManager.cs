/*
 * Keeps one shared catalogue of dress assets: bundle reference tables keyed by name, URLs built
 * for each pack, download progress, the links between slots, categories, model items, style and
 * skin items, and per-pack "new unlock" bit flags saved in PlayerPrefs. The expected order is:
 * poll GlobalDataProgress until the global info is downloaded, then poll the style, skin, slot and
 * model pack progress getters, which build their tables from the global info on first read, then
 * call CreatePackDataRelationships once so the lookup accessors have data. Configuration,
 * light-effect, UI-category and animation data come in separately through the Init and Add
 * methods, and each of them sets one bit of the init mask.
 */
#region

using System.Collections.Generic;
using RenreRia.GlobalCommon;
using UnityEngine;

#endregion

namespace RenreRia.DressOrganization {
	public class TallenorDressAssetManager {
		#region Shared instance

		/// <summary>
		/// The single instance, created on first read of SharedManager. The constructor is private,
		/// so that getter is the only way to get an instance.
		/// </summary>
		private static TallenorDressAssetManager mSharedManager;

		#endregion

		/// <summary>
		/// The init mask starts empty. Only the Init and Add methods below set its bits, and
		/// nothing clears them.
		/// </summary>
		private TallenorDressAssetManager() {
			mAssetDataInited = AssetDataInitFlag.NoneInited;
		}
		
		/// <summary>
		/// Creates the instance lazily on first access and returns the same object on every later
		/// call.
		/// </summary>
		public static TallenorDressAssetManager SharedManager {
			get {
				if (mSharedManager == null) {
					mSharedManager = new TallenorDressAssetManager();
				}
				return mSharedManager;
			}
		}
		
		#region Aset Init Status Checking
		
		/// <summary>
		/// Each member is one bit, so the init methods can OR their bit into the mask in any order.
		/// </summary>
		[System.Flags]
		private enum AssetDataInitFlag {
			NoneInited = 0x00,
			UICategoryDataInited = 0x01,
			ConfigurationDataInited = 0x02,
			LightEffectDataInited = 0x04,
			AnimationDataInited = 0x08,
			/// <summary>
			/// 0x01 | 0x02 | 0x04 | 0x08 = 0x0F. The mask equals this only after all four kinds of
			/// data have been supplied.
			/// </summary>
			AllDataInited = UICategoryDataInited | ConfigurationDataInited | LightEffectDataInited | AnimationDataInited
		
		}
		
		/// <summary>
		/// Bit mask of the data kinds supplied so far.
		/// </summary>
		private AssetDataInitFlag mAssetDataInited;
		
		/// <summary>
		/// Exact equality with AllDataInited, so this stays false while any one of the four bits is
		/// still missing.
		/// </summary>
		public bool AllAssetDataInited {
			get{ return mAssetDataInited == AssetDataInitFlag.AllDataInited; }
		}
		
		#endregion
		
		#region UI Atlas data
		
		//ui atlas bundle ref data
		private Dictionary<string, TallenorAssetBundleAssetRefData<UIAtlas>> mLoadedUiAtlasBundleDatas;

		/// <summary>
		/// Created empty on first access, so callers can add entries without checking for null.
		/// </summary>
		public Dictionary<string, TallenorAssetBundleAssetRefData<UIAtlas>> LoadedUiAtlasBundleDatas {
			get {
				if (mLoadedUiAtlasBundleDatas == null) {
					mLoadedUiAtlasBundleDatas = new Dictionary<string, TallenorAssetBundleAssetRefData<UIAtlas>> ();
				}
				return mLoadedUiAtlasBundleDatas;
			}
		}
		
		/// <summary>
		/// Asks every atlas bundle entry to drop its unused assets. An entry whose
		/// CleanAllUnusedDatas returns true is removed from the table.
		/// </summary>
		public void CleanAllUnusedUiAtlasDatas() {
			if (mLoadedUiAtlasBundleDatas != null) {
				// Keys are collected first and removed in a second loop, because removing from a
				// Dictionary while enumerating it throws.
				List<string> bundleTobeCleaned = new List<string> (mLoadedUiAtlasBundleDatas.Count);
				foreach (KeyValuePair<string, TallenorAssetBundleAssetRefData<UIAtlas>> bundleDataEntry in mLoadedUiAtlasBundleDatas) {
					// The return value decides removal. For example, if only "A" of the bundles
					// "A" and "B" reports true, only "A" leaves the table.
					if(bundleDataEntry.Value.CleanAllUnusedDatas()){
						bundleTobeCleaned.Add(bundleDataEntry.Key);
					}
				}
				// Second pass, after enumeration has finished, so it is safe to change the
				// dictionary here.
				foreach(string bundleName in bundleTobeCleaned){
					mLoadedUiAtlasBundleDatas.Remove(bundleName);
				}
			}
		}
		
		#endregion
		
		#region Model, Material, Texture data

		//model bundle ref datas
		private Dictionary<string, TallenorAssetBundleAssetRefData<TallenorDressModelHolder>> mLoadedModelBundleDatas;
		//material bundle ref datas
		private Dictionary<string, TallenorAssetBundleAssetRefData<Material>> mLoadedMaterialBundleDatas;
		//texture bundle ref data
		private Dictionary<string, TallenorAssetBundleAssetRefData<Texture>> mLoadedTextureBundleDatas;

		public Dictionary<string, TallenorAssetBundleAssetRefData<TallenorDressModelHolder>> LoadedModelBundleDatas {
			get {
				if (mLoadedModelBundleDatas == null) {
					mLoadedModelBundleDatas = new Dictionary<string, TallenorAssetBundleAssetRefData<TallenorDressModelHolder>> ();
				}
				return mLoadedModelBundleDatas;
			}
		}
		
		public Dictionary<string, TallenorAssetBundleAssetRefData<Material>> LoadedMaterialBundleDatas {
			get {
				if (mLoadedMaterialBundleDatas == null) {
					mLoadedMaterialBundleDatas = new Dictionary<string, TallenorAssetBundleAssetRefData<Material>> ();
				}
				return mLoadedMaterialBundleDatas;
			}
		}

		public Dictionary<string, TallenorAssetBundleAssetRefData<Texture>> LoadedTextureBundleDatas {
			get {
				if (mLoadedTextureBundleDatas == null) {
					mLoadedTextureBundleDatas = new Dictionary<string, TallenorAssetBundleAssetRefData<Texture>> ();
				}
				return mLoadedTextureBundleDatas;
			}
		}
		
		/// <summary>
		/// Asks each texture, material and model bundle entry, in that order, to release its unused
		/// assets. Tables that were never created are skipped.
		/// </summary>
		public void CleanAllUnusedModelDatas() {
			if (mLoadedTextureBundleDatas != null) {
				List<string> bundleTobeCleaned = new List<string> (mLoadedTextureBundleDatas.Count);
				foreach (TallenorAssetBundleAssetRefData<Texture> bundleData in mLoadedTextureBundleDatas.Values) {
					bundleData.CleanAllUnusedDatas();
				}
				foreach(string bundleName in bundleTobeCleaned){
					mLoadedTextureBundleDatas.Remove(bundleName);
				}
			}
			if (mLoadedMaterialBundleDatas != null) {
				List<string> bundleTobeCleaned = new List<string> (mLoadedMaterialBundleDatas.Count);
				foreach (TallenorAssetBundleAssetRefData<Material> bundleData in mLoadedMaterialBundleDatas.Values) {
					bundleData.CleanAllUnusedDatas();
				}
				foreach(string bundleName in bundleTobeCleaned){
					mLoadedMaterialBundleDatas.Remove(bundleName);
				}
			}
			if (mLoadedModelBundleDatas != null) {
				List<string> bundleTobeCleaned = new List<string>(mLoadedModelBundleDatas.Count);
				foreach(TallenorAssetBundleAssetRefData<TallenorDressModelHolder> bundleData in mLoadedModelBundleDatas.Values){
					bundleData.CleanAllUnusedDatas();
				}
				foreach(string bundleName in bundleTobeCleaned){
					mLoadedModelBundleDatas.Remove(bundleName);
				}
			}
		}
		
		#endregion

		#region all bundle ref data logic
		
		#region global info
		
		/// <summary>
		/// Ref data for the global info bundle, created by GlobalDataProgress. GlobalPackInfo casts
		/// its PackInfo, so it must exist and be downloaded before any per-pack URL or table is
		/// built.
		/// </summary>
		private TallenorDressPackInfoBaseBundleRefData mGlobalPackBundleData;
		/// <summary>
		/// The style, skin, slot and model pack tables below are keyed by the name of each global
		/// item entry. The progress getters fill them on first read.
		/// </summary>
		private Dictionary<string, TallenorDressIconPackBundleRefData> mStylePackBundleDatas;
		private Dictionary<string, TallenorDressIconPackBundleRefData> mSkinPackBundleDatas;
		private Dictionary<string, TallenorDressPackInfoBaseBundleRefData> mSlotPackBundleDatas;
		/// <summary>
		/// CreatePackDataRelationships looks up a style item's modelPack against these keys, so
		/// pack names in the global info and in the style items have to match.
		/// </summary>
		private Dictionary<string, TallenorDressModelPackBundleRefData> mModelPackBundleDatas;
		
		public int GlobalInfoVersion {
			get {
				//always use the latest version of global info
				return -1;
			}
		}
		
		/// <summary>
		/// Always built from the embedded root, because the global info is what supplies the base
		/// URLs for the non-embedded packs.
		/// </summary>
		public string GlobalInfoUrl {
			get {
				return TallenorPlatformSpecialSettings.AssetEmbeddedRootUrl + TallenorDressAssetHelper.DressBundleInfoDirectory + 
					TallenorDressAssetHelper.DressBundleInfoName + TallenorDressAssetHelper.DressBundleInfoExtension;
			}
		}
		
		/// <summary>
		/// Embedded items get -1, the same value GlobalInfoVersion uses. Other items pass their own
		/// version on to the bundle ref data.
		/// </summary>
		public int GlobalItemInfoVersion(TallenorDressGlobalItemInfo pInfo) {
			if (pInfo.embedded) {
				return -1;
			}
			else {
				return pInfo.version;
			}
		}
		
		/// <summary>
		/// Casts the downloaded pack info of the global bundle. It dereferences
		/// mGlobalPackBundleData, so GlobalDataProgress must have been read first.
		/// </summary>
		TallenorDressGlobalInfo GlobalPackInfo {
			get{ return (TallenorDressGlobalInfo)mGlobalPackBundleData.PackInfo; }
		}
		
		/// <summary>
		/// Embedded packs resolve under the local embedded root plus the style pack directory.
		/// Others use the base URL read from the global info. Both end with the info extension.
		/// </summary>
		public string StylePackUrl(TallenorDressGlobalItemInfo pInfo) {
			if (pInfo.embedded) {
				return TallenorPlatformSpecialSettings.AssetEmbeddedRootUrl + TallenorDressAssetHelper.DressBundleStylePackDirectory + pInfo.path + TallenorDressAssetHelper.DressBundleInfoExtension;
			} else {
				return GlobalPackInfo.stylePackBaseUrl + pInfo.path + TallenorDressAssetHelper.DressBundleInfoExtension;
			}
		}
		
		/// <summary>
		/// Same scheme as StylePackUrl, but with the model directory and the model extension
		/// instead of the info extension.
		/// </summary>
		public string ModelPackUrl(TallenorDressGlobalItemInfo pInfo) {
			if (pInfo.embedded) {
				return TallenorPlatformSpecialSettings.AssetEmbeddedRootUrl + TallenorDressAssetHelper.DressBundleModelPackDirectory + pInfo.path + TallenorDressAssetHelper.DressBundleModelExtension;
			} else {
				return GlobalPackInfo.modelPackBaseUrl + pInfo.path + TallenorDressAssetHelper.DressBundleModelExtension;
			}
		}
		
		public string SkinPackUrl(TallenorDressGlobalItemInfo pInfo) {
			if (pInfo.embedded) {
				return TallenorPlatformSpecialSettings.AssetEmbeddedRootUrl + TallenorDressAssetHelper.DressBundleSkinPackDirectory + pInfo.path + TallenorDressAssetHelper.DressBundleInfoExtension;
			} else {
				return GlobalPackInfo.skinPackBaseUrl + pInfo.path + TallenorDressAssetHelper.DressBundleInfoExtension;
			}
		}
		
		public string SlotPackUrl(TallenorDressGlobalItemInfo pInfo) {
			if (pInfo.embedded) {
				return TallenorPlatformSpecialSettings.AssetEmbeddedRootUrl + TallenorDressAssetHelper.DressBundleSlotPackDirectory + pInfo.path + TallenorDressAssetHelper.DressBundleInfoExtension;
			} else {
				return GlobalPackInfo.slotPackBaseUrl + pInfo.path + TallenorDressAssetHelper.DressBundleInfoExtension;
			}
		}
		
		/// <summary>
		/// The low-end suffix goes between the path and the texture extension. For a path "p" on a
		/// low-end device, the file part is "p" + suffix + extension; on other devices it is "p" +
		/// extension.
		/// </summary>
		public string BackgroundUrl(TallenorDressGlobalItemInfo pInfo) {
			// string.Empty is used on ordinary devices, so the same concatenation serves both
			// cases.
			string downloadPath = pInfo.path + (!TallenorPlatformSpecialSettings.IsLowEndDevice ? string.Empty : TallenorPlatformSpecialSettings.LowEndDeviceAssetSuffix)
				 + TallenorDressAssetHelper.DressBundleTextureExtension; 
			if (pInfo.embedded) {
				return TallenorPlatformSpecialSettings.AssetEmbeddedRootUrl + TallenorDressAssetHelper.DressBundleBackgroundDirectory + downloadPath;
			}
			else {
				return GlobalPackInfo.bgBaseUrl + downloadPath;
			}
		}
		
		/// <summary>
		/// Read-only scan that returns true at the first entry still downloading. It never creates
		/// tables, so tables that were never built are simply skipped. Model bundle, texture and
		/// background tables are not checked here.
		/// </summary>
		public bool HasDatasIsDownloading {
			get { 
				if(mGlobalPackBundleData != null && mGlobalPackBundleData.IsDownloading) {
					return true;
				}
				
				if (mStylePackBundleDatas != null) {
					foreach(TallenorDressIconPackBundleRefData bundleData in mStylePackBundleDatas.Values) {
						if(bundleData.IsDownloading) {
							return true;
						}
					}
				}
				
				if (mModelPackBundleDatas != null) {
					foreach(TallenorDressModelPackBundleRefData bundleData in mModelPackBundleDatas.Values) {
						if(bundleData.IsDownloading) {
							return true;
						}
					}
				}
				
				if (mSkinPackBundleDatas != null) {
					foreach(TallenorDressIconPackBundleRefData bundleData in mSkinPackBundleDatas.Values) {
						if(bundleData.IsDownloading) {
							return true;
						}
					}
				}
				
				if (mSlotPackBundleDatas != null) {
					foreach(TallenorDressPackInfoBaseBundleRefData bundleData in mSlotPackBundleDatas.Values) {
						if(bundleData.IsDownloading) {
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Ready means the progress has reached 1, which GlobalDataProgress reports only once the
		/// bundle is downloaded.
		/// </summary>
		public bool GlobalDataIsReady {
			get { return GlobalDataProgress >= 1f; }
		}

		/// <summary>
		/// Reading this also creates the global ref data on first call, using GlobalInfoUrl and
		/// version -1. So the first progress poll is what sets up the global info entry.
		/// </summary>
		public float GlobalDataProgress {
			get {
				if (mGlobalPackBundleData == null) {
					// The manager passes itself in, so the ref data is tied to this instance.
					mGlobalPackBundleData = new TallenorDressPackInfoBaseBundleRefData(this, GlobalInfoUrl, GlobalInfoVersion);
				}

				// Until the download finishes this returns the bundle's own progress. After that
				// it is fixed at 1, whatever DownloadProgress would report.
				if(!mGlobalPackBundleData.IsDownloaded) {
					return mGlobalPackBundleData.DownloadProgress;
				}
				return 1f;
			}
		}
		
		public bool StylePackDatasIsReady {
			get { return StylePackDatasProgress >= 1f; }
		}
		
		/// <summary>
		/// The result is the mean of each pack's DownloadProgress, capped at 1. For example, three
		/// packs at 1, 0.5 and 0 sum to 1.5, which is less than 3, so the result is 0.5. With no
		/// style packs both the sum and the count are 0, the test 0 &lt; 0 fails, and the result is
		/// 1.
		/// </summary>
		public float StylePackDatasProgress {
			get {
				//this should not be called before any data download
				if(mStylePackBundleDatas == null) {
					// GlobalPackInfo is needed here, so the global info must already be downloaded
					// when this is first read.
					TallenorDressGlobalItemInfo[] stylePackInfos = GlobalPackInfo.stylePackInfos;
					mStylePackBundleDatas = new Dictionary<string, TallenorDressIconPackBundleRefData>(stylePackInfos.Length);
					foreach(TallenorDressGlobalItemInfo info in stylePackInfos) {
						TallenorDressIconPackBundleRefData bundleRef = new TallenorDressIconPackBundleRefData(this, StylePackUrl(info), GlobalItemInfoVersion(info), info.id);
						mStylePackBundleDatas.Add(info.name, bundleRef);
					}
				}
				// The sum is rebuilt on every read, so each call polls every pack's current
				// progress.
				float allStylePacksProgress = 0f;
				foreach (TallenorDressIconPackBundleRefData bundleData in mStylePackBundleDatas.Values) {
					allStylePacksProgress += bundleData.DownloadProgress;
				}
				// The comparison is against the count rather than 1, because the sum adds up
				// values where each pack contributes up to 1.
				if(allStylePacksProgress < mStylePackBundleDatas.Count) {
					return allStylePacksProgress / mStylePackBundleDatas.Count;
				}
				else{
					return 1f;
				}
			}
		}
		
		public bool SkinPackDatasIsReady {
			get { return SkinPackDatasProgress >= 1f; }
		}
		
		public float SkinPackDatasProgress {
			get {
				//this should not be called before any data download
				if(mSkinPackBundleDatas == null) {
					TallenorDressGlobalItemInfo[] skinPackInfos = GlobalPackInfo.skinPackInfos;
					mSkinPackBundleDatas = new Dictionary<string, TallenorDressIconPackBundleRefData>(skinPackInfos.Length);
					foreach(TallenorDressGlobalItemInfo info in skinPackInfos) {
						TallenorDressIconPackBundleRefData bundleRef = new TallenorDressIconPackBundleRefData(this, SkinPackUrl(info), GlobalItemInfoVersion(info), info.id);
						mSkinPackBundleDatas.Add(info.name, bundleRef);
					}
				}
				float allSkinPacksProgress = 0f;
				foreach (TallenorDressIconPackBundleRefData bundleData in mSkinPackBundleDatas.Values) {
					allSkinPacksProgress += bundleData.DownloadProgress;
				}
				if(allSkinPacksProgress < mSkinPackBundleDatas.Count) {
					return allSkinPacksProgress / mSkinPackBundleDatas.Count;
				}
				else{
					return 1f;
				}
			}
		}
		
		public bool SlotPackDatasIsReady {
			get { return SlotPackDatasProgress >= 1f; }
		}

		/// <summary>
		/// Same averaging and lazy build as the style pack progress. Slot packs use the plain
		/// pack-info ref data, which is created without an id.
		/// </summary>
		public float SlotPackDatasProgress {
			get {				
				if(mSlotPackBundleDatas == null) {
					TallenorDressGlobalItemInfo[] slotPackInfos = GlobalPackInfo.slotPackInfos;
					mSlotPackBundleDatas = new Dictionary<string, TallenorDressPackInfoBaseBundleRefData>(slotPackInfos.Length);
					foreach(TallenorDressGlobalItemInfo info in slotPackInfos) {
						// Slot URLs come from SlotPackUrl, and embedded entries get version -1
						// through GlobalItemInfoVersion.
						TallenorDressPackInfoBaseBundleRefData bundleRef = new TallenorDressPackInfoBaseBundleRefData(this, SlotPackUrl(info), GlobalItemInfoVersion(info));
						mSlotPackBundleDatas.Add(info.name, bundleRef);
					}
				}
				float allSlotPacksProgress = 0f;
				foreach (TallenorDressPackInfoBaseBundleRefData bundleData in mSlotPackBundleDatas.Values) {
					allSlotPacksProgress += bundleData.DownloadProgress;
				}
				if(allSlotPacksProgress < mSlotPackBundleDatas.Count) {
					return allSlotPacksProgress / mSlotPackBundleDatas.Count;
				}
				else{
					return 1f;
				}
			}
		}
		
		public bool ModelPackDatasIsReady {
			get { return ModelPackDatasProgress >= 1f; }
		}

		/// <summary>
		/// Same averaging and lazy build as the other pack progress getters, for the model pack ref
		/// data. CreatePackDataRelationships later reads their ModelPackInfo.
		/// </summary>
		public float ModelPackDatasProgress {
			get {				
				if(mModelPackBundleDatas == null) {
					TallenorDressGlobalItemInfo[] modelPackInfos = GlobalPackInfo.modelPackInfos;
					mModelPackBundleDatas = new Dictionary<string, TallenorDressModelPackBundleRefData>(modelPackInfos.Length);
					foreach(TallenorDressGlobalItemInfo info in modelPackInfos) {
						TallenorDressModelPackBundleRefData bundleRef = new TallenorDressModelPackBundleRefData(this, ModelPackUrl(info), GlobalItemInfoVersion(info));
						mModelPackBundleDatas.Add(info.name, bundleRef);
					}
				}
				float allModelPacksProgress = 0f;
				foreach (TallenorDressModelPackBundleRefData bundleData in mModelPackBundleDatas.Values) {
					allModelPacksProgress += bundleData.DownloadProgress;
				}
				if(allModelPacksProgress < mModelPackBundleDatas.Count) {
					return allModelPacksProgress / mModelPackBundleDatas.Count;
				}
				else{
					return 1f;
				}
			}
		}
		
		//relative datas for AssetManger
		private Dictionary<string, TallenorDressStyleCategoryItemPackData> mStyleCategoryDatas;
		/// <summary>
		/// One shared skin category that all skin packs add their items to. It is rebuilt on each
		/// CreatePackDataRelationships call.
		/// </summary>
		private TallenorDressSkinCategoryItemPackData mSkinCategoryData;
		
		//may be used for thumbnail draw
		private Dictionary<string, TallenorUIDressCategoryData> mUICategoryDatas;
		
		//the ds relationship
		private Dictionary<string, Dictionary<string, TallenorDressIconCategoryItemData>> mSuitDatas;
		
		/// <summary>
		/// Category name to (item name to item), holding only items marked isBasic.
		/// DressRandomInitStyleItemDatas draws from it.
		/// </summary>
		private Dictionary<string, Dictionary<string, TallenorDressStyleCategoryItemData>> mBasicCategoryStyleItemDatas;
		//showed in content
		private List<TallenorDressSkinCategoryItemData> mBasicSkinItemDatas;
		
		//configuration data
		private Dictionary<string, TallenorDressModelPackConfigurationData> mModelPackConfigurationDatas;
		
		//light effect configruration
		private Dictionary<string, bool> mLightEffectCategoriesByDressed;
		/// <summary>
		/// Categories that show an effect in photo mode. Only membership matters, in contrast to
		/// the dressed table, whose bool value says whether the effect loops.
		/// </summary>
		private HashSet<string> mLightEffectCategoriesByPhoto;
		
		//animation
		private TallenorRoleIdleAnimPlayerData mRoleAvailableIdleAnimPlayerData;
		
		/// <summary>
		/// Builds all cross links from the downloaded pack infos. Slots are indexed first, then
		/// categories are created and linked to slots, then per-model-pack lookups are built, then
		/// each style item is linked to its model pack, model item, asset and slot, and finally
		/// skins are added. Every table it owns is replaced, so calling it again rebuilds from
		/// scratch. All four pack tables must already exist and be downloaded. Problems are logged
		/// as warnings and the rest of the build goes on.
		/// </summary>
		public void CreatePackDataRelationships() {
			// Replaced on each call rather than cleared, so a dictionary handed out earlier by
			// SuitDatas keeps its old contents.
			mSuitDatas = new Dictionary<string, Dictionary<string, TallenorDressIconCategoryItemData>>();
			//slot one
			Dictionary<string, TallenorDressSlotItemInfo> slotInfos = new Dictionary<string, TallenorDressSlotItemInfo>();
			// Slot names form one namespace across all slot packs. When two share a name, the
			// first pack enumerated wins and later ones are only logged.
			foreach (TallenorDressPackInfoBaseBundleRefData bundleRefData in mSlotPackBundleDatas.Values) {
				TallenorDressSlotPackInfo slotPackInfo = (TallenorDressSlotPackInfo)bundleRefData.PackInfo;
				foreach (TallenorDressSlotItemInfo slotInfo in slotPackInfo.items) {
					// Duplicate-safe insert. The first slot seen under a name is kept.
					if(!slotInfos.ContainsKey(slotInfo.name)) {
						slotInfos.Add(slotInfo.name, slotInfo);
					}
					else {
						Debug.LogWarning(GetType() + "->CreatePackDataRelationships: slot info [" + slotInfo.name + "] already EXISTS in slotInfos!");
					}
				}
			}
			//style one
			mStyleCategoryDatas = new Dictionary<string, TallenorDressStyleCategoryItemPackData>();
			// The skin category is created empty here and filled in the skin pass at the end of
			// this method.
			mSkinCategoryData = new TallenorDressSkinCategoryItemPackData();
			//ori info
			TallenorDressGlobalCatetoryInfo[] categoryInfos = GlobalPackInfo.categoryInfos;
			// A category appearing twice in the global info keeps its first definition, and only
			// that one is linked to a slot.
			foreach (TallenorDressGlobalCatetoryInfo categoryInfo in categoryInfos) {
				if(!mStyleCategoryDatas.ContainsKey(categoryInfo.name)) {
					TallenorDressStyleCategoryItemPackData categoryPackInfo = new TallenorDressStyleCategoryItemPackData(categoryInfo);
					mStyleCategoryDatas.Add(categoryInfo.name, categoryPackInfo);					
					//slot linke
					if(!string.IsNullOrEmpty(categoryInfo.linkedSlot)) {
						// The linked slot must have been read in the slot pass above. Otherwise
						// the category keeps no slot and a warning is logged.
						if(slotInfos.ContainsKey(categoryInfo.linkedSlot)) {
							categoryPackInfo.LinkedSlotItemInfo = slotInfos[categoryInfo.linkedSlot];
						}
						else {
							Debug.LogWarning(GetType() + "->CreatePackDataRelationships: category data [" + categoryInfo.name 
								+ "] can NOT link to slot [" + categoryInfo.linkedSlot + "]!");
						}
					}
				}
				else {
					Debug.LogWarning(GetType() + "->CreatePackDataRelationships: category info [" + categoryInfo.name 
							+ "] already EXISTS in mStyleCategoryDatas!");
				}
			}
			//model
			Dictionary<string, Dictionary<string, TallenorDressModelItemInfo>> modelItemInfoGroups = 
				new Dictionary<string, Dictionary<string, TallenorDressModelItemInfo>>();
			Dictionary<string, Dictionary<string, TallenorDressModelAssetInfo>> modelAssetInfoGroups = 
				new Dictionary<string, Dictionary<string, TallenorDressModelAssetInfo>>();
			// For each model pack, its items and assets are indexed by name under the same key as
			// mModelPackBundleDatas. That lets the style item pass look up all three tables with
			// one modelPack string.
			foreach(KeyValuePair<string, TallenorDressModelPackBundleRefData> bundleData in mModelPackBundleDatas) {
				TallenorDressModelPackInfo modelPackInfo = bundleData.Value.ModelPackInfo;
				Dictionary<string, TallenorDressModelItemInfo> modelItemInfos = new Dictionary<string, TallenorDressModelItemInfo>();
				foreach (TallenorDressModelItemInfo modelItemInfo in modelPackInfo.items) {
					if(!modelItemInfos.ContainsKey(modelItemInfo.name)) {
							modelItemInfos.Add(modelItemInfo.name, modelItemInfo);
					}
					else {
						Debug.LogWarning(GetType() + "->CreatePackDataRelationships: model item info [" + modelItemInfo.name 
							+ "] already EXISTS in model pack [" + modelPackInfo.name + "]!");
					}
				}
				// This key comes from mModelPackBundleDatas, so a key found there always has an
				// entry in both group tables.
				modelItemInfoGroups.Add(bundleData.Key, modelItemInfos);
				Dictionary<string, TallenorDressModelAssetInfo> modelAssetInfos = new Dictionary<string, TallenorDressModelAssetInfo>();
				foreach (TallenorDressModelAssetInfo assetItemInfo in modelPackInfo.assets) {
					if(!modelAssetInfos.ContainsKey(assetItemInfo.name)) {
						modelAssetInfos.Add(assetItemInfo.name, assetItemInfo);
					}
					else {
						Debug.LogWarning(GetType() + "->CreatePackDataRelationships: model asset item info [" + assetItemInfo.name 
							+ "] already EXISTS in model pack [" + modelPackInfo.name + "]!");
					}
				}
				modelAssetInfoGroups.Add(bundleData.Key, modelAssetInfos);
			}
			//icons
			mBasicCategoryStyleItemDatas = new Dictionary<string, Dictionary<string, TallenorDressStyleCategoryItemData>>();
			//init all
			foreach (TallenorDressIconPackBundleRefData iconPackBundleData in mStylePackBundleDatas.Values) {
				// The cast assumes every pack in the style table carries style pack info.
				TallenorDressStylePackInfo stylePackInfo = (TallenorDressStylePackInfo)iconPackBundleData.IconPackInfo;
				// Restores the saved new-unlock bits for this pack before its items are processed.
				DressStylePackLoadItemNewUnlockFlags(stylePackInfo);
				foreach (TallenorDressStyleItemInfo info in stylePackInfo.items) {
					// An item whose category is missing from the global info is skipped entirely:
					// no item data, no basic entry and no suit entry.
					if(mStyleCategoryDatas.ContainsKey(info.category)) {
						TallenorDressStyleCategoryItemPackData categoryPackData = mStyleCategoryDatas[info.category];
						// The item data is created inside its category first. The model, slot,
						// basic and suit links below are then set on that object.
						TallenorDressStyleCategoryItemData itemData = categoryPackData.AddItemData<TallenorDressStyleCategoryItemData>(info, iconPackBundleData);
						//model linkage
						if(mModelPackBundleDatas.ContainsKey(info.modelPack)) {
							// Each lookup in the chain (pack, then model item, then asset) runs
							// only when the one before it succeeded, and each miss logs which link
							// broke. An item can therefore keep a model pack but have no model
							// item or asset.
							itemData.linkedModelPackBundleData = mModelPackBundleDatas[info.modelPack];
							//item
							Dictionary<string, TallenorDressModelItemInfo> modelItemInfos = modelItemInfoGroups[info.modelPack];
							// The group table is read with the modelPack key already confirmed
							// above, so this indexer cannot miss.
							if(modelItemInfos.ContainsKey(info.modelItem)) {
								itemData.linkedModelItemInfo = modelItemInfos[info.modelItem];
								//asset
								Dictionary<string, TallenorDressModelAssetInfo> modelAssetInfos = modelAssetInfoGroups[info.modelPack];
								// The asset is found through the model item's assetName, not
								// through the style item itself.
								if(modelAssetInfos.ContainsKey(itemData.linkedModelItemInfo.assetName)) {
									itemData.linkedAssetItemInfo = modelAssetInfos[itemData.linkedModelItemInfo.assetName];
									//slot link
									TallenorDressModelAssetInfo modelAssetInfo = itemData.linkedAssetItemInfo;
									// The asset's own linked slot comes first. An unknown slot
									// name leaves it unset and logs a warning.
									if(!string.IsNullOrEmpty(modelAssetInfo.linkedSlot)) {
										if(slotInfos.ContainsKey(modelAssetInfo.linkedSlot)) {
											itemData.linkedSlotItemInfo = slotInfos[modelAssetInfo.linkedSlot];
										}
										else {
											Debug.LogWarning(GetType() + "->CreatePackDataRelationships: style item data for [" + iconPackBundleData.PackId + "-" + info.id 
												+ "] can NOT link to slot [" + modelAssetInfo.linkedSlot + "]!");
										}
									}
									//now from category data, cause only several category data may has linked item info data, and may cause 
									// a burden for the asset info data to redundant the data
									if(itemData.linkedSlotItemInfo == null) {
										// Fallback to the category's slot. It may still be null
										// when the category has no linked slot.
										itemData.linkedSlotItemInfo = categoryPackData.LinkedSlotItemInfo;
									}
								}
								else {
									Debug.LogWarning(GetType() + "->CreatePackDataRelationships: style item data for [" + iconPackBundleData.PackId + "-" + info.id 
										+ "]  can NOT link to model asset item [" + info.modelPack + ", " + itemData.linkedModelItemInfo.assetName + "]!");
								}
							}
							else {
								Debug.LogWarning(GetType() + "->CreatePackDataRelationships: style item data for [" + iconPackBundleData.PackId + "-" + info.id 
									+ "]  can NOT link to model item [" + info.modelPack + ", " + info.modelItem + "]!");
							}
						}
						else {
							Debug.LogWarning(GetType() + "->CreatePackDataRelationships: style item data for [" + iconPackBundleData.PackId + "-" + info.id 
								+ "]  can NOT link to model pack [" + info.modelPack + "]!");
						}
						//this two relationships
						if(info.isBasic) {
							// Basic items are grouped by category. Within a category the first
							// item with a given name is kept.
							Dictionary<string, TallenorDressStyleCategoryItemData> basicStyleItemDatas = null;
							// The first basic item of a category creates that category's inner
							// table. Later items reuse it.
							if(mBasicCategoryStyleItemDatas.ContainsKey(info.category)) {
								basicStyleItemDatas = mBasicCategoryStyleItemDatas[info.category];
								// Repeated names are ignored silently, unlike the other duplicate
								// checks, which log a warning.
								if(!basicStyleItemDatas.ContainsKey(itemData.itemInfo.name)) {
									basicStyleItemDatas.Add(itemData.itemInfo.name, itemData);
								}
							}
							else {
								basicStyleItemDatas = new Dictionary<string, TallenorDressStyleCategoryItemData>();
								basicStyleItemDatas.Add(itemData.itemInfo.name, itemData);
								mBasicCategoryStyleItemDatas.Add(info.category, basicStyleItemDatas);
							}
						}
						
						// An item can belong to several suits. Each suit name maps item names to
						// item data.
						if(info.inSuits != null) {
							foreach(string suitName in info.inSuits) {
								// This one-entry table is only stored when the suit is new.
								// Otherwise the item is written into the existing table.
								Dictionary<string, TallenorDressIconCategoryItemData> suitDatas = new Dictionary<string, TallenorDressIconCategoryItemData>();
								suitDatas.Add(itemData.itemInfo.name, itemData);
								if(mSuitDatas.ContainsKey(suitName)) {
									// The indexer overwrites, so a later item with the same name
									// in the same suit replaces the earlier one.
									mSuitDatas[suitName][itemData.itemInfo.name] = itemData;
								}
								else {
									mSuitDatas.Add(suitName, suitDatas);
								}
							}
						}																	
					}
					else {
						Debug.LogWarning(GetType() + "->CreatePackDataRelationships: style item data for [" + iconPackBundleData.PackId + "-" + info.id 
							+ "]  can NOT add to category data [" + info.category + "]!");
					}
				}
			}
			//skin one
			mBasicSkinItemDatas = new List<TallenorDressSkinCategoryItemData>();
			// Skin packs feed the single shared skin category. Items are added without any name
			// check.
			foreach(TallenorDressIconPackBundleRefData iconPackBundleData in mSkinPackBundleDatas.Values) {
				TallenorDressSkinPackInfo skinPackInfo = (TallenorDressSkinPackInfo)iconPackBundleData.IconPackInfo;
				//skin item
				foreach (TallenorDressSkinItemInfo skinInfo in skinPackInfo.items) {
					// Every skin item goes into the shared category. Only isBasic ones are also
					// put into the random-init list.
					TallenorDressSkinCategoryItemData itemData = mSkinCategoryData.AddItemData<TallenorDressSkinCategoryItemData>(skinInfo, iconPackBundleData);
					if(skinInfo.isBasic) {
						mBasicSkinItemDatas.Add(itemData);
					}
				}
			}
		}

		/// <summary>
		/// Ready means StyleItemProgress returned exactly 1, which happens only on its final
		/// return.
		/// </summary>
		public bool StyleItemIsReady(TallenorDressStyleCategoryItemData pItemData, string pSkinName) {
			return StyleItemProgress(pItemData, pSkinName) >= 1f;
		}
		
		//assume that the bundle download progress can be assumed as 100%
		public float StyleItemProgress(TallenorDressStyleCategoryItemData pItemData, string pSkinName) {
			// Progress is staged: up to 0.6 for textures, plus 0.1 once all materials are loaded,
			// then 1 once the model is loaded. For 5 textures with 3 loaded it returns 0.6 * 3 / 5
			// = 0.36. With all textures and materials loaded but no model it returns 0.7.
			// Additional assets skip the material and model stages, so all textures loaded gives
			// 1.
			float progress = 00f;
			//textures
			int loadedTexturesCount = 0;
			// The texture list depends on the skin, so the same item can be ready for one skin and
			// not for another.
			List<string> textureNames = StyleItemMaterialTextureNames(pItemData.linkedModelItemInfo.materialInfos, pSkinName);
			foreach(string textureName in textureNames) {
				if(pItemData.linkedModelPackBundleData.IsTextureLoaded(textureName)) {
					loadedTexturesCount ++;
				}
			}
			// With no textures at all, the texture stage counts as fully done (0.6).
			progress += textureNames.Count > 0 ? 0.6f * loadedTexturesCount / textureNames.Count : 0.6f;
			// Material and model checks start only after every texture is loaded.
			if(loadedTexturesCount < textureNames.Count) {
				return progress;
			}
			//if the model is additional, there is no need to check materials and model
			if(!pItemData.linkedAssetItemInfo.isAdditional) {
				//materials
				foreach (TallenorDressMaterialInfo materialInfo in pItemData.linkedModelItemInfo.materialInfos) {
					// One unloaded shader stops at 0.6. Materials are looked up by shaderName.
					if(!pItemData.linkedModelPackBundleData.IsMaterialLoaded(materialInfo.shaderName)) {
						return progress;
					}
				}
				// Added only after the loop confirms every material is loaded.
				progress += 0.1f;
				//in this case, the model will be inited after the style item assigned
				if(!pItemData.linkedModelPackBundleData.IsModelLoaded(pItemData.linkedAssetItemInfo.name)) {
					return progress;
				}
			}
			// Reached when every check passed, or for additional assets once all textures are
			// loaded.
			return 1f;
		}
		
		/// <summary>
		/// Collects, for each material, its common textures plus the textures of the skin entry
		/// whose name equals pSkinName. Only the first matching skin is used. Names are not
		/// de-duplicated, so a shared texture appears once per material that lists it.
		/// </summary>
		public List<string> StyleItemMaterialTextureNames(TallenorDressMaterialInfo[] pMateralInfos, string pSkinName) {
			List<string> textureNames = new List<string>();
			foreach(TallenorDressMaterialInfo materialInfo in pMateralInfos) {
				// Materials with neither a common nor a skin property block add nothing.
				if(materialInfo.commonPropertyInfo != null) {
					textureNames.AddRange(materialInfo.commonPropertyInfo.textures);
				}
				if(materialInfo.skinPropertyInfos != null) {
					//may cause error load for not sepecified skin textures
					for(int n = 0; n < materialInfo.skinNames.Length; n ++) {
						// skinNames and skinPropertyInfos are read as parallel arrays: index n in
						// one pairs with index n in the other. If no skin matches, only common
						// textures are added.
						if(materialInfo.skinNames[n] == pSkinName) {
							textureNames.AddRange(materialInfo.skinPropertyInfos[n].textures);
							break;
						}
					}
				}
			}
			return textureNames;
		}
		
		#endregion
		
		//background ref data
		
		private Dictionary<string, TallenorAssetBundleAssetRefData<Texture2D>> mBackgroundBundleDatas;
		
		/// <summary>
		/// Built lazily from the global info's background list, keyed by item name. Backgrounds use
		/// the generic ref data, which is created without a manager reference.
		/// </summary>
		public Dictionary<string, TallenorAssetBundleAssetRefData<Texture2D>> BackgroundBundleDatas {
			get {
				if(mBackgroundBundleDatas == null) {
					TallenorDressGlobalItemInfo[] backgroundInfos = GlobalPackInfo.bgInfos;
					mBackgroundBundleDatas = new Dictionary<string, TallenorAssetBundleAssetRefData<Texture2D>>(backgroundInfos.Length);
					foreach(TallenorDressGlobalItemInfo info in backgroundInfos) {
						// The URL and version follow the same embedded/remote rule as the packs,
						// with the low-end suffix applied by BackgroundUrl.
						TallenorAssetBundleAssetRefData<Texture2D> bundleData = new TallenorAssetBundleAssetRefData<Texture2D>(BackgroundUrl(info), GlobalItemInfoVersion(info));
						mBackgroundBundleDatas.Add(info.name, bundleData);
					}
				}
				return mBackgroundBundleDatas;
			}
		}

		/// <summary>
		/// Reading BackgroundBundleDatas builds the table if needed, so the global info must be
		/// downloaded. An unknown name returns null rather than throwing.
		/// </summary>
		public TallenorAssetBundleAssetRefData<Texture2D> BackgroundbundleData(string pBackgroundName) {
			if(!BackgroundBundleDatas.ContainsKey(pBackgroundName)) {
				return null;
			}
			return BackgroundBundleDatas[pBackgroundName];
		}
		
		#endregion
		
		#region for AssetManger and init
		
		/// <summary>
		/// mStyleCategoryDatas is created only by CreatePackDataRelationships, so this and
		/// StyleCategoryData need that call to have run first. An unknown name returns null.
		/// </summary>
		public TallenorDressGlobalCatetoryInfo GetDressCategoryInfo(string pCategoryName) {
			if (mStyleCategoryDatas.ContainsKey(pCategoryName)) {
				return mStyleCategoryDatas[pCategoryName].Info;
			}
			return null;
		}
		
		#endregion
		
		#region read only
		
		/// <summary>
		/// Adds or replaces by Name, so the last entry registered under a name wins. Any single
		/// call sets the UI category bit.
		/// </summary>
		public void AddUICategoryData(TallenorUIDressCategoryData pUICategoryData) {
			if(mUICategoryDatas == null) {
				mUICategoryDatas = new Dictionary<string, TallenorUIDressCategoryData>();
			}
			// Indexer assignment rather than Add, so registering the same name twice does not
			// throw.
			mUICategoryDatas[pUICategoryData.Name] = pUICategoryData;
			mAssetDataInited |= AssetDataInitFlag.UICategoryDataInited;
		}
		
		/// <summary>
		/// The passed dictionary becomes the live table, held by reference. Later unlocks change
		/// that same object.
		/// </summary>
		public void InitConfigurationDatas(Dictionary<string, TallenorDressModelPackConfigurationData> pModelPackConfigurationDatas) {
			if(mModelPackConfigurationDatas != null) {
				// The previous table is emptied before the reference is replaced.
				mModelPackConfigurationDatas.Clear();
			}
			mModelPackConfigurationDatas = pModelPackConfigurationDatas;
			mAssetDataInited |= AssetDataInitFlag.ConfigurationDataInited;
		}
		
		public Dictionary<string, TallenorUIDressCategoryData> DressUICategoryDatas {
			get { return mUICategoryDatas; }
		}
		
		/// <summary>
		/// mUICategoryDatas exists only after AddUICategoryData has been called. An unknown name
		/// returns null.
		/// </summary>
		public TallenorUIDressCategoryData DressUICategoryData(string pUICategory) {
			if(!mUICategoryDatas.ContainsKey(pUICategory)) {
				return null;
			}
			return mUICategoryDatas[pUICategory];
		}
		
		/// <summary>
		/// Returns null for unknown categories. Needs CreatePackDataRelationships to have run.
		/// </summary>
		public TallenorDressStyleCategoryItemPackData StyleCategoryData(string pCategory) {
			if(!mStyleCategoryDatas.ContainsKey(pCategory)) {
				return null;
			}
			return mStyleCategoryDatas[pCategory];
		}
		
		public TallenorDressSkinCategoryItemPackData SkinCategoryData {
			get { return mSkinCategoryData; }
		}
		
		/// <summary>
		/// Returns a new table on each read, with one randomly chosen basic item per category,
		/// keyed by item name. Two reads can give different items. Categories with no basic items
		/// contribute nothing.
		/// </summary>
		public Dictionary<string, TallenorDressStyleCategoryItemData> DressRandomInitStyleItemDatas {
			get {
				Dictionary<string, TallenorDressStyleCategoryItemData> itemDatas = new Dictionary<string, TallenorDressStyleCategoryItemData>();
				foreach(Dictionary<string, TallenorDressStyleCategoryItemData> categoryStyleItemDatas in mBasicCategoryStyleItemDatas.Values) {
					// Skipping empty categories keeps Random.Range from being called with an empty
					// range.
					if(categoryStyleItemDatas.Count <= 0) {
						continue;
					}
					// The integer overload of Random.Range excludes the maximum, so the index lies
					// in 0..Count-1. For Count 3 and index 2, the walk below decrements twice and
					// takes the third entry in enumeration order.
					int randomIndex = Random.Range (0, categoryStyleItemDatas.Count);
					foreach(KeyValuePair<string, TallenorDressStyleCategoryItemData> categoryItemDataEntry in categoryStyleItemDatas) {
						// The index counts down once per entry until it reaches 0, which selects
						// the entry at that position.
						if(randomIndex <= 0) {
							itemDatas.Add(categoryItemDataEntry.Key, categoryItemDataEntry.Value);
							break;
						}
						else {
							randomIndex --;
						}
					}
				}
				return itemDatas;
			}
		}
		
		/// <summary>
		/// Needs at least one basic skin item. The index is drawn from 0 to Count-1 of the basic
		/// skin list.
		/// </summary>
		public TallenorDressSkinCategoryItemData DressRandomInitSkinItemData {
			get { return mBasicSkinItemDatas[Random.Range(0, mBasicSkinItemDatas.Count)]; }
		}
		
		/// <summary>
		/// A pack with no configuration entry counts as neither locked nor hidden. Needs
		/// InitConfigurationDatas to have run.
		/// </summary>
		public bool DressModelPackIsLocked(string pName) {
			return mModelPackConfigurationDatas.ContainsKey(pName) && mModelPackConfigurationDatas[pName].IsLocked;
		}
		
		public bool DressModelPackIsHidden(string pName) {
			return mModelPackConfigurationDatas.ContainsKey(pName) && mModelPackConfigurationDatas[pName].IsHidden;
		}
		
		/// <summary>
		/// For each name, clears the locked and hidden state, or adds a configuration entry if none
		/// exists. Only when something changed and pUpdateNewFlags is true, it marks the new-unlock
		/// bits of the items that use that model pack in every style pack that lists it, and saves
		/// them. A null array does nothing.
		/// </summary>
		public void UnlockDressModelPack(string[] pPackNames, bool pUpdateNewFlags = true) {
			if(pPackNames == null) {
				return;
			}
			foreach(string packName in pPackNames) {
				//to avoid download next time, unlock or ceate new one
				TallenorDressModelPackConfigurationData packConfiguration = null;
				bool flagsShouldBeUpdated = false;
				// A pack without configuration gets a new entry, and that always counts as a
				// change.
				if(!mModelPackConfigurationDatas.ContainsKey(packName)) {
					packConfiguration = new TallenorDressModelPackConfigurationData(false, false);
					mModelPackConfigurationDatas.Add(packName, packConfiguration);
					flagsShouldBeUpdated = true;
				}
				else {
					// An already unlocked, visible pack counts as no change, so its new flags are
					// not set again.
					packConfiguration = mModelPackConfigurationDatas[packName];
					if(packConfiguration.IsLocked) {
						packConfiguration.IsLocked = false;
						flagsShouldBeUpdated = true;
					}
					if(packConfiguration.IsHidden) {
						packConfiguration.IsHidden = false;
						flagsShouldBeUpdated = true;
					}
				}
				// Without a change or without the update request, the style packs are not scanned
				// for this name.
				if(!flagsShouldBeUpdated || !pUpdateNewFlags) {
					continue;
				}
				//update new unlock flag
				foreach(TallenorDressIconPackBundleRefData iconPackBundleRefData in mStylePackBundleDatas.Values) {
					// Style packs are scanned through their modelPacks list. A pack is processed
					// at most once per name, because of the break below.
					TallenorDressStylePackInfo iconPackInfo = (TallenorDressStylePackInfo)iconPackBundleRefData.IconPackInfo;
					foreach(string iconPackModelPackName in iconPackInfo.modelPacks) {
						if(iconPackModelPackName == packName) {
							DressStylePackSetItemNewUnlockFlags(iconPackInfo, packName);
							break;
						}
					}
				}
			}
		}

		#region new unlock flag handling
		/// <summary>
		/// Sets the bit of every item in the pack that uses the given model pack, then saves. The
		/// flag array holds one bit per item, eight per byte, grown when the pack has more items
		/// than before.
		/// </summary>
		private void DressStylePackSetItemNewUnlockFlags(TallenorDressStylePackInfo pStylePackInfo, string pModelPackName) {
			// Rounds up to whole bytes. For example, 10 items need (10 + 7) / 8 = 2 bytes.
			int bytesLength = (pStylePackInfo.items.Length + 7) / 8;
			// A missing array is created zeroed. A shorter one is resized, which keeps the
			// existing bits and zero-fills the new bytes.
			if(pStylePackInfo.itemNewFlags == null) {
				pStylePackInfo.itemNewFlags = new byte[bytesLength];
			}
			else if(pStylePackInfo.itemNewFlags.Length < bytesLength) {
				//if it goes here, it means that there are items added in the latest icon pack
				System.Array.Resize(ref pStylePackInfo.itemNewFlags, bytesLength);
			}
			//maybe there is more than one model pack to be unlocked? hope not, but resolve it at first
			foreach(TallenorDressStyleItemInfo item in pStylePackInfo.items) {
				if(item.modelPack == pModelPackName) {
					// The item id is the bit index. For id 10 that is byte 10 / 8 = 1, bit 10 % 8
					// = 2, mask 1 << 2 = 4.
					pStylePackInfo.itemNewFlags[item.id / 8] |= (byte)(1 << (item.id % 8));
				}
			}
			// Saved once after all bits are set, not once per item.
			DressStylePackSaveItemNewUnlockFlags(pStylePackInfo);
		}
			
		/// <summary>
		/// The flag bytes are stored as Base64 under a key built from the pack name, so packs with
		/// the same name share one saved entry.
		/// </summary>
		private void DressStylePackSaveItemNewUnlockFlags(TallenorDressStylePackInfo pStylePackInfo) {
			string bytesInBase64 = System.Convert.ToBase64String(pStylePackInfo.itemNewFlags);
			// Stored through PlayerPrefs, so the flags survive restarts.
			PlayerPrefs.SetString("new_unlock_flag_" + pStylePackInfo.name, bytesInBase64);	
		}
		
		/// <summary>
		/// Reads the Base64 string saved by the save method and decodes it into the pack's flag
		/// array. Called for each style pack at the start of CreatePackDataRelationships.
		/// </summary>
		private void DressStylePackLoadItemNewUnlockFlags(TallenorDressStylePackInfo pStylePackInfo) {
			string bytesInBase64 = PlayerPrefs.GetString("new_unlock_flag_" + pStylePackInfo.name);
			if(string.IsNullOrEmpty(bytesInBase64)) {
				pStylePackInfo.itemNewFlags = null;
			}
			pStylePackInfo.itemNewFlags = System.Convert.FromBase64String(bytesInBase64);
		}
		
		/// <summary>
		/// Returns false when there is no flag array, or when the item's byte lies past its end, so
		/// items added after the last save count as not new.
		/// </summary>
		public bool DressStylePackIsItemNewUnlocked(TallenorDressStylePackInfo pStylePackInfo, int pItemId) {
			if(pStylePackInfo.itemNewFlags == null) {
				return false;
			}
			// Bounds check on the byte index. For id 17 the array needs at least 3 bytes (17 / 8 =
			// 2).
			if(pStylePackInfo.itemNewFlags.Length <= (pItemId / 8)) {
				return false;
			}
			// Tests the item's bit. Any nonzero result after masking means the item is flagged
			// new.
			return !((pStylePackInfo.itemNewFlags[pItemId / 8] & (byte)(1 << (pItemId % 8))) == 0);
		}
		
		/// <summary>
		/// Clears one item's bit and saves. It returns early without saving when there is no array,
		/// the byte is out of range, or the bit is already clear.
		/// </summary>
		public void DressStylePackCancelNewUnlockFlag(TallenorDressStylePackInfo pStylePackInfo, int pItemId) {
			if(pStylePackInfo.itemNewFlags == null) {
				return;
			}
			int itemByteIndex = pItemId / 8;
			if(pStylePackInfo.itemNewFlags.Length <= itemByteIndex) {
				return;
			}
			// The bit mask for the item. For id 10 it is 1 << 2 = 4.
			byte flag = (byte)(1 << (pItemId % 8));
			if((pStylePackInfo.itemNewFlags[itemByteIndex] & flag) == 0) {
				return;
			}
			// XOR with 255 inverts the mask. For flag 4 that gives 251, so the AND clears only
			// that bit.
			pStylePackInfo.itemNewFlags[itemByteIndex] &= (byte)(255 ^ flag);
			DressStylePackSaveItemNewUnlockFlags(pStylePackInfo);
		}
		#endregion
		
		#region light effect config
		/// <summary>
		/// Both tables are held by reference from here on. Any previous tables are emptied before
		/// being replaced.
		/// </summary>
		public void InitLightEffectCategoryConfigurationDatas(Dictionary<string, bool> pLightEffectCategoriesByDressed, HashSet<string> pLightEffectCategoriesByPhoto) {
			if (mLightEffectCategoriesByDressed != null) {
				mLightEffectCategoriesByDressed.Clear();
			}
			mLightEffectCategoriesByDressed = pLightEffectCategoriesByDressed;
			
			if (mLightEffectCategoriesByPhoto != null) {
				mLightEffectCategoriesByPhoto.Clear();
			}
			mLightEffectCategoriesByPhoto = pLightEffectCategoriesByPhoto;
			
			mAssetDataInited |= AssetDataInitFlag.LightEffectDataInited;
		}
		
		/// <summary>
		/// A category is in the dressed table exactly when it shows an effect. The stored bool
		/// comes back through pLooped. An absent category gives false for both.
		/// </summary>
		public bool ShouldShowDressedEffect(string pCategory, out bool pLooped) {
			if (!mLightEffectCategoriesByDressed.ContainsKey(pCategory)) {
				pLooped = false;
				return false;
			}
			
			// The stored value is the loop setting, so the method returns true whether or not the
			// effect loops.
			pLooped = mLightEffectCategoriesByDressed[pCategory];
			return true;
		}
		
		/// <summary>
		/// Only membership in the photo set is checked. It needs
		/// InitLightEffectCategoryConfigurationDatas to have run.
		/// </summary>
		public bool ShouldShowPhotoDressedEffect(string pCategory) {
			return mLightEffectCategoriesByPhoto.Contains(pCategory);
		}
		#endregion

		#region animation
		/// <summary>
		/// Stores the reference as given and sets the animation bit. A later call replaces it.
		/// </summary>
		public void InitRoleAnimationConfigurationDatas(TallenorRoleIdleAnimPlayerData pAnimPlayerData) {
			mRoleAvailableIdleAnimPlayerData = pAnimPlayerData;
			mAssetDataInited |= AssetDataInitFlag.AnimationDataInited;
		}
		
		public TallenorRoleIdleAnimPlayerData RoleAvailableIdleAnimPlayerData {
			get { return mRoleAvailableIdleAnimPlayerData; }
		}
		#endregion

		#region suit config
		/// <summary>
		/// The live suit table built by CreatePackDataRelationships: suit name to (item name to
		/// item data). It is null until that method runs, and it is replaced, not cleared, on each
		/// rebuild.
		/// </summary>
		public Dictionary<string, Dictionary<string, TallenorDressIconCategoryItemData>> SuitDatas {
			get{ return mSuitDatas; }
		}
		#endregion
		#endregion
	}
}
