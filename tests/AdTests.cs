/*
 * Checks the example game's ad flow end to end. Each test launches the scene, usually as a
 * returning player whose state a lambda can set up first, and then plays or loses rounds or calls
 * the ad manager directly. It reads the results from the ad classes' counters and Showing flag,
 * the lifetime counts in Profile, the panel and scroll zones that make room for a banner, the
 * popup list and the recorded analytics events.
 */
using com.dorremex.androidprimitive;
using DorreMex.Framework.NativeTools.Ads;
using Heyzap;
using Xunit;

namespace DorreMex.Tests
{
    public class AdTests : Game
    {
        [Fact]
        public void BannerMovesThePanelsAndVideoInterstitialsFollowTheSecondGameOn()
        {
            LaunchReturning();
            Assert.True(HZBannerAd.Showing);
            Assert.Equal(1.5f, Scene.Panels.m_PanelZone.anchoredPosition.y);
            Assert.Equal(10.5f, Scene.Custo.m_ScrollZone.sizeDelta.y);
            Assert.Equal(1, Profile.BannersSeenLifetime);

            // The first lost round shows no video. The loss after the next swipe shows one, and
            // its analytics event counts it as the first of the session.
            StartRound();
            LoseRound();
            Assert.Equal(0, HZVideoAd.ShownCount);
            Player.Swipe(WaitingSide());
            LoseRound();
            Assert.Equal(1, HZVideoAd.ShownCount);
            Assert.Equal(1, Profile.InterstitialsSeenLifetime);
            Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.Key == "ad_interstitial_shown" && (int)e.Value["count_session"] == 1);
        }

        [Fact]
        public void InterstitialsWaitTheirTimeAndStopAtTheirCount()
        {
            // With one game already played, the very first loss shows a video, and the next loss
            // comes too soon after it to show another.
            LaunchReturning(p => p.GamePlayed());
            StartRound();
            LoseRound();
            Assert.Equal(1, HZVideoAd.ShownCount);

            Player.Swipe(WaitingSide());
            LoseRound();
            Assert.Equal(1, HZVideoAd.ShownCount);

            // With no wait between ads, a new interstitial limited to one showing is called twice,
            // so the count goes from 1 to 2, not 3.
            Scene.AdManager.m_TimeBetweenFullScreenAds = -1;
            AdInterstitial limited = new AdInterstitial(Scene.AdManager, true, 1);
            limited.Show();
            limited.Show();
            Assert.Equal(2, HZVideoAd.ShownCount);
        }

        [Fact]
        public void RewardedVideoBeforeAnyFetchFailsWithItsPopup()
        {
            // Loads the scene without a launch, so no ad has been fetched; the callback set after
            // ShowAd still gets false once a little time passes.
            Scene = DorreMex.DontLetItFall.Example.Scene.Load();
            Player = new DorreMex.DontLetItFall.Example.Player(Scene);
            bool? rewarded = null;

            Scene.AdManager.ShowAd(AdManager.AdType.RewardedVideo, "test");
            Scene.AdManager.SetRewardCallback(success => rewarded = success);
            Player.Wait(0.1f);

            Assert.False(rewarded);
            Assert.Equal("Video unavailable", AndroidPrimitive.OpenPopup[0]);
        }

        [Fact]
        public void CompletedRewardedVideoRewardsAndCounts()
        {
            LaunchReturning();
            bool? rewarded = null;

            Scene.AdManager.ShowAd(AdManager.AdType.RewardedVideo, "test");
            Scene.AdManager.SetRewardCallback(success => rewarded = success);
            Player.Wait(0.1f);

            Assert.True(rewarded);
            Assert.Equal(1, Profile.RewardedVideosSeenLifetime);
        }

        [Fact]
        public void RemovedAdsShowNoBannerNorInterstitial()
        {
            LaunchReturning(p =>
            {
                p.RemoveAds();
                p.GamePlayed();
            });
            Assert.False(HZBannerAd.Showing);
            Assert.Equal(0f, Scene.Panels.m_PanelZone.anchoredPosition.y);

            StartRound();
            LoseRound();

            Assert.Equal(0, HZVideoAd.ShownCount);
        }

        [Fact]
        public void IntEntriesDriveTheBannerAndClicksAreCounted()
        {
            LaunchReturning();
            HZBannerAd.StandIn_Click();
            Player.Wait(0.1f);
            Assert.Equal(1, Profile.BannersClickedLifetime);

            // The int overloads act like the enum ones: hiding moves the panels back to 0, and
            // showing again counts a second banner view.
            Scene.AdManager.HideAd((int)AdManager.AdType.Banner);
            Assert.False(HZBannerAd.Showing);
            Assert.Equal(0f, Scene.Panels.m_PanelZone.anchoredPosition.y);

            Scene.AdManager.ShowAd((int)AdManager.AdType.Banner);
            Player.Wait(0.1f);
            Assert.True(HZBannerAd.Showing);
            Assert.Equal(1.5f, Scene.Panels.m_PanelZone.anchoredPosition.y);
            Assert.Equal(2, Profile.BannersSeenLifetime);
        }
    }
}
