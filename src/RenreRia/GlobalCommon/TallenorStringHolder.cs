/*
 * An asset that stores an array of strings.
 */
using UnityEngine;


namespace RenreRia.GlobalCommon
{
	# region class - TallenorStringHolder

	public class TallenorStringHolder : ScriptableObject
	{
		public string[] content;
	}

	# endregion
}
