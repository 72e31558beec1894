namespace ElbeRix.Flow.Engine.Model.Triggers
{
    /// <summary>
    /// A timer that fires after the given milliseconds.
    /// </summary>
    public class TimerTriggerConfiguration : TriggerConfiguration
    {
        public TimerTriggerConfiguration(double milliseconds)
        {
            Milliseconds = milliseconds;
        }

        public double Milliseconds { get; }
    }
}
