/*
 * Singleton around PurchaseSystem for one non-consumable product, unlock_stage. Awake registers
 * the instance and Initialize creates the system. The product, purchase and failure queries then
 * read that system's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORVAVIA;
using UnityEngine;
using UnityEngine.Purchasing;

namespace TORVAVIA
{
	public class PurchaseManager : MonoBehaviour
	{
		public const bool Enable = false;

		private const string UnlockStageItemId = "unlock_stage";

		private PurchaseSystem purchaseSystem;

		private Product unlockStageItem;

		public static PurchaseManager Instance { get; private set; }

		private void Awake()
		{
			PurchaseManager.Instance = this;
		}

		public void Initialize()
		{
			this.purchaseSystem = PurchaseSystem.Create(new Dictionary<string, ProductType>
			{
				{
					"unlock_stage",
					ProductType.NonConsumable
				}
			});
		}

		public PurchaseSystem.InitializingState State
		{
			get
			{
				// Reports Uninitialized until Initialize has been called.
				if (this.purchaseSystem == null)
				{
					return PurchaseSystem.InitializingState.Uninitialized;
				}
				return this.purchaseSystem.State;
			}
		}

		public bool PurchasedUnlockStageItem
		{
			get
			{
				// False while the product is unresolved, including before initialization finishes.
				return !(this.UnlockStageItem == null) && this.purchaseSystem.PurchasedProducts.Contains(this.UnlockStageItem.definition.id);
			}
		}

		public Product UnlockStageItem
		{
			get
			{
				if (this.State != PurchaseSystem.InitializingState.Initialized)
				{
					return null;
				}
				// Returns null without caching before initialization, then caches the first lookup
				// that finds the product.
				return this.unlockStageItem ?? (this.unlockStageItem = (from a in this.purchaseSystem.Products
				where a.definition.id == "unlock_stage"
				select a).FirstOrDefault<Product>());
			}
		}

		public void StartPurchaseUnlockStageItem()
		{
			// Clears earlier failures for this product so FailedPurchaseUnlockStageItem reflects
			// only the new attempt. It dereferences UnlockStageItem, so it needs State to be
			// Initialized, and the property below needs the same.
			this.purchaseSystem.FailedPurchaseProducts.RemoveAll((Product a) => a.definition.id == this.UnlockStageItem.definition.id);
			this.purchaseSystem.StartPurchase(this.UnlockStageItem);
		}

		public bool FailedPurchaseUnlockStageItem
		{
			get
			{
				return this.purchaseSystem.FailedPurchaseProducts.Exists((Product a) => a.definition.id == this.UnlockStageItem.definition.id);
			}
		}
	}
}
