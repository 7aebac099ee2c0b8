/*
 * Drives a first launch through the tutorial with timed swipes and waits, then checks the score
 * text, the hint objects, the saved tutorial flag, the banner, and Time.timeScale. The first test
 * walks the tutorial step by step. The other two tests replay it through PlayTutorialSwipes, then
 * test how helper balls slow time.
 */
using DorreMex.DontLetItFall;
using Heyzap;
using UnityEngine;
using Xunit;

namespace DorreMex.Tests
{
    public class TutorialTests : Game
    {
        /// <summary>Plays the two taught swipes of a first launch.</summary>
        private void PlayTutorialSwipes()
        {
            Player.Wait(2f);
            Player.Swipe(Sides.Left);
            Player.Wait(3f);
            Player.Swipe(Sides.Right);
            Player.Wait(0.5f);
        }

        [Fact]
        public void TutorialTeachesBothSwipesThenIsRememberedAndTheBannerShowsAfterThatGame()
        {
            Launch();
            Player.Wait(1.3f);
            // At 1.3 seconds the swipe comes too early, so the score still reads 0.
            Player.Swipe(Sides.Left);
            Assert.Equal("0", Score);

            Player.Wait(0.5f);
            Assert.True(Find("SwipeLeftHint").activeInHierarchy);
            // While the left hint shows, the first object is held at height 0 (within 0.01).
            Assert.Equal(0f, Scene.SpawnZone.GetFirstObject().transform.position.y, 0.01f);
            Player.Swipe(Sides.Left);
            Player.Wait(3f);
            Assert.Equal("1", Score);
            Assert.True(Find("SwipeRightHint").activeInHierarchy);
            // Completion is saved only after both taught swipes, so one swipe is not enough.
            Assert.False(Profile.HasCompletedTutorial());

            Player.Swipe(Sides.Right);
            Player.Wait(0.5f);
            Assert.Equal("2", Score);
            Assert.True(Profile.HasCompletedTutorial());
            // No banner is shown during the first game.
            Assert.False(HZBannerAd.Showing);

            // Four more sorts and a lost round end the first game, and only then does the banner
            // appear.
            for (int i = 0; i < 4; i++)
            {
                SortNext();
            }
            LoseRound();
            Assert.True(Active("GameOver"));
            Assert.True(HZBannerAd.Showing);

            // Once the tutorial is saved, a relaunch opens Home instead of the tutorial.
            Launch();
            Assert.True(Active("Home"));
        }

        [Fact]
        public void WrongSwipeOnAHelperBallSlowsTimeInsteadOfEndingTheRound()
        {
            Launch();
            PlayTutorialSwipes();
            WaitForBall();
            Sides side = WaitingSide();

            // A wrong swipe on a helper ball drops the time scale to 0.05 and shows the arrows.
            // Half a second later there is still no game over.
            Player.Swipe(Other(side));
            Assert.Equal(0.05f, Time.timeScale);
            Assert.True(Find("HelperArrows").activeInHierarchy);
            Player.Wait(0.5f);
            Assert.False(Active("GameOver"));

            Player.Swipe(side);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Find("HelperArrows").activeInHierarchy);
        }

        [Fact]
        public void HelperZoneSlowsAnUnswipedHelperBallUntilFivePoints()
        {
            Launch();
            PlayTutorialSwipes();
            WaitForBall();
            // Left unswiped for 1.8 seconds, the ball slows time to 0.05. Sorting it restores 1.
            Player.Wait(1.8f);
            Assert.Equal(0.05f, Time.timeScale);
            SortNext();
            Assert.Equal(1f, Time.timeScale);

            // Three more successes hide the helper zone.
            for (int i = 0; i < 3; i++)
            {
                Scene.Game.Success();
            }
            Assert.False(Find("HelperZone").activeInHierarchy);
        }
    }
}
