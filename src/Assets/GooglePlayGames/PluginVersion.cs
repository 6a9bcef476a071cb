namespace GooglePlayGames
{
    /// <summary>
    /// Version information for this build of the Google Play Games plugin.
    /// </summary>
    public class PluginVersion
    {
        /// <summary>
        /// An int version for this build of the Google Play Games plugin.
        /// </summary>
        public const int VersionInt = 2306;

        /// <summary>
        /// A human readable version string for this build of the Google Play
        /// Games plugin.
        /// </summary>
        public const string VersionString = "0.9.02";

        /// <summary>
        /// The minimum GmsCore version code which should work correctly with this plugin.
        ///
        /// This constant is used to filter out playgamesservices requests sent to old GmsCore
        /// versions because those requests may fail or cause crashes.
        /// </summary>
        public const long MinGmsCoreVersionCode = (long) 4452000;
    }
}
