/*
 * Turns a JSON object into button layout data: a show time plus lists of one-button and two-button
 * click positions, each element parsed by its own class. All three classes are built only through
 * their static PhaseData, which logs a warning and returns null for a null object. The private
 * constructors and setters keep the values fixed after parsing, and numeric fields come from the
 * shared helper narrowed to float.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace RenreRia.EmbeddedAdvertising
{
	public class TallenorDanceButtonData
	{
		/// <summary>
		/// JSON keys read by PhaseData; either click list may be absent.
		/// </summary>
		private const string mShowTimeKey			= "showtime";
		private const string mOneButtonClickKey		= "oneButtonClick";
		private const string mTwoButtonClickKey		= "twoButtonClick";

		public List<TallenorDanceOneButtonClickData> oneButtonClickDatas
		{
			get; private set;
		}

		public List<TallenorDanceTwoButtonClickData> twoButtonClickDatas
		{
			get; private set;
		}

		public float ShowTime
		{
			get; private set;
		}

		private TallenorDanceButtonData(){}

		public static TallenorDanceButtonData PhaseData(JSONObject pJo)
		{
			if (pJo == null)
			{
				Debug.LogWarning("TallenorDanceButtonType->PhaseData: json object is NULL !");
				return null;
			}

			var data = new TallenorDanceButtonData ();

			data.ShowTime = (float)TallenorAdHelper.PhaseNumberFromJSONObject(pJo, mShowTimeKey);

			var oneButtonClicksJoArray = TallenorAdHelper.PhaseArrayFromJSONObject (pJo, mOneButtonClickKey);
			// When the helper returns no array, the list property stays null rather than empty.
			if (oneButtonClicksJoArray != null)
			{
				// Capacity is the array length, but elements that are null, not objects, or fail
				// to parse are skipped, so the list can be shorter.
				data.oneButtonClickDatas = new List<TallenorDanceOneButtonClickData>(oneButtonClicksJoArray.Length);
				foreach (var value in oneButtonClicksJoArray)
				{
					if (value == null || value.Type != JSONValueType.Object)
					{
						continue;
					}
					var oneButtonClickData = TallenorDanceOneButtonClickData.PhaseData(value.Obj);
					if (oneButtonClickData != null)
					{
						data.oneButtonClickDatas.Add(oneButtonClickData);
					}
				}
			}

			var twoButtonClicksJoArray = TallenorAdHelper.PhaseArrayFromJSONObject (pJo, mTwoButtonClickKey);
			if (twoButtonClicksJoArray != null)
			{
				// Same filtering as the one-button list above.
				data.twoButtonClickDatas = new List<TallenorDanceTwoButtonClickData>(twoButtonClicksJoArray.Length);
				foreach (var value in twoButtonClicksJoArray)
				{
					if (value == null || value.Type != JSONValueType.Object)
					{
						continue;
					}
					var twoButtonClickData = TallenorDanceTwoButtonClickData.PhaseData(value.Obj);
					if (twoButtonClickData != null)
					{
						data.twoButtonClickDatas.Add(twoButtonClickData);
					}
				}
			}

			return data;
		}
	}

	public class TallenorDanceOneButtonClickData
	{
		private const string mButtonPosXKey			= "buttonPosX";
		private const string mButtonPosYKey			= "buttonPosY";

		public float ButtonPosX
		{
			get; private set;
		}
		public float ButtonPosY
		{
			get; private set;
		}

		private TallenorDanceOneButtonClickData(){}

		/// <summary>
		/// Each coordinate is whatever PhaseNumberFromJSONObject returns for its key, cast to
		/// float.
		/// </summary>
		public static TallenorDanceOneButtonClickData PhaseData(JSONObject pJo)
		{
			if (pJo == null)
			{
				Debug.LogWarning("TallenorDanceOneButtonClickData->PhaseData: json object is NULL !");
				return null;
			}

			var data = new TallenorDanceOneButtonClickData ();
			data.ButtonPosX = (float)TallenorAdHelper.PhaseNumberFromJSONObject (pJo, mButtonPosXKey);
			data.ButtonPosY = (float)TallenorAdHelper.PhaseNumberFromJSONObject (pJo, mButtonPosYKey);
			return data;
		}
	}

	public class TallenorDanceTwoButtonClickData
	{
		/// <summary>
		/// Keys for the first and second button positions, read as X and Y pairs.
		/// </summary>
		private const string mButton1PosXKey		= "button1PosX";
		private const string mButton1PosYKey		= "button1PosY";
		private const string mButton2PosXKey		= "button2PosX";
		private const string mButton2PosYKey		= "button2PosY";

		public float Button1PosX
		{
			get; private set;
		}
		public float Button1PosY
		{
			get; private set;
		}
		public float Button2PosX
		{
			get; private set;
		}
		public float Button2PosY
		{
			get; private set;
		}

		private TallenorDanceTwoButtonClickData(){}

		/// <summary>
		/// Returns an object for any non-null input; the four coordinates are read independently,
		/// with no check that both buttons are present.
		/// </summary>
		public static TallenorDanceTwoButtonClickData PhaseData(JSONObject pJo)
		{
			if (pJo == null)
			{
				Debug.LogWarning("TallenorDanceTwoButtonClickData->PhaseData: json object is NULL !");
				return null;
			}

			var data = new TallenorDanceTwoButtonClickData ();
			data.Button1PosX = (float)TallenorAdHelper.PhaseNumberFromJSONObject (pJo, mButton1PosXKey);
			data.Button1PosY = (float)TallenorAdHelper.PhaseNumberFromJSONObject (pJo, mButton1PosYKey);
			data.Button2PosX = (float)TallenorAdHelper.PhaseNumberFromJSONObject (pJo, mButton2PosXKey);
			data.Button2PosY = (float)TallenorAdHelper.PhaseNumberFromJSONObject (pJo, mButton2PosYKey);
			return data;
		}
	}
}
