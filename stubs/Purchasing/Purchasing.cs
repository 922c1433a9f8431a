// Stands in for Unity IAP (UnityEngine.Purchasing; .Security in Security.cs): a store that initializes with the
// products the game configures, each at one local price ($0.99), and
// calls OnInitialized on a later engine frame. It answers unpaid: InitiatePurchase ends in OnPurchaseFailed(product,
// PaymentDeclined). Only a purchase a test has marked paid goes through: it reaches
// ProcessPurchase with a receipt that this store issued, the only kind of receipt the validator stand-in accepts.
//
// Test hooks (StoreStandIn): MarkPaid(productId) pays for the next InitiatePurchase of that product (once per call);
// Delivered (the product ids that reached ProcessPurchase); Reset() forgets marks, deliveries and receipts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

public static class StoreStandIn
{
    internal const decimal Price = 0.99m;
    public static readonly List<string> Delivered = new List<string>();

    internal static readonly List<string> paid = new List<string>();

    public static void MarkPaid(string productId)
    {
        paid.Add(productId);
    }

    public static void Reset()
    {
        Delivered.Clear();
        paid.Clear();
        UnityEngine.Purchasing.Security.ReceiptBook.Clear();
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        PaymentDeclined
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            // Every product is purchasable here; in Unity IAP this depends on what the store
            // returned for the product.
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> products;

        internal ProductCollection(List<Product> products)
        {
            this.products = products;
        }

        public Product WithID(string id)
        {
            return products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var definitions = builder.products.ToList();
            ServiceCalls.Later(() => {
                if (definitions.Count == 0) {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var store = new StandInStore(listener, definitions);
                Debug.Log("Store: initialized with " + definitions.Count + " products");
                listener.OnInitialized(store, store);
            });
        }
    }

    /// <summary>The store: unpaid unless a test marked the product paid (StoreStandIn.MarkPaid).</summary>
    internal sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        readonly ProductCollection collection;
        Product inFlight;
        /// <summary>
        /// Products answered Pending are only collected here: this IStoreController has no
        /// ConfirmPendingPurchase, unlike Unity IAP, so they are never confirmed or delivered
        /// again.
        /// </summary>
        readonly List<Product> pendingConfirmation = new List<Product>();

        public StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            collection = new ProductCollection(definitions.Select(d => new Product(d, Metadata(d))).ToList());
        }

        static ProductMetadata Metadata(ProductDefinition d)
        {
            decimal price = StoreStandIn.Price;
            // Title and description are both the product id here, and the currency is always USD;
            // Unity IAP fills this metadata from the store's listing.
            return new ProductMetadata("$" + price.ToString("0.00", CultureInfo.InvariantCulture), d.id, d.id, "USD", price);
        }

        public ProductCollection products { get { return collection; } }

        public void InitiatePurchase(Product product)
        {
            if (product == null || collection.WithID(product.definition.id) != product || !product.availableToPurchase) {
                ServiceCalls.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (inFlight != null) {
                ServiceCalls.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            inFlight = product;
            string id = product.definition.id;
            if (!StoreStandIn.paid.Remove(id)) {
                Debug.Log("Store: the purchase of " + id + " is not paid");
                ServiceCalls.Later(() => {
                    inFlight = null;
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
                return;
            }
            var transactionId = "T" + Guid.NewGuid().ToString("N");
            product.transactionID = transactionId;
            product.receipt = Security.ReceiptBook.Issue(product.definition.storeSpecificId, transactionId);
            Debug.Log("Store: the purchase of " + id + " is paid, transaction " + transactionId);
            ServiceCalls.Later(() => {
                inFlight = null;
                StoreStandIn.Delivered.Add(id);
                if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                    pendingConfirmation.Add(product);
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ? (T)(object)this : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            // Nothing was bought on this store in a way that outlives the process, so there is nothing to restore.
            ServiceCalls.Later(() => { if (callback != null) callback(true); });
        }
    }
}
