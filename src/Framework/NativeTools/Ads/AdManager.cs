/*
 * Runs the app's ad layer on the Heyzap SDK. Awake reads the player profile, starts the SDK, then
 * builds one helper object per ad type that is enabled in the config; every type except rewarded
 * video is also skipped when ads were removed by purchase. Callers drive ads by AdType through
 * LoadAd, ShowAd and HideAd, which dispatch to those helpers. Helpers report back through the
 * internal AdSeen, AdClicked and NotifyFullScreenAdDisplayed hooks, so session counters, profile
 * lifetime counts and the shared full-screen timestamp all live here. The player profile must be
 * initialized before Awake runs, since AdsRemoved reads it.
 */
using Heyzap;
using DorreMex.Framework.Analytics;
using DorreMex.Framework.EditorTools;
using DorreMex.Framework.Extensions;
using DorreMex.Framework.PatternsAndStructures;
using DorreMex.Framework.Save;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorreMex.Framework.NativeTools.Ads
{
    public class AdManager : SingletonMonoBehaviour<AdManager>
    {
        public enum AdType
        {
            Banner,
            StaticInterstitial,
            VideoInterstitial,
            RewardedVideo
        };

        /// <summary>
        /// Receives an SDK status string together with the tag of the ad it concerns; only the
        /// banner path accepts one, through SetCustomAdReceiver.
        /// </summary>
        public delegate void AdCustomStatusReceiver(string status, string tag);

        #region Config

        [Header("Config")]
        public string m_PublisherID;
        public bool m_DisplayAdTester;

        [Header("Banners")]
        public bool m_EnableBanners = false;
        public bool m_ShowBannerOnLoad = false;

        [Header("Static Interstitials")]
        public bool m_EnableStaticInterstitials = false;
        /// <summary>
        /// Passed by value to the static interstitial helper when it is created, so changing this
        /// field afterwards does not reach an existing helper.
        /// </summary>
        public int m_StaticInterstitialCount = 0;

        [Header("Video Interstitials")]
        public bool m_EnableVideoInterstitials = false;
        public int m_VideoInterstitialCount = 0;

        [Header("Rewarded Ads")]
        public bool m_EnableRewardedAds = false;

        [Header("Full Screen Ads")]
        public bool m_FirstFullScreenRegardlessOfTime = false;
        /// <summary>
        /// Minimum gap between full-screen ads, compared against a difference of ToTimestamp
        /// values; the comparison is strict, so an ad at exactly the gap is still held back.
        /// </summary>
        public float m_TimeBetweenFullScreenAds = 60f;

        [Header("Stats")]
        public bool m_RecordStats = false;

        [Header("Test")]
        public List<string> m_TestDevices;
        #endregion

        #region Internal
        private AdBanner                    m_Banner;
        private AdInterstitial              m_StaticInterstitial;
        private AdInterstitial              m_VideoInterstitial;

        private AdRewardedVideo             m_RewardedVideo;

        /// <summary>
        /// Shared by every full-screen ad type, so a show of one type delays the others; set at
        /// startup by InitializeTimeConditions and on each full-screen show.
        /// </summary>
        private int                         m_LastFullScreenAdTimeStamp;

        /// <summary>
        /// Per-run counters that start at 0 whenever this component is created; lifetime totals are
        /// kept in the player profile instead.
        /// </summary>
        int m_BannersSeenThisSession;
        int m_BannersClickedThisSession;
        int m_InterstitialsSeenThisSession;
        int m_InterstitialsClickedThisSession;
        int m_RewardedVideosSeenThisSession;
        int m_RewardedVideosClickedThisSession;

        #endregion
        #region Player Profile
        /// <summary>
        /// Scene objects deactivated when ads are found removed at startup or are removed by
        /// purchase; more can be added at runtime with RegisterNoAdsElements.
        /// </summary>
        public List<GameObject>             m_NoAdsElements;

        private BasePlayerProfile           m_Profile;
        #endregion

        #region Init
        public void Awake()
        {
            // Must come first: AdsRemoved reads m_Profile, and every creation check below depends
            // on it.
            LoadAdProfile();

            HeyzapAds.Start(m_PublisherID, HeyzapAds.FLAG_NO_OPTIONS);

            // Create components

            if (!AdsRemoved && m_EnableBanners)
            {
                // The banner helper exists only when banners are enabled and ads are not removed;
                // later banner calls assume it exists.
                m_Banner = new AdBanner(this, "bottom");

                // Show at beginning
                if (m_ShowBannerOnLoad)
                {
                    ShowAd(AdType.Banner, "default");
                }
            }

            if (!AdsRemoved && m_EnableStaticInterstitials)
            {
                // Unlike the video interstitial below, no Load is issued here, so the first fetch
                // of a static interstitial waits for a LoadAd call.
                m_StaticInterstitial = new AdInterstitial(this, false, m_StaticInterstitialCount);
            }

            if (!AdsRemoved && m_EnableVideoInterstitials)
            {
                m_VideoInterstitial = new AdInterstitial(this, true, m_VideoInterstitialCount);
                m_VideoInterstitial.Load("default");
            }

            // Rewarded video ignores AdsRemoved, so a player who removed ads can still opt in to
            // watch for rewards.
            if (m_EnableRewardedAds)
            {
                m_RewardedVideo = new AdRewardedVideo(this);

                // load  first
                m_RewardedVideo.Load("default");
            }
            
            // Stamps now unless m_FirstFullScreenRegardlessOfTime is set; with a gap of 60, the
            // first full-screen ad then waits until the timestamp has advanced by more than 60.
            InitializeTimeConditions();

            for (int i = 0; i < m_TestDevices.Count; i++)
            {

            }
        }

        /// <summary>
        /// Starts the SDK again with the same publisher ID and flag that Awake uses.
        /// </summary>
        public void StartHeyzap()
        {
            HeyzapAds.Start(m_PublisherID, HeyzapAds.FLAG_NO_OPTIONS);
        }

        public void DisplayTester()
        {
            HeyzapAds.ShowMediationTestSuite();
        }

        #endregion
        #region RemoveAds
        /// <summary>
        /// Read straight from the profile on every access, so a removal made through RemoveAds
        /// takes effect at the very next check.
        /// </summary>
        public bool AdsRemoved
        {
            get
            {
                return m_Profile.AdsRemoved;
            }
        }
        private void LoadAdProfile()
        {
            m_Profile = BasePlayerProfile.Instance;

            // If the profile is not initialized, only the error is logged: m_Profile is still kept
            // and no elements are deactivated.
            if (m_Profile.IsInitialized)
            {
                if (AdsRemoved)
                {
                    RemoveNoAdsElements();
                }
            }
            else
            {
                Debug.LogError("Trying to load ad profile before player profile is loaded");
            }
        }
        /// <summary>
        /// Records the removal in the profile first, so later AdsRemoved checks block banners and
        /// interstitials while rewarded video stays available.
        /// </summary>
        public void RemoveAds()
        {
            m_Profile.RemoveAds();
            RemoveNoAdsElements();

            // Hide banner if currently showing
            if (m_Banner != null)
            {
                // Hidden directly rather than through HideAd, because AdsRemoved is now true and
                // HideAd would skip the banner.
                m_Banner.Hide();
            }
        }
        public void RegisterNoAdsElements(GameObject o)
        {
            // Only adds the object; it is deactivated the next time RemoveNoAdsElements runs, even
            // if ads are already removed.
            m_NoAdsElements.Add(o);
        }
        private  void RemoveNoAdsElements()
        {
            for (int i = 0; i < m_NoAdsElements.Count; i++)
            {
                m_NoAdsElements[i].SetActive(false);
            }
        }
        #endregion

        #region Ad Controls
        /// <summary>
        /// Each non-rewarded case is skipped when ads are removed. Every case calls its helper, and
        /// helpers exist only for types enabled in the config, so only those types may be
        /// requested.
        /// </summary>
        public void LoadAd(AdType adType, string tag = "default")
        {
            switch (adType)
            {
                case AdType.Banner:
                    if (!AdsRemoved) 
                    { 
                        m_Banner.Load(tag);
                    }
                    break;
                case AdType.StaticInterstitial:
                    if (!AdsRemoved)
                    {
                        m_StaticInterstitial.Load(tag);
                    }
                    break;
                case AdType.VideoInterstitial:
                    if (!AdsRemoved)
                    {
                        m_VideoInterstitial.Load(tag);
                    }
                    break;
                case AdType.RewardedVideo:
                    m_RewardedVideo.Load(tag);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Uses the same gating as LoadAd; Awake also calls this for the banner when
        /// m_ShowBannerOnLoad is set.
        /// </summary>
        public void ShowAd(AdType adType, string tag = "default")
        {
            switch (adType)
            {
                case AdType.Banner:
                    if (!AdsRemoved)
                    {
                        m_Banner.Show(tag);
                    }
                    break;
                case AdType.StaticInterstitial:
                    if (!AdsRemoved)
                    {
                        m_StaticInterstitial.Show(tag);
                    }
                    break;
                case AdType.VideoInterstitial:
                    if (!AdsRemoved)
                    {
                        m_VideoInterstitial.Show(tag);
                    }
                    break;
                case AdType.RewardedVideo:
                    m_RewardedVideo.Show(tag);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// For rewarded video this reaches a helper whose Hide only logs a warning.
        /// </summary>
        public void HideAd(AdType adType)
        {
            switch (adType)
            {
                case AdType.Banner:
                    if (!AdsRemoved)
                    {
                        m_Banner.Hide();
                    }
                    break;
                case AdType.StaticInterstitial:
                    if (!AdsRemoved)
                    {
                        m_StaticInterstitial.Hide();
                    }
                    break;
                case AdType.VideoInterstitial:
                    if (!AdsRemoved)
                    {
                        m_VideoInterstitial.Hide();
                    }
                    break;
                case AdType.RewardedVideo:
                    m_RewardedVideo.Hide();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only banners accept a custom receiver; any other type matches no case and is ignored.
        /// </summary>
        public void SetCustomAdReceiver(AdType adType, AdCustomStatusReceiver receiver)
        {
             switch (adType)
            {
                case AdType.Banner:
                    if (!AdsRemoved)
                    {
                        m_Banner.SetAdCustomStatusReceiver(receiver);
                    }
                    break;
            }
        }

        /// <summary>
        /// Replaces the single reward callback. Each rewarded show then reports true on completion,
        /// and false on a skip or a failed show.
        /// </summary>
        public void SetRewardCallback(Action<bool> rewardCallback)
        {
            m_RewardedVideo.SetRewardCallback(rewardCallback);
        }
        #endregion

        #region Time
        
        /// <summary>
        /// Will stop other full screen ads from appearing
        /// </summary>
        internal void NotifyFullScreenAdDisplayed()
        {
            // Records the show time that CheckFullScreenTimeCondition measures from.
            m_LastFullScreenAdTimeStamp = DateTime.Now.ToTimestamp();
        }

        /// <summary>
        /// True only when more than m_TimeBetweenFullScreenAds has passed since the last stamp. For
        /// example, with a gap of 60 and a stamp of 1000, the check passes at 1061 but not at 1060.
        /// </summary>
        internal bool CheckFullScreenTimeCondition()
        {
            return (DateTime.Now.ToTimestamp() - m_LastFullScreenAdTimeStamp) > m_TimeBetweenFullScreenAds;
        }

        /// <summary>
        /// A stamp of 0 makes the first difference equal to the whole current timestamp; otherwise
        /// the gap is counted from startup.
        /// </summary>
        private void InitializeTimeConditions()
        {
            if (m_FirstFullScreenRegardlessOfTime)
            {
                m_LastFullScreenAdTimeStamp = 0;
            } else
            {
                m_LastFullScreenAdTimeStamp = DateTime.Now.ToTimestamp();
            }
        }

        #endregion
        #region EditorTools

        /// <summary>
        /// These integer overloads let editor tooling pick an AdType by its ordinal (0 Banner, 1
        /// StaticInterstitial, 2 VideoInterstitial, 3 RewardedVideo), and each uses the default
        /// tag.
        /// </summary>
        [EnumAction(typeof(AdType))]
        public void LoadAd(int adType)
        {
            LoadAd((AdType)adType);
        }

        [EnumAction(typeof(AdType))]
        public void ShowAd(int adType)
        {
            ShowAd((AdType)adType);
        }

        [EnumAction(typeof(AdType))]
        public void HideAd(int adType)
        {
            HideAd((AdType)adType);
        }



        #endregion
        #region Analytics
        /// <summary>
        /// Increments the session counter before logging, so the first banner of a run logs 1. Both
        /// interstitial kinds share one session counter and the same profile and log calls.
        /// </summary>
        internal void AdSeen(AdType type, string tag)
        {
            switch(type)
            {
                case AdType.Banner:
                    m_BannersSeenThisSession++;
                    m_Profile.SeenBanner();
                    Analytics.Analytics.LogAdBannerShown(tag, m_Profile.Sessions, m_BannersSeenThisSession, m_Profile.BannersSeenLifetime);
                    break;
                case AdType.StaticInterstitial:
                    m_InterstitialsSeenThisSession++;
                    m_Profile.SeenInterstitial();
                    Analytics.Analytics.LogAdInterstitialShown(tag, m_Profile.Sessions, m_InterstitialsSeenThisSession, m_Profile.InterstitialsSeenLifetime);
                    break;
                case AdType.VideoInterstitial:
                    m_InterstitialsSeenThisSession++;
                    m_Profile.SeenInterstitial();
                    Analytics.Analytics.LogAdInterstitialShown(tag, m_Profile.Sessions, m_InterstitialsSeenThisSession, m_Profile.InterstitialsSeenLifetime);
                    break;
                case AdType.RewardedVideo:
                        m_RewardedVideosSeenThisSession++;
                        m_Profile.SeenRewardedVideo();
                        Analytics.Analytics.LogAdRewardedShown(tag, m_Profile.Sessions, m_RewardedVideosSeenThisSession, m_Profile.RewardedVideosSeenLifetime);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Mirrors AdSeen for clicks; a value outside the four cases matches nothing and is
        /// ignored.
        /// </summary>
        internal void AdClicked(AdType type, string tag)
        {
            switch (type)
            {
                case AdType.Banner:
                    m_BannersClickedThisSession++;
                    m_Profile.ClickedBanner();
                    Analytics.Analytics.LogAdBannerClicked(tag, m_Profile.Sessions, m_BannersClickedThisSession, m_Profile.BannersClickedLifetime);
                    break;
                case AdType.StaticInterstitial:
                    m_InterstitialsClickedThisSession++;
                    m_Profile.ClickedInterstitial();
                    Analytics.Analytics.LogAdInterstitialClicked(tag, m_Profile.Sessions, m_InterstitialsClickedThisSession, m_Profile.InterstitialsClickedLifetime);
                    break;
                case AdType.VideoInterstitial:
                    m_InterstitialsClickedThisSession++;
                    m_Profile.ClickedInterstitial();
                    Analytics.Analytics.LogAdInterstitialClicked(tag, m_Profile.Sessions, m_InterstitialsClickedThisSession, m_Profile.InterstitialsClickedLifetime);
                    break;
                case AdType.RewardedVideo:
                        m_RewardedVideosClickedThisSession++;
                        m_Profile.ClickedRewardedVideo();
                        Analytics.Analytics.LogAdRewardedClicked(tag, m_Profile.Sessions, m_RewardedVideosClickedThisSession, m_Profile.RewardedVideosClickedLifetime);
                    break;
            }
        }
        #endregion
    }
}
