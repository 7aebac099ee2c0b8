/*
 * Generic base for an in-app purchase singleton on Unity IAP. Start builds the product list from
 * the default catalog and initializes purchasing with this object as the store listener; the
 * store's answer fills the two references that IsInitialized checks. BuyProduct, RestorePurchases
 * and GetPrice all depend on that initialization. Both new purchases and restored transactions
 * arrive in ProcessPurchase, and the m_FromBuyProcess flag set by BuyProduct tells them apart.
 * Subclasses supply OnPurchaseSuccess, OnPurchaseFailed and OnRestorePurchase to react to each
 * outcome.
 */
using DorreMex.Framework.Analytics;
using DorreMex.Framework.PatternsAndStructures;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace DorreMex.Framework.NativeTools
{
    public abstract class IAPManager<T> : SingletonMonoBehaviour<T>, IStoreListener where T: MonoBehaviour
    {
        #region ManagerData
        /// <summary>
        /// Result passed to OnRestorePurchase; every result except OK is paired with a count of 0.
        /// </summary>
        public enum RestorePurchaseResult
        {
            NotInitialized,
            CouldNotVerify,
            UnsupportedPlatform,
            OK,
        }
        #endregion

        #region Menu Access
        // Restore purchase buttons, hidden on Awake
        public List<GameObject>         m_RestorePurchasesButtons;
        #endregion

        #region Internal
        private IStoreController        m_StoreController;
        private IExtensionProvider      m_StoreExtensionProvider;
        /// <summary>
        /// True from a BuyProduct call until a purchase or a failure clears it; while it is false,
        /// every ProcessPurchase call is counted as a restore.
        /// </summary>
        private bool                    m_FromBuyProcess = false;
        /// <summary>
        /// Reset when each Apple restore starts and incremented for each restored transaction; read
        /// when the restore callback arrives.
        /// </summary>
        private int                     m_RestoredItemsCount = 0;
        #endregion

        #region Customization
        /// <summary>
        /// Set this to a callback that needs information about the purchase
        /// </summary>
        protected Action<bool>              m_CustomPurchaseCallback;
        #endregion

        #region Messages
        /// <summary>
        /// isRestore is true for any transaction delivered while no BuyProduct call is pending.
        /// </summary>
        protected abstract void OnPurchaseSuccess(Product product, bool isRestore);
        protected abstract void OnPurchaseFailed(PurchaseFailureReason reason);
        protected abstract void OnRestorePurchase(RestorePurchaseResult result, int productRestoredCount);
        #endregion

        #region Initialization
        public virtual void Awake()
        {
            // Hide restore purchase buttons
            for (int i = 0; i < m_RestorePurchasesButtons.Count; i++)
            {
                m_RestorePurchasesButtons[i].SetActive(false);
            }
        }

        public virtual void Start()
        {
            InitializePurchasing();
        }

        /// <summary>
        /// Returns at once after initialization. Before that, each call builds a fresh
        /// configuration, so calls repeated before the store answers start another initialization.
        /// </summary>
        public void InitializePurchasing()
        {
            // If we have already connected to Purchasing ...
            if (IsInitialized)
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            var catalog = ProductCatalog.LoadDefaultCatalog();

            foreach (var product in catalog.allProducts)
            {
                // Products with per-store IDs map each store to its own identifier; the rest use
                // the catalog id on every store.
                if (product.allStoreIDs.Count > 0)
                {
                    var ids = new IDs();
                    foreach (var storeID in product.allStoreIDs)
                    {
                        ids.Add(storeID.id, storeID.store);
                    }
                    builder.AddProduct(product.id, product.type, ids);
                }
                else
                {
                    builder.AddProduct(product.id, product.type);
                }
            }

            // Asynchronous: the store answers later through OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        public bool IsInitialized
        {
            get
            {
                // Only say we are initialized if both the Purchasing references are set.
                return m_StoreController != null && m_StoreExtensionProvider != null;
            }
        }

        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized)
            {
                // ... report the situation and stop restoring. Consider either
                // waiting longer, or retrying initialization.

                // Before we restore purchases let's init.
                InitializePurchasing();
                // NotInitialized is reported at once; the initialization started above does not
                // retry the restore when it finishes.
                Debug.LogError("RestorePurchases FAIL. Not initialized.");
                OnRestorePurchase(RestorePurchaseResult.NotInitialized, 0);
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // Reset before the asynchronous restore so that the count covers only this
                // restore.
                m_RestoredItemsCount = 0;

                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

                // Begin the asynchronous process of restoring purchases. 
                // The result from the optional Action<bool> will likely arrive before ProcessPurchase
                // If no more purchases are available to be restored, nothing will appear
                // on the screen, but the Action<bool> should arrive.
                apple.RestoreTransactions(RestoreTransactions);
            }
            else
            {
                // Otherwise ...
                Debug.LogError("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);

                OnRestorePurchase(RestorePurchaseResult.UnsupportedPlatform, 0);
            }
        }

        /// <summary>
        /// Reports whatever ProcessPurchase has counted up to the moment this callback runs; a
        /// false result reports CouldNotVerify with 0.
        /// </summary>
        private void RestoreTransactions(bool result)
        {
            if (result)
            {
                OnRestorePurchase(RestorePurchaseResult.OK, m_RestoredItemsCount);
            }
            else
            {
                OnRestorePurchase(RestorePurchaseResult.CouldNotVerify, 0);
            }
        }

        #endregion

        #region Transactions
        public void BuyProduct(string productId)
        {
            BuyProduct(productId, null);
        }

        /// <summary>
        /// Pass in your string id and this function 
        /// attempts to buy it over the Unity IAP API
        /// </summary>
        public void BuyProduct(string productId, Action<bool> customPurchaseCallback)
        {
            // Set before the initialization check; both failure paths below go through
            // OnPurchaseFailed, which clears it again.
            m_FromBuyProcess = true;
            m_CustomPurchaseCallback = customPurchaseCallback;
            if (IsInitialized)
            {
                Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    // Covers both an id the controller does not know and a product the store marks
                    // as unavailable.
                    OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                }
            }
            else
            {
                OnPurchaseFailed(null, PurchaseFailureReason.PurchasingUnavailable);
            }
        }

        /// <summary>
        /// Reads the controller directly, so it requires initialization; an unknown id logs an
        /// error and returns an empty string.
        /// </summary>
        public string GetPrice(string productID)
        {
            Product product = m_StoreController.products.WithID(productID);
            if (product == null)
            {
                Debug.LogError("Unknown product: " + productID);
                return string.Empty;
            }

            return product.metadata.localizedPriceString;
        }
        #endregion

        #region Listeners
        /// <summary>
        /// Keeps only the first set of references; a later successful initialization is ignored.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            if (!IsInitialized)
            {
                // Overall Purchasing system, configured with products for this application.
                m_StoreController = controller;
                // Store specific subsystem, for accessing device-specific store features.
                m_StoreExtensionProvider = extensions;
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError("OnInitializeFailed InitializationFailureReason:" + error);
        }

        /// <summary>
        /// Restore detection rests only on the flag: any purchase that arrives while no BuyProduct
        /// call is pending is treated as restored.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // When the user restores purchases, this will be called for each transaction
            if (!m_FromBuyProcess)
            {
                m_RestoredItemsCount++;
                OnPurchaseSuccess(args.purchasedProduct, true);
            }
            else
            { 
                // A product has been purchased by this user.
                OnPurchaseSuccess(args.purchasedProduct, false);

                // Purchase analytics are logged only for real buys, never for restores.
                Analytics.Analytics.LogPurchaseEvent(args.purchasedProduct);

                // Reset this so that a restore cannot trigger it
                m_FromBuyProcess = false;
            }

            // Return a flag indicating whether this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
            // saving purchased products to the cloud, and when that save is delayed. 
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Public store-listener overload that also handles BuyProduct's own failures; only the
        /// reason is forwarded to the subclass.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
            // this reason with the user.
            OnPurchaseFailed(failureReason);
            
            m_FromBuyProcess = false;
        }
        #endregion
    }
}
