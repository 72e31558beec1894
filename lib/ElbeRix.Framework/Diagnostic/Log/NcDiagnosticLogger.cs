namespace ElbeRix.Framework.Diagnostic.Log
{
    /// <summary>
    /// The diagnostic logger the designer registers.
    /// </summary>
    public class NcDiagnosticLogger : INcDiagnosticLogger
    {
    }
}
