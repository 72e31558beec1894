namespace ElbeRix.Flow.Engine.Model.Triggers
{
    /// <summary>
    /// What an event step waits for.
    /// </summary>
    public abstract class TriggerConfiguration
    {
    }
}
