namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// A problem in a task's configuration, shown in the designer: a blocker stops the workflow
    /// from being published, anything else is a warning.
    /// </summary>
    public class TaskConfigurationError
    {
        public TaskConfigurationError(string text, bool isBlocker = true, string helpContext = null)
        {
            Text = text;
            IsBlocker = isBlocker;
            HelpContext = helpContext;
        }

        public string Text { get; }

        public bool IsBlocker { get; }

        /// <summary>
        /// The help page anchor for the problem, or null.
        /// </summary>
        public string HelpContext { get; }

        public override string ToString() => Text;
    }
}
