/*
 * Turns store purchase outcomes into game effects and localized popups. The base IAP manager calls
 * OnPurchaseSuccess, OnPurchaseFailed and OnRestorePurchase. This subclass maps product ids to
 * rewards on the player profile, the ad manager and the two store canvases, then shows a native
 * popup built from localization keys. Awake must finish before any of these handlers run, because
 * each of them reads the localization manager it caches. The purchase handlers finish by passing
 * the outcome to the callback field held by the base, when one is set.
 */
using DorreMex.Framework.Save;
using DorreMex.Framework.NativeTools;
using DorreMex.Framework.Localization;
using DorreMex.Framework.NativeTools.Ads;

namespace DorreMex.DontLetItFall
{
    public class GameIAPManager : IAPManager<GameIAPManager>
    {
        /// <summary>
        /// The store canvas behaviour.
        /// </summary>
        public StoreCanvasBehaviour m_StoreCanvas;

        /// <summary>
        /// The custo canvas behaviour.
        /// </summary>
        public CustoCanvasBehaviour m_CustoCanvas;

        /// <summary>
        /// Star amounts granted per product, passed to PlayerProfile.AddCurrency in
        /// OnPurchaseSuccess.
        /// </summary>
        public const int c_IAP_SmallStarPackValue = 300;
        public const int c_IAP_BigStarPackValue = 700;
        public const int c_IAP_NoAdsPackValue = 1500;


        /// <summary>
        /// Product ids compared against product.definition.id in OnPurchaseSuccess; a product whose
        /// id matches none of these grants nothing, though the success popup still shows.
        /// </summary>
        public const string c_IAP_DoubleStars = "doublestars";
        public const string c_IAP_SmallStarPack = "stars_pack1";
        public const string c_IAP_BigStarPack = "stars_pack2";
        public const string c_IAP_NoAdsStarPack = "noads_starpack";

        /// <summary>
        /// Localization keys, resolved through LocalizationManager.Localize each time a popup is
        /// built.
        /// </summary>
        private const string c_PurchaseSuccessTitle = "text_Native_PurchaseSuccess";
        private const string c_PurchaseSuccessContent = "text_Native_PurchaseSuccessContent";

        private const string c_RestoreSuccessText = "text_Native_RestoreSuccess";
        private const string c_RestoreFailedText = "text_Native_RestoreFailed";
        private const string c_OKText = "text_Native_OK";

        private const string c_PurchaseFailedText = "text_Native_PurchaseFailed";
        private const string c_PurchaseErrorTitle = "text_Native_PurchaseError";
        private const string c_PurchaseErrorMessage = "text_Native_PurchaseError_Message";

        /// <summary>
        /// One body key per failure reason handled in OnPurchaseFailed.
        /// </summary>
        private const string c_PurchaseFailedServiceUnavailable = "text_Native_PurchaseFailed_ServiceUnavailable";
        private const string c_PurchaseFailedPurchaseInProgress = "text_Native_PurchaseFailed_PurchaseAlreadyInProgress";
        private const string c_PurchaseFailedProductUnavailable = "text_Native_PurchaseFailed_ProductUnavailable";
        private const string c_PurchaseFailedValidationReceipt = "text_Native_PurchaseFailed_ValidationReceipt";
        private const string c_PurchaseFailedCancel = "text_Native_PurchaseFailed_Cancel";
        private const string c_PurchaseFailedPaymentMethod = "text_Native_PurchaseFailed_PaymentMethod";
        private const string c_PurchaseFailedUnknownError = "text_Native_PurchaseFailed_UnknownError";
        
        /// <summary>
        /// Body keys for OnRestorePurchase; the NotInitialized key also serves the CouldNotVerify
        /// result.
        /// </summary>
        private const string c_RestoreFailedNotInitialized = "text_Native_RestoreFailed_NotInitialized";
        private const string c_RestoreFailedPlatform = "text_Native_RestoreFailed_Platform";
        private const string c_RestoreFailedNoPurchases = "text_Native_RestoreFailed_NoPurchases";
        private const string c_RestoreSuccessAllRestored = "text_Native_RestoreSuccess_AllRestored";

        /// <summary>
        /// Cached in Awake; the ad manager must sit on the same GameObject, or GetComponent yields
        /// null and RemoveAds in the no-ads purchase fails on a null reference.
        /// </summary>
        private AdManager m_AdManager;
        private LocalizationManager m_LocalizationManager;

        public override void Awake()
        {
            // The base Awake runs before the lookups; an override that dropped this call would
            // skip the base class's own setup.
            base.Awake();

            m_AdManager = GetComponent<AdManager>();
            m_LocalizationManager = LocalizationManager.Instance;
        }

        protected override void OnPurchaseFailed(UnityEngine.Purchasing.PurchaseFailureReason reason)
        {
            var popups = PrimitiveNative.Instance.Popups;

            string failureMessage = string.Empty;
            // Picks the body text from the reason; a reason without a case keeps the initial
            // value, while the title and button text are still shown.
            switch (reason)
            {
                case UnityEngine.Purchasing.PurchaseFailureReason.PurchasingUnavailable:
                    failureMessage = m_LocalizationManager.Localize(c_PurchaseFailedServiceUnavailable);
                    break;
                case UnityEngine.Purchasing.PurchaseFailureReason.ExistingPurchasePending:
                    failureMessage = m_LocalizationManager.Localize(c_PurchaseFailedPurchaseInProgress);
                    break;
                case UnityEngine.Purchasing.PurchaseFailureReason.ProductUnavailable:
                    failureMessage = m_LocalizationManager.Localize(c_PurchaseFailedProductUnavailable);
                    break;
                case UnityEngine.Purchasing.PurchaseFailureReason.SignatureInvalid:
                    failureMessage = m_LocalizationManager.Localize(c_PurchaseFailedValidationReceipt);
                    break;
                case UnityEngine.Purchasing.PurchaseFailureReason.UserCancelled:
                    failureMessage = m_LocalizationManager.Localize(c_PurchaseFailedCancel);
                    break;
                case UnityEngine.Purchasing.PurchaseFailureReason.PaymentDeclined:
                    failureMessage = m_LocalizationManager.Localize(c_PurchaseFailedPaymentMethod);
                    break;
                case UnityEngine.Purchasing.PurchaseFailureReason.Unknown:
                    failureMessage = m_LocalizationManager.Localize(c_PurchaseFailedUnknownError);
                    break;
            }

            popups.ShowPopup(
                m_LocalizationManager.Localize(c_PurchaseFailedText),
                failureMessage,
                m_LocalizationManager.Localize(c_OKText),
                null);

            // The failure reaches the caller only after the popup request, and only when a
            // callback is set; the null check avoids invoking an unset delegate.
            if(m_CustomPurchaseCallback != null)
            {
                m_CustomPurchaseCallback(false);
            }
        }

        protected override void OnPurchaseSuccess(UnityEngine.Purchasing.Product product, bool isRestore)
        {
            var popups = PrimitiveNative.Instance.Popups;
            var profile = PlayerProfile.GetInstance();

            // Rewards depend on the product id: the no-ads pack removes ads, refreshes the store
            // and adds 1500 stars, notifying currency listeners only when isRestore is true; the
            // star packs add 300 or 700 and save without notifying; double stars sets the saved
            // flag and refreshes both canvases so their displays reflect it.
            switch (product.definition.id)
            {
                case c_IAP_NoAdsStarPack:
                    m_AdManager.RemoveAds();
                    m_StoreCanvas.Refresh();
                    profile.AddCurrency(c_IAP_NoAdsPackValue, true, isRestore);
                    break;
                case c_IAP_SmallStarPack:
                    profile.AddCurrency(c_IAP_SmallStarPackValue, true, false);
                    break;
                case c_IAP_BigStarPack:
                    profile.AddCurrency(c_IAP_BigStarPackValue, true, false);
                    break;
                case c_IAP_DoubleStars:
                    profile.PurchaseStarsDoubled();
                    m_StoreCanvas.Refresh();
                    m_CustoCanvas.RefreshDoubleStars();
                    break;
            }

            // The success popup and the true callback follow every id, including ids that no case
            // handles.
            popups.ShowPopup(
                m_LocalizationManager.Localize(c_PurchaseSuccessTitle),
                m_LocalizationManager.Localize(c_PurchaseSuccessContent),
                m_LocalizationManager.Localize(c_OKText),
                null);

            if (m_CustomPurchaseCallback != null)
            {
                m_CustomPurchaseCallback(true);
            }
        }

        protected override void OnRestorePurchase(IAPManager<GameIAPManager>.RestorePurchaseResult result, int productRestoredCount)
        {
            var popups = PrimitiveNative.Instance.Popups;

            // Each result picks its popup; a result with no case shows nothing, and restore never
            // calls the purchase callback.
            switch (result)
            {
                case IAPManager<GameIAPManager>.RestorePurchaseResult.NotInitialized:
                // Both results share the not-initialized message under the restore-failed title.
                case IAPManager<GameIAPManager>.RestorePurchaseResult.CouldNotVerify:
                    popups.ShowPopup(
                    m_LocalizationManager.Localize(c_RestoreFailedText),
                    m_LocalizationManager.Localize(c_RestoreFailedNotInitialized),
                    m_LocalizationManager.Localize(c_OKText),
                    null);
                    break;

                case IAPManager<GameIAPManager>.RestorePurchaseResult.UnsupportedPlatform:
                    popups.ShowPopup(
                    m_LocalizationManager.Localize(c_RestoreFailedText),
                    m_LocalizationManager.Localize(c_RestoreFailedPlatform),
                    m_LocalizationManager.Localize(c_OKText),
                    null);
                    break;

                case IAPManager<GameIAPManager>.RestorePurchaseResult.OK:
                    // An OK result with zero products is shown to the player as a failure, with
                    // the restore-failed title and the no-purchases body; one or more restored
                    // products, for example 2, show the success title instead.
                    if(productRestoredCount == 0)
                    {
                        popups.ShowPopup(
                        m_LocalizationManager.Localize(c_RestoreFailedText),
                        m_LocalizationManager.Localize(c_RestoreFailedNoPurchases),
                        m_LocalizationManager.Localize(c_OKText),
                        null);
                    }
                    else
                    {
                        popups.ShowPopup(
                        m_LocalizationManager.Localize(c_RestoreSuccessText),
                        m_LocalizationManager.Localize(c_RestoreSuccessAllRestored),
                        m_LocalizationManager.Localize(c_OKText),
                        null);
                    }
                    break;
            }
        }
    }
}
