namespace ElbeRix.Framework.Diagnostic.Log
{
    /// <summary>
    /// The general logger that keeps nothing.
    /// </summary>
    public class NoLogger : INcLogger
    {
    }
}
