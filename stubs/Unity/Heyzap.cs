// Stand-in for the Heyzap ads SDK, the ad service. No ad is fetched or shown for real: statuses
// reach the display listener on a later frame, never inside the call. A fetch makes its ad type
// available ("available"); showing one before any fetch gives "failed"; an ad stays available
// after it is shown. A test may make the viewer skip the next rewarded video.
using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace Heyzap
{
    public class HZShowOptions
    {
        public string Tag = "default";
    }

    public class HZIncentivizedShowOptions : HZShowOptions
    {
    }

    public class HZBannerShowOptions : HZShowOptions
    {
        public string Position = "bottom";
    }

    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisherID, int flags)
        {
        }

        public static void ShowMediationTestSuite()
        {
            Console.WriteLine("[ads] mediation test suite");
        }
    }

    /// <summary>The shared part of each ad type: listener, fetch state, delivery on a later frame.</summary>
    public class HZAdType
    {
        public delegate void AdDisplayListener(string state, string tag);

        private readonly string m_Kind;
        internal AdDisplayListener m_Listener;
        internal bool m_Fetched;

        internal HZAdType(string kind)
        {
            m_Kind = kind;
            Host.ServiceReset += () =>
            {
                m_Listener = null;
                m_Fetched = false;
            };
        }

        private void Report(string tag, params string[] states)
        {
            Host.Later(() =>
            {
                foreach (string state in states)
                {
                    Debug.Log("[ads] " + m_Kind + " " + state + " (" + tag + ")");
                    m_Listener?.Invoke(state, tag);
                }
            });
        }

        /// <summary>The viewer taps the ad.</summary>
        internal void Click(string tag)
        {
            Report(tag, "click");
        }

        internal void Fetch(string tag)
        {
            Host.Later(() =>
            {
                m_Fetched = true;
                m_Listener?.Invoke("available", tag);
            });
        }

        internal void Show(string tag, params string[] states)
        {
            if (!m_Fetched)
            {
                Report(tag, "failed");
                return;
            }
            Console.WriteLine("[ads] " + m_Kind + " shown (" + tag + ")");
            Report(tag, states);
        }
    }

    public static class HZBannerAd
    {
        private static readonly HZAdType s_Ad = new HZAdType("banner");

        public static bool Showing { get; private set; }

        static HZBannerAd()
        {
            Host.ServiceReset += () => Showing = false;
        }

        public static void SetDisplayListener(HZAdType.AdDisplayListener listener) => s_Ad.m_Listener = listener;

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            Showing = true;
            s_Ad.m_Fetched = true;
            s_Ad.Show(options.Tag, "loaded");
        }

        public static void Hide()
        {
            Showing = false;
        }

        /// <summary>Test only: the player taps the banner.</summary>
        public static void StandIn_Click()
        {
            s_Ad.Click("default");
        }

        public static void Destroy()
        {
            Showing = false;
        }
    }

    public static class HZInterstitialAd
    {
        private static readonly HZAdType s_Ad = new HZAdType("interstitial");

        public static void SetDisplayListener(HZAdType.AdDisplayListener listener) => s_Ad.m_Listener = listener;
        public static void Fetch(string tag = "default") => s_Ad.Fetch(tag);
        public static bool IsAvailable(string tag = "default") => s_Ad.m_Fetched;
        public static void ShowWithOptions(HZShowOptions options) => s_Ad.Show(options.Tag, "show", "hide");
    }

    public static class HZVideoAd
    {
        private static readonly HZAdType s_Ad = new HZAdType("video interstitial");

        /// <summary>How many video interstitials were shown since the launch.</summary>
        public static int ShownCount { get; private set; }

        static HZVideoAd()
        {
            Host.ServiceReset += () => ShownCount = 0;
        }

        public static void SetDisplayListener(HZAdType.AdDisplayListener listener) => s_Ad.m_Listener = listener;
        public static void Fetch(string tag = "default") => s_Ad.Fetch(tag);
        public static bool IsAvailable(string tag = "default") => s_Ad.m_Fetched;

        public static void ShowWithOptions(HZShowOptions options)
        {
            if (s_Ad.m_Fetched)
            {
                ShownCount++;
            }
            s_Ad.Show(options.Tag, "show", "hide");
        }
    }

    public static class HZIncentivizedAd
    {
        private static readonly HZAdType s_Ad = new HZAdType("rewarded video");
        private static bool s_SkipNext;

        static HZIncentivizedAd()
        {
            Host.ServiceReset += () => s_SkipNext = false;
        }

        /// <summary>Test only: the viewer closes the next rewarded video before its end.</summary>
        public static void StandIn_SkipNextVideo()
        {
            s_SkipNext = true;
        }

        public static void SetDisplayListener(HZAdType.AdDisplayListener listener) => s_Ad.m_Listener = listener;
        public static void Fetch(string tag = "default") => s_Ad.Fetch(tag);
        public static bool IsAvailable() => s_Ad.m_Fetched;

        public static void ShowWithOptions(HZIncentivizedShowOptions options)
        {
            string result = s_SkipNext ? "incentivized_result_incomplete" : "incentivized_result_complete";
            if (s_Ad.m_Fetched)
            {
                s_SkipNext = false;
            }
            s_Ad.Show(options.Tag, "show", result, "hide");
        }
    }
}
