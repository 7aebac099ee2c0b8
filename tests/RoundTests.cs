/*
 * Plays rounds end to end: starting with a swipe, scoring sorted balls, losing, the save-me offer,
 * pausing, and the spawn zone's schedule, patterns, skips, column changes and stars. Tests drive
 * play through Player swipes, taps and waits. To reach a state quickly they also call Scene.Game
 * and Scene.SpawnZone directly. ReachSaveMe and PlayOneBall are shared setups, and both begin by
 * launching a returning player.
 */
using DorreMex.DontLetItFall;
using UnityEngine;
using Xunit;

namespace DorreMex.Tests
{
    public class RoundTests : Game
    {
        [Fact]
        public void RoundStartsOnTheRightSwipeScoresSortedBallsAndEndsOnAWrongOne()
        {
            LaunchReturning();
            Sides side = WaitingSide();

            // A swipe toward the wrong side while waiting must leave the lobby up.
            Player.Swipe(Other(side));
            Assert.True(Active("Home"));

            Player.Swipe(side);
            // The short wait lets the lobby close after the starting swipe.
            Player.Wait(0.1f);
            Assert.False(Active("Home"));
            Assert.Equal("0", Score);

            SortNext();
            // One sorted ball takes the score from 0 to 2.
            Assert.Equal("2", Score);

            WaitForBall();
            Player.Swipe(Other(WaitingSide()));
            // Two seconds let the mis-sorted ball end the round before GameOver is checked.
            Player.Wait(2f);
            Assert.True(Active("GameOver"));
            Assert.Equal(2, Profile.BestScore);
            Assert.Equal("2", Find("BestOnlyScore").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void BallLeftToFallEndsTheRoundAndTheNextFirstBallIsReady()
        {
            LaunchReturning(p => p.SetAndSaveBestScore(7));
            StartRound();

            LoseRound();

            Assert.True(Active("GameOver"));
            Assert.True(Find("BestAndLast").activeInHierarchy);
            // The last score shows 1 while the saved best of 7 stays, and the next round's first
            // ball already sits near y = −5.
            Assert.Equal("1", Find("LastScore").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(7, Profile.BestScore);
            FallingObject next = Scene.SpawnZone.GetFirstObject();
            Assert.Equal(-5f, next.transform.position.y, 0.15f);

            Player.Swipe(WaitingSide());
            Player.Wait(0.1f);
            Assert.False(Active("GameOver"));
            Assert.Equal("0", Score);
        }

        [Fact]
        public void StarBallAddsStarsDoubledAfterThePurchaseAndCurrencyIsSavedAtGameOver()
        {
            LaunchReturning(p => p.PurchaseStarsDoubled());
            StartRound();

            Scene.Game.RewardStar(Vector3.zero, 1);
            // One star, doubled by the purchase, adds 2 to the profile at once. The counter text
            // reaches "x2" only after a second.
            Assert.Equal(2, Profile.SoftCurrency);
            Player.Wait(1f);
            Assert.Equal("x2", Find("StarCount").GetComponent<UnityEngine.UI.Text>().text);

            LoseRound();
            // Saved reads what was written to storage, so this checks that game over saved the
            // currency.
            Saved(p =>
            {
                Assert.Equal(2, p.SoftCurrency);
                Assert.Equal(2, p.SoftCurrencyLifetime);
            });
        }

        [Fact]
        public void SeveralEnvironmentsUnlockAtOneGameOverAndAreMarkedNew()
        {
            LaunchReturning(p => p.SetAndSaveBestScore(30));
            StartRound();

            LoseRound();

            // A best of 30 passes the thresholds of both Dots and Waves, so one game over unlocks
            // both.
            Assert.True(Profile.HasUnlockedEnvironmentSkin("Dots"));
            Assert.True(Profile.HasUnlockedEnvironmentSkin("Waves"));
            Assert.True(Profile.IsNewEnvironmentSkin("Waves"));
            Assert.True(Find("NewEnvironmentUnlocked").activeInHierarchy);
            Assert.True(Find("NewEnvironmentLock").activeInHierarchy);
            Assert.True(Find("ShopButton").GetComponent<Animator>().enabled);
        }

        /// <summary>Scores 25 and lets the next ball fall, which offers the save-me.</summary>
        private void ReachSaveMe()
        {
            LaunchReturning();
            StartRound();
            for (int i = 0; i < 25; i++)
            {
                // Calling Success directly raises the score 25 times without sorting balls, and
                // the 3 s wait then lets the next ball fall.
                Scene.Game.Success();
            }
            Player.Wait(3f);
            Assert.True(Active("SaveMe"));
        }

        [Fact]
        public void SaveMeResumesTheRoundWithItsScoreOnceARound()
        {
            ReachSaveMe();
            Assert.True(Player.Tap("SaveMeButton"));
            Player.Wait(1f);
            Assert.False(Active("SaveMe"));
            Assert.False(Active("GameOver"));
            // The score resumes at 26, not 0.
            Assert.Equal("26", Score);

            LoseRound();
            // The offer comes once per round, so the second loss goes straight to game over.
            Assert.False(Active("SaveMe"));
            Assert.True(Active("GameOver"));
        }

        [Fact]
        public void SaveMeTimesOutIntoGameOver()
        {
            ReachSaveMe();
            Player.Wait(3f);
            Assert.True(Active("SaveMe"));
            // Three seconds into the countdown, one second remains; two more seconds end it.
            Assert.Equal("1", Find("TimerText").GetComponent<UnityEngine.UI.Text>().text);

            Player.Wait(2f);

            Assert.False(Active("SaveMe"));
            Assert.True(Active("GameOver"));
        }

        [Fact]
        public void DecliningSaveMeEndsTheRound()
        {
            ReachSaveMe();

            Player.Tap("NoThanksButton");
            Player.Wait(0.2f);

            Assert.False(Active("SaveMe"));
            Assert.True(Active("GameOver"));
            // Declining still records the 26 reached as the best score.
            Assert.Equal(26, Profile.BestScore);
        }

        [Fact]
        public void PauseHidesTheBallsUntilResumed()
        {
            LaunchReturning();
            StartRound();
            Player.Wait(0.3f);
            FallingObject ball = Scene.SpawnZone.GetFirstObject();
            float y = ball.transform.position.y;

            Player.Pause();
            Player.Wait(1f);
            Assert.True(Active("Pause"));
            // Pausing hides the ball's renderer and holds it, so in 1 s it moves less than 0.3.
            Assert.False(ball.GetComponent<SVGImporter.SVGRenderer>().enabled);
            Assert.Equal(y, ball.transform.position.y, 0.3f);

            Assert.True(Player.Tap("ResumeButton"));
            Player.Wait(0.3f);
            Assert.False(Active("Pause"));
            Assert.True(ball.GetComponent<SVGImporter.SVGRenderer>().enabled);
            // After resuming, the ball falls more than 0.3 within 0.3 s.
            Assert.True(ball.transform.position.y < y - 0.3f);
        }
    
        [Fact]
        public void EasyScheduleRampsUpAndHardScheduleStartsFastFromBestHundred()
        {
            LaunchReturning();

            // With no best score, the schedule shortens the spawn delay to 1.25 at score 3 and
            // changes gravity at 19. Scores with no rule return false.
            Assert.True(LevelDesignData.GetNewRule(3, out LevelDesignElementType type, out object[] parameters));
            Assert.Equal(LevelDesignElementType.SpawnDelay, type);
            Assert.Equal(1.25f, (float)parameters[0]);
            Assert.True(LevelDesignData.GetNewRule(19, out type, out parameters));
            Assert.Equal(LevelDesignElementType.Gravity, type);
            Assert.False(LevelDesignData.GetNewRule(4, out type, out parameters));
            Assert.Equal(1.5f, GameRules.InitialSpawnInterval);

            // The schedule follows the saved best at once, with no relaunch. From a best of 100
            // the hard schedule starts at a 0.5 spawn interval and 1.5 gravity.
            Profile.SetAndSaveBestScore(100);

            Assert.False(LevelDesignData.GetNewRule(3, out type, out parameters));
            Assert.True(LevelDesignData.GetNewRule(25, out type, out parameters));
            Assert.Equal(LevelDesignElementType.PatternAdd, type);
            Assert.Equal(0.5f, GameRules.InitialSpawnInterval);
            Assert.Equal(1.5f, GameRules.InitialGravity);
        }

        /// <summary>Starts a round and sorts the ball that spawns with it.</summary>
        private void PlayOneBall()
        {
            LaunchReturning();
            StartRound();
            SortNext();
        }

        [Fact]
        public void PatternSpawnsItsBallsInQuickSuccession()
        {
            PlayOneBall();

            // A pattern of three spawns 0.3 s apart; 1.7 s later the test expects two balls in
            // play.
            Scene.SpawnZone.ShootPattern(0.3f, 3);
            Player.Wait(1.7f);
            Assert.Equal(2, BallsInPlay());

            // The pattern's end restores the regular delay.
            Player.Wait(0.7f);
            Assert.Equal(2, BallsInPlay());

            // A pattern cut short by the game's end leaves the next round's schedule alone: its
            // third spawn shortens the delay to 1.25 s.
            Scene.SpawnZone.ShootPattern(0.3f, 30);
            LoseRound();
            StartRound();
            for (int i = 0; i < 3; i++)
            {
                SortNext();
            }
            Player.Wait(0.9f);
            Assert.Equal(1, BallsInPlay());
        }

        [Fact]
        public void SkipLeavesThatManyIntervalsWithoutABall()
        {
            PlayOneBall();

            Scene.SpawnZone.SkipSpawn(2);
            // Two skipped intervals leave no ball for 3.6 s, and one appears within the next 0.6
            // s.
            Player.Wait(3.6f);
            Assert.Equal(0, BallsInPlay());

            Player.Wait(0.6f);
            Assert.Equal(1, BallsInPlay());
        }

        [Fact]
        public void ColumnChangeMovesTheDropPointOffCentre()
        {
            PlayOneBall();

            Scene.SpawnZone.AddGameAlterer(LevelDesignElementType.ChangeX, LDE_ChangeX.ChangeXMode.UntilNextChange);
            WaitForBall();

            // The column change moves the drop point to x = 1.8 on either side.
            Assert.Equal(1.8f, Mathf.Abs(Scene.SpawnZone.GetFirstObject().transform.position.x), 0.01f);
        }

        [Fact]
        public void StarsComeEveryFiveToTwentySpawns()
        {
            LaunchReturning();

            for (int star = 0; star < 3; star++)
            {
                int spawns = 1;
                // CheckAndRollNextStar returns true when a star is due, so counting the calls
                // until then gives the gap in spawns.
                while (!Scene.SpawnZone.CheckAndRollNextStar())
                {
                    spawns++;
                }
                // The first gap may be 1 to 21 spawns, and later ones 5 to 20.
                Assert.InRange(spawns, star == 0 ? 1 : 5, star == 0 ? 21 : 20);
            }
        }
    }
}
