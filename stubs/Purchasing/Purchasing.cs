// Stand-in for Unity IAP and the store's billing (not a real store): lists the products asked for without a price; every purchase is declined unless a test pays for the next one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IExtensionProvider { }
	public interface IPurchasingModule { }

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		public Product[] all { get; internal set; }
		public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class ConfigurationBuilder
	{
		internal List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		/// <summary>Setting: the store's currency code.</summary>
		public static string currencyCode = "USD";
		internal static bool sPayNext;

		static StandardPurchasingModule()
		{
			Engine.onReset += () => sPayNext = false;
		}

		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }

		/// <summary>Tests only: the next purchase is paid (ProcessPurchase with a fresh transaction id) instead of declined.</summary>
		public static void PayNextPurchase() { sPayNext = true; }
	}

	/// <summary>Initialize answers at once: OnInitialized with the products asked for (no price), or OnInitializeFailed when none.</summary>
	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			// Each product gets an empty price string and the currency code setting, where real
			// Unity IAP fills both from the store's product data and answers asynchronously.
			Product[] all = builder.products.ConvertAll(d => new Product
			{
				definition = d,
				metadata = new ProductMetadata { localizedPriceString = "", isoCurrencyCode = StandardPurchasingModule.currencyCode }
			}).ToArray();
			listener.OnInitialized(new StoreController(listener, new ProductCollection { all = all }), new ExtensionProvider());
		}

		class ExtensionProvider : IExtensionProvider { }

		class StoreController : IStoreController
		{
			IStoreListener mListener;
			public ProductCollection products { get; private set; }

			public StoreController(IStoreListener listener, ProductCollection products)
			{
				mListener = listener;
				this.products = products;
			}

			public void InitiatePurchase(string productId)
			{
				Product product = products.WithID(productId);
				PurchaseFailureReason reason = product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined;
				// Without PayNextPurchase, each purchase of a listed product fails as
				// PaymentDeclined with no store dialog, where in real Unity IAP the store's
				// purchase flow decides.
				if (product != null && StandardPurchasingModule.sPayNext)
				{
					StandardPurchasingModule.sPayNext = false;
					product.transactionID = Guid.NewGuid().ToString("N");
					Debug.Log("store: paid " + productId + " (" + product.transactionID + ")");
					// The returned result is ignored, so Pending has no effect here, where real
					// Unity IAP delivers a pending purchase again until it is confirmed.
					mListener.ProcessPurchase(new PurchaseEventArgs(product));
					return;
				}
				Debug.Log("store: purchase of " + productId + " failed: " + reason);
				mListener.OnPurchaseFailed(product, reason);
			}
		}
	}
}
