// Stand-in for Boomlagoon JSON: JSONObject/JSONArray/JSONValue built from System.Text.Json parsing, written back as JSON text
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public enum JSONValueType
	{
		String,
		Number,
		Object,
		Array,
		Boolean,
		Null
	}

	public class JSONValue
	{
		public JSONValueType Type { get; private set; }
		public string Str { get; private set; }
		public double Number { get; private set; }
		public JSONObject Obj { get; private set; }
		public JSONArray Array { get; private set; }
		public bool Boolean { get; private set; }

		public JSONValue(JSONValueType pType) { Type = pType; }
		public JSONValue(string pStr) { Type = JSONValueType.String; Str = pStr; }
		public JSONValue(double pNumber) { Type = JSONValueType.Number; Number = pNumber; }
		public JSONValue(JSONObject pObj) { Type = pObj == null ? JSONValueType.Null : JSONValueType.Object; Obj = pObj; }
		public JSONValue(JSONArray pArray) { Type = pArray == null ? JSONValueType.Null : JSONValueType.Array; Array = pArray; }
		public JSONValue(bool pBoolean) { Type = JSONValueType.Boolean; Boolean = pBoolean; }

		internal static JSONValue FromElement(JsonElement pElement)
		{
			switch (pElement.ValueKind)
			{
				case JsonValueKind.String: return new JSONValue(pElement.GetString());
				case JsonValueKind.Number: return new JSONValue(pElement.GetDouble());
				case JsonValueKind.True: return new JSONValue(true);
				case JsonValueKind.False: return new JSONValue(false);
				case JsonValueKind.Object: return new JSONValue(JSONObject.FromElement(pElement));
				case JsonValueKind.Array:
					JSONArray tArray = new JSONArray();
					foreach (JsonElement tItem in pElement.EnumerateArray())
						tArray.Add(FromElement(tItem));
					return new JSONValue(tArray);
				default: return new JSONValue(JSONValueType.Null);
			}
		}

		public override string ToString()
		{
			switch (Type)
			{
				case JSONValueType.String: return JsonSerializer.Serialize(Str);
				case JSONValueType.Number: return Number.ToString("R", CultureInfo.InvariantCulture);
				case JSONValueType.Object: return Obj.ToString();
				case JSONValueType.Array: return Array.ToString();
				case JSONValueType.Boolean: return Boolean ? "true" : "false";
				default: return "null";
			}
		}
	}

	public class JSONArray : IEnumerable<JSONValue>
	{
		readonly List<JSONValue> mValues = new List<JSONValue>();

		/// <summary>
		/// This indexer is read-only in this stub, unlike Boomlagoon's JSONArray indexer, which can
		/// also replace an element.
		/// </summary>
		public JSONValue this[int pIndex]
		{
			get { return mValues[pIndex]; }
		}

		public int Length
		{
			get { return mValues.Count; }
		}

		public void Add(JSONValue pValue) { mValues.Add(pValue); }

		public IEnumerator<JSONValue> GetEnumerator() { return mValues.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return mValues.GetEnumerator(); }

		public override string ToString()
		{
			StringBuilder tText = new StringBuilder("[");
			for (int i = 0; i < mValues.Count; i++)
				tText.Append(i > 0 ? "," : "").Append(mValues[i] == null ? "null" : mValues[i].ToString());
			return tText.Append(']').ToString();
		}
	}

	public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
	{
		readonly Dictionary<string, JSONValue> mValues = new Dictionary<string, JSONValue>();

		/// <summary>
		/// This indexer is read-only in this stub, unlike Boomlagoon's JSONObject indexer, which
		/// can also set a key.
		/// </summary>
		public JSONValue this[string pKey]
		{
			get { return GetValue(pKey); }
		}

		public bool ContainsKey(string pKey) { return mValues.ContainsKey(pKey); }

		public JSONValue GetValue(string pKey)
		{
			JSONValue tValue;
			return mValues.TryGetValue(pKey, out tValue) ? tValue : null;
		}

		public string GetString(string pKey)
		{
			JSONValue tValue = GetValue(pKey);
			return tValue == null ? string.Empty : tValue.Str;
		}

		public double GetNumber(string pKey)
		{
			JSONValue tValue = GetValue(pKey);
			return tValue == null ? double.NaN : tValue.Number;
		}

		public JSONObject GetObject(string pKey)
		{
			JSONValue tValue = GetValue(pKey);
			return tValue == null ? null : tValue.Obj;
		}

		public bool GetBoolean(string pKey)
		{
			JSONValue tValue = GetValue(pKey);
			return tValue != null && tValue.Boolean;
		}

		public JSONArray GetArray(string pKey)
		{
			JSONValue tValue = GetValue(pKey);
			return tValue == null ? null : tValue.Array;
		}

		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator() { return mValues.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return mValues.GetEnumerator(); }

		// null (with a logged reason) when the text is not a JSON object, as Boomlagoon answers
		public static JSONObject Parse(string pJsonString)
		{
			if (string.IsNullOrEmpty(pJsonString))
				return null;
			try
			{
				using (JsonDocument tDoc = JsonDocument.Parse(pJsonString))
				{
					if (tDoc.RootElement.ValueKind != JsonValueKind.Object)
						return null;
					return FromElement(tDoc.RootElement);
				}
			}
			catch (JsonException tError)
			{
				UnityEngine.Debug.LogError("JSONObject.Parse: " + tError.Message);
				return null;
			}
		}

		internal static JSONObject FromElement(JsonElement pElement)
		{
			JSONObject tObj = new JSONObject();
			foreach (JsonProperty tProp in pElement.EnumerateObject())
				tObj.mValues[tProp.Name] = JSONValue.FromElement(tProp.Value);
			return tObj;
		}

		public override string ToString()
		{
			StringBuilder tText = new StringBuilder("{");
			bool tFirst = true;
			foreach (KeyValuePair<string, JSONValue> tPair in mValues)
			{
				tText.Append(tFirst ? "" : ",").Append(JsonSerializer.Serialize(tPair.Key)).Append(':').Append(tPair.Value == null ? "null" : tPair.Value.ToString());
				tFirst = false;
			}
			return tText.Append('}').ToString();
		}
	}
}
