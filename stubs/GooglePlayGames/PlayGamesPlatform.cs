// Stand-in for Google Play Games: activating it makes it the Social platform; the local test user
// signs in (PlayGamesPlatform.SignInSucceeds, or PLAY_GAMES=fail, makes it fail); scores reported
// and the leaderboard shown are printed and kept.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder { public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); } }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static bool SignInSucceeds = Environment.GetEnvironmentVariable("PLAY_GAMES") != "fail";
        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();
        public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
        public int LeaderboardShown;

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) { }
        public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get; private set; }
        public string userName { get { return authenticated ? "Test Player" : ""; } }
        public string id { get { return authenticated ? "g-1000001" : ""; } }
        public void Authenticate(Action<bool> callback)
        {
            Engine.Later(() => { authenticated = SignInSucceeds; Debug.Log("[play games] sign-in " + (authenticated ? "succeeded" : "failed")); callback(authenticated); });
        }
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = authenticated;
            // This stub overwrites the kept score with each report, even a lower one. Play Games
            // leaderboards keep the player's best.
            if (ok) { Scores[board] = score; Debug.Log("[play games] score " + score + " on " + board); }
            Engine.Later(() => callback(ok));
        }
        public void ShowLeaderboardUI() { LeaderboardShown++; Debug.Log("[play games] leaderboard shown"); }
    }
}
