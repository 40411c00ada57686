/*
 * Loads spa prop categories and their items from an XML resource when constructed, and answers
 * lookups over them. Parsing is delegated to SpaPropModelKit. Each new instance reads and parses
 * the file again.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class SpaPropManager {
	static private string ConfigFilePath = "SpaPropConfigs";
	private List<SpaCategoryPropModel> mSpaCategoryPropModels;
	
	public SpaPropManager()
	{
		mSpaCategoryPropModels = new List<SpaCategoryPropModel>();
		LoadSpaRootPropInfoDataFromXmlFile(ConfigFilePath);
	}
	
	private void LoadSpaRootPropInfoDataFromXmlFile(string pPath)
	{
		// Resources.Load returns null for a missing asset, so a missing config throws here.
		string tConfigString = Resources.Load(pPath).ToString();
		XmlDocument tDoc = new XmlDocument();
		tDoc.LoadXml(tConfigString);
		if (null == tDoc) {
			Debug.LogError("doc is null.");
			return;
		}
		XmlElement tRootElement = null;
		tRootElement = tDoc.DocumentElement;
		XmlNode tNodeCategory = null;
		// The absolute path expects a root element named categorys.
		tNodeCategory = tRootElement.SelectSingleNode("/categorys");
		
		// Categories are appended to the list in document order.
		SpaPropModelKit.LoadSpaCategoryPropInfoDataFromXmlFile(mSpaCategoryPropModels, tNodeCategory);
	}
	
	public List<SpaCategoryPropModel> SpaCategoryPropModels()
	{
		// Returns the live list, not a copy, so changes made by callers are seen by this manager.
		return mSpaCategoryPropModels;
	}

	public int CategoryItemNum(string pCategory)
	{
		int num=0;
		// The first category with a matching name wins. An unknown name, or an empty list, returns
		// 0.
		foreach(SpaCategoryPropModel tCategory in  	mSpaCategoryPropModels)
		{
			if(tCategory.category == pCategory)
			{
				num= tCategory.mItems.Count;
				return num;
			}
		}
		return num;
	}
}
