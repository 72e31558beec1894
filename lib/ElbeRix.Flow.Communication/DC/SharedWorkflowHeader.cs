using System;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// What a client shows of a workflow before it starts it: title, description, theme colour and icon.
    /// </summary>
    [Serializable]
    public class SharedWorkflowHeader
    {
        public Guid Identity { get; set; }

        public Guid Version { get; set; }

        public SharedMultilanguageString Title { get; set; }

        public SharedMultilanguageString Description { get; set; }

        /// <summary>
        /// The theme colour as a hex code, e.g. "#1E90FF"; empty when none.
        /// </summary>
        public string ThemeColor { get; set; }

        public string IconIdentifier { get; set; }
    }
}
