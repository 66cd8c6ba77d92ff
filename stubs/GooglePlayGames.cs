// Stand-in for the Google Play Games plug-in (GooglePlayGames, GooglePlayGames.BasicApi): no sign-in
// service is reached. Once activated, sign-in succeeds; reported scores are kept in memory, the
// best per leaderboard, and the leaderboard UI prints them.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static PlayGamesPlatform Instance { get; private set; }
        public static bool DebugLogEnabled;
        public Dictionary<string, long> Scores { get; } = new Dictionary<string, long>();
        bool signedIn;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Instance = new PlayGamesPlatform(); }
        public static void Activate() { Social.Active = Instance; }

        public ILocalUser localUser => this;

        public void Authenticate(Action<bool> callback)
        {
            signedIn = true;
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (signedIn && (!Scores.TryGetValue(board, out long best) || score > best))
                Scores[board] = score;
            callback(signedIn);
        }

        public void ShowLeaderboardUI()
        {
            Console.WriteLine("(leaderboard)");
            foreach (var entry in Scores)
                Console.WriteLine("(  " + entry.Key + ": " + entry.Value + ")");
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}
