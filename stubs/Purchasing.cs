// Stand-in for UnityEngine.Purchasing (Unity IAP): a store with no billing; every purchase fails unpaid unless a test lets the next one pay.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Product data types only carry values; initialization and purchases run synchronously inside
    /// UnityPurchasing, and TestStore is the only way to make a purchase reach ProcessPurchase.
    /// </summary>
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

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public class ProductDefinition
    {
        public string id { get; private set; }

        internal ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }

        internal ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> products = new List<Product>();

        internal void Add(Product product)
        {
            products.Add(product);
        }

        public Product WithID(string id)
        {
            return products.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IExtensionProvider
    {
    }

    public interface IPurchasingModule
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            // The module argument is ignored, so any module gives a fresh, empty builder.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    // Test-only switch: nothing in the game or host sets it.
    public static class TestStore
    {
        // When true, the next purchase pays (ProcessPurchase instead of OnPurchaseFailed) and the switch turns off.
        public static bool nextPurchasePays;
    }

    public static class UnityPurchasing
    {
        // The store answers at once: the listener is initialized with the configured products.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController controller = new StoreController(listener);
            foreach (ProductDefinition definition in builder.products)
            {
                // Every product gets the same fixed price string, whereas Unity IAP fills product
                // metadata from the store.
                controller.products.Add(new Product(definition, new ProductMetadata("$0.99")));
            }
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            listener.OnInitialized(controller, new ExtensionProvider());
        }

        private class ExtensionProvider : IExtensionProvider
        {
        }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener listener;

            public ProductCollection products { get; } = new ProductCollection();

            public StoreController(IStoreListener listener)
            {
                this.listener = listener;
            }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null)
                {
                    Debug.LogWarning("Unable to purchase unknown product with id: " + productId);
                    return;
                }
                if (TestStore.nextPurchasePays)
                {
                    TestStore.nextPurchasePays = false;
                    // The Complete or Pending result is ignored, so a Pending purchase is never
                    // delivered again, as Unity IAP would do until it is confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                    return;
                }
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
