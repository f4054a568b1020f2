// Stand-in for Unity IAP's store API (UnityEngine.Purchasing): UnityPurchasing.Initialize with a ConfigurationBuilder and an IStoreListener; the store answers unpaid, so every purchase fails.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		private StandardPurchasingModule()
		{
		}

		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		private readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		private ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ICollection<ProductDefinition> products
		{
			get { return definitions; }
		}

		/// <summary>
		/// Adds a product; a second one with the same id is ignored.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (!definitions.Exists(a => a.id == id))
			{
				definitions.Add(new ProductDefinition(id, type));
			}
			return this;
		}
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }

		void InitiatePurchase(Product product);
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; private set; }
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);

		void OnInitializeFailed(InitializationFailureReason error);

		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Initializes the store with the builder's products: the listener's OnInitialized is
		/// called on the next frame, with every product and none bought.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var products = builder.products.Select(a => new Product(a)).ToArray();
			var store = new UnpaidStore(listener, new ProductCollection(products));
			StoreDispatcher.Post(() => listener.OnInitialized(store, store));
		}
	}

	/// <summary>
	/// The store that answers unpaid: a purchase it is asked for fails on the next frame with
	/// PaymentDeclined (PurchaseFailureReason.ProductUnavailable for a product it does not hold).
	/// </summary>
	internal class UnpaidStore : IStoreController, IExtensionProvider
	{
		private readonly IStoreListener listener;
		private readonly ProductCollection productCollection;

		internal UnpaidStore(IStoreListener listener, ProductCollection productCollection)
		{
			this.listener = listener;
			this.productCollection = productCollection;
		}

		public ProductCollection products
		{
			get { return productCollection; }
		}

		public void InitiatePurchase(Product product)
		{
			bool held = product != null && Array.IndexOf(productCollection.all, product) >= 0;
			var reason = held ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.ProductUnavailable;
			StoreDispatcher.Post(() => listener.OnPurchaseFailed(product, reason));
		}
	}

	/// <summary>
	/// Gives one answer of the store on the next frame, as a store answers asynchronously: an
	/// object in the active scene calls it in its Update and then goes away.
	/// </summary>
	internal class StoreDispatcher : MonoBehaviour
	{
		private Action answer;

		internal static void Post(Action answer)
		{
			var dispatcher = new GameObject("UnityPurchasing").AddComponent<StoreDispatcher>();
			dispatcher.answer = answer;
		}

		void Update()
		{
			Action call = answer;
			answer = null;
			Destroy(gameObject);
			if (call != null)
			{
				call();
			}
		}
	}
}
