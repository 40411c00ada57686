/*
 * Holds the dress bundle paths, relative to the asset root, as static fields rather than
 * constants, so code can reassign them at run time.
 */
namespace RenreRia.DressOrganization {
	//where the dress bundles lie under the asset root (directories end with '/')
	public static class TallenorDressAssetHelper {
		/// <summary>
		/// The info bundle lies directly under Dress/, while every pack kind has its own subfolder
		/// below it.
		/// </summary>
		public static string DressBundleInfoDirectory = "Dress/";
		public static string DressBundleInfoName = "dress_global";
		public static string DressBundleInfoExtension = ".info";
		public static string DressBundleModelExtension = ".model";
		public static string DressBundleTextureExtension = ".texture";
		public static string DressBundleStylePackDirectory = "Dress/Styles/";
		public static string DressBundleSlotPackDirectory = "Dress/Slots/";
		public static string DressBundleSkinPackDirectory = "Dress/Skins/";
		public static string DressBundleModelPackDirectory = "Dress/Models/";
		public static string DressBundleBackgroundDirectory = "Dress/Backgrounds/";
	}
}
