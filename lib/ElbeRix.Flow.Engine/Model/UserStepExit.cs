using ElbeRix.Flow.Engine.Model.UI;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A way out of a user step, with the text of its button and the condition (a template) that
    /// enables it.
    /// </summary>
    public class UserStepExit : Connection
    {
        public UserStepExit(WorkflowStep target, LocalizedTemplateString text, string condition, bool isDefault, bool isAlwaysEnabled)
            : base(target)
        {
            Text = text;
            Condition = condition;
            IsDefault = isDefault;
            IsAlwaysEnabled = isAlwaysEnabled;
        }

        public LocalizedTemplateString Text { get; }
        public string Condition { get; }
        public bool IsDefault { get; }
        public bool IsAlwaysEnabled { get; }
    }
}
