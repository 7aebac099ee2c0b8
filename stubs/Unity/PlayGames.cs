// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi), the sign-in service.
// Activate makes it Social's platform; sign-in succeeds on a later frame; reported scores are kept
// per leaderboard (the best one) and ShowLeaderboardUI prints them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.StandIn;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        private static PlayGamesPlatform s_Instance;
        private bool m_Authenticated;

        /// <summary>The best score reported to each leaderboard.</summary>
        public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

        static PlayGamesPlatform()
        {
            Host.ServiceReset += () => s_Instance = null;
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            // The configuration argument is ignored in this stub, unlike the real plugin, which
            // uses it to set up its client.
            if (s_Instance == null)
            {
                s_Instance = new PlayGamesPlatform();
            }
        }

        public static PlayGamesPlatform Activate()
        {
            InitializeInstance(null);
            Social.Active = s_Instance;
            return s_Instance;
        }

        public ILocalUser localUser => this;

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in never fails in this stub, whereas the real service can pass false to the
            // callback.
            Host.Later(() =>
            {
                m_Authenticated = true;
                Console.WriteLine("[play games] signed in");
                callback(true);
            });
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!Scores.TryGetValue(board, out long best) || score > best)
            {
                Scores[board] = score;
            }
            Host.Later(() => callback(m_Authenticated));
        }

        public void ShowLeaderboardUI()
        {
            Console.WriteLine("[play games] leaderboards:");
            foreach (KeyValuePair<string, long> pair in Scores)
            {
                Console.WriteLine("  " + pair.Key + ": " + pair.Value);
            }
        }
    }
}
