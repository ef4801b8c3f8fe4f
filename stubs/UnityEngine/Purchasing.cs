// The engine stand-in's store: every purchase is declined unless a test's own call approves it; nothing is restored.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum AndroidStore
    {
        GooglePlay
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        UserCancelled
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule _instance;

        public AndroidStore androidStore
        {
            get { return AndroidStore.GooglePlay; }
        }

        public static StandardPurchasingModule Instance()
        {
            if (_instance == null)
            {
                _instance = new StandardPurchasingModule();
            }
            return _instance;
        }
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _storeToId = new Dictionary<string, string>();

        public IDs()
        {
        }

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                _storeToId[store] = id;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _storeToId.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }

        public string id { get; private set; }

        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString)
        {
            localizedPriceString = priceString;
        }

        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; internal set; }

        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] _products;

        internal ProductCollection(Product[] products)
        {
            _products = products;
        }

        public Product WithID(string id)
        {
            foreach (Product product in _products)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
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

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.RemoveAll(p => p.id == id);
            // The IDs argument is ignored, and the store-specific id is always the product id;
            // Unity IAP reads it from the IDs entry for the running store.
            products.Add(new ProductDefinition(id, id));
            return this;
        }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);

        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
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

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // OnInitialized is called before returning, with prices made up by position, so the
            // third product shows $3.99; Unity IAP initializes asynchronously and takes prices
            // from the store.
            var products = new Product[builder.products.Count];
            for (int i = 0; i < products.Length; i++)
            {
                products[i] = new Product(builder.products[i], new ProductMetadata("$" + (i + 1) + ".99"));
            }
            listener.OnInitialized(new StandInStoreController(listener, new ProductCollection(products)), new StandInExtensionProvider());
        }
    }

    internal class StandInStoreController : IStoreController
    {
        private readonly IStoreListener _listener;

        internal StandInStoreController(IStoreListener listener, ProductCollection products)
        {
            _listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            // The answer comes within this call, and what ProcessPurchase returns is ignored; in
            // Unity IAP the outcome arrives later from the store.
            if (UnityEngine.StandIn.Host.storeApprovesPurchases)
            {
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else
            {
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
            }
        }
    }

    internal class StandInExtensionProvider : IExtensionProvider, IAppleExtensions
    {
        public T GetExtension<T>()
        {
            if (this is T extension)
            {
                return extension;
            }
            return default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            // Success is reported at once with no ProcessPurchase calls, unlike Unity IAP, where
            // the store first replays the restored purchases through ProcessPurchase.
            if (callback != null)
            {
                callback(true);
            }
        }
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Host
    {
        // Only a test sets this; the game never approves its own purchases.
        public static bool storeApprovesPurchases;

        public static void ResetStore()
        {
            storeApprovesPurchases = false;
        }
    }
}
