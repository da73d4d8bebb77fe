// Stand-in for the Unity engine's in-app purchasing product types (UnityEngine.Purchasing): the products the
// game registers, as the billing stand-in returns them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        internal readonly ProductType type;

        public string id { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }

        // Every registered product can be bought (and always answers unpaid unless a test pays for it).
        public bool availableToPurchase
        {
            get { return true; }
        }

        // The receipt of the last paid purchase of this product; null until one is made.
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] m_Products;

        internal ProductCollection(Product[] products)
        {
            m_Products = products;
        }

        public Product[] all
        {
            get { return m_Products; }
        }
    }
}
