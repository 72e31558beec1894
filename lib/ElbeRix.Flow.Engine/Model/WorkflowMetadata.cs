using System;
using ElbeRix.Flow.Engine.Model.UI;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// What a compiled workflow tells the client about itself: its title and description per
    /// language, its theme colour and its icon.
    /// </summary>
    [Serializable]
    public class WorkflowMetadata
    {
        public LocalizedTemplateString Title { get; set; } = LocalizedTemplateString.Empty;

        public LocalizedTemplateString Description { get; set; } = LocalizedTemplateString.Empty;

        public string ThemeColor { get; set; }

        public string IconIdentifier { get; set; }
    }
}
