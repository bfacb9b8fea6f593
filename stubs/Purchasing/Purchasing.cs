// Stand-in for Unity IAP (UnityEngine.Purchasing): the store initialises with the products the code
// adds, and every purchase fails as unpaid. Only a test's own call to Store.PayNextPurchase makes one
// purchase pay.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class IDs : Dictionary<string, string> { }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public interface IPurchasingModule { }
    public class StandardPurchasingModule : IPurchasingModule { public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); } }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }
    public class ProductMetadata
    {
        /// <summary>
        /// Every product gets the same $0.99 USD metadata here, while Unity IAP fills it from the
        /// store.
        /// </summary>
        public string localizedPriceString = "$0.99", localizedTitle = "", localizedDescription = "", isoCurrencyCode = "USD";
        public decimal localizedPrice = 0.99m;
    }
    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; } = new ProductMetadata();
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get; internal set; }
        public string transactionID { get; internal set; }
    }
    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
        public Product[] all { get { return list.ToArray(); } }
    }
    public class PurchaseEventArgs { public Product purchasedProduct { get; internal set; } }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIds)
        {
            string googleId;
            // In Unity IAP, IDs maps store names such as GooglePlay.Name to store-specific ids.
            // This stub looks the product id up as the key instead, so it usually falls back to
            // the plain id.
            products.Add(new ProductDefinition { id = id, type = type, storeSpecificId = storeIds != null && storeIds.TryGetValue(id, out googleId) ? googleId : id });
            return this;
        }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }
    public interface IExtensionProvider { }
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            foreach (ProductDefinition d in builder.products) store.products.list.Add(new Product { definition = d });
            Engine.Later(() => listener.OnInitialized(store, store));
        }
    }

    /// <summary>The store: a purchase fails as unpaid unless a test has called PayNextPurchase.</summary>
    public class Store : IStoreController, IExtensionProvider
    {
        private static bool payNext;
        /// <summary>For a test's own use only: the next purchase is paid.</summary>
        public static void PayNextPurchase() { payNext = true; }
        private readonly IStoreListener listener;
        internal Store(IStoreListener listener) { this.listener = listener; }
        public ProductCollection products { get; } = new ProductCollection();
        public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId)); }
        public void InitiatePurchase(Product product)
        {
            bool paid = payNext;
            payNext = false;
            Debug.Log("[store] purchase of " + product.definition.id + (paid ? ": paid" : ": unpaid"));
            Engine.Later(() =>
            {
                // The PurchaseProcessingResult that ProcessPurchase returns is ignored here, so
                // Pending and Complete are treated alike.
                if (paid) { product.hasReceipt = true; product.transactionID = Guid.NewGuid().ToString(); listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }); }
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            });
        }
        /// <summary>
        /// The body is empty here, while Unity IAP finishes the pending transaction with the store.
        /// </summary>
        public void ConfirmPendingPurchase(Product product) { }
    }
}
