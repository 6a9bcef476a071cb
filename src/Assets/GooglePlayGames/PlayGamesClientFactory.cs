namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.OurUtils;
    using UnityEngine;

    /// <summary>
    /// Class used to obtain a point to the class that implements IPlayGamesClient
    /// </summary>
    internal class PlayGamesClientFactory
    {
        /// <summary>
        /// Gets the platform specific class that implements IPlayGamesClient
        /// </summary>
        /// <returns>Null if the platform isn't recognized.</returns>
        internal static IPlayGamesClient GetPlatformPlayGamesClient()
        {
            // In the editor, fake it.  You'll be able to sign in, but will
            // not be able to get server auth codes or access the play games
            // SDK.
            if (Application.isEditor)
            {
                return new DummyClient();
            }
            else
            {
                // Every build other than the editor gets the Android client, whatever its
                // platform, so this method never returns null.
                return new Android.AndroidClient();
            }
        }
    }
}
