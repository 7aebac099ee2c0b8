/*
 * Checks the in-app store and the rewarded video: prices, the popups for declined, unavailable and
 * unsupported purchases, and what each approved product changes. A purchase is declined unless
 * UnityPurchasing.StandIn_ApproveNextPurchase is called just before its tap. Results show through
 * AndroidPrimitive.OpenPopup (title, then message), the profile, the ad objects and the analytics
 * events.
 */
using com.dorremex.androidprimitive;
using DorreMex.DontLetItFall;
using Heyzap;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace DorreMex.Tests
{
    public class StoreTests : Game
    {
        /// <summary>
        /// Reads the text of a named UI object.
        /// </summary>
        private string Text(string name) => Find(name).GetComponent<UnityEngine.UI.Text>().text;

        private string PopupTitle => AndroidPrimitive.OpenPopup[0];

        [Fact]
        public void StoreShowsPricesOnceInitialisedAndPurchasesAreAnsweredUnpaid()
        {
            LaunchReturning();
            Assert.True(Player.Tap("StarCounter"));
            Assert.True(Active("Store"));
            // Prices appear once the store has initialised after launch.
            Assert.Equal("$0.99", Text("StarsPack1/Price"));
            Assert.Equal("$3.99", Text("NoAdsPack/Price"));

            Player.Tap("StarsPack1");
            Player.Wait(0.1f);

            Assert.Equal("Purchase failed", PopupTitle);
            Assert.Equal("The payment was declined. Please check your payment method.", AndroidPrimitive.OpenPopup[1]);
            // A declined payment leaves the currency at 0, and answering the popup closes it.
            Assert.Equal(0, Profile.SoftCurrency);
            Assert.True(Player.Popup(0));
            Assert.Null(AndroidPrimitive.OpenPopup);
        }

        [Fact]
        public void BuyingBeforeTheStoreIsReadyIsRefused()
        {
            // Loading the scene directly, with no launch, leaves the store uninitialised, so
            // prices are empty and buying is refused.
            Scene = DorreMex.DontLetItFall.Example.Scene.Load();
            Player = new DorreMex.DontLetItFall.Example.Player(Scene);
            Find("StarsPack1").GetComponent<StoreButton>().UpdatePrice();
            Assert.Equal(string.Empty, Text("StarsPack1/Price"));

            Scene.IAPManager.BuyProduct("stars_pack1");

            Assert.Equal("Purchase failed", PopupTitle);
            Assert.Equal("The store is not available. Please try again later.", AndroidPrimitive.OpenPopup[1]);
        }

        [Fact]
        public void ApprovedDoubleStarsGreysItsButtonAndHidesTheShopOffer()
        {
            LaunchReturning();
            Player.Tap("StarCounter");
            UnityPurchasing.StandIn_ApproveNextPurchase();

            Player.Tap("DoubleStars");
            Player.Wait(0.1f);

            Assert.Equal("Thank you!", PopupTitle);
            Assert.True(Profile.HasPurchasedStarsDoubled());
            // The owned offer is greyed to half opacity and checked, and the shop's own
            // double-stars offer is hidden.
            Assert.Equal(0.5f, Find("DoubleStars").GetComponent<CanvasGroup>().alpha);
            Assert.True(Find("DoubleStars/Check").activeInHierarchy);
            Assert.False(Find("ShopDoubleStarsButton").activeSelf);
            Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.Key == "purchase" && (string)e.Value["product_id"] == "doublestars");
        }

        [Fact]
        public void ApprovedStarPacksCreditAndSaveTheirStars()
        {
            LaunchReturning();
            Player.Tap("StarCounter");

            // Each purchase needs its own approval.
            UnityPurchasing.StandIn_ApproveNextPurchase();
            Player.Tap("StarsPack1");
            Player.Wait(0.1f);
            // The first pack starts the rewarded-stars display; after 2 s the two packs have
            // credited 1000 stars in total.
            Assert.True(Find("RewardedStars").transform.GetChild(0).gameObject.activeSelf);
            UnityPurchasing.StandIn_ApproveNextPurchase();
            Player.Tap("StarsPack2");
            Player.Wait(2f);

            Assert.Equal("x1000", Text("StarCount"));
            Saved(p => Assert.Equal(1000, p.SoftCurrency));
        }

        [Fact]
        public void ApprovedNoAdsPackRemovesTheBannerAndTheNoAdsOffers()
        {
            LaunchReturning();
            Assert.True(HZBannerAd.Showing);
            Player.Tap("StarCounter");
            UnityPurchasing.StandIn_ApproveNextPurchase();

            Player.Tap("NoAdsPack");
            Player.Wait(0.1f);

            // The no-ads pack also grants 1500 stars.
            Assert.Equal(1500, Profile.SoftCurrency);
            Assert.True(Profile.AdsRemoved);
            Assert.False(HZBannerAd.Showing);
            // With the banner gone, the panel zone moves from 1.5 to 0 and the shop's scroll zone
            // grows to 12.
            Assert.Equal(0f, Scene.Panels.m_PanelZone.anchoredPosition.y);
            Assert.Equal(12f, Scene.Custo.m_ScrollZone.sizeDelta.y);
            Assert.False(Find("NoAdsButton").activeSelf);
            Assert.Equal(0.5f, Find("NoAdsPack").GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void UnknownProductIsUnavailable()
        {
            LaunchReturning();

            Scene.IAPManager.BuyProduct("stars_pack3");

            // A product id the store does not know gets the not-available message.
            Assert.Equal("This product is not available.", AndroidPrimitive.OpenPopup[1]);
        }

        [Fact]
        public void RestoreIsNotSupportedOnAndroid()
        {
            LaunchReturning();
            Player.Tap("StarCounter");

            Player.Tap("RestoreButton");

            Assert.Equal("Restore failed", PopupTitle);
            Assert.Equal("Restoring purchases is not supported on this device.", AndroidPrimitive.OpenPopup[1]);
        }

        [Fact]
        public void GameOverAlternatesTheVideoAndNoAdsOffersAndTheVideoGivesThirtyStars()
        {
            LaunchReturning();
            StartRound();
            LoseRound();
            // The first game over offers no-ads; the next offers the video, which grants 30 stars.
            Assert.True(Find("NoAdsButton").activeInHierarchy);
            Player.Tap("NoAdsButton");
            Player.Wait(0.1f);
            Assert.Equal("Purchase failed", PopupTitle);
            Player.Popup(0);

            Player.Swipe(WaitingSide());
            LoseRound();
            Assert.True(Find("WatchVideoButton").activeInHierarchy);
            Player.Tap("WatchVideoButton");
            Player.Wait(2f);

            Assert.Equal(30, Profile.SoftCurrency);
            Assert.Equal("x30", Text("StarCount"));
            Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.Key == "get_currency");
        }

        [Fact]
        public void SkippedCurrencyVideoGivesNothing()
        {
            // With ads removed, the first game over already offers the video, since there is no
            // no-ads offer to show.
            LaunchReturning(p => p.RemoveAds());
            StartRound();
            LoseRound();
            Assert.True(Find("WatchVideoButton").activeInHierarchy);
            // The skipped video gets a popup and grants no stars.
            HZIncentivizedAd.StandIn_SkipNextVideo();

            Player.Tap("WatchVideoButton");
            Player.Wait(1f);

            Assert.Equal("Video skipped", PopupTitle);
            Assert.Equal(0, Profile.SoftCurrency);
        }
    }
}
