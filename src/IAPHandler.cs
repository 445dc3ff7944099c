/*
 * Answers LoadProducts by building a purchasing configuration from the posted products and
 * starting Unity Purchasing with itself as the listener. On success it keeps the store controller,
 * then posts a map from product id to localized price and the first product's currency code.
 * PurchaseItem goes through that kept controller, so it depends on OnInitialized having run.
 * Purchases are posted as ItemPurchased and reported complete at once; failures are posted with
 * their reason.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

/// <summary>
/// The store front on the gplayIAP / amazonIAP prefabs that LoadIAPObject creates: initialises the
/// store with StoreManager's products, reports their prices and buys them.
/// </summary>
public class IAPHandler : MonoBehaviour, IStoreListener
{
	IStoreController mController;

	void Awake()
	{
		MessageKit<List<IAPProduct>>.addObserver(Events.IAPEvent.LoadProducts, OnLoadProducts);
		MessageKit<string>.addObserver(Events.IAPEvent.PurchaseItem, OnPurchaseItem);
	}

	void OnDestroy()
	{
		MessageKit<List<IAPProduct>>.removeObserver(Events.IAPEvent.LoadProducts, OnLoadProducts);
		MessageKit<string>.removeObserver(Events.IAPEvent.PurchaseItem, OnPurchaseItem);
	}

	void OnLoadProducts(List<IAPProduct> products)
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (IAPProduct product in products)
		{
			// Each product is registered by its id and type; a repeated id is passed on unchanged.
			builder.AddProduct(product.productId, product.productType);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	void OnPurchaseItem(string productId)
	{
		mController.InitiatePurchase(productId);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		mController = controller;
		Dictionary<string, string> prices = new Dictionary<string, string>();
		foreach (Product product in controller.products.all)
		{
			// The keys are store ids, and a later product with the same id overwrites the earlier
			// one.
			prices[product.definition.id] = product.metadata.localizedPriceString;
		}
		MessageKit<Dictionary<string, string>>.post(Events.IAPEvent.ProductsLoaded, prices);
		// The currency is taken from the first product only. With no products, UpdateLocale is not
		// posted.
		if (controller.products.all.Length > 0)
		{
			MessageKit<string>.post(Events.IAPEvent.UpdateLocale, controller.products.all[0].metadata.isoCurrencyCode);
		}
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("IAP initialise failed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		MessageKit<string, string>.post(Events.IAPEvent.ItemPurchased, e.purchasedProduct.transactionID, e.purchasedProduct.definition.id);
		// Returning Complete tells the store the purchase is finished as soon as ItemPurchased has
		// been posted.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		MessageKit<PurchaseFailureReason>.post(Events.IAPEvent.PurchaseError, reason);
	}
}
