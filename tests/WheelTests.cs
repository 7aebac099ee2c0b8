/*
 * Checks the gift wheel for a returning player: opening it, spinning the first wheel, an optional
 * bonus spin after a video, and collecting soft currency. Each test starts with LaunchReturning,
 * which can first edit the profile. It then taps and waits, and inspects button states, texts,
 * profile totals, analytics events and scheduled notifications. The static WheelCanvasBehaviour
 * checks confirm that collecting starts a cooldown.
 */
using System.Linq;
using com.dorremex.androidprimitive;
using DorreMex.DontLetItFall;
using Heyzap;
using UnityEngine;
using Xunit;

namespace DorreMex.Tests
{
    public class WheelTests : Game
    {
        /// <summary>
        /// Reports whether the named object's UI Button accepts taps, which tells which wheel
        /// actions are open.
        /// </summary>
        private bool Interactable(string button) => Find(button).GetComponent<UnityEngine.UI.Button>().interactable;

        [Fact]
        public void FirstSpinWinsFiftyCollectedWithTheNotificationAtTheEndOfTheCooldown()
        {
            LaunchReturning();
            Player.Wait(1f);
            // The gift button animates only while a wheel is available. The last test checks the
            // disabled case.
            Assert.True(Find("GiftButton").GetComponent<Animator>().enabled);
            Player.Tap("GiftButton");
            // Collect stays shut until a spin has finished.
            Assert.False(Interactable("CollectButton"));

            Assert.True(Player.Tap("FirstWheel"));
            // Nine seconds covers the spin, after which both Collect and the bonus spin are open.
            Player.Wait(9f);
            Assert.True(Interactable("CollectButton"));
            Assert.True(Interactable("BonusSpinButton"));
            Assert.Equal("Collect 50", Find("CollectCount").GetComponent<UnityEngine.UI.Text>().text);

            Player.Tap("CollectButton");
            Player.Wait(2f);

            Assert.Equal(50, Profile.SoftCurrency);
            Assert.Equal(1, Profile.WheelsLifetime);
            Assert.True(Active("Home"));
            // The notification's scheduled value must lie between 21590 and 21600, the same range
            // as SecondsBeforeNextWheel in the last test.
            Assert.InRange(AndroidPrimitive.LocalNotificationsFeature.Scheduled[0].Value, 21590, 21600);
            Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.Key == "gift" && (int)e.Value["base_reward"] == 50);
            Assert.False(WheelCanvasBehaviour.IsWheelAvailable());
        }

        [Fact]
        public void BonusSpinAfterAVideoMultipliesTheStars()
        {
            LaunchReturning();
            Player.Tap("GiftButton");
            Player.Tap("FirstWheel");
            Player.Wait(9f);

            Player.Tap("BonusSpinButton");
            Player.Wait(0.2f);
            Assert.True(Player.Tap("SecondWheel"));
            Player.Wait(10f);
            Player.Tap("CollectButton");

            // The bonus result is read back from the last gift event. Only 2, 3 or 10 pass, and
            // the currency must be 50 times it.
            int multiplier = (int)UnityEngine.Analytics.Analytics.Events.Last(e => e.Key == "gift").Value["multiplier"];
            Assert.Contains(multiplier, new[] { 2, 3, 10 });
            Assert.Equal(50 * multiplier, Profile.SoftCurrency);
        }

        [Fact]
        public void SkippedBonusVideoLeavesTheSecondWheelShut()
        {
            LaunchReturning();
            Player.Tap("GiftButton");
            Player.Tap("FirstWheel");
            Player.Wait(9f);
            // Set before the tap, so the video started by the bonus button is skipped. The second
            // wheel stays shut, Collect stays open, and a popup reports the skip.
            HZIncentivizedAd.StandIn_SkipNextVideo();

            Player.Tap("BonusSpinButton");
            Player.Wait(0.2f);

            Assert.False(Interactable("SecondWheel"));
            Assert.True(Interactable("CollectButton"));
            Assert.Equal("Video skipped", AndroidPrimitive.OpenPopup[0]);
        }

        [Fact]
        public void SpecialSegmentUnlocksALockedWheelSkinUntilNoneIsLeft()
        {
            // Gift starts unlocked. The first EndFirstWheel(25, true) call unlocks Diamond and
            // shows Collect 0. A second call pays 25, as no locked skin is left.
            LaunchReturning(p => p.UnlockObjectSkin("Gift"));
            Player.Tap("GiftButton");

            Scene.Wheel.EndFirstWheel(25, true);
            Assert.True(Profile.HasUnlockedObjectSkin("Diamond"));
            Assert.True(Interactable("CollectButton"));
            Assert.Equal("Collect 0", Find("CollectCount").GetComponent<UnityEngine.UI.Text>().text);

            Scene.Wheel.EndFirstWheel(25, true);
            Player.Wait(3f);
            Assert.Equal("Collect 25", Find("CollectCount").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void WheelIsFadedAndShutBeforeTheCooldownEnds()
        {
            // A fresh wheel timestamp puts the wheel in cooldown. The button stops animating, and
            // the first wheel can't be tapped and is faded to alpha 0.1.
            LaunchReturning(p => p.UpdateLastWheelTimestamp());
            Player.Wait(1f);
            Assert.False(Find("GiftButton").GetComponent<Animator>().enabled);

            Player.Tap("GiftButton");

            Assert.False(Player.Tap("FirstWheel"));
            Assert.Equal(0.1f, Find("FirstWheel").GetComponent<CanvasGroup>().alpha);
            Assert.InRange(WheelCanvasBehaviour.SecondsBeforeNextWheel(), 21590, 21600);
        }
    }
}
