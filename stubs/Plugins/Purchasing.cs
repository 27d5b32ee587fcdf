// Stand-in for the Unity IAP plug-in (UnityEngine.Purchasing): a local store that sells the configured
// products. A purchase is answered unpaid (OnPurchaseFailed) unless a test has set LocalStore.Paid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, UserCancelled, PaymentDeclined, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;
        public string receipt;
    }

    public class ProductCollection
    {
        public List<Product> all = new List<Product>();

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        public List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id, type = type } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Answers at once: OnInitialized with the configured products.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            LocalStore store = new LocalStore(listener);
            store.products.all.AddRange(builder.products);
            listener.OnInitialized(store, store);
        }
    }

    // The store and its extensions. Paid is set only by tests.
    public class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        public static bool Paid = false;
        static int transaction = 0;

        IStoreListener listener;
        public ProductCollection products { get; } = new ProductCollection();

        public LocalStore(IStoreListener listener) { this.listener = listener; }

        public void InitiatePurchase(Product product)
        {
            if (!Paid)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            transaction++;
            // Unity IAP gives a unified receipt with Store, TransactionID and Payload fields; this
            // stub writes only the product id and a counter.
            product.receipt = "{\"productId\":\"" + product.definition.id + "\",\"transactionId\":" + transaction + "}";
            // The result is ignored here; Unity IAP keeps a Pending purchase until
            // ConfirmPendingPurchase is called.
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public T GetExtension<T>() { return (T)(object)this; }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("Store RestoreTransactions");
            // Nothing is replayed through ProcessPurchase, unlike Unity IAP's Apple restore, which
            // sends each restored purchase there first.
            callback(true);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    // Named by Purchaser's using only.
    public class IAPSecurityException : Exception { }
}
