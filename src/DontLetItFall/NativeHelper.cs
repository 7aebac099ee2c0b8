/*
 * Wraps the platform services the game uses: rewarded ads, native popups, sharing, local
 * notifications, rating prompts, leaderboards and the no-ads purchase. Each public method gathers
 * localized text from LocalizationManager and passes it to a PrimitiveNative service, or starts an
 * ad or purchase whose callback grants rewards and logs analytics. The reward transform shared
 * between ShowCurrencyVideo and RewardCurrencyVideo tells the star burst where to appear.
 */
using System;
using DorreMex.Framework.Analytics;
using DorreMex.Framework.Localization;
using DorreMex.Framework.NativeTools;
using DorreMex.Framework.NativeTools.Ads;
using DorreMex.Framework.PatternsAndStructures;
using UnityEngine;

namespace DorreMex.DontLetItFall
{
    public class NativeHelper : MonoBehaviour
    {
        private const string c_SaveMeAdTag = "save_me";
        public const string c_CurrencyAdTag = "currency";
        public const string c_BonusSpinAdTag = "bonus_spin";
        /// <summary>
        /// Stars granted for each completed currency video.
        /// </summary>
        private const int c_VideoCurrencyValue = 30;

        private const string c_Analytics_Event_GetCurrency = "get_currency";
        /// <summary>
        /// Stored by ShowCurrencyVideo so the later reward callback knows where to spawn the star
        /// burst.
        /// </summary>
        private Transform m_RewardRefTransform;

        #region Popups

        private const string c_YesTextID = "text_Native_Yes";
        private const string c_NoTextID = "text_Native_No";
        private const string c_QuitTitleID = "Text_BackButton_Title";
        private const string c_QuitDescriptionID = "Text_BackButton_Description";

        #endregion

        #region Share
        private const string c_ShareTitleID = "text_Native_Share";
        private const string c_ShareContentID = "text_Native_ShareMessage";
        private const string c_ShareURL = "https://share.example/game";

        [Header("Share")]
        public Polaroid m_Polaroid;
        public Texture2D m_DefaultSharePicture;
        #endregion Share

        #region Notification

        [Header("Notification")]
        public Texture2D m_SmallIconNotification;

        /// <summary>
        /// A fixed ID, so scheduling again replaces the previous wheel notification.
        /// </summary>
        private const int c_WheelNotificationID = 0;
        private const string c_NotificationTitleID = "text_Notification_Title";
        private const string c_NotificationContentID = "text_Notification_Description";

        #endregion
        #region Rate
        private const string c_iTunesAppID = "YOUR_ITUNES_APP_ID";
        private const string c_PlayStoreAppID = "YOUR_PLAY_STORE_APP_ID";

        private const string c_RateTitleID = "text_Native_Rate";
        private const string c_RateContentID = "text_Native_RateMessage";
        private const string c_RateYes = "text_Native_RateYes";
        private const string c_RateNever = "text_Native_RateNever";
        private const string c_RateLater = "text_Native_RateLater";

        #endregion Rate

        private const string c_LeaderboardID = "YOUR_LEADERBOARD_ID";
        private const string c_NoAdsIapTag = "noads_starpack";

        #region No Ads
        public Transform m_NoAdsLobbyButtonTransform;
        public WatchOrNoAdsButton m_WatchOrNoAdsBehaviour;
        #endregion No Ads

        public void ShowSaveMeAd(Action<bool> callback)
        {
            ShowRewardedAd(callback, c_SaveMeAdTag);
        }

        public void ShowCurrencyAd(Action<bool> callback)
        {
            ShowRewardedAd(callback, c_CurrencyAdTag);
        }

        public void ShowBonusSpinAd(Action<bool> callback)
        {
            ShowRewardedAd(callback, c_BonusSpinAdTag);
        }

        /// <summary>
        /// The ad is shown before the reward callback is registered; the callback receives whether
        /// the video earned its reward.
        /// </summary>
        private void ShowRewardedAd(Action<bool> callback, string tag)
        {
            AdManager manager = AdManager.Instance;

            manager.ShowAd(AdManager.AdType.RewardedVideo, tag);
            manager.SetRewardCallback(callback);
        }

        public void ShowCurrencyVideo(Transform t)
        {
            m_RewardRefTransform = t;

            ShowCurrencyAd(RewardCurrencyVideo);
        }

        /// <summary>
        /// A failed or skipped video grants nothing and logs nothing.
        /// </summary>
        private void RewardCurrencyVideo(bool success)
        {
            if (success)
            {
                // On success the profile gains 30 stars, a burst of the same size appears at the
                // stored transform, and the event is logged.
                PlayerProfile.GetInstance().AddCurrency(c_VideoCurrencyValue, true, false);
                StarCanvasBehaviour.Instance.SpawnBurst(c_VideoCurrencyValue, m_RewardRefTransform.position);
                Analytics.LogEvent(c_Analytics_Event_GetCurrency);
            }
        }

        public void DisplayQuitPopup()
        {
            LocalizationManager manager = LocalizationManager.Instance;

            // Yes quits the application; No runs an empty action, so the popup just closes.
            PrimitiveNative.Instance.Popups.ShowPopup(manager.Localize(c_QuitTitleID), manager.Localize(c_QuitDescriptionID), manager.Localize(c_YesTextID),

           () => Application.Quit()
           ,
            manager.Localize(c_NoTextID), () => { }
            );
        }

        public void Share()
        {
            LocalizationManager manager = LocalizationManager.Instance;

            bool isBest;

            // Fills the SCORE and STOREURL placeholders in the localized share message;
            // GetLastScore also reports whether that score was a new best.
            var stringTable = new System.Collections.Generic.Dictionary<string, string>()
            {
                { "SCORE", GameController.Instance.GetLastScore(out isBest).ToString() },
                { "STOREURL", c_ShareURL}
            };

            Analytics.LogShareIntentScore();

            // The latest polaroid screenshot is shared only for a best score; otherwise the
            // default picture is used.
            PrimitiveNative.Instance.SocialSharing.ShareImageWithCaption(manager.Localize(c_ShareTitleID), manager.Localize(c_ShareContentID, stringTable),
                isBest == true ? m_Polaroid.GetLastScreenshot() : m_DefaultSharePicture
                );
        }

        /// <summary>
        /// Initialises the notification channel, cancels any pending wheel notification and
        /// schedules a new one time seconds from now in local time; for example, 3600 means one
        /// hour ahead.
        /// </summary>
        public void ShootWheelNotification(int time)
        {
            LocalizationManager manager = LocalizationManager.Instance;
            var notificationInstance = PrimitiveNative.Instance.LocalNotifications;

            notificationInstance.Initialize("dont_let_it_fall", "Don't Let It Fall", "Don't Let It Fall Notifications");
            notificationInstance.CancelNotification(c_WheelNotificationID);
            notificationInstance.ScheduleNotification(c_WheelNotificationID, manager.Localize(c_NotificationTitleID), manager.Localize(c_NotificationContentID), m_SmallIconNotification, null,
                DateTime.Now.AddSeconds(time));
        }

        public void AskRate()
        {
            // The popup appears only while the profile says to ask. The rated and never choices
            // both call HasRatedGame, while later only logs.
            if (PlayerProfile.GetInstance().ShouldAskToRate)
            {
                LocalizationManager manager = LocalizationManager.Instance;
                var popupsInstance = PrimitiveNative.Instance.Popups;

                popupsInstance.ShowRatePopup(c_PlayStoreAppID, manager.Localize(c_RateTitleID), manager.Localize(c_RateContentID), manager.Localize(c_RateYes)
                    , RatedCallback, manager.Localize(c_RateNever), NotRatedCallback, manager.Localize(c_RateLater), LaterCallback);
            }
        }

        /// <summary>
        /// Records the rating on the profile and logs it before opening the store page built from
        /// the store ID.
        /// </summary>
        public void Rate()
        {
            PlayerProfile.GetInstance().HasRatedGame();
            Analytics.LogRateIntent();

            Application.OpenURL("market://details?id=" + c_PlayStoreAppID);
        }

        private void RatedCallback()
        {
            Analytics.LogAskRateNow();
            PlayerProfile.GetInstance().HasRatedGame();
        }

        private void LaterCallback()
        {
            Analytics.LogAskRateLater();
        }

        private void NotRatedCallback()
        {
            Analytics.LogAskRateNever();
            PlayerProfile.GetInstance().HasRatedGame();
        }

        /// <summary>
        /// Authenticates only when game services are enabled on the profile; a successful login
        /// then submits the best score.
        /// </summary>
        public void InitializeGameServices()
        {
            if (DorreMex.Framework.Save.BasePlayerProfile.Instance.GameServicesEnabled)
            {
                PrimitiveNative.Instance.GameServices.Authenticate(GameServicesAuthCallback);
            }
        }

        /// <summary>
        /// Shares the authentication callback, so a successful result also resubmits the best
        /// score.
        /// </summary>
        public void ShowLeaderboards()
        {
            PrimitiveNative.Instance.GameServices.ShowLeaderboards(GameServicesAuthCallback);
        }

        private void GameServicesAuthCallback(bool success)
        {
            if (success)
            {
                SendScore(PlayerProfile.GetInstance().BestScore);
            }
        }

        public void SendScore(int score)
        {
            // Reports with no callback, so the result of the submission is not observed.
            PrimitiveNative.Instance.GameServices.ReportScore(score, c_LeaderboardID, null);
        }

        public void BuyNoAdsLobby()
        {
            GameIAPManager.Instance.BuyProduct(c_NoAdsIapTag, NoAdsCallback);
        }

        /// <summary>
        /// On a successful purchase, spawns the pack's star burst at the lobby button and swaps the
        /// watch or no-ads widget.
        /// </summary>
        private void NoAdsCallback(bool success)
        {
            if (success)
            {
                SingletonMonoBehaviour<StarCanvasBehaviour>.Instance.SpawnBurst(GameIAPManager.c_IAP_NoAdsPackValue, m_NoAdsLobbyButtonTransform.position);
                m_WatchOrNoAdsBehaviour.Swap(true);
            }
        }
    }
}
