/*
 * Runtime data that ties each dress item's info to its icon pack, slot, model and UI widget,
 * grouped per style category or for all skins. AddItemData creates items keyed by name. Style
 * items record whether they are dressed, and build their suit list once, from
 * TallenorDressAssetManager.SharedManager.SuitDatas, the first time LinkedSuitsDressed runs with
 * suits present. Skin items record which dressed style items use them. A suit checks its style
 * items to tell whether all of its models are worn.
 */
using System.Collections.Generic;

namespace RenreRia.DressOrganization {
	//the items of one category (or of all skins), keyed by item name
	public class TallenorDressCategoryItemPackData {
		/// <summary>
		/// The key is the item info's name. Assigning through the indexer means a second item with
		/// the same name replaces the first instead of throwing.
		/// </summary>
		private Dictionary<string, TallenorDressIconCategoryItemData> mItemDatas = new Dictionary<string, TallenorDressIconCategoryItemData>();

		public Dictionary<string, TallenorDressIconCategoryItemData> ItemDatas {
			get { return mItemDatas; }
		}

		public TallenorDressSlotItemInfo LinkedSlotItemInfo { get; set; }

		/// <summary>
		/// The new item comes back with only its info and icon pack set. The slot, model and widget
		/// links stay null until the caller fills them.
		/// </summary>
		public T AddItemData<T>(TallenorDressIconItemInfo pItemInfo, TallenorDressIconPackBundleRefData pIconPackBundleData) where T : TallenorDressIconCategoryItemData, new() {
			T tItemData = new T();
			tItemData.itemInfo = pItemInfo;
			tItemData.linkedIconPackBundleData = pIconPackBundleData;
			mItemDatas[pItemInfo.name] = tItemData;
			return tItemData;
		}
	}

	public class TallenorDressStyleCategoryItemPackData : TallenorDressCategoryItemPackData {
		/// <summary>
		/// The category entry from the global info that this style pack data belongs to.
		/// </summary>
		private TallenorDressGlobalCatetoryInfo mInfo;

		public TallenorDressStyleCategoryItemPackData(TallenorDressGlobalCatetoryInfo pInfo) {
			mInfo = pInfo;
		}

		public TallenorDressGlobalCatetoryInfo Info {
			get { return mInfo; }
		}
	}

	public class TallenorDressSkinCategoryItemPackData : TallenorDressCategoryItemPackData {
	}

	public class TallenorDressIconCategoryItemData {
		public TallenorDressIconItemInfo itemInfo;
		public TallenorDressIconPackBundleRefData linkedIconPackBundleData;
		public TallenorDressSlotItemInfo linkedSlotItemInfo;
		public ITallenorUIDressIconWidget linkedUiIconItem;
	}

	public class TallenorDressStyleCategoryItemData : TallenorDressIconCategoryItemData {
		public TallenorDressModelItemInfo linkedModelItemInfo;
		public TallenorDressModelAssetInfo linkedAssetItemInfo;
		public TallenorDressModelPackBundleRefData linkedModelPackBundleData;
		public List<TallenorDressSuitData> linkedSuitDatas;

		/// <summary>
		/// Written only by LinkedSuitsDressed and read by TallenorDressSuitData through IsDressed.
		/// </summary>
		private bool mIsDressed;

		public TallenorDressStyleItemInfo StyleItemInfo {
			// The cast throws InvalidCastException if itemInfo holds a plain icon info or a skin
			// info.
			get { return (TallenorDressStyleItemInfo)itemInfo; }
		}

		internal bool IsDressed {
			get { return mIsDressed; }
		}

		//whether a material of the model has a variant for the skin
		public bool ContainSkin(string pSkinName) {
			// Expects linkedModelItemInfo and its materialInfos to be set. A material without
			// skinNames is skipped, not treated as a match.
			foreach (TallenorDressMaterialInfo tMaterialInfo in linkedModelItemInfo.materialInfos) {
				if (tMaterialInfo.skinNames != null && System.Array.IndexOf(tMaterialInfo.skinNames, pSkinName) >= 0) {
					return true;
				}
			}
			return false;
		}

		public void LinkedSuitsDressed(bool pIsDressed) {
			mIsDressed = pIsDressed;
			// The flag is stored before the early return, so it updates on every call. The suit
			// list is built only once, on the first call where inSuits is non-empty, and later
			// calls keep it.
			if (linkedSuitDatas != null || StyleItemInfo.inSuits == null || StyleItemInfo.inSuits.Length <= 0) {
				return;
			}
			//the suits are known once the asset manager linked all packs
			Dictionary<string, Dictionary<string, TallenorDressIconCategoryItemData>> tSuitDatas = TallenorDressAssetManager.SharedManager.SuitDatas;
			linkedSuitDatas = new List<TallenorDressSuitData>();
			foreach (string tSuitName in StyleItemInfo.inSuits) {
				// Suit names missing from SuitDatas are skipped, so the list can be shorter than
				// inSuits or even empty; it still counts as built.
				if (tSuitDatas.ContainsKey(tSuitName)) {
					linkedSuitDatas.Add(new TallenorDressSuitData(tSuitDatas[tSuitName]));
				}
			}
		}
	}

	public class TallenorDressSkinCategoryItemData : TallenorDressIconCategoryItemData {
		//the dressed style items that show a variant of this skin, by their dress key
		private Dictionary<string, TallenorDressStyleCategoryItemData> mUsingStyleItemDatas = new Dictionary<string, TallenorDressStyleCategoryItemData>();

		public TallenorDressSkinItemInfo SkinItemInfo {
			get { return (TallenorDressSkinItemInfo)itemInfo; }
		}

		public void UseByStyleItem(string pKey, TallenorDressStyleCategoryItemData pItemData) {
			// Kept only when the style item's model has a material variant for this skin. Calling
			// again with the same key overwrites the entry.
			if (pItemData.ContainSkin(SkinItemInfo.name)) {
				mUsingStyleItemDatas[pKey] = pItemData;
			}
		}

		public void UnuseByStyleItem(string pKey) {
			// Removing a key that is not present does nothing.
			mUsingStyleItemDatas.Remove(pKey);
		}
	}

	//a suit is complete when every model of its items is worn by one of its items
	public class TallenorDressSuitData {
		/// <summary>
		/// Keeps the given dictionary itself, so items added to it later are counted too. Every
		/// value must be a TallenorDressStyleCategoryItemData, or the casts below throw.
		/// </summary>
		private Dictionary<string, TallenorDressIconCategoryItemData> mItemDatas;

		public TallenorDressSuitData(Dictionary<string, TallenorDressIconCategoryItemData> pItemDatas) {
			mItemDatas = pItemDatas;
		}

		public bool AllItemIsDressed {
			get {
				// The check compares models, not items. With A and B on model M and C on model N,
				// dressing A and C completes the suit even though B is not dressed. An empty suit
				// counts as complete.
				HashSet<TallenorDressModelItemInfo> tDressedModels = new HashSet<TallenorDressModelItemInfo>();
				foreach (TallenorDressIconCategoryItemData tItemData in mItemDatas.Values) {
					TallenorDressStyleCategoryItemData tStyleItemData = (TallenorDressStyleCategoryItemData)tItemData;
					if (tStyleItemData.IsDressed) {
						tDressedModels.Add(tStyleItemData.linkedModelItemInfo);
					}
				}
				foreach (TallenorDressIconCategoryItemData tItemData in mItemDatas.Values) {
					if (!tDressedModels.Contains(((TallenorDressStyleCategoryItemData)tItemData).linkedModelItemInfo)) {
						return false;
					}
				}
				return true;
			}
		}
	}
}
