using System;
using System.IO;
using DorreMex.DontLetItFall;
using DorreMex.DontLetItFall.Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorreMex.Tests
{
    /// <summary>
    /// Launches the example's scene on a fresh device (its own save folder), as a player would.
    /// </summary>
    public abstract class Game : IDisposable
    {
        protected Scene Scene;
        protected Player Player;

        protected Game()
        {
            Debug.Verbose = false;
            string folder = Path.Combine(Path.GetTempPath(), "dlif-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("DLIF_DATA_PATH", folder);
            Host.Unload();
            Host.Errors.Clear();
        }

        /// <summary>
        /// Saves a profile before the launch, as earlier sessions would have left it.
        /// </summary>
        protected static void Saved(Action<PlayerProfile> change)
        {
            PlayerProfile profile = new PlayerProfile();
            profile.Initialize();
            change(profile);
            Host.Unload();
        }

        protected void Launch()
        {
            Scene = Scene.Load();
            Player = new Player(Scene);
            Player.Wait(0.5f);
        }

        /// <summary>A player who finished the tutorial in an earlier session.</summary>
        protected void LaunchReturning(Action<PlayerProfile> change = null)
        {
            Saved(p =>
            {
                p.NewSession();
                p.TutorialCompleted();
                change?.Invoke(p);
            });
            Launch();
        }

        protected PlayerProfile Profile => PlayerProfile.GetInstance();

        protected bool Active(string screen) => Scene.Screens[screen].activeInHierarchy;

        protected string Score => Find("Score").GetComponent<UnityEngine.UI.Text>().text;

        /// <summary>The side of the ball the next swipe sorts.</summary>
        protected Sides WaitingSide() => Scene.SpawnZone.GetFirstObject().CompareTag("LeftZone") ? Sides.Left : Sides.Right;

        protected static Sides Other(Sides side) => side == Sides.Left ? Sides.Right : Sides.Left;

        /// <summary>Swipes the lobby's first ball its way, which starts a round.</summary>
        protected void StartRound()
        {
            Player.Swipe(WaitingSide());
            Player.Wait(0.1f);
        }

        /// <summary>Runs the game until a ball waits to be sorted.</summary>
        protected void WaitForBall()
        {
            for (int i = 0; i < 40; i++)
            {
                try
                {
                    Scene.SpawnZone.GetFirstObject();
                    return;
                }
                catch (ArgumentOutOfRangeException)
                {
                    Player.Wait(0.1f);
                }
            }
        }

        protected int BallsInPlay()
        {
            int count = 0;
            foreach (Transform ball in Find("BallPool").transform)
            {
                count += ball.gameObject.activeSelf ? 1 : 0;
            }
            return count;
        }

        /// <summary>Lets a ball spawn, then swipes it to its side.</summary>
        protected void SortNext()
        {
            WaitForBall();
            Player.Swipe(WaitingSide());
            Player.Wait(0.4f);
        }

        /// <summary>Lets the next ball fall into the death zone and the game-over screen show.</summary>
        protected void LoseRound()
        {
            Player.Wait(4f);
        }

        /// <summary>The first object of that name, or "name/child/..." below it.</summary>
        protected GameObject Find(string path)
        {
            string[] names = path.Split('/');
            foreach (GameObject g in Host.AllObjects)
            {
                if (g.name == names[0])
                {
                    Transform t = g.transform;
                    for (int i = 1; i < names.Length && t != null; i++)
                    {
                        t = t.Find(names[i]);
                    }
                    return t != null ? t.gameObject : null;
                }
            }
            return null;
        }

        public void Dispose()
        {
            Assert.Empty(Host.Errors);
            Host.Unload();
        }
    }
}
