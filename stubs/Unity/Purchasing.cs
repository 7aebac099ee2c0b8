// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service. It builds the products from
// Resources/IAPProductCatalog.json and answers on a later frame. It answers unpaid: every purchase
// ends in OnPurchaseFailed(product, PaymentDeclined). Only a test's own call to
// StandIn_ApproveNextPurchase makes it approve one purchase, which then reaches ProcessPurchase.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable = 0,
        NonConsumable = 1
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        Unknown
    }

    /// <summary>
    /// Unity IAP also offers Pending; this stub has only Complete.
    /// </summary>
    public enum PurchaseProcessingResult
    {
        Complete
    }

    /// <summary>
    /// Empty in this stub, unlike Unity IAP, whose enum lists reasons such as PurchasingUnavailable
    /// and NoProductsAvailable.
    /// </summary>
    public enum InitializationFailureReason
    {
    }

    public class StoreID
    {
        public string store;
        public string id;
    }

    public class ProductCatalogItem
    {
        public string id;
        public ProductType type;
        public string price;
        public List<StoreID> allStoreIDs = new List<StoreID>();
    }

    public class ProductCatalog
    {
        public List<ProductCatalogItem> allProducts = new List<ProductCatalogItem>();

        public static ProductCatalog LoadDefaultCatalog()
        {
            ProductCatalog catalog = new ProductCatalog();
            TextAsset asset = Resources.Load<TextAsset>("IAPProductCatalog");
            if (asset == null)
            {
                return catalog;
            }
            using (JsonDocument document = JsonDocument.Parse(asset.text))
            {
                // Only id, type and price are read, so allStoreIDs stays empty, unlike Unity IAP's
                // catalog loader, which also reads each product's store IDs.
                foreach (JsonElement product in document.RootElement.GetProperty("products").EnumerateArray())
                {
                    catalog.allProducts.Add(new ProductCatalogItem
                    {
                        id = product.GetProperty("id").GetString(),
                        type = (ProductType)Enum.Parse(typeof(ProductType), product.GetProperty("type").GetString()),
                        price = product.GetProperty("price").GetString()
                    });
                }
            }
            return catalog;
        }
    }

    public class IDs : List<KeyValuePair<string, string>>
    {
        public void Add(string id, string store)
        {
            Add(new KeyValuePair<string, string>(id, store));
        }
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_Products.Add(new ProductDefinition(id, type));
            return this;
        }

        /// <summary>
        /// The store IDs are dropped in this stub; Unity IAP keeps them to map the product to each
        /// store's own id.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            return AddProduct(id, type);
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> m_Products = new List<Product>();

        public Product WithID(string id)
        {
            return m_Products.FirstOrDefault(p => p.definition.id == id);
        }

    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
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

    /// <summary>
    /// Unity IAP's listener also has OnInitializeFailed; this stub's has none, and its Initialize
    /// always ends in OnInitialized.
    /// </summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public static class UnityPurchasing
    {
        private static int s_Approvals;

        static UnityPurchasing()
        {
            Host.ServiceReset += () => s_Approvals = 0;
        }

        /// <summary>Test only: the next purchase is approved instead of declined.</summary>
        public static void StandIn_ApproveNextPurchase()
        {
            s_Approvals++;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener);
            ProductCatalog catalog = ProductCatalog.LoadDefaultCatalog();
            foreach (ProductDefinition definition in builder.m_Products)
            {
                ProductCatalogItem item = catalog.allProducts.FirstOrDefault(p => p.id == definition.id);
                store.products.m_Products.Add(new Product
                {
                    definition = definition,
                    metadata = new ProductMetadata { localizedPriceString = item != null ? item.price : string.Empty },
                    availableToPurchase = item != null
                });
            }
            Host.Later(() => listener.OnInitialized(store, store));
        }

        private class Store : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener m_Listener;

            public ProductCollection products { get; } = new ProductCollection();

            public Store(IStoreListener listener)
            {
                m_Listener = listener;
            }

            public void InitiatePurchase(Product product)
            {
                Console.WriteLine("[store] purchase of " + product.definition.id + " for " + product.metadata.localizedPriceString);
                bool approved = s_Approvals > 0;
                if (approved)
                {
                    s_Approvals--;
                }
                Host.Later(() =>
                {
                    if (approved)
                    {
                        m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                    else
                    {
                        m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return default(T);
            }
        }
    }
}
