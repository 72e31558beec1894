namespace ElbeRix.Framework.Diagnostic
{
    /// <summary>
    /// How important a line of a long operation's progress log is.
    /// </summary>
    public enum OperationProgressSourceLevels
    {
        Information,
        Warning,
        Error
    }
}
