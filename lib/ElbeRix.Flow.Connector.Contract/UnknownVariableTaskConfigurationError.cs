namespace ElbeRix.Flow.Connector
{
    /// <summary>
    /// A task refers to a variable that is not in scope; VariableName is the reference as written
    /// in the task, so an editor can find and mark it.
    /// </summary>
    public class UnknownVariableTaskConfigurationError : TaskConfigurationError
    {
        public UnknownVariableTaskConfigurationError(string variableName, string text, bool isBlocker = true)
            : base(text, isBlocker)
        {
            VariableName = variableName;
        }

        public string VariableName { get; }
    }
}
