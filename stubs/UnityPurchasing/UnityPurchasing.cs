// Stands in for Unity IAP (UnityEngine.Purchasing), a billing service. A plain stand-in: the store
// initialises at once with the products the game registers, and every purchase answers unpaid
// (OnPurchaseFailed, PaymentDeclined). Only a test's own call to UnityPurchasing.TestApprove makes the
// next purchase of one product succeed (ProcessPurchase with a receipt).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum AppStore { GooglePlay, AppleAppStore }
	public enum ProductType { Consumable }
	public enum InitializationFailureReason { }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { UserCancelled, PaymentDeclined }

	public interface IPurchasingModule { }
	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product, string payload);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	// Store-specific product IDs: { id, store, store ... }.
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		internal readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores)
				byStore[store] = id;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.RemoveAll(p => p.id == id);
			products.Add(new Product(id, storeIDs));
			return this;
		}
	}

	public class Product
	{
		internal readonly string id;
		internal readonly IDs storeIDs;

		internal Product(string id, IDs storeIDs)
		{
			this.id = id;
			this.storeIDs = storeIDs ?? new IDs();
		}

		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		internal readonly List<Product> all;
		internal ProductCollection(List<Product> all) { this.all = all; }

		public Product WithID(string id) { return all.Find(p => p.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
		public Product purchasedProduct { get; private set; }
	}

	public static class UnityPurchasing
	{
		static readonly HashSet<string> s_Approved = new HashSet<string>();
		static int s_NextTransaction = 1;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store(listener, new ProductCollection(new List<Product>(builder.products)));
			listener.OnInitialized(store, store);
		}

		// For tests only: the next purchase of this product is paid (ProcessPurchase with a receipt)
		// instead of declined. Nothing in the game calls it.
		public static void TestApprove(string productId)
		{
			s_Approved.Add(productId);
		}

		sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;

			public Store(IStoreListener listener, ProductCollection products)
			{
				this.listener = listener;
				this.products = products;
			}

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(Product product, string payload)
			{
				if (!s_Approved.Remove(product.id))
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				string store = string.Empty;
				foreach (KeyValuePair<string, string> pair in product.storeIDs)
					store = pair.Key;
				product.receipt = "{\"Store\":\"" + store + "\",\"TransactionID\":\"test-" + (s_NextTransaction++) + "\",\"Payload\":\"" + (payload ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return this is T ? (T)(object)this : default(T);
			}

			// Nothing was ever bought, so there is nothing to restore.
			public void RestoreTransactions(Action<bool> callback)
			{
				if (callback != null)
					callback(false);
			}
		}
	}
}

// Imported by the game with no type used; a namespace exists in a referenced assembly only through a
// type, so an internal one keeps it.
namespace UnityEngine.Purchasing.Security
{
	internal static class NamespaceAnchor { }
}
