// Stand-in for the phone's in-app purchase service (StoreKit / Play billing). Products come from a small local
// table; a purchase or restore answers unpaid unless a test has called SetProductPaid for that product.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NativeStoreKitProduct
{
	public string productId;
	public string title;
	public string price;
	public string currencySymbol;

	public NativeStoreKitProduct(string pProductId, string pTitle, string pPrice, string pCurrencySymbol)
	{
		productId = pProductId;
		title = pTitle;
		price = pPrice;
		currencySymbol = pCurrencySymbol;
	}
}

public static class NativeStoreKit
{
	private static readonly NativeStoreKitProduct[] mProducts = new NativeStoreKitProduct[]
	{
		new NativeStoreKitProduct("spasalon.unlock_all", "Unlock All", "5.99", "$"),
		new NativeStoreKitProduct("spasalon.dresses", "Dresses", "1.99", "$"),
		new NativeStoreKitProduct("spasalon.removeads", "Remove Ads", "0.99", "$"),
		new NativeStoreKitProduct("spasalon.scenelimitation_spa", "Spa", "1.99", "$"),
		new NativeStoreKitProduct("spasalon.scenelimitation_photo", "Photo", "1.99", "$"),
		new NativeStoreKitProduct("spasalon.scenelimitation_dance", "Dance Party", "1.99", "$"),
	};

	private static readonly HashSet<string> mPaidProductIds = new HashSet<string>();

	// test hook: the store answers this product as paid (or no longer paid)
	public static void SetProductPaid(string pProductId, bool pIsPaid = true)
	{
		if (pIsPaid)
			mPaidProductIds.Add(pProductId);
		else
			mPaidProductIds.Remove(pProductId);
	}

	public static bool CanMakePayments
	{
		get { return true; }
	}

	public static void RequestProductInfos(string[] pProductIds, Action<NativeStoreKitProduct[]> pOnReceived)
	{
		List<NativeStoreKitProduct> tProducts = new List<NativeStoreKitProduct>();
		foreach (NativeStoreKitProduct tProduct in mProducts)
		{
			if (Array.IndexOf(pProductIds, tProduct.productId) >= 0)
				tProducts.Add(tProduct);
		}

		Debug.Log("NativeStoreKit.RequestProductInfos: " + tProducts.Count + " of " + pProductIds.Length);
		if (pOnReceived != null)
			pOnReceived(tProducts.ToArray());
	}

	public static void Purchase(string pProductId, Action<bool> pOnFinished)
	{
		bool tIsPaid = mPaidProductIds.Contains(pProductId);
		Debug.Log("NativeStoreKit.Purchase: " + pProductId + (tIsPaid ? " -> paid" : " -> failed"));
		if (pOnFinished != null)
			pOnFinished(tIsPaid);
	}

	public static void Restore(Action<string[]> pOnRestored)
	{
		string[] tProductIds = new string[mPaidProductIds.Count];
		mPaidProductIds.CopyTo(tProductIds);
		Debug.Log("NativeStoreKit.Restore: " + string.Join(", ", tProductIds));
		if (pOnRestored != null)
			pOnRestored(tProductIds);
	}
}
