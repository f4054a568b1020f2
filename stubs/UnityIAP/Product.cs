// Stand-in for Unity IAP's ProductDefinition, Product and ProductCollection (UnityEngine.Purchasing): the products a store knows; here none is ever bought.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}

		public string id { get; private set; }

		public ProductType type { get; private set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
		}

		public ProductDefinition definition { get; private set; }

		/// <summary>
		/// Always false: the stand-in store holds no purchase.
		/// </summary>
		public bool hasReceipt
		{
			get { return false; }
		}

		public string receipt
		{
			get { return null; }
		}
	}

	public class ProductCollection
	{
		private readonly Product[] products;

		internal ProductCollection(Product[] products)
		{
			this.products = products;
		}

		public Product[] all
		{
			get { return products; }
		}

		/// <summary>
		/// The product of that id, or null.
		/// </summary>
		public Product WithID(string id)
		{
			return Array.Find(products, a => a.definition.id == id);
		}
	}
}
