/*
 * Wraps the SDK's incentivized ad for AdManager: Load fetches by tag, Show displays by tag, and
 * every SDK status string comes back through StatusReceiver. Shows and clicks are reported to the
 * manager for analytics and the full-screen timer. The result of a show reaches the game through
 * one reward callback: true when the video completes, or false when it is skipped or fails to
 * show, after a popup in those two cases.
 */
using Heyzap;
using DorreMex.Framework.Localization;
using System;
using UnityEngine;

namespace DorreMex.Framework.NativeTools.Ads
{
    public class AdRewardedVideo
    {
        /// <summary>
        /// Owning manager; it receives the seen, click and full-screen notifications.
        /// </summary>
        AdManager m_Manager;

        /// <summary>
        /// One callback shared by every show, set through AdManager.SetRewardCallback; each set
        /// replaces the previous one, and every reward outcome below invokes it.
        /// </summary>
        private                 Action<bool>            m_RewardCallback;
        #region Localization
        /// <summary>
        /// Localization keys; OnAdShowFailed and OnAdSkipped fall back to fixed English text when
        /// no LocalizationManager has been created.
        /// </summary>
        private const string c_OKText =                 "text_Native_OK";
        private const string c_RewardedAdSkipped =      "text_Native_AdSkipped";
        private const string c_RewardedAdSkippedMessage="text_Native_AdSkippedMessage";
        private const string c_RewardedAdError =        "text_Native_AdError";
        private const string c_RewardedAdErrorMessage = "text_Native_AdErrorMessage";
        #endregion

        public AdRewardedVideo(AdManager manager)
        {
            // Routes every incentivized-ad status to StatusReceiver on this instance.
            HZIncentivizedAd.SetDisplayListener(StatusReceiver);
            this.m_Manager = manager;
        }

        #region Controls
        public void Load(string tag = "default")
        {
            HZIncentivizedAd.Fetch(tag);
        }

        public void Show(string tag = "default")
        {
            HZIncentivizedShowOptions showOptions = new HZIncentivizedShowOptions()
            {
                Tag = tag
            };

            HZIncentivizedAd.ShowWithOptions(showOptions);
        }

        public void Hide ()
        {
            Debug.LogWarning("Cannot manually hide rewarded ads");
        }

        public void SetRewardCallback(Action<bool> rewardCallback)
        {
            m_RewardCallback = rewardCallback;
        }
        #endregion

        #region Internal
        /// <summary>
        /// A status string that matches no case is dropped without any reaction.
        /// </summary>
        private void StatusReceiver(string status, string tag)
        {
            switch (status)
            {
                case "show":
                    OnAdShown(tag);
                    break;
                case "hide":
                    OnAdHidden(tag);
                    break;
                case "click":
                    OnAdClicked(tag);
                    break;
                case "failed":
                    OnAdShowFailed(tag);
                    break;
                case "available":
                    OnAdLoaded(tag);
                    break;
                case "fetch_failed":
                    OnAdLoadingFailed(tag);
                    break;
                case "audio_starting":
                    OnAdAudioRequired(tag);
                    break;
                case "audio_finished":
                    OnAdAudioReleased(tag);
                    break;
                case "incentivized_result_complete":
                    OnAdRewarded(tag);
                    break;
                case "incentivized_result_incomplete":
                    OnAdSkipped(tag);
                    break;
            }
        }

        private void OnAdShown(string tag)
        {
            m_Manager.AdSeen(AdManager.AdType.RewardedVideo, tag);
            // Stamping here means a rewarded show also delays any full-screen ad that is gated by
            // CheckFullScreenTimeCondition.
            m_Manager.NotifyFullScreenAdDisplayed();
        }

        private void OnAdHidden(string tag)
        {
            
        }

        private void OnAdClicked(string tag)
        {
            m_Manager.AdClicked(AdManager.AdType.RewardedVideo, tag);
        }

        /// <summary>
        /// The defaults stay in English when localization is absent; the popup is shown before the
        /// callback is told that no reward was earned.
        /// </summary>
        private void OnAdShowFailed(string tag)
        {
            string promoTitle = "Ad Failed to Show";
            string promoText = "Ad Failed to Show";
            string action = "OK";

            if (LocalizationManager.IsCreated())
            {
                LocalizationManager localManager = LocalizationManager.Instance;
                promoTitle = localManager.Localize(c_RewardedAdError);
                promoText = localManager.Localize(c_RewardedAdErrorMessage);
                action = localManager.Localize(c_OKText);
            }

            PrimitiveNative.Instance.Popups.ShowPopup(promoTitle, promoText, action);

            m_RewardCallback(false);
        }

        private void OnAdLoaded(string tag)
        {

        }

        private void OnAdLoadingFailed(string tag)
        {

        }

        private void OnAdAudioRequired(string tag)
        {

        }

        private void OnAdAudioReleased(string tag)
        {

        }

        private void OnAdRewarded(string tag)
        {
            // Completion is the only path that grants the reward.
            m_RewardCallback(true);
        }

        private void OnAdSkipped(string tag)
        {
            string promoTitle = "Ad Skipped";
            string promoText = "Ad Skipped";
            string action = "OK";

            if (LocalizationManager.IsCreated())
            {
                LocalizationManager localManager = LocalizationManager.Instance;
                promoTitle = localManager.Localize(c_RewardedAdSkipped);
                promoText = localManager.Localize(c_RewardedAdSkippedMessage);
                action = localManager.Localize(c_OKText);
            }

            PrimitiveNative.Instance.Popups.ShowPopup(promoTitle, promoText, action);

            // A skip earns no reward, the same as a failed show.
            m_RewardCallback(false);
        }
        #endregion
    }
}
