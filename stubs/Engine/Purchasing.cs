// Stand-in for Unity IAP and the app store behind it (not the real billing service): it answers every purchase unpaid,
// unless a test itself sets StandInStore.paid.
namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    /** Set only by a test's own call: then purchases go through as paid. */
    public static class StandInStore
    {
        public static bool paid;
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedTitle, localizedPriceString, isoCurrencyCode;
        public decimal localizedPrice;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
    }

    public class ProductCollection
    {
        public Product[] all;
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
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
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    /// <summary>
    /// Initialize calls OnInitialized at once, before it returns, where Unity IAP reports
    /// initialization later; the controller and extensions are two separate Store objects built
    /// from the same definitions.
    /// </summary>
    public static class UnityPurchasing
    {
        /** Initializes at once with a product for each one asked for, with plain metadata. */
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) =>
            listener.OnInitialized(new Store(listener, builder.products), new Store(listener, builder.products));

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;

            public Store(IStoreListener listener, List<ProductDefinition> definitions)
            {
                this.listener = listener;
                // Every product gets the same fixed price and currency, with its id as the title,
                // where Unity fills these in from the store.
                products = new ProductCollection
                {
                    all = definitions.Select(d => new Product
                    {
                        definition = d,
                        metadata = new ProductMetadata { localizedTitle = d.id, localizedPriceString = "$0.99", isoCurrencyCode = "USD", localizedPrice = 0.99m }
                    }).ToArray()
                };
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(string productId)
            {
                var product = products.WithID(productId);
                // The PurchaseProcessingResult from ProcessPurchase is dropped, so returning
                // Pending changes nothing here, whereas Unity keeps such a purchase pending until
                // it is confirmed.
                if (product == null) listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                else if (!StandInStore.paid) listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                else listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            /** Nothing was bought on this store before, so nothing comes back. */
            public void RestoreTransactions(Action<bool> callback) => callback(true);
        }
    }
}
