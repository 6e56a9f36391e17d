/*
 * Wraps the Google Play Games platform for sign-in, leaderboard score submission and showing the
 * leaderboard UI. Init configures and activates the platform once per process, guarded by a static
 * flag. SubmitScore needs both Init and an authenticated user; if either is missing, it logs an
 * error and sends nothing. SignIn and ShowLeaderboards check only the authentication state.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using ALNERO.Core;
using System;
using UnityEngine;

namespace ALNERO.Other
{
    public static class SocialManager
    {
        private static bool _inited = false;
        public static void Init()
        {
            if (!_inited)
            {
                PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

                PlayGamesPlatform.DebugLogEnabled = true;
                // Debug logging is turned on before the instance is initialized and activated as
                // the active social platform.
                PlayGamesPlatform.InitializeInstance(config);                
                PlayGamesPlatform.Activate();

                _inited = true;
            }            
        }

        public static void SignIn(Action<bool> callback)
        {
            // Authentication is requested only when the user is not signed in. A caller who is
            // already signed in gets no callback.
            if (!PlayGamesPlatform.Instance.localUser.authenticated)
            {
                PlayGamesPlatform.Instance.Authenticate(callback);
            }
        }

        public static void SubmitScore(int score)
        {
            if(!_inited)
            {
                Debug.LogError("Need to initiate SocialManager before using.");
                return;
            }

            if (!PlayGamesPlatform.Instance.localUser.authenticated)
            {
                Debug.LogError("Need to sign in to Play Game Services before using.");
                return;
            }

            // The result arrives asynchronously, and DebugSubmitCallback only logs it.
            PlayGamesPlatform.Instance.ReportScore(score, "YOUR_LEADERBOARD_ID", DebugSubmitCallback);
        }

        static void DebugSubmitCallback(bool success)
        {
            Debug.Log("report score result: " + success);
        }

        public static void ShowLeaderboards()
        {
            if (PlayGamesPlatform.Instance.localUser.authenticated)
            {
                PlayGamesPlatform.Instance.ShowLeaderboardUI();
            }
            else
            {
                Debug.Log("Cannot show leaderboard: not authenticated");
            }
        }
    }
}
