using System.Collections.Specialized;

namespace ElbeRix.Flow.Designer.Util
{
    /// <summary>
    /// The designer user's own settings for this run: the language texts are shown in, the web
    /// client address last used, and the column order of each monitored application.
    /// </summary>
    public class UserSettings
    {
        public static UserSettings Instance { get; } = new UserSettings();

        public string PrimaryLanguageCode { get; set; } = "en";

        public string PreviousWebClientUrl { get; set; }

        /// <summary>
        /// Comma-separated column display indexes by application identifier.
        /// </summary>
        public StringDictionary MonitoringAppColumnIndexes { get; set; } = new StringDictionary();
    }
}
