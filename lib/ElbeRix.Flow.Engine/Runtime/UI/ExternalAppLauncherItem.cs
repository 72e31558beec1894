using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A launcher of another app from a user step; CallbackValues are what the app handed back.
    /// </summary>
    public class ExternalAppLauncherItem
    {
        public string Title { get; set; }

        public string PreLargeText { get; set; }

        public string PreSmallText { get; set; }

        public string PostLargeText { get; set; }

        public string PostSmallText { get; set; }

        public string Uri { get; set; }

        public bool AllowMultipleInvokes { get; set; }

        public bool AutoRun { get; set; }

        public bool AllowEmpty { get; set; }

        public string IconString { get; set; }

        public IDictionary<string, string> CallbackValues { get; set; } = new Dictionary<string, string>();
    }
}
