/*
 * Category of spa props read from XML, with layer and mask settings. Items exposes the same list
 * as the public mItems field.
 */
using System.Collections.Generic;

public class SpaCategoryPropModel {
	public string category;
	public int    layer;
	public int    texLayer;
	public string startMaskPath;
	public string endMaskPath;
	public List<SpaItemPropModel> mItems;
	
	public SpaCategoryPropModel() {
		mItems = new List<SpaItemPropModel>();
	}

	public List<SpaItemPropModel> Items {
		get {
			return mItems;
		}
	}
}
