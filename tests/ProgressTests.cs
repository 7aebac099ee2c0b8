/*
 * Checks state that must outlive a relaunch: the sound setting, the saved profile and how it is
 * stored, and the analytics events a round sends. Each test sets up through LaunchReturning and
 * plays. It then either relaunches with Launch and reads Profile, or inspects the recorded events.
 */
using System.IO;
using System.Linq;
using DorreMex.Framework.Audio;
using UnityEngine;
using Xunit;

namespace DorreMex.Tests
{
    public class ProgressTests : Game
    {
        [Fact]
        public void SoundButtonSilencesTheGameAndIsRemembered()
        {
            LaunchReturning();
            Assert.True(Find("SoundOn").activeInHierarchy);

            Player.Tap("SoundButton");
            Assert.False(SoundManager.Instance.SoundEnabled);
            StartRound();
            SortNext();
            Scene.Game.RewardStar(Vector3.zero, 1);

            // With sound off, neither the ball nor the game object may have played any clip, even
            // for a sort and a star.
            Assert.Empty(Find("Ball(Clone)").GetComponents<AudioSource>().SelectMany(a => a.Played));
            Assert.Empty(Scene.Game.GetComponent<AudioSource>().Played);

            Launch();
            Assert.False(SoundManager.Instance.SoundEnabled);
            Assert.True(Find("SoundOff").activeInHierarchy);
            Assert.False(Find("SoundOn").activeInHierarchy);
        }

        [Fact]
        public void ProgressSurvivesARelaunchAndIsStoredCiphered()
        {
            LaunchReturning(p =>
            {
                p.AddCurrency(40, true, false);
                p.UnlockObjectSkin("Square");
                p.PurchaseStarsDoubled();
            });
            Player.Tap("ShopButton");
            Player.Tap("Square/Select");
            Player.Back();
            StartRound();
            SortNext();
            LoseRound();
            // The quit comes before the relaunch, so what is checked afterwards is what was saved.
            UnityEngine.Application.Quit();

            Launch();

            Assert.Equal(3, Profile.Sessions);
            // One sorted ball scores 2, which becomes the best score.
            Assert.Equal(2, Profile.BestScore);
            Assert.Equal(40, Profile.SoftCurrency);
            Assert.True(Profile.IsCurrentObjectSkin("Square"));
            Assert.True(Profile.HasPurchasedStarsDoubled());
            Assert.True(Profile.HasCompletedTutorial());
            Assert.Equal(3, Profile.BannersSeenLifetime);
            Assert.True(Active("Home"));
            string stored = File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"));
            // The key name is stored readably, but neither the skin value nor the currency entry
            // appears as plain text.
            Assert.Contains("CurrentObjectSkin", stored);
            Assert.DoesNotContain("Square", stored);
            Assert.DoesNotContain("\"s40\"", stored);
        }

        [Fact]
        public void AnalyticsReceiveTheRoundsWithTheirValues()
        {
            LaunchReturning();
            StartRound();
            SortNext();
            LoseRound();

            var events = UnityEngine.Analytics.Analytics.Events;
            var start = events.First(e => e.Key == "start_game").Value;
            Assert.Equal(1, start["index"]);
            var over = events.First(e => e.Key == "game_over").Value;
            // level is the round's score of 2 after one sort, and time must fall between 1 and 4
            // seconds.
            Assert.Equal(2, over["level"]);
            Assert.Equal(false, over["save_me"]);
            Assert.Equal(2, over["session_index"]);
            Assert.InRange((float)over["time"], 1f, 4f);
        }
    }
}
