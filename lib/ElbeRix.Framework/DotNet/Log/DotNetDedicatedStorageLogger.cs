using ElbeRix.Framework.Diagnostic.Log;

namespace ElbeRix.Framework.DotNet.Log
{
    /// <summary>
    /// The dedicated-storage logger the designer registers.
    /// </summary>
    public class DotNetDedicatedStorageLogger : INcDedicatedStorageLogger
    {
    }
}
