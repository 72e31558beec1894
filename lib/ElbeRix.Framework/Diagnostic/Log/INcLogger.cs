namespace ElbeRix.Framework.Diagnostic.Log
{
    /// <summary>
    /// Service key for the general log the program writes to; the designer only registers it.
    /// </summary>
    public interface INcLogger
    {
    }
}
