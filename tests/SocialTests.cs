/*
 * Covers sharing, the rate prompt, the back key and the leaderboard. LastShare holds the message
 * at index 1 and the image path at index 2. AndroidPrimitive.OpenPopup holds the title at index 0,
 * and Player.Popup answers it by button index. Opened pages come from Application.OpenedURLs, and
 * reported scores from PlayGamesPlatform.Scores keyed by c_Leaderboard.
 */
using System.IO;
using com.dorremex.androidprimitive;
using GooglePlayGames;
using UnityEngine;
using Xunit;

namespace DorreMex.Tests
{
    public class SocialTests : Game
    {
        private const string c_Leaderboard = "YOUR_LEADERBOARD_ID";

        private string[] LastShare => AndroidPrimitive.SocialSharingFeature.LastShare;

        [Fact]
        public void NewBestIsSharedWithItsSnapshotScoreAndLink()
        {
            LaunchReturning();
            StartRound();
            LoseRound();
            Player.Wait(1f);
            // A new best makes the share button animate.
            Assert.True(Find("ShareButton").GetComponent<Animator>().enabled);

            Assert.True(Player.Tap("ShareButton"));

            string path = Path.Combine(Application.persistentDataPath, "share.jpg");
            Assert.Equal(path, LastShare[2]);
            byte[] jpeg = File.ReadAllBytes(path);
            // 0xFF 0xD8 is the JPEG start-of-image marker, so the snapshot was written as a JPEG.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { jpeg[0], jpeg[1] });
            Assert.Equal("I scored 1! Can you beat me? https://share.example/game", LastShare[1]);
            Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.Key == "share_intent");
            // Sharing plays the "Camera" clip exactly once.
            Assert.Single(Scene.Game.GetComponent<AudioSource>().Played, p => p.Key.name == "Camera");
        }

        [Fact]
        public void WithoutANewBestTheDefaultPictureIsShared()
        {
            LaunchReturning(p => p.SetAndSaveBestScore(50));
            StartRound();
            LoseRound();
            // A bigger snapshot shared earlier is replaced whole.
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "share.jpg"), new Texture2D(540, 960).EncodeToJPG());

            Player.Tap("ShareButton");

            // The bytes must equal a 64×64 texture encoded the same way, with nothing left over
            // from the 540×960 file.
            Assert.Equal(File.ReadAllBytes(LastShare[2]), new Texture2D(64, 64).EncodeToJPG());
        }

        [Fact]
        public void RatePromptComesInTheFirstGameOfALaterSessionUntilRated()
        {
            // Three earlier games plus this round make four, enough for the prompt in a later
            // session.
            LaunchReturning(p =>
            {
                for (int i = 0; i < 3; i++)
                {
                    p.GamePlayed();
                }
            });
            StartRound();
            LoseRound();
            Assert.Equal("Enjoying the game?", AndroidPrimitive.OpenPopup[0]);
            // Button 2 postpones, so the prompt stays due but does not show again in the same
            // session.
            Player.Popup(2);
            Assert.True(Profile.ShouldAskToRate);

            Player.Swipe(WaitingSide());
            LoseRound();
            Assert.Null(AndroidPrimitive.OpenPopup);

            // In a new session the prompt returns; button 0 rates now, which opens the store page
            // and stops further prompts.
            Launch();
            StartRound();
            LoseRound();
            Application.OpenedURLs.Clear();
            Player.Popup(0);
            Assert.False(Profile.ShouldAskToRate);
            Assert.Equal("market://details?id=YOUR_PLAY_STORE_APP_ID", Assert.Single(Application.OpenedURLs));
            Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.Key == "ask_rate" && (string)e.Value["answer"] == "now");

            Launch();
            StartRound();
            LoseRound();
            // Once the player has rated, a later session's first game over shows no prompt.
            Assert.Null(AndroidPrimitive.OpenPopup);
        }

        [Fact]
        public void NoRatePromptInTheFirstSession()
        {
            // The profile is saved and then launched only once, so this stays the first session
            // despite four games and a finished tutorial.
            Saved(p =>
            {
                p.TutorialCompleted();
                for (int i = 0; i < 4; i++)
                {
                    p.GamePlayed();
                }
            });
            Launch();
            StartRound();
            LoseRound();
            Assert.Null(AndroidPrimitive.OpenPopup);
        }

        [Fact]
        public void NoRatePromptBeforeFourGames()
        {
            // A new session with only this one game stays under four games.
            LaunchReturning(p => p.NewSession());
            StartRound();
            LoseRound();
            Assert.Null(AndroidPrimitive.OpenPopup);
        }

        [Fact]
        public void NeverStopsTheRatePromptAndTheRateButtonOpensTheStorePage()
        {
            LaunchReturning(p =>
            {
                for (int i = 0; i < 3; i++)
                {
                    p.GamePlayed();
                }
            });
            StartRound();
            LoseRound();
            // Button 1 declines for good, yet the lobby's rate button still opens the store page.
            Player.Popup(1);
            Assert.False(Profile.ShouldAskToRate);

            Player.Tap("RateButton");
            Assert.Equal("market://details?id=YOUR_PLAY_STORE_APP_ID", Application.OpenedURLs[Application.OpenedURLs.Count - 1]);
        }

        [Fact]
        public void BackKeyReturnsThroughScreensAndAsksBeforeQuitting()
        {
            LaunchReturning();
            Player.Tap("ShopButton");
            Player.Tap("Gift/Unlock");
            Assert.True(Active("Wheel"));

            // Back steps from the wheel to the shop, then to the lobby, and then asks before
            // quitting.
            Player.Back();
            Assert.True(Active("Custo"));
            Player.Back();
            Assert.True(Active("Home"));

            Player.Back();
            Assert.Equal("Quit", AndroidPrimitive.OpenPopup[0]);
            // Button 1 cancels the quit and button 0 confirms it.
            Player.Popup(1);
            Assert.False(UnityEngine.StandIn.Host.QuitRequested);
            Player.Back();
            Player.Popup(0);
            Assert.True(UnityEngine.StandIn.Host.QuitRequested);
        }

        [Fact]
        public void LeaderboardSignsInOnceAndReportsTheBestScore()
        {
            PlayGamesPlatform.Scores.Clear();
            LaunchReturning(p => p.SetAndSaveBestScore(12));
            Player.Wait(0.5f);
            // No score is reported before the player signs in, even after half a second.
            Assert.Empty(PlayGamesPlatform.Scores);

            Player.Tap("LeaderboardButton");
            Player.Wait(0.2f);
            // The first sign-in reports the saved best of 12 and sends the login event once.
            Assert.Equal(12, PlayGamesPlatform.Scores[c_Leaderboard]);
            Assert.True(Profile.GameServicesEnabled);
            Assert.Single(UnityEngine.Analytics.Analytics.Events, e => e.Key == "game_services_login");

            Saved(p => p.SetAndSaveBestScore(20));
            Launch();
            // Once game services are enabled, a relaunch signs in without a tap and reports the
            // stored best of 20.
            Assert.Equal(20, PlayGamesPlatform.Scores[c_Leaderboard]);

            StartRound();
            for (int i = 0; i < 21; i++)
            {
                // 21 direct successes push the score past 20, and the new best is reported as
                // shown on the game-over screen.
                Scene.Game.Success();
            }
            LoseRound();
            Assert.Equal(Find("BestOnlyScore").GetComponent<UnityEngine.UI.Text>().text, PlayGamesPlatform.Scores[c_Leaderboard].ToString());
            Assert.True(PlayGamesPlatform.Scores[c_Leaderboard] > 20);
        }
    }
}
