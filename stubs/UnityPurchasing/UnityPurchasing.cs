// Stand-in for Unity IAP (UnityEngine.Purchasing): no store is reachable, so initialization hands back the configured products but every purchase fails with PurchasingUnavailable and nothing is ever paid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        // Never set: nothing is ever bought.
        public string transactionID { get { return null; } }
        public string receipt { get { return null; } }
        public bool hasReceipt { get { return false; } }

        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        public Product[] all { get; private set; }

        public ProductCollection(IEnumerable<Product> products)
        {
            List<Product> list = new List<Product>();
            foreach (Product p in products)
            {
                if (!byId.ContainsKey(p.definition.id))
                {
                    byId[p.definition.id] = p;
                    list.Add(p);
                }
            }
            all = list.ToArray();
        }

        public Product WithID(string id)
        {
            Product p;
            return id != null && byId.TryGetValue(id, out p) ? p : null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        public HashSet<ProductDefinition> products { get; private set; }

        private ConfigurationBuilder() { products = new HashSet<ProductDefinition>(); }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Answers at once: the listener gets a controller holding the configured products.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition d in builder.products)
                products.Add(NewProduct(d));
            Debug.Log("UnityPurchasing: initialized with " + products.Count + " products (no store: purchases fail)");
            StoreController controller = new StoreController(listener, new ProductCollection(products));
            listener.OnInitialized(controller, controller);
        }

        // No store answers with real titles or prices: the title is the product id and there is no price.
        private static Product NewProduct(ProductDefinition d)
        {
            return new Product(d, new ProductMetadata("-", d.id, string.Empty, "USD", 0m));
        }

        private class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;

            public ProductCollection products { get; private set; }

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("UnityPurchasing: purchase of " + (product != null ? product.definition.id : "null") + " failed: PurchasingUnavailable");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
            }

            // An id the store was not set up with fails the same way.
            public void InitiatePurchase(string productId)
            {
                InitiatePurchase(products.WithID(productId) ?? NewProduct(new ProductDefinition(productId, ProductType.Consumable)));
            }

            public void ConfirmPendingPurchase(Product product) { }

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
