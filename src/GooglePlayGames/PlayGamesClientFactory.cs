/*
 * Chooses the Play Games client implementation. Inside the Unity editor it returns a DummyClient
 * and ignores the configuration. Anywhere else it returns a NativeClient built from the
 * configuration and a new AndroidClient. Callers use the static method; the constructor keeps no
 * state.
 */
using GooglePlayGames.BasicApi;
using GooglePlayGames.Android;
using GooglePlayGames.Native;
using GooglePlayGames.OurUtils;
using UnityEngine;

namespace GooglePlayGames
{
    // Creates platform specific Play Games Client.
    internal class PlayGamesClientFactory
    {
        public PlayGamesClientFactory()
        {
        }

        // Creates the platform dependent play games client.  In the editor
        // this is the dummy client, otherwise the Android client.
        internal static IPlayGamesClient GetPlatformPlayGamesClient(
            PlayGamesClientConfiguration config)
        {
            // The check happens at run time, so every non-editor player takes the native path.
            if (Application.isEditor)
            {
                OurUtils.Logger.d("Creating IPlayGamesClient in editor, using DummyClient.");
                return new DummyClient();
            }

            OurUtils.Logger.d("Creating Android IPlayGamesClient Client");
            return new NativeClient(
                config,
                new AndroidClient());
        }
    }
}
