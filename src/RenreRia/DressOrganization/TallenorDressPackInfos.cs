/*
 * The serialized dress pack data. The global info holds base URLs, per-pack entries and the
 * category settings. Style and skin items share the icon item info, and their pack assets list
 * them. TallenorDressModelPackConfigurationData is a plain runtime pair of lock and hide flags,
 * not an asset.
 */
using System;
using UnityEngine;

namespace RenreRia.DressOrganization {
	//the global info bundle: where every pack lies and the style categories
	public class TallenorDressGlobalInfo : ScriptableObject {
		public string bgBaseUrl;
		public string modelPackBaseUrl;
		public string skinPackBaseUrl;
		public string slotPackBaseUrl;
		public string stylePackBaseUrl;
		public TallenorDressGlobalItemInfo[] bgInfos;
		public TallenorDressGlobalItemInfo[] modelPackInfos;
		public TallenorDressGlobalItemInfo[] skinPackInfos;
		public TallenorDressGlobalItemInfo[] slotPackInfos;
		public TallenorDressGlobalItemInfo[] stylePackInfos;
		public TallenorDressGlobalCatetoryInfo[] categoryInfos;
	}

	[Serializable]
	public class TallenorDressGlobalItemInfo {
		public string id;
		public string name;
		public string path;
		public int version;
		public bool embedded;
	}

	[Serializable]
	public class TallenorDressGlobalCatetoryInfo {
		public string name;
		public string linkedSlot;
		public int weight;
		public string[] specAnims;
		public float optionalProbability;
		public Vector3 focusPos;
		public float focusScale;
		public float focusAngle;
	}

	//what style and skin items share: an icon in a ui atlas of their pack
	[Serializable]
	public class TallenorDressIconItemInfo {
		/// <summary>
		/// The key under which TallenorDressCategoryItemPackData stores the item's runtime data.
		/// </summary>
		public string name;
		public string icon;
		public string iconInUiAtlas;
		public bool isBasic;
	}

	/// <summary>
	/// Style items add their category, their model pack and model item, and the suits they belong
	/// to. TallenorDressStyleCategoryItemData looks up inSuits in the asset manager's suit data.
	/// </summary>
	[Serializable]
	public class TallenorDressStyleItemInfo : TallenorDressIconItemInfo {
		public int id;
		public string category;
		public string modelPack;
		public string modelItem;
		public string[] inSuits;
		public string[] specAnims;
	}

	/// <summary>
	/// Skin items add nothing to the shared icon info. Their name is matched against material
	/// skinNames when a style item is checked for the skin.
	/// </summary>
	[Serializable]
	public class TallenorDressSkinItemInfo : TallenorDressIconItemInfo {
	}

	//the pack's name is the asset's name
	public class TallenorDressStylePackInfo : ScriptableObject {
		public TallenorDressStyleItemInfo[] items;
		public string[] modelPacks;
		public string[] prioBgs;
		public byte[] itemNewFlags;
	}

	public class TallenorDressSkinPackInfo : ScriptableObject {
		public TallenorDressSkinItemInfo[] items;
	}

	public class TallenorDressModelPackConfigurationData {
		/// <summary>
		/// Both flags remain changeable after construction through their public setters.
		/// </summary>
		public TallenorDressModelPackConfigurationData(bool pIsLocked, bool pIsHidden) {
			IsLocked = pIsLocked;
			IsHidden = pIsHidden;
		}

		public bool IsLocked { get; set; }

		public bool IsHidden { get; set; }
	}
}
