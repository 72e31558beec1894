namespace Elberix.Connector.Shared.Misc
{
    /// <summary>
    /// The operations a connector service's miscellaneous endpoint answers.
    /// </summary>
    public enum MiscOperation
    {
        GetTaskUIAndAssembly,
    }
}
