/*
 * The store platforms and languages, as enumerations.
 */
namespace RenreRia.GlobalCommon
{
	public enum TallenorPlatform
	{
		iOS,
		GooglePlay,
		Amazon,
	}

	public enum TallenorLanguage
	{
		ChineseSimplified,
		ChineseTraditional,
		Japanese,
		Korean,
	}
}
