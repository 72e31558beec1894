using System;

namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// A title and value shown before or after the entries of a sub-task.
    /// </summary>
    [Serializable]
    public class SubTaskItemBlurbTemplate
    {
        public SubTaskItemBlurbTemplate(LocalizedTemplateString title, LocalizedTemplateString value)
        {
            Title = title;
            Value = value;
        }

        public LocalizedTemplateString Title { get; }

        public LocalizedTemplateString Value { get; }
    }
}
