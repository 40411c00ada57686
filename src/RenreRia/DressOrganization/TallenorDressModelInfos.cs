using System;
using UnityEngine;

namespace RenreRia.DressOrganization {
	//a model pack bundle: this info as main asset, its models (views with a holder), materials and textures by name
	public class TallenorDressModelPackInfo : ScriptableObject {
		public TallenorDressModelItemInfo[] items;
		public TallenorDressModelAssetInfo[] assets;
	}

	/// <summary>
	/// Serializable so arrays of it are saved inside the pack info asset that holds them
	/// </summary>
	[Serializable]
	public class TallenorDressModelItemInfo {
		public string name;
		public string assetName;
		public TallenorDressMaterialInfo[] materialInfos;
	}

	//an additional asset has no model of its own: it sets the material of its linked asset
	[Serializable]
	public class TallenorDressModelAssetInfo {
		public string name;
		public string linkedSlot;
		public bool isAdditional;
		public string linkedAsset;
		public string[] OffsetLinkAsset;
		public Vector4[] Offsets;
	}

	//shaderName names the material asset in the model pack
	[Serializable]
	public class TallenorDressMaterialInfo {
		public string shaderName;
		public string[] skinNames;
		public TallenorDressMaterialPropertyInfo commonPropertyInfo;
		public TallenorDressMaterialPropertyInfo[] skinPropertyInfos;
	}

	/// <summary>
	/// Serializable so a material info can hold a common set and one set per skin inside the pack
	/// info asset
	/// </summary>
	[Serializable]
	public class TallenorDressMaterialPropertyInfo {
		public string[] texturePropertys;
		public string[] textures;
		public int[] textureAnisoLevels;
		public string[] colorePropertys;
		public Color[] coloreValues;
		public string[] floatPropertys;
		public float[] floatValues;
	}

	/// <summary>
	/// the component a model loads as: the pack bundle loads the GameObject of that name and takes
	/// this component from it
	/// </summary>
	public class TallenorDressModelHolder : MonoBehaviour {
		public GameObject model;
		public string[] boneNames;
	}
}
