// Stand-in for the Google Play Games plug-in: sign-in succeeds unless the host sets
// HostSignInFails; ReportScore keeps each leaderboard's best score (HostBestScores) for a signed-in
// user; ShowLeaderboardUI prints the boards. Everything is signed out and cleared on Host.WorldReset.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesLocalUser : ILocalUser
    {
        internal PlayGamesLocalUser() { }

        public bool authenticated { get; internal set; }
    }

    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;
        static readonly Dictionary<string, long> best = new Dictionary<string, long>();
        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        static PlayGamesPlatform()
        {
            Host.WorldReset += () => { instance = null; best.Clear(); HostSignInFails = false; DebugLogEnabled = false; };
        }

        PlayGamesPlatform() { }

        public static bool HostSignInFails { get; set; }
        public static IReadOnlyDictionary<string, long> HostBestScores => best;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance != null) { Log("already initialized; call ignored"); return; }
            instance = new PlayGamesPlatform();
            Log("initialized");
        }

        /// <summary>
        /// This stub only logs and returns Instance. The real plug-in also makes the platform
        /// Social.Active, so Social calls made here do not reach this class.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            Log("activated");
            return Instance;
        }

        public ILocalUser localUser => user;

        public void Authenticate(Action<bool> callback)
        {
            user.authenticated = !HostSignInFails;
            Log(user.authenticated ? "signed in" : "sign-in failed");
            if (callback != null) callback(user.authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                long old;
                // This stub keeps only the highest score for each board. The real plug-in sends
                // every score to the Play Games service, which applies the leaderboard's own
                // ordering.
                if (!best.TryGetValue(board, out old) || score > old) best[board] = score;
            }
            Log("score " + score + " for " + board + (ok ? " reported" : " refused: not signed in"));
            if (callback != null) callback(ok);
        }

        public void ShowLeaderboardUI()
        {
            if (best.Count == 0) Debug.Log("[PlayGames] leaderboards: no scores yet");
            foreach (KeyValuePair<string, long> board in best) Debug.Log("[PlayGames] leaderboard " + board.Key + ": best " + board.Value);
        }

        static void Log(string message)
        {
            if (DebugLogEnabled) Debug.Log("[PlayGames] " + message);
        }
    }
}
