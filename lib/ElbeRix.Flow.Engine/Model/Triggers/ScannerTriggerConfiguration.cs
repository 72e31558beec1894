namespace ElbeRix.Flow.Engine.Model.Triggers
{
    /// <summary>
    /// A scan of the device's scanner.
    /// </summary>
    public class ScannerTriggerConfiguration : TriggerConfiguration
    {
    }
}
