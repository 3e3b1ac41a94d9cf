// Stand-in for the Google Play Games plugin and its sign-in service (not its code): a plain
// stand-in. The device's client (NativeClient) signs the player in and keeps each leaderboard's
// best score in memory; the editor's client (DummyClient) refuses sign-in and scores.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public interface IPlayGamesClient
    {
        void Authenticate(Action<bool> callback, bool silent);
        bool IsAuthenticated();
        void SubmitScore(string leaderboardId, long score, Action<bool> callback);
    }

    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new PlayGamesClientConfiguration();
    }

    public class DummyClient : IPlayGamesClient
    {
        public void Authenticate(Action<bool> callback, bool silent)
        {
            OurUtils.Logger.d("DummyClient: no sign-in in the editor");
            callback?.Invoke(false);
        }

        public bool IsAuthenticated() => false;
        public void SubmitScore(string leaderboardId, long score, Action<bool> callback) => callback?.Invoke(false);
    }
}

namespace GooglePlayGames.Android
{
    public class AndroidClient { }
}

namespace GooglePlayGames.Native
{
    public class NativeClient : IPlayGamesClient
    {
        /// <summary>The service's leaderboards: each board's best score.</summary>
        public static readonly Dictionary<string, long> Leaderboards = new Dictionary<string, long>();
        bool signedIn;

        public NativeClient(PlayGamesClientConfiguration configuration, Android.AndroidClient client) { }

        /// <summary>
        /// Signs in at once and always succeeds with no account, unlike the plugin's native client,
        /// which goes through the Play Games service and can fail or be cancelled.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            signedIn = true;
            OurUtils.Logger.d("NativeClient: the device's player is signed in");
            callback?.Invoke(true);
        }

        public bool IsAuthenticated() => signedIn;

        /// <summary>
        /// Scores stay in the static Leaderboards dictionary for the run, keeping only a higher
        /// score per board, where the plugin sends them to the service.
        /// </summary>
        public void SubmitScore(string leaderboardId, long score, Action<bool> callback)
        {
            if (signedIn && (!Leaderboards.TryGetValue(leaderboardId, out long best) || score > best))
                Leaderboards[leaderboardId] = score;
            callback?.Invoke(signedIn);
        }
    }
}

namespace GooglePlayGames.OurUtils
{
    public static class Logger
    {
        public static void d(string message) => Debug.Log(" *** [Play Games Plugin] " + message);
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        internal IPlayGamesClient client;
        readonly PlayGamesLocalUser user;

        PlayGamesPlatform() { user = new PlayGamesLocalUser(this); }

        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());

        /// <summary>Makes Play Games the active social platform.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => user;

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (client == null) callback?.Invoke(false);
            else client.SubmitScore(board, score, callback);
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        readonly PlayGamesPlatform platform;
        internal PlayGamesLocalUser(PlayGamesPlatform platform) { this.platform = platform; }

        public bool authenticated => platform.client != null && platform.client.IsAuthenticated();

        public void Authenticate(Action<bool> callback)
        {
            if (platform.client == null)
                platform.client = PlayGamesClientFactory.GetPlatformPlayGamesClient(PlayGamesClientConfiguration.DefaultConfiguration);
            platform.client.Authenticate(callback, false);
        }
    }
}
