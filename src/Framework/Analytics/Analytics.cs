/*
 * Wraps Unity Analytics custom events. Every public method builds a string-keyed parameter
 * dictionary and passes it to LogEvent(eventName, parameters), which is the only call that reaches
 * UnityEngine.Analytics. The banner, interstitial and rewarded ad methods share LogAdEvent, so all
 * six ad events carry the same four fields. The three rate-prompt answers share LogAskRate, so
 * they form one event told apart by its "answer" value. The class keeps no state, so its methods
 * can be called in any order.
 */
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace DorreMex.Framework.Analytics
{
    /// <summary>
    /// The framework's analytics events: each call sends one event, with its values, to the
    /// analytics backend.
    /// </summary>
    public static class Analytics
    {
        #region Attributes

        /// <summary>
        /// The backend receives these strings as event names, so renaming one sends later events
        /// under a different name than the events already recorded.
        /// </summary>
        private const string c_Event_Purchase = "purchase";
        private const string c_Event_GameServicesLogin = "game_services_login";
        private const string c_Event_AdBannerShown = "ad_banner_shown";
        private const string c_Event_AdBannerClicked = "ad_banner_clicked";
        private const string c_Event_AdInterstitialShown = "ad_interstitial_shown";
        private const string c_Event_AdInterstitialClicked = "ad_interstitial_clicked";
        private const string c_Event_AdRewardedShown = "ad_rewarded_shown";
        private const string c_Event_AdRewardedClicked = "ad_rewarded_clicked";
        private const string c_Event_UnlockedAchievement = "unlocked_achievement";
        private const string c_Event_SaveMe = "save_me";
        private const string c_Event_CompletedTutorial = "completed_tutorial";
        private const string c_Event_SkinUnlockCurrency = "skin_unlock_currency";
        private const string c_Event_Gift = "gift";
        private const string c_Event_ShareIntent = "share_intent";
        private const string c_Event_RateIntent = "rate_intent";
        private const string c_Event_AskRate = "ask_rate";

        #endregion

        #region Public methods

        public static void LogEvent(string eventName)
        {
            // An empty dictionary is passed rather than null, so the backend call always gets a
            // parameter object.
            LogEvent(eventName, new Dictionary<string, object>());
        }

        public static void LogEvent(string eventName, Dictionary<string, object> parameters)
        {
            // The name is fully qualified because, inside this namespace, a bare Analytics
            // resolves to this class instead of the Unity one.
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters);
        }

        public static void LogPurchaseEvent(Product product)
        {
            // product must be non-null with its definition and metadata set. The price goes out as
            // the store's localized display string, currency formatting included, so it is text
            // and not a number.
            LogEvent(c_Event_Purchase, new Dictionary<string, object>()
            {
                { "product_id", product.definition.id },
                { "price", product.metadata.localizedPriceString }
            });
        }

        public static void LogGameServicesLogin()
        {
            LogEvent(c_Event_GameServicesLogin);
        }

        public static void LogAdBannerShown(string tag, int sessions, int countThisSession, int countLifetime)
        {
            // Each ad method differs only in the event name it hands to LogAdEvent.
            LogAdEvent(c_Event_AdBannerShown, tag, sessions, countThisSession, countLifetime);
        }

        public static void LogAdBannerClicked(string tag, int sessions, int countThisSession, int countLifetime)
        {
            LogAdEvent(c_Event_AdBannerClicked, tag, sessions, countThisSession, countLifetime);
        }

        public static void LogAdInterstitialShown(string tag, int sessions, int countThisSession, int countLifetime)
        {
            LogAdEvent(c_Event_AdInterstitialShown, tag, sessions, countThisSession, countLifetime);
        }

        public static void LogAdInterstitialClicked(string tag, int sessions, int countThisSession, int countLifetime)
        {
            LogAdEvent(c_Event_AdInterstitialClicked, tag, sessions, countThisSession, countLifetime);
        }

        public static void LogAdRewardedShown(string tag, int sessions, int countThisSession, int countLifetime)
        {
            LogAdEvent(c_Event_AdRewardedShown, tag, sessions, countThisSession, countLifetime);
        }

        public static void LogAdRewardedClicked(string tag, int sessions, int countThisSession, int countLifetime)
        {
            LogAdEvent(c_Event_AdRewardedClicked, tag, sessions, countThisSession, countLifetime);
        }

        public static void LogUnlockedAchievementEvent(string achievement)
        {
            LogEvent(c_Event_UnlockedAchievement, new Dictionary<string, object>() { { "achievement", achievement } });
        }

        public static void LogSaveMe(int score)
        {
            // The score is sent under the key "level", so reports show it with that name.
            LogEvent(c_Event_SaveMe, new Dictionary<string, object>() { { "level", score } });
        }

        public static void LogCompletedTutorialEvent()
        {
            LogEvent(c_Event_CompletedTutorial);
        }

        public static void LogSkinUnlockCurrency(string skin)
        {
            LogEvent(c_Event_SkinUnlockCurrency, new Dictionary<string, object>() { { "skin", skin } });
        }

        public static void LogGift(int giftsLifetime, int baseReward, int multiplier)
        {
            LogEvent(c_Event_Gift, new Dictionary<string, object>()
            {
                { "index_lifetime", giftsLifetime },
                { "base_reward", baseReward },
                { "multiplier", multiplier }
            });
        }

        public static void LogShareIntentScore()
        {
            // The content field is fixed to "score", so every call sends the same parameter value.
            LogEvent(c_Event_ShareIntent, new Dictionary<string, object>() { { "content", "score" } });
        }

        public static void LogRateIntent()
        {
            LogEvent(c_Event_RateIntent);
        }

        public static void LogAskRateNow()
        {
            // Now, later and never map to the three buttons of a rate prompt and become the
            // "answer" value of one ask_rate event.
            LogAskRate("now");
        }

        public static void LogAskRateLater()
        {
            LogAskRate("later");
        }

        public static void LogAskRateNever()
        {
            LogAskRate("never");
        }

        #endregion

        #region Private methods

        /// <summary>
        /// For example, the third ad in the player's fifth session and twelfth overall sends
        /// session_index 5, count_session 3 and count_lifetime 12. The counts come from the caller,
        /// because this method only forwards them.
        /// </summary>
        private static void LogAdEvent(string eventName, string tag, int sessions, int countThisSession, int countLifetime)
        {
            LogEvent(eventName, new Dictionary<string, object>()
            {
                { "tag", tag },
                { "session_index", sessions },
                { "count_session", countThisSession },
                { "count_lifetime", countLifetime }
            });
        }

        private static void LogAskRate(string answer)
        {
            LogEvent(c_Event_AskRate, new Dictionary<string, object>() { { "answer", answer } });
        }

        #endregion
    }
}
