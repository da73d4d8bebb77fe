// Stand-in for the Unity engine's in-app purchasing service (UnityEngine.Purchasing): there is no store here.
// Initialize answers on the next frame with the products the game registered. A purchase answers unpaid
// (OnPurchaseFailed with PaymentDeclined) on the next frame; only a test's own call to
// StoreStandIn.PayNextPurchase() makes the next purchase paid, and then ProcessPurchase gets a product whose
// receipt names a new transaction: {"Store":"StandIn","TransactionID":"<guid>","Payload":"<json>"}, the payload
// holding the purchase json {"orderId":"<guid>","productId":"<id>","purchaseToken":"<hex>"}, whose token is
// HMAC-SHA256 over orderId + "|" + productId with the store's signing key (the game's server stand-in checks it).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
        ProductUnavailable
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);

        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

        private StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance()
        {
            return s_Instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                products.Add(new Product(definition));
            }
            Engine.Post(() =>
            {
                if (products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                StandInStoreController controller = new StandInStoreController(listener, products.ToArray());
                listener.OnInitialized(controller, controller);
            });
        }
    }

    internal class StandInStoreController : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener m_Listener;
        private readonly ProductCollection m_Products;
        private readonly List<Product> m_Pending = new List<Product>();

        internal StandInStoreController(IStoreListener listener, Product[] products)
        {
            m_Listener = listener;
            m_Products = new ProductCollection(products);
        }

        public ProductCollection products
        {
            get { return m_Products; }
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null || Array.IndexOf(m_Products.all, product) < 0)
            {
                Engine.Post(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (!StoreStandIn.TakePaidPurchase())
            {
                Engine.Post(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                return;
            }
            string receipt = StoreStandIn.MakeReceipt(product);
            Engine.Post(() =>
            {
                product.receipt = receipt;
                if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                {
                    m_Pending.Add(product);
                }
            });
        }

        // The purchase is finished: the store no longer holds it open.
        public void ConfirmPendingPurchase(Product product)
        {
            m_Pending.Remove(product);
        }
    }

    // Not the purchasing API: the one switch a test uses to pay for the next purchase.
    public static class StoreStandIn
    {
        // Stands for the store's signing key: the same constant is in the game's server stand-in
        // (stubs/GameServer/Purchases.cs), which accepts a receipt only if its purchase token was signed with it.
        private const string StoreSigningKey = "store-stand-in-signing-key-5d1f0b7c9a3e4826";

        private static readonly object s_Lock = new object();
        private static bool s_PayNext;
        private static bool s_ResetHooked;

        public static void PayNextPurchase()
        {
            lock (s_Lock)
            {
                HookReset();
                s_PayNext = true;
            }
        }

        internal static bool TakePaidPurchase()
        {
            lock (s_Lock)
            {
                bool paid = s_PayNext;
                s_PayNext = false;
                return paid;
            }
        }

        internal static string MakeReceipt(Product product)
        {
            string transactionId = Guid.NewGuid().ToString();
            string productId = product.definition.id;
            byte[] token = HMACSHA256.HashData(Encoding.UTF8.GetBytes(StoreSigningKey), Encoding.UTF8.GetBytes(transactionId + "|" + productId));
            string purchase = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "orderId", transactionId },
                { "productId", productId },
                { "purchaseToken", Convert.ToHexStringLower(token) }
            });
            string payload = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "json", purchase },
                { "signature", string.Empty }
            });
            string receipt = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "Store", "StandIn" },
                { "TransactionID", transactionId },
                { "Payload", payload }
            });
            return receipt;
        }

        private static void HookReset()
        {
            if (!s_ResetHooked)
            {
                s_ResetHooked = true;
                Engine.Resetting += Clear;
            }
        }

        private static void Clear()
        {
            lock (s_Lock)
            {
                s_PayNext = false;
                Engine.Resetting -= Clear;
                s_ResetHooked = false;
            }
        }
    }
}
