namespace ElbeRix.Framework.Diagnostic.Log
{
    /// <summary>
    /// Service key for the log kept in its own storage; the designer only registers it.
    /// </summary>
    public interface INcDedicatedStorageLogger
    {
    }
}
