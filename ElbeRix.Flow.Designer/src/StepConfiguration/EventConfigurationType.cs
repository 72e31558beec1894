using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    /// <summary>
    /// The kind of event an event step waits for; the event editor lists them by friendly name in this order.
    /// </summary>
    public enum EventConfigurationType
    {
        [FriendlyName("Bluetooth LE")]
        Btle,
        [FriendlyName("Timer")]
        Timer,
        [FriendlyName("Scanner")]
        Scanner
    }
}
