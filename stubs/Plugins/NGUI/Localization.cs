// Stand-in for NGUI Localization: reads the "Localization" CSV TextAsset once ("KEY,English" header, then key,value lines) and answers values
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Get reads the Localization CSV from Resources on its first call and maps each row's first column
/// to its second, turning \n escapes into line breaks. It returns the key itself when the key is
/// empty, has no entry or no asset exists.
/// </summary>
public static class Localization
{
	static Dictionary<string, string> mDictionary;

	public static string Get(string pKey)
	{
		if (string.IsNullOrEmpty(pKey))
			return pKey;
		if (mDictionary == null)
			Load();
		string tValue;
		return mDictionary.TryGetValue(pKey, out tValue) ? tValue : pKey;
	}

	static void Load()
	{
		mDictionary = new Dictionary<string, string>();
		TextAsset tAsset = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
		if (tAsset == null)
		{
			Debug.LogWarning("Localization: no Localization asset in Resources");
			return;
		}
		List<List<string>> tRows = ReadCsv(tAsset.text);
		for (int i = 1; i < tRows.Count; i++)
		{
			List<string> tRow = tRows[i];
			if (tRow.Count >= 2 && tRow[0].Length > 0)
				mDictionary[tRow[0]] = tRow[1].Replace("\\n", "\n");
		}
	}

	// CSV with quoted fields ("" is a quote; quoted fields may hold commas and line breaks)
	static List<List<string>> ReadCsv(string pText)
	{
		List<List<string>> tRows = new List<List<string>>();
		List<string> tRow = new List<string>();
		StringBuilder tField = new StringBuilder();
		bool tQuoted = false;
		for (int i = 0; i < pText.Length; i++)
		{
			char c = pText[i];
			if (tQuoted)
			{
				if (c != '"')
					tField.Append(c);
				else if (i + 1 < pText.Length && pText[i + 1] == '"')
					tField.Append(pText[++i]);
				else
					tQuoted = false;
			}
			else if (c == '"')
				tQuoted = true;
			else if (c == ',')
			{
				tRow.Add(tField.ToString());
				tField.Length = 0;
			}
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < pText.Length && pText[i + 1] == '\n')
					i++;
				tRow.Add(tField.ToString());
				tField.Length = 0;
				tRows.Add(tRow);
				tRow = new List<string>();
			}
			else
				tField.Append(c);
		}
		if (tField.Length > 0 || tRow.Count > 0)
		{
			tRow.Add(tField.ToString());
			tRows.Add(tRow);
		}
		return tRows;
	}
}
