namespace ElbeRix.Framework.Diagnostic
{
    /// <summary>
    /// Where a long running operation reports what it is doing, line by line.
    /// </summary>
    public interface IOperationProgressInfo
    {
        void AddLog(OperationProgressSourceLevels level, string message);
    }
}
