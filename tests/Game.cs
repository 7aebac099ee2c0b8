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

        protected GameObject Find(string name)
        {
            foreach (GameObject g in Host.AllObjects)
            {
                if (g.name == name)
                {
                    return g;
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
