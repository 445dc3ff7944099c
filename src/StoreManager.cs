/*
 * Builds the list of in-app products, fills in store prices and grants purchased hints or replays.
 * A dictionary of pack counts arrives once and produces up to eight consumable products whose ids
 * are the bundle id plus a pack suffix; the list is then posted for loading. When prices arrive
 * they are copied onto matching products and the same list is posted to the stores UI. Purchases
 * are looked up in that list, so the pack event must come before prices or purchases, or nothing
 * matches. Purchase failures show a popup unless the user cancelled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class StoreManager : MonoBehaviour
{
	/// <summary>
	/// Created in Awake and filled once. The same list instance is posted on both LoadProducts and
	/// UpdateStoresWithIAP, so holders of it see later price updates.
	/// </summary>
	private List<IAPProduct> mIAPProducts;

	/// <summary>
	/// Set on the first pack load; every later load is ignored, even if it carries different
	/// counts.
	/// </summary>
	private bool mLoadedIAP = false;



	void Awake()
	{
		MessageKit<Dictionary<string,string>>.addObserver(Events.IAPEvent.ProductsLoaded,OnIAPProductsLoaded);
		MessageKit<Dictionary<string,int>>.addObserver(Events.IAPEvent.LoadIAPPacksFromParse,OnLoadIAPPacksFromParse);
		MessageKit<string,string>.addObserver(Events.IAPEvent.ItemPurchased,OnItemPurchased);
		MessageKit<PurchaseFailureReason>.addObserver(Events.IAPEvent.PurchaseError,OnPurchaseFailed);


		//have products
		mIAPProducts = new List<IAPProduct>();

	}

	void OnDestroy()
	{
		MessageKit<Dictionary<string,string>>.removeObserver(Events.IAPEvent.ProductsLoaded,OnIAPProductsLoaded);
		MessageKit<Dictionary<string,int>>.removeObserver(Events.IAPEvent.LoadIAPPacksFromParse,OnLoadIAPPacksFromParse);
		MessageKit<string,string>.removeObserver(Events.IAPEvent.ItemPurchased,OnItemPurchased);
		MessageKit<PurchaseFailureReason>.removeObserver(Events.IAPEvent.PurchaseError,OnPurchaseFailed);
	}

	void OnLoadIAPPacksFromParse(Dictionary<string,int> hintPackNumbers)
	{
		if(mLoadedIAP)
			return;
		mLoadedIAP = true;
		string bundleID = Application.bundleIdentifier;
		// Each of the eight keys is optional and an absent key means that pack is not offered. The
		// value is the amount granted, and products are added as hint packs 1 to 4, then replay
		// packs 1 to 4.
		if(hintPackNumbers.ContainsKey("IAPHintPack1")){
			IAPProduct product1 = new IAPProduct();
			product1.productId = bundleID+".pack1";
			product1.productType = ProductType.Consumable;
			product1.itemAmount = hintPackNumbers["IAPHintPack1"];
			product1.iapType = IAPType.Hints;
			mIAPProducts.Add(product1);
		}
		if(hintPackNumbers.ContainsKey("IAPHintPack2")){
			IAPProduct product2 = new IAPProduct();
			product2.productId = bundleID+".pack2";
			product2.productType = ProductType.Consumable;
			product2.itemAmount = hintPackNumbers["IAPHintPack2"];
			product2.iapType = IAPType.Hints;
			mIAPProducts.Add(product2);
		}

		if(hintPackNumbers.ContainsKey("IAPHintPack3")){
			IAPProduct product3 = new IAPProduct();
			product3.productId = bundleID+".pack3";
			product3.productType = ProductType.Consumable;
			product3.itemAmount = hintPackNumbers["IAPHintPack3"];
			product3.iapType = IAPType.Hints;
			mIAPProducts.Add(product3);
		}
		if(hintPackNumbers.ContainsKey("IAPHintPack4")){
			IAPProduct product4 = new IAPProduct();
			product4.productId = bundleID+".pack4";
			product4.productType = ProductType.Consumable;
			product4.itemAmount = hintPackNumbers["IAPHintPack4"];
			product4.iapType = IAPType.Hints;
			mIAPProducts.Add(product4);
		}
		if(hintPackNumbers.ContainsKey("IAPReplayPack1")){
			IAPProduct replayPack1 = new IAPProduct();
			replayPack1.productId = bundleID+".replaypack1";
			replayPack1.productType = ProductType.Consumable;
			replayPack1.itemAmount = hintPackNumbers["IAPReplayPack1"];
			replayPack1.iapType = IAPType.Replays;
			mIAPProducts.Add(replayPack1);
		}
		if(hintPackNumbers.ContainsKey("IAPReplayPack2")){
			IAPProduct replayPack2 = new IAPProduct();
			replayPack2.productId = bundleID+".replaypack2";
			replayPack2.productType = ProductType.Consumable;
			replayPack2.itemAmount = hintPackNumbers["IAPReplayPack2"];
			replayPack2.iapType = IAPType.Replays;
			mIAPProducts.Add(replayPack2);
		}
		if(hintPackNumbers.ContainsKey("IAPReplayPack3")){
			IAPProduct replayPack3 = new IAPProduct();
			replayPack3.productId = bundleID+".replaypack3";
			replayPack3.productType = ProductType.Consumable;
			replayPack3.itemAmount = hintPackNumbers["IAPReplayPack3"];
			replayPack3.iapType = IAPType.Replays;
			mIAPProducts.Add(replayPack3);
		}
		if(hintPackNumbers.ContainsKey("IAPReplayPack4")){
			IAPProduct replayPack4 = new IAPProduct();
			replayPack4.productId = bundleID+".replaypack4";
			replayPack4.productType = ProductType.Consumable;
			replayPack4.itemAmount = hintPackNumbers["IAPReplayPack4"];
			replayPack4.iapType = IAPType.Replays;
			mIAPProducts.Add(replayPack4);
		}
		// Posted even if no key matched and the list is empty.
		MessageKit<List<IAPProduct>>.post(Events.IAPEvent.LoadProducts,mIAPProducts);

	}

	void OnIAPProductsLoaded(Dictionary<string,string> productPrices)
	{
		for(int i = 0;i<mIAPProducts.Count;i++)
		{
			// A pair matches when CompareTo returns 0. Products with no matching entry keep
			// whatever localizedPrice they had, while matched ones get itemPrice 0, which is the
			// value later passed to LogIAP.
			foreach (KeyValuePair<string, string> pair in productPrices) 
			{
				if(mIAPProducts[i].productId.CompareTo(pair.Key) == 0)
				{
					mIAPProducts[i].localizedPrice = pair.Value;
					mIAPProducts[i].itemPrice = 0;
					break;
				}
			}
		}
        MessageKit<List<IAPProduct>>.post(Events.UIEvents.UpdateStoresWithIAP, mIAPProducts);
	}

	// Update is called once per frame
	void Update()
	{
	
	}


	/// <summary>
	/// The product id is matched with CompareTo against the built list.
	/// </summary>
	void OnItemPurchased(string receiptID,string productId)
	{

		// An id not in the list grants nothing. SetPurchasedItem still runs below either way.
		IAPProduct purchasedProduct = null;
		for(int i = 0;i<mIAPProducts.Count;i++)
		{
			if(mIAPProducts[i].productId.CompareTo(productId) == 0)
			{
				purchasedProduct = mIAPProducts[i];
				break;
			}
		}
		if(purchasedProduct!= null)
		{
			// Each branch grants the pack's itemAmount, logs a generic event and an IAP record,
			// then posts the refresh event for the matching UI counter.
			switch(purchasedProduct.iapType)
			{
			case IAPType.Hints:
				Player.instance.GiveHints(purchasedProduct.itemAmount);
				AnalyticsHandler.instance.LogEvent("IAP","Buy Hints","Number of Hints",purchasedProduct.itemAmount);
				// The product id fills both the id and name arguments, and the product type is
				// passed as its enum name.
				AnalyticsHandler.instance.LogIAP(receiptID,purchasedProduct.productId,purchasedProduct.productId,purchasedProduct.productType.ToString(),purchasedProduct.itemPrice, purchasedProduct.itemAmount);
				MessageKit.post(Events.UIEvents.RefreshHintAmount);
				break;
			case IAPType.Replays:
				Player.instance.AddReplays(purchasedProduct.itemAmount);
				AnalyticsHandler.instance.LogEvent("IAP","Buy Replays","Number of Replays",purchasedProduct.itemAmount);
				AnalyticsHandler.instance.LogIAP(receiptID,purchasedProduct.productId,purchasedProduct.productId,purchasedProduct.productType.ToString(),purchasedProduct.itemPrice, purchasedProduct.itemAmount);

				MessageKit.post(Events.UIEvents.RefreshReplayAmount);
				break;
			}
		}


		Player.instance.SetPurchasedItem();
	}

	void OnPurchaseFailed(PurchaseFailureReason error)
	{
		GenericPopUp.GenericPopUpSettings genericPopUpSettings = new GenericPopUp.GenericPopUpSettings();
		genericPopUpSettings.title = "Purchase Failed";
		// The popup text is the enum name of the reason.
		genericPopUpSettings.message = error.ToString();
		switch(error)
		{
		case PurchaseFailureReason.PurchasingUnavailable:

			break;
		case PurchaseFailureReason.ExistingPurchasePending:
			break;
		case PurchaseFailureReason.ProductUnavailable:
			break;
		case PurchaseFailureReason.SignatureInvalid:

			break;
		case PurchaseFailureReason.UserCancelled:
	
			// A user cancellation returns before the popup is posted; every other reason,
			// including unlisted ones, shows it.
			return;
		default:

			break;
		}
		
		MessageKit<GenericPopUp.GenericPopUpSettings>.post(Events.UIEvents.ShowGenericPopUp,genericPopUpSettings);
	}
	
	


}
