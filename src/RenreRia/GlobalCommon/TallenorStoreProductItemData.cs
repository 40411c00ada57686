/*
 * Describes a store product and the contents it grants. Price and CurrencySymbol stay empty
 * strings until UpdatePrice sets them. IsContentsObtained asks each content in turn and stops at
 * the first that is not obtained. ObtainContents asks every content to obtain itself and passes on
 * the new-purchase flag.
 */
namespace RenreRia.GlobalCommon
{
	public abstract class TallenorStoreProductItemContentBaseData
	{
		public abstract bool IsObtained();

		public abstract void Obtain(bool pIsPurchasedNew);
	}

	// a store product: its bundle id, title (localization key), UI, the contents it gives, and the price the store reports
	public class TallenorStoreProductItemData
	{
		private TallenorStoreProductItemContentBaseData[] mContents;

		public TallenorStoreProductItemData(string pBundleId, string pTitle, string pUIPreviewTexture, TallenorUIWidgetData pUIData,
		                                    params TallenorStoreProductItemContentBaseData[] pContents)
		{
			BundleId = pBundleId;
			Title = pTitle;
			UIPreviewTexture = pUIPreviewTexture;
			UIData = pUIData;
			Price = string.Empty;
			CurrencySymbol = string.Empty;
			// The params array is kept as passed, not copied.
			mContents = pContents;
		}

		public string BundleId { get; private set; }

		public string Title { get; private set; }

		public string Price { get; private set; }

		public string CurrencySymbol { get; private set; }

		public string UIPreviewTexture { get; private set; }

		public TallenorUIWidgetData UIData { get; private set; }

		/// <summary>
		/// With no contents passed the loop never runs, and this is true.
		/// </summary>
		public bool IsContentsObtained
		{
			get
			{
				foreach (TallenorStoreProductItemContentBaseData tContent in mContents)
				{
					if (!tContent.IsObtained())
						return false;
				}
				return true;
			}
		}

		public void UpdatePrice(string pPrice, string pCurrencySymbol)
		{
			Price = pPrice;
			CurrencySymbol = pCurrencySymbol;
		}

		public void ObtainContents(bool pIsPurchasedNew)
		{
			foreach (TallenorStoreProductItemContentBaseData tContent in mContents)
				tContent.Obtain(pIsPurchasedNew);
		}
	}
}
