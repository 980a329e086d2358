// Stand-in for Unity IAP (UnityEngine.Purchasing, in-app billing): there is no store here, so
// initialization succeeds at once with the configured products, every purchase the game starts is
// declined unpaid, and only a test's call to UnityPurchasing.CompletePaidPurchase makes the store pay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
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

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(decimal localizedPrice, string isoCurrencyCode)
        {
            this.localizedPrice = localizedPrice;
            this.isoCurrencyCode = isoCurrencyCode;
        }

        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true here, whereas in Unity IAP it reflects what the store reports for the
        /// product.
        /// </summary>
        public bool availableToPurchase => true;
        /// <summary>Set by a paid purchase; null until then.</summary>
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> all = new List<Product>();

        internal void Add(Product product) => all.Add(product);

        /// <summary>The product with this id, or null.</summary>
        public Product WithID(string id) => all.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) => this.purchasedProduct = purchasedProduct;

        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// The module is ignored and each call returns a new, empty builder; in Unity IAP the
        /// modules given here supply the store the builder is configured for.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private static IStoreListener listener;
        private static Store store;

        /// <summary>Answers at once with listener.OnInitialized, holding the configured products.</summary>
        public static void Initialize(IStoreListener storeListener, ConfigurationBuilder builder)
        {
            listener = storeListener;
            store = new Store(storeListener);
            foreach (ProductDefinition definition in builder.definitions)
            {
                // Every product gets the same fixed price and currency here, whereas Unity IAP
                // fills metadata from the store's own listing.
                store.products.Add(new Product(definition, new ProductMetadata(0.99m, "USD")));
            }
            Debug.Log("UnityPurchasing.Initialize: " + builder.definitions.Count + " products");
            listener.OnInitialized(store, store);
        }

        /// <summary>
        /// Test only: makes the store pay for the product, as if the player completed the payment.
        /// Gives the product a fresh transaction id and a receipt, then calls the initialized
        /// listener's ProcessPurchase and returns its result. Nothing in src/ or the game's start
        /// calls this; the game's own purchases are always declined unpaid.
        /// </summary>
        public static PurchaseProcessingResult CompletePaidPurchase(string productId)
        {
            if (listener == null)
            {
                throw new InvalidOperationException("UnityPurchasing.Initialize has not been called");
            }
            Product product = store.products.WithID(productId);
            if (product == null)
            {
                throw new ArgumentException("No configured product '" + productId + "'", nameof(productId));
            }
            product.transactionID = Guid.NewGuid().ToString("N");
            product.receipt = "stand-in receipt: product " + productId + ", transaction " + product.transactionID;
            Debug.Log("UnityPurchasing: paid purchase of " + productId + ", transaction " + product.transactionID);
            return listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener owner;

            public Store(IStoreListener owner) => this.owner = owner;

            public ProductCollection products { get; } = new ProductCollection();

            /// <summary>No payment is ever taken: the purchase fails as declined.</summary>
            public void InitiatePurchase(Product product)
            {
                if (product == null)
                {
                    Debug.Log("UnityPurchasing: InitiatePurchase with no product");
                    return;
                }
                Debug.Log("UnityPurchasing: purchase of " + product.definition.id + " declined, no payment taken");
                owner.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default;

            /// <summary>Nothing to restore: answers false.</summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("UnityPurchasing: RestoreTransactions, nothing to restore");
                callback?.Invoke(false);
            }
        }
    }
}
