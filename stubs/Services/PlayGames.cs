// Stand-in for Google Play Games sign-in and leaderboards (GooglePlayGames, UnityEngine.Social): the player signs in and scores stay in memory.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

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
    public class PlayGamesPlatform
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
        }

        public static void Activate()
        {
        }

        /// <summary>Prints every leaderboard id with its best score.</summary>
        public void ShowLeaderboardUI()
        {
            List<string> boards = new List<string>();
            foreach (KeyValuePair<string, long> entry in UnityEngine.Social.BestScores)
            {
                boards.Add(entry.Key + " best " + entry.Value);
            }
            Console.WriteLine("[leaderboard] leaderboards shown: " + (boards.Count == 0 ? "no scores yet" : string.Join(", ", boards)));
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        /// <summary>Signs the player in and answers true.</summary>
        public void Authenticate(Action<bool> callback)
        {
            Console.WriteLine("[leaderboard] player signed in to Play Games");
            callback(true);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        internal static readonly Dictionary<string, long> BestScores = new Dictionary<string, long>();

        public static LocalUser localUser { get; } = new LocalUser();

        /// <summary>Keeps the best score of each leaderboard id and answers true.</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!BestScores.TryGetValue(board, out long best) || score > best)
            {
                BestScores[board] = best = score;
            }
            Console.WriteLine("[leaderboard] score " + score + " reported to " + board + " (best " + best + ")");
            callback(true);
        }
    }
}
