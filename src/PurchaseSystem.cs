// The project's wrapper over Unity IAP: it registers the products, initializes the store and keeps what it reports.
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace TORVAVIA
{
	public class PurchaseSystem : IStoreListener
	{
		public enum InitializingState
		{
			Uninitialized,
			Initializing,
			Initialized,
			Failed,
		}

		IStoreController controller;

		public InitializingState State { get; private set; }

		/// <summary>
		/// The ids of the products that the store reports as bought.
		/// </summary>
		public ICollection<string> PurchasedProducts { get; private set; }

		/// <summary>
		/// Empty until the store is initialized.
		/// </summary>
		public IEnumerable<Product> Products
		{
			get { return controller != null ? controller.products.all : new Product[0]; }
		}

		/// <summary>
		/// The products whose purchase the store refused; callers clear them before retrying.
		/// </summary>
		public List<Product> FailedPurchaseProducts { get; private set; }

		PurchaseSystem()
		{
			State = InitializingState.Uninitialized;
			PurchasedProducts = new HashSet<string>();
			FailedPurchaseProducts = new List<Product>();
		}

		public static PurchaseSystem Create(Dictionary<string, ProductType> products)
		{
			var system = new PurchaseSystem();
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (var product in products)
			{
				builder.AddProduct(product.Key, product.Value);
			}
			system.State = InitializingState.Initializing;
			UnityPurchasing.Initialize(system, builder);
			return system;
		}

		public void StartPurchase(Product product)
		{
			controller.InitiatePurchase(product);
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			this.controller = controller;
			// Products bought earlier come back with a receipt.
			foreach (var product in controller.products.all)
			{
				if (product.hasReceipt)
				{
					PurchasedProducts.Add(product.definition.id);
				}
			}
			State = InitializingState.Initialized;
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			State = InitializingState.Failed;
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			PurchasedProducts.Add(e.purchasedProduct.definition.id);
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			FailedPurchaseProducts.Add(product);
		}
	}
}
