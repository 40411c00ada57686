/*
 * A store product button whose labels follow its product data. Assigning StoreProductData
 * refreshes the localized title and the currency-plus-price text at once.
 */
using UnityEngine;

using RenreRia.GlobalCommon;

public class GameUIStoreProductSpriteButton : TallenorUISpriteButton
{
	public GameStoreProductId storeProductId;
	public UILabel titleLabel;
	public UILabel priceLabel;

	private TallenorStoreProductItemData mStoreProductData;

	public TallenorStoreProductItemData StoreProductData
	{
		get
		{
			return mStoreProductData;
		}
		set
		{
			mStoreProductData = value;
			UpdatePriceLabel();
		}
	}

	// the price is hidden once the contents are obtained
	public void UpdatePriceLabel()
	{
		// Null data leaves the labels as they are. Either label may be unassigned and is then
		// skipped.
		if (mStoreProductData == null)
		{
			return;
		}

		if (titleLabel != null)
		{
			titleLabel.text = Localization.Get(mStoreProductData.Title);
		}

		if (priceLabel != null)
		{
			priceLabel.text = mStoreProductData.CurrencySymbol + mStoreProductData.Price;
			priceLabel.gameObject.SetActive(!mStoreProductData.IsContentsObtained);
		}
	}
}
