/*
 * Lets a UI element expose a string identifier that can be read and set.
 */
namespace RenreRia.GlobalCommon
{
	public interface ITallenorUIStringIdentifier
	{
		string StringIdentifier { get; set; }
	}
}
