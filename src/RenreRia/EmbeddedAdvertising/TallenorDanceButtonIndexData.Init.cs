/*
 * Sets this index data from a parsed update payload, taking only AppDatas and the URL when parsing
 * succeeds.
 */
using Boomlagoon.JSON;

namespace RenreRia.EmbeddedAdvertising
{
	public partial class TallenorDanceButtonIndexData
	{
		public const string cDanceDataUrl = "danceDataUrl";
		public const string cUpdateData = "updateData";

		public string DanceDataUrl { get; private set; }

		// updateData holds the button index data in the form PhaseData reads
		public bool Init(string pDanceDataUrl, JSONObject pUpdateData)
		{
			TallenorDanceButtonIndexData tData = PhaseData(pUpdateData);
			// On failure nothing is assigned, so the earlier DanceDataUrl and AppDatas are kept.
			if (tData == null || tData.AppDatas == null)
			{
				return false;
			}

			DanceDataUrl = pDanceDataUrl;
			AppDatas = tData.AppDatas;
			return true;
		}
	}
}
