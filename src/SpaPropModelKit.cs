/*
 * Static helpers that read typed values from XML attributes, falling back to a default when an
 * attribute is missing: empty string, 0, false, none, None, zero vector or CanvasArea. The two
 * loaders at the end use them to turn category elements and their item elements into
 * SpaCategoryPropModel and SpaItemPropModel objects. Each item gets a back reference to its
 * category. A present but malformed numeric value still throws, so only absence is forgiven. Enum
 * and bool text is matched exactly, except fill mode, which is lowercased first.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public static class SpaPropModelKit {

	public static string StringNodeValue(XmlNode pNode, string pAttribute) {
		return pNode.Attributes[pAttribute] == null ? string.Empty : pNode.Attributes[pAttribute].Value;
	}

	/// <summary>
	/// Convert.ToInt32 throws FormatException on non-numeric text such as "1.5".
	/// </summary>
	public static int IntNodeValue(XmlNode pNode, string pAttribute) {
		return pNode.Attributes[pAttribute] == null ? 0 : Convert.ToInt32(pNode.Attributes[pAttribute].Value);
	}

	/// <summary>
	/// Convert.ToSingle parses with the current culture, so the decimal separator depends on the
	/// device.
	/// </summary>
	public static float FloatNodeValue(XmlNode pNode, string pAttribute) {
		return pNode.Attributes[pAttribute] == null ? 0f : Convert.ToSingle(pNode.Attributes[pAttribute].Value);
	}

	public static bool BoolNodeValue(XmlNode pNode, string pAttribute) {
		if (pNode.Attributes[pAttribute] == null) {
			return false;
		}
		// The match is case-sensitive: "True" or "1" returns false.
		if (pNode.Attributes[pAttribute].Value == "true") {
			return true;
		}
		else {
			return false;
		}
	}

	/// <summary>
	/// Only the exact strings "add", "update" and "delete" are recognized; any other value or a
	/// missing attribute gives none.
	/// </summary>
	public static OperateMode OperateModeNodeValue(XmlNode pNode, string pAttribute) {
		if (pNode.Attributes[pAttribute] == null) {
			return OperateMode.none;
		}
		if (pNode.Attributes[pAttribute].Value == "add") {
			return OperateMode.add;
		}
		else if (pNode.Attributes[pAttribute].Value == "update") {
			return OperateMode.update;
		}
		else if (pNode.Attributes[pAttribute].Value == "delete") {
			return OperateMode.delete;
		}
		else {
			return OperateMode.none;
		}
	}
	
	/// <summary>
	/// "UI" maps to Ui and "Prop" to Prop, case-sensitive; anything else gives None.
	/// </summary>
	public static AtlasType AtlasTypeNodeValue(XmlNode pNode, string pAttribute) {
		if (pNode.Attributes[pAttribute] == null) {
			return AtlasType.None;
		}
		if (pNode.Attributes[pAttribute].Value == "UI") {
			return AtlasType.Ui;
		}
		else if (pNode.Attributes[pAttribute].Value == "Prop") {
			return AtlasType.Prop;
		}
		else {
			return AtlasType.None;
		}
	}
	
	/// <summary>
	/// Parses comma-separated x,y,z: "1,2.5,3" gives (1, 2.5, 3).
	/// </summary>
	public static Vector3  Vector3NodeValue(XmlNode pNode, string pAttribute) {
		Vector3 tVector3 = Vector3.zero;
		if (pNode.Attributes[pAttribute] == null) {
			return tVector3;
		}
		string tString = pNode.Attributes[pAttribute].Value;
		
		if (tString != null) {
			// RemoveEmptyEntries makes "1,,2,3" read as (1,2,3). Fewer than three parts throws
			// IndexOutOfRangeException, and parts beyond the third are ignored.
			string[] tSplits = tString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			tVector3.x = float.Parse(tSplits[0]);
			tVector3.y = float.Parse(tSplits[1]);
			tVector3.z = float.Parse(tSplits[2]);
			return tVector3;
		}else {
			return tVector3;
		}
	}

	public static TallenorMakeupPattern.FillMode FillModeNodeValue (XmlNode pNode, string pAttribute)
	{
		if (pNode.Attributes[pAttribute] == null) {
			return TallenorMakeupPattern.FillMode.CanvasArea;
		}
		// Lowercasing makes the match case-insensitive, so "BrushArea" gives BrushArea.
		string tString = pNode.Attributes[pAttribute].Value.ToLower();

		if (tString != null) {
			switch (tString) {
				case "canvasarea":
					return TallenorMakeupPattern.FillMode.CanvasArea;
				case "brusharea" : 
					return TallenorMakeupPattern.FillMode.BrushArea;
			}
		}

		// Unknown text falls back to CanvasArea, the same value as a missing attribute.
		return TallenorMakeupPattern.FillMode.CanvasArea;
	}

	public static void LoadSpaItemPropInfoDataFromXmlFile(SpaCategoryPropModel pSCPM, XmlNode pNode) {
		// Reads only direct item children of the category element.
		XmlNodeList tList = pNode.SelectNodes("item");
		foreach (XmlNode tItem in tList)
		{
			SpaItemPropModel tSIPM = new SpaItemPropModel();
			tSIPM.name                    = StringNodeValue(tItem,"name");
			// XML attribute names differ from field names here, for example "path" feeds propPath
			// and "tex_layer" feeds texLayer.
			tSIPM.propPath                = StringNodeValue(tItem, "path");
			tSIPM.operateMode             = OperateModeNodeValue(tItem,"operateMode");
			tSIPM.brushSize               = FloatNodeValue(tItem,"brushSize");
			tSIPM.brushMask               = StringNodeValue(tItem, "brushMaskPath");
			// The attribute is read as "panitMaskPath"; the XML must use that exact spelling to
			// set paintMask.
			tSIPM.paintMask               = StringNodeValue (tItem, "panitMaskPath");
			tSIPM.eraseMode               = BoolNodeValue (tItem, "IsEraseMode");
			tSIPM.eraseLayer              = IntNodeValue (tItem,"eraseLayer");
			tSIPM.atlasUI                 = AtlasTypeNodeValue(tItem,"atlasUI");
			tSIPM.atlasProp               = AtlasTypeNodeValue(tItem,"atlasProp");
			tSIPM.textureUI               = StringNodeValue(tItem,"UITexture");
			tSIPM.textureProp             = StringNodeValue(tItem,"PropTexture");
			tSIPM.texturePos              = Vector3NodeValue(tItem,"texturePos");
			tSIPM.resPointPos             = Vector3NodeValue(tItem,"ResPointPos");
			tSIPM.voice                   = StringNodeValue(tItem,"voice");
			tSIPM.layer                   = IntNodeValue(tItem,"layer");
			tSIPM.texLayer                = IntNodeValue(tItem,"tex_layer");
			tSIPM.mFillMode               = FillModeNodeValue (tItem, "fillMode");
            
            // The back reference lets an item reach its category settings.
            tSIPM.mSpaCategoryPropModel   = pSCPM;
			pSCPM.mItems.Add(tSIPM);
		}
	}
	
	public static void LoadSpaCategoryPropInfoDataFromXmlFile(List<SpaCategoryPropModel> pListSCPM,XmlNode pNode) {
		XmlNodeList tListCategorys = null;
		// Reads only direct category children of the given node; each category's items are loaded
		// before the category is added to the list.
		tListCategorys = pNode.SelectNodes("category");
		foreach (XmlNode tCategory in tListCategorys)
		{
			SpaCategoryPropModel tSCPM = new SpaCategoryPropModel();
			tSCPM.category                = StringNodeValue(tCategory,"name");
			tSCPM.layer                   = IntNodeValue(tCategory,"layer");
			tSCPM.texLayer                = IntNodeValue(tCategory,"tex_layer");
			tSCPM.startMaskPath           = StringNodeValue(tCategory,"startMaskPath");
			tSCPM.endMaskPath             = StringNodeValue(tCategory,"endMaskPath");
			LoadSpaItemPropInfoDataFromXmlFile(tSCPM, tCategory);
			pListSCPM.Add(tSCPM);
		}
	}
}
