namespace ElbeRix.Framework.Diagnostic.Log
{
    /// <summary>
    /// Service key for the log for diagnostic output; the designer only registers it.
    /// </summary>
    public interface INcDiagnosticLogger
    {
    }
}
