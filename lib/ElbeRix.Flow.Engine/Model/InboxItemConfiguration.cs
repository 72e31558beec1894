using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// How a seed workflow's records show in the inbox: the key variable, title, description,
    /// and the expressions giving an item's importance and timestamp.
    /// </summary>
    public class InboxItemConfiguration
    {
        public InboxItemConfiguration(VariableUsage itemKey, LocalizedTemplateString title, LocalizedTemplateString description, TemplateString importance, TemplateString timestamp)
        {
            ItemKey = itemKey;
            Title = title ?? LocalizedTemplateString.Empty;
            Description = description ?? LocalizedTemplateString.Empty;
            Importance = importance ?? TemplateString.Empty;
            Timestamp = timestamp ?? TemplateString.Empty;
        }

        public VariableUsage ItemKey { get; }
        public LocalizedTemplateString Title { get; }
        public LocalizedTemplateString Description { get; }
        public TemplateString Importance { get; }
        public TemplateString Timestamp { get; }
    }
}
